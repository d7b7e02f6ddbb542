using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SQLite;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 共享数据: 传输列表, 数据目录, 服务器 (ConfigHelper.WebServerUrl) 与登录凭据
    /// </summary>
    public static class GlobalData
    {
        public static TransferListHelper TransFilesList { get; set; }

        public static string DTPServer
        {
            get { return ConfigHelper.WebServerUrl.TrimEnd('/'); }
        }

        public static string GetAppPath()
        {
            return ZaldeNix.LantevanPathHelper.GetDataDir();
        }

        public class data
        {
            public static data Default { get; } = new data();

            public string mmLoginToken
            {
                get { return HttpHelper.AccessToken; }
            }

            public string mLoginGUID
            {
                get { return CommonParamter.Instance.ClientId; }
            }
        }
    }

    /// <summary>
    /// 当前用户 (资源路径 "{StudyDisk}/{UserTicket}/...") 与本机
    /// </summary>
    public class CurrentUser
    {
        public string StudyDisk { get; set; } = "studydisk";
        public string UserTicket { get; set; }
        public string CName { get; set; }
    }

    public class CurrentDevice
    {
        public string Guid { get; set; }
        public string DeviceGUID { get; set; }
    }

    public static class DataHelper
    {
        /// <summary>登录后的用户, 未登录为 null</summary>
        public static CurrentUser GetCurrentUser()
        {
            string uid = CommonParamter.Instance.LoginUserId;
            return string.IsNullOrEmpty(uid) ? null : new CurrentUser { UserTicket = uid, CName = CommonParamter.Instance.LoginUserName };
        }

        /// <summary>本机: 以客户端编号为设备编号</summary>
        public static CurrentDevice GetCurrentDevice()
        {
            return new CurrentDevice { Guid = CommonParamter.Instance.ClientId, DeviceGUID = CommonParamter.Instance.ClientId };
        }

        public static string CheckedLen(string text, int max = 200)
        {
            return text == null || text.Length <= max ? text : text.Substring(0, max);
        }
    }

    public static class BLL
    {
        public static CurrentDevice GetCustomDevice()
        {
            return DataHelper.GetCurrentDevice();
        }

        public static string GetCurUserID()
        {
            return CommonParamter.Instance.LoginUserId;
        }
    }

    /// <summary>上传的去向: MsgRelateUrl 为用户目录下的相对路径 (空: 用户目录本身)</summary>
    public class VisitInfo
    {
        public bool IsHaveToModifyDB { get; set; }
        public string MsgRelateUrl { get; set; } = "";
    }

    public static class VisitUserInfo
    {
        public static VisitInfo GetVisitInfoByID(string deviceGuid)
        {
            return new VisitInfo();
        }

        /// <summary>记下用户新头像 (CommonParamter.UserPhotoPathName)</summary>
        public static bool VisitUserPhotoChange(UserPhoto photo, VisitInfo info)
        {
            CommonParamter.Instance.UserPhotoPathName = photo.FilePath;
            return true;
        }
    }

    public class UserPhoto
    {
        public UserPhoto(string userId, string filePath, string md5, bool isDefault)
        {
            UserId = userId;
            FilePath = filePath;
            MD5 = md5;
            IsDefault = isDefault;
        }

        public string UserId { get; }
        public string FilePath { get; }
        public string MD5 { get; }
        public bool IsDefault { get; }
    }

    [Table("UserPackageInfo")]
    public class UserPackageInfo
    {
        [PrimaryKey]
        public string MD5 { get; set; }
    }

    [Table("ServerUser")]
    public class UserInfoModel
    {
        [PrimaryKey]
        public long UserId { get; set; }
    }

    /// <summary>
    /// 本地库 (SQLiteHelper.SqliteConn) 中的用户, 上传包与教材信息
    /// </summary>
    public static class DBBLL
    {
        public static UserInfoModel GetServerUser(long userId)
        {
            SQLiteHelper.SqliteConn.CreateTable<UserInfoModel>();
            return SQLiteHelper.SqliteConn.Find<UserInfoModel>(userId);
        }

        public static void AddServerUser(UserInfoModel user)
        {
            SQLiteHelper.SqliteConn.CreateTable<UserInfoModel>();
            SQLiteHelper.SqliteConn.InsertOrReplace(user);
        }

        public static void AddNewUserPackageInfo(UserPackageInfo info)
        {
            SQLiteHelper.SqliteConn.CreateTable<UserPackageInfo>();
            SQLiteHelper.SqliteConn.InsertOrReplace(info);
        }

        public static void AddTextBookInfo(TextBookInfoModel info)
        {
            SQLiteHelper.SqliteConn.CreateTable<TextBookInfoModel>();
            if (GetTextBookInfo(info.BookId.ToString()) == null)
            {
                SQLiteHelper.SqliteConn.Insert(info);
            }
        }

        public static TextBookInfoModel GetTextBookInfo(string bookId)
        {
            long id;
            if (!long.TryParse(bookId, out id))
            {
                return null;
            }
            return SQLiteHelper.SqliteConn.Table<TextBookInfoModel>().Where(t => t.BookId == id).FirstOrDefault();
        }
    }

    /// <summary>
    /// 章节目录表 chapterModel; ExecuteSqlCommand 的 {0}..{n} 作为参数传入
    /// </summary>
    public class scdDatabaseEntities
    {
        public scdDatabaseEntities()
        {
            SQLiteHelper.SqliteConn.Execute("CREATE TABLE IF NOT EXISTS chapterModel (PersonalBookId, CreateTime, ChapterId, ChapterName, Path, TaskUid, TotalSize, ParentId, Preserve)");
        }

        public scdDatabaseEntities Database
        {
            get { return this; }
        }

        public int ExecuteSqlCommand(string sql, params object[] args)
        {
            return SQLiteHelper.SqliteConn.Execute(Regex.Replace(sql, @"\{(\d+)\}", m => "?" + (int.Parse(m.Groups[1].Value) + 1)), args);
        }
    }

    /// <summary>
    /// 教材服务器 (ConfigHelper.WebServerUrl) 与日志
    /// </summary>
    public class Package
    {
        public static Package Info { get; } = new Package();

        public string BookServer
        {
            get { return ConfigHelper.WebServerUrl.TrimEnd('/') + "/"; }
        }

        /// <summary>章节页面名的前缀 (无)</summary>
        public string NoCodeModuleName { get; } = "";

        public PackageLog Log { get; } = new PackageLog();

        public class PackageLog
        {
            public void W(string msg)
            {
                LogHelper.WriteLog(msg);
            }
        }
    }

    /// <summary>
    /// 字典表 (本地库 Constants 表, 按 CSID 分组: ConstValue 为 [{Name, Value(Code)}])
    /// </summary>
    public class LocalDataService
    {
        private static readonly LocalDataService mInstance = new LocalDataService();

        public static LocalDataService Instance()
        {
            return mInstance;
        }

        public List<Consts> Datas
        {
            get
            {
                try
                {
                    int id;
                    return SQLiteHelper.SqliteConn.Table<ConstantsModel>().ToList()
                        .Where(c => int.TryParse(c.CSID, out id))
                        .GroupBy(c => c.CSID)
                        .Select(g => new Consts
                        {
                            ConstId = int.Parse(g.Key),
                            ConstText = g.Key,
                            ConstValue = JsonConvert.SerializeObject(g.Select(c => new MetaData { Name = c.Name, Value = c.Code }))
                        }).ToList();
                }
                catch (SQLiteException)
                {
                    return null;
                }
            }
        }
    }

    /// <summary>字典表编号 (CSID)</summary>
    public enum DictedDataType
    {
        BoookPressVersion = 1012,
        ContentType = 1002,
        Discipline = 1009,
        EducationStage = 1007,
        MaterialManualType = 1003,
        Pedagogy = 1004,
        ResourceType = 1005,
        Grade = 1008,
        MederiaType = 1006,
        Subject = 1011,
        Category = 1013,
        ResourceAuth = 1014,
        SchoolSection = 1015
    }

    /// <summary>
    /// 默认字典原保存在混淆器的字符串表中，不属于本产品：GuidTo16String返回空列表，
    /// 列表仅由本地Constants表(LocalDataService)填充。
    /// 内部类：仅在本程序集的此命名空间中代替System.Guid(CommonHandle)
    /// </summary>
    internal static class Guid
    {
        public static string GuidTo16String(string key)
        {
            return "[]";
        }
    }

    /// <summary>下载与上传队列 (共享传输列表 GlobalData.TransFilesList 中该方向的文件)</summary>
    public class DownLoadFileLib
    {
        private static readonly DownLoadFileLib mInstance = new DownLoadFileLib();

        public static DownLoadFileLib Instance()
        {
            return mInstance;
        }

        /// <summary>已完成并已报告的文件编号</summary>
        public Dictionary<string, bool> CompletedIds { get; } = new Dictionary<string, bool>();

        public List<TransferFileModel> getSourceLIst()
        {
            return SourceList(TransferType.Download);
        }

        internal static List<TransferFileModel> SourceList(TransferType type)
        {
            var list = GlobalData.TransFilesList;
            return list == null ? new List<TransferFileModel>() : list.WaitTransList.Where(t => t.TransType == type).ToList();
        }
    }

    public class UploadFileLib
    {
        private static readonly UploadFileLib mInstance = new UploadFileLib();

        public static UploadFileLib Instance()
        {
            return mInstance;
        }

        public List<TransferFileModel> getSourceLIst()
        {
            return DownLoadFileLib.SourceList(TransferType.UpLoad);
        }
    }

    public static class ConfigurationManagerHelper
    {
        /// <summary>appSettings "DebugMode" = true: 调试模式</summary>
        public static bool IsDebugMode(Type type)
        {
            bool debug;
            return bool.TryParse(ConfigurationManager.AppSettings["DebugMode"], out debug) && debug;
        }
    }

    public static class SchemeHelper
    {
        /// <summary>本产品的协议地址 WELDEDEX-LANTEVAN://</summary>
        public static bool IsValidLantevanUri(string url)
        {
            return url != null && url.StartsWith("WELDEDEX-LANTEVAN://", StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class FileLogger
    {
        public static void Debug(string msg)
        {
            LogHelper.WriteLog(msg);
        }
    }

    public static class LocalDebugHelper
    {
        public static void WriteLine(string msg)
        {
            System.Diagnostics.Debug.WriteLine(msg);
        }
    }

    public static class StringUtility
    {
        /// <summary>用户地址 (…/用户编号) 的最后一段; 非地址原样返回</summary>
        public static string Uri2GuidString(string uri)
        {
            return uri == null ? null : uri.TrimEnd('/').Substring(uri.TrimEnd('/').LastIndexOf('/') + 1);
        }
    }

    public class TimeUtility
    {
        public static TimeUtility Instance { get; } = new TimeUtility();

        public string GetCurrentTime()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
