using System.Drawing;
using System.Windows.Forms;

namespace SELMELIO.CaptureLib.Common
{
    public static class HelperMethods
    {
        /// <summary>
        /// 从原点 (0,0) 到虚拟屏幕右下边缘的屏幕截图，使每个像素位于其屏幕坐标处；
        /// 无法复制屏幕时为 null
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
        /// 把 WPF 矩形转为 GDI+ 矩形，各边取整到最近的像素
        /// </summary>
        public static Rectangle ToRectangle(this System.Windows.Rect rect)
        {
            return Rectangle.FromLTRB((int)System.Math.Round(rect.Left), (int)System.Math.Round(rect.Top),
                (int)System.Math.Round(rect.Right), (int)System.Math.Round(rect.Bottom));
        }
    }
}
