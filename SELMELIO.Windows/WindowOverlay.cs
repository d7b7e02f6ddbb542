using System;
using System.Windows;
using System.Windows.Media;

namespace SELMELIO.Windows
{
    /// <summary>
    /// Borderless transparent window that lies over an element of another window (its PlacementTarget),
    /// e.g. controls over the PDF reader: it follows the element's size and the main window's moves and state.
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

        /// <summary>The element the overlay covers; null detaches it.</summary>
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

        /// <summary>Puts the overlay over the target (screen position in device-independent units).</summary>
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

        /// <summary>Called when the main window (the target's window) is minimized, maximized or restored.</summary>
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
