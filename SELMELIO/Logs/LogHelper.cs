using System;
using System.IO;
using System.Text;

namespace SELMELIO.Logs
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public enum SystemLogType
    {
        Message,
        Error
    }

    /// <summary>
    /// 纯文本日志：LogFolder下每天一个文件（默认%LocalAppData%\SELMELIO\Logs）
    /// </summary>
    public class LogHelper
    {
        private static readonly object mLock = new object();

        public static LogHelper Instance { get; } = new LogHelper();

        public static LogHelper Logger => Instance;

        public static readonly LoggerDev mLoggerDev = new LoggerDev();

        public static string LogFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SELMELIO", "Logs");

        public void Error(string msg)
        {
            Write("ERROR", msg);
        }

        public void Error(Exception ex)
        {
            Write("ERROR", ex?.ToString());
        }

        public void Info(string msg)
        {
            Write("INFO", msg);
        }

        public void WriteError(Exception ex)
        {
            Write("ERROR", ex?.ToString());
        }

        public static void WriteLog(string msg)
        {
            Write("INFO", msg);
        }

        public static void WriteLog(Type type, string msg)
        {
            Write("INFO", type?.FullName + ": " + msg);
        }

        public static void WriteLog(Type type, string msg, Exception ex)
        {
            Write("ERROR", type?.FullName + ": " + msg + Environment.NewLine + ex);
        }

        /// <summary>用作日志前缀的类路径</summary>
        public object GetClassPath(string fullName)
        {
            return fullName;
        }

        public static void WriteRecord(string msg)
        {
            Write("RECORD", msg, "record");
        }

        public static void Log(SystemLogType type, string msg)
        {
            Write(type.ToString().ToUpperInvariant(), msg);
        }

        /// <summary>向当天的文件（"log"或其他前缀）追加一行；不抛异常</summary>
        internal static void Write(string level, string msg, string prefix = "log")
        {
            try
            {
                lock (mLock)
                {
                    Directory.CreateDirectory(LogFolder);
                    string file = Path.Combine(LogFolder, prefix + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                    string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine;
                    File.AppendAllText(file, line, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // 写日志不能影响调用方
            }
        }
    }

    /// <summary>开发日志（LogHelper.mLoggerDev）</summary>
    public class LoggerDev
    {
        public void Write(LogLevel level, string msg)
        {
            LogHelper.Write(level.ToString().ToUpperInvariant(), msg, "dev");
        }

        public void WriteObject(LogLevel level, object tag, object value)
        {
            Write(level, tag + ": " + value);
        }
    }
}
