using System.Collections.Generic;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Model;
using Newtonsoft.Json;

namespace lanvoto.journal.ViewModel
{
    /// <summary>
    /// 课本下载服务 硬件服务返回对象
    /// </summary>
    public class JournalDownloadResult
    {
        /// <summary>
        /// 课本信息
        /// </summary>
        [JsonProperty("textbook")]
        public TransferJournalModel TextbookInfo { get; set; }

        /// <summary>
        /// 指定课本章节信息列表
        /// </summary>
        [JsonProperty("chapterList")]
        public List<ChaptersModel> ChapterInfoList { get; set; }

        /// <summary>
        /// 指定课本资源列表
        /// </summary>
        [JsonProperty("resList")]
        public List<ResourcesModel> ResourceInfoList { get; set; }

        /// <summary>
        /// 课本PC端数据信息
        /// </summary>
        [JsonProperty("filePC")]
        public FilePcModel FilePC { get; set; }

        /// <summary>
        /// 课本下载地址
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// 课本预览地址
        /// </summary>
        [JsonProperty("preview")]
        public string Preview { get; set; }

        /// <summary>
        /// 接口响应消息编码
        /// </summary>
        public int _APP_RESULT_OPT_CODE { get; set; }
    }
}
