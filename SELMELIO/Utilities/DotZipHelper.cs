using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;

namespace SELMELIO.Utilities
{
    /// <summary>Extracts zips read from a file or a stream (e.g. a FileDecryptedStream).</summary>
    public static class DotZipHelper
    {
        public static void Decompression(string zipFile, string destDir)
        {
            using (var fs = File.OpenRead(zipFile))
            {
                Decompression(fs, destDir, true, null, null);
            }
        }

        /// <summary>Extracts, renaming entries: the part of the name matching pattern is replaced.</summary>
        public static void Decompression(Stream zip, string destDir, string pattern, string replacement)
        {
            Decompression(zip, destDir, true, pattern, replacement);
        }

        /// <summary>Extracts into destDir; existing files are kept unless overwrite; entries outside destDir are skipped.</summary>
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
