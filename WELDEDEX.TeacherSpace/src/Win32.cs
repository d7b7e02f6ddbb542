using System;
using System.Runtime.InteropServices;

namespace WELDEDEX.TeacherSpace
{
    /// <summary>
    /// 客户端再次启动时把课程文件交给已运行客户端所用的 WM_COPYDATA 消息
    /// </summary>
    public static class Win32
    {
        public const uint WM_COPYDATA = 0x4A;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }
}
