/*
 * Code-behind for the countdown window: pressing the left mouse button anywhere on it starts a
 * system drag, so the window follows the pointer until release.
 */
using System.Windows;
using System.Windows.Input;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// BeginCountDownWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BeginCountDownWindow : Window
    {
        public BeginCountDownWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
