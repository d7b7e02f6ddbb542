/*
 * Hosts the state of a lesson window that shows courseware content and switches between a normal
 * framed layout and a borderless full-screen layout. Courseware elements and window-size requests
 * both arrive through the event aggregator. The view must be handed over through SetCourseView:
 * its ResourceContainer size feeds PPTWidth and PPTHeight, and its Owner window is resized
 * directly. Full-screen and restore requests share _beforeWndState, so a restore returns to
 * whatever state was saved by the last full-screen request.
 */
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Course.Views;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    /// <summary>
    /// 上课观窗体ViewModel  201804
    /// </summary>
    public class GoCourseOnlineWndViewModel : BindableBase
    {
        /// <summary>
        /// Aggregator from the constructor; its subscriptions route both incoming events into this
        /// instance.
        /// </summary>
        private IEventAggregator _event;

        /// <summary>
        /// Stays null until SetCourseView runs, which leaves the resize in WindowsSizeSetReceived
        /// to fail silently.
        /// </summary>
        private GoCourseOnlineView _goCourseView;

        /// <summary>
        /// 窗体之前状态
        /// </summary>
        private WindowState _beforeWndState;

        private FrameworkElement pptContent;
        /// <summary>
        /// 窗体标题
        /// </summary>
        private string title = "上课";
        /// <summary>
        /// 窗体尺寸
        /// </summary>
        private WindowState wndState;

        #region 全屏、标题栏显示等属性

        /// <summary>
        /// 标题栏
        /// </summary>
        private bool _fullShowTitle;
        /// <summary>
        /// 窗体全屏
        /// </summary>
        private bool _useNoneWindowStyle;
        /// <summary>
        /// 忽略任务栏
        /// </summary>
        private bool _fullIgnore;

        #endregion

        public GoCourseOnlineWndViewModel(IEventAggregator et)
        {
            // Both subscriptions below are made once, for the lifetime of this instance.
            this._event = et;

            #region PPT导播消息

            this._event.GetEvent<OpenPPTEvent>().Subscribe(OpenPPTProc);

            #endregion

            #region js 消息

            this._event.GetEvent<WindowsSizeEvent>().Subscribe(WindowsSizeSetReceived);

            #endregion
            // Sets the field directly, so no change notification is raised; bindings get Maximized
            // when they first read WndState.
            this.wndState = WindowState.Maximized;

            // Goes through the property so bound views are notified.
            FullIgnore = true;
        }

        /// <summary>
        /// PPT内容
        /// </summary>
        public FrameworkElement PPTContent
        {
            get { return pptContent; }
            set
            {
                SetProperty(ref pptContent, value);
            }
        }


        #region 自定义属性

        private double pptWidth;
        private double pptHeight;

        /// <summary>
        /// 课件内容显示宽度
        /// </summary>
        public double PPTWidth
        {
            get { return pptWidth; }
            set { SetProperty(ref pptWidth, value); }
        }

        /// <summary>
        /// 课件内容显示高度
        /// </summary>
        public double PPTHeight
        {
            get { return pptHeight; }
            set { SetProperty(ref pptHeight, value); }
        }

        /// <summary>
        /// 窗体尺寸
        /// </summary>
        public WindowState WndState
        {
            get { return wndState; }
            set { SetProperty(ref wndState, value); }
        }

       

        /// <summary>
        /// 窗体标题
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }

        #endregion

        #region 全屏、最大化处理

        /// <summary>
        /// 标题栏
        /// </summary>
        public bool FullShowTitle
        {
            get { return _fullShowTitle; }
            set
            {
                SetProperty(ref _fullShowTitle, value);
            }
        }
        /// <summary>
        /// 窗体全屏
        /// </summary>
        public bool FullUseNone
        {
            get { return _useNoneWindowStyle; }
            set
            {
                SetProperty(ref _useNoneWindowStyle, value);
            }
        }
        /// <summary>
        /// 忽略任务栏
        /// </summary>
        public bool FullIgnore
        {
            get { return _fullIgnore; }
            set
            {
                SetProperty(ref _fullIgnore, value);
            }
        }

        #endregion

        /// <summary>
        /// PPT导播接收
        /// </summary>
        /// <param name="pptElement"></param>
        public void OpenPPTProc(UIElement pptElement)
        {
            // A UIElement that is not a FrameworkElement becomes null here and clears the shown
            // content.
            this.PPTContent = pptElement as FrameworkElement;
        }

        /// <summary>
        /// 设置View对象
        /// </summary>
        /// <param name="goCourseView"></param>
        public void SetCourseView(GoCourseOnlineView goCourseView)
        {
            this._goCourseView = goCourseView;
            // With a null view no handler is attached, and PPTWidth and PPTHeight stay at 0.
            if (this._goCourseView != null)
            {
                this._goCourseView.ResourceContainer.SizeChanged += new SizeChangedEventHandler(ResourceContainer_SizeChanged);
            }
        }

        void ResourceContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Mirrors the container's new actual size so bound courseware can be sized to fill it.
            this.PPTWidth = e.NewSize.Width;
            this.PPTHeight = e.NewSize.Height;
        }

        #region 窗体大小处理

        /// <summary>
        /// Switches between full screen and the saved state, then resizes the window when the saved
        /// state is Maximized.
        /// </summary>
        private void WindowsSizeSetReceived(JsRequest jsRequest)
        {
            //全屏
            if (jsRequest == JsRequest.GoToFullWindow)
            {
                this.FullShowTitle = false;
                // Saved before the switch so the other branch can restore it; it is Normal if a
                // restore arrives before any full-screen request.
                this._beforeWndState = this.WndState;
                this.FullUseNone = true;

                this.WndState = WindowState.Maximized;
            }
            else
            {
                this.FullUseNone = false;
                this.FullShowTitle = true;
                this.WndState = this._beforeWndState;

            }

            // Example: a maximized window going full screen saves Maximized and is resized to the
            // whole screen, say 1920x1080 including the taskbar; on restore it returns to
            // Maximized and the working area, say 1920x1040.
            if (this._beforeWndState == WindowState.Maximized)
            {
                // The first entry of AllScreens is used whichever screen the window is on.
                Rectangle desktopRectangle = System.Windows.Forms.Screen.AllScreens[0].WorkingArea;//排除任务栏后的屏幕大小
                if (jsRequest == JsRequest.GoToFullWindow)
                {
                    desktopRectangle = System.Windows.Forms.Screen.AllScreens[0].Bounds;//任务栏上面的屏幕大小
                }

                // Any failure here, such as no view having been set, is swallowed, and the window
                // keeps only the state change made above.
                try
                {
                    Win32Helper.MoveWindow((new WindowInteropHelper(this._goCourseView.Owner)).Handle, 0, 0, desktopRectangle.Width, desktopRectangle.Height,true);
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion
    }
}
