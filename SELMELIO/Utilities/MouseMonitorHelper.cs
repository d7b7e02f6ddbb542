using System.Runtime.InteropServices;

namespace SELMELIO.Utilities
{
    /// <summary>获取光标位置并检查鼠标是否移动过（播放器在空闲检查后隐藏控件）</summary>
    public static class MouseMonitorHelper
    {
        private static System.Drawing.Point mLastPoint;

        /// <summary>调用方在空闲检查之间维护的计数</summary>
        public static int CheckCount { get; set; }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT pt);

        /// <summary>光标的屏幕像素位置</summary>
        public static System.Drawing.Point GetMousePoint()
        {
            GetCursorPos(out POINT pt);
            return new System.Drawing.Point(pt.X, pt.Y);
        }

        /// <summary>光标自上次调用后移动过时为true</summary>
        public static bool HaveUsedTo()
        {
            var point = GetMousePoint();
            bool moved = point != mLastPoint;
            mLastPoint = point;
            if (moved)
            {
                CheckCount = 0;
            }
            return moved;
        }
    }
}
