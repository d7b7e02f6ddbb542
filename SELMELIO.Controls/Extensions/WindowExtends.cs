using System.Windows;
using System.Windows.Media;

namespace SELMELIO.Controls.Extensions
{
    public enum RadWindowStartupLocation
    {
        MousePosition
    }

    public static class WindowExtends
    {
        /// <summary>显示窗口；MousePosition 时左上角位于鼠标位置加 offset 处</summary>
        public static void Show(Window window, Point offset, RadWindowStartupLocation location)
        {
            if (location == RadWindowStartupLocation.MousePosition)
            {
                System.Drawing.Point mouse = System.Windows.Forms.Control.MousePosition;
                Window main = Application.Current == null ? null : Application.Current.MainWindow;
                PresentationSource source = main == null ? null : PresentationSource.FromVisual(main);
                Matrix fromDevice = source == null ? Matrix.Identity : source.CompositionTarget.TransformFromDevice;
                Point position = fromDevice.Transform(new Point(mouse.X, mouse.Y));
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = position.X + offset.X;
                window.Top = position.Y + offset.Y;
            }
            window.Show();
        }
    }
}
