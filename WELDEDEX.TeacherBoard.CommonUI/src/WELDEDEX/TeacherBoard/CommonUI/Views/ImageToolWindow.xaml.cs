/*
 * Code-behind for a window that, once laid out, places itself centered horizontally against the
 * bottom edge of the primary screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherBoard.CommonUI.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// ImageToolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageToolWindow : Window
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public ImageToolWindow()
        {
            InitializeComponent();
            this.SourceInitialized += this.ToolWindow_SourceInitialized;
            // Without desktop composition the window falls back to per-pixel transparency; this is
            // set before the window is shown, while WPF still accepts the change.
            if (!WindowExtension.DwmIsCompositionEnabled())
            {
                AllowsTransparency = true;
            }
        }

        private void ToolWindow_SourceInitialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 定时器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            Topmost = true;
            Activate();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth and ActualHeight are known at Loaded; e.g. a 1920-wide screen and an
            // 800-wide window give Left 560.
            Left = (SystemParameters.PrimaryScreenWidth - this.ActualWidth) / 2;
            Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight;
        }
    }
}
