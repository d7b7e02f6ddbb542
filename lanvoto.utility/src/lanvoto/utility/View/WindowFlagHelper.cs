using System.Collections.Generic;

namespace lanvoto.utility.View
{
    /// <summary>
    /// 记录各类SDK窗口是否打开
    /// </summary>
    public class WindowFlagHelper
    {
        private static readonly WindowFlagHelper instance = new WindowFlagHelper();
        private readonly Dictionary<SDKWindowType, bool> flags = new Dictionary<SDKWindowType, bool>();

        public static WindowFlagHelper GetInstance()
        {
            return instance;
        }

        public void SetWindowFlag(SDKWindowType type, bool isOpen)
        {
            lock (flags)
            {
                flags[type] = isOpen;
            }
        }
    }
}
