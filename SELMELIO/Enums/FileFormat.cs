using System.Collections.Generic;

namespace SELMELIO.Enums
{
    /// <summary>File extensions (lower case, with dot) by media kind.</summary>
    public static class FileFormat
    {
        public static readonly List<string> lstFormateImage = new List<string> { ".jpeg", ".gif", ".bmp", ".png", ".jpg" };

        public static readonly List<string> lstFormateSound = new List<string> { ".wav", ".mp3", ".midi", ".wma" };

        public static readonly List<string> lstFormateMV = new List<string>
        {
            ".mpeg", ".avi", ".rm", ".rmvb", ".wmv", ".asf", ".mov", ".flv", ".3gp", ".mkv", ".mp4"
        };

        /// <summary>Video files are stored converted to .mp4 (ffmpeg): original extension to the stored one.</summary>
        public static readonly Dictionary<string, string> ExtensionMap = new Dictionary<string, string>
        {
            { ".mpeg", ".mp4" }, { ".avi", ".mp4" }, { ".rm", ".mp4" }, { ".rmvb", ".mp4" }, { ".wmv", ".mp4" },
            { ".asf", ".mp4" }, { ".mov", ".mp4" }, { ".flv", ".mp4" }, { ".3gp", ".mp4" }, { ".mkv", ".mp4" }
        };
    }
}
