using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WELDEDEX.TeacherBoard.CommonUI.UI
{
    /// <summary>
    /// 屏幕缩放：某点所在显示器的 DPI / 96（物理像素与 WPF 单位之比）
    /// </summary>
    public static class ScreenHelper
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;
        private const int MDT_EFFECTIVE_DPI = 0;

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(Point pt, int flags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);

        public static double GetScalingForPoint(Point point)
        {
            try
            {
                IntPtr monitor = MonitorFromPoint(point, MONITOR_DEFAULTTONEAREST);
                if (GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI, out uint dpiX, out uint _) == 0 && dpiX > 0)
                {
                    return dpiX / 96.0;
                }
            }
            catch (Exception)
            {
                //Windows 8.1 以前没有 shcore.dll，取系统 DPI
            }
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96.0;
            }
        }
    }
}
