/*
 * Loads the textbook list for UserID on one background worker, lets the user tick books, then
 * exports the ticked books one after another into a chosen folder on a second worker. The view
 * model is the data context and gets two callbacks from this window: one to ask whether a book has
 * been cancelled and one to report a book's progress. Both callbacks reach TextbookList through
 * the dispatcher. Cancelling works per book through each row's button, or for the whole run
 * through the window's cancel button. Init creates both workers, so Window_Loaded runs it before
 * any worker starts.
 */
using SELMELIO.Logs;
using SELMELIO.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lanvoto.transfer.Common;
using SELMELIO.SelvaRa.View;
using System.ComponentModel;
using System.Windows.Threading;
using lanvoto.models;

namespace IxneRix
{
    /// <summary>
    /// ExportTextbooks.xaml 的交互逻辑
    /// </summary>
    public partial class ExportTextbooks : Window
    {
        #region 成员变量

        ProgressBox mPrgBox;
        private ExportBookViewModel mExportTextbooksVM;
        private BackgroundWorker mLoadDataWorker;
        BackgroundWorker mExportBookWorker;

        #endregion


        #region 属性

        /// <summary>
        /// Must be set before the window loads, because the load worker passes it to InitData.
        /// </summary>
        public string UserID { get; set; }

        #endregion

        #region 构造函数

        public ExportTextbooks()
        {
            InitializeComponent();
        }
        #endregion

        #region 事件处理函数

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Init();
                // Loading runs off the UI thread, so its exceptions arrive in
                // MLoadDataWorker_RunWorkerCompleted as e.Error, not in this catch.
                mLoadDataWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出教材窗体Load失败！" + ex.ToString());
            }
        }

        private void Init()
        {
            mExportTextbooksVM = new ExportBookViewModel();
            this.DataContext = mExportTextbooksVM;
            // The view model calls back into this window to check for cancellation and to report
            // progress.
            mExportTextbooksVM.CancelExportBookCallback = CancelExportById;
            mExportTextbooksVM.SetProcessCallback = SetPackProgressValue;

            mLoadDataWorker = new BackgroundWorker();
            mLoadDataWorker.DoWork += MLoadDataWorker_DoWork;
            mLoadDataWorker.RunWorkerCompleted += MLoadDataWorker_RunWorkerCompleted;


            mExportBookWorker = new BackgroundWorker();
            // Only the export worker accepts CancelAsync; its DoWork polls CancellationPending
            // between books.
            mExportBookWorker.WorkerSupportsCancellation = true;
            mExportBookWorker.DoWork += MExportBookWorker_DoWork;
            mExportBookWorker.RunWorkerCompleted += MExportBookWorker_RunWorkerCompleted;
        }

        private bool CancelExportById(string tbId)
        {
            bool isCancel = false;
            // Invoke blocks until the loop has run on the UI thread, so isCancel is filled in
            // before it is returned. The result is the IsCancel of the first book with a matching
            // ID, or false if no ID matches.
            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (ExportBookModel item in mExportTextbooksVM.TextbookList)
                {
                    if (item.ID == tbId)
                    {
                        isCancel = item.IsCancel;
                        if (isCancel)
                        {
                            Console.WriteLine($"CancelExportById 教材：{tbId}已取消导出 {isCancel}");
                            break;
                        } else
                        {
                            break;
                        }
                    }
                }
            }));
            return isCancel;
        }

        private void MLoadDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            mExportTextbooksVM.InitData(UserID);
        }

        private void MLoadDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    LogHelper.Instance.Error("导出教材窗体初始化数据失败！" + e.Error.ToString());
                    // Any exception thrown while showing the failure message is swallowed by the
                    // empty catch.
                    CustomMessageBox.Info("加载教材数据失败!", "确定");
                }
            }
            catch
            {
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        private void ChBoxExportTbItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception is only logged, so the checkbox keeps its new state.
                mExportTextbooksVM.SetSelectInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出教材选中教材时失败！" + ex.ToString());
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (mExportBookWorker.IsBusy)
            {
                SELMELIO.Windows.CustomMessageBox.Info("正在导出书籍。", "确定", "", this);
                return;
            }

            // ToList takes a snapshot, so ticking or unticking books during an export does not
            // change the list the worker walks.
            IEnumerable<ExportBookModel> selectedExBooks = mExportTextbooksVM.TextbookList.Where(a => a.IsChecked).ToList();
            if (selectedExBooks == null || selectedExBooks.Count() == 0)
            {
                CustomMessageBox.Info($"请先选择教材再导出。", "确定", "", this);
                return;
            }

            //选择导出文件夹
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // If the user dismisses the folder dialog, no export starts.
            dialog.SelectedPath = SELMELIO.ZaldeNix.SdkConstants.SdkDirectory;
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The book list goes at index 0 and the path at index 1; DoWork unpacks them in that
            // order.
            object[] arg = { selectedExBooks, dialog.SelectedPath };
            mExportBookWorker.RunWorkerAsync(arg);
        }

        private void MExportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var args = e.Argument as object[];
            // These guard returns leave e.Result null, so the completed handler shows no message.
            if (args == null || args.Length < 2)
            {
                return;
            }

            var books = args[0] as IEnumerable<ExportBookModel>;
            if (books == null || books.Count() == 0)
            {
                return;
            }

            string exportPath = args[1] as string;
            if (string.IsNullOrEmpty(exportPath))
            {
                return;
            }

            foreach (ExportBookModel tbMdl in books)
            {
                // A window-level cancel is checked before each book, so the book in progress
                // finishes or fails first.
                if (mExportBookWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // Books cancelled from their row before their turn are skipped.
                if (tbMdl.IsCancel)
                {
                    System.Console.WriteLine("教材" + tbMdl.Name + "已取消导出");
                    continue;
                }

                // BeginInvoke does not wait, so the export may start before the progress bar and
                // cancel button appear.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tbMdl.ProgressVisibility = Visibility.Visible;
                    tbMdl.CancelVisibility = Visibility.Visible;
                }));

                // A failed book stops the run with Result false, unless it was cancelled. For
                // example, with three books, if the second is cancelled mid-export and returns
                // false, the loop goes on to the third.
                if (!mExportTextbooksVM.ExportBook(tbMdl, exportPath) && !tbMdl.IsCancel)
                { 
                    e.Result = false;
                    return;
                }
            }
            // This last check makes a cancel during the final book report Cancelled rather than
            // success.
            if (mExportBookWorker.CancellationPending)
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
                mPrgBox?.Close();
                mPrgBox = null;
                // An error is logged and shown. A cancelled run or a null result shows nothing.
                // True shows success and closes the window; false shows failure and keeps it open.
                if (e.Error != null)
                {
                    LogHelper.Instance.Error("导出备教材数据失败!" + e.Error.ToString());
                    CustomMessageBox.Info("导出备教材数据失败!", "确定", "", this);
                }
                else if (!e.Cancelled && e.Result != null)
                {
                    bool isSuccess;
                    // Result holds a boxed bool, whose ToString gives "True" or "False" for
                    // TryParse.
                    if (bool.TryParse(e.Result.ToString(), out isSuccess) && isSuccess)
                    {
                        CustomMessageBox.Info("导出教材数据成功!", "确定", "", this);
                        this.Close();
                    } else
                    {
                        CustomMessageBox.Info("导出教材数据失败!", "确定", "", this);
                    }
                } 
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出备教材数据失败！[MExportBookWorker_RunWorkerCompleted]" + ex.ToString());
            }
        }

        private void SetPackProgressValue(string id, int progress)
        {
            // Progress is posted without waiting, and an ID that is not in the list is ignored.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ExportBookModel tbMdl = mExportTextbooksVM.TextbookList.Where(b => b.ID == id).FirstOrDefault();
                if (tbMdl == null)
                {
                    return;
                }

                tbMdl.Progress = progress;
            }));
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes right after CancelAsync and does not wait for the worker to
                // stop.
                CancelExport();
                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出教材取消操作失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// 取消导出操作
        /// </summary>
        private void CancelExport()
        {
            try
            {
                // Besides CancelAsync, every book is flagged, so the book being exported reads
                // true through CancelExportById.
                if (mExportBookWorker.IsBusy)
                {
                    mExportBookWorker.CancelAsync();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (ExportBookModel t in mExportTextbooksVM.TextbookList)
                        {
                            t.IsCancel = true;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"取消导出书籍出错：{ex.ToString()}");
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                // The row button's Tag carries the book ID, compared as a string.
                if (btn == null || btn.Tag == null)
                {
                    return;
                }

                ExportBookModel tbMdl = mExportTextbooksVM.TextbookList.Where(b => b.ID == btn.Tag.ToString()).FirstOrDefault();
                if (tbMdl == null)
                {
                    return;
                }
                // Only the flag is set here: a book not yet reached is skipped by the loop, and a
                // running one reads true through CancelExportById.
                tbMdl.IsCancel = true;
            }
        }
        #endregion

    }
}
