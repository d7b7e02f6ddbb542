namespace SELMELIO.Logs
{
    /// <summary>操作日志（OperLogs.SaveLog），写在主日志旁</summary>
    public static class OperLogs
    {
        public enum LogLevel
        {
            Debug,
            Info,
            Warn,
            Error,
            Fatal
        }

        public static void SaveLog(string msg)
        {
            SaveLog(LogLevel.Info, msg);
        }

        public static void SaveLog(LogLevel level, string msg)
        {
            LogHelper.Write(level.ToString().ToUpperInvariant(), msg, "oper");
        }
    }
}
