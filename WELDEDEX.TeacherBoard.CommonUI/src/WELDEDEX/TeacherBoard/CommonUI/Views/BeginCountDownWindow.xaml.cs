/*
 * 倒计时窗口：加载时把自身交给视图模型的 LoadedCommand；
 * 在窗口任意处按下鼠标左键即开始拖动，窗口随指针移动直到松开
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

        /// <summary>
        /// When DataContext is not a BeginCountDownWindowViewModel, the cast yields null and the
        /// command is skipped.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.BeginCountDownWindowViewModel)?.LoadedCommand.Execute(this);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler guarantees, and it
            // returns once the button is released.
            DragMove();
        }
    }
}
