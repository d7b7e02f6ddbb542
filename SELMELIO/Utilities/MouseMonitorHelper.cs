using System.Runtime.InteropServices;

namespace SELMELIO.Utilities
{
    /// <summary>Cursor position and "has the mouse moved" checks (players hide their controls after idle checks).</summary>
    public static class MouseMonitorHelper
    {
        private static System.Drawing.Point mLastPoint;

        /// <summary>Counter kept by callers between idle checks.</summary>
        public static int CheckCount { get; set; }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT pt);

        /// <summary>Cursor position in screen pixels.</summary>
        public static System.Drawing.Point GetMousePoint()
        {
            GetCursorPos(out POINT pt);
            return new System.Drawing.Point(pt.X, pt.Y);
        }

        /// <summary>True when the cursor moved since the previous call.</summary>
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
