using System.Windows;
using System.Windows.Input;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// 倒计时最小化后的桌面悬浮小窗，双击还原倒计时窗口
    /// </summary>
    public partial class ClockMinWindow : Window
    {
        public ClockMinWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ClockMinWindowViewModel)?.LoadedCommand.Execute(this);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                DragMove();
            }
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (DataContext as ClockMinWindowViewModel)?.MouseDoubleClickCommand.Execute(this);
        }
    }
}
