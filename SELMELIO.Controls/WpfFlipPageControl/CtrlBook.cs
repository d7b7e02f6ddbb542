using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SELMELIO.Controls.WpfFlipPageControl
{
    /// <summary>翻页起始的角</summary>
    public enum CornerOrigin
    {
        TopLeft,
        BottomLeft,
        RightTop,
        MouseDown
    }

    /// <summary>PageTurned 事件的所有者，用户翻过 CtrlBook 的一页时触发</summary>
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
    /// 翻书控件（页面为其 Items）：显示当前一版（单页或左右两页），以淡入淡出翻到下一版或上一版。
    /// 点击右半边向后翻，左半边向前翻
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

        /// <summary>当前显示的第一页的索引</summary>
        public int CurrentSheetIndex { get; set; }

        /// <summary>存放页面的项数</summary>
        public int UsedCount { get; set; }

        /// <summary>每版单页而非两页</summary>
        public bool IsSingleModel { get; set; }

        /// <summary>显示当前一版的页面并隐藏其余页面（翻页的角不影响）</summary>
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

        /// <summary>在 duration 毫秒内翻到下一版（淡入淡出，从上角或下角翻均可），然后触发 OnRightPageTurnedHandler</summary>
        public void AnimateToNextPage(bool fromTop, int duration)
        {
            Turn(true, duration, false);
        }

        /// <summary>在 duration 毫秒内翻到上一版，然后触发 OnLeftPageTurnedHandler</summary>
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
