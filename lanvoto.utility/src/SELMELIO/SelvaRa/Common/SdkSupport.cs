using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SQLite;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// SDK 日志 (写入 LogHelper 的日志文件)
    /// </summary>
    public class SdkLog
    {
        public void Debug(string msg)
        {
            LogHelper.WriteLog(msg);
        }

        public void TraceDebug(string msg)
        {
            System.Diagnostics.Debug.WriteLine(msg);
        }

        public void Error(string msg, Exception ex)
        {
            LogHelper.WriteLog(typeof(SdkLog), msg, ex);
        }

        public void LogInformation(string msg)
        {
            LogHelper.WriteLog(msg);
        }
    }

    public static class SdkConstant
    {
        public static readonly SdkLog Log = new SdkLog();

        /// <summary>
        /// 请求超时 (毫秒)
        /// </summary>
        public const int DefaultTimeout = 30000;
    }

    public static class Global
    {
        public static readonly SdkLog DLogger = SdkConstant.Log;

        /// <summary>
        /// 服务端应答是否经过 url 编码 (和 AES 加密)
        /// </summary>
        public static bool isEncodeUrl;

        /// <summary>
        /// 本地库; 打不开时为 null (记录和查询随之跳过)
        /// </summary>
        public static SQLiteConnection SdkSQLiteDB
        {
            get
            {
                try
                {
                    return SQLiteHelper.SqliteConn;
                }
                catch (Exception ex)
                {
                    SdkConstant.Log.Error("SdkSQLiteDB", ex);
                    return null;
                }
            }
        }
    }

    public enum SdkReportResultCode : long
    {
        Success = 0,
        NET_REQ_HEADER_ERR = 1001,
        WEB_CODE = 10000
    }

    /// <summary>
    /// 一次请求的统计记录
    /// </summary>
    public class SdkReport
    {
        public const string KIT = "kit";

        public string module;
        public string action;
        public long flushId;
        public long resultCode;
        public string message;
        public int reqDuration;
        public string tag1;
        public DateTime time;

        public void FillData(string module, string action, long flushId, long resultCode, string message = null, int reqDuration = 0)
        {
            this.module = module;
            this.action = action;
            this.flushId = flushId;
            this.resultCode = resultCode;
            this.message = message;
            this.reqDuration = reqDuration;
            this.time = DateTime.Now;
        }
    }

    /// <summary>
    /// 请求统计记录写入本地库 (表 T_sdk_report)
    /// </summary>
    public class SdkReportDataMgr
    {
        public static long flushId;

        public void InsertReport(List<SdkReport> reports, SQLiteConnection db)
        {
            try
            {
                db.Execute("CREATE TABLE IF NOT EXISTS T_sdk_report (module varchar, action varchar, flushId integer, resultCode integer, message varchar, reqDuration integer, tag1 varchar, time varchar)");
                foreach (var r in reports)
                {
                    db.Execute("INSERT INTO T_sdk_report VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                        r.module, r.action, r.flushId, r.resultCode, r.message, r.reqDuration, r.tag1, r.time.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }
            catch (Exception ex)
            {
                SdkConstant.Log.Error("InsertReport", ex);
            }
        }
    }

    public static class DataAccessMgr
    {
        /// <summary>
        /// 查询结果; 出错 (如表不存在) 时为 null
        /// </summary>
        public static DataTable GetDataTable(SQLiteConnection db, string sql, params object[] args)
        {
            try
            {
                return SQLiteHelper.ExecuteDataTable(db, sql, args);
            }
            catch (Exception ex)
            {
                SdkConstant.Log.Error("GetDataTable: " + sql, ex);
                return null;
            }
        }
    }

    public static class SdkExtensions
    {
        public static string ToJsonString(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static string SValue(this Dictionary<string, string> values, string key)
        {
            string value;
            return values != null && key != null && values.TryGetValue(key, out value) ? value : null;
        }

        public static bool SValueToBool(this object value, bool defaultValue)
        {
            bool result;
            return bool.TryParse(Convert.ToString(value), out result) ? result : defaultValue;
        }
    }

    public static class EncryptHelper
    {
        public static string MD5EncryptFile(string fileFullName)
        {
            return ConvertHelper.ConvertMd5(fileFullName);
        }

        public static string UrlDecode(string text, Encoding encoding)
        {
            return HttpUtility.UrlDecode(text, encoding);
        }

        /// <summary>
        /// AES (ECB, PKCS7) 解密 Base64 密文; 密钥为 skey 的 UTF-8 字节补足到 16/24/32 字节; 失败返回 null
        /// </summary>
        public static string DecryptByAES(string cipherBase64, string key)
        {
            try
            {
                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                int size = keyBytes.Length <= 16 ? 16 : keyBytes.Length <= 24 ? 24 : 32;
                Array.Resize(ref keyBytes, size);
                using (var aes = Aes.Create())
                {
                    aes.Key = keyBytes;
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;
                    byte[] data = Convert.FromBase64String(cipherBase64);
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class ConvertHelper
    {
        public static string ConvertMd5(string fileFullName)
        {
            return new Md5Helper().GetFileMd5Value(fileFullName);
        }
    }

    /// <summary>
    /// 传输进度的汇集 (各下载线程报告进度)
    /// </summary>
    public class TransportSkeletonMgr
    {
        public static readonly TransportSkeletonMgr Instance = new TransportSkeletonMgr();

        private readonly List<TransferFileModel> mTransFiles = new List<TransferFileModel>();

        public event TransportChildHandler TransferChild;

        public void AddTransFile(TransferFileModel transFile)
        {
            lock (mTransFiles)
            {
                if (!mTransFiles.Contains(transFile))
                {
                    mTransFiles.Add(transFile);
                }
            }
        }

        public void OnTransferChild(TransferFileModel transFile, long transSize, int transState, string message)
        {
            transFile.TransferSize = transSize;
            if (transState != (int)TransferState.Trans_Ing)
            {
                lock (mTransFiles)
                {
                    mTransFiles.Remove(transFile);
                }
            }
            TransferChild?.Invoke(transFile, transSize, transState, message);
        }
    }

    public static class FileHelper
    {
        /// <summary>
        /// 按下载地址得到本地保存路径 (程序目录下 Download\文件名)
        /// </summary>
        public static string GetFileFullNameByUrlPath(string url)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Download", Path.GetFileName(new Uri(url).AbsolutePath));
        }

        /// <summary>
        /// 用户数据目录 (%LocalAppData%\SELMELIO)
        /// </summary>
        public static string GetAppUserFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SELMELIO");
        }

        public static string GetAppUserCfgDir()
        {
            return Directory.CreateDirectory(Path.Combine(GetAppUserFolder(), "Config")).FullName;
        }

        public static string GetConstantsCascadeFile()
        {
            return Path.Combine(GetAppUserCfgDir(), "cascade.json");
        }

        public static string GetConstantsCascadeVertionFile()
        {
            return Path.Combine(GetAppUserCfgDir(), "cascade_version.json");
        }

        public static bool Exists(string fileName)
        {
            return File.Exists(fileName);
        }

        public static string ReadFromFile(string fileName)
        {
            return File.Exists(fileName) ? File.ReadAllText(fileName) : string.Empty;
        }

        public static void WriteToFile(string fileName, string head, string content)
        {
            File.WriteAllText(fileName, head + content);
        }
    }
}
