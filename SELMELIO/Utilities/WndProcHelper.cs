using System;
using System.Windows.Interop;

namespace SELMELIO.Utilities
{
    /// <summary>A window message; read as Msg/LParam or converted to System.Windows.Interop.MSG.</summary>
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
    /// Hidden window "SELMELIO.WndProcHelper" that other windows and processes send messages to
    /// (e.g. WM_COPYDATA); every message it gets is raised as OnMessageReceived on the UI thread.
    /// Created on first use of Instance, which must happen on the UI thread.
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
