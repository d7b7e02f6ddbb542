/*
 * Plays a looping alarm sound while shown. A MediaElement created in code is added to StopControl,
 * pointed at Sound\timer_clock.mp3 next to the assembly, and restarted from its MediaEnded
 * handler. The button stops the sound, closes this window and makes the open SetTimerWindow
 * visible again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// StopClockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StopClockWindow : Window
    {
        private MediaElement MediaElementContent;
        public StopClockWindow()
        {
            InitializeComponent();

            MediaElementContent = new MediaElement();
            StopControl.Children.Add(MediaElementContent);

            MediaElementContent.MediaEnded += timerEvent;
            MediaElementContent.Loaded += media_Loaded;
            MediaElementContent.Unloaded += media_Unloaded;

            // Manual behavior lets the code's Play and Stop calls control playback.
            MediaElementContent.LoadedBehavior = MediaState.Manual;

            string path= System.IO.Path.GetDirectoryName(GetType().Assembly.Location);
            MediaElementContent.Source = new Uri(System.IO.Path.Combine(path, @"Sound\timer_clock.mp3"));

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                MediaElementContent.Position = TimeSpan.Zero;
                MediaElementContent.Play();
            });
        }
        private void media_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).Play();
        }
        private void media_Unloaded(object sender, RoutedEventArgs e)
        {
           (sender as MediaElement).Stop();
        }
        /// <summary>
        /// Stopping and then playing rewinds to the start, so the sound repeats until the button is
        /// pressed.
        /// </summary>
        private void timerEvent(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).Stop();
            (sender as MediaElement).Play();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MediaElementContent.Stop();
            this.Close();
            GetWindowHandle<SetTimerWindow>().Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Returns the first open window of type T, or null if none is open.
        /// </summary>
        public Window GetWindowHandle<T>() where T : Window
        {
            return System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window is T);
        }
    }
}
