using System.Collections.Generic;

namespace lanvoto.core.Service
{
    public static class JRCPUtils
    {
        /// <summary>阅读器窗口打开期间记录的点击，关闭时清空</summary>
        public static List<string> ClickLogList { get; } = new List<string>();
    }
}
