// Stand-in for WpfScreenHelper (not served here): only the members this suite calls.
using System.Windows;

namespace WpfScreenHelper
{
    /// <summary>
    /// A display as WPF rectangles, read from System.Windows.Forms.Screen. Values are in device
    /// pixels; the callers divide them by the display scale themselves.
    /// </summary>
    public class Screen
    {
        private readonly System.Windows.Forms.Screen screen;

        private Screen(System.Windows.Forms.Screen screen)
        {
            this.screen = screen;
        }

        public static Screen PrimaryScreen
        {
            get { return new Screen(System.Windows.Forms.Screen.PrimaryScreen); }
        }

        public Rect Bounds
        {
            get { return ToRect(screen.Bounds); }
        }

        public Rect WorkingArea
        {
            get { return ToRect(screen.WorkingArea); }
        }

        private static Rect ToRect(System.Drawing.Rectangle r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }
    }
}
