using System.IO;

namespace SELMELIO.Utilities
{
    public static class IOHelper
    {
        public static bool DirectoryExists(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>删除文件，或删除目录及其全部内容；路径不存在时忽略</summary>
        public static void DeletePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                DeleteDirectoryAndSubContents(path);
            }
        }

        /// <summary>删除目录及其内容，先清除只读标记</summary>
        public static void DeleteDirectoryAndSubContents(string path)
        {
            if (!DirectoryExists(path))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(path, true);
        }
    }
}
