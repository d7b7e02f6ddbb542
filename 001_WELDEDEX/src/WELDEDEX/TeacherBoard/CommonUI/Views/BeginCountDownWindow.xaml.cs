/*
 * Code-behind for the countdown window: on load it hands itself to its view model's LoadedCommand;
 * pressing the left mouse button anywhere on it starts a system drag, so the window follows the
 * pointer until release.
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.BeginCountDownWindowViewModel)?.LoadedCommand.Execute(this);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
