/*
 * 期刊书架的跟踪辅助：类型的类路径与操作日志行，经SELMELIO的LogHelper写出
 */
using SELMELIO.Logs;

namespace SELMELIO.Common.Utils
{
    internal static class System
    {
        public static object GetClassPath(global::System.Type type)
        {
            return LogHelper.Instance.GetClassPath(type.FullName);
        }
    }

    internal static class UILogProxy
    {
        public static void Add(string msg)
        {
            LogHelper.Instance.Info(msg);
        }

        public static void Error(string msg)
        {
            LogHelper.Instance.Error(msg);
        }
    }

    internal static class TraceEntity
    {
        /// <summary>附加到日志行的" @ classPath.method:line"</summary>
        public static string MethodOn(object classPath, string method, int line)
        {
            return string.Format(" @ {0}.{1}:{2}", classPath, method, line);
        }
    }
}
