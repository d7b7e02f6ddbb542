using System;
using System.Windows;
using System.Windows.Media;

namespace SELMELIO.Windows
{
    /// <summary>
    /// 覆盖在另一窗口中某元素（其 PlacementTarget）上的无边框透明窗口，
    /// 如 PDF 阅读器上的控件：跟随该元素的大小及主窗口的移动和状态
    /// </summary>
    public class WindowOverlay : Window
    {
        private FrameworkElement mPlacementTarget;
        private Window mMainWindow;

        public WindowOverlay()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            Loaded += (s, e) => RefreshPosition();
        }

        /// <summary>覆盖的元素；为 null 时解除</summary>
        public FrameworkElement PlacementTarget
        {
            get { return mPlacementTarget; }
            set
            {
                if (mPlacementTarget != null)
                {
                    mPlacementTarget.SizeChanged -= Target_SizeChanged;
                    mPlacementTarget.Loaded -= Target_Loaded;
                }
                AttachMainWindow(null);
                mPlacementTarget = value;
                if (mPlacementTarget != null)
                {
                    mPlacementTarget.SizeChanged += Target_SizeChanged;
                    mPlacementTarget.Loaded += Target_Loaded;
                    AttachMainWindow(Window.GetWindow(mPlacementTarget));
                    RefreshPosition();
                }
            }
        }

        /// <summary>将覆盖窗口放到目标上（屏幕位置，设备无关单位）</summary>
        protected virtual void RefreshPosition()
        {
            FrameworkElement target = mPlacementTarget;
            PresentationSource source = target == null ? null : PresentationSource.FromVisual(target);
            if (source == null || source.CompositionTarget == null)
            {
                return;
            }
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(target.PointToScreen(new Point(0, 0)));
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = target.ActualWidth;
            Height = target.ActualHeight;
        }

        /// <summary>主窗口（目标所在窗口）最小化、最大化或还原时调用</summary>
        protected virtual void MainWindow_StateChanged(object sender, EventArgs e)
        {
            RefreshPosition();
        }

        private void AttachMainWindow(Window window)
        {
            if (mMainWindow != null)
            {
                mMainWindow.StateChanged -= MainWindow_StateChanged;
                mMainWindow.LocationChanged -= MainWindow_LocationChanged;
            }
            mMainWindow = window == this ? null : window;
            if (mMainWindow != null)
            {
                mMainWindow.StateChanged += MainWindow_StateChanged;
                mMainWindow.LocationChanged += MainWindow_LocationChanged;
                if (Owner == null && mMainWindow.IsLoaded)
                {
                    Owner = mMainWindow;
                }
            }
        }

        private void Target_Loaded(object sender, RoutedEventArgs e)
        {
            AttachMainWindow(Window.GetWindow(mPlacementTarget));
            RefreshPosition();
        }

        private void Target_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshPosition();
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            RefreshPosition();
        }
    }
}
