/*
 * A WPF dialog that loads a user's textbook list on one background worker, lets the user tick
 * textbooks and choose a folder, then exports the ticked ones in sequence on a second worker. Init
 * must run before either worker is started, because it creates both workers, binds the view model
 * as DataContext and gives it two callbacks. One callback answers whether a book was cancelled and
 * the other reports per-book progress. Both callbacks marshal onto the UI thread, since the
 * TextbookList items are data-bound. Cancellation works per book through IsCancel flags set by row
 * buttons, and for the whole run through the Cancel button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Models;
using SELMELIO.SelvaRa.View;
using SELMELIO.ZaldeNix;
using lanvoto.transfer.Common;
using System.ComponentModel;
using SELMELIO.Windows;

namespace IxneRix
{
    /// <summary>
    /// ExportTextbooks.xaml 的交互逻辑
    /// </summary>
    public partial class ExportTextbooks : Window
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }

        private ProgressBox mPrgBox;

        /// <summary>
        /// Shared by the UI thread and both workers; worker-side callbacks reach TextbookList only
        /// through the Dispatcher.
        /// </summary>
        private ExportBookViewModel mExportTextbooksVM;

        private BackgroundWorker mLoadDataWorker;
        /// <summary>
        /// Only this worker accepts CancelAsync; the load worker cannot be cancelled.
        /// </summary>
        private BackgroundWorker mExportBookWorker;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ExportTextbooks()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 窗口加载完成事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Init must come first because it creates mLoadDataWorker; otherwise the call
                // throws and the failure is only logged.
                this.Init();
                this.mLoadDataWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("导出教材窗体Load失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            this.mExportTextbooksVM = new ExportBookViewModel();//导出教材的ViewModel
            this.DataContext = this.mExportTextbooksVM;
            this.mExportTextbooksVM.CancelExportBookCallback = new CancelExportBook(this.CancelExportById);
            this.mExportTextbooksVM.SetProcessCallback = new SetProcess(this.SetPackProgressValue);
            this.mLoadDataWorker = new BackgroundWorker();
            this.mLoadDataWorker.DoWork += this.MLoadDataWorker_DoWork;
            this.mLoadDataWorker.RunWorkerCompleted += this.MLoadDataWorker_RunWorkerCompleted;
            this.mExportBookWorker = new BackgroundWorker();
            this.mExportBookWorker.WorkerSupportsCancellation = true;
            this.mExportBookWorker.DoWork += this.MExportBookWorker_DoWork;
            this.mExportBookWorker.RunWorkerCompleted += this.MExportBookWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Called by the view model, possibly on the export worker thread. The synchronous Invoke
        /// makes the list read on the UI thread and guarantees isCancel is assigned before it is
        /// returned. An unknown tbId yields false.
        /// </summary>
        private bool CancelExportById(string tbId)
        {
            bool isCancel = false;
            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (ExportBookModel tbMdl in this.mExportTextbooksVM.TextbookList)
                {
                    if (tbMdl.ID == tbId)
                    {
                        isCancel = tbMdl.IsCancel;
                        if (isCancel)
                            Console.WriteLine(string.Format("CancelExportById 教材：{0}已取消导出 {1}", tbId, isCancel));
                        break;
                    }
                }
            }));
            return isCancel;
        }

        /// <summary>
        /// Runs off the UI thread; an exception here reaches the completion handler as e.Error
        /// instead of crashing.
        /// </summary>
        private void MLoadDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this.mExportTextbooksVM.InitData(this.UserID);
        }

        private void MLoadDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Only failure is reported; on success the bound view model data is expected to
                // show the list.
                if (e.Error != null)
                {
                    SELMELIO.Logs.LogHelper.Instance.Error("导出教材窗体初始化数据失败！" + e.Error.ToString());
                    CustomMessageBox.Info("加载教材数据失败!", "确定", "", null);
                }
            }
            catch { }
        }

        /// <summary>
        /// 鼠标左键按下事件（拖动窗体）
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        #region 教材选中处理
        private void ChBoxExportTbItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refreshes the view model's selection state after every checkbox click.
                this.mExportTextbooksVM.SetSelectInfo();
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("导出教材选中教材时失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Blocks a second run, since RunWorkerAsync on a busy worker would throw.
            if (this.mExportBookWorker.IsBusy)
            {
                CustomMessageBox.Info("正在导出书籍。", "确定", "", this);
                return;
            }
            // ToList snapshots which books are selected, so later ticks don't change the running
            // export; the items are shared, so IsCancel changes are still seen.
            var selectedTbs = (from tb in this.mExportTextbooksVM.TextbookList where tb.IsChecked select tb).ToList();
            if (selectedTbs == null || selectedTbs.Count() == 0)
            {
                CustomMessageBox.Info("请先选择教材再导出。", "确定", "", this);
                return;
            }
            System.Windows.Forms.FolderBrowserDialog dlgFolder = new System.Windows.Forms.FolderBrowserDialog();
            dlgFolder.SelectedPath = SdkConstants.SdkDirectory;
            System.Windows.Forms.DialogResult dlgResult = dlgFolder.ShowDialog();
            if (dlgResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // RunWorkerAsync takes a single argument, so both values are packed and DoWork unpacks
            // them by position.
            object[] paramArray = new object[] { selectedTbs, dlgFolder.SelectedPath };
            this.mExportBookWorker.RunWorkerAsync(paramArray);
        }

        private void MExportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Malformed arguments end the work with no Result, so the completion handler shows no
            // message at all.
            object[] paramArray = e.Argument as object[];
            if (paramArray == null || paramArray.Length < 2)
                return;
            IEnumerable<ExportBookModel> selectedTbs = paramArray[0] as IEnumerable<ExportBookModel>;
            if (selectedTbs == null || selectedTbs.Count() == 0)
                return;
            string desDir = paramArray[1] as string;
            if (String.IsNullOrEmpty(desDir))
                return;
            foreach (ExportBookModel tbMdl in selectedTbs)
            {
                // Checked once before each book, so a run-wide cancel takes effect between books;
                // the book in progress relies on the view model polling CancelExportById.
                if (this.mExportBookWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // A book cancelled before its turn is skipped without counting as a failure.
                if (tbMdl.IsCancel)
                {
                    Console.WriteLine("教材" + tbMdl.Name + "已取消导出");
                    continue;
                }
                // BeginInvoke only queues this update, so the row may become visible after the
                // export has already started.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tbMdl.ProgressVisibility = Visibility.Visible;
                    tbMdl.CancelVisibility = Visibility.Visible;
                }));
                // A failed book that was cancelled counts as skipped. Any other failure stops the
                // loop with Result false, and the remaining books are not exported.
                if (!this.mExportTextbooksVM.ExportBook(tbMdl, desDir))
                {
                    if (!tbMdl.IsCancel)
                    {
                        e.Result = false;
                        return;
                    }
                }
            }
            // A cancel requested during the last book still ends as cancelled, not as success.
            if (this.mExportBookWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            e.Result = true;
        }

        private void MExportBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (this.mPrgBox != null)
                {
                    this.mPrgBox.Close();
                    this.mPrgBox = null;
                }
                if (e.Error != null)
                {
                    SELMELIO.Logs.LogHelper.Instance.Error("导出备教材数据失败!" + e.Error.ToString());
                    CustomMessageBox.Info("导出备教材数据失败!", "确定", "", this);
                    return;
                }
                // Cancelled is tested first because reading Result of a cancelled run throws. A
                // cancelled run closes silently.
                if (!e.Cancelled && e.Result != null)
                {
                    bool retVal;
                    // Result is a boxed bool whose ToString gives "True" or "False", which
                    // TryParse accepts.
                    if (bool.TryParse(e.Result.ToString(), out retVal) && retVal)
                    {
                        CustomMessageBox.Info("导出教材数据成功!", "确定", "", this);
                        this.Close();
                    }
                    else
                    {
                        CustomMessageBox.Info("导出教材数据失败!", "确定", "", this);
                    }
                }
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("导出备教材数据失败！[MExportBookWorker_RunWorkerCompleted]" + ex.ToString());
            }
        }

        /// <summary>
        /// 设置导出进度值
        /// </summary>
        private void SetPackProgressValue(string id, int progress)
        {
            // Called from the export thread. BeginInvoke updates the bound item without stalling
            // the export, and ids not in the list are ignored.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ExportBookModel tbMdl = this.mExportTextbooksVM.TextbookList.Where(b => b.ID == id).FirstOrDefault();
                if (tbMdl == null)
                    return;
                tbMdl.Progress = progress;
            }));
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes without waiting for the worker to stop.
                this.CancelExport();
                this.Close();
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("导出教材取消操作失败！" + ex.ToString());
            }
        }

        private void CancelExport()
        {
            try
            {
                // Has effect only during an export. Marking every book cancelled makes
                // CancelExportById return true for the book in progress and makes the loop skip
                // the rest, in addition to CancellationPending.
                if (this.mExportBookWorker.IsBusy)
                {
                    this.mExportBookWorker.CancelAsync();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (ExportBookModel tbMdl in this.mExportTextbooksVM.TextbookList)
                        {
                            tbMdl.IsCancel = true;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("取消导出书籍出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// Per-row cancel button whose Tag carries the book ID, matched as a string. Only that book
        /// is flagged: the loop skips it if it hasn't started, or the view model sees the flag
        /// through CancelExportById.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn == null || btn.Tag == null) return;
                ExportBookModel tbMdl = this.mExportTextbooksVM.TextbookList.Where(b => b.ID == btn.Tag.ToString()).FirstOrDefault();
                if (tbMdl == null) return;
                tbMdl.IsCancel = true;
            }

        }
        #endregion
    }
}
