/*
 * Shared static state: a map from string keys to flags, created on first read and replaceable
 * through the setter.
 */
using System.Collections.Generic;

namespace IxneRix.OffLine
{
    public static class OffLineCommon
    {
        public enum DownEnum
        {
            book = 1, chapter = 2
        }

        //不可訪問
        private static Dictionary<string, bool> showProgress;
        public static Dictionary<string, bool> ShowProgress
        {
            get
            {
                // Null is allowed in the setter, but the next read swaps it for a new empty map,
                // so readers never receive null.
                if (showProgress == null)
                { showProgress = new Dictionary<string, bool>(); }
                return showProgress;
            }
            set
            {
                showProgress = value;
            }
        }
    }
}
