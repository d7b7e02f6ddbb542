using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SELMELIO.Utilities
{
    /// <summary>Zip and unzip through SharpZipLib, with progress events.</summary>
    public class ZipHelper
    {
        public event ZipProgressHandle ZipProgressEvent;

        public event UnZipProgressHandle UnZipProgressEvent;

        /// <summary>Zips every file under dirPath (paths relative to it).</summary>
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

        /// <summary>Extracts a zip into dirPath (created when missing); entries outside it are skipped.</summary>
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

        /// <summary>The extraction folder (created when missing), ending with a separator.</summary>
        internal static string ExtractRoot(string dirPath)
        {
            string root = Path.GetFullPath(dirPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>Where an entry goes under root; null for an entry that would land outside it.</summary>
        internal static string EntryTarget(string root, string entryName)
        {
            string target = Path.GetFullPath(Path.Combine(root, entryName.Replace('\\', '/')));
            return target.StartsWith(root) ? target : null;
        }

        /// <summary>Names of the files in a zip, with '\' as separator.</summary>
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
