using System;
using System.Diagnostics;
using System.IO;

namespace lanvoto.reader
{
    /// <summary>
    /// Serialises the calls that read a page's annotations from the PDF control (BaseBookReader.3.cs deletes
    /// annotations of two pages from two threads).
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
    /// NTFS directory junctions (the user-data folder is reached through a link folder, BaseBookReader.8.cs).
    /// </summary>
    public static class DiskJunctionHelper
    {
        /// <summary>Makes <paramref name="link"/> a junction to <paramref name="target"/>; an existing link is replaced when overwrite is set.</summary>
        public static void Create(string link, string target, bool overwrite)
        {
            if (Directory.Exists(link))
            {
                if (!overwrite) throw new IOException("The folder already exists: " + link);
                // Removing a junction removes the link only, never the target's files.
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

        /// <summary>True when <paramref name="link"/> is a junction (a reparse-point folder).</summary>
        public static bool Exists(string link)
        {
            return Directory.Exists(link) && (File.GetAttributes(link) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }
    }

    public static class Functions
    {
        /// <summary>Gives a folder or file the hidden attribute.</summary>
        public static void HideFolderOrFile(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path)) return;
            File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
        }
    }

    /// <summary>
    /// Whether a tool the reader opens is being updated at the moment (the reader then asks the user to wait).
    /// </summary>
    public static class ToolsUpdateHelper
    {
        public static bool IsVoiceAppUpdate { get; set; }
        public static bool IsChararctAppUpdate { get; set; }
        public static bool IsGGBUpdate { get; set; }
    }
}
