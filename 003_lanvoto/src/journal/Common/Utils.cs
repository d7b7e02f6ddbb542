/*
 * Trace helpers of the journal shelf: the class path of a type and operation log lines, written through
 * SELMELIO's LogHelper.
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
        /// <summary>" @ classPath.method:line", appended to a log line.</summary>
        public static string MethodOn(object classPath, string method, int line)
        {
            return string.Format(" @ {0}.{1}:{2}", classPath, method, line);
        }
    }
}
