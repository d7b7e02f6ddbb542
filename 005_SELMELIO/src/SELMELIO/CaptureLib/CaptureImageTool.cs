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
    /// Screenshot window: covers the screen, the user drags a rectangle with the left button,
    /// the part of the screen inside it goes to GetCaptureImageCallBack. Esc or the right button cancels.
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

        /// <param name="captureMode">The reader always passes 0: a free rectangle on the whole screen.</param>
        public CaptureImageTool(int captureMode)
        {
            // The picture is taken before this window shows, so it holds the screen as the user saw it.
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
            // Screen coordinates are device pixels, and the snapshot's pixels lie at their screen coordinates.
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
