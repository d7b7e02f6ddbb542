using System;

namespace SELMELIO.Logs
{
    /// <summary>One log entry built by LogInfo.Normal/Error for Logger.writeMyLogs.</summary>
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

    /// <summary>Static logger writing through LogHelper's files.</summary>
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

        /// <summary>Appends the text to the day's file with the given name prefix.</summary>
        public static void writeLogsToFile(string msg, string fileName)
        {
            LogHelper.Write("INFO", msg, string.IsNullOrEmpty(fileName) ? "log" : fileName);
        }
    }
}
