/*
 * Central place for the application's fixed names and its folder layout under the application's
 * base directory. Most folder helpers build a path there and create the folder if it is missing,
 * so callers can write into it at once; CombineFolder and GetReaderPath only build paths, and the
 * two page helpers append a file name to the web-root folder. GetResourceUrl maps a local file
 * under the web-root folder to a URL under WebRootUrl. VerifyInfo is a separate data holder whose
 * scanType and serverType default to "0".
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace WELDEDEX.TeacherSpace.Core
{
    public static class TeacherSpaceCoreConst
    {
        public const string MUTEX_NAME_TeacherSpace = "7AB8219CDE7B4A09B3D4EAF1505861sg";

        public const string WebHostName = "weldedex-webdata";
        /// <summary>
        /// Must stay equal to WebHostName with the http scheme and a trailing slash added, because
        /// GetResourceUrl appends a relative path straight after it.
        /// </summary>
        public const string WebRootUrl = "http://weldedex-webdata/";
        /// <summary>
        /// Returns the base directory plus "webdata\", ending in a separator; GetResourceUrl
        /// depends on this exact length to cut the prefix off a local path.
        /// </summary>
        public static string GetWebRootFolder()
        {
            return CombineFolderAndCreate(@"webdata\");
        }

        public static string GetWebDataFolder()
        {
            return CombineFolderAndCreate(@"webdata\Resource\");
        }
        /// <summary>
        /// Built by plain concatenation, which works only because GetWebRootFolder ends in a
        /// backslash; the page file itself is neither checked nor created.
        /// </summary>
        public static string GetVideoTempPage()
        {
            return GetWebRootFolder() + @"video\video.html";
        }
        public static string GetExamTempPage()
        {
            return GetWebRootFolder() + @"exam\index.html";
        }

            /// <summary>
            /// Requires localPath to begin with the web-root folder path, since the first
            /// GetWebRootFolder().Length characters are dropped whatever they are. With base folder
            /// B, B + "webdata\video\a.mp4" becomes WebRootUrl + "video/a.mp4". A shorter path
            /// throws ArgumentOutOfRangeException, and a null one throws NullReferenceException.
            /// </summary>
            public static string GetResourceUrl(string localPath)
        {
            var href        = localPath.Substring(GetWebRootFolder().Length);
            href        = href.Replace('\\', '/');

            return WebRootUrl + href;
        }

        public static string GetTempFolder()
        {
            return CombineFolderAndCreate("temp");
        }
        /// <summary>
        /// A null id becomes "", so the call returns the temp folder itself; a non-null id gets its
        /// own subfolder, which is created if missing.
        /// </summary>
        public static string GetCourseTempFolder(string id)
        {
            var dir = Path.Combine("temp", id ?? "");
            var path = CombineFolderAndCreate(dir);
            return path;
        }

        public static string GetLocalDataFolder()
        {
            return CombineFolderAndCreate(@"LocalData");
        }
        public static string GetThirdlib()
        {
            return CombineFolderAndCreate("Thirdlib");
        }
        public static string GetLocalCourseDataFolder()
        {
            return CombineFolderAndCreate(@"LocalData\Course");
        }

        /// <summary>
        /// Only builds the path; unlike CombineFolderAndCreate, it does not touch the disk.
        /// </summary>
        public static string CombineFolder(string folderName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName);
        }

        /// <summary>
        /// Returns the path whether it was just created or already existed; CreateDirectory also
        /// creates any missing parent folders, and throws on an invalid path or when access is
        /// denied.
        /// </summary>
        public static string CombineFolderAndCreate(string folderName)
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// Same as the one-argument form, but relative to baseFolder; if folderName is an absolute
        /// path, Path.Combine returns it unchanged and baseFolder is ignored.
        /// </summary>
        public static string CombineFolderAndCreate(string baseFolder, string folderName)
        {
            var folder = Path.Combine(baseFolder, folderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// Builds the path to the reader executable inside a fixed subfolder of the base directory,
        /// without checking that the file exists.
        /// </summary>
        public static string GetReaderPath()
        {
            var dirName = "数字教材阅读插件 (人教)";
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dirName, "weldedex.exe");
        }
    }

    /// <summary>
    /// Groups a course id, the user, the export time and the PC's id and address together with a
    /// current time; scanType and serverType stay "0" unless a caller sets them.
    /// </summary>
    public class VerifyInfo
    {
        public string courseId { get; set; }
        public string userId { get; set; }
        public string userName { get; set; }
        public string exportTime { get; set; }
        public string pcId { get; set; }
        public string pcIp { get; set; }
        public string scanType { get; set; } = "0";
        public string serverType { get; set; } = "0";
        public string curTime { get; set; }
    }
}
