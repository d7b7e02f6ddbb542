/*
 * Drives a WPF window that lists textbooks in pages of 12 through a TestViewModel bound as its
 * DataContext, and forwards per-book actions (download, pause or continue, cancel, delete, update,
 * activate, open) to that view model. Row buttons carry the textbook ID in their Tag, while the
 * handlers with a 2 suffix, along with btn_Active_Click, act on the view model's SelectBookInfo
 * and stop with a prompt when nothing is selected. The Loaded handler registers callbacks on the
 * SDKContext singleton, the static ConstDatasHelper refresh event and the paging control, and the
 * Closing handler removes the SDK and static ones again. Importing runs SDKContext.InportBook on a
 * BackgroundWorker while a modal ProgressBox shows progress and can cancel it, and the completion
 * handler closes the box and reports the outcome; exporting opens a modal ExportTextbooks dialog.
 */
using lanvoto.sdkContext;
using Microsoft.Win32;
using SELMELIO.Logs;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using lanvoto.reader.View.Textbook;
using lanvoto.reader.View.UserControls;
using lanvoto.books.View;
using SELMELIO.Utilities;
using System.Windows.Threading;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.View;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.Windows;
using SELMELIO.Models;

namespace IxneRix
{
    /// <summary>
    /// TestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TestWindow : Window
    {
        /// <summary>
        /// Import worker, created in the constructor; its DoWork and RunWorkerCompleted handlers
        /// are attached in Loaded, and IsBusy guards against starting a second import.
        /// </summary>
        BackgroundWorker mImportBookWorker;
        /// <summary>
        /// Modal progress dialog for the current import; created in btn_inport_Click, updated from
        /// the worker through the Dispatcher, and closed and cleared in RunWorkerCompleted.
        /// </summary>
        ProgressBox mPrgBox = null;
        /// <summary>
        /// Arguments of the running DoWork call, kept so CancelExport can set Cancel on the same
        /// object that decides RunWorkerCompleted's Cancelled flag.
        /// </summary>
        DoWorkEventArgs doWorkEvent;
        #region 全局变量
        #region 界面相关
        /// <summary>
        /// Single view model for the window; it is the DataContext and holds the list, paging
        /// state, keyword, selection and the Info text that several callbacks append to.
        /// </summary>
        private TestViewModel mTBViewModel = new TestViewModel();
       
        #endregion
        #endregion
        #region 构造
        public TestWindow()
        {
            InitializeComponent();

            this.Loaded += TestWindow_Loaded;
            // Bindings in the XAML resolve against this view model, so list, keyword and selection
            // changes flow through it rather than through control code.
            this.DataContext = mTBViewModel;
            this.Closing += TestWindow_Closing;

          
            // Creating the worker on the UI thread means its RunWorkerCompleted runs back on the
            // UI thread, where closing the progress box and showing messages is allowed.
            mImportBookWorker = new BackgroundWorker();
          
        }
       



        /// <summary>
        /// Mirrors the registrations made in Loaded on the SDK singleton and the static
        /// ConstDatasHelper event; without this, those long-lived objects would keep calling into a
        /// closed window.
        /// </summary>
        private void TestWindow_Closing(object sender, CancelEventArgs e)
        {
            SDKContext.Instance.RemoveOwnerVisibilityCallBack(OwnerStateChange);
            SDKContext.Instance.RemoveNotifyOpenBookReusltCallBack(OpenResult);
            ConstDatasHelper.WhenConstDataRefreshHandler -= RefreshConstData;
            SDKContext.Instance.WhenTokenInvalidHandler -= TokenInvalid;
        }

        #endregion 构造
        #region 事件

        /// <summary>
        /// Wires every callback and loads page 1; each failure is caught and logged, so a failing
        /// step leaves the later registrations undone.
        /// </summary>
        private void TestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //为了刷新列表
                ConstDatasHelper.WhenConstDataRefreshHandler -= RefreshConstData;
                // Removing before adding keeps a single subscription if Loaded fires more than
                // once for the same window.
                ConstDatasHelper.WhenConstDataRefreshHandler += RefreshConstData;

                searchControl.btnSearch.Click -= BtnSearch_Click;
                searchControl.btnSearch.Click += BtnSearch_Click;

                // The paging control reports the chosen page number through this callback, which
                // reloads that page.
                ucPagingControl.PageIndexChanngedCallBack = ChangePage;
                // The view model calls this back to push its page totals into the paging control.
                mTBViewModel.SetPagingControlCallBack = SetPagingData;

                // Empty keyword, page 1, page size 12; the same size is used by ChangePage, search
                // and RefreshConstData so page numbers line up.
                mTBViewModel.InitTextbookData(false, "", 1, 12);

                mTBViewModel.Refresh(false);

                // The SDK uses these two callbacks to show or hide this window and to report the
                // result of opening a book.
                SDKContext.Instance.SetOwnerVisibilityCallBack(OwnerStateChange);
                SDKContext.Instance.SetNotifyOpenBookReusltCallBack(OpenResult);

                mImportBookWorker.WorkerSupportsCancellation = true;
               
                mImportBookWorker.DoWork += MImportBookWorker_DoWork;
                mImportBookWorker.RunWorkerCompleted += MImportBookWorker_RunWorkerCompleted;

                SDKContext.Instance.WhenTokenInvalidHandler -= TokenInvalid;
                SDKContext.Instance.WhenTokenInvalidHandler += TokenInvalid;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("教材中心初始化列表失败！" + ex);
            }
        }

        #region TOKEN失效 提示用户重新登录

        /// <summary>
        /// Runs when the SDK reports an expired token: it logs the message to Info, shows a prompt,
        /// then closes the window, which in turn triggers the unsubscribe logic in
        /// TestWindow_Closing.
        /// </summary>
        private void TokenInvalid(object   sender,EventArgs e)
        {
            mTBViewModel.Info += "token已过期，请重新登录";
            //提示
            CustomMessageBox.Info("token已过期，请重新登录", "确定", "", null, WindowStartupLocation.CenterOwner);
            base.Close();

        }

        #endregion
        #endregion

        /// <summary>
        /// Appends the open outcome to Info; for result true and msg "ok" it adds "打开成功,消息:ok" with
        /// no line break after it.
        /// </summary>
        private void OpenResult(bool result, string bookid, string msg)
        {
         
            mTBViewModel.Info += "打开" + (result ?"成功":"失败") + ",消息:" + msg;
        }

        /// <summary>
        /// Follows the owner's visibility and brings the window to the front when it becomes
        /// visible again; any exception here is swallowed.
        /// </summary>
        private void OwnerStateChange(Visibility  state)
        {
            try
            {
                Visibility = state;
                if (state == Visibility.Visible)
                {
                    Activate();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// BeginInvoke queues the update on the UI thread, so the view model may call this from
        /// another thread without blocking.
        /// </summary>
        private void SetPagingData()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ucPagingControl.TotalPages = mTBViewModel.TotlePage;
                ucPagingControl.CurrentPage = mTBViewModel.CurPageNum;
                ucPagingControl.SetbuttonColor();
                // With zero pages the control is Hidden rather than Collapsed, so it keeps its
                // layout space.
                if (mTBViewModel.TotlePage > 0)
                    ucPagingControl.Visibility = Visibility.Visible;
                else
                    ucPagingControl.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Matches the single-int signature the paging control expects and delegates to the
        /// two-argument overload.
        /// </summary>
        private void ChangePage(int nPagNum)
        {
            ChangePage(nPagNum, false);
        }

        private void ChangePage(int nPagNum, bool fromout = false)
        {
            try
            {


                // The current page is stored before reloading so the view model's page state and
                // the data request use the same number.
                mTBViewModel.CurPageNum = nPagNum;
                mTBViewModel.InitTextbookData(false, mTBViewModel.Keyword, nPagNum, 12);

                Dispatcher.Invoke(new Action(() =>
                {
                    // After a page change the list is scrolled back to the top; the ScrollViewer
                    // is looked up in the list's visual tree and may be absent before the template
                    // is applied, hence the null check.
                    var scroll = SELMELIO.Utilities.VisualHelper.FindFirstVisualChild<ScrollViewer>(lstbTextBooksCenter);
                    if (scroll == null) return;
                    scroll.ScrollToVerticalOffset(0);

                }));
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("教材中心翻页加载列表失败！" + ex);
            }
        }

        /// <summary>
        /// Raised through the static ConstDatasHelper event; it drops the keyword and reloads page
        /// 1.
        /// </summary>
        private void RefreshConstData(object o, EventArgs e)
        {
            //重新加载教材数据
            mTBViewModel.InitTextbookData(false, "", 1, 12);
        }

        /// <summary>
        /// A new search always starts from page 1 with the keyword bound in the view model.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            mTBViewModel.CurPageNum = 1;
            mTBViewModel.InitTextbookData(false, mTBViewModel.Keyword, 1, 12);
        }




        /// <summary>
        /// Row buttons store the textbook ID in Tag; a button without a Tag does nothing. Passes
        /// true as the last argument, unlike the "download only book" handlers.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.AddNewDownloadTB(strTextbookID, 0, null, true);
            }
        }

        /// <summary>
        /// Start and pause share one view model method, so which effect follows depends on that
        /// method, not on the button.
        /// </summary>
        private void btn_pause7Continue_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.StartPauseDownloadTB(strTextbookID);
            }
        }

        private void btn_Continue_Click(object sender, RoutedEventArgs e)
        {

            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.ContinueDownloadTextBook(strTextbookID);
            }
        }

        /// <summary>
        /// DeleteTextBook takes the list item, not an ID, so the book must be found in TextbookList
        /// first; an ID not in the list is ignored.
        /// </summary>
        private void btn_Del_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();

                var model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextbookID);
                if (model == null) return;
                mTBViewModel.DeleteTextBook(model);
            }
        }

        /// <summary>
        /// Passes true as the second argument, the same as every other cancel handler here.
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.CancelDownloadTextBookByTBId(strTextbookID, true);
            }
        }

        private void btn_Update_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.UpdateTextBook(strTextbookID);
            }
        }

        /// <summary>
        /// Works on the selected book instead of a Tag; the activation dialog gets its ID and a
        /// confirmation appears only when the dialog returns true.
        /// </summary>
        private void btn_Active_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            var cw = new ActiveCodeWindow() { TextBookId = mTBViewModel.SelectBookInfo.ID };
            var res = cw.ShowDialog();
            if (res.Value)
            {
                CustomMessageBox.Info("教材已激活!", "确定", "", this, WindowStartupLocation.CenterOwner);
              
            }
        }

        /// <summary>
        /// Opens chapter selection for the book; this window is passed along to the view model
        /// method.
        /// </summary>
        private void btn_downloadByChapter_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.SelectChapters(strTextbookID, this);
            }
        }

        /// <summary>
        /// Same as btnDownload_Click except the last argument is false.
        /// </summary>
        private void btn_downloadOnlyBook_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.AddNewDownloadTB(strTextbookID, 0, null, false);
            }
        }

        /// <summary>
        /// Opening is handed to the view model; its result arrives later through OpenResult.
        /// </summary>
        private void btn_open_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.OpenBook(strTextbookID, this);
            }
        }


       






        /// <summary>
        /// Behaves like btnDownload_Click and passes true as the last argument.
        /// </summary>
        private void btnDownload2_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                //  download
                mTBViewModel.AddNewDownloadTB(strTextbookID, 0, null, true);
            }
        }

        /// <summary>
        /// Behaves like btn_downloadOnlyBook_Click, passing false.
        /// </summary>
        private void btnDownloadCloud2_Click(object sender, RoutedEventArgs e)
        {

            if (sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                //  只下载书籍
                mTBViewModel.AddNewDownloadTB(strTextbookID, 0, null, false);
            }
        }

        private void btnSelectChapters_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.SelectChapters(strTextbookID, this);
            }
        }

        /// <summary>
        /// Only shows a fixed prompt; no book ID is read.
        /// </summary>
        private void btnDetial_Click(object sender, RoutedEventArgs e)
        {
            CustomMessageBox.Info("打开详情页!", "确定", "", this, WindowStartupLocation.CenterOwner);
        }

        /// <summary>
        /// Tag-based counterpart of btn_Active_Click: the ID comes from the button instead of the
        /// selection.
        /// </summary>
        private void btnActive_Click(object sender, RoutedEventArgs e)
        {

            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag == null) return;
                var tbId = btn.Tag.ToString();
                //激活
                var cw = new ActiveCodeWindow() { TextBookId = tbId };
                var res = cw.ShowDialog();
                if (res.Value)
                {
                    CustomMessageBox.Info("教材已激活!", "确定", "", this, WindowStartupLocation.CenterOwner);

                }
            }
        }

        /// <summary>
        /// Clicking a cover image opens the book whose ID is in the image's Tag, like
        /// btn_open_Click.
        /// </summary>
        private void TBImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Image)
            {
                System.Windows.Controls.Image img = sender as System.Windows.Controls.Image;
                if (img.Tag == null) return;
                string strTextbookID = img.Tag.ToString();

                mTBViewModel.OpenBook(strTextbookID, this);
            }

        }


        /// <summary>
        /// Both this and btnPauseDownload_Click call StartPauseDownloadTB with the same ID.
        /// </summary>
        private void btnStartDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.StartPauseDownloadTB(strTextbookID);
            }
        }

        private void btnPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.StartPauseDownloadTB(strTextbookID);
            }
        }

        /// <summary>
        /// Same call as btn_Cancel_Click, for the other button template.
        /// </summary>
        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.CancelDownloadTextBookByTBId(strTextbookID, true);
            }
        }

        /// <summary>
        /// Same call as btn_Continue_Click.
        /// </summary>
        private void btnContinueDownload_Click(object sender, RoutedEventArgs e)
        {

            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.ContinueDownloadTextBook(strTextbookID);
            }
        }

        /// <summary>
        /// Same call as btnSelectChapters_Click, wired to a second button.
        /// </summary>
        private void btnSelectChapters_Click_1(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();
                mTBViewModel.SelectChapters(strTextbookID, this);
            }
        }

        /// <summary>
        /// Like btn_Del_Click, the ID is resolved to a list item before deletion.
        /// </summary>
        private void btnDeleteTextBook_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null) return;
                string strTextbookID = btn.Tag.ToString();

                var model = mTBViewModel.TextbookList.FirstOrDefault(a => a.ID == strTextbookID);
                if (model == null) return;
                mTBViewModel.DeleteTextBook(model);
            }
        }



        #region 教材导入
        /// <summary>
        /// 将教材导入到本机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_inport_Click(object sender, RoutedEventArgs e)
        {

            // Only one import may run at a time, since the worker, progress box and stored DoWork
            // args are single shared fields.
            if (mImportBookWorker.IsBusy)
            {
                CustomMessageBox.Info("正在导入书籍。", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "书籍包|*.tzip";
            ofd.Multiselect = true;
            // Cancelling the file dialog returns false and ends the handler before the worker
            // starts.
            if (!ofd.ShowDialog().Value) return;
            // The worker starts before the progress box exists; its Dispatcher.Invoke that sets
            // MaxNum waits until the UI thread pumps messages, which first happens inside
            // mPrgBox.ShowDialog, so by then mPrgBox has been assigned.
            mImportBookWorker.RunWorkerAsync(ofd.FileNames);

            #region 进度条

            mPrgBox = new ProgressBox();
            Window owner = Window.GetWindow(this);
            if (owner != null)
            {
                mPrgBox.Owner = owner;
            }
            // The dialog's cancel action reaches the worker through CancelExport.
            mPrgBox.CancelEvent += new Action(CancelExport);
            // SafeFileName names a single file even when several are selected; the full count goes
            // to MaxNum instead.
            mPrgBox.Title = "正在导入：" + ofd.SafeFileName;

            // Blocks here until RunWorkerCompleted closes the box.
            mPrgBox.ShowDialog();

            #endregion
        }

        /// <summary>
        /// Reports one outcome in a fixed order; checking Error and Cancelled before reading Result
        /// matters because RunWorkerCompletedEventArgs.Result throws when the work failed or was
        /// cancelled.
        /// </summary>
        private void MImportBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Closing the box ends the modal ShowDialog in btn_inport_Click; clearing the
                // field readies the next import.
                mPrgBox?.Close();
                mPrgBox = null;
                if (e.Error != null)
                {
                    CustomMessageBox.Info("导入教材失败！", "确定", "", null, WindowStartupLocation.CenterOwner);
                    LogHelper.Instance.Error("导入教材失败！[MImportBookWorker_RunWorkerCompleted +e.Error]。" + e.Error);
                }
                else if (e.Cancelled)
                {
                    CustomMessageBox.Info("操作已取消", "确定", "", null, WindowStartupLocation.CenterOwner);
                }
                else if (e.Result != null)
                {
                    // A non-null Result is the failure text set by DoWork for missing or empty
                    // input.
                    CustomMessageBox.Info(e.Result.ToString(), "确定", "", null, WindowStartupLocation.CenterOwner);
                }
                else
                {
                    // Only the success path reloads the list; the refresh is queued so it runs
                    // after this handler and the message box.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        mTBViewModel.Refresh(true);
                    }));
                    CustomMessageBox.Info("操作完成！", "确定", "", null, WindowStartupLocation.CenterOwner);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导入备教材失败！[MImportBookWorker_RunWorkerCompleted +ex]" + ex);
            }
        }
        /// <summary>
        /// Runs on the worker thread with the file paths from btn_inport_Click and hands them to
        /// the SDK, passing its own args so the SDK sees cancellation through them.
        /// </summary>
        private void MImportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stored first so CancelExport can mark cancellation while InportBook runs.
            doWorkEvent = e;
            if (e.Argument == null)
            {
                e.Result = "导入教材失败！";
                return;
            }
            // An argument that is not a string array becomes null here and takes the same failure
            // path as an empty selection.
            string[] strFilePaths = e.Argument as string[];
            if (null == strFilePaths || strFilePaths.Length == 0)
            {
                e.Result = "导入教材失败！";
                return;
            }
            // The progress box's maximum is the number of files; selecting 3 files gives MaxNum 3.
            Dispatcher.Invoke(new Action(() =>
            {
                mPrgBox.MaxNum = strFilePaths.Length;
            }));
          
            try
            {
                // The callbacks let the SDK ask yes/no questions, report the file being processed
                // and push progress values.
                SDKContext.Instance.InportBook(strFilePaths, e, showQuestionCallBack, showFilePath, null, processValeCallBack);
            }
            catch (Exception ex)
            {
                 CustomMessageBox.Info(ex.Message, "确定", "", null, WindowStartupLocation.CenterOwner);
                Console.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Marshals each progress value onto the UI thread before it reaches the progress box.
        /// </summary>
        private void processValeCallBack(double nValue)
        {
            Dispatcher.Invoke(new Action(() =>
            {
               mPrgBox.Progress = nValue;
            }));
        }

        /// <summary>
        /// Logs the file being processed and appends it to Info followed by a line break.
        /// </summary>
        private void showFilePath(object sender, StringEventArg e)
        {
            Console.WriteLine("当前处理：" + e.Message);
            mTBViewModel.Info += "当前处理：" + e.Message + "\r\n";
        }

        /// <summary>
        /// Returns the user's yes/no choice to the SDK; true means the first button was chosen.
        /// </summary>
        private bool showQuestionCallBack(string strMessage)
        {
           return CustomMessageBox.Question(strMessage, "是", "否", this, WindowStartupLocation.CenterOwner);
        }

        #region 停止导入
        /// <summary>
        /// 取消导入教材
        /// </summary>
        private void CancelExport()
        {
            try
            {
                // Only an import in progress can be cancelled; when idle the cancel click does
                // nothing.
                if (mImportBookWorker.IsBusy)
                {
                    // CancelAsync only raises CancellationPending; it does not stop the work by
                    // itself.
                    mImportBookWorker.CancelAsync();
                    // Setting Cancel on the stored args is what makes RunWorkerCompleted report
                    // Cancelled once DoWork returns.
                    doWorkEvent.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("取消导入教材出错：" + ex);
            }
        }
        #endregion
        #endregion

        #region 教材导出
        /// <summary>
        /// 将教材导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExportTextbooks export = new ExportTextbooks();
                // The export dialog works on the books of the currently logged-in user.
                export.UserID =SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.LoginUserId;
                Window owner = Window.GetWindow(this);
                if (owner != null)
                {
                    export.Owner = owner;
                }
                // Modal; any exception while building or showing the dialog is logged instead of
                // propagated.
                export.ShowDialog();
                
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出教材失败！" + ex);
            }
        }

       
        #endregion

        /// <summary>
        /// Checks only that a book is selected and present in TextbookList, showing a prompt for
        /// either case; nothing else happens when both checks pass.
        /// </summary>
        private void btn_open2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            var info = mTBViewModel.TextbookList.FirstOrDefault(a => a.ID == mTBViewModel.SelectBookInfo.ID);
            if (info == null)
            {
                MessageBox.Show("请先下载教材");
                return;
            }
        }

        /// <summary>
        /// Selection-based counterpart of btnDownload_Click, passing true.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            //  download
            mTBViewModel.AddNewDownloadTB(mTBViewModel.SelectBookInfo.ID, 0, null, true);
        }

        /// <summary>
        /// Selection-based counterpart of btn_downloadOnlyBook_Click, passing false.
        /// </summary>
        private void btn_downloadOnlyBook2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            mTBViewModel.AddNewDownloadTB(mTBViewModel.SelectBookInfo.ID, 0, null, false);
        }

        /// <summary>
        /// Opens chapter selection for the selected book with this window passed along.
        /// </summary>
        private void btn_downloadByChapter2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            mTBViewModel.SelectChapters(mTBViewModel.SelectBookInfo.ID, this);
        }

        /// <summary>
        /// Toggles the selected book through the same StartPauseDownloadTB used by the row buttons.
        /// </summary>
        private void btn_pause7Continue2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            mTBViewModel.StartPauseDownloadTB(mTBViewModel.SelectBookInfo.ID);

        }

        /// <summary>
        /// Continues the selected book's download without checking TextbookList first.
        /// </summary>
        private void btn_Continue2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            mTBViewModel.ContinueDownloadTextBook(mTBViewModel.SelectBookInfo.ID);
        }

        /// <summary>
        /// The selected item is resolved to its entry in TextbookList before deletion; if it is not
        /// there, nothing happens.
        /// </summary>
        private void btn_Del2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            var strTextbookID = mTBViewModel.SelectBookInfo.ID;
            var model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextbookID);
            if (model == null) return;
            mTBViewModel.DeleteTextBook(model);
        }

        /// <summary>
        /// Unlike btn_Cancel_Click, the cancel goes ahead only when the selected book is in
        /// TextbookList.
        /// </summary>
        private void btn_Cancel2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            var strTextbookID = mTBViewModel.SelectBookInfo.ID;
            var model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextbookID);
            if (model == null) return;
            mTBViewModel.CancelDownloadTextBookByTBId(strTextbookID, true);
        }

        /// <summary>
        /// Updates the selected book only when it is present in TextbookList.
        /// </summary>
        private void btn_Update2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            var strTextbookID = mTBViewModel.SelectBookInfo.ID;
            var model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextbookID);
            if (model == null) return;
            mTBViewModel.UpdateTextBook(strTextbookID);
        }

        /// <summary>
        /// Same flow as btn_Active_Click: confirmation appears only when the activation dialog
        /// returns true.
        /// </summary>
        private void btn_Active2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            //激活
            var cw = new ActiveCodeWindow() { TextBookId = mTBViewModel.SelectBookInfo.ID };
            var res = cw.ShowDialog();
            if (res.Value)
            {
                CustomMessageBox.Info("教材已激活!", "确定", "", this, WindowStartupLocation.CenterOwner);

            }
        }
    }
}
