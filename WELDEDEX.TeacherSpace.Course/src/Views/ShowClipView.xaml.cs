/*
 * Window code-behind for the clip display. It keeps a shared tooltip styled from a resource,
 * forwards list wheel scrolling to outer containers, lets an audio panel be dragged by its header,
 * and pops up a tooltip bound to the clicked clip's data. Dragging relies on three handlers
 * sharing IsDrag and two saved points: MouseDown records them, MouseMove applies the offset, and
 * MouseUp ends the drag.
 */
using CefSharp.Wpf;
using Prism.Events;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.RequestHandler;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Course.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.Common.Extentions;
using System.Windows.Controls.Primitives;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// ShowClipView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowClipView : Window
    {
        private IEventAggregator _eventor;

        #region 资源拖拽移动

        /// <summary>
        /// 是否拖曳
        /// </summary>
        public bool IsDrag
        {
            get;
            set;
        }
        /// <summary>
        /// 上次的鼠标在窗口上的坐标
        /// </summary>
        private Point LastPosition
        {
            get;
            set;
        }
        /// <summary>
        /// 上次的窗口对于背景的位移坐标
        /// </summary>
        private Point LastTransPosition
        {
            get;
            set;
        }

        /// <summary>
        /// 资源提示
        /// </summary>
        public ToolTip ToolTipStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 创建或修改资源
        /// </summary>
        public Style myStyle
        {
            get;
            set;
        }

        #endregion

        public ShowClipView(IEventAggregator eventor)
        {
            InitializeComponent();
            ToolTipStyle = new ToolTip();
            // FindResource throws if LoginToolTipStyle cannot be found, so the window fails to
            // construct without that resource.
            myStyle = (Style)this.FindResource("LoginToolTipStyle");//创建或修改资源
            ToolTipStyle.Style = myStyle;
            this._eventor = eventor;
            

        }

        #region 耳机资源窗口的控制
        /// <summary>
        /// 获取资源容器的引用
        /// </summary>
        public ContentControl ResourceContainer
        {
            get
            {
                // Exposes the named XAML element so callers can place content in it.
                return this.resourceContainer;
            }
        }


        #endregion

        /// <summary>
        /// 右侧资源列表滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //防止listBox的滚轮事件被遮盖
            e.Handled = true;
            // Marking the preview handled suppresses the ListBox's own scrolling. A fresh
            // MouseWheel event raised on the list then bubbles to its parents, so an enclosing
            // scroll area moves instead.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            var parent = (UIElement)(sender as UIElement);
            parent.RaiseEvent(eventArg);
            // Closes the shared tooltip so it does not float over moving content.
            ToolTipStyle.IsOpen = false;
        }

        #region 耳机资源窗口
        private void borderAudioHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDrag = true;
            // Capture keeps MouseMove and MouseUp arriving at the header even when the pointer
            // leaves it during a fast drag.
            Mouse.Capture(borderAudioHeader);
            LastPosition = Mouse.GetPosition(this);

            // Saves the current offset so each move is applied relative to where the drag began,
            // not accumulated per event.
            LastTransPosition = new Point(resourceAudioTranslate.X, resourceAudioTranslate.Y);



        }

        private void borderAudioHeader_MouseUp(object sender, MouseButtonEventArgs e)
        {

            IsDrag = false;
            // Releases capture so other elements receive mouse input again.
            Mouse.Capture(null);
        }

        private void borderAudioHeader_MouseMove(object sender, MouseEventArgs e)
        {


            if (IsDrag)
            {
                var Position = Mouse.GetPosition(this);
                // The new offset is the saved offset plus the pointer travel. Starting at (10, 20)
                // with the mouse at (100, 100), a move to (130, 90) gives (40, 10).
                resourceAudioTranslate.X = LastTransPosition.X + (Position.X - LastPosition.X);
                resourceAudioTranslate.Y = LastTransPosition.Y + (Position.Y - LastPosition.Y);
                // Writes one console line per move event while dragging.
                Console.WriteLine(string.Format("mouse move {0}, {1},{2}", Position, resourceAudioTranslate.X, resourceAudioTranslate.Y));

            }
        }
        /// <summary>
        /// 弹出资源提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridClip_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var frameElement = (sender as FrameworkElement);
            var tt = frameElement?.ToolTip as ToolTip;
            // Only acts when the element's ToolTip is a ToolTip object; a plain string or null
            // tooltip is ignored.
            if (tt != null)
            {
                // Binds the tooltip to the clicked item's data even when the tooltip is disabled.
                tt.DataContext = frameElement.DataContext;
                if (tt.IsEnabled)
                {
                    // Anchors the popup above the clicked element.
                    tt.PlacementTarget = frameElement;
                    tt.Placement = PlacementMode.Top;
                    tt.IsOpen = false; // 要先设置isOpen为false，不然只会弹一次
                    tt.IsOpen = true;
                }
            }
        }
        #endregion
    }
}
