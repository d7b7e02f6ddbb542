using System.Drawing;
using System.Windows.Forms;

namespace SELMELIO.CaptureLib.Common
{
    public static class HelperMethods
    {
        /// <summary>
        /// A picture of the screen from the origin (0,0) to the right and bottom edge of the virtual
        /// screen, so each pixel lies at its screen coordinates; null when the screen cannot be copied.
        /// </summary>
        public static Bitmap GetScreenSnapshot()
        {
            try
            {
                Rectangle screen = SystemInformation.VirtualScreen;
                var size = new Size(screen.Right, screen.Bottom);
                var bitmap = new Bitmap(size.Width, size.Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(Point.Empty, Point.Empty, size);
                }
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The WPF rectangle as a GDI+ one, rounding each edge to the nearest pixel.
        /// </summary>
        public static Rectangle ToRectangle(this System.Windows.Rect rect)
        {
            return Rectangle.FromLTRB((int)System.Math.Round(rect.Left), (int)System.Math.Round(rect.Top),
                (int)System.Math.Round(rect.Right), (int)System.Math.Round(rect.Bottom));
        }
    }
}
