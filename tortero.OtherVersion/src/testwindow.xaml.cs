/*
 * A WPF window lists textbooks twelve per page through a TestViewModel that serves as its data
 * context, and turns clicks into view-model or SDK calls on one textbook id. Per-row buttons read
 * the id from their Tag, and the toolbar-style "2" handlers use the selected book. The paging
 * control calls ChangePage, which reloads data in the view model; the view model calls
 * SetPagingData back to redraw the pager. Loaded subscribes to SDK and helper events, and Closing
 * removes them. Import runs on a BackgroundWorker that feeds a modal ProgressBox through
 * callbacks, and mPrgBox and doWorkEvent carry that run's state between the click, the worker, its
 * callbacks and cancellation.
 */
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.View;
using SELMELIO.Windows;
using Microsoft.Win32;
using lanvoto.books.View;
using lanvoto.context;
using lanvoto.reader.View;
using lanvoto.reader.View.Textbook;
using lanvoto.reader.View.UserControls;
using lanvoto.sdkContext;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;

namespace IxneRix
{
    public partial class TestWindow : Window
    {
        /// <summary>
        /// Created at field initialisation so the constructor can bind it as DataContext before
        /// Loaded wires the callbacks that use the same instance.
        /// </summary>
        private TestViewModel mTBViewModel = new TestViewModel();
        /// <summary>
        /// Created in the constructor, but its DoWork and RunWorkerCompleted handlers and
        /// cancellation support are attached only in TestWindow_Loaded, so an import needs the
        /// window to have loaded first.
        /// </summary>
        private BackgroundWorker mImportBookWorker;
        /// <summary>
        /// Exists only while an import runs: btn_inport_Click creates it after starting the worker,
        /// and the completion handler closes it and sets it back to null. The worker and progress
        /// callbacks update it through the dispatcher.
        /// </summary>
        private ProgressBox mPrgBox;
        /// <summary>
        /// Arguments of the current DoWork run, kept so CancelExport can set Cancel on them from
        /// the UI thread.
        /// </summary>
        private DoWorkEventArgs doWorkEvent;

        public TestWindow()
        {
            // Must run first, because the Loaded handler uses the named controls (searchControl,
            // ucPagingControl, lstbTextBooksCenter) that it creates.
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.TestWindow_Loaded);
            // XAML bindings resolve against the view model, so its list, paging values, Keyword
            // and Info drive what the window shows.
            this.DataContext = (object)this.mTBViewModel;
            this.Closing += new CancelEventHandler(this.TestWindow_Closing);
            mImportBookWorker = new BackgroundWorker();
        }

        /// <summary>
        /// Undoes the subscriptions made in TestWindow_Loaded, so the SDK singleton and the static
        /// helper stop calling into this window once it closes. Removing with a new EventHandler
        /// works because delegates compare equal when target and method match.
        /// </summary>
        private void TestWindow_Closing(object sender, CancelEventArgs e)
        {
            SDKContext.Instance.RemoveOwnerVisibilityCallBack(OwnerStateChange);
            SDKContext.Instance.RemoveNotifyOpenBookReusltCallBack(OpenResult);
            ConstDatasHelper.WhenConstDataRefreshHandler -= new EventHandler(this.RefreshConstData);
            SDKContext.Instance.WhenTokenInvalidHandler -= TokenInvalid;
        }

        private void TestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Remove-then-add keeps at most one subscription if Loaded is raised more than
                // once; removing a handler that was never added does nothing.
                ConstDatasHelper.WhenConstDataRefreshHandler -= new EventHandler(this.RefreshConstData);
                ConstDatasHelper.WhenConstDataRefreshHandler += new EventHandler(this.RefreshConstData);
                // Same remove-then-add rule for the search button, so one click runs one search.
                searchControl.btnSearch.Click -= new RoutedEventHandler(this.BtnSearch_Click);
                searchControl.btnSearch.Click += new RoutedEventHandler(this.BtnSearch_Click);

                // The method group binds to the one-argument ChangePage overload, because overload
                // resolution prefers the overload that needs no optional parameter.
                ucPagingControl.PageIndexChanngedCallBack = new PageIndexChannged(ChangePage);
                // The view model keeps SetPagingData as its callback for pushing total and current
                // page into the pager.
                mTBViewModel.SetPagingControlCallBack = new TestViewModel.SetPagingControl(SetPagingData);

                // Initial load: page 1, empty keyword, page size 12, the same page size that
                // paging and search use.
                mTBViewModel.InitTextbookData(false, "", 1, 12, false);
                mTBViewModel.Refresh(false, "", "", "");

                // The SDK can show or hide this window through OwnerStateChange and reports
                // open-book results to OpenResult; both are removed again in TestWindow_Closing.
                SDKContext.Instance.SetOwnerVisibilityCallBack(OwnerStateChange);
                SDKContext.Instance.SetNotifyOpenBookReusltCallBack(OpenResult);

                // Required by CancelExport, because BackgroundWorker.CancelAsync throws
                // InvalidOperationException when WorkerSupportsCancellation is false.
                mImportBookWorker.WorkerSupportsCancellation = true;
                mImportBookWorker.DoWork += new DoWorkEventHandler(MImportBookWorker_DoWork);
                mImportBookWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MImportBookWorker_RunWorkerCompleted);

                SDKContext.Instance.WhenTokenInvalidHandler -= TokenInvalid;
                SDKContext.Instance.WhenTokenInvalidHandler += TokenInvalid;
            }
            catch (Exception ex)
            {
                // An exception at any step skips every later subscription in this block; it is
                // logged and the window stays open.
                LogHelper.Instance.Error("教材中心初始化列表失败！" + ex?.ToString());
            }
        }

        /// <summary>
        /// Appends the expiry notice to Info, waits for the user to dismiss the modal message, then
        /// closes the window, which raises Closing and removes the subscriptions.
        /// </summary>
        private void TokenInvalid(object sender, EventArgs e)
        {
            mTBViewModel.Info += "token已过期，请重新登录";
            CustomMessageBox.Info("token已过期，请重新登录", "确定");
            this.Close();
        }

        /// <summary>
        /// Appends one line per SDK open result to Info, with success or failure chosen from result
        /// and the SDK message appended.
        /// </summary>
        private void OpenResult(bool result, string bookid, string msg)
        {
            this.mTBViewModel.Info += "打开" + (result ? "成功" : "失败") + ",消息:" + msg;
        }

        /// <summary>
        /// Mirrors the visibility the SDK asks for onto this window, and brings it to the
        /// foreground only when it becomes Visible. Any exception from either step is ignored.
        /// </summary>
        private void OwnerStateChange(Visibility state)
        {
            try
            {
                Visibility = state;
                if (state == Visibility.Visible)
                    Activate();
            }
            catch
            {

            }
        }

        /// <summary>
        /// 设置当前的分页信息
        /// </summary>
        private void SetPagingData()
        {
            // BeginInvoke queues the update on the UI thread and returns at once, so the view
            // model can invoke this callback from any thread without waiting.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ucPagingControl.TotalPages = mTBViewModel.TotlePage;
                //设置当前页数值
                this.ucPagingControl.CurrentPage = mTBViewModel.CurPageNum;
                // Called after both values are set so the pager's button colours match the new
                // current page.
                this.ucPagingControl.SetbuttonColor();
                // With zero pages the pager is Hidden rather than Collapsed, so it keeps its
                // layout space and the list does not shift.
                if (mTBViewModel.TotlePage > 0)
                {
                    this.ucPagingControl.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ucPagingControl.Visibility = Visibility.Hidden;

                }
            }));
        }
        /// <summary>
        /// Matches the paging control's one-int callback signature and forwards with fromout set to
        /// false.
        /// </summary>
        private void ChangePage(int nPagNum)
        {
            ChangePage(nPagNum, false);
        }
        private void ChangePage(int nPagNum, bool fromout = false)
        {
            try
            {
                // CurPageNum is set before the reload so the view model's page state agrees with
                // the page being fetched.
                mTBViewModel.CurPageNum = nPagNum;
                // The current Keyword is kept, so paging stays within search results: after
                // searching "math", picking page 3 requests InitTextbookData(false, "math", 3, 12,
                // false).
                mTBViewModel.InitTextbookData(false, mTBViewModel.Keyword, nPagNum, 12, false);

                // Invoke runs synchronously on the UI thread and scrolls the list's inner
                // ScrollViewer back to the top for the new page. If the list template has not
                // produced a ScrollViewer yet, nothing is scrolled.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ScrollViewer scrollViewer1 = VisualHelper.FindFirstVisualChild<ScrollViewer>(this.lstbTextBooksCenter, "");
                    if (scrollViewer1 == null)
                        return;
                    scrollViewer1.ScrollToVerticalOffset(0);
                }));
            }
            catch (Exception ex)
            {
                // Errors from loading or scrolling are logged only, and CurPageNum keeps the
                // requested page.
                LogHelper.Instance.Error("教材中心翻页加载失败！" + ex?.ToString());
            }
        }

        /// <summary>
        /// 处理常数刷新
        /// </summary>
        /// <param name="o">触发对象</param>
        /// <param name="e">参数</param>
        private void RefreshConstData(object o, EventArgs e)
        {
            // Reloads page 1 with no keyword. Unlike BtnSearch_Click, it leaves CurPageNum
            // unchanged.
            mTBViewModel.InitTextbookData(false, "", 1, 12, false);
        }


        /// <summary>
        /// 搜索按钮事件处理
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">参数</param>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A search always restarts at page 1 with the current Keyword, so a page number from
            // an earlier search is not reused.
            mTBViewModel.CurPageNum = 1;
            mTBViewModel.InitTextbookData(false, mTBViewModel.Keyword, 1, 12, false);
        }

        /// <summary>
        /// 下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Row buttons carry the textbook id in Tag. A sender that is not a Button, or a null
            // Tag, does nothing.
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Offset 0, no extra data and true as the last argument;
                // btn_downloadOnlyBook_Click makes the same call with false.
                mTBViewModel.AddNewDownloadTB(strTextBookId, 0, null, true);
            }
        }

        /// <summary>
        /// 暂停/继续下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_pause7Continue_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // A single view-model call toggles between start and pause, so
                // btnStartDownload_Click and btnPauseDownload_Click make this same call.
                mTBViewModel.StartPauseDownloadTB(strTextBookId);
            }
        }
        /// <summary>
        /// 继续下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Continue_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // The id goes to ContinueDownloadTextBook, a separate call from the start/pause
                // toggle.
                mTBViewModel.ContinueDownloadTextBook(strTextBookId);
            }
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Del_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // DeleteTextBook takes a model rather than an id, so the id is looked up in
                // TextbookList first; an id not in the list deletes nothing.
                TransferTextbookModel model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextBookId);
                if (model == null)
                    return;
                mTBViewModel.DeleteTextBook(model);
            }
        }
        /// <summary>
        /// 取消下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // The true argument is passed the same way by all three cancel handlers.
                mTBViewModel.CancelDownloadTextBookByTBId(strTextBookId, true);
            }
        }
        /// <summary>
        /// 更新按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Update_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                mTBViewModel.UpdateTextBook(strTextBookId);
            }
        }
        /// <summary>
        /// 激活按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Active_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the row handlers, this works on the selected book, and without a selection it
            // shows a prompt instead.
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            ActiveCodeWindow activeCodeWindow = new ActiveCodeWindow();
            activeCodeWindow.TextBookId = mTBViewModel.SelectBookInfo.ID;
            // ShowDialog returns a nullable bool; only an explicit true from the activation dialog
            // counts as success and shows the confirmation.
            var rebook = activeCodeWindow.ShowDialog();
            if (rebook != null && rebook.Value)
            {
                CustomMessageBox.Info("教材已激活!", "确定", "", this);
            }
        }

        /// <summary>
        /// 按章选择按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_downloadByChapter_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // This window is passed along, so chapter selection can use it as the owner for
                // any dialog it opens.
                mTBViewModel.SelectChapters(strTextBookId, this);
            }
        }
        /// <summary>
        /// 下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_downloadOnlyBook_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same id handling as btnDownload_Click, with false as the last AddNewDownloadTB
                // argument.
                mTBViewModel.AddNewDownloadTB(strTextBookId, 0, null, false);
            }
        }
        /// <summary>
        /// 打开按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_open_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Opening goes through the view model with this window passed in, unlike
                // btn_open2_Click, which calls the SDK directly.
                mTBViewModel.OpenBook(strTextBookId,this);
            }
        }





        /// <summary>
        /// 下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload2_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same call and arguments as btnDownload_Click, for a second button in the
                // templates.
                mTBViewModel.AddNewDownloadTB(strTextBookId, 0, null, true);
            }

        }
        /// <summary>
        /// 下载云资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownloadCloud2_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same call as btn_downloadOnlyBook_Click, with false as the last argument.
                mTBViewModel.AddNewDownloadTB(strTextBookId, 0, null, false);
            }
        }
        /// <summary>
        /// 按章选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectChapters_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same as btn_downloadByChapter_Click and btnSelectChapters_Click_1.
                mTBViewModel.SelectChapters(strTextBookId, this);
            }
        }
        /// <summary>
        /// 详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDetial_Click(object sender, RoutedEventArgs e)
        {
            // Only shows a fixed message, and takes no book id.
            CustomMessageBox.Info("打开详情页!", "确定", "", this);
        }
        /// <summary>
        /// 激活处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnActive_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();

                // Row variant of activation: the id comes from the clicked button's Tag instead of
                // the selected book.
                ActiveCodeWindow activeCodeWindow = new ActiveCodeWindow();
                activeCodeWindow.TextBookId = strTextBookId;
                var rebook = activeCodeWindow.ShowDialog();
                if (rebook != null && rebook.Value)
                {
                    CustomMessageBox.Info("教材已激活!", "确定", "", this);
                }
            }
        }

        /// <summary>
        /// Either a Rectangle or an Image in the book template can open the book from its Tag.
        /// Other senders, or a null Tag, are ignored.
        /// </summary>
        private void TBImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Shapes.Rectangle)
            {
                System.Windows.Shapes.Rectangle bookImage = sender as System.Windows.Shapes.Rectangle;
                if (bookImage.Tag == null)
                    return;
                string strTextBookId = bookImage.Tag.ToString();
                mTBViewModel.OpenBook(strTextBookId,this);
            }
            else if (sender is System.Windows.Controls.Image)
            {
                System.Windows.Controls.Image bookImage = sender as System.Windows.Controls.Image;
                if (bookImage.Tag == null)
                    return;
                string strTextBookId = bookImage.Tag.ToString();
                mTBViewModel.OpenBook(strTextBookId, this);
            }
        }

        /// <summary>
        /// 开始下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same toggle call as btnPauseDownload_Click; the view model decides whether this
                // starts or pauses.
                mTBViewModel.StartPauseDownloadTB(strTextBookId);
            }
        }
        /// <summary>
        /// 暂停下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                mTBViewModel.StartPauseDownloadTB(strTextBookId);
            }
        }
        /// <summary>
        /// 取消下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same cancel call as btn_Cancel_Click, for the templates' cancel button.
                mTBViewModel.CancelDownloadTextBookByTBId(strTextBookId, true);

            }
        }
        /// <summary>
        /// 继续下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContinueDownload_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same as btn_Continue_Click.
                mTBViewModel.ContinueDownloadTextBook(strTextBookId);
            }
        }
        /// <summary>
        /// 分章选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectChapters_Click_1(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same chapter-selection call as the other two chapter handlers.
                mTBViewModel.SelectChapters(strTextBookId, this);
            }
        }
        /// <summary>
        /// 删除教材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteTextBook_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button bookButton = sender as Button;
                if (bookButton.Tag == null)
                {
                    return;
                }
                string strTextBookId = bookButton.Tag.ToString();
                // Same model lookup and delete as btn_Del_Click.
                TransferTextbookModel model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextBookId);
                if (model == null)
                    return;
                mTBViewModel.DeleteTextBook(model);
            }
        }

        /// <summary>
        /// 导入教材列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_inport_Click(object sender, RoutedEventArgs e)
        {
            // Only one import at a time: RunWorkerAsync on a busy BackgroundWorker throws
            // InvalidOperationException.
            if (mImportBookWorker.IsBusy)
            {
                CustomMessageBox.Info("正在导入书籍。");
                return;
            }


            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // Only .tzip packages are listed, and several can be picked; the whole FileNames array
            // goes to the worker.
            openFileDialog.Filter = "书籍包|*.tzip";
            openFileDialog.Multiselect = true;
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no selection.
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            // The worker starts before the progress box exists. ShowDialog on the box then blocks
            // this handler until the completion handler closes the box.
            mImportBookWorker.RunWorkerAsync(openFileDialog.FileNames);
            mPrgBox = new ProgressBox();
            // The box is owned by the hosting window when one is found, so it stays above it.
            Window ui = Window.GetWindow(this);
            if (ui != null)
            {
                mPrgBox.Owner = ui;
            }
            // The box's cancel event goes to CancelExport, which stops the running import.
            mPrgBox.CancelEvent += new Action(CancelExport);
            // With several files selected, SafeFileName holds only the first file's name, so the
            // title names only that file.
            mPrgBox.Title = "正在导入：" + openFileDialog.SafeFileName;
            mPrgBox.ShowDialog();
        }
        /// <summary>
        /// 导入完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MImportBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the thread that called RunWorkerAsync, here the UI thread, so it can close
            // the box and show messages directly.
            try
            {
                mPrgBox?.Close();
                mPrgBox = null;
                // Error and Cancelled are checked before Result because
                // RunWorkerCompletedEventArgs.Result throws InvalidOperationException when either
                // is set.
                if (e.Error != null)
                {
                    CustomMessageBox.Info("导入教材失败！");
                    LogHelper.Instance.Error("导入教材失败！[MImportBookWorker_RunWorkerCompleted +e.Error]。" + e.Error.ToString());
                    return;
                }
                if (e.Cancelled)
                {
                    CustomMessageBox.Info("操作已取消");
                    return;
                }
                // DoWork sets Result only on its early exits for missing or empty input, so a
                // non-null Result is shown as a failure message and the list is not refreshed.
                if (e.Result != null)
                {
                    CustomMessageBox.Info(e.Result.ToString());
                    return;
                }
                // Success reloads the list with true as the first argument, queued on the
                // dispatcher after this handler returns.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    mTBViewModel.Refresh(true, "", "", "");
                }));
                CustomMessageBox.Info("操作完成！");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导入备教材失败！[MImportBookWorker_RunWorkerCompleted +ex]" + ex.ToString());
            }
        }
        /// <summary>
        /// 导入备教材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MImportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stored before anything else so a cancel from the progress box can reach this run's
            // arguments.
            doWorkEvent = e;
            // With a null argument, or one that is not a non-empty string[], the run ends with a
            // message in Result, which the completion handler shows.
            if (e.Argument == null)
            {
                e.Result = "导入教材失败！";
                return;
            }
            string[] strFilePaths = e.Argument as string[];
            if (strFilePaths == null || strFilePaths.Length == 0)
            {
                e.Result = "导入教材失败！";
                return;
            }
            // The progress box belongs to the UI thread, so its maximum is set through Invoke:
            // three selected files give MaxNum 3.
            this.Dispatcher.Invoke(new Action(() =>
            {
                mPrgBox.MaxNum = strFilePaths.Length;
            }));
            try
            {
                // Hands the SDK the file paths and this run's DoWork arguments, with
                // showQuestionCallBack for yes/no prompts, showFilePath for per-file notices and
                // processValeCallBack for progress.
                SDKContext.Instance.InportBook(strFilePaths, e, showQuestionCallBack , showFilePath , null , processValeCallBack);
            }
            catch (Exception ex)
            {
                // Exceptions are caught here, so e.Error stays null; with Result also null, the
                // completion handler treats the run as finished and refreshes the list.
                CustomMessageBox.Info(ex.Message);
                Console.WriteLine(ex.Message);
            }
        }


        /// <summary>
        /// Invoke blocks the worker until the progress box holds the new value, so updates are
        /// applied in the order they arrive.
        /// </summary>
        private void processValeCallBack(double nValue)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                mPrgBox.Progress = nValue;
            }));
        }

        /// <summary>
        /// Writes the path being processed to the console and appends it to Info, each entry ending
        /// with a line break.
        /// </summary>
        private void showFilePath(object sender, StringEventArg e)
        {
            Console.WriteLine("当前处理：" + e.Message);
            mTBViewModel.Info += "当前处理：" + e.Message + "\r\n";
        }

        /// <summary>
        /// Shows a yes/no question owned by this window and returns true when the user chooses yes.
        /// </summary>
        private bool showQuestionCallBack(string strMessage)
        {
            bool bres = CustomMessageBox.Question(strMessage, "是", "否", this);
            return bres;
        }

        /// <summary>
        /// Acts only while the worker is busy. CancelAsync sets CancellationPending, and Cancel on
        /// the stored DoWork arguments makes RunWorkerCompleted report Cancelled once DoWork
        /// returns.
        /// </summary>
        private void CancelExport()
        {
            try
            {
                if (mImportBookWorker.IsBusy)
                {
                    mImportBookWorker.CancelAsync();
                    doWorkEvent.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("取消导入教材出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// 教材导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Export runs in its own modal window, given the logged-in user id and owned by
                // the hosting window when one is found.
                ExportTextbooks exportTextbooks = new ExportTextbooks();
                exportTextbooks.UserID = SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.LoginUserId;
                Window ui = Window.GetWindow(this);
                if (ui != null)
                {
                    exportTextbooks.Owner = ui;
                }
                exportTextbooks.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出教材失败！" + ex?.ToString());
            }
        }

        /// <summary>
        /// 打开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_open2_Click(object sender, RoutedEventArgs e)
        {
            // Opening from the toolbar needs a selection, and the selected book must be in
            // TextbookList; otherwise a plain message asks the user to download it first.
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }

            var book = mTBViewModel.TextbookList.FirstOrDefault(a => a.ID == mTBViewModel.SelectBookInfo.ID);
            if (book == null)
            {
                MessageBox.Show("请先下载教材");
                return;
            }

            // Calls the SDK directly with a null second argument instead of the view model's
            // OpenBook, so the result arrives through the OpenResult callback registered in
            // Loaded.
            SDKContext.Instance.OpenBook(book.ID, null);


        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Toolbar counterpart of btnDownload_Click, using the selected book's id with true as
            // the last argument.
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }

            mTBViewModel.AddNewDownloadTB(mTBViewModel.SelectBookInfo.ID, 0, null, true);
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_downloadOnlyBook2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }

            // Toolbar counterpart of btn_downloadOnlyBook_Click, with false as the last argument.
            mTBViewModel.AddNewDownloadTB(mTBViewModel.SelectBookInfo.ID, 0, null, false);
        }
        /// <summary>
        /// 按章选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_downloadByChapter2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }

            // Selected-book version of chapter selection, again passing this window.
            mTBViewModel.SelectChapters(mTBViewModel.SelectBookInfo.ID, this);
        }
        /// <summary>
        /// 开始，暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_pause7Continue2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            // Selected-book version of the start/pause toggle.
            mTBViewModel.StartPauseDownloadTB(mTBViewModel.SelectBookInfo.ID);
        }
        /// <summary>
        /// 继续下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Continue2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            // Selected-book version of continue download.
            mTBViewModel.ContinueDownloadTextBook(mTBViewModel.SelectBookInfo.ID);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Del2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            string strTextBookId = mTBViewModel.SelectBookInfo.ID;
            // As in the row handlers, delete needs the model from TextbookList; a selected id
            // missing from the list deletes nothing.
            TransferTextbookModel model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextBookId);
            if (model == null)
                return;
            mTBViewModel.DeleteTextBook(model);

        }
        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            string strTextBookId = mTBViewModel.SelectBookInfo.ID;
            // Unlike the row cancel buttons, this one first requires the selected book to be in
            // TextbookList before cancelling by id.
            TransferTextbookModel model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextBookId);
            if (model == null)
                return;
            mTBViewModel.CancelDownloadTextBookByTBId(strTextBookId, true);
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Update2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            string strTextBookId = mTBViewModel.SelectBookInfo.ID;
            // The selected book must be in TextbookList before an update is requested, matching
            // the check in btn_Cancel2_Click.
            TransferTextbookModel model = mTBViewModel.TextbookList.FirstOrDefault(b => b.ID == strTextBookId);
            if (model == null)
                return;
            mTBViewModel.UpdateTextBook(strTextBookId);
        }
        /// <summary>
        /// 激活
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Active2_Click(object sender, RoutedEventArgs e)
        {
            if (mTBViewModel.SelectBookInfo == null)
            {
                CustomMessageBox.Info("请先选中左侧教材");
                return;
            }
            // Same activation flow as btn_Active_Click, reporting success only when the dialog
            // returns true.
            ActiveCodeWindow activeCodeWindow = new ActiveCodeWindow();
            activeCodeWindow.TextBookId = mTBViewModel.SelectBookInfo.ID;
            var rebook = activeCodeWindow.ShowDialog();
            if (rebook != null && rebook.Value)
            {
                CustomMessageBox.Info("教材已激活!", "确定", "", this);
            }
        }
    }
}
