using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;

namespace SELMELIO.Utilities
{
    /// <summary>解压从文件或流（如FileDecryptedStream）读取的zip</summary>
    public static class DotZipHelper
    {
        public static void Decompression(string zipFile, string destDir)
        {
            using (var fs = File.OpenRead(zipFile))
            {
                Decompression(fs, destDir, true, null, null);
            }
        }

        /// <summary>解压并重命名条目：名称中匹配pattern的部分被替换</summary>
        public static void Decompression(Stream zip, string destDir, string pattern, string replacement)
        {
            Decompression(zip, destDir, true, pattern, replacement);
        }

        /// <summary>解压到destDir；overwrite为false时保留已有文件；跳过destDir之外的条目</summary>
        public static void Decompression(Stream zip, string destDir, bool overwrite, string pattern, string replacement)
        {
            string root = ZipHelper.ExtractRoot(destDir);
            var input = new ZipInputStream(zip) { IsStreamOwner = false };
            ZipEntry entry;
            while ((entry = input.GetNextEntry()) != null)
            {
                string name = entry.Name;
                if (!string.IsNullOrEmpty(pattern))
                {
                    name = Regex.Replace(name, pattern, replacement ?? string.Empty);
                }
                string target = ZipHelper.EntryTarget(root, name.Replace('\\', '/').TrimStart('/'));
                if (target == null)
                {
                    continue;
                }
                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(target);
                    continue;
                }
                if (!overwrite && File.Exists(target))
                {
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (var output = File.Create(target))
                {
                    input.CopyTo(output);
                }
            }
        }
    }
}
