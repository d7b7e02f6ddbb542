/*
 * Turns a GDI+ bitmap into a WPF Cursor by taking an icon handle from the bitmap and wrapping it
 * in this SafeHandle subclass, so DestroyIcon frees the icon when the handle is released.
 * CreateCrossCursor draws a 25x25 crosshair and passes it to CreateBmpCursor; the bitmap is
 * disposed afterwards, since the cursor is built from the separate icon handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace ZenlaNix
{
    internal class BitmapCursor : SafeHandle
    {
        /// <summary>
        /// The -1 passed here is the invalid marker that IsInvalid checks, and ownsHandle true
        /// makes the runtime call ReleaseHandle when the handle is disposed or finalized.
        /// </summary>
        protected BitmapCursor(Bitmap cursorBitmap) : base(new IntPtr(-1), true)
        {
            handle = cursorBitmap.GetHicon();
        }
        [DllImport("user32.dll")]
        public static extern Boolean DestroyIcon(IntPtr hIcon);

        protected override bool ReleaseHandle()
        {
            bool result = DestroyIcon(handle);
            // Resetting to -1 makes IsInvalid report the handle as gone once it has been released.
            handle = new IntPtr(-1);
            return result;
        }

        public override bool IsInvalid
        {
            get { return handle == (IntPtr)(-1); }
        }

        public static Cursor CreateBmpCursor(Bitmap cursorBitmap)
        {
            BitmapCursor ptr = new BitmapCursor(cursorBitmap);
            return CursorInteropHelper.Create(ptr);
        }

        public static Cursor CreateCrossCursor()
        {
            Bitmap cursor = new Bitmap(25, 25);
            Graphics gp = Graphics.FromImage(cursor);
            gp.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            gp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            Pen redPen = new Pen(Brushes.Black, 2);
            // The vertical arms cover 0–8 and 17–25 on centre column 12, leaving a gap around the
            // centre; the horizontal arms likewise leave 9–15 open on row 12.
            gp.DrawLine(redPen, new System.Drawing.Point(12, 0), new System.Drawing.Point(12, 8));
            gp.DrawLine(redPen, new System.Drawing.Point(12, 17), new System.Drawing.Point(12, 25));
            gp.DrawLine(redPen, new System.Drawing.Point(0, 12), new System.Drawing.Point(8, 12));
            gp.DrawLine(redPen, new System.Drawing.Point(16, 12), new System.Drawing.Point(24, 12));
            // A one-pixel stroke marks the exact centre inside that gap.
            gp.DrawLine(redPen, new System.Drawing.Point(12, 12), new System.Drawing.Point(12, 13));
            gp.Flush();
            gp.Dispose();
            redPen.Dispose();
            Cursor cur = CreateBmpCursor(cursor);
            cursor.Dispose();
            return cur;
        }
    }
}
