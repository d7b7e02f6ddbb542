/*
 * Static file-system helpers that keep no state between calls. They cover saving and loading
 * objects with binary serialization, turning byte counts into size strings, pruning a folder by
 * creation time, moving whole folder trees, wiring a FileSystemWatcher to one callback, copying
 * streams with progress reports, and picking unused or valid file names. MoveDir builds on
 * CopyDir, which moves each file rather than copying it, and then deletes the source tree.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class FileHelper
    {
        /// <summary>
        /// 读取文档
        /// </summary>
        public static T ReadObject<T>(string file)
        {
            // FileMode.Open throws when the file does not exist, so callers should check first or
            // catch.
            using (System.IO.FileStream sr = new System.IO.FileStream(file, System.IO.FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Throws InvalidCastException when the stored root object is not a T.
                var result = (T)bf.Deserialize(sr);
                sr.Close();
                return result;
            }

        }


        /// <summary>
        /// 将对像写成文件保存
        /// </summary>
        public static void WriteObject(string file, Object data)
        {
            using (System.IO.FileStream sw = new System.IO.FileStream(file, System.IO.FileMode.OpenOrCreate))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // BinaryFormatter needs data, and everything it references, to be marked
                // serializable, or Serialize throws.
                bf.Serialize(sw, data);
                sw.Flush();
                sw.Close();
            }
        }


        /// <summary>
        /// 返回文件大小
        /// </summary>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static string GetFileSizeStr(long fileSize)
        {
            // Negative sizes are clamped to zero, so -5 prints as "0.00B".
            if (fileSize <= 0)
            {
                fileSize = 0;
            }
            string size = string.Empty;
            // Thresholds are powers of 1024: 1048576 is 1024² and 1073741824 is 1024³. Anything
            // from 1 GB upward is shown in GB, since no larger unit exists. Example: 1536 falls in
            // the KB branch, and 1536 / 1024 = 1.5 gives "1.50KB".
            if (fileSize < 1024)
            {
                // Plain bytes also get two decimals, so 512 gives "512.00B"; the decimal separator
                // follows the current culture.
                size = ((float)fileSize).ToString("0.00") + "B";
            }
            else if (fileSize >= 1024 && fileSize < 1048576)
            {
                size = (fileSize / 1024f).ToString("0.00") + "KB";
            }
            else if (fileSize >= 1048576 && fileSize < 1073741824)
            {
                size = (fileSize / 1024f / 1024f).ToString("0.00") + "MB";
            }
            else
            {
                size = (fileSize / 1024f / 1024f / 1024f).ToString("0.00") + "GB";
            }
            return size;
        }

        /// <summary>
        /// 删除指定时间之前的目录
        /// </summary>
        /// <param name="dir">目录</param>
        /// <param name="beforeDate">时间</param>
        public static void DeleteDirectory(string dir, DateTime beforeDate)
        {
            // A missing folder is silently ignored.
            if (!Directory.Exists(dir))
            {
                return;
            }

            DirectoryInfo dirInfo = new DirectoryInfo(dir);
            // Only the immediate children are listed. Each top-level entry is judged by its own
            // CreationTime, so an old subfolder is removed with everything inside it, while a
            // newer subfolder is kept whole even if it holds old files.
            var fileInfos = dirInfo.GetFileSystemInfos();
            foreach (var item in fileInfos)
            {
                var isDir = (item.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
                // Strict comparison: an entry created exactly at beforeDate is kept.
                if (item.CreationTime < beforeDate)
                {
                    if (isDir)
                    {
                        Directory.Delete(item.FullName, true);
                    }
                    else
                    {
                        File.Delete(item.FullName);
                    }
                }

            }

        }



        /// <summary>
        /// 文件夹复制
        /// </summary>
        /// <param name="fromDir"></param>
        /// <param name="toDir"></param>
        public static void CopyDir(string fromDir, string toDir)
        {
            // A missing source returns without creating toDir.
            if (!Directory.Exists(fromDir))
            {
                return;
            }

            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }

            string[] files = Directory.GetFiles(fromDir);
            foreach (string srcFile in files)
            {
                string fileName = Path.GetFileName(srcFile);
                string srcFileName = Path.Combine(toDir, fileName);
                // A file whose name already exists in the target is skipped and stays in the
                // source folder.
                if (!File.Exists(srcFileName))
                {
                    try
                    {
                        // File.Move takes the file out of fromDir. Because the catch only
                        // rethrows, one failed move stops the whole walk, and files moved before
                        // it stay in the target.
                        File.Move(srcFile, srcFileName);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                }
            }

            // Each subfolder recurses with a matching target path, and the recursive call creates
            // that folder, so empty source subfolders still appear in the target.
            string[] dirs = Directory.GetDirectories(fromDir);
            foreach (string dir in dirs)
            {
                string path = Path.GetFileName(dir);
                string tempdir = Path.Combine(toDir, path);
                CopyDir(dir, tempdir);
            }
        }

        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="fromDir"></param>
        /// <param name="toDir"></param>
        public static void MoveDir(string fromDir, string toDir)
        {
            if (!Directory.Exists(fromDir))
            {
                return;
            }

            CopyDir(fromDir, toDir);
            // The source tree is deleted recursively once CopyDir returns, including any files
            // CopyDir left behind because the target already had them.
            Directory.Delete(fromDir, true);
        }

        /// <summary>
        /// 开始监视
        /// </summary>
        /// <param name="StrWarcherPath"></param>
        /// <param name="FilterType"></param>
        /// <param name="IsEnableRaising"></param>
        /// <param name="IsInclude"></param>
        /// <param name="watchAction"></param>
        public static FileSystemWatcher WatcherStrat(string StrWarcherPath, string FilterType, bool IsEnableRaising,
            bool IsInclude, Action<object, FileSystemEventArgs> watchAction)
        {
            //初始化一个Watcher实例对象，关注指定文件夹的文件变化
            FileSystemWatcher newWatcher = new FileSystemWatcher();
            // Between BeginInit and EndInit, setting EnableRaisingEvents only records the flag and
            // watching starts at EndInit. This is why Path may be set after the flag; outside this
            // bracket, enabling with no Path set would throw.
            newWatcher.BeginInit();
            newWatcher.Filter = FilterType;
            newWatcher.IncludeSubdirectories = IsInclude;
            newWatcher.EnableRaisingEvents = IsEnableRaising;
            // With this broad filter, Changed also fires for attribute, size, timestamp and
            // security changes, so one edit can call watchAction several times.
            newWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size |
                           NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security; 
            newWatcher.Path = StrWarcherPath;
            //文件有任何修改，就会触发watchAction
            newWatcher.Created += watchAction.Invoke;
            newWatcher.Changed += watchAction.Invoke;
            newWatcher.Deleted += watchAction.Invoke;
            newWatcher.Renamed += watchAction.Invoke;
            newWatcher.EndInit();
            return newWatcher;
        }


        /// <summary>
        /// 带进度条copy
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dest"></param>
        /// <param name="totalSize"></param>
        /// <param name="progressCallBack"></param>
        public static void CopyFileWithProgress(Stream src, Stream dest, long totalSize, Action<long, double> progressCallBack)
        {
            try
            {
                int bufSize = 1024 * 8; //8K buffer
                byte[] buffer = new byte[bufSize];
                long numReaded = 0; //总读取字节
                // When the size is unknown (zero or less), the callback first gets 2 as a marker,
                // then no updates per chunk, and finally 1.
                if (totalSize <= 0 && progressCallBack != null)
                {
                    progressCallBack(totalSize, 2);
                }
                while (true)
                {
                    // Read returns 0 only at end of stream and may return fewer than bufSize bytes
                    // before that, so the loop writes exactly thisNumRead bytes.
                    int thisNumRead = src.Read(buffer, 0, bufSize); //每次读取的字节数
                    if (thisNumRead <= 0) //读取完毕
                    {
                        break;
                    }
                    dest.Write(buffer, 0, thisNumRead);
                    numReaded += thisNumRead; //更新总读取字节

                    if (totalSize > 0)
                    {
                        // Fraction from 0 to 1, reported after every chunk. Example: totalSize
                        // 20000 with a first chunk of 8192 bytes gives 0.4096.
                        double percent = numReaded * 1.0 / totalSize; //已读取字节 / 总字节
                        if (progressCallBack != null)
                            progressCallBack(totalSize, percent);
                    }
                }

                // Completion is always reported as 1 after the loop, even if fewer bytes than
                // totalSize were read.
                if (progressCallBack != null)
                    progressCallBack(totalSize, 1);
            }
            catch (Exception)
            {
                // Any read or write exception is swallowed and reported as -1. Neither stream is
                // closed here, so the caller still owns both.
                if (progressCallBack != null)
                    progressCallBack(totalSize, -1);
            }
        }

        /// <summary>
        /// 获取文件的推荐名称
        /// </summary>
        /// <param name="fileFullName">文件全称</param>
        /// <returns>文件的推荐名称</returns>
        public static string GetRecommentFileName(string fileFullName)
        {
            //文件目录
            var dir = Path.GetDirectoryName(fileFullName);
            //文件名称不含后缀
            string fileNameNoExt = Path.GetFileNameWithoutExtension(fileFullName);
            //文件后缀名
            string ext = Path.GetExtension(fileFullName);
            // Names are compared in lower case, so the match ignores case. With no collision, the
            // returned name is the original name lowercased.
            var newFileName = Path.GetFileName(fileFullName).ToLower();
            // The folder is listed once and only files are considered. A folder of the same name
            // does not count as a collision.
            var files = Directory.GetFiles(dir);
            var hasNewFileName = true;
            // After any collision the whole list is rescanned with the next index. Example: with
            // "a.txt" and "a_1.txt" present, the first pass gives "a_1.txt" and the second gives
            // "a_2.txt", which is free and returned.
            var index = 1;
            do
            {
                hasNewFileName = true;
                foreach (var file in files)
                {
                    var fileName = Path.GetFileName(file);
                    if (fileName.ToLower() == newFileName)
                    {
                        newFileName = string.Format("{0}_{1}{2}", fileNameNoExt, index++, ext);
                        hasNewFileName = false;
                        break;
                    }
                }
            } while (!hasNewFileName);
            return Path.Combine(dir, newFileName);
        }

        /// <summary>
        /// 移除不合法字符
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>返回合法文件名称</returns>
        public static string RemoveInvalidateChar(string fileName)
        {
            // Null, empty or whitespace-only names come back unchanged.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return fileName;
            }

            // Invalid characters are dropped, not replaced: "a:b?.txt" becomes "ab.txt", and a
            // name made only of invalid characters becomes an empty string.
            var charArray = Path.GetInvalidFileNameChars();
            StringBuilder newNameSb = new StringBuilder();
            foreach (var ch in fileName)
            {
                if (!charArray.Contains(ch))
                {
                    newNameSb.Append(ch);
                }
            }

            return newNameSb.ToString();
        }
    }
}
