/*
 * A thumbnail overlay window shows a page image with a selection rectangle the user can drag, plus
 * a bottom bar that moves the whole window. Mouse handlers on dragContainer move rectSelection in
 * canvas pixels and report its position through OnRectMoving as fractions of the container size,
 * with OnRectMoveStart and OnRectMoveEnd around each drag. MoveRect goes the other way and places
 * the rectangle from fractions. Handlers are attached on Loaded and detached on Unloaded.
 * RefreshPosition pins the window next to PlacementTarget until the user first drags the window by
 * its bar.
 */
using SELMELIO.Logs;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using MouseHitType = lanvoto.reader.View.MouseHitType;
using Point = System.Windows.Point;

namespace lanvoto.reader.View
{
    /// <summary>
    /// TextbookThumb.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookThumb : WindowOverlay
    {
        internal event SELMELIO.Utilities.EventHandler<RectMoveEventArgs> OnRectMoving;
        internal event SELMELIO.Utilities.EventHandler<RectMoveEventArgs> OnRectMoveStart;
        internal event SELMELIO.Utilities.EventHandler<RectMoveEventArgs> OnRectMoveEnd;
        internal event SELMELIO.Utilities.EventHandler<EventArgs> OnRestoreClick;

        /// <summary>
        /// Result of the last hit test. Because SetHitType returns only None or Body, it only ever
        /// holds one of those two values.
        /// </summary>
        MouseHitType mMouseHitType;
        private bool mIsRectInDrag;
        /// <summary>
        /// Last pointer position in dragContainer coordinates. Each move applies only the delta
        /// since this point.
        /// </summary>
        private Point mRectLastPoint;
        private bool mIsWinInDrag;
        /// <summary>
        /// Screen position of the cursor when the bar was pressed, taken from WinForms
        /// Cursor.Position in screen pixels.
        /// </summary>
        private System.Drawing.Point mWinLastPoint;
        /// <summary>
        /// Set once the user drags the window and never cleared in this class, so automatic
        /// placement stops for good from then on.
        /// </summary>
        private bool mIsWinDragged;

        public TextbookThumb()
        {

            InitializeComponent();
            Loaded += ThumbWin_Loaded;
            Unloaded += ThumbWin_Unloaded;
        }

        internal void UpdateThumbImg(string imagePath)
        {
            // The container stays hidden if the image fails to load. On success both are shown and
            // RefreshPosition is queued at ContextIdle so it sees the updated ActualWidth and
            // ActualHeight.
            dragContainer.Visibility = Visibility.Hidden;
            try
            {
                thumbImage.Source = ImageHelper.CreateBitmapImage(imagePath);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("图片加载失败.Reason:{0}", ex));
                return;
            }
            thumbImage.Visibility = Visibility.Visible;
            dragContainer.Visibility = Visibility.Visible;
            thumbImage.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(this.RefreshPosition));
        }

        /// <summary>
        /// Fractions are scaled by the container's actual size with Y measured from the top. For
        /// example, a 300x200 container and X 0.1, Y 0.25 give left 30 and top 50. Before layout
        /// the sizes are 0, so everything collapses to 0.
        /// </summary>
        internal void MoveRect(System.Drawing.RectangleF rect)
        {
            var height = dragContainer.ActualHeight;
            var width = dragContainer.ActualWidth;
            Canvas.SetLeft(rectSelection, rect.X * width);
            Canvas.SetTop(rectSelection, rect.Y * height);
            rectSelection.Width = rect.Width * width;
            rectSelection.Height = rect.Height * height;
        }
        #region Event & Method

        private void ThumbWin_Loaded(object sender, RoutedEventArgs e)
        {
            AddEvent();
        }
        private void ThumbWin_Unloaded(object sender, RoutedEventArgs e)
        {
            // The window drops its own Loaded and Unloaded subscriptions, so loading it again does
            // not reattach the mouse handlers.
            this.Loaded -= ThumbWin_Loaded;
            this.Unloaded -= ThumbWin_Unloaded;
            RemoveEvent();
        }

        private void AddEvent()
        {
            // Detaching first keeps a repeated AddEvent from subscribing every handler twice.
            RemoveEvent();
            dragContainer.MouseDown += DragContainer_MouseLeftButtonDown;
            dragContainer.MouseUp += DragContainer_MouseLeftButtonUp;
            dragContainer.MouseMove += DragContainer_MouseMove;

            bottomBar.MouseLeftButtonDown += BottomBar_MouseLeftButtonDown;
            bottomBar.MouseMove += BottomBar_MouseMove;
            bottomBar.MouseLeftButtonUp += BottomBar_MouseLeftButtonUp;
        }

        private void RemoveEvent()
        {
            dragContainer.MouseDown -= DragContainer_MouseLeftButtonDown;
            dragContainer.MouseUp -= DragContainer_MouseLeftButtonUp;
            dragContainer.MouseMove -= DragContainer_MouseMove;

            bottomBar.MouseLeftButtonDown -= BottomBar_MouseLeftButtonDown;
            bottomBar.MouseMove -= BottomBar_MouseMove;
            bottomBar.MouseLeftButtonUp -= BottomBar_MouseLeftButtonUp;
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnRestore_OnClick(object sender, RoutedEventArgs e)
        {
            if (OnRestoreClick != null)
                OnRestoreClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// 保持窗体移动
        /// </summary>
        private void BottomBar_MouseMove(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            if (mIsWinInDrag)
            {
                System.Drawing.Point oldCursorPoint = System.Windows.Forms.Cursor.Position;
                // The window drag starts only after the cursor moves more than 4 screen pixels on
                // either axis from the press point, so a plain click on the bar does not move it.
                if (Math.Abs(oldCursorPoint.X - mWinLastPoint.X) > 4 || Math.Abs(oldCursorPoint.Y - mWinLastPoint.Y) > 4)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        mIsWinDragged = true;
                        // DragMove returns only after the button is released, so the drag state is
                        // then cleared by calling the button-up handler directly.
                        this.DragMove();
                        BottomBar_MouseLeftButtonUp(null, null);
                    }
                }

            }
        }

        private void BottomBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mIsWinInDrag = true;
            mWinLastPoint = System.Windows.Forms.Cursor.Position;
        }

        private void BottomBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mIsWinInDrag = false;
            mWinLastPoint = System.Drawing.Point.Empty;
        }


        private void DragContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both the left and right buttons start a rectangle drag, despite the handler's name.
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
                return;
            mMouseHitType = SetHitType(this.rectSelection, System.Windows.Input.Mouse.GetPosition(this.dragContainer));
            var cursor = GetMouseCursor(mMouseHitType);
            if (Cursor != cursor) this.Cursor = cursor;
            // A press outside the rectangle only updates the cursor. No capture, drag or start
            // event follows.
            if (mMouseHitType == lanvoto.reader.View.MouseHitType.None)
                return;
            // Capture keeps mouse input going to the rectangle while a fast drag leaves its
            // bounds.
            this.rectSelection.CaptureMouse();

            mRectLastPoint = Mouse.GetPosition(dragContainer);
            mIsRectInDrag = true;
            if (OnRectMoveStart != null)
                OnRectMoveStart(null, null);

        }

        private void DragContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
                return;
            mIsRectInDrag = false;
            this.rectSelection.ReleaseMouseCapture();
            if (OnRectMoveEnd != null)
                OnRectMoveEnd(null, null);
        }

        private void DragContainer_MouseMove(object sender, MouseEventArgs e)
        {
            // While no drag is active, moves only update the hover cursor.
            if (!mIsRectInDrag)
            {
                mMouseHitType = SetHitType(this.rectSelection, System.Windows.Input.Mouse.GetPosition(this.dragContainer));
                var cursor = GetMouseCursor(mMouseHitType);
                if (this.Cursor != cursor) this.Cursor = cursor;
                return;
            }

            Point p = System.Windows.Input.Mouse.GetPosition(this.dragContainer);
            var dx = p.X - mRectLastPoint.X;
            var dy = p.Y - mRectLastPoint.Y;
            var offsetX = Canvas.GetLeft(this.rectSelection);
            var offsetY = Canvas.GetTop(this.rectSelection);
            var width = rectSelection.Width;
            var height = rectSelection.Height;

            
            // Only the position changes. Width and height are carried over unchanged because no
            // edge or corner hit type is produced.
            if (mMouseHitType == lanvoto.reader.View.MouseHitType.Body)
            {
                offsetX += dx;
                offsetY += dy;
            }

            if (width < 0 || height < 0)
            {
                return;
            }

            Canvas.SetLeft(this.rectSelection, offsetX);
            Canvas.SetTop(this.rectSelection, offsetY);
            this.rectSelection.Width = width;
            this.rectSelection.Height = height;
            // The reference point is updated only after a move is applied. A move skipped by the
            // size guard keeps the old point, so its delta is folded into the next move.
            mRectLastPoint = p;

            var containerHeight = this.dragContainer.ActualHeight;
            var containerWidth = this.dragContainer.ActualWidth;
            // The rectangle is not clamped, so values can fall outside 0 to 1. Y counts from the
            // bottom, unlike MoveRect: in a 400x300 container, left 100 and top 60 with size
            // 200x150 give X 0.25, Y 0.8, Width 0.5 and Height 0.5.
            RectangleF rect = new RectangleF()
            {
                X = (float)(offsetX / containerWidth),
                Y = (float)((containerHeight - offsetY) / containerHeight),
                Width = (float)(width / containerWidth),
                Height = (float)(height / containerHeight)
            };

            // RectangleF is a struct, so the values captured here are fixed. Listeners run later
            // on the dispatcher, not inside the mouse event.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OnRectMoving != null)
                {
                    OnRectMoving(null, new RectMoveEventArgs(rect));
                }
            }));

        }

        protected override void RefreshPosition()
        {
            if (mIsWinDragged)
            {
                return;
            }
            FrameworkElement target = this.PlacementTarget;
            if (target == null)
                return;
            // If the target's Tag is a FrameworkElement that is not visible, the window aligns to
            // the target's bottom-right corner. Otherwise its right edge sits at the target's left
            // edge, and in both cases the bottoms line up.
            FrameworkElement flag = target.Tag as FrameworkElement;
            Point point1 = target.PointToScreen(new Point(0, 0));
            // PointToScreen returns device pixels, while Left and Top are in device-independent
            // units, so the point is converted with the matrix from GetTransformFromDevice first.
            System.Windows.Media.Matrix m = VisualHelper.GetTransformFromDevice(target);
            point1 = m.Transform(point1);
            Point point2 = new Point(point1.X + target.ActualWidth, point1.Y + target.ActualHeight);
            Point point3 = new Point(point1.X, point1.Y);
            if (flag != null && flag.Visibility != Visibility.Visible)
            {
                this.Left = point3.X + target.ActualWidth - ActualWidth;
                this.Top = point2.Y - ActualHeight;
            }
            else
            {
                this.Left = point3.X - ActualWidth;
                this.Top = point2.Y - ActualHeight;
            }
        }

        #endregion

        #region Help Function

        private static MouseHitType SetHitType(System.Windows.Shapes.Rectangle rect, System.Windows.Point point)
        {
            double left = Canvas.GetLeft(rect);
            double top = Canvas.GetTop(rect);
            double right = left + rect.Width;
            double bottom = top + rect.Height;
            // The comparisons are strict, so a point on the border counts as outside. With left 10
            // and width 20, X 10 and X 30 give None and X 11 gives Body. If Canvas.Left or
            // Canvas.Top is unset, GetLeft or GetTop returns NaN, every comparison is false, and
            // the result is Body.
            if (point.X <= left || point.X >= right || point.Y <= top || point.Y >= bottom)
            {
                return MouseHitType.None;
            }

            return MouseHitType.Body;
        }

        private static Cursor GetMouseCursor(MouseHitType type)
        {
            // The edge and corner cases map resize cursors for other hit types. Anything unmatched
            // stays as the arrow.
            var cursor = Cursors.Arrow;
            switch (type)
            {
                case MouseHitType.None:
                    cursor = Cursors.Arrow;
                    break;
                case MouseHitType.Body:
                    cursor = Cursors.ScrollAll;
                    break;
                case MouseHitType.UpperLeft:
                case MouseHitType.LowerRight:
                    cursor = Cursors.SizeNWSE;
                    break;
                case MouseHitType.UpperRight:
                case MouseHitType.LowerLeft:
                    cursor = Cursors.SizeNESW;
                    break;
                case MouseHitType.Top:
                case MouseHitType.Bottom:
                    cursor = Cursors.SizeNS;
                    break;
                case MouseHitType.Left:
                case MouseHitType.Right:
                    cursor = Cursors.SizeWE;
                    break;
            }
            return cursor;
        }

        /// <summary>
        /// 手动移动
        /// </summary>
        public void SetRectSelection(double new_x, double new_y,
            double new_width, double new_height)
        {
            //选择范围不能为负
            if (new_width < 0 || new_height < 0)
                return;

            // Negative sizes are rejected above without any change. Unlike a drag, this sets the
            // size too and does not raise the start or end events or touch mRectLastPoint.
            Canvas.SetLeft(this.rectSelection, new_x);
            Canvas.SetTop(this.rectSelection, new_y);
            this.rectSelection.Width = new_width;
            this.rectSelection.Height = new_height;


            var containerHeight = this.dragContainer.ActualHeight;
            var containerWidth = this.dragContainer.ActualWidth;

            // Same normalization as a drag. If the container has not been laid out yet, its size
            // is 0, and the double division yields infinity or NaN rather than an exception.
            RectangleF rect = new RectangleF()
            {
                X = (float)(new_x / containerWidth),
                Y = (float)((containerHeight - new_y) / containerHeight),
                Width = (float)(new_width / containerWidth),
                Height = (float)(new_height / containerHeight)
            };

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (OnRectMoving != null)
                {
                    OnRectMoving(null, new RectMoveEventArgs(rect));
                }
            }));
        }
        #endregion
    }

    /// <summary>
    /// Carries the rectangle as fractions of the thumbnail container, with Y measured from the
    /// bottom edge, as produced by the drag and SetRectSelection.
    /// </summary>
    class RectMoveEventArgs : EventArgs
    {
        public RectangleF ThumbRect;

        public RectMoveEventArgs(RectangleF rect)
        {
            ThumbRect = rect;
        }
    }
}
