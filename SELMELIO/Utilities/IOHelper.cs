using System.IO;

namespace SELMELIO.Utilities
{
    public static class IOHelper
    {
        public static bool DirectoryExists(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>Deletes a file or a folder with everything in it; a missing path is ignored.</summary>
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

        /// <summary>Deletes a folder and its contents, clearing read-only flags first.</summary>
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
