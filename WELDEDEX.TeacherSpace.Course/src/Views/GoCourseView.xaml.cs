/*
 * A MetroWindow whose code-behind does two things. Its full-screen button toggles between
 * maximized and normal. Wheel turns over a list are passed to the enclosing container instead of
 * scrolling the list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using MahApps.Metro.Controls;
using Prism.Events;
using System.Windows.Media.Animation;
using WELDEDEX.TeacherSpace.Application.Event;
using Prism.Ioc;
using Vlc.DotNet.Wpf;
using Vlc.DotNet.Core;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// GoCourseView.xaml 的交互逻辑
    /// </summary>
    public partial class GoCourseView : MetroWindow
    {
        public GoCourseView()
        {
            InitializeComponent();
        }

        private void fullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Only a maximized window returns to normal; any other state, minimized included,
            // becomes maximized.
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }   
        
        /// <summary>
        /// Same forwarding as in GoCourseOnlineView: the list's own scroll is suppressed and a
        /// bubbling MouseWheel is raised for its ancestors.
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
    }
}
