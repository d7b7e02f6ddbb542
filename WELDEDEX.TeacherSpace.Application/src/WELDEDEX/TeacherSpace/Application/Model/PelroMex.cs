/*
 * Chooses and launches an external reader program for book links. PelroMexFactory.CreatReader
 * matches the start of a book URL against two prefixes and returns one of two reader descriptions.
 * Each description supplies a pipe name, a mutex name, a URL header and a file extension. Start on
 * the shared base uses the mutex name to check whether the reader is running and otherwise
 * launches it. WatcherItem and WatcherItemChange123 hold file-change state with timestamps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using System.IO;

namespace WELDEDEX.TeacherSpace.Application.Model
{
    public class PelroMexFactory
    {
        /// <summary>
        /// Returns null for a null or empty URL and for any URL that starts with neither prefix.
        /// Matching is a case-insensitive test at position 0, e.g. "weldedex-NPEP..." gives
        /// PelroMex3 and "WELDEDEX-LANTEVAN..." gives PelroMex, while a prefix found later in the
        /// string does not count.
        /// </summary>
        public static IPelroMex CreatReader(string bookUrl)
        {
            IPelroMex pelroMex = null;
            if (string.IsNullOrEmpty(bookUrl))
            {
                return pelroMex;
            }

            var url = "WELDEDEX-LANTEVAN";
            var urlOld = "weldedex-npep";
            var isLANTEVANBook = bookUrl.IndexOf(url, StringComparison.OrdinalIgnoreCase) == 0;

            if (bookUrl.IndexOf(urlOld, StringComparison.OrdinalIgnoreCase) == 0)
            {
                pelroMex = new PelroMex3();
            }
            else if (isLANTEVANBook)
            {
                pelroMex = new PelroMex();
            }
            return pelroMex;
        }
    }

    /// <summary>
    /// An abstract base despite its name. Its properties are getter-only and virtual, so each
    /// reader type supplies values through overrides, and the base versions return null.
    /// </summary>
    public abstract class IPelroMex
    {
        public virtual string PipeName { get; }
        public virtual string MutexName { get; }
        public virtual string UrlHeader { get; }
        public virtual string FileExt { get; }

        /// <summary>
        /// Returns true when the mutex shows the reader already running, or when Process.Start
        /// completes without throwing. An empty or whitespace path from BookPlugIn.getExePath, or
        /// any exception, gives false.
        /// </summary>
        public virtual bool Start()
        {
            var result = false;
            try
            {
                result = AppHelper.IsAppRun(MutexName);
                if (!result)
                {
                    var execInfo = BookPlugIn.getExePath(UrlHeader);
                    if (!string.IsNullOrWhiteSpace(execInfo))
                    {
                        // Keeps only the text before the first '%' and trims it, so a value such
                        // as "reader.exe %1" starts reader.exe with the argument StartService.
                        Process.Start(execInfo.Split('%')[0].Trim(), "StartService");
                        result = true;
                    }
                }
            }
            catch (Exception) { }
            return result;
        }
        /// <summary>
        /// Only PelroMex3 overrides this to return true.
        /// </summary>
        public virtual bool CanExportChapter() { return false; }
    }

    public class PelroMex : IPelroMex
    {
        public PelroMex() : base()
        {
            // These assignments set the getter-only overrides declared below, which the language
            // allows because they are auto-properties of this class assigned in its own
            // constructor.
            PipeName = "weldedex.pelromex.18888";
            MutexName = "weldedex.pelromex.F69B8261-3CAF-4D82-9494-819770E5404C";
            UrlHeader = "WELDEDEX-LANTEVAN";
            FileExt = "tzip";
        }

        public override string PipeName { get; }
        public override string MutexName { get; }
        public override string UrlHeader { get; }

        public override string FileExt { get; }
    }

    public class PelroMex3 : IPelroMex
    {
        public PelroMex3() : base()
        {
            PipeName = "weldedex.npelromex.18888";
            MutexName = "weldedex.npelromex.F69B8261-3CAF-4D82-9494-819770E5404C";
            UrlHeader = "WELDEDEX-NPEP";
            FileExt = "dtbpkg";
        }

        public override string PipeName { get; }
        public override string MutexName { get; }
        public override string UrlHeader { get; }

        public override string FileExt { get; }

        public override bool CanExportChapter()
        {
            return true;
        }
    }


    public class WatcherItem
    {
        public WatcherItem(string fileName, string resourceId, string fullName)
        {
            FileName = fileName;
            FullName = fullName;
            ResourceId = resourceId;
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResourceId { get; set; }

        /// <summary>
        /// 当前设置的FileSystemWatcher对象
        /// </summary>
        public FileSystemWatcher FileWatcher { get; set; }

        /// <summary>
        /// Watcher对象带的文件路径
        /// </summary>
        public string FullName { get; }

        /// <summary>
        /// 变化的类型
        /// </summary>
        public WatcherChangeTypes ChangeType { get; set; }

        /// <summary>
        ///最后的操作时间 
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        
        /// <summary>
        /// 缓存正在使用该资料的窗口
        /// </summary>
        public Dictionary<IntPtr, string> Windows { get; set; } = new Dictionary<IntPtr, string>();

        /// <summary>
        /// Updates ChangeType and LastUpdateTime together, so the timestamp always belongs to the
        /// latest change recorded through this method.
        /// </summary>
        public  void SetState(WatcherChangeTypes watcherChangeTypes)
        {
            LastUpdateTime = DateTime.Now;
            ChangeType = watcherChangeTypes;
        }

    }

    public class WatcherItemChange123
    {
        /// <summary>
        /// The timestamp is taken at construction, so it records when this object was created, not
        /// when the file changed.
        /// </summary>
        public WatcherItemChange123()
        {
            LastUpdateTime = DateTime.Now;
        }

        public string FullName { get; set; }

        public WatcherChangeTypes ChangeType { get; set; }

        /// <summary>
        ///最后的操作时间 
        /// </summary>
        public DateTime LastUpdateTime { get; set; }


    }
}
