using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SELMELIO.Utilities;

namespace lanvoto.reader.View
{
    /// <summary>
    /// 资源拖到书上时覆盖屏幕的透明窗口(BaseBookReader.ResourceDragAndPointer.cs)：在光标处显示十字线，
    /// 在其下的热区上显示边框，放下时以打开时的资源触发ResourceDraged
    /// </summary>
    public class ResMarkWindow : Window
    {
        public delegate void ResourceDragedHandle(string resId, string posType, string resType, bool isMyRes, Point dropPoint, DragEventArgs e);

        public event ResourceDragedHandle ResourceDraged;

        public string ResId { get; set; }
        public string PosType { get; set; }
        public string ResType { get; set; }
        public bool IsMyResFlg { get; set; }

        private readonly Line mHorizontalLine = new Line { Stroke = Brushes.Red, StrokeThickness = 1 };
        private readonly Line mVerticalLine = new Line { Stroke = Brushes.Red, StrokeThickness = 1 };
        private readonly Border mHotWaringRect = new Border { BorderBrush = Brushes.Red, BorderThickness = new Thickness(2), Visibility = Visibility.Collapsed };
        private readonly Border mHotWaringText = new Border
        {
            Background = Brushes.Red,
            Child = new TextBlock { Text = "热区", Foreground = Brushes.White, Margin = new Thickness(4, 0, 4, 0) },
            Visibility = Visibility.Collapsed
        };

        public ResMarkWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            // 接近透明但不完全透明：完全透明的窗口会让拖放穿透
            Background = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
            ShowInTaskbar = false;
            AllowDrop = true;
            Left = SystemParameters.VirtualScreenLeft;
            Top = SystemParameters.VirtualScreenTop;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            mHorizontalLine.X2 = Width;
            mVerticalLine.Y2 = Height;
            var canvas = new Canvas();
            canvas.Children.Add(mHorizontalLine);
            canvas.Children.Add(mVerticalLine);
            canvas.Children.Add(mHotWaringRect);
            canvas.Children.Add(mHotWaringText);
            Content = canvas;
            Drop += (s, e) => ResourceDraged?.Invoke(ResId, PosType, ResType, IsMyResFlg, e.GetPosition(this), e);
        }

        /// <summary>穿过屏幕点(x, y)的十字线，单位为设备像素</summary>
        public void SetLinePos(double x, double y)
        {
            Point point = PointFromScreen(new Point(x, y));
            Canvas.SetTop(mHorizontalLine, point.Y);
            Canvas.SetLeft(mVerticalLine, point.X);
        }

        public void SetHotWaringTextRect(double x, double y)
        {
            Point point = VisualHelper.GetTransformFromDevice(this).Transform(new Point(x, y));
            Canvas.SetTop(mHotWaringText, point.Y);
            Canvas.SetLeft(mHotWaringText, point.X);
            mHotWaringText.Visibility = Visibility.Visible;
        }

        public void SetHotWaringRect(double x, double y, double width, double height)
        {
            Point point = VisualHelper.GetTransformFromDevice(this).Transform(new Point(x, y));
            mHotWaringRect.Width = width;
            mHotWaringRect.Height = height;
            Canvas.SetTop(mHotWaringRect, point.Y);
            Canvas.SetLeft(mHotWaringRect, point.X);
            mHotWaringRect.Visibility = Visibility.Visible;
        }

        public void HideWaringRect()
        {
            mHotWaringRect.Visibility = Visibility.Collapsed;
            mHotWaringText.Visibility = Visibility.Collapsed;
        }
    }
}
