/*
 * Shows a window listing the user's online textbooks and exports the selected ones. Once the
 * window has loaded, it is sized and placed on the current screen, and one BackgroundWorker
 * fetches the list and adds each book through the UI thread. The OK button is enabled only while
 * the list or the selection is non-empty. Clicking OK starts a second worker that exports the
 * checked books while a progress box is shown. Closing that box mid-export offers cancellation,
 * and the worker's completion handler reports the outcome and closes the progress box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.SelvaRa.Models;
using SELMELIO.Utility;
using System.Windows.Media;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.View
{
    /// <summary>
    /// ExportTextbooks.xaml 的交互逻辑
    /// </summary>
    public partial class ExportTextbooks : Window
    {
        /// <summary>
        /// Passed as the location tag to each error log call in this window.
        /// </summary>
        private static readonly string mClassPath = "/SelvaRaSDK_1.4.6/lanvoto.books/View/ExportTextbooks.cs";

        private ProgressBox mPrgBox;
        private ExportTextbooksViewModel mExportTextbooksVM;
        private BackgroundWorker mLoadDataWorker;
        private BackgroundWorker mExportBookWorker;
        /// <summary>
        /// Sent to GetOnlineTextbookDataListAsync by the load worker, so it must be set before the
        /// window loads.
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 判断书籍是否显示的回调函数
        /// </summary>
        /// <param name="bookId">书籍ID</param>
        public Func<string, bool> CheckBookIsShowCallback { get; set; }

        /// <summary>
        /// 构造窗口
        /// </summary>
        public ExportTextbooks()
        {
            InitializeComponent();
            // Setup waits for Loaded because Init reads ActualWidth and ActualHeight, which are
            // only measured after layout.
            Loaded += Window_Loaded;

            mLoadDataWorker = new BackgroundWorker();
            mLoadDataWorker.DoWork += MLoadDataWorker_DoWork;
            mLoadDataWorker.RunWorkerCompleted += MLoadDataWorker_RunWorkerCompleted;

            // Supports cancellation so that CancelExport can stop the export loop between books.
            mExportBookWorker = new BackgroundWorker();
            mExportBookWorker.WorkerReportsProgress = true;
            mExportBookWorker.WorkerSupportsCancellation = true;
            mExportBookWorker.DoWork += MExportBookWorker_DoWork;
            mExportBookWorker.RunWorkerCompleted += MExportBookWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// 窗体加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
            // Started after Init because DoWork adds items into the view model that Init creates.
            mLoadDataWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            //设置窗体最大高度不超过当前界面高度(像素)
            this.MaxHeight = MultiScreenManager.GetVirtualScreenSize().Height - 20;

            this.WindowStartupLocation = WindowStartupLocation.Manual;
            var curRect = MultiScreenManager.GetCurrentScreenWorkingArea();

            //主窗口大小
            var mainWndWidth = this.ActualWidth;
            var mainWndHeight = this.ActualHeight;

            // The horizontal free space is the work area's right edge minus the window width. It
            // is clamped to the left edge when the window is wider than the area, which puts the
            // window at X.
            var minWndWidth = curRect.X + curRect.Width - mainWndWidth;
            if (minWndWidth < curRect.X)
            {
                minWndWidth = curRect.X;
            }

            var minWndHeight = curRect.Y + curRect.Height - mainWndHeight;
            if (minWndHeight < curRect.Y)
            {
                minWndHeight = curRect.Y;
            }

            //重置主窗口位置
            this.Left = curRect.X + (minWndWidth - curRect.X) / 2;
            // Centers the window in the work area. For example, with X=0, Width=1920 and a window
            // 800 wide, minWndWidth is 1120 and Left becomes 0 + 1120/2 = 560.
            this.Top = curRect.Y + (minWndHeight - curRect.Y) / 2;

            // The single progress box is created here and reused by every export run, and its
            // Closed handler drives the cancel prompt.
            mPrgBox = new ProgressBox();
            mPrgBox.Closed += MPrgBox_Closed;
            mExportTextbooksVM = new ExportTextbooksViewModel();
            this.DataContext = mExportTextbooksVM;

            ucLoadingMask.Init();
        }

        /// <summary>
        /// 加载列表数据
        /// </summary>
        /// <param name="model">数据</param>
        private void AddData(TextbookModel model)
        {
            var cover = model.ListPic;

            // The cover reference is mapped to a local path. If no file exists there, the cover
            // border gets a white background and a 1px light-blue border, set via BeginInvoke.
            // Both branches build the URI the same way.
            var strImgPath = cover.ToLocalPath();
            string strImgUri = string.Empty;
            if (!LocalFileHelper.FileIsExist(strImgPath))
            {
                //远程Uri
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    borCover.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    borCover.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 207, 229, 253));
                    borCover.BorderThickness = new Thickness(1.0);
                }));

                strImgUri = SELMELIO.Utilities.Network.CustomUri.MakeLocalUri(strImgPath);
            }
            else
            {
                //本地Uri
                strImgUri = SELMELIO.Utilities.Network.CustomUri.MakeLocalUri(strImgPath);
            }
            // The callback is also stored on each item as ChecBookDsp.
            var textbookItem = new BookInfoModel()
            {
                TextbookImg = new Uri(strImgUri, UriKind.Absolute),
                TextbookName = model.Name,
                TextbookId = model.Id,
                ChecBookDsp = CheckBookIsShowCallback
            };
            //书籍显示条件判断
            if (CheckBookIsShowCallback != null && CheckBookIsShowCallback(model.Id))
            {
                // A book is listed only when CheckBookIsShowCallback is set and returns true for
                // its id, so with no callback the list stays empty.
                mExportTextbooksVM.ExportTextbookItemVMs.Add(textbookItem);
            }
        }

        /// <summary>
        /// 线程加载数据
        /// </summary>
        /// <param name="sender">子线程</param>
        /// <param name="e">参数</param>
        private void MLoadDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //获取在线书架数据
                List<TextbookModel> listTbs = new List<TextbookModel>();
                var task = SELMELIO.SelvaRa.Modules.SelvaRaDataHelper.GetOnlineTextbookDataListAsync(UserID, true);
                // Blocking is acceptable here because this runs on the worker thread, not the UI
                // thread. A null result is replaced with an empty list.
                task.Wait();
                listTbs = task.Result ?? new List<TextbookModel>();

                // Uses TextbookModel's own ordering.
                listTbs.Sort();
                foreach (var item in listTbs)
                {
                    // Invoke is synchronous, so items reach the view model one at a time in sorted
                    // order. AddData must run on the UI thread because it touches bound
                    // collections and controls.
                    Dispatcher.Invoke(new Action<TextbookModel>(AddData), item);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The completed handler still runs and enables OK based on
                // whatever was added before the failure.
                LogManager.Logger.Error(mClassPath, "DoWork", "加载列表数据有异常！", ex);
            }
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender">子线程</param>
        /// <param name="e">参数</param>
        private void MLoadDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // OK is enabled only when at least one book was loaded.
            if (mExportTextbooksVM.ExportTextbookItemVMs.Count <= 0)
            {
                btnOK.IsEnabled = false;
            }
            else
            {
                btnOK.IsEnabled = true;
            }
            // Replaces the loading mask with the list once loading has finished, whether or not it
            // succeeded.
            ucLoadingMask.Visibility = System.Windows.Visibility.Collapsed;
            (this.FindName("mTextbookListBox") as ListBox).Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 拖动整个窗体
        /// </summary>
        /// <param name="sender">当前组件</param>
        /// <param name="e">参数</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary>
        /// 选择每一本执行导出的操作
        /// </summary>
        /// <param name="sender">按钮</param>
        /// <param name="e">参数</param>
        private void ChBoxExportTbItem_Click(object sender, RoutedEventArgs e)
        {
            int selectedItemCount = 0;

            var lenCount = mExportTextbooksVM.ExportTextbookItemVMs.Count;
            for (int i = 0; i < lenCount; i++)
            {
                if (mExportTextbooksVM.ExportTextbookItemVMs[i].TextbookItemSelected == true)
                {
                    selectedItemCount++;
                    // Only whether any item is checked matters, so counting stops at the first
                    // checked item.
                    if (selectedItemCount > 0) break;
                }
            }

            if (0 == selectedItemCount) btnOK.IsEnabled = false;
            else btnOK.IsEnabled = true;
        }

        /// <summary>
        /// 点击导出按钮
        /// </summary>
        /// <param name="sender">当前组件</param>
        /// <param name="e">参数</param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // A second click while an export is running does not restart the worker; it only
            // reopens the progress box.
            if (!mExportBookWorker.IsBusy)
                mExportBookWorker.RunWorkerAsync();
            mPrgBox.ShowDialog(this);
        }

        /// <summary>
        /// 关闭进度框
        /// </summary>
        /// <param name="sender">当前组件</param>
        /// <param name="e">参数</param>
        private void MPrgBox_Closed(object sender, EventArgs e)
        {
            // BackgroundWorker clears IsBusy before raising RunWorkerCompleted. So when the
            // completed handler closes this box, no prompt appears; the prompt shows only when the
            // box is closed while the export is still running.
            if (mExportBookWorker.IsBusy == true)
            {
                var messBox = new MessageBoxX() { Message = "是否取消导出操作？" };
                messBox.ShowBtnCancel = Visibility.Visible;
                messBox.MessageBoxBtnCancelClick += (s, t) => messBox.Close();

                //成功回调
                Action<MessageBoxX> accessCallBack = (msgBox) =>
                {
                    CancelExport();
                    msgBox.Close();
                };
                // Confirming cancels the export and closes the prompt. Choosing Cancel just closes
                // the prompt and leaves the export running.
                messBox.MessageBoxBtnAccessClick += (s, t) => accessCallBack(messBox);

                messBox.Owner = this;
                messBox.ShowDialog();
            }
        }

        /// <summary>
        /// 导出线程
        /// </summary>
        /// <param name="sender">子线程</param>
        /// <param name="e">参数</param>
        private void MExportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                foreach (var item in mExportTextbooksVM.ExportTextbookItemVMs)
                {
                    // Cancellation is checked before each book, so a book already being exported
                    // is finished first.
                    if (mExportBookWorker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (item.TextbookItemSelected == true)
                    {
                        //导出
                        SELMELIO.SelvaRa.Modules.SelvaRaDataHelper.ExportOnlineTextbook(item.TextbookId);
                    }
                }
                // 1 marks success and -1 marks a caught exception; the completed handler tests for
                // 1.
                e.Result = 1;
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error(mClassPath, "DoWork", "导出数据有异常！", ex);
                e.Result = -1;
            }
        }

        /// <summary>
        /// 进度条显示进程
        /// </summary>
        /// <param name="sender">子线程</param>
        /// <param name="e">参数</param>
        private void MExportBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result must not be read when Cancelled is true, because reading it then throws,
            // which is why this branch avoids it. Every item is removed from the list. They are
            // copied into a separate list first so the removal loop does not change the collection
            // it is enumerating.
            if (e.Cancelled == true)
            {
                List<BookInfoModel> listItems = new List<BookInfoModel>();

                foreach (var subItem in mExportTextbooksVM.ExportTextbookItemVMs)
                    listItems.Add(subItem);

                foreach (var item in listItems)
                    mExportTextbooksVM.ExportTextbookItemVMs.Remove(item);
            }
            else
            {
                if ((int)e.Result == 1)
                {
                    //成功

                    SELMELIO.SelvaRa.Modules.SelvaRaDataHelper.ReExportOnlineTextbook();

                    var msgBoxInfo = new MessageBoxX() { Message = "导出完成。" };
                    // Both the close button and the confirm button of the success message close
                    // this window.
                    Action closeCallback = () => { this.Close(); };
                    msgBoxInfo.MessageBoxCloseBtnClick += (s, t) => closeCallback();
                    msgBoxInfo.MessageBoxBtnAccessClick += (s, t) => closeCallback();
                    msgBoxInfo.ShowMessageBox(this);
                }
                else
                {
                    new MessageBoxX() { Message = "导出失败。", ShowBtnCancel = Visibility.Collapsed }.ShowMessageBox(this);
                }
            }

            // Runs on every outcome. Because IsBusy is already false by now, MPrgBox_Closed shows
            // no prompt.
            mPrgBox.Close();
        }

        /// <summary>
        /// 设置进度条值
        /// </summary>
        /// <param name="progress">值</param>
        private void SetPackProgressValue(int progress)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                mPrgBox.PrgBoxValue = progress;
            }));
        }

        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender">当前组件</param>
        /// <param name="e">参数</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 取消导出
        /// </summary>
        /// <returns></returns>
        private void CancelExport()
        {
            // Calls CloseBookFile for every listed book, selected or not, before requesting
            // cancellation.
            foreach (var item in mExportTextbooksVM.ExportTextbookItemVMs)
            {
                SELMELIO.SelvaRa.Modules.SelvaRaDataHelper.CloseBookFile(1, item.TextbookId);
            }
            // CancelAsync only sets CancellationPending. The worker acts on it at its next
            // per-book check and then returns with e.Cancel set.
            mExportBookWorker.CancelAsync();
        }
    }
}
