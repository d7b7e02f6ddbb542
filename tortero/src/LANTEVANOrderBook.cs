/*
 * Describes the JSON shape that Newtonsoft.Json maps into these classes: an envelope with orderId,
 * errno and errmsg, plus a data object holding a total and a list of book entries that carry only
 * an id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxneRix
{
    /// <summary>
    /// 用户下载统计的教材ID
    /// </summary>
    public class LANTEVANOrderBook
    {
        [JsonProperty("orderId")]
        public string OrderId { get; set; }
        [JsonProperty("errno")]
        public string Errno { get; set; }
        [JsonProperty("data")]
        public LANTEVANBookDetail Data { get; set; }
        [JsonProperty("errmsg")]
        public string Errmsg { get; set; }
    }

    public class LANTEVANBookDetail
    {
        /// <summary>
        /// The total is kept as a string, so numeric use needs parsing, and nothing here ties it to
        /// the length of the list.
        /// </summary>
        [JsonProperty("total")]
        public string total { get; set; }
        /// <summary>
        /// This stays null when the JSON has no "list" key.
        /// </summary>
        [JsonProperty("list")]
        public List<LANTEVANBook> list { get; set; }
    }

    public class LANTEVANBook
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
