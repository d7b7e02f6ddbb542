using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace lanvoto.reader.View
{
    /// <summary>
    /// 阅读器上方的黑板：黑色画布与白色画笔；"保存"将画面作为图片交给OnImageUpload，
    /// "清空"擦除，"关闭"关闭黑板
    /// </summary>
    public class WhiteBoardWin : Window
    {
        public event System.EventHandler<BitmapSource> OnImageUpload;

        private readonly InkCanvas mInkCanvas = new InkCanvas { Background = Brushes.Black };

        public WhiteBoardWin()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            mInkCanvas.DefaultDrawingAttributes = new DrawingAttributes { Color = Colors.White, Width = 4, Height = 4 };

            var tools = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            tools.Children.Add(MakeButton("保存", (s, e) => Upload()));
            tools.Children.Add(MakeButton("清空", (s, e) => mInkCanvas.Strokes.Clear()));
            tools.Children.Add(MakeButton("关闭", (s, e) => Close()));
            var root = new DockPanel();
            DockPanel.SetDock(tools, Dock.Bottom);
            root.Children.Add(tools);
            root.Children.Add(mInkCanvas);
            Content = root;
        }

        private static Button MakeButton(string text, RoutedEventHandler click)
        {
            var button = new Button { Content = text, Width = 80, Height = 32, Margin = new Thickness(4) };
            button.Click += click;
            return button;
        }

        private void Upload()
        {
            int width = (int)Math.Ceiling(mInkCanvas.ActualWidth);
            int height = (int)Math.Ceiling(mInkCanvas.ActualHeight);
            if (width <= 0 || height <= 0) return;
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(mInkCanvas);
            bitmap.Freeze();
            OnImageUpload?.Invoke(this, bitmap);
        }
    }
}
