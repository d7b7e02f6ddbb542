using System;
using System.Runtime.InteropServices;

namespace WELDEDEX.TeacherSpace
{
    /// <summary>
    /// The WM_COPYDATA message by which a second start of the client hands a course file to the running one.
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
