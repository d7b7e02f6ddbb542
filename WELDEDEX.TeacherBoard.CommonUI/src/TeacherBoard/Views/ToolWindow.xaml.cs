/*
 * Floating tool window. Its constructor turns on AllowsTransparency only when desktop composition
 * is reported off, and on load it is centred horizontally on the primary screen near the bottom
 * edge.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WELDEDEX.TeacherBoard.CommonUI.Event;
using WELDEDEX.TeacherBoard.CommonUI.Models;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;

namespace TeacherBoard.Views
{
    /// <summary>
    /// ToolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToolWindow : Window
    {
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        public ToolWindow()
        {
             
            InitializeComponent();
            this.SourceInitialized += ToolWindow_SourceInitialized;
            if (!WELDEDEX.TeacherBoard.CommonUI.Controls.WindowExtension.DwmIsCompositionEnabled())
            {
                // AllowsTransparency must be set before the window is shown, which is why it is
                // set in the constructor.
                this.AllowsTransparency = true;
            }
           

        }

        private void ToolWindow_SourceInitialized(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each tick puts the window back on top and activates it.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            this.Topmost = true;
            this.Activate();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //让工具栏按钮处于可见位置
            
            this.Left = (SystemParameters.PrimaryScreenWidth - this.ActualWidth) / 2;
            // For a 1920 by 1080 screen and an 800 by 100 window, Left is 560 and Top is 1080 -
            // 100 - 60 = 920.
            this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight - 60;
        }
    }
}
