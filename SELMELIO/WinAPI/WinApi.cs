using System;
using System.Runtime.InteropServices;

namespace SELMELIO.WinAPI
{
    public static class WinApi
    {
        /// <summary>WM_COPYDATA的COPYDATASTRUCT，内容为字符串</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
    }

    public static class WmConstants
    {
        public const int WM_COPYDATA = 0x004A;
    }
}
