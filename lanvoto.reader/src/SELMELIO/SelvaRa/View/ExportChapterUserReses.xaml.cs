/*
 * Drives a dialog that exports a textbook's chosen chapters to a folder the user picks.
 * GetTextBookInfo must run before exporting: it loads the chapter list into the view model and
 * keeps the page-index map. Window_Loaded builds the BackgroundWorker, which btnExport_Click
 * starts with the chapter IDs and the folder path. The worker filters the resources, opens a
 * ProgressBox fed through SetPackProgressValue, and hands the export to the view model. The
 * completion handler reports the result, deletes temporary export files on another thread and
 * always closes this window, while cancelling from either dialog flags the worker's
 * DoWorkEventArgs that the view model keeps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SELMELIO.SelvaRa.ViewModel;
using lanvoto.reader;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Logs;
using SELMELIO.Windows;
using SELMELIO.ZaldeNix;
using System.Windows.Controls;
using SELMELIO.Threading;
using SELMELIO.Controls;
using SELMELIO.DataAnalytics;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.View
{
    public partial class ExportChapterUserReses : Window
    {
        private static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath(new string[] { "SELMELIO", "SelvaRa", "View", "ExportChapterUserReses" });

        public bool IsOnLine { get; set; }
        /// <summary>
        /// Called once per cloud resource when the user agrees to sync before exporting; a null
        /// value makes the sync step do nothing.
        /// </summary>
        public DownnloadUserRes DownnloadUserResCallBack { get; set; }
        /// <summary>
        /// Maps a checked page index to a page number; set by GetTextBookInfo and read on the
        /// worker thread to build the list of pages to export.
        /// </summary>
        private Dictionary<int, int> mDicPageNumByIndex { get; set; }
        /// <summary>
        /// 根据Index导出FDF
        /// </summary>
        public ExportFDFByIndex ExportFDFByIndexCallBack { get; set; }

        private ExportChapterUserResesVM mExportUserResesVM = new ExportChapterUserResesVM();

        public ExportChapterUserReses()
        {
            this.InitializeComponent();
            this.DataContext = mExportUserResesVM;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mExportWorker = new BackgroundWorker();
            mExportWorker.WorkerSupportsCancellation = true;
            mExportWorker.DoWork += MExportWorker_DoWork;
            mExportWorker.RunWorkerCompleted += MExportWorker_RunWorkerCompleted;
            mExportUserResesVM.SetProcessCallback = SetPackProgressValue;
            // Passes the caller's FDF callback on to the view model at load time, so
            // ExportFDFByIndexCallBack has to be assigned before the window is shown.
            mExportUserResesVM.ExportFDFByIndexCallBack = this.ExportFDFByIndexCallBack;
        }

        public void GetTextBookInfo(string tbId, Dictionary<int, int> dicPageNumByIndex)
        {
            mDicPageNumByIndex = dicPageNumByIndex;
            mExportUserResesVM.SetChapterList(tbId);
        }

        private void mCkbChapter_Click(object sender, RoutedEventArgs e)
        {
            mExportUserResesVM.ChapterCheckBoxClick();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Only one export runs at a time; a second click while the worker is busy just shows a
            // notice.
            if (mExportWorker.IsBusy)
            {
                CustomMessageBox.Info("正在导出备课数据!", "确定", "", this);
                return;
            }
            List<string> checkedChpIDs = mExportUserResesVM.GetCheckedChaptersIDs();
            if (checkedChpIDs == null || checkedChpIDs.Count == 0)
            {
                CustomMessageBox.Info("请选中章节,再导出!", "确定", "", this);
                return;
            }

            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.SelectedPath = SdkConstants.SdkDirectory;
            if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Both values travel as one object array; DoWork unpacks them in this order and
            // quietly returns if either is missing or empty.
            object[] args = new object[] { checkedChpIDs, folderBrowserDialog.SelectedPath };
            mExportWorker.RunWorkerAsync(args);
        }

        private void MExportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] args = e.Argument as object[];
            if (args == null || args.Length < 2) return;
            List<string> checkedChpIDs = args[0] as List<string>;
            if (checkedChpIDs == null || checkedChpIDs.Count == 0) return;
            string dirPath = args[1] as string;
            if (string.IsNullOrEmpty(dirPath)) return;


            //导出数据
            List<SELMELIO.Models.UserResourceModel> exportUserReses = mExportUserResesVM.GetExportUserReses(CommonParamter.Instance.LoginUserId, mExportUserResesVM.TextBookID, checkedChpIDs);
            // Resources with PosType 2 are the cloud-stored ones checked for a sync offer; they
            // are left out of the export below.
            var cloudUserReses = exportUserReses.Where(o => o.PosType == 2);

            //用户云资源
            if (IsOnLine && CommonParamter.Instance.GetInternetState && cloudUserReses != null && cloudUserReses.Count() > 0)
            {
                List<string> ids = cloudUserReses.Select(a => a.ID).ToList();

                // Asks the view model which of these cloud resources exist; only a non-empty
                // answer triggers the sync question.
                List<SELMELIO.Models.UserResourceModel> existCloudUserReses = mExportUserResesVM.GetCloudUserRes(ids);

                if (existCloudUserReses != null && existCloudUserReses.Count > 0)
                {
                    bool result = this.Dispatcher.Invoke(() => CustomMessageBox.Question("存在云端资源是否先同步再重新选择导出?", "确定", "取消", this));
                    if (result)
                    {
                        foreach (SELMELIO.Models.UserResourceModel model in existCloudUserReses)
                        {
                            DownnloadUserResCallBack?.Invoke(model);
                        }
                        // Returning here leaves e.Result null, so once the downloads are requested
                        // the completion handler shows no message and just closes the window.
                        return;
                    }
                }
            }


            // Whether or not a sync was offered, cloud resources are dropped and every remaining
            // resource is marked PosType 1 before export.
            exportUserReses = exportUserReses.Where(a => a.PosType != 2).ToList();
            foreach (SELMELIO.Models.UserResourceModel model in exportUserReses)
            {
                model.PosType = 1;
            }

            List<int> selPageNums = new List<int>();
            // Checked page indices become distinct page numbers through the map, and indices with
            // no entry are skipped; for example indices 3, 4 and 5 with a map of 3 to 12 and 4 to
            // 12 give the single page 12.
            List<int> checkedPageNums = mExportUserResesVM.GetCheckedPageNums();
            if (mDicPageNumByIndex != null)
            {
                foreach (int pageNumIndex in checkedPageNums)
                {
                    if (mDicPageNumByIndex.ContainsKey(pageNumIndex))
                    {
                        if (!selPageNums.Contains(mDicPageNumByIndex[pageNumIndex]))
                        {
                            selPageNums.Add(mDicPageNumByIndex[pageNumIndex]);
                        }
                    }
                }
            }

            //显示进度条
            ThreadEx.Run(() =>
            {
                // The progress dialog is queued onto the UI thread without blocking the worker;
                // its Closed handler clears mPrgBox and its cancel button calls CancelExport.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //导出已结束时不再显示进度条
                    if (!mExportWorker.IsBusy) return;
                    mPrgBox = new ProgressBox();
                    mPrgBox.Closed += MPrgBox_Closed;
                    mPrgBox.Title = "正在导出备课数据";
                    mPrgBox.Owner = this;
                    mPrgBox.CancelEvent += CancelExport;
                    mPrgBox.ShowDialog();
                }));
            });

            //用户行为记录
            TrackerManager.Tracker.OnEvent(new EventActivity
            {
                ActionId = "jx200041",
                Passive = mExportUserResesVM.TextBookID,
                FromPos = mClassPath + ".MExportWorker_DoWork",
                Params = string.Format("导出章节:" + string.Join(",", checkedChpIDs))
            });

            // Stores the worker's event args so CancelExport can set Cancel on them while the view
            // model's export is running.
            mExportUserResesVM.DoWorkerArgs = e;
            e.Result = mExportUserResesVM.ExportBookUserReses(dirPath, exportUserReses, selPageNums);
        }

        private void MExportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Closing the progress dialog also fires MPrgBox_Closed, which clears the field as
                // well.
                if (mPrgBox != null)
                    mPrgBox.Close();
                mPrgBox = null;

                if (e.Error != null)
                {
                    LogHelper.Instance.Error("导出备授课数据失败!" + e.Error.ToString());
                    CustomMessageBox.Info("导出备授课数据失败!", "确定", "", this);
                }
                else if (!e.Cancelled && e.Result != null)
                {
                    // A cancelled run, or one that returned early with a null result, skips this
                    // branch and shows no message.
                    TrackerManager.Tracker.OnEvent(new EventActivity
                    {
                        ActionId = "jx200042",
                        Passive = mExportUserResesVM.TextBookID,
                        FromPos = mClassPath + ".MExportWorker_RunWorkerCompleted"
                    });
                    bool result;
                    // The result is parsed from its string form, so only a value whose text reads
                    // as true counts as success; anything else reports failure.
                    if (bool.TryParse(e.Result.ToString(), out result) && result)
                        CustomMessageBox.Info("导出备课数据成功!", "确定", "", this);
                    else
                        CustomMessageBox.Info("导出备课数据失败!", "确定","", this);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出备授课数据失败！[MExportWorker_RunWorkerCompleted]" + ex.ToString());
            }
            finally
            {
                borCover.Visibility = Visibility.Collapsed;

                // Temporary export files are deleted off the UI thread, and the window closes
                // whatever the outcome.
                ThreadEx.Run(() =>
                {
                    mExportUserResesVM.DeleteExportUserResFiles();
                });

                this.Close();
            }
        }

        // 设置导出进度
        private void SetPackProgressValue(int progress)
        {
            // The view model reports progress from the worker thread, so the update is sent to the
            // dispatcher and dropped once the progress dialog is gone.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mPrgBox != null)
                    mPrgBox.Progress = progress;
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CancelExport();
                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出备授课取消操作失败！" + ex.ToString());
            }
        }

        private void CancelExport()
        {
            try
            {
                // Acts only while an export is running; besides requesting cancellation it sets
                // Cancel on the stored args and shows the cover border until the completion
                // handler hides it again.
                if (mExportWorker.IsBusy) 
                {
                    mExportWorker.CancelAsync();
                    if (mExportUserResesVM.DoWorkerArgs != null)
                    {
                        mExportUserResesVM.DoWorkerArgs.Cancel = true;
                    }
                    borCover.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("取消导出书籍出错：" + ex.Message);
            }
        }

        private BackgroundWorker mExportWorker;
        private void MPrgBox_Closed(object sender, EventArgs e)
        {
            // Keeps SetPackProgressValue and the completion handler from touching a dialog that
            // has already closed.
            mPrgBox = null;
        }
        private ProgressBox mPrgBox;

        private void Window_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
