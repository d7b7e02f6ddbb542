/*
 * A window that shows PPT content and slides it down or back up whenever PullOnlineCourseWndEvent
 * is published, moving its Y offset between 0 and 300 over 300 ms. When each slide finishes, a
 * PPTView in PPTContent is told to update its view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MahApps.Metro.Controls;
using Prism.Events;
using Prism.Ioc;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.CommonUI.Views;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// GoCourseOnlineViewWnd.xaml 的交互逻辑
    /// </summary>
    public partial class GoCourseOnlineViewWnd : MetroWindow
    {
        private DoubleAnimation transAnimation;
        private IEventAggregator _event = null;
        private IContainerExtension _container = null;
        public GoCourseOnlineViewWnd(IEventAggregator ea, IContainerExtension container)
        {
            InitializeComponent();

            transAnimation = new DoubleAnimation();
            transAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            transAnimation.To = 300;
            transAnimation.From = 0;
            // After every slide, refreshes the PPT view at its new position.
            transAnimation.Completed += TransAnimation_Completed;

            PPTContent.RenderTransform = new TranslateTransform();
            _event = ea;
            _container = container;
            // Ties this window to GoCourseOnlineView's pull button and blank area: true slides
            // 0→300, false slides 300→0.
            _event.GetEvent<PullOnlineCourseWndEvent>().Subscribe(PullCourseWnd);
        }

        private void TransAnimation_Completed(object sender, EventArgs e)
        {
            // Only PPTView content is refreshed; any other content, or none, is left as it is.
            var pptpre =  PPTContent.Content as PPTView;
            if (pptpre != null)
            {
                pptpre.UpdateView();
            }
        }

        private void PullCourseWnd(bool isDown)
        {
            if (!isDown)
            {
                transAnimation.From = 300;
                transAnimation.To = 0;
            }
            else
            {
                transAnimation.From = 0;
                transAnimation.To = 300;
            }
            PPTContent.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);
        }
    }
}
