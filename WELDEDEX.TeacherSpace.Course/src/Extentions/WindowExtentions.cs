using System.Collections.Generic;
using System.Windows;

namespace WELDEDEX.TeacherSpace.Common.Extentions
{
    public static class WindowExtentions
    {
        private static readonly Dictionary<Window, WindowStyle> styles = new Dictionary<Window, WindowStyle>();

        /// <summary>
        /// 全屏：无边框最大化
        /// </summary>
        public static void GoFullscreen(this Window window)
        {
            styles[window] = window.WindowStyle;
            window.WindowStyle = WindowStyle.None;
            window.WindowState = WindowState.Maximized;
        }

        public static void ExitFullscreen(this Window window)
        {
            if (styles.TryGetValue(window, out var style))
            {
                window.WindowStyle = style;
                styles.Remove(window);
            }
            window.WindowState = WindowState.Normal;
        }
    }
}
