using System.Windows;
using System.Windows.Input;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// 设置倒计时（分、秒四位数字）。窗口只隐藏不关闭，工具栏再次点计时器时重新显示同一窗口。
    /// </summary>
    public partial class SetTimerWindow : Window
    {
        public SetTimerWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as SetTimerWindowViewModel)?.LoadedCommand.Execute(this);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
