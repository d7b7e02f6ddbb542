using System;
using System.Drawing;

namespace WELDEDEX.TeacherSpace.CommonUI.Common
{
    public static class ScreenHelper
    {
        /// <summary>
        /// 每 WPF 单位的设备像素数（96 dpi 为 1，144 dpi 为 1.5），即 WPF 尺寸与窗口尺寸之比。
        /// 应用为系统 DPI 感知，屏幕各处缩放相同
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
