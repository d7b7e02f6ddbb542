/*
 * Lays out five buttons in a horizontal row, each wired in the markup to its own click handler.
 * Every handler body is empty, so a click changes no state and starts no playback.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// VideoView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoView : UserControl
    {
        public VideoView()
        {
            InitializeComponent();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnQuitFullScreen_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
