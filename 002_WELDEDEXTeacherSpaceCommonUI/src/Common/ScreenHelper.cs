using System;
using System.Drawing;

namespace WELDEDEX.TeacherSpace.CommonUI.Common
{
    public static class ScreenHelper
    {
        /// <summary>
        /// Device pixels per WPF unit (1 at 96 dpi, 1.5 at 144 dpi), the factor between WPF sizes and window sizes.
        /// The app is system-DPI aware, so the screen's scaling is the same at every point.
        /// </summary>
        public static double GetScalingForPoint(Point point)
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96.0;
            }
        }
    }
}
