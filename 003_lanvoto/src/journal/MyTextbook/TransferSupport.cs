/*
 * What the journal transfer code (TBsDownloadManager) works with: shared instances, the logon user and
 * storage folders, name encryption, the chapter tree files, the server calls, bookmark files and logging.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using lanvoto.journal.DAO;
using lanvoto.journal.DAO.ODBC;
using Newtonsoft.Json;
using SELMELIO.Data.Config;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;

namespace lanvoto.journal.MyTextbook
{
    /// <summary>One shared instance per type.</summary>
    internal static class Singleton
    {
        private static readonly ConcurrentDictionary<Type, object> mInstances = new ConcurrentDictionary<Type, object>();

        public static T Get<T>() where T : class, new()
        {
            return (T)mInstances.GetOrAdd(typeof(T), t => new T());
        }
    }

    /// <summary>Log lines of the transfer code, written through SELMELIO's LogHelper.</summary>
    internal class logger
    {
        private static readonly logger mInstance = new logger();

        public static logger Instance()
        {
            return mInstance;
        }

        public void Error(string msg)
        {
            LogHelper.Instance.Error(msg);
        }

        public void Warn(string msg)
        {
            LogHelper.Instance.Info("WARN " + msg);
        }

        public void Info(string msg)
        {
            LogHelper.Instance.Info(msg);
        }

        public void Debug(string msg)
        {
            LogHelper.WriteLog(msg);
        }
    }

    /// <summary>Manager of the shelf items while they download (shared).</summary>
    internal class TBsInfoManager
    {
    }

    /// <summary>The transfer records in work; mDownloadingLock keeps resume and removal of a running book apart.</summary>
    internal class TransTBsRecords
    {
        public object mDownloadingLock = new object();
    }

    internal static class GlobalConst
    {
        public const string CONTENT_FREE = "free";
        /// <summary>Extension of a stored (encrypted) content file.</summary>
        public const string FILE_CONTENT_SDF_PLUS = ".sdfp";
        /// <summary>Separator before the content file name in a server book address.</summary>
        public const string FILE_CONTENT_SDF_SPLIT = "/";
        public const string FILE_CONTENT_STYLE_JS = ".js";
        public const int MODE_TEACH = 1;
    }

    internal static class TBResourceState
    {
        public const string FULL = "FULL";
    }

    internal static class ResourceType
    {
        public const string SDFRES = "SDFRES";
    }

    /// <summary>Makes a name unreadable but stable: the hex MD5 of the text.</summary>
    internal class AESLocal
    {
        public string EncryptNAME(string name)
        {
            return new Md5Helper().GetMd5(name ?? string.Empty);
        }

        public string EncryptNAME(byte[] name)
        {
            return EncryptNAME(Encoding.UTF8.GetString(name));
        }
    }

    /// <summary>The textbook open in the reader (none in this library).</summary>
    internal class SDEBook
    {
        public static SDEBook CurrentTextBook { get; set; }

        public string TextBookId { get; set; }
    }

    /// <summary>Ids of the download tasks.</summary>
    internal class TasksManager
    {
        private int mLastId;

        public int FGetTaskItemId(int kind, out int id)
        {
            id = Interlocked.Increment(ref mLastId);
            return ErrCode.SUCCESS;
        }
    }

    internal class TBFileProcessFactory
    {
        public static T Get<T>() where T : class, new()
        {
            return Singleton.Get<T>();
        }
    }

    /// <summary>The chapter tree of a textbook, kept as treemain.json in its resource folder.</summary>
    internal class TBFilesOper
    {
        private static string TreeFile(string tbId)
        {
            return Path.Combine(Singleton.Get<GlobalParamMgr>().ResPath + tbId, "treemain.json");
        }

        public ChaptersModelList ReadTreeMainJsonResult(string tbId)
        {
            string file = TreeFile(tbId);
            return File.Exists(file) ? JsonConvert.DeserializeObject<ChaptersModelList>(File.ReadAllText(file)) : new ChaptersModelList();
        }

        /// <summary>Stores the tree with the chapters' states.</summary>
        public void SetDataState(IEnumerable<ChaptersModel> chapters, string tbId)
        {
            string file = TreeFile(tbId);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(chapters));
        }

        /// <summary>Names of the content files of the chapters in the textbook's book folder.</summary>
        public List<string> GetChapterFiles(ChaptersModelList chapters, string tbId)
        {
            return chapters.Where(c => !string.IsNullOrEmpty(c.ChptrAs)).Select(c => c.ChptrAs + GlobalConst.FILE_CONTENT_SDF_PLUS).ToList();
        }

        /// <summary>Deletes the textbook's resource folder.</summary>
        public void DelTBResFiles(string tbId, IEnumerable<ChaptersModel> chapters)
        {
            string dir = Singleton.Get<GlobalParamMgr>().ResPath + tbId;
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
    }

    internal class JSonSerializer
    {
        public void DeserializeObject(string json, ref ChaptersModelList chapters)
        {
            chapters = JsonConvert.DeserializeObject<ChaptersModelList>(json) ?? chapters;
        }

        public void DeserializeObject(string json, out ResultOfGetChaptersInfo result)
        {
            result = JsonConvert.DeserializeObject<ResultOfGetChaptersInfo>(json ?? string.Empty) ?? new ResultOfGetChaptersInfo();
        }
    }

    /// <summary>Server reply with the chapters of a textbook.</summary>
    internal class ResultOfGetChaptersInfo
    {
        public ResultCode Result { get; set; } = new ResultCode();

        public List<ChaptersModel> ResData { get; set; } = new List<ChaptersModel>();

        internal class ResultCode
        {
            public int Code { get; set; }
        }
    }

    /// <summary>A change record of a chapter's script for a user.</summary>
    internal class TbJsChgRecMdl
    {
        public string user_jn { get; set; }
        public string chptr_res_id { get; set; }
        public string chg_rec { get; set; }
    }

    /// <summary>Calls to the reader server at GlobalConfig.ApiPath (journal/…).</summary>
    internal class ReaderSvrProcess
    {
        private static string Get(string path, string tbId)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(GlobalConfig.ApiPath + "journal/" + path + "?tbId=" + Uri.EscapeDataString(tbId ?? string.Empty));
            }
        }

        /// <summary>The textbook's chapters (a JSON list).</summary>
        public string GetServerTextbookChapter2(string tbId)
        {
            return Get("chapters", tbId);
        }

        /// <summary>The textbook's chapters down to the resources ({Result:{Code}, ResData:[…]}).</summary>
        public string GetServerTextbookChapterInfoUnderres(string tbId)
        {
            return Get("chaptersUnderRes", tbId);
        }

        /// <summary>The script change records of the textbook to apply and to take back.</summary>
        public void GetAllJsChgRecordByTbId(string userId, string tbId, out IList<TbJsChgRecMdl> counter, out IList<TbJsChgRecMdl> deleter)
        {
            var reply = JsonConvert.DeserializeObject<Dictionary<string, List<TbJsChgRecMdl>>>(Get("jsChgRecords", tbId) ) ?? new Dictionary<string, List<TbJsChgRecMdl>>();
            counter = reply.ContainsKey("counter") ? reply["counter"] : null;
            deleter = reply.ContainsKey("deleter") ? reply["deleter"] : null;
        }

        /// <summary>Tells the server that the download of the textbook is cancelled.</summary>
        public GlobalResult DeleteCancledDownload(string tbId, string contentType)
        {
            try
            {
                Get("cancelDownload", tbId);
                return new GlobalResult { Code = ErrCode.SUCCESS };
            }
            catch (Exception ex)
            {
                return new GlobalResult { Code = ErrCode.TSS_SQL_FAILED, Desc = ex.Message };
            }
        }
    }

    internal class TextBookInfo
    {
        public string Id { get; set; }
    }

    /// <summary>Bookmark files of a user's textbook: the files in ResUserForIsolate\user\tbId.</summary>
    internal class TextBookInfoBll
    {
        private static string Dir(string userId, string tbId)
        {
            return Path.Combine(Singleton.Get<GlobalParamMgr>().ResUserForIsolate + userId, tbId);
        }

        public List<TextBookInfo> LoadBookInfoByTbId(string userId, string role, string tbId)
        {
            string dir = Dir(userId, tbId);
            return Directory.Exists(dir) ? Directory.GetFiles(dir).Select(f => new TextBookInfo { Id = Path.GetFileName(f) }).ToList() : null;
        }

        public bool DeleteFromLocalByBKId(string userId, string role, string id, string tbId)
        {
            try
            {
                File.Delete(Path.Combine(Dir(userId, tbId), id));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace lanvoto.journal.operation
{
    /// <summary>The reading history of the textbooks.</summary>
    internal class GetBookHistoryTasker
    {
        /// <summary>Deletes the user's history entries of the chapters (keys as stored in FileName).</summary>
        public bool DeleteOpenBookHistory(string userId, string[] chapterKeys)
        {
            return chapterKeys.All(key => GlobalResult.Run(conn => conn.Execute("DELETE FROM OpenBookHistory WHERE UsreID = ? AND FileName = ?", userId, key)).Code == ErrCode.SUCCESS);
        }
    }
}

namespace acs.sdk
{
    internal class FilePackage
    {
        /// <summary>True when the file is missing (or, with bCheckSize, empty).</summary>
        public bool IsFileNeedsDownload(string path, bool bCheckSize)
        {
            return !File.Exists(path) || (bCheckSize && new FileInfo(path).Length == 0);
        }
    }
}

namespace SELMELIO.Models
{
    internal class LogonUserModel
    {
        public string UserId { get; set; } = string.Empty;
    }

    /// <summary>The logon user, mode and server state, and the storage folders (ending with a separator) under AppConfig.LibDataFolder.</summary>
    internal class GlobalParamMgr
    {
        public LogonUserModel LogonUser { get; set; } = new LogonUserModel();

        public int LogonMode { get; set; }

        /// <summary>0 while the server is reachable.</summary>
        public int ServerStatus { get; set; } = 1;

        public string ResPath => Folder("res");
        public string ResTBThumPath => Folder("thumb");
        public string ResTBImageForWeb => Folder("web");
        public string ResUserForIsolate => Folder("user");

        private static string Folder(string name)
        {
            return Path.Combine(AppConfig.Instance.LibDataFolder, name) + Path.DirectorySeparatorChar;
        }
    }
}

namespace lanvoto.utility
{
    internal static class StringHelper
    {
        public static bool StringEquals(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Applies (ShareFiles) or takes back (UnShareFiles) a chapter's script change record in a folder.</summary>
    internal static class Utility
    {
        public static void ShareFiles(string dir, string chptrResId, string chgRec, string userJn)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, chptrResId + GlobalConstJs), chgRec ?? string.Empty);
        }

        public static void UnShareFiles(string dir, string chptrResId, string chgRec, string userJn)
        {
            File.Delete(Path.Combine(dir, chptrResId + GlobalConstJs));
        }

        private const string GlobalConstJs = lanvoto.journal.MyTextbook.GlobalConst.FILE_CONTENT_STYLE_JS;
    }
}
