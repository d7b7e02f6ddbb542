using System;
using System.Diagnostics;
using System.Linq;
using SELMELIO.Logs;

namespace SELMELIO.DataAnalytics.Bootstrap
{
    public static class TrackerUtils
    {
        /// <summary>用'.'连接非空部分（如"lanvoto.books.View"、"MyTextBooksControl"）</summary>
        public static string GetClassOrMethodFullPath(params string[] parts)
        {
            return string.Join(".", (parts ?? new string[0]).Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>调用方的"命名空间.类.方法"</summary>
        public static string GetCurrentMethodFullName()
        {
            var method = new StackFrame(1).GetMethod();
            return method == null ? string.Empty : method.DeclaringType?.FullName + "." + method.Name;
        }

        public static void CatchLog(string classPath, Exception ex)
        {
            LogHelper.Instance.Error(classPath + ": " + ex);
        }
    }
}
