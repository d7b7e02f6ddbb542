using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SELMELIO.CaptureLib.Common;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SELMELIO.CaptureLib
{
    /// <summary>
    /// 截屏窗口：覆盖全屏，用户按左键拖出矩形，矩形内的屏幕图像交给 GetCaptureImageCallBack。
    /// Esc 或右键取消
    /// </summary>
    public class CaptureImageTool : Window
    {
        public Action<System.Drawing.Image> GetCaptureImageCallBack { get; set; }

        private readonly Bitmap mSnapshot;
        private readonly Canvas mCanvas = new Canvas();
        private readonly System.Windows.Shapes.Rectangle mSelection = new System.Windows.Shapes.Rectangle
        {
            Stroke = Brushes.DodgerBlue,
            StrokeThickness = 2,
            Fill = new SolidColorBrush(Color.FromArgb(0x20, 0xFF, 0xFF, 0xFF)),
            Visibility = Visibility.Collapsed
        };
        private Point? mStart;

        /// <param name="captureMode">阅读器总是传 0：在整个屏幕上自由框选</param>
        public CaptureImageTool(int captureMode)
        {
            // 在本窗口显示之前截图，以保留用户所见的屏幕
            mSnapshot = HelperMethods.GetScreenSnapshot();
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            ShowInTaskbar = false;
            Topmost = true;
            Background = new SolidColorBrush(Color.FromArgb(0x40, 0, 0, 0));
            Cursor = Cursors.Cross;
            Left = SystemParameters.VirtualScreenLeft;
            Top = SystemParameters.VirtualScreenTop;
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            mCanvas.Children.Add(mSelection);
            Content = mCanvas;
            Closed += (s, e) => mSnapshot?.Dispose();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            mStart = e.GetPosition(mCanvas);
            CaptureMouse();
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mStart == null) return;
            Rect rect = new Rect(mStart.Value, e.GetPosition(mCanvas));
            Canvas.SetLeft(mSelection, rect.Left);
            Canvas.SetTop(mSelection, rect.Top);
            mSelection.Width = rect.Width;
            mSelection.Height = rect.Height;
            mSelection.Visibility = Visibility.Visible;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (mStart == null) return;
            ReleaseMouseCapture();
            // 屏幕坐标为设备像素，截图的像素与其屏幕坐标一一对应
            Point start = PointToScreen(mStart.Value);
            Point end = PointToScreen(e.GetPosition(mCanvas));
            mStart = null;
            Rectangle area = Rectangle.Intersect(new Rect(start, end).ToRectangle(),
                mSnapshot == null ? Rectangle.Empty : new Rectangle(0, 0, mSnapshot.Width, mSnapshot.Height));
            if (area.Width < 2 || area.Height < 2)
            {
                mSelection.Visibility = Visibility.Collapsed;
                return;
            }
            Bitmap cut = mSnapshot.Clone(area, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Close();
            GetCaptureImageCallBack?.Invoke(cut);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            Close();
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape) Close();
        }
    }
}
