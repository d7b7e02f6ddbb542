/*
 * Describes one stored media file: its name, path, size, hash and URL, plus type-specific values
 * such as duration for audio and video, page count for documents, and width and height for images.
 * fileSize is an int, so it holds at most 2,147,483,647, whereas ResourceItem.fileSize is a long.
 * transcodeFlag is text, so a completion check compares it with "1" rather than with the number 1.
 */
namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class MediaFileInfo
    {



        /// <summary>
        /// FILE_LIB添加的文件ID
        /// </summary>
        public string CoverFileId { get; set; }

        /// <summary>
        /// Times here are strings, as in the other models, so ordering or comparing them requires
        /// parsing first.
        /// </summary>
        public string createTime { get; set; }

        public string createUserId { get; set; }

        /// <summary>
        /// 如果是音频或者视频存在时间属性
        /// </summary>
        public int duration { get; set; }

        /// <summary>
        /// 文件内容描述
        /// </summary>
        public string fileContent { get; set; }

        /// <summary>
        /// 资源的Hash
        /// </summary>
        public string fileHash { get; set; }

        /// <summary>
        /// 图片存在高度，描述如果是图片
        /// </summary>
        public int fileHeight { get; set; }

        public string fileName { get; set; }

        /// <summary>
        /// 下载文件路径
        /// </summary>
        public string filePath { get; set; }

        /// <summary>
        /// 资源大小
        /// </summary>
        public int fileSize { get; set; }

        /// <summary>
        /// 图片存在宽度，描述如果是图片
        /// </summary>
        public int fileWidth { get; set; }

        public string level1 { get; set; }

        public string level2 { get; set; }

        public string mediaStatus { get; set; }

        public string mediaType { get; set; }

        public string memo { get; set; }

        /// <summary>
        /// 如果是文档的存在页面数量
        /// </summary>
        public int pageCount { get; set; }

        /// <summary>
        /// 播放文件的ID
        /// </summary>
        public string playFileId { get; set; }

        public string purpose { get; set; }

        /// <summary>
        /// 转码操作是否完全完成，1表示完成，0表示正在转码
        /// </summary>
        public string transcodeFlag { get; set; }

        public string updateTime { get; set; }
        public string updateUserId { get; set; }

        /// <summary>
        /// 如果配置了OSS服务器,则为OSS服务器地址
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// An integer, while LantevanBookConf keeps its validFlag as text, so the same flag name
        /// needs different comparisons on the two types.
        /// </summary>
        public int validFlag { get; set; }

        /// <summary>
        /// 视频播放的视频ID
        /// </summary>
        public string videoId { get; set; }


        public int wordCount { get; set; }
    }
}
