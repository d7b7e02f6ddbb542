using System.Collections.Generic;

namespace lanvoto.core.Service
{
    public static class JRCPUtils
    {
        /// <summary>Clicks logged while a reader window is open; cleared when it closes.</summary>
        public static List<string> ClickLogList { get; } = new List<string>();
    }
}
