// Stand-in for the Win32 P/Invoke wrapper of user32.dll, not present in the first commit: only the members this suite calls.
namespace Win32
{
    public static class WinAPIEnums
    {
        public enum ShowWindowEnum
        {
            Hide = 0,
            Show = 5
        }
    }

    public enum MsgEnums
    {
        WM_CLOSE = 0x0010,
        WM_QUIT = 0x0012
    }

    /// <summary>
    /// Indexes for gdi32 GetDeviceCaps.
    /// </summary>
    public enum GetDeviceCaps
    {
        VREFRESH = 116
    }
}
