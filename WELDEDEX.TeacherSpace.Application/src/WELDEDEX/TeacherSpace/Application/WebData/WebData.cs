/*
 * Data shapes for a video lookup reply and a clip request; a video reply lists one entry per
 * available copy.
 */
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Application.WebData
{
    public class BokeccResponse
    {
        /// <summary>
        /// 视频ID
        /// </summary>
        public string vid { get; set; }
        /// <summary>
        /// 封图
        /// </summary>
        public string img { get; set; }

        /// <summary>
        /// 默认清晰度
        /// </summary>
        public string defaultquality { get; set; }

        /// <summary>
        /// One BokeccItem per copy, each with its own play URL, backup URL, quality and media type,
        /// alongside the reply's default quality.
        /// </summary>
        public List<BokeccItem> copies { get; set; }
    }
    public class BokeccItem
    {

        public string backupurl { get; set; }
        
        public string playurl { get; set; }

        public string quality { get; set; }

        public string mediatype { get; set; }
    }

    public class ClipRequest
    {
        public string openUrl { get; set; }

        /// <summary>
        /// 资料类型格式
        /// </summary>
        public string resourceFormat { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        public string fileId { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string fileName { get; set; }
    }

}
