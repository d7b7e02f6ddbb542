/*
 * Drives one window that can be hidden and reshown, with pages for uploads, downloads and finished
 * resources. GetInstance creates the window on demand. Its constructor hooks LoadDownloadData into
 * FileTransferHelper, so download notifications update matching DownloadList entries on the UI
 * thread; counts and a byte-weighted progress ratio are then pushed into dependency properties for
 * binding. Button and checkbox handlers find a transfer by the ID stored in the control's Tag,
 * then either flip its suspend or cancel flag or send an Abort or Retry notify through
 * FileTransferHelper. SDKSync reloads the finished list from TaskResultDataAccess, and
 * NotifyChange switches pages and plays a shrink animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;

using SELMELIO.SelvaRa;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.DataAccess;

using SELMELIO.Utilities;
using SELMELIO.DataAnalytics;
using SELMELIO.Models;
using SELMELIO.Logs;
using SELMELIO.AppFileTransfer;
namespace SELMELIO.SelvaRa.View
{
    /// <summary>
    /// DownloadResourcesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadResourcesWindow : Window
    {
        #region 专有的非静态变量
        /// <summary>
        /// Number of finished records from the last SDKSync load; btnDeleteRecords_Click declares
        /// its own local of the same name instead of using this.
        /// </summary>
        int finishcount = 0;
        private object objLock = new object();
        /// <summary>
        /// 监视窗体是否已显示
        /// </summary>
        private bool isWindowShow;
        //是否第一次显示窗体
        public static bool mFirstInitData = true;
        private static object syncLock = new object();
        //完成资源动态变化集合数据
        private ObservableCollection<TaskResultModel> finishedResourcesList;

        //完成资源的数据源操作对象
        SelvaRa.DataAccess.TaskResultDataAccess mTaskResultOperator = new SelvaRa.DataAccess.TaskResultDataAccess();
        #endregion

        #region 页面属性
        //监视上传动态数据对象
        public ObservableCollection<TransferFileModel> UploadList
        {
            // Upload handlers look items up here by ResExtendObjectID, except the "ToClose" path
            // of uploadbtn_Click, which matches ResourceID.
            get;
            set;
        }

        //监视下载动态数据对象
        public ObservableCollection<TransferFileModel> DownloadList
        {
            // LoadDownloadData updates entries here in place and removes cancelled ones; it
            // ignores IDs that are not already in the list.
            get;
            set;
        }

        //监视完成资源动态变化数据对象
        public ObservableCollection<TaskResultModel> FinishedResourcesList
        {
            // Cleared and refilled by SDKSync; the IsChecked flag on each record drives the
            // select-all and delete-records handlers.
            get;
            set;
        }

        #region 依赖属性

        //完成上传个数
        public int UpLoadFinishedFiles
        {
            // Counts uploads in CompleteSuccess, CompleteError or CopyError, so failed transfers
            // count as finished too; set by SetTotalProcessValue.
            get { return (int)GetValue(UpLoadFinishedFilesProperty); }
            set { SetValue(UpLoadFinishedFilesProperty, value); }
        }

        /// <summary>
        /// 上传文件数
        /// </summary>
        public int UpLoadFiles
        {
            get { return (int)GetValue(UpLoadFilesProperty); }
            set { SetValue(UpLoadFilesProperty, value); }
        }

        /// <summary>
        /// 上传进度
        /// </summary>
        public double UpLoadProcessValue
        {
            // A ratio of bytes sent to bytes expected, from 0 for nothing to 1 for all, not a
            // percentage; see SetTotalProcessValue.
            get { return (double)GetValue(UpLoadProcessValueProperty); }
            set { SetValue(UpLoadProcessValueProperty, value); }
        }

        //完成下载个数
        public int DownLoadFinishedFiles
        {
            // Set both by SetTotalProcessValue and by the cancel path in LoadDownloadData, using
            // the same three completed states.
            get { return (int)GetValue(DownLoadFinishedFilesProperty); }
            set { SetValue(DownLoadFinishedFilesProperty, value); }
        }
        /// <summary>
        /// 下载总数
        /// </summary>
        public int DownLoadFiles
        {
            get { return (int)GetValue(DownLoadFilesProperty); }
            set { SetValue(DownLoadFilesProperty, value); }
        }


        /// <summary>
        /// 下载进度
        /// </summary>
        public double DownLoadProcessValue
        {
            // Same ratio as UpLoadProcessValue, for the download list; SetTotalProcessBarState
            // resets it to 0 when the list is empty.
            get { return (double)GetValue(DownLoadProcessValueProperty); }
            set { SetValue(DownLoadProcessValueProperty, value); }
        }

        //已完成的页面Title
        public string FinishedTitle
        {
            // Rebuilt as the base text plus the count in parentheses: 3 records give "已完成(3)" and
            // 0 gives the base text alone.
            get { return (string)GetValue(FinishedTitleProperty); }
            set { SetValue(FinishedTitleProperty, value); }
        }

        //上传页面的Title
        public string UploadTitle
        {
            get { return (string)GetValue(UploadTitleProperty); }
            set { SetValue(UploadTitleProperty, value); }
        }

        //下载页面的Title
        public string DownloadTitle
        {
            get { return (string)GetValue(DownloadTitleProperty); }
            set { SetValue(DownloadTitleProperty, value); }
        }

        /// <summary>
        /// Registered as dependency properties so XAML bindings see changes; the numeric ones
        /// default to 0, and the three titles default to their plain labels without counts.
        /// </summary>
        public static readonly DependencyProperty UpLoadFinishedFilesProperty =
         DependencyProperty.Register("UpLoadFinishedFiles", typeof(int), typeof(DownloadResourcesWindow), new PropertyMetadata(0));
        public static readonly DependencyProperty UpLoadFilesProperty =
         DependencyProperty.Register("UpLoadFiles", typeof(int), typeof(DownloadResourcesWindow), new PropertyMetadata(0));
        public static readonly DependencyProperty UpLoadProcessValueProperty =
            DependencyProperty.Register("UpLoadProcessValue", typeof(double), typeof(DownloadResourcesWindow), new PropertyMetadata(0.0));
        public static readonly DependencyProperty DownLoadFinishedFilesProperty =
         DependencyProperty.Register("DownLoadFinishedFiles", typeof(int), typeof(DownloadResourcesWindow), new PropertyMetadata(0));
        public static readonly DependencyProperty DownLoadFilesProperty =
         DependencyProperty.Register("DownLoadFiles", typeof(int), typeof(DownloadResourcesWindow), new PropertyMetadata(0));
        public static readonly DependencyProperty DownLoadProcessValueProperty =
            DependencyProperty.Register("DownLoadProcessValue", typeof(double), typeof(DownloadResourcesWindow), new PropertyMetadata(0.0));
        public static readonly DependencyProperty FinishedTitleProperty =
            DependencyProperty.Register("FinishedTitle", typeof(string), typeof(DownloadResourcesWindow), new PropertyMetadata("已完成"));
        public static readonly DependencyProperty UploadTitleProperty =
         DependencyProperty.Register("UploadTitle", typeof(string), typeof(DownloadResourcesWindow), new PropertyMetadata("上传"));
        public static readonly DependencyProperty DownloadTitleProperty =
         DependencyProperty.Register("DownloadTitle", typeof(string), typeof(DownloadResourcesWindow), new PropertyMetadata("下载"));
        #endregion

        #endregion

        #region 页面方法
        //唯一静态实例
        private static DownloadResourcesWindow mDownloadResourcesWindow;
        //获取完成资源窗口对象的静态方法
        public static DownloadResourcesWindow GetInstance()
        {
            // Creates the window lazily unless Environment.IsClassRoom is true; in that case, with
            // no instance yet, it returns null, so callers must check. The result is cached in the
            // static field, so later calls return that same window whatever IsClassRoom is by
            // then.
            if (mDownloadResourcesWindow == null && Environment.IsClassRoom == false)
                return mDownloadResourcesWindow = new DownloadResourcesWindow();
            return mDownloadResourcesWindow;
        }

        //构造
        private DownloadResourcesWindow()
        {
            this.InitializeComponent();
            // Starts true, so notifications are processed as soon as the window exists, even
            // before it is first shown.
            this.isWindowShow = true;
            UploadList = new ObservableCollection<TransferFileModel>();
            // The collections are created before any callback is registered, so LoadDownloadData
            // never finds a null list.
            DownloadList = new ObservableCollection<TransferFileModel>();
            FinishedResourcesList = new ObservableCollection<TaskResultModel>();

            // mFirstInitData is static, so only the first window constructed assigns the
            // FileTransferHelper callbacks.
            if (mFirstInitData)
            {
                // Plain assignment replaces any earlier LoadFileProcessDownload delegate instead
                // of adding to it.
                FileTransferHelper.LoadFileProcessDownload = LoadDownloadData;
                FileTransferHelper.FinishedFileProcessDownload = NotifyDownloadIsFinished1;
                mFirstInitData = false;
            }

        }

        #region 上传下载处理方法
        public void ShowTranslateWindow(Window win = null)
        {
            // Positions the window relative to the mouse, measured against the given window or, if
            // none is given, against this one, and then shows it.
            Point point;
            if (win == null)
            {
                // Mouse.GetPosition is relative to the element passed, so PointToScreen on that
                // same element turns it into a screen point.
                point = PointToScreen(Mouse.GetPosition(this));
            }
            else
            {
                point = win.PointToScreen(Mouse.GetPosition(win));
            }
            // Moves the window up and to the left of the pointer: a pointer at screen (800, 600)
            // puts the top-left corner at (700, 480).
            point.X -= 100;
            point.Y -= 120;
            this.Left = point.X;
            this.Top = point.Y;
            this.Show();
        }

        //刷新已完成资源数据
        public void SDKSync()
        {
            // Replaces the whole finished list rather than merging, so records gone from storage
            // disappear here too. Any exception is logged and swallowed, which can leave the list
            // partly refilled and the title unchanged.
            try
            {
                var finishedData = mTaskResultOperator.GetFinishedResourcesList();
                FinishedResourcesList.Clear();
                foreach (var transferFinishedFileModel in finishedData)
                {
                    FinishedResourcesList.Add(transferFinishedFileModel);
                }
                // Stored in the field so the count matches what the list shows after the reload.
                finishcount = FinishedResourcesList.Count;
                FinishedTitle = "已完成" + (finishcount == 0 ? string.Empty : "(" + finishcount + ")");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        //窗体关闭时，标记窗体未显示
        private void Win_Closed(object sender, EventArgs e)
        {
            // Once false, LoadDownloadData and UpdateHistoryData ignore their calls; no method in
            // this class sets it back to true.
            this.isWindowShow = false;
        }

        public void RefreshDataList()
        {
            // Each task at once marshals to the UI thread with Dispatcher.Invoke, so the pool
            // threads only wait; the two refreshes can run in either order.
            Task.Factory.StartNew(InitUploadData);
            Task.Factory.StartNew(InitDownloadData);
        }

        public void UpdateHistoryData()
        {
            // Schedules the reload only while isWindowShow is true, and hands the work to
            // TaskProxy instead of running it on the calling thread.
            if (this.isWindowShow)
            {
                SELMELIO.Utilities.Helper.TaskProxy.AddTask(() => { SDKSync(); });
            }
        }

        /// <summary>
        /// 窗体初始化下载数据
        /// </summary>
        public void InitDownloadData()
        {
            // Runs on the UI thread because it touches controls, and blocks the caller until done.
            // An empty list hides the select-all checkbox, the cancel-all button and the grid; a
            // non-empty list shows them and selects the download tab.
            this.Dispatcher.Invoke(() =>
            {
                if (DownloadList.Count == 0)
                {
                    alldownloadcheckbox.Visibility = Visibility.Hidden;
                    alldownloadbtn.Visibility = Visibility.Hidden;
                    downloadgrid.Visibility = Visibility.Hidden;
                    // A string Tag puts alldownloadbtn_Click into cancel-all mode; both branches
                    // reset it, so a Button left in Tag earlier is dropped.
                    alldownloadbtn.Tag = string.Empty;
                }
                else
                {
                    downloadgrid.Visibility = Visibility.Visible;
                    alldownloadcheckbox.Visibility = Visibility.Visible;
                    alldownloadbtn.Visibility = Visibility.Visible;
                    if (!this.downloadrbtn.IsChecked.Value)
                        this.downloadrbtn.IsChecked = true;
                    alldownloadbtn.Tag = String.Empty;
                }
            });
        }

        /// <summary>
        /// 窗体初始化上传数据
        /// </summary>
        public void InitUploadData()
        {
            // Mirrors InitDownloadData for the upload controls and the upload tab.
            this.Dispatcher.Invoke(() =>
            {
                if (UploadList.Count == 0)
                {
                    alluploadecheckbox.Visibility = Visibility.Hidden;
                    alluploadbtn.Visibility = Visibility.Hidden;
                    uploadgrid.Visibility = Visibility.Hidden;
                    alluploadbtn.Tag = string.Empty;
                }
                else
                {
                    uploadgrid.Visibility = Visibility.Visible;
                    alluploadecheckbox.Visibility = Visibility.Visible;
                    alluploadbtn.Visibility = Visibility.Visible;
                    if (!this.uploadrbtn.IsChecked.Value)
                        this.uploadrbtn.IsChecked = true;
                    // Same Tag reset as on the download side, read by alluploadbtn_Click.
                    alluploadbtn.Tag = string.Empty;
                }
            });
        }

        /// <summary>
        /// 下载数据的通知事件
        /// </summary>
        /// <param name="item"></param>
        public void LoadDownloadData(TransferFileModel item)
        {
            // Called back from FileTransferHelper through LoadFileProcessDownload, possibly off
            // the UI thread; Invoke marshals the work there and blocks the caller until the list
            // is updated. Nothing happens once isWindowShow is false.
            if (this.isWindowShow)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Entries are matched by ResourceID; if two share an ID, only the first is
                    // updated or removed.
                    var s = DownloadList.Where(m => m.ResourceID == item.ResourceID).FirstOrDefault();
                    // A cancelled transfer is dropped and its totals recomputed here; the return
                    // skips SetTotalProcessValue, so DownLoadProcessValue keeps its previous value
                    // until the next notification.
                    if (s != null && item.IsUserCancelled)
                    {
                        DownloadList.Remove(s);
                        DownLoadFiles = DownloadList.Count;
                        // Failures count as finished: among three entries with one CompleteSuccess
                        // and one CopyError, this gives 2.
                        DownLoadFinishedFiles = DownloadList.Where(t => t.TransferState == TransferState.CompleteSuccess || t.TransferState == TransferState.CompleteError || t.TransferState == TransferState.CopyError).ToList().Count;
                        return;
                    }
                    // Notifications for IDs not in the list are ignored, so this method never adds
                    // entries.
                    if (s == null)
                    {
                        return;
                    }
                    // Copies the live fields onto the bound entry instead of replacing it, so the
                    // row bound to that object stays in place.
                    s.TransferState = item.TransferState;
                    s.IsUserSuspended = item.IsUserSuspended;
                    s.BytesReceived = item.BytesReceived;
                    s.bytesToReceive = item.bytesToReceive;
                    // The bar-state call only matters for an empty list; counts and the byte ratio
                    // are then recomputed over all downloads.
                    this.SetTotalProcessBarState(DownloadList, false);
                    this.SetTotalProcessValue(DownloadList, false);
                });
            }
        }

        /// <summary>
        /// 上传数据的通知事件
        /// </summary>
        /// <param name="item"></param>
        public void LoadUploadData(TransferFileModel item)
        {
        }

        /// <summary>
        /// 下载文件完成的通知事件
        /// </summary>
        /// <param name="transFile"></param>
        public void NotifyDownloadIsFinished1(TransferFileModel transFile)
        {
        }

        /// <summary>
        /// 上传文件完成的通知事件
        /// </summary>
        /// <param name="transFile"></param>
        public void NotifyUploadIsFinished(TransferFileModel transFile)
        {
        }
        #endregion

        #region 上传完成后文件操作
        /// <summary>
        /// Applies the checkbox state to every upload whatever its TransferState, unlike the
        /// single-row handlers, which check state first.
        /// </summary>
        private void alluploadecheckbox_Click(object sender, RoutedEventArgs e)
        {
            foreach (TransferFileModel transfer in UploadList)
            {
                transfer.IsUserSuspended = alluploadecheckbox.IsChecked.Value;
            }
        }

        /// <summary>
        /// The type of Tag selects the mode. A string, as set by InitUploadData, aborts each
        /// Waiting or Uploading upload through FileTransferHelper. A Button resumes suspended
        /// uploads, relabels that button and clears the select-all checkbox.
        /// </summary>
        private void alluploadbtn_Click(object sender, RoutedEventArgs e)
        {
            if (alluploadbtn.Tag is string)
            {
                foreach (TransferFileModel transfer in UploadList)
                {
                    // Only Waiting or Uploading entries get an Abort; finished, errored or
                    // suspended ones are left alone.
                    if (transfer.TransferState == TransferState.Waiting || transfer.TransferState == TransferState.Uploading)
                    {
                        SELMELIO.AppFileTransfer.FileTransferHelper.GetInstance().UploadNotify(new TransferFileMsgNotify()
                        {
                            ChangeNotifyMode = NotifyModeEnum.Abort,
                            SDKUploadFile = transfer
                        });
                    }
                }
            }
            else if (alluploadbtn.Tag is Button)
            {
                Button clickbtn = alluploadbtn.Tag as Button;
                clickbtn.Content = "全部暂停";
                SetSuspendOrStartFlg(false, UploadList, true);
                alluploadecheckbox.IsChecked = false;
            }
            // Whichever branch ran, the button ends in string mode, disabled and showing "正在取消".
            alluploadbtn.Tag = string.Empty;
            alluploadbtn.IsEnabled = false;
            alluploadbtn.Content = "正在取消";
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        public void AbortUpload()
        {
            // Runs on the UI thread and disables the select-all checkbox before aborting; i counts
            // the uploads that were sent an Abort notify.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    alluploadecheckbox.IsEnabled = false;
                    var i = 0;

                    foreach (TransferFileModel transfer in UploadList)
                    {
                        if (transfer.TransferState == TransferState.Waiting || transfer.TransferState == TransferState.Uploading)
                        {
                            SELMELIO.AppFileTransfer.FileTransferHelper.GetInstance().UploadNotify(new TransferFileMsgNotify()
                            {
                                ChangeNotifyMode = NotifyModeEnum.Abort,
                                SDKUploadFile = transfer
                            });
                            i++;
                        }
                    }
                    if (i == 0)
                    {
                        this.uploadbtn_Click(null, null);
                    }
                }
                catch (System.Exception ex)
                {
                    // Exceptions from the notify calls are logged and swallowed, and the checkbox
                    // stays disabled.
                    LogHelper.Instance.Error(ex);
                }
            });
        }

        /// <summary>
        /// 单个checkbox暂停
        /// </summary>
        private void uploadcheckbox_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox Tag holds the upload's ResExtendObjectID, and ToString needs a non-null
            // Tag. Because && binds tighter than ||, the test reads: found and Waiting, or found
            // and Uploading; in any other state the check changes nothing.
            CheckBox clickbox = sender as CheckBox;
            var upFile = UploadList.Where(m => m.ResExtendObjectID == clickbox.Tag.ToString()).FirstOrDefault();
            if (upFile != null && upFile.TransferState == TransferState.Waiting || upFile != null && upFile.TransferState == TransferState.Uploading)
            {
                upFile.IsUserSuspended = true;
            }
        }

        /// <summary>
        /// 单个checkbox开始
        /// </summary>
        private void uploadcheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox clickbox = sender as CheckBox;
            var upFile = UploadList.Where(m => m.ResExtendObjectID == clickbox.Tag.ToString()).FirstOrDefault();
            // Only a Suspended upload is resumed; unchecking in any other state changes nothing.
            if (upFile != null && upFile.TransferState == TransferState.Suspended)
            {
                upFile.IsUserSuspended = false;
            }
        }

        /// <summary>
        /// 当个item对应的开始暂停和取消的btn
        /// </summary>
        private void uploadbtn_Click(object sender, RoutedEventArgs e)
        {
            // A Button Tag ending in "ToClose" means close: the suffix is stripped and the rest
            // matched to ResourceID, so "R1ToClose" aborts the upload whose ResourceID is "R1".
            // Any other Tag is a ResExtendObjectID and toggles suspend.
            if (sender is Button)
            {
                Button clickbtn = sender as Button;
                if (clickbtn != null && clickbtn.Tag != null)
                {
                    if (clickbtn.Tag.ToString().Contains("ToClose"))
                    {
                        TransferFileModel transfer;
                        transfer = UploadList.Where(m => m.ResourceID == clickbtn.Tag.ToString().Replace("ToClose", string.Empty)).FirstOrDefault();
                        if (transfer == null)
                            return;
                        SELMELIO.AppFileTransfer.FileTransferHelper.GetInstance().UploadNotify(new TransferFileMsgNotify()
                        {
                            ChangeNotifyMode = NotifyModeEnum.Abort,
                            SDKUploadFile = transfer
                        });
                    }
                    else
                    {
                        TransferFileModel transfer = UploadList.Where(m => m.ResExtendObjectID == clickbtn.Tag.ToString()).FirstOrDefault();
                        if (transfer == null)
                            return;
                        // Suspended resumes; every other state, including finished ones, sets
                        // IsUserSuspended to true.
                        if (transfer.TransferState == TransferState.Suspended)
                        {
                            transfer.IsUserSuspended = false;
                        }
                        else
                        {
                            transfer.IsUserSuspended = true;
                        }
                    }
                }
            }
            else if (sender is RadioButton)
            {
                // A RadioButton Tag is matched as a ResExtendObjectID, and that upload is sent an
                // Abort notify.
                RadioButton clickbtn = sender as RadioButton;
                if (clickbtn != null && clickbtn.Tag != null)
                {
                    TransferFileModel transfer = UploadList.Where(m => m.ResExtendObjectID == clickbtn.Tag.ToString()).FirstOrDefault();
                    SELMELIO.AppFileTransfer.FileTransferHelper.GetInstance().UploadNotify(new TransferFileMsgNotify()
                    {
                        ChangeNotifyMode = NotifyModeEnum.Abort,
                        SDKUploadFile = transfer
                    });
                }
            }

        }

        /// <summary>
        /// 上传重试按钮
        /// </summary>
        private void btnUploadRetry_Click(object sender, RoutedEventArgs e)
        {
            // Looks the row up by ResExtendObjectID and passes the model to UploadRetry; an
            // unknown Tag does nothing.
            if (sender is Button)
            {
                Button clickbtn = sender as Button;
                if (clickbtn != null && clickbtn.Tag != null)
                {
                    TransferFileModel transfer = UploadList.Where(m => m.ResExtendObjectID == clickbtn.Tag.ToString()).FirstOrDefault();
                    if (transfer == null)
                        return;
                    UploadRetry(transfer);
                }
            }
        }

        /// <summary>
        /// 上传单个文件重试
        /// </summary>
        /// <param name="item"></param>
        private void UploadRetry(TransferFileModel item)
        {
        }

        /// <summary>
        /// 设置暂停或开启标志
        /// </summary>
        /// <param name="setFlg">true，暂停；false，开启</param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private void SetSuspendOrStartFlg(bool setFlg, ObservableCollection<TransferFileModel> lst, bool uploadFlg)
        {
            // With setFlg true, items that are Waiting or Downloading are paused; with false, only
            // Suspended items are resumed, and other states are left as they are.
            foreach (TransferFileModel transfer in lst)
            {
                if (setFlg)
                {
                    if (transfer.TransferState == TransferState.Waiting || transfer.TransferState == TransferState.Downloading)
                    {
                        transfer.IsUserSuspended = setFlg;
                    }
                }
                else
                {
                    if (transfer.TransferState == TransferState.Suspended)
                    {
                        transfer.IsUserSuspended = setFlg;
                    }
                }
            }
            // uploadFlg picks which bar state is refreshed; that step reads UploadList or
            // DownloadList itself, not lst.
            if (uploadFlg)
            {
                this.SetTotalProcessBarState(UploadList, true);
            }
            else
            {
                this.SetTotalProcessBarState(DownloadList, false);
            }
        }
        #endregion

        #region 下载完成后文件操作
        private void alldownloadcheckbox_Click(object sender, RoutedEventArgs e)
        {
            // Applies the checkbox state to every download whatever its TransferState.
            foreach (TransferFileModel transfer in DownloadList)
            {
                transfer.IsUserSuspended = alldownloadcheckbox.IsChecked.Value;
            }
        }

        /// <summary>
        /// Same Tag-driven modes as alluploadbtn_Click, but cancelling only sets IsUserCancelled
        /// instead of sending an Abort notify; LoadDownloadData removes an entry when a
        /// notification reports that flag.
        /// </summary>
        private void alldownloadbtn_Click(object sender, RoutedEventArgs e)
        {
            if (alldownloadbtn.Tag is string)
            {
                foreach (TransferFileModel transfer in DownloadList)
                {
                    // Only Waiting or Downloading items are flagged; suspended and finished ones
                    // are left as they are.
                    if (transfer.TransferState == TransferState.Waiting || transfer.TransferState == TransferState.Downloading)
                    {
                        transfer.IsUserCancelled = true;
                    }
                }
            }
            else if (alldownloadbtn.Tag is Button)
            {
                Button btn = alldownloadbtn.Tag as Button;
                btn.Content = "全部暂停";
                SetSuspendOrStartFlg(false, DownloadList, false);
                alldownloadcheckbox.IsChecked = false;
            }
            // Whichever branch ran, the button ends in string mode, disabled and showing "正在取消".
            alldownloadbtn.Tag = string.Empty;
            alldownloadbtn.IsEnabled = false;
            alldownloadbtn.Content = "正在取消";
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        public void AbortDownload()
        {
            // Marks each Waiting or Downloading download as cancelled on the UI thread, after
            // disabling the select-all checkbox.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    alldownloadcheckbox.IsEnabled = false;
                    var i = 0;
                    foreach (TransferFileModel transfer in DownloadList)
                    {
                        if (transfer.TransferState == TransferState.Waiting || transfer.TransferState == TransferState.Downloading)
                        {
                            transfer.IsUserCancelled = true;
                            i++;
                        }
                    }
                    if (i == 0)
                    {
                        this.downloadbtn_Click(null, null);//此时当全页面取消时，只有一条数据在运行时，进行的取消操作
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, and the checkbox stays disabled.
                    LogHelper.Instance.Error(ex);
                }
            });
        }

        /// <summary>
        /// 单个checkbox暂停
        /// </summary>
        private void downloadcheckbox_Checked(object sender, RoutedEventArgs e)
        {
            // Download rows carry the ResourceID in their Tag, unlike upload rows. The flag is set
            // inside a Task.Factory task, so the assignment happens on a pool thread after this
            // handler returns.
            CheckBox clickbox = sender as CheckBox;
            var selectTransfer = DownloadList.FirstOrDefault(t => t.ResourceID == clickbox.Tag.ToString());
            if (selectTransfer == null)
                return;
            if (selectTransfer.TransferState == TransferState.Waiting || selectTransfer.TransferState == TransferState.Downloading)
            {
                Task.Factory.StartNew(() => { selectTransfer.IsUserSuspended = true; });
            }
        }

        /// <summary>
        /// 单个checkbox开始
        /// </summary>
        private void downloadcheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox clickbox = sender as CheckBox;
            var selectTransfer = DownloadList.FirstOrDefault(t => t.ResourceID == clickbox.Tag.ToString());
            if (selectTransfer == null)
                return;
            // Only a Suspended download is resumed, again from a pool task.
            if (selectTransfer.TransferState == TransferState.Suspended)
            {
                Task.Factory.StartNew(() => { selectTransfer.IsUserSuspended = false; });
            }
        }

        /// <summary>
        /// 当个item对应的开始暂停和取消的btn
        /// </summary>
        private void downloadbtn_Click(object sender, RoutedEventArgs e)
        {
            // Returns at once for an empty list. A Button Tag is a ResourceID, with "ToClose"
            // appended for the close action. The suffix is stripped before the lookup, so
            // "R1ToClose" and "R1" both find ResourceID "R1": the first cancels it and the second
            // toggles suspend.
            if (this.DownloadList.Count == 0)
            {
                return;
            }
            if (sender is Button)
            {
                Button clickbtn = sender as Button;
                if (clickbtn != null && clickbtn.Tag != null)
                {
                    var resourceId = clickbtn.Tag.ToString();
                    var transfer = DownloadList.FirstOrDefault(m => m.ResourceID == resourceId.Replace("ToClose", string.Empty));
                    if (transfer == null)
                        return;
                    if (resourceId.Contains("ToClose"))
                    {
                        Task.Factory.StartNew(() => { transfer.IsUserCancelled = true; });
                    }
                    else
                    {
                        var suspendState = transfer as TransferFileModel;
                        // Unlike the upload side, the toggle reads IsUserSuspended rather than
                        // TransferState, turning true into false and false into true. The read
                        // happens inside the task, so it sees the value at the moment the task
                        // runs.
                        Task.Factory.StartNew(() => { suspendState.IsUserSuspended = transfer.IsUserSuspended ? false : true; });
                    }
                }
            }
            else if (sender is RadioButton)
            {
                // A RadioButton Tag must equal the ResourceID exactly; the match is cancelled from
                // a pool task.
                RadioButton clickbtn = sender as RadioButton;
                if (clickbtn != null && clickbtn.Tag != null)
                {
                    var resourceId = clickbtn.Tag.ToString();
                    var transfer = DownloadList.FirstOrDefault(m => m.ResourceID == resourceId);
                    if (transfer == null)
                        return;
                    Task.Factory.StartNew(() => { transfer.IsUserCancelled = true; });

                }
            }
        }

        /// <summary>
        /// 下载重试按钮
        /// </summary>
        private void btnDownloadRetry_Click(object sender, RoutedEventArgs e)
        {
            // Retries through ReStartDownload, which acts only when that download is in the Error
            // state.
            if (sender is Button)
            {
                Button clickbtn = sender as Button;
                if (clickbtn != null && clickbtn.Tag != null)
                {
                    var resourceId = clickbtn.Tag.ToString();
                    var transfer = DownloadList.FirstOrDefault(m => m.ResourceID == resourceId);
                    if (transfer == null)
                        return;
                    ReStartDownload(transfer.ResourceID);
                }
            }
        }
        /// <summary>
        /// 下载单个文件重试
        /// </summary>
        /// <param name="item"></param>
        private void DownloadRetry(TransferFileModel item)
        {
        }
        #endregion

        #region 页签切换
        /// <summary>
        /// 上传页面
        /// </summary>
        private void RaBtnUpload_Checked(object sender, RoutedEventArgs e)
        {
            // The null checks let this run while XAML is still loading, when a radio button's
            // Checked can fire before later named elements are assigned. Unlike the other two
            // tabs, it leaves Title unchanged.
            if (upload != null)
                upload.Visibility = System.Windows.Visibility.Visible;
            if (download != null)
                download.Visibility = System.Windows.Visibility.Collapsed;
            if (result != null)
                result.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 下载页面
        /// </summary>
        private void RaBtnDownload_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the title for the download tab, then shows only the download panel.
            this.Title = "休闲厅—下载";
            if (upload != null)
                upload.Visibility = System.Windows.Visibility.Collapsed;
            if (download != null)
                download.Visibility = System.Windows.Visibility.Visible;
            if (result != null)
                result.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// 已完成页面
        /// </summary>
        private void RaBtnFinish_Checked(object sender, RoutedEventArgs e)
        {
            // Shows only the finished-results panel and then sets its title.
            if (upload != null)
                upload.Visibility = System.Windows.Visibility.Collapsed;
            if (download != null)
                download.Visibility = System.Windows.Visibility.Collapsed;
            if (result != null)
                result.Visibility = System.Windows.Visibility.Visible;
            this.Title = "休闲厅—已完成";
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing so GetInstance can show the same window again, and clears
            // the current ResourceID on UserSingleInfo.
            this.Hide();
            UserSingleInfo.GetInstance().ResourceID = null;
        }

        /// <summary>
        /// 页面关闭触发事件
        /// </summary>
        private void DownloadResWind_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive; a closed WPF window cannot be shown
            // again, yet the static instance would still point to it.
            this.Hide();
            e.Cancel = true;
        }
        #endregion

        /// <summary>
        /// 拖动窗体
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the check limits dragging to
            // left-button presses.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        #region 完成资源操作
        /// <summary>
        /// 清空归档记录
        /// </summary>
        private void btnDeleteRecords_Click(object sender, RoutedEventArgs e)
        {

            // Collects the rows whose IsChecked is true and returns if none are checked.
            List<TaskResultModel> selectData = this.FinishedResourcesList.Where<TaskResultModel>(t => t.IsChecked == true).ToList<TaskResultModel>();
            if (selectData == null || selectData.Count == 0)
            {
                return;
            }
            // This local hides the finishcount field, so the field keeps the count SDKSync stored.
            // The title is rebuilt from the list's current count: 5 rows give "已完成(5)".
            int finishcount = FinishedResourcesList.Count;
            FinishedTitle = "已完成" + (finishcount == 0 ? string.Empty : "(" + finishcount + ")"); ;
            // An empty list also clears the select-all checkbox.
            if (FinishedResourcesList.Count == 0)
            {
                mCheckBoxAll.IsChecked = false;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Copies the select-all state onto every finished record; IsChecked.Value assumes the
            // checkbox never holds a null state.
            foreach (TaskResultModel taskResultModel in this.FinishedResourcesList)
            {
                taskResultModel.IsChecked = mCheckBoxAll.IsChecked.Value;
            }
        }
        #endregion

        #region 异步页面数据刷新
        public void ReStartUpload(string resId)
        {
        }

        /// <summary>
        /// 重新启动下载
        /// </summary>
        /// <param name="resId">下载资源ID</param>
        public void ReStartDownload(string resId)
        {
            // Runs the same steps either directly, when already on the UI thread, or through
            // Dispatcher.Invoke, so it can be called from any thread. Only a download in the Error
            // state whose ResourceID equals resId is retried, and only the first such entry.
            if (this.Dispatcher.CheckAccess())
            {
                // Saves how many whole seconds have passed since
                // DownloadInfoInsert.LastResUploadTime, for restoring after the retry; the int
                // cast drops the fraction, so 40.7 seconds becomes 40.
                int time = (int)((TimeSpan)(DateTime.Now - DownloadInfoInsert.LastResUploadTime)).TotalSeconds;
                // Holds the shared timestamp 15 seconds in the past while the Retry notify is
                // sent.
                DownloadInfoInsert.LastResUploadTime = DateTime.Now.AddSeconds(-15);
                foreach (TransferFileModel item in this.DownloadList.Where(t => t.TransferState == TransferState.Error))
                {
                    TransferFileModel currentTransfer = item as TransferFileModel;
                    if (currentTransfer == null)
                    {
                        continue;
                    }
                    if (currentTransfer.ResourceID != resId)
                    {
                        continue;
                    }
                    var needRestartTransferFile = currentTransfer;
                    // Logs the name and ID, then sends one Retry notify; the break stops after the
                    // first match.
                    LogHelper.WriteLog("准备重新下载文件：" + needRestartTransferFile.Name + "文件ID：" + needRestartTransferFile.ResourceID);
                    FileTransferHelper.GetInstance().DownloadNotify(new TransferFileMsgNotify()
                    {
                        ChangeNotifyMode = NotifyModeEnum.Retry,
                        SDKDownloadFile = needRestartTransferFile
                    });
                    break;
                }
                // Restores the timestamp to the same age it had before, such as 40 seconds before
                // now, rather than to the original instant.
                DownloadInfoInsert.LastResUploadTime = DateTime.Now.AddSeconds(-time);
            }
            else
            {
                // Same sequence as above, marshalled to the UI thread, with the caller blocked
                // until it finishes.
                this.Dispatcher.Invoke(() =>
                {
                    int time = (int)((TimeSpan)(DateTime.Now - DownloadInfoInsert.LastResUploadTime)).TotalSeconds;
                    DownloadInfoInsert.LastResUploadTime = DateTime.Now.AddSeconds(-15);
                    foreach (TransferFileModel item in this.DownloadList.Where(t => t.TransferState == TransferState.Error))
                    {
                        TransferFileModel currentTransfer = item as TransferFileModel;
                        if (currentTransfer == null)
                            continue;
                        if (currentTransfer.ResourceID != resId)
                            continue;
                        var needRestartTransferFile = currentTransfer;
                        LogHelper.WriteLog("准备重新下载文件：" + needRestartTransferFile.Name + "文件ID：" + needRestartTransferFile.ResourceID);
                        FileTransferHelper.GetInstance().DownloadNotify(new TransferFileMsgNotify()
                        {
                            ChangeNotifyMode = NotifyModeEnum.Retry,
                            SDKDownloadFile = needRestartTransferFile
                        });
                        break;
                    }
                    DownloadInfoInsert.LastResUploadTime = DateTime.Now.AddSeconds(-time);
                });
            }
        }

        /// <summary>
        /// 下载设置进度条状态
        /// </summary>
        /// <param name="lstData"></param>
        private void SetTotalProcessBarState(IEnumerable<TransferFileModel> lstData, bool uploadFlg)
        {
            // Acts only on an empty list, resetting the chosen progress ratio to 0; a non-empty
            // list is left to SetTotalProcessValue.
            if (lstData.Count() == 0)
            {
                if (uploadFlg)
                {
                    UpLoadProcessValue = 0;
                }
                else
                {
                    DownLoadProcessValue = 0;
                }
            }
        }

        /// <summary>
        /// 设置进度条进度
        /// </summary>
        /// <param name="lstData"></param>
        private void SetTotalProcessValue(IEnumerable<TransferFileModel> lstData, bool uploadFlg)
        {
            // Sets the file count, finished count and a byte-weighted ratio for the list chosen by
            // uploadFlg. Larger files weigh more: sizes 100 and 300 with 50 and 300 received give
            // 350 / 400 = 0.875, not 0.75, the average of the two per-file ratios.
            int iLen = lstData.Count();
            double filesize = 0.0;//总文件长度
            double filemass = 0.0;//总加载长度
            // The sums are skipped for an empty list, leaving both totals at 0.
            if (iLen > 0)
            {
                filesize = lstData.Sum(t => t.bytesToReceive);
                filemass = lstData.Sum(t => t.BytesReceived);
            }
            if (uploadFlg)
            {
                UpLoadFiles = iLen;
                UpLoadFinishedFiles = lstData.Where(t => t.TransferState == TransferState.CompleteSuccess || t.TransferState == TransferState.CompleteError || t.TransferState == TransferState.CopyError).Count();
                // A zero total gives 0 instead of dividing by zero, which also covers a non-empty
                // list whose bytesToReceive values are all 0.
                UpLoadProcessValue = filesize == 0 ? 0 : filemass / filesize;
            }
            else
            {
                DownLoadFiles = iLen;
                DownLoadFinishedFiles = lstData.Where(t => t.TransferState == TransferState.CompleteSuccess || t.TransferState == TransferState.CompleteError || t.TransferState == TransferState.CopyError).Count();
                DownLoadProcessValue = filesize == 0 ? 0 : filemass / filesize;
            }
        }

        /// <summary>
        /// 窗口动画
        /// </summary>
        /// <param name="notifyFlg"></param>
        public void NotifyChange(string notifyFlg)
        {
            // The animation branch runs only when the window is not Visible and
            // FileTransferHelper.IsUpingOrDowning() returns 2; otherwise only the "finish" flag
            // changes anything.
            if (this.Visibility != Visibility.Visible && FileTransferHelper.IsUpingOrDowning() == 2)
            {
                // The window is made visible and then shrunk: both keyframe sets step the size
                // from full at 100 ms to 60% at 300 ms, 20% at 600 ms and 0 at 1000 ms, so a
                // window 500 high goes 500, 300, 100, 0.
                this.Visibility = System.Windows.Visibility.Visible;
                #region 动画
                DoubleAnimationUsingKeyFrames daukf = new DoubleAnimationUsingKeyFrames();
                daukf.FillBehavior = FillBehavior.Stop;
                // SpeedRatio 35 plays each child's 1-second timeline about 35 times faster, in
                // roughly 29 ms.
                daukf.SpeedRatio = 35;
                daukf.Duration = TimeSpan.FromSeconds(1);
                daukf.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(100), Value = this.Height });
                daukf.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(300), Value = this.Height * .6 });
                daukf.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(600), Value = this.Height * .2 });
                daukf.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(1000), Value = 0 });
                DoubleAnimationUsingKeyFrames daukfw = new DoubleAnimationUsingKeyFrames();
                daukfw.FillBehavior = FillBehavior.Stop;
                daukfw.SpeedRatio = 35;
                daukfw.Duration = TimeSpan.FromSeconds(1);
                daukfw.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(100), Value = this.Width });
                daukfw.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(300), Value = this.Width * .6 });
                daukfw.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(600), Value = this.Width * .2 });
                daukfw.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = TimeSpan.FromMilliseconds(1000), Value = 0 });

                // Both animations target this window by its Name, one on Height and one on Width,
                // and are resolved within the window passed to Begin.
                Storyboard.SetTargetName(daukf, this.Name);
                Storyboard.SetTargetProperty(daukf, new PropertyPath(Window.HeightProperty));
                Storyboard.SetTargetName(daukfw, this.Name);
                Storyboard.SetTargetProperty(daukfw, new PropertyPath(Window.WidthProperty));

                Storyboard story = new Storyboard();
                story.FillBehavior = FillBehavior.HoldEnd;
                story.Duration = TimeSpan.FromSeconds(1);
                story.Children.Add(daukf);
                story.Children.Add(daukfw);
                story.Begin(this);
                // Subscribing after Begin still works, because Completed is raised later; the
                // handler, not the animations, leaves the window at zero size and Collapsed.
                story.Completed += (s1, e1) =>
                {
                    this.Width = 0;
                    this.Height = 0;
                    Visibility = Visibility.Collapsed;
                };
                #endregion
                // "update" shows the upload page with its grid and selects the upload tab;
                // "canceled" does the same but collapses the grid; "finish" shows the finished
                // page. Any other string leaves the pages as they were.
                if (notifyFlg == "update")
                {
                    if (upload != null)
                        upload.Visibility = System.Windows.Visibility.Visible;
                    if (uploadgrid != null)
                        uploadgrid.Visibility = System.Windows.Visibility.Visible;
                    uploadrbtn.IsChecked = true;
                    if (download != null)
                        download.Visibility = System.Windows.Visibility.Collapsed;
                    if (result != null)
                        result.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (notifyFlg == "canceled")
                {
                    if (upload != null)
                        upload.Visibility = System.Windows.Visibility.Visible;
                    if (uploadgrid != null)
                        uploadgrid.Visibility = System.Windows.Visibility.Collapsed;
                    uploadrbtn.IsChecked = true;
                    if (download != null)
                        download.Visibility = System.Windows.Visibility.Collapsed;
                    if (result != null)
                        result.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (notifyFlg == "finish")//打开完成界面
                {
                    if (upload != null)
                        upload.Visibility = System.Windows.Visibility.Collapsed;
                    if (download != null)
                        download.Visibility = System.Windows.Visibility.Collapsed;
                    if (result != null)
                        result.Visibility = System.Windows.Visibility.Visible;
                    resultrbtn.IsChecked = true;
                }
            }
            else
            {
                // Here a window that is already visible, or one where IsUpingOrDowning() is not 2,
                // reacts only to "finish", by switching to the finished page.
                if (notifyFlg == "finish")//打开完成界面
                {
                    if (upload != null)
                        upload.Visibility = System.Windows.Visibility.Collapsed;
                    if (download != null)
                        download.Visibility = System.Windows.Visibility.Collapsed;
                    if (result != null)
                        result.Visibility = System.Windows.Visibility.Visible;
                    resultrbtn.IsChecked = true;
                }
            }
        }
        #endregion
        #endregion
    }
}
