using SELMELIO.Logs;
using SELMELIO.SelvaRa.Models;

namespace JX.CORE.LoggerTracer
{
    public enum LogLevels
    {
        Info,
        Error
    }

    /// <summary>把阅读器日志记录以"[type] content"写入产品日志（LogHelper）</summary>
    public class LoggerTracker
    {
        private static readonly LoggerTracker mLogger = new LoggerTracker();

        public static LoggerTracker GetLogger()
        {
            return mLogger;
        }

        public void Write(LantevanLogRecords record)
        {
            string text = "[" + record.Type + "] " + record.Content;
            if (record.Level == LogLevels.Error)
            {
                LogHelper.Instance.Error(text);
            }
            else
            {
                LogHelper.Instance.Info(text);
            }
        }
    }
}

namespace SELMELIO.SelvaRa.Enums
{
    /// <summary>日志记录来自阅读器的哪一部分</summary>
    public enum LantevanLogTypes
    {
        LantevanInnerReader
    }
}

namespace SELMELIO.SelvaRa.Models
{
    public class LantevanLogRecords
    {
        public SELMELIO.SelvaRa.Enums.LantevanLogTypes Type { get; set; }

        public string Content { get; set; }

        public JX.CORE.LoggerTracer.LogLevels Level { get; set; }
    }
}
