using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// 请求下载书本授权信息返回的模型
    /// </summary>
    public class BookDownloadAuthModel
    {
        /// <summary>
        /// 返回码
        /// </summary>
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code { get; set; }

        /// <summary>
        /// 是否可以下载标置
        /// -1 否 1 是
        /// </summary>
        [JsonProperty("returnFlag")]
        public int Flag { get; set; }
    }
}
