/*
 * Offline download progress window, with its close handlers wired in XAML. Closing cancels and
 * deletes currentDownLoadBook in the background and clears isDownLoadBooking. Unlike ProgressForm,
 * it leaves isCancelBooking untouched, and Window_Closed does nothing.
 */
using SELMELIO.Threading;
using IxneRix.action;
using System;
using System.ComponentModel;
using System.Windows;
using static IxneRix.action.WeldedexAction;

namespace IxneRix.OffLine
{
    /// <summary>
    /// ProgressToOffLine.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressToOffLine
    {
        public ProgressToOffLine()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The ProgressBar coerces values outside 0–100 to its Minimum or Maximum.
        /// </summary>
        public void AddProgress(int value)
        {
            progressBar1.Value = value;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ThreadEx.Run(() =>
            {
                lanvoto.sdkContext.SDKContext.Instance.CancelDownloadTextBookByTBId(currentDownLoadBook);
                lanvoto.sdkContext.SDKContext.Instance.DeleteTextBook(currentDownLoadBook);
                isDownLoadBooking = false;
            });
        }

    }
}
