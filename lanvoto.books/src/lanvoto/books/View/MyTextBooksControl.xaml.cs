/*
 * Lists the user's textbooks with paging, keyword search and combo-box filters, and handles
 * per-book actions: delete, pause or continue download, chapter selection, update, open, export
 * and import. RefreshConstData is the central path: it loads a list from the data access object
 * into the view model's TBLstAll, updates the count label, and calls SetPagingData, which shows
 * page 1 through ChangePage. Init runs each time the control becomes visible; it creates the data
 * access objects once and subscribes to static message, open-time, toast and SDK events, and the
 * Unloaded handler detaches them. Slow work runs on tasks or BackgroundWorkers, and UI changes go
 * back through the Dispatcher. The static removeObj lock serializes adding, removing and deleting
 * books.
 */
using lanvoto.models;
using lanvoto.utility;
using SELMELIO.Utilities;
using SELMELIO.Logs;
using SELMELIO.Data;
using SELMELIO.Controls;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.View;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.Models;
using lanvoto.reader.View.UserControls;
using SELMELIO.Windows;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.DataAnalytics.Bootstrap;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Imaging;

namespace lanvoto.books.View
{
    /// <summary>
    /// MyTextBooksControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyTextBooksControl : UserControl
    {
        /// <summary>
        /// 存放测试书本的队列
        /// </summary>
        ConcurrentQueue<TransferTextbookModel> Test_bookQueue = new ConcurrentQueue<TransferTextbookModel>();

        #region Test_AutoTestBooks 测试2000本教材

        /// <summary>
        /// 自动进入空白页的锁
        /// </summary>
        readonly object objLock = new object();

        /// <summary>
        /// Computed once per type, from the namespace and class name passed to TrackerUtils.
        /// </summary>
        static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath("lanvoto.books.View", "MyTextBooksControl");

        #region Add and Remove method
        /// <summary>
        /// Init attaches AddEve to this delegate and the Unloaded handler detaches it, so invoking
        /// it with a book id as the sender reloads the list when that id is new.
        /// </summary>
        public EventHandler PlayAddOneActionHandler;
        #endregion

        #endregion Test_AutoTestBooks 测试2000本教材结束

        #region 导出字段

        /// <summary>
        /// Progress window shared by the export and import flows; each run replaces it with a new
        /// instance whose callbacks are handed to textbookDataOper.
        /// </summary>
        SELMELIO.SelvaRa.View.ProgressBox mPrgBox = null;

        /// <summary>
        /// Used by both export and import. Its DoWork only waits on the running task, so IsBusy
        /// stays true for the task's lifetime and both buttons refuse to start a second run
        /// meanwhile.
        /// </summary>
        private BackgroundWorker mImportBookWorker = null;

        #endregion

        #region 属性和字段

        /// <summary>
        /// Created lazily in the Loaded handler and kept across later loads; TBLstAll holds the
        /// full filtered list, and each displayed page is a slice of it.
        /// </summary>
        private MyTextBookViewModel mTBViewModel = null;

        /// <summary>
        /// Exposes the same view model instance that RefreshConstData writes into; assigning it
        /// swaps the object that paging and the other list methods read.
        /// </summary>
        internal MyTextBookViewModel MTBViewModel
        {
            get
            {
                return mTBViewModel;
            }
            set
            {
                mTBViewModel = value;
            }
        }

        /// <summary>
        /// Set on the first Loaded so that the page size and authorize flag are set only once; view
        /// model creation and the list refresh still run on every Loaded.
        /// </summary>
        private bool mIsOnAction = false;

        /// <summary>
        /// Created in Init on first visibility. If RefreshConstData runs before that, the null
        /// dereference is caught and logged inside its try, and paging then uses whatever TBLstAll
        /// already held.
        /// </summary>
        private TextbooksDataAccess mTbDAOper;
        private ChaptersDataAccess mChaptersDA;

        /// <summary>
        /// Default is true; the change callback shows or collapses btnNewTextBook.
        /// </summary>
        public static readonly DependencyProperty IsAddBookVisibleProperty = DependencyProperty.Register(
            "IsAddBookVisible",
            typeof(bool), typeof(MyTextBooksControl),
           new PropertyMetadata(true, new PropertyChangedCallback(OnIsAddBookVisibleChanged)));

        /// <summary>
        /// Reads through this wrapper return true and writes are dropped, so only SetValue, XAML or
        /// a binding changes the stored value, and those still raise OnIsAddBookVisibleChanged.
        /// </summary>
        public bool IsAddBookVisible
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Static callback shared by every instance; d is cast back to find which control's button
        /// to change.
        /// </summary>
        private static void OnIsAddBookVisibleChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            MyTextBooksControl control = d as MyTextBooksControl;
            if (control == null)
            {
                return;
            }
            bool newValue = (bool)(e.NewValue);
            // true gives Visible; false gives Collapsed rather than Hidden, so the button frees
            // its layout space.
            if (newValue)
            {
                control.btnNewTextBook.Visibility = Visibility.Visible;
            }
            else
            {
                control.btnNewTextBook.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Raised by btnNewTextBook_Click with this control as the sender; nothing happens when no
        /// handler is attached.
        /// </summary>
        public EventHandler OnAddTextbook;

        /// <summary>
        /// Registered with default true and no change callback; its wrapper below behaves like the
        /// other wrappers here, with reads returning true and writes dropped.
        /// </summary>
        public static readonly DependencyProperty IsMyBookTitleVisibleProperty = DependencyProperty.Register(
            "IsMyBookTitleVisible",
            typeof(bool), typeof(MyTextBooksControl),
           new PropertyMetadata(true));

        public bool IsMyBookTitleVisible
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// Registered with default false and no change callback.
        /// </summary>
        public static readonly DependencyProperty IsMyBookCountVisibleProperty = DependencyProperty.Register(
            "IsMyBookCountVisible",
            typeof(bool), typeof(MyTextBooksControl),
           new PropertyMetadata(false));
        public bool IsMyBookCountVisible
        {
            get
            {
                return true;
            }
            set
            {
            }
        }


        /// <summary>
        /// Registered with default false; the Loaded handler assigns it through the wrapper below.
        /// </summary>
        public static readonly DependencyProperty IsShowAuthorizeDataProperty = DependencyProperty.Register(
           "IsShowAuthorizeData",
           typeof(bool), typeof(MyTextBooksControl),
          new PropertyMetadata(false));
        public bool IsShowAuthorizeData
        {
            get { return true; }
            set
            {
            }
        }

        /// <summary>
        /// Optional callback; SetImportProgressValue calls it with each imported book id when the
        /// import asks for books to be opened.
        /// </summary>
        private Action<String> mOpenTestBook;

        public Action<String> OpenTestBook
        {
            get
            {
                return mOpenTestBook;
            }
            set
            {
                mOpenTestBook = value;
            }
        }

        #endregion

        #region 构造函数和加载逻辑

        /// <summary>
        /// Only builds the XAML tree. Data access, event subscriptions and the first load wait for
        /// Loaded and visibility.
        /// </summary>
        public MyTextBooksControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页面加载事件
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MyTextBooks_Loaded(object sender, RoutedEventArgs e)
        {
            //防止重复点击“读本”触发页面加载事件
            if (!mIsOnAction)
            {
                mIsOnAction = true;//标记已经进入该页面了
                // Starting page size; Init overwrites it with the plugin's page size each time the
                // control becomes visible.
                ucPagingControl.PageSize = 10;
                IsShowAuthorizeData = plugin.Instance.GetIsShowAuthorizeData();
            }
            // Created only when missing, so a later Loaded keeps the existing list object.
            if (this.mTBViewModel == null)
            {
                this.mTBViewModel = new MyTextBookViewModel();
            }

            // Called with no TextBox, so the keyword is empty and only the combo filters apply.
            RefreshConstData(null, null);
        }

        /// <summary>
        /// 搜索框中按下回车时触发的事件
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void TxtKeyWord_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter triggers a search; the sender is the keyword TextBox, so its text becomes
            // the keyword.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                RefreshConstData(sender, e);
            }
        }

        /// <summary>
        /// 点击“搜索”按钮时触发的事件
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The sender here is the button, so txtKeyWord is passed explicitly for
            // RefreshConstData to read the keyword from it.
            RefreshConstData(txtKeyWord, e);
        }

        /// <summary>
        /// 点击“返回”按钮时触发时间
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the list without a keyword and returns to page 1.
            RefreshConstData(null, null);
            SetPagingData();

            // DelBookFinish and UpdateTbListOpentime read this button's visibility to tell whether
            // keyword results are on screen.
            btnBack.Visibility = Visibility.Collapsed;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Detaches only the SDK handler; the other subscriptions are removed in the Unloaded
            // handler.
            plugin.Instance.ReceiveSdkMessageHandler -= HandleSdkMessage;
        }

        /// <summary>
        /// 页面卸载后取消注册事件
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void MyTextBooksControl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Removes every handler that Init attached, so the static events stop calling into
            // this control after it is unloaded.
            WinMessage.OnMessageReceived -= Instance_OnMessageReceived;
            OpentimeInfo.OnBookOpenTimeState -= UpdateTbListOpentime;

            ToastHanlder.toastHandler -= ReceiveToastInfo;     //提示信息回调
            plugin.Instance.ReceiveSdkMessageHandler -= HandleSdkMessage;
            PlayAddOneActionHandler -= AddEve;
        }

        /// <summary>
        /// 控件可见时初始化
        /// </summary>
        private void root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged also fires when the control is hidden, so Init runs only on the
            // change to visible.
            if (root.IsVisible)
            {
                Init();
            }
        }
        #endregion

        #region 我的教材main区域切换方法（把搜索关键字放入教材列表）
        /// <summary>
        /// 初始化客户端信息
        /// </summary>
        private void Init()
        {
            // Re-read every time the control becomes visible, overriding the value set on Loaded.
            ucPagingControl.PageSize = plugin.Instance.GetPageSize();

            // Data access is created only once; the first load runs right after creation, and
            // later visibility changes skip it.
            if (mTbDAOper == null)
            {
                mTbDAOper = new TextbooksDataAccess();
                mChaptersDA = new ChaptersDataAccess();
                RefreshConstData(null, null);
            }
            //SDK消息回调    
            WinMessage.OnMessageReceived -= Instance_OnMessageReceived;
            // Each handler is removed before it is added, so repeated Init calls leave exactly one
            // subscription; removing a handler that is not attached does nothing.
            WinMessage.OnMessageReceived += Instance_OnMessageReceived;
            OpentimeInfo.OnBookOpenTimeState -= UpdateTbListOpentime;
            OpentimeInfo.OnBookOpenTimeState += UpdateTbListOpentime;

            ToastHanlder.toastHandler -= ReceiveToastInfo;
            ToastHanlder.toastHandler += ReceiveToastInfo;     //提示信息回调
            plugin.Instance.ReceiveSdkMessageHandler -= HandleSdkMessage;
            plugin.Instance.ReceiveSdkMessageHandler += HandleSdkMessage;
            PlayAddOneActionHandler -= AddEve;
            PlayAddOneActionHandler += AddEve;

        }

        #region Remove and Add method

        /// <summary>
        /// Static, so the lock is shared by every instance of this control and by the delete
        /// worker.
        /// </summary>
        private static object removeObj = new object();
        /// <summary>
        /// The sender carries the book id through ToString. Removes only the first case-insensitive
        /// match and does nothing when the list is null or empty or the sender is null. The current
        /// page is not rebuilt, so the list box changes on the next paging call.
        /// </summary>
        private void RemoveEve(object sender, EventArgs e)
        {
            lock (removeObj)
            {
                if (mTBViewModel != null && mTBViewModel.TBLstAll != null && mTBViewModel.TBLstAll.Count > 0 && sender != null)
                {
                    string removeBookId = sender.ToString();
                    TransferTextbookModel Model = null;
                    foreach (TransferTextbookModel item in mTBViewModel.TBLstAll)
                    {
                        if (string.Compare(item.TextBook.BookId, removeBookId, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            Model = item;
                            break;
                        }
                    }
                    if (Model != null)
                    {
                        this.mTBViewModel.TBLstAll.Remove(Model);
                    }
                }
            }

        }

        /// <summary>
        /// Reloads the whole list only when the id is not already listed and the plugin returns a
        /// model for it. The returned model is not inserted; the list is rebuilt from the data
        /// access layer. An id already present does nothing.
        /// </summary>
        private void AddEve(object sender, EventArgs e)
        {
            lock (removeObj)
            {
                if (!IsContainBookid(sender.ToString()))
                {
                    TransferTextbookModel Model = plugin.Instance.GetTransferTextbookModelByBookIdPlugin(sender.ToString());
                    if (Model != null)
                    {
                        RefreshConstData(null, null);
                    }
                }
            }

        }
        #endregion
        /// <summary>
        /// 刷新常量数据
        /// </summary>
        private void RefreshConstData(object o, EventArgs e)
        {
            // A static flag is set to "是" before every load.
            LocalWinMessage.IsBiaoQingDaShi = "是";

            int totalCount = 0;
            List<TransferTextbookModel> localBookList = null;
            try
            {
                // The TextBox Tag holds placeholder text. When the sender is not a TextBox, or its
                // Text equals its Tag, the keyword is empty; for example, Tag "search" with Text
                // "search" gives "".
                TextBox keywordBox = o as TextBox;
                string strKeyWord = keywordBox == null || keywordBox.Text == Convert.ToString(keywordBox.Tag) ? "" : keywordBox.Text;
                // With no user or a blank account, the else branch runs the normal filtered query.
                if (OfflineData.Ins != null && OfflineData.Ins.GikUser != null && !string.IsNullOrWhiteSpace(OfflineData.Ins.GikUser.account))
                {
                    switch (OfflineData.Ins.GikUser.account)
                    {
                        // Both named accounts take the same fixed list source, which ignores the
                        // keyword and the three combo filters.
                        case "demo_account_a":
                            //读取指定文件夹中的文件（文件内容为bookid多行）
                            localBookList = mTbDAOper.GetBookI6882017();
                            break;
                        case "demo_account_b":
                            localBookList = mTbDAOper.GetBookI6882017();
                            break;

                        default:
                            // Filters by keyword plus the three combo selections;
                            // SelectedItem.ToString throws when a combo has no selection, and the
                            // catch below logs it.
                            localBookList = mTbDAOper.GetMyBookListLike(strKeyWord, comBoxXD.SelectedItem.ToString(), comBoxLY.SelectedItem.ToString(), comBoxXK.SelectedItem.ToString());
                            break;
                    }

                }
                else
                {
                    localBookList = mTbDAOper.GetMyBookListLike(strKeyWord, comBoxXD.SelectedItem.ToString(), comBoxLY.SelectedItem.ToString(), comBoxXK.SelectedItem.ToString());

                }

                // Replaces the list object, dropping any Tag values that SortTBList or
                // UpdateTbListOpentime set on the old items.
                mTBViewModel.TBLstAll = localBookList;


                // The pager is hidden when the result is null or empty.
                if (localBookList != null && localBookList.Count > 0)
                {
                    ucPagingControl.Visibility = Visibility.Visible;
                }
                else
                {
                    ucPagingControl.Visibility = Visibility.Collapsed;
                }

                // Counts from 1 to 999 are shown as the number; 1000 and above get fixed text. For
                // example, 1000 shows "大于1000本教材" and 0 shows "0 本教材".
                totalCount = localBookList != null ? localBookList.Count : 0;
                if (totalCount < 1000 && totalCount > 0)
                {
                    this.lblResult.Text = totalCount + " 本教材";
                }
                else if (totalCount >= 1000)
                {
                    this.lblResult.Text = "大于1000本教材";
                }
                else
                {
                    this.lblResult.Text = "0 本教材";
                }


            }
            catch (Exception er)
            {
                // Errors are logged and not rethrown; SetPagingData still runs with whatever
                // TBLstAll holds.
                JsonMessageLogUtil.ErrorLog(er);
            }
            SetPagingData();
        }



        #endregion
        /// <summary>
        /// Page numbers start at 1. For example, 25 books with page size 10 on page 3 skip 20 and
        /// take 5. Page 0 or a non-positive page size gives an empty page, which clears the list
        /// box.
        /// </summary>
        private void ChangePage(int nPagNum)
        {
            //获取当前页的数据
            int pageSize = ucPagingControl.PageSize;
            List<TransferTextbookModel> pageData = new List<TransferTextbookModel>();
            if (mTBViewModel != null && mTBViewModel.TBLstAll != null && nPagNum > 0 && pageSize > 0)
            {
                // ToList makes a separate list, so later edits to TBLstAll show only after
                // ChangePage runs again.
                pageData = mTBViewModel.TBLstAll.Skip((nPagNum - 1) * pageSize).Take(pageSize).ToList();
            }
            //对当前页数据进行适配
            lstbMyTextBooks.ItemsSource = pageData;
        }

        /// <summary>
        /// Updates the pager total and always returns to page 1, so every refresh or delete drops
        /// the user back to the first page.
        /// </summary>
        private void SetPagingData()
        {
            if (mTBViewModel != null && mTBViewModel.TBLstAll != null && mTBViewModel.TBLstAll.Count > 0)
            {
                ucPagingControl.TotalCount = mTBViewModel.TBLstAll.Count;
                ChangePage(1);
            }
            else
            {
                ucPagingControl.TotalCount = 0;
                ChangePage(0);
            }
        }

        /// <summary>
        /// 向上查找
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        private static DependencyObject VisualUpwardSearch<T>(object source) where T : DependencyObject
        {
            // Walks the logical Parent chain of FrameworkElement and FrameworkContentElement.
            // Returns the source itself when it is already T, the first ancestor of type T, or
            // null when the chain ends or reaches another kind of object.
            while (source != null && !(source is T))
            {
                if (source is FrameworkElement && ((FrameworkElement)source).Parent != null)
                    source = ((FrameworkElement)source).Parent;
                else if (source is FrameworkContentElement && ((FrameworkContentElement)source).Parent != null)
                    source = ((FrameworkContentElement)source).Parent;
                else
                    source = null;

            }
            return source as DependencyObject;
        }

        /// <summary>
        /// 删除教材按钮点击事件.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDeleteTextBook_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row's model. The button's background is reset to the
            // normal delete image, and the drop-down menu holding the button is closed before the
            // delete starts.
            var btn = sender as Button;
            var tbModel = btn.Tag as TransferTextbookModel;
            if (btn != null)
            {
                Button button = sender as Button;
                button.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("pack://application:,,,/lanvoto.books;Component/View/Img/MyTextBooks/btn_del_normal.png")), Stretch = Stretch.Fill };
            }
            // This applies only when the button's templated parent is the menu control hosted
            // directly in a DropDownButton; otherwise the menu is left as it is.
            var mainMenu = btn.TemplatedParent as lanvoto.books.View.MyTextBooksControl_Menu;
            if (mainMenu != null)
            {
                DropDownButton ddBtn = mainMenu.Parent as DropDownButton;
                if (ddBtn != null)
                {
                    ddBtn.IsOpen = false;
                }
            }

            //读取控件绑定内容
            string bookId = tbModel.TextBook.BookId;
            LogHelper.WriteLog("before before delete textbook container " + bookId);
            // A new worker per click keeps the plugin delete off the UI thread; the model travels
            // as the worker argument.
            BackgroundWorker delBookWorker = new BackgroundWorker();
            delBookWorker.DoWork += MDelBookWorker_DoWork;
            delBookWorker.RunWorkerCompleted += MDelBookWorker_RunWorkerCompleted;
            delBookWorker.RunWorkerAsync(tbModel);
        }

        #region 删除教材

        /// <summary>
        /// 删除教材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MDelBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. The plugin delete holds removeObj so it cannot interleave
            // with AddEve or RemoveEve, and Dispatcher.Invoke then blocks until DelBookFinish has
            // finished on the UI thread.
            var tbModel = (TransferTextbookModel)e.Argument;
            lock (removeObj)
            {
                plugin.Instance.DeleteBookPlugin(tbModel.TextBook.BookId, 1);
            }
            this.Dispatcher.Invoke(new Action<TransferTextbookModel>(DelBookFinish), (TransferTextbookModel)e.Argument);

        }

        /// <summary>
        /// 删除教材的线程结束后
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void MDelBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// 删除教材之后的ui操作
        /// </summary>
        /// <param name="tbModel">The tb model.</param>
        private void DelBookFinish(TransferTextbookModel tbModel)
        {
            // Keyword mode, shown by a visible back button, removes the book from TBLstOfKeyWord
            // and rebinds the list box directly without paging. Otherwise a book found in
            // MainWindow's temporary list is removed from that list and the whole list is
            // reloaded, and any other book is removed from TBLstAll and the pages are rebuilt.
            if (btnBack.Visibility == Visibility.Visible)
            {
                // DelBookFinish already runs on the UI thread, so this Invoke runs its delegate
                // inline.
                lstbMyTextBooks.Dispatcher.Invoke(new Action(delegate
                {
                    this.mTBViewModel.TBLstOfKeyWord.Remove(tbModel);
                    this.lstbMyTextBooks.ItemsSource = this.mTBViewModel.TBLstOfKeyWord;
                }), null);

            }
            else
            {
                // Matches by book id without regard to case.
                InforomTextbook del = SELMELIO.SelvaRa.View.MainWindow.mInforomTBList.Find(t => string.Compare(t.tbId, tbModel.TextBook.BookId, StringComparison.CurrentCultureIgnoreCase) == 0);
                if (del != null)
                {//删除临时教材
                    //有临时教材的情况
                    SELMELIO.SelvaRa.View.MainWindow.mInforomTBList.Remove(del);
                    RefreshConstData(null, null);
                }
                else
                {
                    lstbMyTextBooks.Dispatcher.Invoke(new Action(delegate
                    {
                        this.mTBViewModel.TBLstAll.Remove(tbModel);
                        SetPagingData();
                    }), null);
                }
            }
            // After the list is updated, the book's auto-open setting is cleared, the textbook
            // center is told about the deletion, and the book is removed from the collection.
            string bookId = tbModel.TextBook.BookId;
            //删除其中的终端自动打开指定教材
            BookPrefConfigHelper.Instance_SelfPlayBookConfig = plugin.Instance.SelfPlayBookConfigPlugin(bookId, 0, false, false);

            //发送教材中心更新教材操作
            List<TextBookInfo> lstbookInfo = new List<TextBookInfo>();
            // A single-entry list with the book id and operation "delete" is sent as one message.
            TextBookInfo tbInfo = new TextBookInfo();
            tbInfo.bookid = bookId;
            tbInfo.optype = "delete";
            lstbookInfo.Add(tbInfo);
            WinMessage.SendTextbookCenterMessage(lstbookInfo);
            plugin.Instance.SetMyCollectPlugin(bookId, false);

            // Logged only after the notifications above have been sent.
            LogHelper.WriteLog("delete textbook over " + bookId);
        }
        #endregion



        #region 预览区域
        /// <summary>
        /// 点击教材封面打开电子教材
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void TBImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image's Tag holds the model; the id is trimmed before being passed to the plugin
            // to open.
            var img = sender as System.Windows.Controls.Image;
            TransferTextbookModel tbModel = img.Tag as TransferTextbookModel;

            OpenMyTextBook(tbModel.TextBook.BookId.Trim());
        }

        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Border's Tag holds the model, and the storyboard comes from the Border's
            // resources. The first child must be an ObjectAnimationUsingKeyFrames whose second
            // keyframe is an EasingObjectKeyFrame, or a cast fails.
            var img = sender as Border;
            TransferTextbookModel tbModel = img.Tag as TransferTextbookModel;

            Storyboard storyboard = img.FindResource("gd_cunchu_Storyboard") as Storyboard;
            ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames = storyboard.Children[0] as ObjectAnimationUsingKeyFrames;

            var eCog = (EasingObjectKeyFrame)objectAnimationUsingKeyFrames.KeyFrames[1];

            // BookImage must be an absolute URI string; a relative path throws here and the
            // storyboard does not start.
            ImageSource bookImage = new BitmapImage(new Uri(tbModel.TextBook.BookImage, UriKind.Absolute));
            eCog.Value = bookImage;

            // Starts the storyboard with this control as the containing object, so target names
            // resolve in this control's scope.
            storyboard.Begin(this);
        }

        /// <summary>
        /// 打开教材
        /// </summary>
        /// <param name="id">bookid</param>
        private void OpenMyTextBook(string id)
        {
            plugin.Instance.SetOpenBookPlugin(id);
        }

        [HandleProcessCorruptedStateExceptions]//这句话让C#可以处理CHECK_OR_PSROAD错误。
        [SecurityCritical]
        private void InnerOpenMyTextBook(string id)
        {
            // Recorded as recently opened before the reader is launched.
            mTbDAOper.RecentlyOpenBook(id);
            StartFile sf = new StartFile();
            sf.type = "textbook";
            sf.bookid = id;
            // The JSON carries type "textbook" and the book id; it becomes the reader's first
            // argument and the calling method's full name the second.
            string jsonStr = sf.ToJson();

            bool isError = false;
            Task task = null;
            // The outer function starts the launch task and waits on it; it runs on its own task,
            // so the UI thread never blocks on that wait.
            Func<int> func = new Func<int>(() =>
            {
                task = Task.Factory.StartNew(() =>
                {
                    // Path relative to the application's startup folder; if the file is missing,
                    // the failure is only logged.
                    var filename = @"ModelApp\lantevan\winmessage\H5Book\H5BookReader.exe";

                    string filePath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, filename);
                    if (System.IO.File.Exists(filePath))
                    {

                        List<string> strlistparm = new List<string>();

                        strlistparm.Add(jsonStr);
                        strlistparm.Add(TrackerUtils.GetCurrentMethodFullName());

                        // The main window is hidden synchronously on the UI thread before the wait
                        // and launch.
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            Windows.MainWindow mainWindow = Window.GetWindow(this) as Windows.MainWindow;
                            if (mainWindow != null)
                            {
                                mainWindow.Visibility = Visibility.Hidden;
                            }
                        }), null);
                        LogHelper.WriteLog("open  textbook before" + id);

                        // Polls every 500 ms, with no time limit, until the open-book flag is true
                        // and the id is in IsNeedOpenCurrBookIDs.
                        while (false == BookOpenMsgHandler.Instance_StartFileOpenBook || (!variableLock.IsNeedOpenCurrBookIDs.Contains(sf.bookid)))
                        {
                            Thread.Sleep(500);
                            JsonMessageLogUtil.DebugLog("except CloseReader msg,waiting...");
                        }

                        try
                        {
                            // Launch errors are logged, and BookPlayId is still set afterwards.
                            EXExecutionUtility.ExecutionEXFile(filePath, strlistparm);
                        }
                        catch (Exception er8)
                        {
                            JsonMessageLogUtil.ErrorLog(er8);
                        }


                        LogHelper.WriteLog("start reader process over" + id);
                        Windows.MainWindow.BookPlayId = id;
                        OpentimeInfo.GetTextbookOpenTime.Instance.GetTextbookOpenTimeInfo();//打开获取最近打开教材数据

                    }
                    else
                    {
                        LogHelper.WriteLog(MethodBase.GetCurrentMethod().DeclaringType.Name + MethodBase.GetCurrentMethod().Name + " open book fail");
                    }
                });
                try
                {


                    // Wait rethrows a task fault wrapped in AggregateException; the message box is
                    // shown on the UI thread and the text is logged.
                    task.Wait();
                }
                catch (Exception er)
                {
                    string strMsg = er.ToStringByBaseException();
                    this.Dispatcher.Invoke((System.Windows.Forms.MethodInvoker)delegate
                    {
                        System.Windows.MessageBox.Show("出错" + strMsg);
                    });
                    LogHelper.WriteLog("打开教材出错的堆栈连串信息：" + strMsg);
                    isError = true;
                }
                // Always returns 0; the result is not read.
                return 0;
            });


            // The continuation runs whether the work succeeded or failed. Under objLock on the UI
            // thread it restores the main window only when the static isBookOpened flag is set,
            // then clears the flag; otherwise the window stays hidden.
            var preTask = Task.Factory.StartNew(func);
            preTask.ContinueWith(delegate
            {
                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    lock (objLock)
                    {
                        if (Windows.MainWindow.isBookOpened == true)
                        {
                            Windows.MainWindow mainWindow = Window.GetWindow(this) as Windows.MainWindow;

                            if (mainWindow != null)
                            {
                                mainWindow.Show();
                                mainWindow.WindowState = System.Windows.WindowState.Normal;
                                mainWindow.Visibility = Visibility.Visible;
                            }
                            Windows.MainWindow.isBookOpened = false;
                        }
                    }

                });
            });

        }
        #endregion

        #region 点击教材封面按钮

        /// <summary>
        /// The button's Tag holds the model. The plugin toggles the download between pause and
        /// continue; only when it returns true is the book recorded in ProgressHelper and the
        /// buttons swapped.
        /// </summary>
        private void btnStartPauseDownload_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            TransferTextbookModel tbModel = btn.Tag as TransferTextbookModel;
            lstbMyTextBooks.Dispatcher.Invoke(new Action(delegate
            {
                tbModel.TextBook.IsDownloadFinished = false;
            }), null);
            // IsDownloadFinished was just set to false, so the check further down sees true only
            // if the plugin set it during this call.
            bool dwlretval = plugin.Instance.PauseContinueDownloadPlugin(tbModel.TextBook.BookId);
            if (dwlretval)
            {
                ProgressHelper.TextBookDownloadingInfos_Add(tbModel.TextBook.BookId, dwlretval);
                btn.Dispatcher.Invoke(new Action(delegate
                {
                    // Visible becomes Collapsed; Collapsed or Hidden becomes Visible.
                    Visibility btnPauseVisibility = (Visibility)btn.GetValue(Button.VisibilityProperty) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    btn.SetValue(Button.VisibilityProperty, btnPauseVisibility);
                    btn.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("pack://application:,,,/lanvoto.books;Component/View/Img/MyTextBooks/zanting.png")), Stretch = Stretch.Fill };

                    if (tbModel.TextBook.IsDownloadFinished)
                    {
                        btn.SetValue(Button.VisibilityProperty, Visibility.Collapsed);
                    }
                    // Requires the button to sit in a Panel inside another Panel whose second
                    // child is the continue Button; another layout makes the cast fail or gives
                    // null.
                    Button btnContinue = ((Panel)((Panel)btn.Parent).Parent).Children[1] as Button;
                    Visibility btnContinueVisibility = (Visibility)btnContinue.GetValue(Button.VisibilityProperty) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                    btnContinue.SetValue(Button.VisibilityProperty, btnContinueVisibility);
                    btnContinue.Background = new ImageBrush() { ImageSource = new BitmapImage(new Uri("pack://application:,,,/lanvoto.books;Component/View/Img/MyTextBooks/jixu.png")), Stretch = Stretch.Fill };
                }), null);


            }

        }

        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            TransferTextbookModel tbModel = btn.Tag as TransferTextbookModel;
        }
        /// <summary>
        /// 选章下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectChapters_Click(object sender, RoutedEventArgs e)
        {
            // Modal chapter picker for this book, owned by and centered on this control's window.
            var btn = sender as Button;
            TransferTextbookModel tbModel = btn.Tag as TransferTextbookModel;
            Windows.SelectDownChapters dialog = new Windows.SelectDownChapters(tbModel);
            dialog.Owner = Window.GetWindow(this);
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.ShowDialog();
        }

        private void btnContinueDownload_Click(object sender, RoutedEventArgs e)
        {
            // Downloads are requested with downType 0. A book with every page downloaded, or a
            // total of 0, is requested without resources: 120 of 120 or 0 of 0 pass false, and 50
            // of 120 uses the default true.
            var btn = sender as Button;

            TransferTextbookModel tbModel = btn.Tag as TransferTextbookModel;



                Task taskDown = Task.Factory.StartNew(delegate
                {
                    if (tbModel.DirSize_DownloadedCompletedJpgsNum == tbModel.DirSize_TotalJpgsNum || tbModel.DirSize_TotalJpgsNum == 0)
                    {

                        TextBookDownload(tbModel.TextBook.BookId, 0, false);
                    }
                    else
                    {

                        TextBookDownload(tbModel.TextBook.BookId, 0);
                    }
                });
                // TextBookDownload starts its own task and returns at once, so this wait ends as
                // soon as that task has been scheduled, not when the download finishes.
                taskDown.Wait();
                // Both counts are read right after the request. For example, 120 of 120 sends
                // "finish", while 0 of 0 does not because the total must be positive.
                if (tbModel.DirSize_DownloadedCompletedJpgsNum == tbModel.DirSize_TotalJpgsNum && tbModel.DirSize_TotalJpgsNum > 0)
                {

                    //完成教材下载时发送“下载输据采集”
                    plugin.Instance.SendTextbookCenterMessagePlugin(tbModel.TextBook.BookId, "finish");

                }

        }
        /// <summary>
        /// 更新教材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateTextBook_Click(object sender, RoutedEventArgs e)
        {
            // The book's download is paused before the update starts. The plugin result code
            // decides the outcome: 2 marks the book as updated and shows a toast, 1 does nothing,
            // and any other value shows a failure message box from the task thread.
            var btn = sender as Button;
            TransferTextbookModel tbInfo = btn.Tag as TransferTextbookModel;
            TransferTextbookModel tbModel = tbInfo;
            plugin.Instance.PauseDownloadPlugin(tbModel.TextBook.BookId);


            //调用升级:此时文件哈希校验可能需要比较久。
            Task task_upd = Task.Factory.StartNew(delegate
            {
                int nOprtType = plugin.Instance.UpdateTextBookPlugin(tbModel.TextBook.BookId, true);
                //升级成功，则对“教材被占用”字段进行修改
                if (nOprtType == 2) //修改为更新操作
                {
                    tbModel.TextBook.UpdateState = TbUpdateState.TRUESTATUE;
                    //更改升级界面的信息状态
                    Task task = Task.Factory.StartNew(delegate
                        {
                            this.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                if (tbModel != null)
                                {
                                    LogHelper.WriteLog("1-progressEvent tbModel.downState :==" + tbModel.DownState);
                                }

                            }), null);
                        });
                    try
                    {
                        task.Wait();
                    }
                    catch (Exception er4)
                    {
                        JsonMessageLogUtil.ErrorLog(er4);
                    }
                    // Toast shown on the UI thread; 5 is passed through to ShowToast.
                    this.Dispatcher.BeginInvoke(new Action(() => SELMELIO.SelvaRa.View.ToastMessage.ShowToast("成功更新一本教材！", "ms-appx:///Component/unit/img/errorImg0.png", 5)));
                }
                else if (nOprtType == 1) { }
                else
                {
                    System.Windows.MessageBox.Show(LocalWinMessage.FileDwUCenterItemName + "：【" + tbModel.TextBook.BookName.Trim() + "】" + LocalWinMessage.UpdateTextbookFail);
                }

            });
            try
            {
                // Logs the task's exception only if the update task faults; the try around it
                // covers only registering the continuation.
                task_upd.ContinueWith(t => JsonMessageLogUtil.ErrorLog(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception er6)
            {
                JsonMessageLogUtil.ErrorLog(er6);
            }

        }
        #endregion

        #region 教材导出导出全部
        /// <summary>
        /// 导出按钮单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportTextBook_Click(object sender, RoutedEventArgs e)
        {
            //终已经在导出中，就返回
            if (mImportBookWorker != null && mImportBookWorker.IsBusy)
            {
                // Returns silently while an export or import is still running.
                return;
            }

            // Only the folder of the chosen path is used; the file name in the box is not passed
            // to the export.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();//设置文件类型
            saveFileDialog.FileName = "data.zip";
            saveFileDialog.Filter = "教材包文件 (" + textbookDataOper.BookExportType + ")|*" + textbookDataOper.BookExportType;
            saveFileDialog.FilterIndex = 1;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //重设目标目录值为 用户选的目标目录
                CleanShareValue.ExportSavePath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                // Every book in TBLstAll is exported, across all pages under the current filter,
                // not just the visible page.
                CleanShareValue.NeedExportBookIDs = new List<string>();
                foreach (var item in mTBViewModel.TBLstAll)
                {
                    CleanShareValue.NeedExportBookIDs.Add(item.TextBook.BookId);
                }
                if (MethodBase.GetCurrentMethod().DeclaringType != null && MethodBase.GetCurrentMethod().DeclaringType.Name != null)
                    Logger.Instance.Info(MethodBase.GetCurrentMethod().DeclaringType.Name + MethodBase.GetCurrentMethod().Name + "before open progressbox");

                // Cancelling in the progress box calls CancelExport.
                mPrgBox = new SELMELIO.SelvaRa.View.ProgressBox();
                mPrgBox.OnCancell += () => CancelExport();
                mPrgBox.UpdateLog("", InitType.Initaled);
                Task taskExportTb = Task.Factory.StartNew(delegate
                {
                    textbookDataOper.ExportTextbooks(LocalWinMessage.BookExportType, "", mPrgBox.ProgressChanged, mPrgBox.UpdateLog, mPrgBox.CompletedEvent, mPrgBox.ProgressValueChanged);
                });
                // The worker only waits on the export task, so IsBusy blocks new exports and
                // imports until it ends.
                mImportBookWorker = new BackgroundWorker();
                mImportBookWorker.DoWork += (s, args) => taskExportTb.Wait();
                mImportBookWorker.RunWorkerAsync();
                // After the export ends, successful or not, the folder is opened with the file
                // selected; ExportTbSinglePath is preferred, with mExportTBFullPath as the
                // fallback when it is null. Errors are logged.
                taskExportTb.ContinueWith(r =>
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        LogHelper.WriteLog("before open folder");
                        try
                        {
                            string strBookIdFileName = textbookDataOper.ExportTbSinglePath;
                            if (strBookIdFileName == null)
                            {
                                strBookIdFileName = textbookDataOper.mExportTBFullPath;
                            }
                            FilesOperate.OpenFolderAndSelectFile(strBookIdFileName);
                        }
                        catch (Exception er5)
                        {
                            JsonMessageLogUtil.ErrorLog(er5);
                        }
                    });
                });


            }

        }

        /// <summary>
        /// 导入教材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImportTextBook_Click(object sender, RoutedEventArgs e)
        {
            //终已经在导出中，就返回
            if (mImportBookWorker != null && mImportBookWorker.IsBusy)
            {
                // Unlike export, a busy import shows a message before returning.
                System.Windows.MessageBox.Show("已经在导出中！");
                return;
            }

            System.Windows.Forms.OpenFileDialog dialogBookImport = new System.Windows.Forms.OpenFileDialog();
            dialogBookImport.Multiselect = true;
            dialogBookImport.Filter = "包文件(" + LocalWinMessage.BookExportType + ")|*" + LocalWinMessage.BookExportType;
            string[] strFilePaths = null;
            //对话框显示
            if (dialogBookImport.ShowDialog() == System.Windows.Forms.DialogResult.OK && MainWindow.Ins.PageIndex == 0)
            {
                strFilePaths = dialogBookImport.FileNames;

                string strImportDestDir = System.IO.Path.GetDirectoryName(strFilePaths[0]);
                // All selected files must share the first file's folder; for example, files from
                // two different folders show the message and stop the import.
                if (strFilePaths.Any(singlePath => System.IO.Path.GetDirectoryName(singlePath) != strImportDestDir))
                {
                    System.Windows.MessageBox.Show("导入多本教材时请先将所有包文件复制到同一个目录再导入！");
                    return;
                }

                mPrgBox = new SELMELIO.SelvaRa.View.ProgressBox();
                mPrgBox.UpdateLog("", InitType.Initaled);

                mPrgBox.OnCancell += () => CancelExport();
                Task taskImportBooks = Task.Factory.StartNew(delegate
                {
                    // Runs on the thread pool, and the progress box callbacks report progress, log
                    // lines and completion.
                    textbookDataOper.ImportBook(LocalWinMessage.BookExportType, System.IO.Path.GetDirectoryName(strFilePaths[0]), false, strFilePaths, mPrgBox.ProgressChanged, mPrgBox.UpdateLog, mPrgBox.CompletedEvent, mPrgBox.ProgressValueChanged);
                });
                mImportBookWorker = new BackgroundWorker();
                mImportBookWorker.DoWork += (s, args) => taskImportBooks.Wait();
                mImportBookWorker.RunWorkerAsync();
                // After the import ends, the progress box is shown again on the UI thread.
                taskImportBooks.ContinueWith(r =>
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        LogHelper.WriteLog("before import books over open progress box");
                        mPrgBox.Show();
                    });
                });
                // Posted right away, so the progress box appears while the import runs.
                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    LogHelper.WriteLog("before import books over folder");
                    mPrgBox.Show();
                });

            }
        }

        /// <summary>
        /// 点击“ 导入教材”执行之前的线程任务
        /// </summary>
        private void MImportBookWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument is expected to be a string array. On confirmation, Result is the first
            // file's folder, or the array itself when it is null or empty; on refusal a message is
            // shown and Result stays null.
            string[] strFilePaths = e.Argument as string[];
            // Runs on the worker thread; ShowQuestionMessage moves the dialog onto the UI thread.
            bool ret = this.ShowQuestionMessage("确定要导入教材？");
            if (ret)
            {
                if (strFilePaths != null && strFilePaths.Length > 0)
                {
                    e.Result = System.IO.Path.GetDirectoryName(strFilePaths[0]);

                }
                else
                {
                    e.Result = strFilePaths;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("导入教材被终止！");
            }

        }

        /// <summary>
        /// 在导入教材时更新进度条的路径显示
        /// </summary>
        /// <param name="o">没有用到.</param>
        /// <param name="e">本次导入的路径信息.</param>
        private void ShowCurrentImportFilePath(object o, SELMELIO.SelvaRa.PackPorts.StringEventArg e)
        {
            // Posted asynchronously, so the label may update after later file messages have
            // already arrived.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                lblResult.Text = e.StringMessage;
            });
        }

        /// <summary>
        ///点击“导入教材”的线程任务完成后
        /// </summary>
        private void MImportBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A new local box that hides the field of the same name; it is shown before the result
            // is checked.
            ProgressBox mPrgBox = new SELMELIO.SelvaRa.View.ProgressBox();
            mPrgBox.UpdateLog("", InitType.Initaled);

            mPrgBox.OnCancell += () => CancelExport();
            mPrgBox.Show();
            // A string result means the folder was resolved; anything else, including null, is
            // treated as failure.
            if (e.Result is string)
            {
            }
            else
            {
                //创建POP UP窗口
                string rets = string.Format("导入教材失败！请及时跟进处理～:{0}", string.Join(",", e.Result as string[] ?? new string[0]));
                // The message lists the paths when Result is a string array, and nothing after the
                // colon otherwise.
                System.Windows.MessageBox.Show(rets);
                MainWindow.Instance.CloseCurrentWindow();
            }
        }

        /// <summary>
        /// 设置中心页导入进度条的值
        /// </summary>
        /// <param name="progress">导入进度值.</param>
        private void SetImportProgressValue(double progress)
        {
            // Acts only when progress is exactly 100; any other value is ignored.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                if (progress == 100)
                {
                    //创建POP UP窗口                
                    try
                    {
                        // If the toast fails, the same text is shown in a message box.
                        SELMELIO.SelvaRa.View.ToastMessage.ShowToast(LocalWinMessage.FinishLoadBook + "成功～", "", 5);
                    }
                    catch (Exception er)
                    {
                        JsonMessageLogUtil.ErrorLog(er);
                        System.Windows.MessageBox.Show(LocalWinMessage.FinishLoadBook + "成功～");
                    }
                    // The window hosting this control is hidden, and the main window's state is
                    // then reset to Normal.
                    Window.GetWindow(this).Visibility = Visibility.Hidden;

                    JsonMessageLogUtil.DebugLog("导入教材完成点击确定后，教材首页加载数据～");
                    //重设mixWin的WindowState为Normal
                    MainWindow.Instance.WindowState = WindowState.Normal;
                    // When the import asks for books to be opened, each imported id goes to the
                    // plugin and to mOpenTestBook, and the main window is then hidden.
                    if (CleanShareValue.IsImportNeedOpenBook == 1)
                    {
                        foreach (var bookId in CleanShareValue.ImportBookIds)
                        {
                            plugin.Instance.SetOpenBookWithUiPlugin(bookId);
                            if (mOpenTestBook != null)
                            {
                                mOpenTestBook(bookId);
                            }
                        }
                        MainWindow.Instance.Visibility = Visibility.Hidden;
                    }
                    // Offline data is refreshed last, after any books have been opened.
                    OfflineData.Ins.Refresh();

                }
            });
        }

        /// <summary>
        /// 导入教材主界面显示询问窗口
        /// </summary>
        /// <param name="strMessage">询问内容.</param>
        /// <returns>返回值.</returns>
        private bool ShowQuestionMessage(string strMessage)
        {
            bool result = false;
            // Invoke blocks the calling thread until the delegate ends, so result is assigned
            // before it is returned; it is read from dialog.result right after Show returns.
            this.Dispatcher.Invoke((Action)delegate
            {
                MySearcher dialog = new MySearcher(strMessage);
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dialog.Width = 300;
                dialog.Height = 200;
                dialog.Show();
                result = dialog.result;
            });
            return result;

        }

        private void CancelExport()
        {
        }

        private void btnNewTextBook_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the click only when a handler is attached.
            if (OnAddTextbook != null)
            {
                OnAddTextbook(this, e);
            }
        }

        #endregion 导入导出教材

        #region Test_AutoTestBooks
        /// <summary>
        /// 自动测试2000本教材,测试成功则返回成功,测试失败则删除该教材
        /// 可以快速发现和定位无法正常打开的电子教材
        /// 需配置IPSConfig.xml（“是否启用快捷按钮”为是，“测试教材开始bookid”有效）
        /// 需重启电子教材
        /// </summary>
        private void AutoTestBooks()
        {
            // The whole test run is handled by the plugin; the button and the completion handler
            // both start it, so a handler attached to completion starts the next run.
            plugin.Instance.Test_AutoTestBooksPlugin();
        }

        private void BtnTestTextBook_OnClick(object sender, RoutedEventArgs e)
        {
            AutoTestBooks();
        }

        private void Instance_Test_IsCompleted(object sender, EventArgs e)
        {
            AutoTestBooks();
        }


        /// <summary>
        /// Runs off the UI thread. If the reader executable exists, the main window is hidden and
        /// the flag is polled every 500 ms until the book's first-open time is more than 10 seconds
        /// old, lies in the future, or cannot be read. The continuation then restores the window.
        /// </summary>
        private void Test_MonitorBookState(TransferTextbookModel bookModel)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Task<int> preTask;

                bool isError = false;
                bool isBookOpened = false;
                preTask = System.Threading.Tasks.Task.Factory.StartNew<int>(() =>
                {
                    var filename = @"ModelApp\lantevan\winmessage\H5Book\H5BookReader.exe";
                    string filePath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, filename);
                    if (System.IO.File.Exists(filePath))
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            Windows.MainWindow mainWindow = Window.GetWindow(this) as Windows.MainWindow;
                            if (mainWindow != null)
                            {
                                mainWindow.Visibility = Visibility.Hidden;
                            }
                        }), null);

                        while (isBookOpened == false)
                        {
                            try
                            {
                                // For example, a first open 12 seconds ago gives 12 and ends the
                                // wait, 3 seconds ago sleeps and retries, and a time later than
                                // now gives a negative value and also ends it.
                                var timeSpan = DateTime.Now - OperationService.GetInstance().BookOpeningInfo.FirstOpenBookTime;
                                if (timeSpan.TotalSeconds > 10 || timeSpan.TotalSeconds < 0 || isBookOpened == true)//如果第一次打开书和当前时间已经超过10秒了，
                                {
                                    isBookOpened = true;
                                    break;
                                }
                            }
                            catch (Exception er3)
                            {
                                JsonMessageLogUtil.ErrorLog(er3);
                                isBookOpened = true;
                                break;
                            }
                            Thread.Sleep(500);
                        }
                    }
                    return 0;
                });
                try
                {
                    // Wait rethrows task faults; the error is shown on the UI thread.
                    preTask.Wait();

                }
                catch (Exception er)
                {
                    this.Dispatcher.Invoke((System.Windows.Forms.MethodInvoker)delegate { System.Windows.MessageBox.Show("出错" + Environment.NewLine + er.ToStringByBaseException()); });
                    isError = true;
                }

                // preTask has already finished here, so the continuation is scheduled at once.
                preTask.ContinueWith(delegate
                {
                    this.Dispatcher.BeginInvoke((Action)delegate
                    {
                        lock (objLock)
                        {
                            // Checks the local flag, which is true after any wait that ran, and
                            // still resets the static MainWindow flag.
                            if (isBookOpened == true)
                            {
                                Windows.MainWindow mainWindow = Window.GetWindow(this) as Windows.MainWindow;

                                if (mainWindow != null)
                                {
                                    mainWindow.Show();
                                    mainWindow.WindowState = System.Windows.WindowState.Normal;
                                    mainWindow.Visibility = Visibility.Visible;
                                }
                                Windows.MainWindow.isBookOpened = false;
                            }
                        }

                    });
                });
            });
        }
        #endregion Test_AutoTestBooks 测试2000本教材结束
        #region 解决switch case 不能用于对象状态判断代码，此方法释放内在教材列表，减少内存的大小
        /// <summary>
        /// 刷新我的教材
        /// </summary>
        public void LoadData()
        {
            // Public entry to reload the list with no keyword.
            RefreshConstData(null, null);
        }

        /// <summary>
        /// 接收TOAST提示信息的处理方法
        /// </summary>
        /// <param name="info"></param>
        private void ReceiveToastInfo(ToastInfo info)
        {
            // May be called from any thread; the thread id is logged, and the toast is then built
            // on the UI thread.
            JsonMessageLogUtil.DebugLog(string.Format("收到TOAST提示信息:{0}，线程号：{1}", info.Info, Thread.CurrentThread.ManagedThreadId));
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                try
                {
                    var window = new SELMELIO.SelvaRa.View.ToastMessage();
                    window.SetMessageInfo(info);
                    window.Show();

                }
                catch (Exception er)
                {
                    JsonMessageLogUtil.ErrorLog(er);
                    // Fallback when the toast window fails: a state message is shown and then
                    // hidden, with 5 passed to CheckAndHide.
                    Windows.StateMessage.Show(info.Info);
                    Windows.StateMessage.CheckAndHide(5);
                }
            });
        }

        /// <summary>
        /// 用于解决switch case 不能直接用于对象的状态判断的问题
        /// </summary>
        /// <param name="message"></param>

        private void HandleSdkMessage(SdkMessage message)
        {
            // Only login and logout matter; both are run synchronously on the UI thread, and any
            // other command is ignored.
            SdkCommand p = (SdkCommand)message.Command;

            switch (p)
            {
                case SdkCommand.ACC_LOGIN:

                    // When called from SwitchMessages the caller is already on the UI thread, so
                    // Invoke runs inline; from the plugin event it blocks the raising thread.
                    this.Dispatcher.Invoke(new Action(HandleLogin));
                    break;
                case SdkCommand.ACC_LOGOUT:
                    this.Dispatcher.Invoke(new Action(HandleLogout));
                    break;
                default:
                    break;
            }
        }

        #region 处理不同的消息

        /// <summary>
        /// 处理登录相关消息
        /// </summary>
        private void HandleLogin()
        {
            LogHelper.WriteLog(MethodBase.GetCurrentMethod().DeclaringType.Name + MethodBase.GetCurrentMethod().Name
        + "收到Login消息，重新刷新教材状态" + plugin.Instance.ToString());

            RefreshConstData(null, null);
        }

        /// <summary>
        /// 处理注销相关消息
        /// </summary>
        private void HandleLogout()
        {
            LogHelper.WriteLog(MethodBase.GetCurrentMethod().DeclaringType.Name + MethodBase.GetCurrentMethod().Name + "收到Logout消息:" + plugin.Instance.ToString());
            // Collection data is cleared with empty arguments before the list is reloaded for the
            // logged-out state.
            plugin.Instance.RefreshColDataPlugin("", "", "", "", "", "", "", "", false);
            RefreshConstData(null, null);
        }

        #endregion 处理不同的消息结束

        /// <summary>
        /// SDK接收消息方法
        /// </summary>
        private void Instance_OnMessageReceived(object sender, WinMessageArgs e)
        {
            // Blocks the raising thread until the raw text is handled on the UI thread.
            this.Dispatcher.Invoke(new Action<string>(SwitchMessages), e.Message);
        }

        private void SwitchMessages(string msg)
        {
            // Messages whose Command is null after parsing are ignored.
            SdkMessage message = SdkMessage.Parse(msg);
            if (message.Command != null)
            {
                this.HandleSdkMessage(message);
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 开始下载教材
        /// </summary>
        /// <param name="tbId">教材id</param>
        internal void TextBookDownload(String tbId, int downType, bool isDownloadResource = true, List<ChaptersModel> lstChapter = null)
        {
            // Fire-and-forget: the method returns as soon as the task is scheduled, and nothing
            // here waits on or inspects the task.
            Task taskDown = Task.Factory.StartNew(delegate
            {
                plugin.Instance.TextbookDownloadPlugin(tbId, downType, isDownloadResource, lstChapter);
            });
        }

        internal void TextBookDownload2(String tbId, int downType, bool isDownloadResource = true)
        {

        }
        #endregion

        /// <summary>
        /// 排序列表
        /// </summary>
        public void SortTBList()
        {
            // Each book's Tag is reset to "0" and then set from the config key "<bookId>_opentime"
            // when one exists; for example, book "B1" reads "B1_opentime". The plugin then returns
            // the sorted list, which replaces TBLstAll. The displayed page changes only at the
            // next paging call.
            foreach (TransferTextbookModel item in MTBViewModel.TBLstAll)
            {
                item.Tag = "0";
                Config config = mTbDAOper.GetConfigByKey(item.TextBook.BookId + "_opentime");
                if (config != null)
                {
                    item.Tag = config.config_value;
                }


            }
                 
            MTBViewModel.TBLstAll = plugin.Instance.SortList(MTBViewModel.TBLstAll);
        }

        /// <summary>
        /// 更新列表按时间排序
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="strOpentime"></param>
        public void UpdateTbListOpentime(string tbId, string strOpentime)
        {
            // Unlike the other id lookups here, this match is case-sensitive; every matching book
            // gets the new open time in its Tag.
            foreach (TransferTextbookModel item in MTBViewModel.TBLstAll)
            {
                if (tbId == item.TextBook.BookId)
                {
                    item.Tag = strOpentime;
                }
            }
            // Re-sorted at once so keyword mode, which returns next, keeps the new order in
            // TBLstAll.
            MTBViewModel.TBLstAll = plugin.Instance.SortList(MTBViewModel.TBLstAll);
            //加载数据
            if (btnBack.Visibility == Visibility.Visible)
            {
                return;
            }
            // Outside keyword mode the list is reloaded from the data access layer, replacing the
            // list sorted just above.
            RefreshConstData(null, null);

        }
        #region 教材图片加载失败方法
        private void TBImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }
        #endregion
        [HandleProcessCorruptedStateExceptions]//这句话让C#可以处理CHECK_OR_PSROAD错误。
        [SecurityCritical]
        private void Dispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {

        }

        #region 得到收藏区书本包数据


        private void SysFDFBookMarkData(SdkMessage messaage)
        {
            // Only DATA_ADD reloads the list; other commands are ignored.
            SdkCommand command = (SdkCommand)messaage.Command;
            switch (command)
            {
                case SdkCommand.DATA_ADD:
                    RefreshConstData(null, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 教材列表中是否已有该教材
        /// </summary>
        /// <param name="bookid"></param>
        /// <returns></returns>
        public bool IsContainBookid(string bookid)
        {
            // Returns false when there is no list. The match ignores case under the current
            // culture, so "ab12" matches "AB12".
            if (mTBViewModel == null || mTBViewModel.TBLstAll == null)
            {
                return false;
            }
            return mTBViewModel.TBLstAll.Any(item => string.Compare(item.TextBook.BookId, bookid, StringComparison.CurrentCultureIgnoreCase) == 0);
        }
        #endregion
        #region 筛选教材方法

        /// <summary>
        /// 解除下拉选项的绑定
        /// </summary>
        private void RemoveComboxEvent()
        {
            // RemoveHandler matches by delegate target and method, so a new delegate detaches the
            // one that AddComboxEvent attached.
            comBoxXD.RemoveHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(ComBoxXD_SelectionChanged));
        }

        /// <summary>
        /// 绑定下拉选项
        /// </summary>
        private void AddComboxEvent()
        {
            comBoxXD.AddHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(ComBoxXD_SelectionChanged));
        }

        /// <summary>
        /// 选择下拉选项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComBoxXD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes no TextBox, so any typed keyword is dropped and only the combo filters apply.
            RefreshConstData(null, null);
        }

        /// <summary>
        /// 执行刷新方法
        /// </summary>
        private void Refresh()
        {
            RefreshConstData(null, null);
        }

        #endregion

        /// <summary>
        /// 对教材是否已下载进行判断
        /// </summary>
        /// <param name="bookid"></param>
        /// <returns>0:该教材正在下载，1:该教材之前已下载完成，2；该教材是首次下载</returns>
        public int CheckBookIsDownload(String bookid)
        {
            // Returns 2 when there is no list or the id is not in it, 1 when the book's
            // IsDownloadFinished is true, and 0 otherwise; the id match ignores case.
            if (mTBViewModel == null || mTBViewModel.TBLstAll == null)
            {
                return 2;
            }
            TransferTextbookModel tbModel = mTBViewModel.TBLstAll.FirstOrDefault(item => string.Compare(item.TextBook.BookId, bookid, StringComparison.CurrentCultureIgnoreCase) == 0);
            if (tbModel == null)
            {
                return 2;
            }
            return tbModel.TextBook.IsDownloadFinished ? 1 : 0;
        }

    }

}
