using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SELMELIO.Utilities
{
    /// <summary>基于SharpZipLib的压缩和解压，带进度事件</summary>
    public class ZipHelper
    {
        public event ZipProgressHandle ZipProgressEvent;

        public event UnZipProgressHandle UnZipProgressEvent;

        /// <summary>压缩dirPath下的全部文件（路径相对于它）</summary>
        public void ZipDirectory(string dirPath, string zipFullName)
        {
            string[] files = Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories);
            string root = Path.GetFullPath(dirPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            using (var zip = new ZipOutputStream(File.Create(zipFullName)))
            {
                zip.UseZip64 = UseZip64.Dynamic;
                for (int i = 0; i < files.Length; i++)
                {
                    string name = Path.GetFullPath(files[i]).Substring(root.Length).Replace('\\', '/');
                    zip.PutNextEntry(new ZipEntry(ZipEntry.CleanName(name)) { DateTime = File.GetLastWriteTime(files[i]) });
                    using (var fs = File.OpenRead(files[i]))
                    {
                        fs.CopyTo(zip);
                    }
                    zip.CloseEntry();
                    ZipProgressEvent?.Invoke(i + 1, files.Length);
                }
            }
        }

        /// <summary>把zip解压到dirPath（不存在时创建）；跳过其外的条目</summary>
        public void UnZipFile(string zipFullName, string dirPath)
        {
            string root = ExtractRoot(dirPath);
            using (var zip = new ZipFile(zipFullName))
            {
                long total = 0, done = 0;
                foreach (ZipEntry entry in zip)
                {
                    total += entry.Size;
                }
                foreach (ZipEntry entry in zip)
                {
                    string target = EntryTarget(root, entry.Name);
                    if (target == null)
                    {
                        continue;
                    }
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var input = zip.GetInputStream(entry))
                    using (var output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                    done += entry.Size;
                    UnZipProgressEvent?.Invoke(done, total);
                }
            }
        }

        /// <summary>解压目录（不存在时创建），以分隔符结尾</summary>
        internal static string ExtractRoot(string dirPath)
        {
            string root = Path.GetFullPath(dirPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>条目在root下的目标路径；会落到root之外的条目为null</summary>
        internal static string EntryTarget(string root, string entryName)
        {
            string target = Path.GetFullPath(Path.Combine(root, entryName.Replace('\\', '/')));
            return target.StartsWith(root) ? target : null;
        }

        /// <summary>zip中的文件名，以'\'为分隔符</summary>
        public List<string> GetZipFiles(string zipFullName)
        {
            var names = new List<string>();
            using (var zip = new ZipFile(zipFullName))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (entry.IsFile)
                    {
                        names.Add(entry.Name.Replace('/', '\\'));
                    }
                }
            }
            return names;
        }
    }
}
