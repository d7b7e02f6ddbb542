/*
 * Drives a list of the user's textbooks. Clicks on a book item (open, delete, pause, resume or
 * cancel a download, update its data) go to the view model taken from DataContext and to the
 * LocalProxy singleton. The control listens for broadcast messages from the global bridge, moves
 * each one onto the dispatcher and acts on it by command. Paging state lives in the static
 * LantevanConstant.TextbookPage and TextbookPages fields, and SetPagingData copies it into
 * ucPagingControl. Export and import run off the UI thread and share the mIsOnAction flag, so one
 * of them cannot start while the other is running. An auto-test mode works through a queue of
 * books one at a time and moves on each time the proxy raises Test_IsCompleted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using lanvoto.books.DataAnalyticsModels;
using lanvoto.books.DataAnalyticsOperation;
using lanvoto.books.ViewModel;
using lanvoto.models;
using lanvoto.reader;
using lanvoto.utility;
using SELMELIO.Controls.Extensions;
using SELMELIO.DataAnalytics;
using SELMELIO.Enums;
using SELMELIO.HttpProxy;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Models.PackPorts;
using SELMELIO.Models.Logs;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.View;
using SELMELIO.Utilities;
using SELMELIO.WinAPI;
using SELMELIO.Configuration;
using SELMELIO.Windows;

namespace lanvoto.books.View.DtpUserControls
{
    /// <summary>
    /// MyTextBooksDtpControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyTextBooksDtpControl : UserControl
    {
        /// <summary>
        /// Books waiting in auto-test mode. The head is the book being monitored, and it is
        /// dequeued only when monitoring moves on. AutoTestBooks replaces the whole queue, and so
        /// does Test_MonitorBookState when it finishes, so code that keeps a reference to an old
        /// queue will not see later items.
        /// </summary>
        ConcurrentQueue<TransferTextbookModel> Test_bookQueue = new ConcurrentQueue<TransferTextbookModel>();
        readonly object objLock = new object();
        /// <summary>
        /// Source tag passed to every Logger.writeMyLogs call in this class, so log lines can be
        /// traced back to this control.
        /// </summary>
        private static readonly string mClassPath = "lanvoto.books.View.DtpUserControls.MyTextBooksDtpControl";
        private static object removeObj;

        public EventHandler PlayAddOneActionHandler;
        /// <summary>
        /// One progress box serves both export and import. Its cancel event is wired once in the
        /// constructor to CancelExport, which clears mIsOnAction.
        /// </summary>
        ProgressBox mPrgBox;
        /// <summary>
        /// The last import worker is kept so that its RunWorkerCompleted handler can be detached
        /// before a new worker is created. Without this, an old worker could still report into the
        /// shared progress box.
        /// </summary>
        private BackgroundWorker mImportBookWorker;
        private MyTextBooksDtpViewModel mTBViewModel;
        /// <summary>
        /// Busy flag shared by export and import. Export sets it before its task starts, and import
        /// sets it inside DoWork on the worker thread. It is cleared by the export continuation, by
        /// the import completion handler or by CancelExport. Both buttons refuse to start while it
        /// is true.
        /// </summary>
        bool mIsOnAction = false;

        private TextbooksDataAccess mTbDAOper;

        private ChaptersDataAccess mChaptersDA;

        /// <summary>
        /// Reads DataContext lazily and caches the result once it is a MyTextBooksDtpViewModel.
        /// Until then the getter returns null and tries again on the next read. Once cached, later
        /// DataContext changes are not seen. ComBoxXD_SelectionChanged and CheckBookIsShow read the
        /// mTBViewModel field directly, so they depend on this property having been read first; the
        /// Loaded handler does that through SetPagingData.
        /// </summary>
        internal MyTextBooksDtpViewModel MTBViewModel
        {
            get
            {
                if (this.mTBViewModel == null)
                {
                    this.mTBViewModel = this.DataContext as MyTextBooksDtpViewModel;
                }
                return this.mTBViewModel;
            }
            set { this.mTBViewModel = value; }
        }

        #region Public Property
        /// <summary>
        /// Bindable flag with a default of true. Its change callback does nothing, so a new value
        /// only affects whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty IsAddBookVisibleProperty =
            DependencyProperty.Register("IsAddBookVisible", typeof(bool), typeof(MyTextBooksDtpControl),
            new FrameworkPropertyMetadata((bool)true, OnIsAddBookVisibleChanged));
        public EventHandler OnAddTextbook;
        public bool IsAddBookVisible
        {
            get
            {
                return (bool)GetValue(IsAddBookVisibleProperty);
            }
            set { SetValue(IsAddBookVisibleProperty, value); }
        }


        private static void OnIsAddBookVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public static readonly DependencyProperty IsMyBookTitleVisibleProperty =
           DependencyProperty.Register("IsMyBookTitleVisible", typeof(bool), typeof(MyTextBooksDtpControl), new FrameworkPropertyMetadata((bool)true));
        public bool IsMyBookTitleVisible
        {
            get
            {
                return (bool)GetValue(IsMyBookTitleVisibleProperty);
            }
            set { SetValue(IsMyBookTitleVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsMyBookCountVisibleProperty =
           DependencyProperty.Register("IsMyBookCountVisible", typeof(bool), typeof(MyTextBooksDtpControl), new FrameworkPropertyMetadata((bool)true));
        public bool IsMyBookCountVisible
        {
            get
            {
                return (bool)GetValue(IsMyBookCountVisibleProperty);
            }
            set { SetValue(IsMyBookCountVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsShowAuthorizeDataProperty =
            DependencyProperty.Register("IsShowAuthorizeData", typeof(bool), typeof(MyTextBooksDtpControl), new FrameworkPropertyMetadata((bool)true));
        public bool IsShowAuthorizeData
        {
            get
            {
                return (bool)GetValue(IsShowAuthorizeDataProperty);
            }
            set { SetValue(IsShowAuthorizeDataProperty, value); }
        }

        /// <summary>
        /// Cache on/off state, default true. BtnCacheRes_Click flips it and passes the new value to
        /// the bridge, so bindings and the bridge stay in step.
        /// </summary>
        public static readonly DependencyProperty CacheResProperty =
            DependencyProperty.Register("CacheRes", typeof(bool), typeof(MyTextBooksDtpControl), new FrameworkPropertyMetadata((bool)true));
        public bool CacheRes
        {
            get
            {
                return (bool)GetValue(CacheResProperty);
            }

            set { SetValue(CacheResProperty, value); }
        }

        #endregion

        #region 测试图书

        /// <summary>
        /// 打开测试图书方法
        /// </summary>
        public Action<string> OpenTestBook
        {
            // Called by the test-mode code with one of three kinds of string: the test-book text
            // read from LantevanFileSearch, a fixed command token, or a fixed prefix joined to a
            // book id. Every call uses ?.Invoke, so nothing happens while no handler is assigned.
            get;
            set;
        }

        /// <summary>
        /// Shared by three test buttons, which are told apart by their Name. The button is disabled
        /// at once and enabled again inside the continuation, which blocks repeat clicks until the
        /// continuation runs.
        /// </summary>
        private void BtnTestTextBook_OnClick(object sender, RoutedEventArgs e)
        {
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "BtnTestTextBook_OnClick111"));

            var tb = sender as Button;
            if (tb == null)
            {
                return;
            }
            tb.IsEnabled = false;
            // A cold task that only returns 0. It exists to host the continuation registered below
            // through the ContinueWith overload that takes a TimeSpan. The task is built with its
            // constructor, so it does nothing until Start is called.
            var task = new Task<int>((o) => 0, 5);
            task.ContinueWith((preTask) =>
            {
                Logger.writeMyLogs(LogInfo.Normal(mClassPath, "btnTest_Click222"));
                tb.IsEnabled = true;
                // btnTestTextBook passes the test-book text on. btnStopAuto and btnContinueAuto
                // each pass their own fixed token. A button with any other name is only enabled
                // again.
                if (tb.Name == "btnTestTextBook")
                {
                    LantevanFileSearch lantevanFile = new LantevanFileSearch();
                    var jsonString = lantevanFile.TestBookReadText();
                    OpenTestBook?.Invoke(jsonString);
                }
                else if (tb.Name == "btnStopAuto")
                {
                    OpenTestBook?.Invoke("outtest_begin_intercepted");
                }
                else if (tb.Name == "btnContinueAuto")
                {
                    OpenTestBook?.Invoke("intest_continue_intercepted");
                }

            }, TimeSpan.FromSeconds(2));
            // Without this Start call the cold task never completes, so the continuation never
            // runs and the button stays disabled.
            task.Start();
        }

        /// <summary>
        /// 自动化测试图书
        /// </summary>
        private async void AutoTestBooks()
        {
            // The call is made for its side effect; the flag it returns changes nothing here.
            if (PkgFileExtract.BeginIWorkIntercept())
            {
            }


            Test_bookQueue = new ConcurrentQueue<TransferTextbookModel>();

            // Keeps books whose committype is not 2 and whose hasPackage is 1. The query is
            // deferred, so each enumeration (the Count call and then the foreach) starts new
            // conversion tasks over DBTbList as it is at that moment.
            IEnumerable<Task<TransferTextbookModel>> queueQuery = from item in this.MTBViewModel.DBTbList
                                                                  where item.committype != 2 && item.hasPackage == 1
                                                                  select Task<TransferTextbookModel>.Factory.StartNew((x) => TBModelConverter.MyTextbookToTBModel(item), item.bookid);
            // When no book matches, the method only logs an error. The queue stays empty and the
            // proxy is not asked to monitor anything.
            if (queueQuery.Count() <= 0)
            {
                Logger.writeMyLogs(LogInfo.Error(mClassPath, "自动提取资源包，没有获取到图书"));
            }
            else
            {
                // Each conversion is awaited in turn, so the queue keeps DBTbList order even if a
                // later conversion finishes first.
                foreach (var item in queueQuery)
                {
                    var test_BookItem = await item;
                    Test_bookQueue.Enqueue(test_BookItem);
                }


                var instance = SELMELIO.HttpProxy.LocalProxy.Instance();
                // Removing the handler before adding it keeps exactly one subscription, even
                // though both login and logout can call this method again.
                instance.Test_IsCompleted -= Instance_Test_IsCompleted;
                instance.Test_IsCompleted += Instance_Test_IsCompleted;
                // TryPeek leaves the head in the queue. Instance_Test_IsCompleted removes it
                // later, when the proxy reports completion.
                instance.Test_MonitorBookState(Test_bookQueue.TryPeek(out TransferTextbookModel model) == true ? model : null);

                // When the shared counter is negative, the head is dropped and local monitoring
                // starts on the next book. For example, with queue [A,B,C], A is dequeued and
                // Test_MonitorBookState(B) runs. With one book only, the peek fails, bookItem is
                // null and the monitor ends the test run.
                if (LantevanConstant.CurrentTestTextBookCount < 0)
                {
                    bool isTrue = Test_bookQueue.TryDequeue(out TransferTextbookModel skipBook);

                    isTrue = Test_bookQueue.TryPeek(out TransferTextbookModel bookItem);
                    Test_MonitorBookState(bookItem);
                }

            }
        }

        /// <summary>
        /// On each completion the finished head is removed and the next book is monitored. When the
        /// queue empties, TryPeek yields null and Test_MonitorBookState tears the run down.
        /// </summary>
        private void Instance_Test_IsCompleted(object sender, EventArgs e)
        {
            bool isTrue = Test_bookQueue.TryDequeue(out TransferTextbookModel skipBook);
            isTrue = Test_bookQueue.TryPeek(out TransferTextbookModel bookItem);
            Test_MonitorBookState(bookItem);
        }


        /// <summary>
        /// 监视图书状态
        /// </summary>
        /// <param name="bookModel"></param>
        private void Test_MonitorBookState(TransferTextbookModel bookModel)
        {
            // The skip count is read from configuration on every call. int.Parse throws if the
            // stored text is not an integer.
            var skipNum = int.Parse(LantevanConfig.ReadElement("TestBooks/skipNum"));

            // End of the run: the counter goes back to 0, a new empty queue replaces the old one
            // and interception ends. After this, a new AutoTestBooks call is needed to start
            // again.
            if (bookModel == null || this.Test_bookQueue.Count <= 0)
            {
                LantevanConstant.CurrentTestTextBookCount = 0;
                Test_bookQueue = new ConcurrentQueue<TransferTextbookModel>();
                PkgFileExtract.EndWorkIntercept();
                return;
            }

            // The remaining-set figure in these logs is the queue length minus
            // CurrentTestTextBookCount. For example, 10 queued books with 3 already opened log 7.
            Logger.writeMyLogs(LogInfo.Error(mClassPath,
               "Test_MonitorBookState---" + "book.bookTitle:" + bookModel.bookTitle + "---bookid" + bookModel.bookid + " 图书："
              + " skip:" + skipNum + " " + (Test_bookQueue.Count - LantevanConstant.CurrentTestTextBookCount) + "套"));

            //　取得提取包的 总页数
            One_TextBook pkgBook = PkgFileExtract.GetPkgBook(bookModel.bookid);
            // If the package was not extracted, or reports zero pages, the book is jumped over.
            // The log text says a package is only extracted after its book has been opened. This
            // check comes before the skip countdown, so books without a package do not use up
            // skips.
            if (pkgBook == null || pkgBook.TotalCount <= 0)
            {
                Logger.writeMyLogs(LogInfo.Error(mClassPath,
                   "Test_MonitorBookState---" + "book.bookTitle:" + bookModel.bookTitle + "---bookid" + bookModel.bookid + " 图书："
                  + " skip:" + skipNum + " " + (Test_bookQueue.Count - LantevanConstant.CurrentTestTextBookCount) + "套 打开图书后才会提取资源包"));
                OpenTestBook?.Invoke($@"intest_jump_intercepted");
                return;
            }

            // Skips are counted down across calls and written back to configuration. For example,
            // with skipNum 3 the next three books that pass the package check are skipped, the
            // stored value goes 2, 1, 0, and the fourth book goes on to the later checks.
            if (skipNum != 0)
            {
                Logger.writeMyLogs(LogInfo.Error(mClassPath,
                "Test_MonitorBookState---" + (Test_bookQueue.Count - LantevanConstant.CurrentTestTextBookCount) + "套  --剩余跳过套数 " + skipNum));

                skipNum = skipNum - 1;
                LantevanConfig.WriteElement("TestBooks/skipNum", skipNum.ToString());
                OpenTestBook?.Invoke("intest_skip_intercepted");
                return;
            }

            // The queue filter removed committype 2 only, so books with 0 or 1 can reach this
            // point. They are logged as being in an abnormal state and jumped over.
            if (bookModel.committype == 0 || bookModel.committype == 1)
            {
                Logger.writeMyLogs(LogInfo.Error(mClassPath,
                "Test_MonitorBookState---book.bookTitle:" + bookModel.bookTitle + "---bookid" + bookModel.bookid + " 图书："
                + bookModel.bookTitle + "  " + "状态异常：committype:" + bookModel.committype
               + (Test_bookQueue.Count - LantevanConstant.CurrentTestTextBookCount) + "套"));
                OpenTestBook?.Invoke($@"intest_jump_intercepted");
                return;
            }
            Logger.writeMyLogs(LogInfo.Error(mClassPath,
               "Test_MonitorBookState---" + "book.bookTitle:" + bookModel.bookTitle + "---bookid" + bookModel.bookid + " 图书："
              + bookModel.bookTitle + "  bookid:" + bookModel.bookid + "  pages:" + bookModel.pages + " 总页数：" + pkgBook.TotalCount
             + " skip:" + skipNum + " " + (Test_bookQueue.Count - LantevanConstant.CurrentTestTextBookCount) + "套"));
            // 页数一致才能打开
            if (bookModel.pages == pkgBook.TotalCount)
            {

                // A book is opened only when its pages value equals the package's TotalCount. For
                // example, 120 and 120 increments the counter and opens the book by its prefixed
                // id, while 118 against 120 takes the jump branch. Only this branch increments the
                // counter.
                LantevanConstant.CurrentTestTextBookCount++;
                OpenTestBook?.Invoke($@"图书{bookModel.bookid}");
            }
            else
            {
                Logger.writeMyLogs(LogInfo.Error(mClassPath,
               "Test_MonitorBookState---book.bookTitle:" + bookModel.bookTitle + "---bookid" + bookModel.bookid + " 图书："
              + bookModel.bookTitle + "  bookid:" + bookModel.bookid + "  pages:" + bookModel.pages + " 总页数：" + pkgBook.TotalCount
             + " 填补跳过套数  pages总页数不等 " + (Test_bookQueue.Count - LantevanConstant.CurrentTestTextBookCount) + "套"));

                OpenTestBook?.Invoke($@"intest_jump_intercepted");
            }
        }
        #endregion 测试图书

        /// <summary>
        /// The progress box is created once per control and its cancel event is wired to
        /// CancelExport. The bridge subscription made here is removed on Unloaded and added again
        /// on Loaded.
        /// </summary>
        public MyTextBooksDtpControl()
        {
            InitializeComponent();

            mPrgBox = new ProgressBox();
            mPrgBox.UCCancelExport += this.CancelExport;


            this.Loaded += MyTextBooks_Loaded;
            this.Unloaded += MyTextBooksControl_OnUnloaded;
            this.IsVisibleChanged += root_IsVisibleChanged;
            GlobalDataManager.Instance().Bridge.KCOnMessage += this.HandleSdkMessage;
        }

        #region Methods

        private void MyTextBooks_Loaded(object sender, RoutedEventArgs e)
        {
            // Writes a page-open entry to the separate page_log file.
            Logger.writeLogsToFile("打开 图书","page_log");

            // Removing the handler before adding it makes sure a load after an unload subscribes
            // once, not twice on top of the constructor's subscription.
            GlobalDataManager.Instance().Bridge.KCOnMessage -= this.HandleSdkMessage;
            GlobalDataManager.Instance().Bridge.KCOnMessage += this.HandleSdkMessage;

            // After TextbookPage is reset to 0, ChangePage(0) finds nothing to change: 0 equals
            // the current page and 0 cannot exceed the total. The explicit SetPagingData call is
            // therefore what actually refreshes the pager on load.
            LantevanConstant.TextbookPage = 0;
            ChangePage(0);
            SetPagingData();

            // Removing the handler first keeps one KeyDown handler across repeated Loaded events.
            txtKeyWord.KeyDown -= this.TxtKeyWord_KeyDown;
            txtKeyWord.KeyDown += new KeyEventHandler(TxtKeyWord_KeyDown);


        }


        /// <summary>
        /// 回车键  进行关键字查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtKeyWord_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Runs the same search as the button. The search handler does not read its sender
                // or event arguments, so passing null is harmless.
                BtnSearch_Click(null, null);
            }
        }

        /// <summary>
        /// 物理教材关键字检索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The log line reads MTBViewModel.DBTbList, so the view model must be available before
            // a search.
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "BtnSearch_Click txtKeyWord:" + txtKeyWord.Text + "-comBoxXK:" + comBoxXK.SelectedValue + "-comBoxXD:" + comBoxXD.SelectedValue + "-lstbMyTextBooks:" + this.MTBViewModel.DBTbList.Count));
            {
                var xd = this.comBoxXD.SelectedValue.ToStringExtend();
                var xk = this.comBoxXK.SelectedValue.ToStringExtend();
                // The trimmed keyword and the three combo values are passed to the view model,
                // which does the filtering. Each SelectedValue is turned into a string with
                // ToStringExtend.
                this.MTBViewModel.DBSearchBookByName(txtKeyWord.Text.Trim(), xd, xk, this.comBoxLY.SelectedValue.ToStringExtend());
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Hides the keyword-result grid, then asks the view model to return to the book list.
            this.SetCtrlVisibility(this.gridKeywordResult, Visibility.Hidden);

            this.MTBViewModel.DBBackBook();

        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves history data to the DB with the flag set to true.
            this.MTBViewModel.SaveHistoryDataToDB(true);
        }

        private void MyTextBooksControl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Stops bridge messages from reaching this control while it is out of the tree. Loaded
            // subscribes again.
            GlobalDataManager.Instance().Bridge.KCOnMessage -= this.HandleSdkMessage;
        }

        private void Init()
        {

        }

        private void RemoveEve(object sender, EventArgs e)
        {
            // Reloads the list only while the list box is hidden, meaning a keyword-result view is
            // showing.
            if (this.GetCtrlVisibility(this.lstbMyTextBooks) == Visibility.Hidden)
            {
                this.MTBViewModel.DBBackBook(true);
            }
        }
        private void AddEve(object sender, EventArgs e)
        {
            // If a keyword result is showing, its grid is hidden first. The list is reloaded in
            // every case.
            if (this.GetCtrlVisibility(this.lstbMyTextBooks) == Visibility.Hidden)
            {
                this.SetCtrlVisibility(this.gridKeywordResult, Visibility.Hidden);
            }
            this.MTBViewModel.DBBackBook(true);
        }

        private void RefreshConstData(object o, EventArgs e)
        {
            // Hides any keyword-result grid, then asks the view model to download the book list
            // again from the source.
            if (this.GetCtrlVisibility(this.lstbMyTextBooks) == Visibility.Hidden)
            {
                this.SetCtrlVisibility(this.gridKeywordResult, Visibility.Hidden);
            }
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "RefreshConstData start DownloadBookListData"));
            this.MTBViewModel.DownloadBookListData();
        }

        /// <summary>
        /// 改变当前页码
        /// </summary>
        /// <param name="nPagNum">翻页方式，如果大于0 ，则是页码，如果小于0，则按照上翻页或下翻页按钮形式处理</param>
        private void ChangePage(int nPagNum)
        {
            #region 处理页数变化后的影响
            //处理按钮类型的翻页方式
            if (nPagNum < 0)
            {
                // A negative value stands for a pager button, not a page.
                // Common.CalculatePageNumByButton turns it into a page number relative to the
                // current TextbookPage.
                nPagNum = Common.CalculatePageNumByButton(nPagNum, LantevanConstant.TextbookPage);
            }

            //判断页码是否正常
            if (LantevanConstant.TextbookPages > 0 && LantevanConstant.TextbookPage > LantevanConstant.TextbookPages)
            {
                // Clamps the current page to the total, but only when the total is known (greater
                // than 0). For example, page 7 of 5 becomes 5. The clamp by itself does not
                // refresh the pager.
                LantevanConstant.TextbookPage = LantevanConstant.TextbookPages;
            }

            //如果修改的页数不小于0且和当前页数不相同
            if ((nPagNum != LantevanConstant.TextbookPage) && (nPagNum >= 0))
            {
                // Only a non-negative page that differs from the current one is stored and pushed
                // to the pager. For example, while on page 3, ChangePage(3) does nothing.
                LantevanConstant.TextbookPage = nPagNum;
                SetPagingData();
            }
            #endregion

        }

        /// <summary>
        /// Copies the static page state and the view model's record count into ucPagingControl,
        /// then calls InitControl so the pager redraws from those values.
        /// </summary>
        private void SetPagingData()
        {
            ucPagingControl.CurrentPageNum = LantevanConstant.TextbookPage;
            ucPagingControl.TotalPageNum = LantevanConstant.TextbookPages;

            //设置每页显示记录数
            if ((this.ActualWidth > 0) && (this.ActualHeight > 0))
            {
                // Rows per page grow with control height at 12 rows per 620 pixels, rounded up.
                // For example, height 620 gives 12, 700 gives ceil(13.55) = 14 and 300 gives
                // ceil(5.81) = 6. Before layout the size is 0, so the previous PageSize is kept.
                ucPagingControl.PageSize = (int)(Math.Ceiling((12 * this.ActualHeight) / 620));
            }

            // Reads MTBViewModel, so DataContext must already hold the view model when this runs.
            ucPagingControl.RecordTotal = this.MTBViewModel.DBTbListCount;

            ucPagingControl.InitControl();
        }

        /// <summary>
        /// 获取指定类型的父路由
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="source">源对象</param>
        /// <returns>指定类型的父路由</returns>
        // Helper to search up the VisualTree
        private static DependencyObject VisualUpwardSearch<T>(object source)
        {
            // Walks up the visual parents until it finds an element of type T and returns that
            // element, or the source itself if it is already a T. It returns null if the source is
            // not a DependencyObject or if the root is reached. VisualTreeHelper.GetParent throws
            // for elements that are not Visual or Visual3D.
            DependencyObject sourceAdvanced = source as DependencyObject;
            while ((sourceAdvanced != null) && !(sourceAdvanced is T))
                sourceAdvanced = VisualTreeHelper.GetParent(sourceAdvanced);

            return sourceAdvanced as DependencyObject;
        }



        /// <summary>
        /// 删除图书按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteTextBook_Click(object sender, RoutedEventArgs e)
        {
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "BtnTestTextBook_OnClick111"));

            //参数检查
            var curBtn = sender as Button;
            if (curBtn == null)
            {
                return;
            }

            var bookModel = curBtn.DataContext as TransferTextbookModel;
            if (bookModel == null)
            {
                return;
            }
            // Books with committype 1 or lower cannot be deleted. The user gets a toast saying the
            // book is still downloading.
            if (bookModel.committype <= 1)
            {
                this.ShowToastMessage("图书正在下载中，不能删除");
                return;
            }

            // Same deferral as the test buttons: the button stays disabled until the continuation
            // runs, which blocks repeat delete clicks.
            curBtn.IsEnabled = false;
            var task = new Task<int>((o) => 0, 1);
            task.ContinueWith((preTask) =>
            {
                Logger.writeMyLogs(LogInfo.Normal(mClassPath, "btnDeleteTextBook_Click222"));
                curBtn.IsEnabled = true;
                LantevanFileSearch lantevanFile = new LantevanFileSearch();
                // For test books, the prompt is shown with CallMessageBoxBack as callback and
                // bookModel as its state, so deletion depends on that callback. Other books are
                // confirmed with a question box and then deleted on a background worker.
                bool isTestBook = lantevanFile.IsTestBooks(bookModel.bookid);
                if (isTestBook)
                {
                    this.TxtShowMsgBox(
                              $@"是否删除所选图书? {Environment.NewLine}图书名称： {bookModel.bookTitle}",
                              "确认删除图书信息",
                              this.CallMessageBoxBack,
                               bookModel
                                 );
                }
                else
                {
                    if (this.ShowQuestionMessage($"是否删除所选图书? {Environment.NewLine}图书名称： {bookModel.bookTitle}"))

                    {

                        Logger.writeMyLogs(LogInfo.Normal(mClassPath, "BtnTestTextBook_OnClick111 DeleteBook"));
                        // A new worker is made for each deletion, so concurrent deletions share no
                        // worker state. Both handlers are attached before RunWorkerAsync.
                        var delBookWorker = new BackgroundWorker();
                        delBookWorker.DoWork += this.MDelBookWorker_DoWork;
                        delBookWorker.RunWorkerCompleted += this.MDelBookWorker_RunWorkerCompleted;
                        delBookWorker.RunWorkerAsync(bookModel);
                    }
                }


            }, TimeSpan.FromSeconds(1));
            task.Start();

        }

        /// <summary>
        /// 后台线程执行删除操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MDelBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread. Result holds the model when LocalProxy.DeleteBook reports
            // success and null otherwise, and the completion handler reads null as nothing to do.
            // If DeleteBook throws, reading e.Result in the completion handler rethrows that
            // error.
            var tbModel = e.Argument as TransferTextbookModel;

            var isDel = SELMELIO.HttpProxy.LocalProxy.Instance().DeleteBook(tbModel);
            e.Result = isDel ? tbModel : null;
        }

        /// <summary>
        /// 删除操作线程完成事件，主要作用是通知页面删除操作完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MDelBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Null means the proxy reported failure, so the list is left as it was.
            var tbModel = e.Result as TransferTextbookModel;
            if (tbModel == null)
            {
                return;
            }

            DelBookFinish(tbModel);
        }

        /// <summary>
        /// 删除教材成功
        /// </summary>
        /// <param name="tbModel"></param>
        private void DelBookFinish(TransferTextbookModel tbModel)
        {
            // Removes the book from the view model before the paging data is recomputed from
            // DBTbListCount.
            this.MTBViewModel.DeleteFromList(tbModel);
            int pageCount = ucPagingControl.PagingControlModel.TotalPageNum;
            // When the user is on the last page and it is not page 1, the view steps back one
            // page, because the removal may have emptied that page. For example, TotalPageNum 4 on
            // page 4 moves to page 3. This uses the page total from before SetPagingData runs.
            if (LantevanConstant.TextbookPage > 1 && pageCount.Equals(LantevanConstant.TextbookPage))
            {
                LantevanConstant.TextbookPage--;
            }
            //重置页面数据显示
            SetPagingData();
            // When the list is now empty, the book list is downloaded again.
            if (MTBViewModel.DBTbListCount <= 0)
            {
                MTBViewModel.DownloadBookListData();
            }
        }
        #endregion



        #region 打开教材

        private void TBImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as Image;
            if (tb == null)
            {
                return;
            }
            var tbmodel = tb.DataContext as TransferTextbookModel;
            if (tbmodel == null)
            {
                return;
            }
            // The shared UserPathInfo object is locked while the Res path is built and checked. If
            // the book's Res folder is missing, the proxy is asked to set caches for the book with
            // both flags true.
            lock (SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo)
            {
                var resdir = SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksResDir + tb.DataContext.GetProperty("bookid").ToString() + "\\" + "Res";
                //Res文件不存在时设置缓存为false
                if (!IOHelper.DirectoryExists(resdir))
                {
                    SELMELIO.HttpProxy.LocalProxy.Instance().SetCachesAsync(tb.DataContext.GetProperty("bookid").ToString(), true, true);
                }
            }

            var eventString = "子项打开|";
            // Only books with committype above 1 can be opened. Among them, committype 2 with
            // pccache above 0 is refused as online-only. For example, committype 3 with pccache 5
            // opens, and committype 2 with pccache 0 opens. committype 1 or lower falls to the
            // else branch and gets the same message.
            if (tbmodel.committype > 1)
            {
                var pccache = tbmodel.pccache;

                if (tbmodel.committype == 2 && pccache > 0)
                {
                    this.TxtShowMsgBox("暂不支持打开仅提供在线学习的教材", "提示打开教材");
                    return;
                }
                var bookId1 = tb.DataContext.GetProperty("bookid").ToString();
                // The clicked book must be in DBTbList. If it is not, myBookModel is null and
                // reading its id throws.
                var myBookModel = this.MTBViewModel.DBTbList.FirstOrDefault(m => m.bookid == bookId1);
                var db = lanvoto.utility.Operation.Db;

                var dbBook = db.GetEntity<TextbooksDb>(myBookModel.id);
                // Stores the open time in the local DB, re-sorts the list so it reflects the new
                // stamp, and tells the proxy which book is now current. All of this happens before
                // the book is loaded.
                dbBook.lastopenstamp = DateTimeHelper.GetCurrentTicks();  //更新本地DB
                db.Update(dbBook);

                this.MTBViewModel.SortTBList();
                SELMELIO.HttpProxy.LocalProxy.Instance().SetTextbooksdb(bookId1);

                //打开教材
                OpenMyTextBook(tb.DataContext.GetProperty("bookid").ToString());

                eventString += tbmodel.bookTitle;

                this.OpenBook(bookId1);


                // Two analytics rows are recorded, both with the current keyword and combo values
                // and the shared search results. Click "2" carries the open-event prefix plus the
                // title, and click "4" carries a select prefix plus the title.
                TableProvider.Instance.GetAnonymousTable<DataAnalytics_SearchResults>().AddOne((item) =>
                {
                    item.keyWord = this.txtKeyWord.Text.Trim();
                    item.xd = this.comBoxXD.SelectedValue.ToStringExtend();
                    item.xk = this.comBoxXK.SelectedValue.ToStringExtend();
                    item.click = "2";
                    item.clickvalue = eventString;

                    item.searchResult = Singleton<Common>.Instance.DataAnalytics_SearchResults;
                });
                TableProvider.Instance.GetAnonymousTable<DataAnalytics_SearchResults>().AddOne((item) =>
                {
                    item.keyWord = this.txtKeyWord.Text.Trim();
                    item.xd = this.comBoxXD.SelectedValue.ToStringExtend();
                    item.xk = this.comBoxXK.SelectedValue.ToStringExtend();
                    item.click = "4";
                    item.clickvalue = "选择" + tbmodel.bookTitle;

                    item.searchResult = Singleton<Common>.Instance.DataAnalytics_SearchResults;
                });
                return;
            }
            else
            {
                this.TxtShowMsgBox("暂不支持打开仅提供在线学习的教材", "提示打开教材");
            }
        }

        /// <summary>
        /// 矩形框点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the tip window for the item at Point(250, 115), positioned relative to the
            // mouse. The model passed may be null if the element's DataContext is not a
            // TransferTextbookModel.
            var curElement = sender as FrameworkElement;
            if (curElement == null)
            {
                return;
            }
            var tbmodel = curElement.DataContext as TransferTextbookModel;
            var tbtip = new lanvoto.books.View.Windows.TextbookTips(tbmodel);

            WindowExtends.Show(tbtip, new Point(250, 115), RadWindowStartupLocation.MousePosition);
        }

        #endregion 打开教材




        #region 教材打开相关

        /// <summary>
        /// 打开教材
        /// </summary>
        /// <param name="id">教材Id</param>
        private void OpenMyTextBook(string id)
        {
            // Goes through the wrapper so that the exception handling attributes apply to the load
            // call.
            InnerOpenMyTextBook(id);
        }

        /// <summary>
        /// 打开教材,空参数或空Handler,log内部打印
        /// </summary>
        /// <param name="id">教材Id</param>
        [SecurityCritical,HandleProcessCorruptedStateExceptions]
        private void InnerOpenMyTextBook(string id)
        {
            try
            {
                Logger.writeMyLogs(LogInfo.Normal(mClassPath, "OpenMyTextBook tbID:" + id));
                EnvironmentArgs.Instance().ChangeBookStart = true;
                lanvoto.reader.Common.LoadTextbook(id, "", null, null);

            }
            catch (Exception ex)
            {
                Logger.writeMyLogs(LogInfo.Error(mClassPath, "OpenMyTextBook error tbID:" + id + " " + ex));
            }

        }
        #endregion 教材打开相关

        #region 暂停教材下载
        private void btnStartPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            Button curBtn = sender as Button;
            curBtn.IsEnabled = false;
            try
            {
                var model = curBtn.DataContext as TransferTextbookModel;
                // pause 0 means the download is running, so the click pauses it. Any other value
                // resumes it. The button is enabled again whether the call succeeds or throws.
                if (model.pause == 0)
                {
                    SELMELIO.HttpProxy.LocalProxy.Instance().SetTextbookPauseDownload(model.bookid, true);
                }
                else
                {
                    SELMELIO.HttpProxy.LocalProxy.Instance().SetTextbookPauseDownload(model.bookid, false);
                }

                curBtn.IsEnabled = true;
            }
            catch (Exception ex)
            {
                curBtn.IsEnabled = true;
            }
        }
        #endregion 暂停教材下载

        #region 取消下载教材

        /// <summary>
        /// 取消下载教材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            Button curBtn = sender as Button;
            curBtn.IsEnabled = false;
            try
            {
                // After the user confirms, the proxy stops the download and the book is removed
                // from DBTbList if it is listed. The button is enabled again on every path,
                // including when an exception is thrown.
                if (ShowQuestionMessage(PromptDialog.IsDeleteCurBook))
                {

                    var tbId = (curBtn.DataContext as TransferTextbookModel).bookid;

                    SELMELIO.HttpProxy.LocalProxy.Instance().StopDownload(tbId);

                    var findTB = this.MTBViewModel.DBTbList.FirstOrDefault((item) => item.bookid.Equals(tbId));
                    if (findTB == null)
                    {
                        curBtn.IsEnabled = true;
                        return;
                    }

                    this.MTBViewModel.DBTbList.Remove((item) => item.bookid.Equals(tbId));
                }

                curBtn.IsEnabled = true;

            }
            catch (Exception ex)
            {
                curBtn.IsEnabled = true;
            }
        }
        #endregion 取消下载教材

        #region 选章下载
        /// <summary>
        /// 选章下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectChapters_Click(object sender, RoutedEventArgs e)
        {
            // Chapter selection is not offered; the click only shows the not-supported prompt.
            this.TxtShowMsgBox(PromptDialog.NotSuppertButton);
        }
        #endregion

        #region 继续下载
        /// <summary>
        /// 继续下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContinueDownload_Click(object sender, RoutedEventArgs e)
        {
            Button curBtn = sender as Button;
            curBtn.IsEnabled = false;
            try
            {
                var model = curBtn.DataContext as TransferTextbookModel;
                // WAITING_DOWN restarts the download with the book's stored downtype.
                // WAITING_CHAPTER_DOWN shows an error saying no chapter configuration exists for
                // this book.
                if (model.committype == (int)LantevanConstant.OPERATION_TYPE.WAITING_DOWN)
                {
                    Logger.writeMyLogs(LogInfo.Normal(mClassPath, "btnContinueDownload_Click downtype：" + model.downtype));
                    TextBookDownload(model.bookid, model.downtype);
                    curBtn.IsEnabled = true;
                }
                else if (model.committype == (int)LantevanConstant.OPERATION_TYPE.WAITING_CHAPTER_DOWN)

                {
                    Button btnStartDownload;
                    this.TxtShowMsgBox("对不起，分章下载未给此电子教材分配过配置。", "选章下载错误", out btnStartDownload);
                    curBtn.IsEnabled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                curBtn.IsEnabled = true;
            }
        }
        #endregion

        #region 更新主数据
        /// <summary>
        /// 更新主数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateTextBook_Click(object sender, RoutedEventArgs e)
        {
            //更新图书信息不是下载教材文件
            MyTextBooksDtpControl this_mytextbook = VisualUpwardSearch<MyTextBooksDtpControl>(sender) as MyTextBooksDtpControl;
            if (this_mytextbook == null)
            {
                this_mytextbook = this as MyTextBooksDtpControl;
            }

            var myBook = (sender as Button).DataContext as TransferTextbookModel;


            // Only books at BOOK_ON or above can update. Exactly BOOK_ON starts UpdateMainData,
            // which refreshes book data and does not download book files. Higher states show a
            // downloading-please-wait message and return before the action is delivered.
            if (myBook.committype >= (int)LantevanConstant.OPERATION_TYPE.BOOK_ON)
            {

                string curTbId = myBook.bookid.ToString();

                Button btnClick = sender as Button;

                string downtips = "";

                switch (myBook.committype)
                {
                    case (int)LantevanConstant.OPERATION_TYPE.BOOK_ON:

                        downtips = "正在更新【" + myBook.bookTitle + "】教材\n请稍后...";
                        btnClick.IsEnabled = false;
                        //更新图书信息不是下载教材文件
                        SELMELIO.HttpProxy.LocalProxy.Instance().UpdateMainData(curTbId,
                            new NotificationHandler(null, (r) =>
                            {
                                // Runs when the proxy reports completion. It writes the book back
                                // to the DB and enables the button again, which was disabled when
                                // the update started.
                                this_mytextbook.MTBViewModel.UpdateDataToDB(myBook);
                                btnClick.IsEnabled = true;
                            }));

                        break;
                    default:
                        this.TxtShowMsgBox("电子教材【" + myBook.bookTitle + "】\n正在下载中，请稍后更新...");
                        return;
                }

                // Runs right after the update request is sent, without waiting for it to finish.
                this.OnItemActionDeliver(ActionTypes.Update.ClickToTag(), ActionTags.UpdateTag,
                    new DataActionArgs(myBook.bookTitle, 1, null, myBook));

            }
        }
        #endregion 更新主数据

        #region 下载教材文件

        /// <summary>
        /// 下载图书文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownloadOnlyBook_Click(object sender, RoutedEventArgs e)
        {
            // The bookid is read by reflection. If it is missing, nothing happens; if it is not a
            // string, the as-cast passes null on.
            var tbId = (sender as Button).DataContext.GetProperty("bookid");
            if (tbId == null)
            {
                return;
            }

            //开始下载图书文件
            DownloadOnlyBookPdf((tbId as string));
        }

        /// <summary>
        /// 只下载图书文件
        /// </summary>
        /// <param name="bookId"></param>
        public void DownloadOnlyBookPdf(string bookId)
        {
            // Only full downloads are supported, so this shows that message and downloads nothing.
            this.TxtShowMsgBox("暂只支持全量下载。");
        }
        #endregion

        #region 开始与暂停缓存
        private void BtnCacheRes_Click(object sender, RoutedEventArgs e)
        {
            // Flips CacheRes and passes the new value to the bridge, keeping the property and the
            // bridge in step.
            if (this.CacheRes)
            {
                this.CacheRes = false;
            }
            else
            {
                this.CacheRes = true;
            }
            GlobalDataManager.Instance().Bridge.CacheRes(this.CacheRes);
        }
        #endregion

        #region 按钮事件--导出教材

        /// <summary>
        /// 导出教材事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportTextBook_Click(object sender, RoutedEventArgs e)
        {
            #region 变量定义
            // Refuses to start while an export or import is running. The user picks a target
            // folder, and the progress box is keyed by a timestamp id so that progress callbacks
            // update the right box.
            if (this.mIsOnAction)
            {
                this.TxtShowMsgBox(PromptDialog.Operating);
                return;
            }
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            var dialogResult = dialog.ShowDialog();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            this.mPrgBox.SetContentHeight(90);
            this.mPrgBox.SetMessageVisibility(true);
            var importPath = dialog.SelectedPath;
            var threadId = Common.GenerateTimestamp();
            this.mPrgBox.InitProgressBox(threadId, (int)ProgressBoxType.Export);
            this.mPrgBox.ShowProgressBox(threadId);

            ZipStateType exportType;
            string[] strFilePaths;
            List<string> lstBookIds;
            int bookCount;
            List<string> lstLog;



            this.GetExportParam(out exportType, out strFilePaths, out lstBookIds, out bookCount, out lstLog);
            #endregion

            //导出事件繁重操作执行方法
            var func = new Func<object, int>((funcParams) =>
            {
                // Runs on the task's thread. Return codes are 0 for success, -11 when archiving
                // the books fails (compression is then skipped) and -12 when directory compression
                // fails. Log files are compressed one by one; a failure there is logged and does
                // not change the result.
                var exportResult = BookArchive.ExportBook(lstBookIds, importPath, (s, p) =>
                  {
                      mPrgBox.SetProgress(threadId, p);
                  });
                if (exportResult != true)
                {
                    return -11;
                }
                var exportPath = importPath;
                // strFilePaths[2] can still be null when nothing was collected. It then becomes an
                // empty string, which splits into a single empty entry.
                var exportFiles = (strFilePaths[2] ?? "").Split(';');
                var zlibResult = ZlibHelper.CompressDirectory(importPath, exportType, exportPath, exportFiles, bookCount);
                try
                {
                    foreach (var log in lstLog)
                    {
                        ZlibHelper.CompressFile(log, exportPath + "\\" + Path.GetFileName(log));
                    }
                }
                catch(Exception ex)
                {
                    this.ShowLog(ex);
                }
                if (zlibResult != true)
                {
                    return -12;
                }
                return 0;
            });


            var task = new Task<int>(func, new String[] { exportType + "," + importPath + "," + strFilePaths[0] + "," + strFilePaths[1] + "," + strFilePaths[2] + "," + strFilePaths[3] });
            // Set before Start so that a second click cannot slip in while the task is starting.
            this.mIsOnAction = true;
            task.ContinueWith((preTask) =>
            {
                //历史性代码，为了绝对的线性化调用，防止出现旧数据导出新数据未保存的极端情况
                if (!this.SaveHistoryData(3))
                {
                }
                // The flag is cleared before preTask.Result is read. If the export function threw,
                // reading Result raises an AggregateException, but the flag is already cleared.
                // Code -11 reports an archive failure. Any other non-zero code reports completion
                // together with a files-not-equal note.
                this.mIsOnAction = false;
                //任务成功完成
                if (preTask.Result.Equals(0))
                {
                    this.ShowToastInfo(new ToastInfo(PromptDialog.ExportCompleted));
                }
                else //任务出现异常
                {
                    this.ShowToastInfo(preTask.Result == -11 ? new ToastInfo(PromptDialog.ExportBookArchiveFailed) : new ToastInfo(PromptDialog.ExportCompleted + "\n" + PromptDialog.ExportFilesEqual));
                }
            }, TimeSpan.FromMilliseconds(1));
            task.Start();
        }

        /// <summary>
        /// 组装导出教材Action参数
        /// </summary>
        /// <param name="exportType">导出类型</param>
        /// <param name="strFilePaths">导出操作参数</param>
        /// <param name="lstBookIds">教材Id集合</param>
        /// <param name="bookCount">教材数量</param>
        /// <param name="lstLog">日志文件集合</param>
        private void GetExportParam(out ZipStateType exportType, out String[] strFilePaths, out List<string> lstBookIds, out int bookCount, out List<string> lstLog)
        {
            //0导出类型    1导入路径    2导出文件集合    3导出文件个数

            exportType = ZipStateType.PkgPsf;
            // Index 0 records the export type only as its starting value. The flags added or
            // removed later are not written back into it.
            strFilePaths = new String[] { exportType + " ", null, null, null };
            lstBookIds = new List<string>();
            bookCount = 0;
            lstLog = new List<string>();
            TextBookEventArgs slectedTbModel;
            // A single selected book with a non-blank id takes priority: only its .db and _p.db
            // files are listed, and bookCount is 1. Otherwise the shared SelectedBooksIds list is
            // used. In that case lstBookIds is the same list object, not a copy.
            if ((this.HasSelectedObj(out slectedTbModel)) && (!string.IsNullOrWhiteSpace(slectedTbModel.textBookModel.bookid)))
            {
                exportType |= ZipStateType.BooksPsf;
                var bookid = slectedTbModel.textBookModel.bookid;
                lstBookIds.Add(bookid);
                bookCount = 1;
                strFilePaths[2] = SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir + "\\" + bookid + ".db" + ";" + SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir + "\\" + bookid + "_p" + ".db" + ";";
            }
            else
            {
                var boolIds = LantevanConstant.SelectedBooksIds;
                if (boolIds.Count > 0)
                {
                    exportType |= ZipStateType.BooksPsf;
                    lstBookIds = boolIds;
                    bookCount = boolIds.Count;
                }
                foreach (var item in boolIds)
                {
                    strFilePaths[2] += SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir + "\\" + item + ".db" + ";" + SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir + "\\" + item + "_p" + ".db" + ";";
                }
                foreach (var item in boolIds)
                {
                    strFilePaths[2] += SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir + "\\" + "reports" + "\\" + "e" + item + ".rel" + ";";
                }
                foreach (var item in boolIds)
                {
                    // Lists the reports_a folder, which throws if the folder does not exist. The
                    // id is matched as a substring anywhere in the path, so id 12 also matches a
                    // file whose path contains 123.
                    var paths = Directory.GetFiles(SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir + "\\" + "reports" + "\\" + "reports_a").ToList();
                    var path = paths.Where((path_) => { return path_.Contains(item); });
                    path.Each((p, i) =>
                    {
                        strFilePaths[2] += p + ";";
                    });
                }
                // Adds log files whose names contain an underscore followed by today's date as
                // yyyyMMdd. This happens only in the multi-selection branch, even when no ids are
                // selected.
                lstLog = Directory.GetFiles(SELMELIO.CalveNix.Users.UserInfoManager.Instance().LogFilesDir).Where((log) => log.IndexOf("_" + DateTime.Now.ToString("yyyyMMdd")) >= 0).ToList();
                lstLog.ToList().Each((log, i) =>
                {
                    strFilePaths[2] += log + ";";
                });
            }
            // Each configured entry that contains PSF, in any case, removes BooksPsf. Any other
            // entry removes PkgPsf. Each flag is tested before the XOR, so the XOR only ever
            // clears it. For example, ["psf"] applied to PkgPsf|BooksPsf leaves PkgPsf.
            var notPackList = LantevanConfig.ReadElementBase<string[]>("Account/ExportNotPackPsf");
            if ((notPackList != null))
            {
                foreach (string item in notPackList)
                {
                    if (item.IndexOf("PSF", StringComparison.OrdinalIgnoreCase) >= 0)
                    {

                        if ((exportType & ZipStateType.BooksPsf) == ZipStateType.BooksPsf)
                        {
                            exportType ^= ZipStateType.BooksPsf;
                        }
                    }
                    else if ((exportType & ZipStateType.PkgPsf) == ZipStateType.PkgPsf)
                    {
                        exportType ^= ZipStateType.PkgPsf;
                    }
                }
            }
            // ReportsPsf is added only when BooksPsf survived the configuration filter. NormalType
            // is then added in all cases.
            if ((exportType & ZipStateType.BooksPsf) == ZipStateType.BooksPsf)
            {
                exportType |= ZipStateType.ReportsPsf;
            }
            exportType |= ZipStateType.NormalType;
            strFilePaths[1] = SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.BooksDataBaseDir;
            // Every appended path ends with a separator, so the count includes one empty trailing
            // part. For example, "a.db;a_p.db;" gives 3.
            strFilePaths[3] = strFilePaths[2].Split(';').Length.ToStringExtend();
        }

        #endregion

        #region 导入教材相关
        /// <summary>
        /// 导入教材按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImportTextBook_Click(object sender, RoutedEventArgs e)
        {
            // Refuses to start while an export or import is running. The dialog allows several
            // .psf files to be picked at once.
            if (this.mIsOnAction)
            {
                this.TxtShowMsgBox(PromptDialog.Operating);
                return;
            }

            var dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = @"(*.psf)|*.psf";
            dialog.Title = @"请选择文件";
            var dialogResult = dialog.ShowDialog();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.mPrgBox.SetContentHeight(90);
            this.mPrgBox.SetMessageVisibility(true);
            this.mPrgBox.ShowCurrentFilePath();
            var strFilePaths = dialog.FileNames;





            var threadId = Common.GenerateTimestamp();
            this.mPrgBox.InitProgressBox(threadId, (int)ProgressBoxType.ImportTB);
            this.mPrgBox.ShowProgressBox(threadId);

            // The worker receives the selected paths joined with '&' and the progress id as a
            // string. DoWork splits the paths on '&' and parses the id with Convert.ToInt32.
            var funcParams = new String[] { string.Join("&", strFilePaths), threadId.ToString(CultureInfo.CurrentCulture) };

            if (this.mImportBookWorker != null)
            {
                // Detaches the previous worker's completion handler so that only the new worker
                // reports into the shared progress box.
                this.mImportBookWorker.RunWorkerCompleted -= this.MImportBookWorker_RunWorkerCompleted;
            }
            this.mImportBookWorker = new BackgroundWorker();
            this.mImportBookWorker.DoWork += this.MImportBookWorker_DoWork;
            // Required because DoWork calls CancelAsync on its own worker after a failure.
            // CancelAsync throws when cancellation is not supported.
            this.mImportBookWorker.WorkerSupportsCancellation = true;
            // CurrentFilePath is a static event. Removing the handler before adding it keeps a
            // single subscription, and the completion handler removes it again.
            PackPortCollection.CurrentFilePath -= this.ShowCurrentImportFilePath;
            PackPortCollection.CurrentFilePath += new EventHandler<SELMELIO.SelvaRa.PackPorts.StringEventArg>(this.ShowCurrentImportFilePath);
            this.mImportBookWorker.RunWorkerCompleted += this.MImportBookWorker_RunWorkerCompleted;
            this.mImportBookWorker.RunWorkerAsync(funcParams);
        }

        private void MImportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // Set on the worker thread, so there is a short gap between the click and this line in
            // which the flag is still false.
            this.mIsOnAction = true;
            var curWork = sender as BackgroundWorker;
            var funcParams = (string[])e.Argument;
            var strFilePaths = funcParams[0].Split('&');
            this.turnImportLableDisplay(true);
            var id = Convert.ToInt32(funcParams[1]);
            foreach (string filePath in strFilePaths)
            {
                // A failed file calls CancelAsync, so this check stops the loop at the next file.
                // Blank or missing paths are skipped without counting as failures.
                if (curWork.CancellationPending)
                {
                    break;
                }
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    continue;
                }
                if (!File.Exists(filePath))
                {
                    continue;
                }

                // A blank temp directory ends the whole loop. Result then stays null and is turned
                // into true below.
                var tmpDir = SELMELIO.CalveNix.Users.UserInfoManager.Instance().UserPathInfo.UserTempFilesDir;
                if (string.IsNullOrWhiteSpace(tmpDir))
                {
                    break;
                }
                // The temp directory is emptied before each file, so one archive's contents cannot
                // mix with the next one's.
                IOHelper.DeleteDirectoryAndSubContents(tmpDir);

                var importResult = BookArchive.ImportBook(filePath, tmpDir, (s, p) =>
                  {
                      this.mPrgBox.SetProgress(id, p);
                  });

              
                // A file counts as imported only if both ImportBook and DecompressToDirectory
                // succeed. Either failure falls through to the failure branch below.
                if (importResult)
                {
                    var unpackResult = ZlibHelper.DecompressToDirectory(filePath, tmpDir);
                    if (unpackResult)
                    {
                        DirectoryInfo info = new DirectoryInfo(tmpDir);
                        // LantevanVersion.Compare inspects the unpacked folder. When it returns
                        // true, the TextbooksDb table is recreated and the old-format migration
                        // runs. Otherwise the new-format migration runs. Both migrations are
                        // invoked with ?.Invoke, so a missing migration does nothing.
                        if (LantevanVersion.Compare(info.FullName))//>0 旧版本  =0 新版本
                        {
                            TableProvider.Instance.GetAnonymousTable<TextbooksDb>().RecreateTable();

                            PackPortCollection.PluginInstance.DirectoryMigrationFactory.OldImportMigratePublic?.Invoke(tmpDir);
                        }
                        else
                        {
                            PackPortCollection.PluginInstance.DirectoryMigrationFactory.NewImportMigrateMethod?.Invoke(tmpDir);
                        }

                        this.ShowNewLog($"导入成功文件地址:{info.FullName}");
                        continue;
                    } 
                }
                this.ShowNewLog($"导入失败文件地址:{filePath}");
                // Marks the whole import as failed, requests cancellation so the next iteration
                // stops, and shows a toast through the dispatcher, because this runs on the worker
                // thread.
                e.Result = false;

                curWork.CancelAsync();
                this.ReceiveToastInfo(-71 == Convert.ToInt32(e.Result) ? new ToastInfo(PromptDialog.IsExistNewVersion) : new ToastInfo("解压失败,处于逆写保护状态的文件不能进行删除、修改、移动等操作"));
            }
            this.turnImportLableDisplay(false);

            // Result is still null only when no file failed, so the import reports success. This
            // includes the case where every path was skipped.
            if (e.Result == null)
            {
                e.Result = true;
            }
        }



        private void ShowCurrentImportFilePath(object o, SELMELIO.SelvaRa.PackPorts.StringEventArg e)
        {
            // Raised during the import, off the UI thread. Dispatcher.Invoke blocks until the
            // label is updated on the UI thread.
            this.root.Dispatcher.Invoke(new Action(() => { mPrgBox.SetLblFileName(e.StrFilePath); }));
        }

        private void MImportBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.mIsOnAction = false;
            PackPortCollection.CurrentFilePath -= this.ShowCurrentImportFilePath;
            // e.Error is checked first because reading e.Result after a DoWork exception rethrows
            // that exception. On success the progress is reset and a completion toast is shown;
            // otherwise the progress box is closed.
            if (e.Error == null && (bool)e.Result)
            {
                this.mPrgBox.SetProgress(-1, 0);
                this.ShowToastInfo(new ToastInfo(PromptDialog.ImportCompleted));
            }
            else
            {
                this.mPrgBox.GetCore().Close();
            }

            this.KillTimer();

            // The list is reloaded from page 1 whatever the outcome, so any books that were
            // imported appear.
            this.MTBViewModel.LoadTextBook(1);
        }

        private void SetImportProgressValue(double progress)
        {
        }
        #endregion

        #region 显示确认退出消息框
        private bool ShowQuestionMessage(string strMessage)
        {
            Button btnConfirm;
            // Returns the answer from the three-argument overload, passing
            // PromptDialog.IsContinueLogin as the second text. The button it outputs is ignored.
            return this.ShowQuestionMessage(strMessage, PromptDialog.IsContinueLogin, out btnConfirm);
        }
        #endregion


        #region 取消导出相关

        /// <summary>
        /// 取消导出
        /// </summary>
        private void CancelExport()
        {
            // Only clears the busy flag and shows a cancelled toast. The running export task is
            // not referenced here.
            this.mIsOnAction = false;
            this.ShowToastInfo(SdkToastInfos.ExportOperationCanceled);
        }
        #endregion 取消导出相关



        #region 新课件教材相关

        private void btnNewTextBook_Click(object sender, RoutedEventArgs e)
        {
            // The URL is the configured detail address, the authorized user id and a courseware
            // referer parameter. BrowserNavigate opens it.
            string strUrl = Constant.FormalWebsite.NewLANTEVANDetail + SELMELIO.CalveNix.Users.UserInfoManager.Instance().AuthorizeUserID + "&referer=courseware";
            this.BrowserNavigate(strUrl);
        }

        #endregion 新课件教材相关

        #region 刷新数据
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            this.MTBViewModel.DownloadBookListData();
        }
        #endregion 刷新数据

        #region 消息处理

        /// <summary>
        /// 接受toast信息
        /// </summary>
        /// <param name="info">消息</param>
        private void ReceiveToastInfo(ToastInfo info)
        {
            // BeginInvoke queues the toast on the UI thread and returns at once, so this can be
            // called from worker threads, such as the import DoWork.
            this.Dispatcher.BeginInvoke((Action)(() => { this.ShowToastInfo(info); }));
        }

        /// <summary>
        /// 处理SDK发送来的消息
        /// </summary>
        /// <param name="message">SDK消息</param>
        private void HandleSdkMessage(SdkMessage message)
        {
            // Only broadcast messages are handled. All handling is queued on the dispatcher, so
            // the bridge thread is never blocked by UI work.
            if (message.Type != SdkMessageType.BROADCAST)
            {
                return;
            }


            this.Dispatcher.BeginInvoke(
                       new Action(() =>
                       {
                           // The two switches test different commands, so a message runs at most
                           // one case in total.
                           switch (message.Command)
                           {
                               case SdkCommand.LOGIN:
                                   this.HandleLogin();
                                   break;

                               case SdkCommand.LOGOUT:
                                   this.HandleLogout();
                                   break;
                               case SdkCommand.TOAST_MESSAGE:
                                   ReceiveToastInfo(message.Data as ToastInfo);
                                   break;
                           }



                           switch (message.Command)
                           {
                               case SdkCommand.TEXTBOOK_DOWNLOAD:
                                   {
                                       var tbmodel = message.Data as TransferTextbookModel;
                                       // TEXTBOOK_DOWNLOAD expects a TransferTextbookModel. With
                                       // any other Data the as-cast gives null, and reading bookid
                                       // throws.
                                       TextBookDownload(tbmodel.bookid, tbmodel.downtype);
                                   }
                                   break;
                               case SdkCommand.TEXTBOOK_DOWNLOAD2:
                                   {

                                       var bookid = message.Data as string;
                                       // TEXTBOOK_DOWNLOAD2 carries only a book id and always
                                       // starts the Initial download type.
                                       TextBookDownload2(bookid, (int)TextbookDownType.Initial);
                                   }
                                   break;

                               case SdkCommand.TEXTBOOK_DOWNLOAD_ONLYBOOK:
                                   {
                                       var bookid = message.Data as string;
                                       if (bookid != null)
                                       {
                                           DownloadTextBookOnly(bookid);
                                       }
                                   }
                                   break;

                               case SdkCommand.TEXTBOOK_UPDATE_OPENTIME:
                                   {
                                       var tbmodel = message.Data as TransferTextbookModel;
                                       // The open time passed here is not used; the update only
                                       // re-sorts the list.
                                       UpdateTbListOpentime(tbmodel.bookid, tbmodel.opentime);
                                   }
                                   break;
                               case SdkCommand.CHANGE_STATUS:
                                   {
                                       var currentProductCode = LantevanConstant.UnifyPortalProductCode.ToString();
                                       DBDataValidate.SetBooksUpdateTip(currentProductCode);
                                   }
                                   break;
                           }
                       }));

        }

        /// <summary>
        /// 处理登录消息
        /// </summary>
        private void HandleLogin()
        {
            // Opens the per-user database before the book list is loaded, so LoadTextBook reads
            // that user's data. In auto-test mode the test run starts and the method returns, so
            // ChangeBookStart is not reset and the sync save does not run.
            DbOperationCHN.Instance(SELMELIO.CalveNix.Users.UserInfoManager.Instance().AccessDatabaseFile);
            DBDataValidate.FinishBookxjAction();
            SELMELIO.CalveNix.Users.UserDataManager.Instance().SetUserCacheTb();

            this.MTBViewModel.LoadTextBook(1);
            // 自动测试图书
            if (this.MTBViewModel.IsAutoTesting)
            {
                AutoTestBooks();
                return;
            }

            EnvironmentArgs.Instance().ChangeBookStart = false;
            // The callback runs after the user-switch sync save completes. It logs and records the
            // end-of-switch access click.
            lanvoto.reader.Mediator.DataAnalytics_AutoSwitchUsersSyncSave(() =>
            {
                Logger.writeMyLogs(LogInfo.Normal(mClassPath, "  映射完毕 DataAnalyticsLocal.SysAccessClickSave(DataAccessWords.AutoSwitchUsersEnd)  "));
                DataAnalyticsLocal.SysAccessClickSave(DataAccessWords.AutoSwitchUsersEnd);
                Logger.writeMyLogs(LogInfo.Normal(mClassPath, "  映射完毕 DataAnalyticsLocal.SysAccessClickSave  in 5 seconds"));
            });

        }

        /// <summary>
        /// 处理注销消息
        /// </summary>
        public void HandleLogout()
        {
            // Clears the view model's state first, so an auto-test run started here builds its
            // queue from the cleared DBTbList.
            this.MTBViewModel.LogoutClear();

            // 自动测试图书
            if (this.MTBViewModel.IsAutoTesting)
            {
                AutoTestBooks();
                return;
            }
        }


        private void Instance_OnMessageReceived(object sender, WinMessageArgs e)
        {
            // The message is split on ';'. Only code "16" acts, and it needs a second part,
            // otherwise indexing listString[1] throws.
            var listString = e.Message.Split(';');
            switch (listString[0])
            {
                case "0":
                    break;
                case "1":
                    break;
                case "16":
                    SwitchMessages(listString[1]);
                    break;
                default:
                    break;

            }
        }



        private void SwitchMessages(string msg)
        {
            // The payload is split on ','. Login1 and Login are only logged.
            var msgCollection = msg.Split(',');
            switch (msgCollection[0])
            {
                case "Login1":
                    {
                        Logger.writeMyLogs(LogInfo.Normal(mClassPath, "SwitchMessages" + msgCollection[0]));
                    }
                    break;
                case "Login":
                    {
                        Logger.writeMyLogs(LogInfo.Normal(mClassPath, "SwitchMessages" + msgCollection[0]));
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion 消息处理

        #region 下载相关

        /// <summary>
        /// 使用教材开始下载动作
        /// </summary>
        /// <param name="tbId">教材ID</param>
        /// <param name="downType">下载类型(智慧下载还是指定下载)</param>
        /// <param name="isDownloadResource">是否下载资源</param>
        /// <param name="lstChapter">章节集合</param>
        internal void TextBookDownload(string tbId, int downType, bool isDownloadResource = true, List<ChaptersModel> lstChapter = null)
        {
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "TextBookDownload:" + tbId + " downType:" + downType));
            //下载教材数据json
            SELMELIO.HttpProxy.LocalProxy.Instance().DownloadMyTextbook(tbId, cvmModel =>
            {
                this.DownLoadTextBookCommitResult(2, isDownloadResource, downType, tbId, lstChapter);

            });
        }


        /// <summary>
        /// 下载教材
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="downType"></param>
        /// <param name="isDownloadResource"></param>
        internal void TextBookDownload2(string tbId, int downType, bool isDownloadResource = true)
        {

            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "TextBookDownload2:spl--commitData:" + tbId + " downType:" + downType));

            // Both BooksServices.TextBookDownload and BooksDataValidate.DownLoadTextBookJson are
            // given callbacks that lead to DownLoadTextBookCommitResult, so either path can commit
            // the result. The callbacks ignore their id argument and use the captured tbId.
            BooksServices.Instance.TextBookDownload(tbId, downType, (id, newStatus, isDownResource, dType) =>

            {

                this.DownLoadTextBookCommitResult(newStatus, isDownResource, dType, tbId);

            }, isDownloadResource);


            Int32 commitData = BooksDataValidate.DownLoadTextBookJson(tbId, (id, newStatus, isDownResource, dType) =>
            {

                this.DownLoadTextBookCommitResult(newStatus, isDownResource, dType, tbId);

            }, isDownloadResource);

            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "DownLoadTextBookJson:spl--commitData:" + commitData));
        }

        internal void DownloadTextBookOnly(string tbId)
        {
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "DownloadTextBookOnly:" + tbId));

            // The book data is requested before the user is asked anything, and the downloading
            // toast at the end is shown whichever answer is given.
            var commitData = SELMELIO.HttpProxy.LocalProxy.Instance().DownLoadBookJson(tbId);

            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "DownloadTextBookOnly成功:" + tbId + " commitData:" + commitData));
            if (ShowQuestionMessage(Constant.ErrorInfo.NoFullPackage))
            {
                // On yes, the credit record takes the title and bookid with FirstOrDefault, so a
                // book missing from the table leaves them empty.
                var tbInfo = TableProvider.Instance.GetAnonymousTable<TextbooksDb>()
                    .SelectAnonymousList(m => m.bookid == tbId, null);
                TableProvider.Instance.GetAnonymousTable<DataAnalytics_Credit>().AddOne(m => m.tag = "1002")
                    .AddOne(m => m.subtag = "1")
                    .AddOne(m =>
                    {
                        m.reserved1 = tbInfo.Select(item => item.bookTitle).FirstOrDefault();
                    }, m => m.bookid = tbInfo.Select(item => item.bookid).FirstOrDefault());
            }
            else
            {
                // On no, the credit table is cleared first. First() throws if the book has no row
                // in TextbooksDb.
                var tbInfo = TableProvider.Instance.GetAnonymousTable<TextbooksDb>()
                    .SelectAnonymousList(m => m.bookid.Equals(tbId), null).First();
                TableProvider.Instance.GetAnonymousTable<DataAnalytics_Credit>().ClearTable().AddOne(m => m.tag = "1002")
                    .AddOne(m => m.subtag = "1")
                    .AddOne(m =>
                    {
                        m.reserved1 = tbInfo.bookTitle;
                    }, m => m.bookid = tbInfo.bookid);

                DataAnalyticsLocal.SysAccessClickSave("padDownBook");
            }



            this.ShowToastInfo(new ToastInfo(Constant.ErrorInfo.DowningData));
        }
        #endregion 下载相关

        #region 列表排序

        /// <summary>
        /// 列表排序
        /// </summary>
        public void SortTBList()
        {
            this.MTBViewModel.SortTBList();
        }
        #endregion 列表排序

        #region 更新教材列表数据
        /// <summary>
        /// 更新教材列表数据
        /// </summary>
        /// <param name="tbId">教材Id</param>
        /// <param name="strOpentime">打开时间</param>
        public void UpdateTbListOpentime(string tbId, string strOpentime)
        {
            // Both parameters are ignored. Re-sorting the list is the whole update.
            this.SortTBList();
        }
        #endregion 更新教材列表数据

        #region 用以显示我的图书图片的方法
        private void TBImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var image = sender as Image;

            var tbModel = image.DataContext as TransferTextbookModel;

            if (tbModel == null)
            {
                // Every failure shows the default cover, whether or not the image has a model.
                image.Source = Common.GetDefaultCover();
                return;
            }

            image.Source = Common.GetDefaultCover();
        }
        #endregion
        #region 异常处理

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true; //使用此属性指示已处理异常，从而防止应用程序终止。
            // Only the exception message is passed on to the proxy's MessageHandler.
            LocalProxy.Instance().MessageHandler(e.Exception.Message);
        }
        #endregion


        #region FDFbook

        /// <summary>
        /// fdf书本的书签数据
        /// </summary>
        /// <param name="messaage"></param>
        private void SysFDFBookMarkData(SdkMessage messaage)
        {
            /*fdf书本的书签数据*/
            Task.Factory.StartNew(() =>
            {
                // Runs on the thread pool. Only a message with exactly two parameters is handled:
                // the first is used as bookid and chapterid, the second as the bookmark address.
                // Any other count does nothing.
                Logger.writeMyLogs(LogInfo.Error(mClassPath, "同步FDFbook"));

                if (messaage.Parameters.Count == 2)
                {
                    string HeadTag = messaage.Parameters[0] as string;
                    string bookmarksaddrFDFbook = messaage.Parameters[1] as string;
                    bookmarkdb dbModel = new bookmarkdb();
                    var bookmark = lanvoto.utility.OperationCHN.Instance().GetFirstOrDefault<bookmarkdb>(m => m.bookid.Equals(HeadTag));
                    // The first bookmark for this id is updated in place. Otherwise a new one is
                    // inserted with fixed defaults and a markid hashed from the current timestamp.
                    if (bookmark == null)
                    {
                        dbModel.bookid = HeadTag;
                        dbModel.bookmarksaddr = bookmarksaddrFDFbook;
                        dbModel.chapterid = HeadTag;
                        dbModel.lastcomittime = Common.StampToDateTime(DateTime.Now.ToTimeStamp());
                        dbModel.note = "";
                        dbModel.markid = SELMELIO.Common.Common.Md5Hash(DateTime.Now.ToTimestamp().ToString());
                        dbModel.backgroundcolor = "#000000";
                        dbModel.closed = (int)BookmarkCloseState.Open;
                        dbModel.lastmodifiedtime = Common.StampToDateTime(DateTime.Now.ToTimeStamp());
                        dbModel.type = 1;
                        dbModel.pagenum = "1";
                        lanvoto.utility.OperationCHN.Instance().Insert(dbModel);
                    }
                    else
                    {
                        bookmark.bookmarksaddr = bookmarksaddrFDFbook;
                        lanvoto.utility.OperationCHN.Instance().Update(bookmark);
                    }

                }
            });
        }
        #endregion

        /// <summary>
        /// 当前图书是否包含bookid
        /// </summary>
        /// <param name="bookid"></param>
        /// <returns></returns>
        public bool IsContainBookid(string bookid)
        {
            // Equals is called on each list item's bookid, so a null bookid in the list throws.
            TransferTextbookModel boo = this.MTBViewModel.DBTbList.FirstOrDefault(item => item.bookid.Equals(bookid));
            if (boo != null)
            {
                return true;
            }
            return false;
        }

        #region 搜索框的联动效果

        private void root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //控件将要由不可见到可见时候刷新数据
            if (((bool)e.NewValue) && !((bool)e.OldValue))
            {
                this.MTBViewModel.DBBackBook(true);
            }

        }

        private void RemoveComboxEvent()
        {
            // The same handler serves all three combo boxes. The handler is detached and
            // reattached around InitComBoxWithXK, so refilling the boxes does not re-enter it.
            // Calling AddComboxEvent twice without a removal would subscribe the handler twice.
            this.comBoxXD.SelectionChanged -= this.ComBoxXD_SelectionChanged;
            this.comBoxXK.SelectionChanged -= this.ComBoxXD_SelectionChanged;
            this.comBoxLY.SelectionChanged -= this.ComBoxXD_SelectionChanged;
        }

        private void AddComboxEvent()
        {
            this.comBoxXD.SelectionChanged += this.ComBoxXD_SelectionChanged;
            this.comBoxXK.SelectionChanged += this.ComBoxXD_SelectionChanged;
            this.comBoxLY.SelectionChanged += this.ComBoxXD_SelectionChanged;
        }

        /// <summary>
        /// 搜索框的显示效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComBoxXD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The VersionType branches have the same body. Nothing happens while comBoxXD has no
            // value. When XD is "0" only XK is stored; otherwise XD is stored as well and the
            // result label is set to 我的图书. A comBoxXD item whose CodeContent equals 一起学 shows a
            // toast and returns without refreshing. Equals("0") is a string comparison, so the
            // value must be the string "0".
            Logger.writeMyLogs(LogInfo.Normal(mClassPath, "将要刷新数据时间" + DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss")));
            if (this.mTBViewModel.DBLoginVersion.VersionType == 0)
            {
                if (this.comBoxXD.SelectedValue != null)
                {
                    if (this.comBoxXD.SelectedValue.Equals("0"))
                    {
                        if (this.comBoxXK.SelectedValue != null)
                        {
                            if (!this.comBoxXK.SelectedValue.Equals("0"))
                            {
                                // A non-"0" XK is stored and the boxes are refilled from it with
                                // events detached. A null XK restores the full XKList as its
                                // source.
                                this.mTBViewModel.XK = this.comBoxXK.SelectedValue.ToStringExtend();
                                this.RemoveComboxEvent();
                                this.InitComBoxWithXK(this.comBoxXK.SelectedValue.ToStringExtend());
                                this.AddComboxEvent();
                            }

                        }
                        else
                        {
                            this.comBoxXK.ItemsSource = this.mTBViewModel.XKList;
                        }
                        //选择的为一起学的话
                        if (this.comBoxXD.SelectedItem != null)
                        {
                            ComboboxKeyValue valueItem = this.comBoxXD.SelectedItem as ComboboxKeyValue;
                            if (valueItem != null)
                            {
                                if (valueItem.CodeContent == "一起学")
                                {
                                    this.ShowToastMessage(SELMELIO.CalveNix.Users.Constant.SearchErrorInfo.SearchYiQiXueErrorInfo);
                                    return;
                                }
                            }

                        }
                        this.Refresh();
                    }
                    else
                    {
                        if (this.comBoxXK.SelectedValue != null)
                        {
                            if (!this.comBoxXK.SelectedValue.Equals("0"))
                            {
                                this.mTBViewModel.XK = this.comBoxXK.SelectedValue.ToStringExtend();
                                this.mTBViewModel.XD = this.comBoxXD.SelectedValue.ToStringExtend();
                                this.RemoveComboxEvent();
                                this.InitComBoxWithXK(this.comBoxXK.SelectedValue.ToStringExtend());
                                this.AddComboxEvent();
                            }

                        }
                        else
                        {
                            this.comBoxXK.ItemsSource = this.mTBViewModel.XKList;
                        }
                        this.mTBViewModel.IsOpenTextbooksResultLable = ResultListVisbe.我的图书;

                        //选择的为一起学的话
                        if (this.comBoxXD.SelectedItem != null)
                        {
                            ComboboxKeyValue valueItem = this.comBoxXD.SelectedItem as ComboboxKeyValue;
                            if (valueItem != null)
                            {
                                if (valueItem.CodeContent == "一起学")
                                {
                                    this.ShowToastMessage(SELMELIO.CalveNix.Users.Constant.SearchErrorInfo.SearchYiQiXueErrorInfo);
                                    return;
                                }
                            }

                        }
                        this.Refresh();
                    }
                }
            }
            else
            {
                if (this.comBoxXD.SelectedValue != null)
                {
                    if (this.comBoxXD.SelectedValue.Equals("0"))
                    {
                        if (this.comBoxXK.SelectedValue != null)
                        {
                            if (!this.comBoxXK.SelectedValue.Equals("0"))
                            {
                                this.mTBViewModel.XK = this.comBoxXK.SelectedValue.ToStringExtend();
                                this.RemoveComboxEvent();
                                this.InitComBoxWithXK(this.comBoxXK.SelectedValue.ToStringExtend());
                                this.AddComboxEvent();
                            }

                        }
                        else
                        {
                            this.comBoxXK.ItemsSource = this.mTBViewModel.XKList;
                        }
                        //选择的为一起学的话
                        if (this.comBoxXD.SelectedItem != null)
                        {
                            ComboboxKeyValue valueItem = this.comBoxXD.SelectedItem as ComboboxKeyValue;
                            if (valueItem != null)
                            {
                                if (valueItem.CodeContent == "一起学")
                                {
                                    this.ShowToastMessage(SELMELIO.CalveNix.Users.Constant.SearchErrorInfo.SearchYiQiXueErrorInfo);
                                    return;
                                }
                            }

                        }
                        this.Refresh();
                    }
                    else
                    {
                        if (this.comBoxXK.SelectedValue != null)
                        {
                            if (!this.comBoxXK.SelectedValue.Equals("0"))
                            {
                                this.mTBViewModel.XK = this.comBoxXK.SelectedValue.ToStringExtend();
                                this.mTBViewModel.XD = this.comBoxXD.SelectedValue.ToStringExtend();
                                this.RemoveComboxEvent();
                                this.InitComBoxWithXK(this.comBoxXK.SelectedValue.ToStringExtend());
                                this.AddComboxEvent();
                            }

                        }
                        else
                        {
                            this.comBoxXK.ItemsSource = this.mTBViewModel.XKList;
                        }
                        this.mTBViewModel.IsOpenTextbooksResultLable = ResultListVisbe.我的图书;

                        //选择的为一起学的话
                        if (this.comBoxXD.SelectedItem != null)
                        {
                            ComboboxKeyValue valueItem = this.comBoxXD.SelectedItem as ComboboxKeyValue;
                            if (valueItem != null)
                            {
                                if (valueItem.CodeContent == "一起学")
                                {
                                    this.ShowToastMessage(SELMELIO.CalveNix.Users.Constant.SearchErrorInfo.SearchYiQiXueErrorInfo);
                                    return;
                                }
                            }

                        }

                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>
        ///根据选中条件进行刷新
        /// </summary>
        private void Refresh()
        {
            // Refreshes with the flag set to true, as the selection and visibility handlers do.
            this.MTBViewModel.DBBackBook(true);
        }
        #endregion

        #region 判断图书是否下载完成
        /// <summary>
        /// 只有下载完成的图书才能打开
        /// </summary>
        /// <param name="bookid"></param>
        /// <returns></returns>
        public int CheckBookIsDownload(string bookid)
        {
            // Checks only whether the id is in the current list: 3 when it is not, 0 when it is.
            if (!this.CheckBookIsShow(bookid))
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// 判断教材是否显示
        /// </summary>
        /// <param name="bookid"></param>
        /// <returns></returns>
        private bool CheckBookIsShow(string bookid)
        {
            // Reads the field, not the property, so it depends on MTBViewModel having been read
            // already. The static string.Equals also treats two null ids as equal.
            return this.mTBViewModel.DBTbList.Any(m => string.Equals(m.bookid, bookid));
        }
        #endregion
    }
}
