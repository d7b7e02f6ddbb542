using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace SELMELIO.WmTouchDevice
{
    /// <summary>
    /// 把窗口（经RegisterTouchWindow注册）的WM_TOUCH消息转为WPF触摸事件：每个手指一个触摸设备，
    /// 在手指位置上报按下/移动/抬起
    /// </summary>
    public class MessageTouchDevice : TouchDevice
    {
        private const int WM_TOUCH = 0x0240;
        private const int TOUCHEVENTF_MOVE = 0x0001;
        private const int TOUCHEVENTF_DOWN = 0x0002;
        private const int TOUCHEVENTF_UP = 0x0004;

        private static readonly Dictionary<int, MessageTouchDevice> mDevices = new Dictionary<int, MessageTouchDevice>();

        private Point mPosition;

        private MessageTouchDevice(int id) : base(id)
        {
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TOUCHINPUT
        {
            public int x;
            public int y;
            public IntPtr hSource;
            public int dwID;
            public int dwFlags;
            public int dwMask;
            public int dwTime;
            public IntPtr dwExtraInfo;
            public int cxContact;
            public int cyContact;
        }

        [DllImport("user32.dll")]
        private static extern bool RegisterTouchWindow(IntPtr hWnd, uint ulFlags);

        [DllImport("user32.dll")]
        private static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [Out] TOUCHINPUT[] pInputs, int cbSize);

        [DllImport("user32.dll")]
        private static extern void CloseTouchInputHandle(IntPtr lParam);

        public static void RegisterTouchWindow(IntPtr hwnd)
        {
            RegisterTouchWindow(hwnd, 0);
        }

        public static void WndProc(Window window, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_TOUCH || window == null)
            {
                return;
            }
            int count = wParam.ToInt32() & 0xffff;
            var inputs = new TOUCHINPUT[count];
            if (!GetTouchInputInfo(lParam, count, inputs, Marshal.SizeOf(typeof(TOUCHINPUT))))
            {
                return;
            }
            var source = PresentationSource.FromVisual(window);
            foreach (var input in inputs)
            {
                // TOUCHINPUT坐标单位为百分之一屏幕像素
                var screen = new Point(input.x / 100.0, input.y / 100.0);
                Point position = window.PointFromScreen(screen);
                mDevices.TryGetValue(input.dwID, out MessageTouchDevice device);
                if ((input.dwFlags & TOUCHEVENTF_DOWN) != 0 && device == null && source != null)
                {
                    device = new MessageTouchDevice(input.dwID) { mPosition = position };
                    mDevices[input.dwID] = device;
                    device.SetActiveSource(source);
                    device.Activate();
                    device.ReportDown();
                }
                else if (device != null && (input.dwFlags & TOUCHEVENTF_UP) != 0)
                {
                    device.mPosition = position;
                    device.ReportUp();
                    device.Deactivate();
                    mDevices.Remove(input.dwID);
                }
                else if (device != null && (input.dwFlags & TOUCHEVENTF_MOVE) != 0)
                {
                    device.mPosition = position;
                    device.ReportMove();
                }
            }
            CloseTouchInputHandle(lParam);
            handled = true;
        }

        public override TouchPoint GetTouchPoint(IInputElement relativeTo)
        {
            Point pt = mPosition;
            if (relativeTo != null && ActiveSource?.RootVisual != null)
            {
                pt = ActiveSource.RootVisual.TransformToDescendant((Visual)relativeTo).Transform(mPosition);
            }
            return new TouchPoint(this, pt, new Rect(pt, new Size(1, 1)), TouchAction.Move);
        }

        public override TouchPointCollection GetIntermediateTouchPoints(IInputElement relativeTo)
        {
            return new TouchPointCollection();
        }
    }
}
