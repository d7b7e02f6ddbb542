using System.Collections.Generic;
using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// 已激活图书集合
    /// </summary>
    public class ActivatedBookResult
    {
        /// <summary>
        /// 已激活图书集合
        /// </summary>
        [JsonProperty("_APP_RESULT_LIST")]
        public List<ActivatedBookModel> BookList { get; set; }

        /// <summary>
        /// 返回值编码
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code { get; set; }

        // getActivateBook 的返回: 图书与激活码
        public List<ActivatedBookModel> data { get; set; }
        public string activationCode { get; set; }
    }
}
