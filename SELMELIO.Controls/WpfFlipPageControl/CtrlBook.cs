using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SELMELIO.Controls.WpfFlipPageControl
{
    /// <summary>Corner a page turn starts from.</summary>
    public enum CornerOrigin
    {
        TopLeft,
        BottomLeft,
        RightTop,
        MouseDown
    }

    /// <summary>Owner of the PageTurned event, raised when the user has turned a page of a CtrlBook.</summary>
    public static class CtrlBookPage
    {
        public static readonly RoutedEvent PageTurnedEvent =
            EventManager.RegisterRoutedEvent("PageTurned", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CtrlBookPage));

        public static void AddPageTurnedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(PageTurnedEvent, handler);
        }

        public static void RemovePageTurnedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(PageTurnedEvent, handler);
        }
    }

    /// <summary>
    /// Book of page controls (its Items): shows the current sheet (one page, or two side by side) and turns
    /// to the next or previous sheet with a fade. A click on the right half turns forward, on the left half back.
    /// </summary>
    public class CtrlBook : ItemsControl
    {
        private bool mTurning;

        public event EventHandler OnLeftPageTurnedHandler;

        public event EventHandler OnRightPageTurnedHandler;

        public event EventHandler WhenMouseOutofCornerHandler;

        public CtrlBook()
        {
            var panel = new FrameworkElementFactory(typeof(UniformGrid));
            panel.SetValue(UniformGrid.RowsProperty, 1);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

        /// <summary>Index of the first page shown.</summary>
        public int CurrentSheetIndex { get; set; }

        /// <summary>Number of items that hold pages.</summary>
        public int UsedCount { get; set; }

        /// <summary>One page per sheet instead of two.</summary>
        public bool IsSingleModel { get; set; }

        /// <summary>Shows the pages of the current sheet and hides the others (the corner of the turn does not change that).</summary>
        public void RefreshSheetsContent(CornerOrigin corner)
        {
            int shown = IsSingleModel ? 1 : 2;
            for (int i = 0; i < Items.Count; i++)
            {
                var page = Items[i] as UIElement;
                if (page != null)
                {
                    bool visible = i >= CurrentSheetIndex && i < CurrentSheetIndex + shown && i < UsedCount;
                    page.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>Turns to the next sheet in duration ms (fade, from either corner row), then raises OnRightPageTurnedHandler.</summary>
        public void AnimateToNextPage(bool fromTop, int duration)
        {
            Turn(true, duration, false);
        }

        /// <summary>Turns to the previous sheet in duration ms, then raises OnLeftPageTurnedHandler.</summary>
        public void AnimateToPreviousPage(bool fromTop, int duration)
        {
            Turn(false, duration, false);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            Turn(e.GetPosition(this).X >= ActualWidth / 2, 500, true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            WhenMouseOutofCornerHandler?.Invoke(this, EventArgs.Empty);
        }

        private void Turn(bool next, int duration, bool byUser)
        {
            if (mTurning)
            {
                return;
            }
            mTurning = true;
            var fade = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromMilliseconds(duration)));
            fade.Completed += (s, e) =>
            {
                int step = IsSingleModel ? 1 : 2;
                CurrentSheetIndex = Math.Max(0, CurrentSheetIndex + (next ? step : -step));
                RefreshSheetsContent(CornerOrigin.MouseDown);
                BeginAnimation(OpacityProperty, null);
                mTurning = false;
                if (byUser)
                {
                    RaiseEvent(new RoutedEventArgs(CtrlBookPage.PageTurnedEvent, this));
                }
                else if (next)
                {
                    OnRightPageTurnedHandler?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    OnLeftPageTurnedHandler?.Invoke(this, EventArgs.Empty);
                }
            };
            BeginAnimation(OpacityProperty, fade);
        }
    }
}
