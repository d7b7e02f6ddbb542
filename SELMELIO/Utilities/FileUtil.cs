using System.IO;
using System.Linq;

namespace SELMELIO.Utilities
{
    public static class FileUtil
    {
        /// <summary>Size in bytes of a file, or of all files in a folder; 0 when the path does not exist.</summary>
        public static long GetFileSize(string path)
        {
            if (File.Exists(path))
            {
                return new FileInfo(path).Length;
            }
            return Directory.Exists(path) ? new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        }
    }
}
