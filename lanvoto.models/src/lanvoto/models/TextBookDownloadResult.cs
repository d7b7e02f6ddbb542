/*
 * Groups what one textbook download response returns: the textbook record, its resource and
 * chapter lists, the PC courseware file data, and the package and preview addresses.
 */
using SELMELIO.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.models
{
    /// <summary>
    /// Every JSON field is mapped by JsonProperty except _APP_RESULT_OPT_CODE.
    /// </summary>
    public class TextBookDownloadResult
    {
        /// <summary>
        /// 课程接口返回结构
        /// </summary>
        [JsonProperty(PropertyName = "textbook")]
        public TransferTextbookModel TextbookInfo { get; set; }
        /// <summary>
        /// 课程资源信息
        /// </summary>
        [JsonProperty(PropertyName = "resList")]
        public List<ResourcesModel> ResourceInfoList { get; set; }
        /// <summary>
        /// 课程章节信息
        /// </summary>
        [JsonProperty(PropertyName = "chapterList")]
        public List<ChaptersModel> ChapterInfoList { get; set; }
        /// <summary>
        /// PC课件资源信息
        /// </summary>
        [JsonProperty(PropertyName = "filePC")]
        public SELMELIO.SelvaRa.Model.FilePcModel FilePC { get; set; }

        /// <summary>
        /// 课件包下载地址，你也可以通过url+filepc.path+file.rela_path找到具体文件
        /// </summary>
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        /// <summary>
        /// 预览地址
        /// </summary>
        [JsonProperty(PropertyName = "preview")]
        public string Preview { get; set; }

        /// <summary>
        /// With no JsonProperty, Newtonsoft matches this by its own name, and a missing value
        /// leaves it at 0.
        /// </summary>
        public int _APP_RESULT_OPT_CODE { get; set; }
    }
}
