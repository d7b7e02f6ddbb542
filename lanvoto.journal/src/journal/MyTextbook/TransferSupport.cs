/*
 * 期刊传输代码(TBsDownloadManager)所用的：共享实例、登录用户与存储文件夹、名称加密、
 * 章节树文件、服务器调用、书签文件与日志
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
    /// <summary>每个类型一个共享实例</summary>
    internal static class Singleton
    {
        private static readonly ConcurrentDictionary<Type, object> mInstances = new ConcurrentDictionary<Type, object>();

        public static T Get<T>() where T : class, new()
        {
            return (T)mInstances.GetOrAdd(typeof(T), t => new T());
        }
    }

    /// <summary>传输代码的日志，经SELMELIO的LogHelper写出</summary>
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

    /// <summary>下载中书架项的管理对象(共享)</summary>
    internal class TBsInfoManager
    {
    }

    /// <summary>处理中的传输记录；mDownloadingLock使运行中书的恢复与移除互斥</summary>
    internal class TransTBsRecords
    {
        public object mDownloadingLock = new object();
    }

    internal static class GlobalConst
    {
        public const string CONTENT_FREE = "free";
        /// <summary>保存的(加密)内容文件的扩展名</summary>
        public const string FILE_CONTENT_SDF_PLUS = ".sdfp";
        /// <summary>服务器书地址中内容文件名前的分隔符</summary>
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

    /// <summary>使名称不可读但固定：文本的十六进制MD5</summary>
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

    /// <summary>阅读器中打开的教材(本库中无)</summary>
    internal class SDEBook
    {
        public static SDEBook CurrentTextBook { get; set; }

        public string TextBookId { get; set; }
    }

    /// <summary>下载任务的Id</summary>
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

    /// <summary>教材的章节树，保存为资源文件夹中的treemain.json</summary>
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

        /// <summary>保存带章节状态的树</summary>
        public void SetDataState(IEnumerable<ChaptersModel> chapters, string tbId)
        {
            string file = TreeFile(tbId);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(chapters));
        }

        /// <summary>教材书文件夹中各章节内容文件的名称</summary>
        public List<string> GetChapterFiles(ChaptersModelList chapters, string tbId)
        {
            return chapters.Where(c => !string.IsNullOrEmpty(c.ChptrAs)).Select(c => c.ChptrAs + GlobalConst.FILE_CONTENT_SDF_PLUS).ToList();
        }

        /// <summary>删除教材的资源文件夹</summary>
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

    /// <summary>服务器返回的教材章节</summary>
    internal class ResultOfGetChaptersInfo
    {
        public ResultCode Result { get; set; } = new ResultCode();

        public List<ChaptersModel> ResData { get; set; } = new List<ChaptersModel>();

        internal class ResultCode
        {
            public int Code { get; set; }
        }
    }

    /// <summary>用户某章节脚本的变更记录</summary>
    internal class TbJsChgRecMdl
    {
        public string user_jn { get; set; }
        public string chptr_res_id { get; set; }
        public string chg_rec { get; set; }
    }

    /// <summary>调用GlobalConfig.ApiPath的阅读器服务器(journal/…)</summary>
    internal class ReaderSvrProcess
    {
        private static string Get(string path, string tbId)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(GlobalConfig.ApiPath + "journal/" + path + "?tbId=" + Uri.EscapeDataString(tbId ?? string.Empty));
            }
        }

        /// <summary>教材的章节(JSON列表)</summary>
        public string GetServerTextbookChapter2(string tbId)
        {
            return Get("chapters", tbId);
        }

        /// <summary>教材的章节直至资源({Result:{Code}, ResData:[…]})</summary>
        public string GetServerTextbookChapterInfoUnderres(string tbId)
        {
            return Get("chaptersUnderRes", tbId);
        }

        /// <summary>教材要应用与撤回的脚本变更记录</summary>
        public void GetAllJsChgRecordByTbId(string userId, string tbId, out IList<TbJsChgRecMdl> counter, out IList<TbJsChgRecMdl> deleter)
        {
            var reply = JsonConvert.DeserializeObject<Dictionary<string, List<TbJsChgRecMdl>>>(Get("jsChgRecords", tbId) ) ?? new Dictionary<string, List<TbJsChgRecMdl>>();
            counter = reply.ContainsKey("counter") ? reply["counter"] : null;
            deleter = reply.ContainsKey("deleter") ? reply["deleter"] : null;
        }

        /// <summary>通知服务器教材的下载已取消</summary>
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

    /// <summary>用户教材的书签文件：ResUserForIsolate\user\tbId中的文件</summary>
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
    /// <summary>教材的阅读历史</summary>
    internal class GetBookHistoryTasker
    {
        /// <summary>删除用户对这些章节的历史记录(键同FileName中保存的)</summary>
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
        /// <summary>文件不存在(bCheckSize时或为空)时为true</summary>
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

    /// <summary>登录用户、模式、服务器状态，以及AppConfig.LibDataFolder下的存储文件夹(以分隔符结尾)</summary>
    internal class GlobalParamMgr
    {
        public LogonUserModel LogonUser { get; set; } = new LogonUserModel();

        public int LogonMode { get; set; }

        /// <summary>服务器可连接时为0</summary>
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

    /// <summary>在文件夹中应用(ShareFiles)或撤回(UnShareFiles)章节的脚本变更记录</summary>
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
