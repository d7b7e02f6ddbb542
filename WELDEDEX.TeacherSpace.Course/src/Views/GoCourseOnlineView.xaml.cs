/*
 * A window with a pull-down panel and a draggable audio panel. The pull button flips IsDown. It
 * then animates gridContent's vertical offset and gridBlankArea's Height together, between 0 and
 * 300 over 300 ms, and publishes the new state through PullOnlineCourseWndEvent so that
 * subscribers such as GoCourseOnlineViewWnd slide their content in step. Clicking the blank area
 * only closes an open panel. Dragging the audio header moves resourceAudioTranslate by the mouse
 * offset since the press.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Prism.Events;
using WELDEDEX.TeacherSpace.Application.Event;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// GoCourseOnlineView.xaml 的交互逻辑
    /// </summary>
    public partial class GoCourseOnlineView : Window
    {

        /// <summary>
        /// One animation is shared by the content slide and the blank-area storyboard, and its From
        /// and To are set before each start, so both move the same way.
        /// </summary>
        private DoubleAnimation transAnimation;
        /// <summary>
        /// Plays transAnimation against gridBlankArea.Height, so the blank area grows to 300 while
        /// the content moves down by 300.
        /// </summary>
        Storyboard downStoryboard;
        private IEventAggregator _eventor = null;

        /// <summary>
        /// True while the panel is pulled down, meaning the content is at Y=300 and the blank area
        /// is 300 high.
        /// </summary>
        public bool IsDown { get; set; }
        /// <summary>
        /// Set on header press and cleared on release; MouseMove moves the audio panel only while
        /// this is true.
        /// </summary>
        public bool IsDrag { get; set; }

        /// <summary>
        /// The window-relative mouse position and the panel offset at the press; each drag step is
        /// measured from these, not from the previous move.
        /// </summary>
        Point LastPosition { get; set; }
        Point LastTransPosition { get; set; }

        public GoCourseOnlineView(IEventAggregator eventor)
        {
            InitializeComponent();

            _eventor = eventor;


            // These starting values describe an opening move; both pull handlers overwrite From
            // and To before each run.
            transAnimation = new DoubleAnimation();
            transAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            transAnimation.To = 300;
            transAnimation.From = 0;

            // A fresh transform at Y=0 gives BeginAnimation a TranslateTransform.YProperty to
            // animate.
            gridContent.RenderTransform = new TranslateTransform();

            downStoryboard = new Storyboard();
            Storyboard.SetTarget(transAnimation, gridBlankArea);
            Storyboard.SetTargetProperty(transAnimation, new PropertyPath("Height"));
            downStoryboard.Children.Add(transAnimation);
        }


        /// <summary>
        /// 显示资源文件
        /// </summary>
        public ContentControl ResourceContainer
        {
            // Exposes the XAML resourceContainer so callers can put resource content into it.
            get { return resourceContainer;}    
        }


        /// <summary>
        /// Marks the wheel event handled so the list does not scroll itself, then raises a new
        /// bubbling MouseWheel from the list so an enclosing container scrolls instead.
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            MouseWheelEventArgs eventArg =
            new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            e.Handled = true;
            (sender as UIElement).RaiseEvent(eventArg);
        }

        //下拉事件
        private void buttonPullDown_Click(object sender, RoutedEventArgs e)
        {
            // Toggle first, then pick the direction. From closed, IsDown becomes true and 0→300
            // moves the content down and opens the blank area; the next click runs 300→0.
            IsDown = !IsDown;
            if (!IsDown)
            {
                transAnimation.From = 300;
                transAnimation.To = 0;
            }
            else
            {
                transAnimation.From = 0;
                transAnimation.To = 300;
            }
            gridContent.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);
            downStoryboard.Begin();

            // Sends the new state after the local animations start, so subscribing windows slide
            // their own content the same way.
            _eventor.GetEvent<PullOnlineCourseWndEvent>().Publish(IsDown);
        }

        private void gridBlankArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores the click while the panel is up, so the blank area can only close the panel.
            if (!IsDown) return;

            IsDown = false;
            transAnimation.From = 300;
            transAnimation.To = 0;
            gridContent.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);
            downStoryboard.Begin();
            _eventor.GetEvent<PullOnlineCourseWndEvent>().Publish(IsDown);
        }


        private void borderAudioHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDrag = true;
            // Capturing the mouse keeps MouseMove and MouseUp coming to the header even when a
            // fast drag leaves its bounds.
            Mouse.Capture(borderAudioHeader);
            LastPosition = Mouse.GetPosition(this);
            LastTransPosition = new Point(resourceAudioTranslate.X,resourceAudioTranslate.Y);
        }

        private void borderAudioHeader_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsDrag = false;
            Mouse.Capture(null);
        }

        private void borderAudioHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsDrag)
            {
                var current = Mouse.GetPosition(this);
                // Example: a press at (100,50) with offset (20,0), then the mouse at (130,40),
                // gives an offset of (50,-10).
                resourceAudioTranslate.X = LastTransPosition.X + (current.X - LastPosition.X);
                resourceAudioTranslate.Y = LastTransPosition.Y + (current.Y - LastPosition.Y);
                Console.WriteLine($"mouse move {current}, {resourceAudioTranslate.X},{resourceAudioTranslate.Y}");
            }
        }
    }
}
