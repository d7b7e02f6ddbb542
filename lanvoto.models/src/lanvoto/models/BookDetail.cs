using Newtonsoft.Json;
using SELMELIO.Models;

namespace lanvoto.models
{
    /// <summary>
    /// 用于表示当前图书的详细信息
    /// </summary>
    public class BookDetail : BaseModel
    {
        /// <summary>
        /// D出版社封面D片U址
        /// b
        /// </summary>
        [JsonProperty("cover_img_url")]
        public string CoverImgUrl { get; set; }

        /// <summary>
        /// b 否允性`
        /// 0不允T示  1允T示
        /// </summary>
        [JsonProperty("show")]
        public int Show { get; set; }

        /// <summary>
        /// b 全局一的ID……%
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// b $Q
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// b 列名Q
        ///  小学用列 不空
        /// </summary>
        [JsonProperty("series")]
        public string Series { get; set; }

        /// <summary>
        /// b 奶
        /// </summary>
        [JsonProperty("edition")]
        public string Edition { get; set; }

        /// <summary>
        /// b 人文学科Q
        /// </summary>
        [JsonProperty("rkxd_name")]
        public string RkxdName { get; set; }

        /// <summary>
        /// b 中小D科名Q
        /// </summary>
        [JsonProperty("zxxkc_name")]
        public string ZxxkcName { get; set; }

        /// <summary>
        /// b 指明Q
        /// </summary>
        [JsonProperty("fascicule_name")]
        public string FasciculeName { get; set; }

        /// <summary>
        /// b 人文学科ID
        /// </summary>
        [JsonProperty("rkxd")]
        public int Rkxd { get; set; }

        /// <summary>
        /// b 年级Q
        /// </summary>
        [JsonProperty("nj_name")]
        public string NjName { get; set; }

        /// <summary>
        /// b D出版社
        /// </summary>
        [JsonProperty("publisher")]
        public string Publisher { get; set; }

        /// <summary>
        /// b ~存大小 MB
        /// </summary>
        [JsonProperty("size")]
        public string Size { get; set; }

        /// <summary>
        /// b 中小D科
        /// </summary>
        [JsonProperty("zxxkc")]
        public string Zxxkc { get; set; }

        /// <summary>
        /// b D出r g
        /// </summary>
        [JsonProperty("pub_time")]
        public string PubTime { get; set; }

        /// <summary>
        /// b `r g
        /// </summary>
        [JsonProperty("publish_time")]
        public string PublishTime { get; set; }

        /// <summary>
        /// b ……
        /// </summary>
        [JsonProperty("folio")]
        public string Folio { get; set; }

        /// <summary>
        /// b ISBN
        /// </summary>
        [JsonProperty("isbn")]
        public string ISBN { get; set; }

        /// <summary>
        /// b 建立r g
        /// </summary>
        [JsonProperty("create_time")]
        public string CreateTime { get; set; }

        /// <summary>
        /// b 年级
        /// </summary>
        [JsonProperty("nj")]
        public string NJ { get; set; }

        /// <summary>
        /// b 整本教材包含的~源包（份教材~源）的盗
        /// </summary>
        [JsonProperty("res_count")]
        public string ResCount { get; set; }

        /// <summary>
        /// b 指明
        /// </summary>
        [JsonProperty("fascicule")]
        public string Fascicule { get; set; }

        /// <summary>
        /// b `次
        /// </summary>
        [JsonProperty("pub_version")]
        public string PubVersion { get; set; }

        /// <summary>
        /// b d次 目前全返回#
        /// </summary>
        [JsonProperty("down_times")]
        public string DownloadTimes { get; set; }

        /// <summary>
        /// b 源大小
        /// </summary>
        [JsonProperty("res_size")]
        public string ResSize { get; set; }

        /// <summary>
        /// b 小
        /// </summary>
        [JsonProperty("book_size")]
        public string BookSize { get; set; }

        /// <summary>
        /// b 筒~述
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// b URLs集合
        /// </summary>
        [JsonProperty("urls")]
        public URLEntity URLS { get; set; }

        /// <summary>
        /// b 否允性d
        /// </summary>
        [JsonProperty("download")]
        public bool IsDownload { get; set; }

        /// <summary>
        /// b 有效次
        /// </summary>
        [JsonProperty("able_times")]
        public int AbleTimes { get; set; }

        /// <summary>
        /// b 授嘞⑨型
        /// </summary>
        [JsonProperty("auth_type")]
        public int AuthType { get; set; }

        /// <summary>
        /// b 授囟s科
        /// </summary>
        [JsonProperty("auth_rkxd")]
        public int AuthRkxd { get; set; }

        /// <summary>
        /// b 子集名Q列表
        /// </summary>
        [JsonProperty("sub_heading")]
        public string SubHeading { get; set; }

        /// <summary>
        /// 是否已经下载
        /// </summary>
        public bool IsHasDownload { get; set; }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public BookDetail Clone()
        {
            string data = JsonConvert.SerializeObject(this);
            BookDetail bookDetail = JsonConvert.DeserializeObject<BookDetail>(data);
            return bookDetail;
        }
    }
}
