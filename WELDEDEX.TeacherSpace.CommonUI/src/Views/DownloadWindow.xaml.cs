/*
 * Window for a download or installation progress screen that the user can drag, minimize or
 * cancel. Closing goes through a confirmation dialog, and IsCanceled records that the user chose
 * to quit, so code that opened the window can check it after the window closes.
 */
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// DownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadWindow : Window
    {
        private IContainerExtension _container;

        public bool IsCanceled { get; private set; }


        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs before the container
        /// is stored.
        /// </summary>
        public DownloadWindow(IContainerExtension container) : this()
        {
            _container = container;
        }

        public DownloadWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 按下左键拖动窗体
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left mouse button is down, so it runs only inside the
                // Pressed check.
                DragMove();
            }
        }
        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            var title = "退出提示";
            var message = "退出将会导致安装停止，是否退出？";
            var dialogType = EDialogType.Warning;
            // The window closes and IsCanceled is set only when SShowMessage returns true; any
            // other result keeps the window open.
            if (TipsView.SShowMessage(title, message, dialogType, option => { }))
            {
                IsCanceled = true;
                this.Close();
            }
        }
    }
}
