/*
 * Holds one book record that Newtonsoft.Json reads or writes, with most properties bound by
 * JsonProperty to snake_case keys such as cover_url.
 */
using Newtonsoft.Json;

namespace lanvoto.models
{
    public class ActivatedBookModel
    {
        [JsonProperty("id")] public string BookId { get; set; }
        [JsonProperty("cover_url")] public string CoverUrl { get; set; }
        [JsonProperty("fascicule")] public string Fascicule { get; set; }
        [JsonProperty("modify_time")] public string ModifyTime { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("publisher")] public string Publisher { get; set; }   //出版社
        [JsonProperty("resource_size_pc")] public long ResSize { get; set; }
        [JsonProperty("rkxd")] public int Rkxd { get; set; }    //入库学段
        [JsonProperty("textbook_size_pc")] public long BookSize { get; set; }   //电子课本大小
        [JsonProperty("zxxkc")] public int Zxxkc { get; set; }  //中小学课程
        [JsonProperty("ex_content_version")] public string Version { get; set; }
        /// <summary>
        /// PageSize has no JsonProperty, so Newtonsoft uses the name PageSize as its key.
        /// </summary>
        public int PageSize { get; set; }   //电子课本页数, 增加的参数
        // getActivateBook 的字段
        public string UserID { get; set; }
        /// <summary>
        /// BookID differs from BookId only in case; BookId is bound to the key id, so this one
        /// keeps the key BookID.
        /// </summary>
        public string BookID { get; set; }
        public string BookName { get; set; }
        public string BookInfoUrl { get; set; }

    }
}
