using System.Collections.Generic;

namespace lanvoto.models.LessonData
{
    /// <summary>
    /// 备课资源页类型
    /// </summary>
    public enum PageType
    {
        cardPage,
        EmbedPage
    }

    public partial class CoursewarePageData
    {
        /// <summary>
        /// 视频马赛克资源的缩略图 (缩略图 → 预览图)
        /// </summary>
        public static readonly Dictionary<string, string> VideoMosaicResourceThumbnail = new Dictionary<string, string>();

        /// <summary>
        /// 视频资源的缩略图 (缩略图 → 预览图)
        /// </summary>
        public static readonly Dictionary<string, string> VideoResourceThumbnail = new Dictionary<string, string>();

        /// <summary>
        /// 资源页类型
        /// </summary>
        public PageType Type { get; set; }
    }
}
