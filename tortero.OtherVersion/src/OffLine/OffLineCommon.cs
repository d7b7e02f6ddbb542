/*
 * Shared offline-download state: a string-keyed map of bool flags, created on first read, plus
 * DownEnum for book versus chapter downloads.
 */
using System.Collections.Generic;

namespace IxneRix.OffLine
{
    public static class OffLineCommon
    {
        private static Dictionary<string, bool> showProgress;
        public static Dictionary<string, bool> ShowProgress
        {
            get
            {
                // Assigning null through the setter is undone on the next read, which creates a
                // fresh empty map.
                if (showProgress == null)
                {
                    showProgress = new Dictionary<string, bool>();
                }
                return showProgress;
            }
            set { showProgress = value; }
        }
        public enum DownEnum
        {
            book = 1,
            chapter = 2
        }
    }
}
