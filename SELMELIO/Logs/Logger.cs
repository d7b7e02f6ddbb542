using System;

namespace SELMELIO.Logs
{
    /// <summary>由LogInfo.Normal/Error生成、供Logger.writeMyLogs写入的一条日志</summary>
    public class LogInfo
    {
        public string Level { get; set; }

        public string ClassPath { get; set; }

        public string Message { get; set; }

        public static LogInfo Normal(object classPath, string message)
        {
            return new LogInfo { Level = "INFO", ClassPath = classPath?.ToString(), Message = message };
        }

        public static LogInfo Error(object classPath, string message)
        {
            return new LogInfo { Level = "ERROR", ClassPath = classPath?.ToString(), Message = message };
        }
    }

    /// <summary>通过LogHelper的文件写日志的静态日志类</summary>
    public class Logger
    {
        public static Logger Instance { get; } = new Logger();

        public void Info(string msg)
        {
            LogHelper.Write("INFO", msg);
        }

        public static void Error(string msg)
        {
            LogHelper.Write("ERROR", msg);
        }

        public static void Error(string msg, Exception ex)
        {
            LogHelper.Write("ERROR", msg + Environment.NewLine + ex);
        }

        public static void Debug(string msg)
        {
            LogHelper.Write("DEBUG", msg, "dev");
        }

        public static void Log(string msg)
        {
            LogHelper.Write("INFO", msg);
        }

        public static void WriteInformationLog<T>(string msg)
        {
            LogHelper.Write("INFO", typeof(T).FullName + ": " + msg);
        }

        public static void WriteDebugLog<T>(string msg)
        {
            LogHelper.Write("DEBUG", typeof(T).FullName + ": " + msg, "dev");
        }

        public static void WriteErrorLog<T>(string msg)
        {
            LogHelper.Write("ERROR", typeof(T).FullName + ": " + msg);
        }

        public static void writeMyLogs(LogInfo info)
        {
            if (info != null)
            {
                LogHelper.Write(info.Level, info.ClassPath + ": " + info.Message);
            }
        }

        /// <summary>把文本追加到以给定名称为前缀的当天文件</summary>
        public static void writeLogsToFile(string msg, string fileName)
        {
            LogHelper.Write("INFO", msg, string.IsNullOrEmpty(fileName) ? "log" : fileName);
        }
    }
}
