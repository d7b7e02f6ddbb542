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
    /// Promotes WM_TOUCH messages of a window (registered with RegisterTouchWindow) to WPF touch
    /// events: one touch device per finger, reported down / move / up at the finger's position.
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
                // TOUCHINPUT coordinates are hundredths of a screen pixel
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
