/*
 * Holds a sidebar response: a list of entries plus "errno" and "errmsg" read as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.models
{
    /// <summary>
    /// 侧感知栏数据值
    /// </summary>
    public class SidebarResultModel
    {
        /// <summary>
        /// Stays null, not empty, when "data" is missing.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<SidebarDataModel> Datas { get; set; }
        [JsonProperty(PropertyName = "errmsg")]
        public string ErrMsg { get; set; }
        [JsonProperty(PropertyName = "errno")]
        public string ErrNo { get; set; }
    }
}
