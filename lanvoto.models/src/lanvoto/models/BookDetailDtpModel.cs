using SELMELIO.Models;
using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// DTP结构
    /// </summary>
    public class BookDetailDtpModel : BaseModel
    {
        /// <summary>
        /// 书本唯一标示ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 书本名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// ISBN编号
        /// </summary>
        [JsonProperty("isbn")]
        public string Isbn { get; set; }


        [JsonProperty("ed")]
        public string Ed { get; set; }

        /// <summary>
        /// 出版日期
        /// </summary>
        [JsonProperty("publication_time")]
        public string PublishTime { get; set; }

        /// <summary>
        /// 开本
        /// </summary>
        [JsonProperty("folio")]
        public string Folio { get; set; }

        /// <summary>
        /// 书本分册名
        /// </summary>
        [JsonProperty("series")]
        public string Series { get; set; }


        /// <summary>
        /// 书本大小
        /// </summary>
        [JsonProperty("pc_size")]
        public long? BookSize { get; set; }

        /// <summary>
        /// 资源大小，包括包含电子教材和宕材的大小(单位：字节)
        /// </summary>
        [JsonProperty("res_size")]
        public long? ResSize { get; set; }


        /// <summary>
        /// 下载次数
        /// </summary>
        [JsonProperty("down_times")]
        public long? DownloadTimes { get; set; }

        /// <summary>
        /// 资源包数量（教材资源）
        /// </summary>
        [JsonProperty("res_count")]
        public long? ResCount { get; set; }

        /// <summary>
        /// 书本简述
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("imgPath")]
        public string ImgPath { get; set; }
    }
}
