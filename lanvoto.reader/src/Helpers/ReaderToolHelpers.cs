using System;
using System.Diagnostics;
using System.IO;

namespace lanvoto.reader
{
    /// <summary>
    /// 串行执行从PDF控件读取页面批注的调用(BaseBookReader.Tools.cs会从两个线程删除两页的批注)
    /// </summary>
    public static class LANVOTOHelper
    {
        public static readonly WorkLock PDFPageAnnotsLock = new WorkLock();

        public class WorkLock
        {
            private readonly object mLock = new object();

            public T LockedWork<T>(Func<T> work)
            {
                lock (mLock)
                {
                    return work();
                }
            }
        }
    }

    /// <summary>
    /// NTFS目录联接(用户数据文件夹经链接文件夹访问，BaseBookReader.OpenTextbook.cs)
    /// </summary>
    public static class DiskJunctionHelper
    {
        /// <summary>将<paramref name="link"/>设为指向<paramref name="target"/>的联接；overwrite时替换已有链接</summary>
        public static void Create(string link, string target, bool overwrite)
        {
            if (Directory.Exists(link))
            {
                if (!overwrite) throw new IOException("The folder already exists: " + link);
                // 删除联接只删除链接，不删除目标的文件
                Directory.Delete(link, false);
            }
            var info = new ProcessStartInfo("cmd.exe", "/c mklink /J \"" + link + "\" \"" + target + "\"")
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                if (process.ExitCode != 0) throw new IOException("mklink /J failed for " + link);
            }
        }

        /// <summary><paramref name="link"/>为联接(重解析点文件夹)时为true</summary>
        public static bool Exists(string link)
        {
            return Directory.Exists(link) && (File.GetAttributes(link) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }
    }

    public static class Functions
    {
        /// <summary>给文件夹或文件设隐藏属性</summary>
        public static void HideFolderOrFile(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path)) return;
            File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
        }
    }

    /// <summary>
    /// 阅读器打开的工具是否正在更新(此时阅读器提示用户等待)
    /// </summary>
    public static class ToolsUpdateHelper
    {
        public static bool IsVoiceAppUpdate { get; set; }
        public static bool IsChararctAppUpdate { get; set; }
        public static bool IsGGBUpdate { get; set; }
    }
}
