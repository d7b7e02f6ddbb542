using System.Collections.Generic;

namespace SELMELIO.Enums
{
    /// <summary>按媒体类型分的文件扩展名（小写，带点）</summary>
    public static class FileFormat
    {
        public static readonly List<string> lstFormateImage = new List<string> { ".jpeg", ".gif", ".bmp", ".png", ".jpg" };

        public static readonly List<string> lstFormateSound = new List<string> { ".wav", ".mp3", ".midi", ".wma" };

        public static readonly List<string> lstFormateMV = new List<string>
        {
            ".mpeg", ".avi", ".rm", ".rmvb", ".wmv", ".asf", ".mov", ".flv", ".3gp", ".mkv", ".mp4"
        };

        /// <summary>视频文件转为.mp4保存（ffmpeg）：原扩展名到保存的扩展名</summary>
        public static readonly Dictionary<string, string> ExtensionMap = new Dictionary<string, string>
        {
            { ".mpeg", ".mp4" }, { ".avi", ".mp4" }, { ".rm", ".mp4" }, { ".rmvb", ".mp4" }, { ".wmv", ".mp4" },
            { ".asf", ".mp4" }, { ".mov", ".mp4" }, { ".flv", ".mp4" }, { ".3gp", ".mp4" }, { ".mkv", ".mp4" }
        };
    }
}
