using System;
using System.Windows.Interop;

namespace SELMELIO.Utilities
{
    /// <summary>窗口消息；可读取Msg/LParam，或转换为System.Windows.Interop.MSG</summary>
    public struct WndMessage
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;

        public static implicit operator MSG(WndMessage m)
        {
            return new MSG { hwnd = m.HWnd, message = m.Msg, wParam = m.WParam, lParam = m.LParam };
        }
    }

    public class WinMessageArgs : EventArgs
    {
        public WinMessageArgs(WndMessage message)
        {
            Message = message;
        }

        public WndMessage Message { get; }
    }

    /// <summary>
    /// 隐藏窗口"SELMELIO.WndProcHelper"，供其他窗口和进程发送消息（如WM_COPYDATA）；收到的每条消息在界面线程上以OnMessageReceived触发。
    /// 首次使用Instance时创建，须在界面线程上
    /// </summary>
    public class WndProcHelper
    {
        public const string WindowName = "SELMELIO.WndProcHelper";

        private static WndProcHelper mInstance;
        private readonly HwndSource mSource;

        public event EventHandler<WinMessageArgs> OnMessageReceived;

        private WndProcHelper()
        {
            var parameters = new HwndSourceParameters(WindowName) { Width = 0, Height = 0, WindowStyle = 0 };
            mSource = new HwndSource(parameters);
            mSource.AddHook(Hook);
        }

        public static WndProcHelper Instance => mInstance ?? (mInstance = new WndProcHelper());

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            OnMessageReceived?.Invoke(this, new WinMessageArgs(new WndMessage { HWnd = hwnd, Msg = msg, WParam = wParam, LParam = lParam }));
            return IntPtr.Zero;
        }
    }
}
