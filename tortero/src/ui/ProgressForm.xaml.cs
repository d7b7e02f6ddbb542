/*
 * Topmost window that shows download progress in a single bar. Closing it, whether by the user or
 * by Close(), cancels the work through WeldedexAction's static state. It sets the cancel flag,
 * hides the current action's test window and cancels the current book download.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IxneRix.ui
{
    /// <summary>
    /// ProgressForm.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressForm : System.Windows.Window
    {
        public bool isClose;
        public ProgressForm()
        {
            InitializeComponent();

            this.Name = "progressWindow";
            //绑定窗体关闭事件  
            this.Closing += Window_Closing;
            this.Closed += Window_Closed;
            this.Topmost = true;
        }

        /// <summary>
        /// WPF's RangeBase clamps a value outside the bar's Minimum and Maximum to the nearest
        /// limit.
        /// </summary>
        public void AddProgress(int value)
        {
            this.progressBar1.Value = value;
        }

        /// <summary>  
        /// 窗口关闭事件  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, including a programmatic one, so closing the form after a
            // normal finish still triggers cancellation.
            action.WeldedexAction.isCancelBooking = true;
            action.WeldedexAction.currentAction.test.Hide();
            action.WeldedexAction.CancelDownload(action.WeldedexAction.currentDownLoadBook);
        }
    }
}
