using System.IO;
using System.Linq;

namespace SELMELIO.Utilities
{
    public static class FileUtil
    {
        /// <summary>文件或目录下全部文件的字节数；路径不存在时为0</summary>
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
