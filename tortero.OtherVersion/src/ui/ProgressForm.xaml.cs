/*
 * Download progress window. Callers push values from 0 to 100 through AddProgress. Closing the
 * window cancels and deletes the textbook named by currentDownLoadBook on a background thread,
 * then clears the shared download flags imported from WeldedexAction.
 */
using SELMELIO.Threading;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using static IxneRix.action.WeldedexAction;

namespace IxneRix.ui
{
    /// <summary>
    /// ProgressForm.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressForm : Window
    {
        public bool isClose = false;

        public ProgressForm()
        {
            InitializeComponent();
            this.Name = "progressWindow";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            this.Closed += new EventHandler(Window_Closed);
        }

        public void AddProgress(int value)
        {
            progressBar1.Value = value;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The SDK calls run off the UI thread, so closing does not wait for them; e.Cancel is
            // never set, so the window always closes.
            ThreadEx.Run(() =>
            {
                lanvoto.sdkContext.SDKContext.Instance.CancelDownloadTextBookByTBId(currentDownLoadBook);
                lanvoto.sdkContext.SDKContext.Instance.DeleteTextBook(currentDownLoadBook);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    isDownLoadBooking = false;
                    isCancelBooking = false;
                }));
            });
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //点击下载窗口x关闭按钮后，相应cef 关闭事件
            isCancelBooking = true;
        }


    }
}
