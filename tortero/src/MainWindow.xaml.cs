/*
 * Drives a main window that switches between an embedded Chromium browser, a login control, a
 * bookshelf, a bookshop panel and a test panel by setting each one's Visibility. A successful SDK
 * login shows the bookshelf, then fetches the textbook list, stamps it with an order id and posts
 * it as JSON to a local HTTP service. On Loaded the window sets up a shared TextBookReader and
 * gives it callbacks into the bookshelf and into the window's own visibility. On Closing it queues
 * the closing of any open book. DownloadTestHandler lets the user pick a save path for each
 * browser download and logs progress to the console.
 */
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using Newtonsoft.Json;
using lanvoto.core.View.TextBookReader;
using lanvoto.reader.View.Textbook;
using lanvoto.sdkContext;
using IxneRix.utils;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace IxneRix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 电子课本阅读器
        /// </summary>
        TextBookReader mTextBookReader = null;

        /// <summary>
        /// Chromium control created in the constructor and hosted in wfhMainBrowser; popups it
        /// raises are loaded into its own main frame.
        /// </summary>
        CefWebBrowser cefBrowser;
        DownloadTestHandler cefWebClientDownloadHandler;
        /// <summary>
        /// 构造方法
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Registers this instance as the application's main window so code that reads
            // Application.Current.MainWindow finds it; Loaded sets it again.
            Application.Current.MainWindow = this;
            loginCtrl.OnLoginClick += LoginCtrl_OnLoginClick;
            loginCtrl.OnLogoutClick += LoginCtrl_OnLogoutClick;
            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;
            //初始化下载浏览器
            cefBrowser = new CefWebBrowser();
            cefBrowser.BeforePopup += CefBrowser_BeforePopup;
            // CefWebBrowser is a Windows Forms control, so it has to sit inside the
            // WindowsFormsHost rather than directly in the WPF tree.
            this.wfhMainBrowser.Child = cefBrowser;
            cefBrowser.StartUrl = "https://czpt.mypep.cn/download.html";//暂时先固定
            this.Closing += MainWindow_Closing1;
        }

        private void MainWindow_Closing1(object sender, CancelEventArgs e)
        {
        }

        private void CefBrowser_LoadEnd(object sender, LoadEndEventArgs e)
        {

        }

        private void CefBrowser_LoadingStateChange(object sender, LoadingStateChangeEventArgs e)
        {

        }
        /// <summary>
        /// open new url
        /// </summary>
        private void CefBrowser_BeforePopup(object sender, BeforePopupEventArgs e)
        {
            // Loads the popup's target URL in the existing main frame, and setting Handled
            // suppresses the separate popup window.
            cefBrowser.Browser.GetMainFrame().LoadUrl(e.TargetUrl);
            e.Handled = true;
        }

        #region 窗体通用事件方法
        /// <summary>
        /// 主窗体关闭之前触发的事件
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">传入的加载状态信息</param>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            //关闭当前打开的电子课本界面
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // BeginInvoke queues this to run after the Closing handler returns. Any exception
                // is swallowed, including the one raised when Loaded never ran and mTextBookReader
                // is still null.
                try
                {
                    if (mTextBookReader.BookIsOpen())
                    {
                        mTextBookReader.CloseBook(true);
                    }
                }
                catch
                {
                }
            }));
        }

        /// <summary>
        /// 窗口加载处理事件
        /// </summary>
        /// <param name="sender">触发方</param>
        /// <param name="e">事件参数</param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The bookshelf's "add textbook" action is routed to BtnAddTextBook_Click, which
            // checks the network before opening the bookshop.
            booksShelf.OnAddTextbook = BtnAddTextBook_Click;
            //实例化阅读器
            if (BaseBookReader.Instance == null || !(BaseBookReader.Instance is TextBookReader))
            {
                BaseBookReader.Instance = new TextBookReader();
            }
            mTextBookReader = BaseBookReader.Instance as TextBookReader;
            // BeginInit and EndInit are called back to back, with no properties set between them.
            mTextBookReader.BeginInit();
            mTextBookReader.EndInit();

            Application.Current.MainWindow = this;
            // These callbacks let the reader re-sort the bookshelf, update a book's open time and
            // hide or show this window, for example while a book is displayed.
            mTextBookReader.SortMyTextBookCallBack = booksShelf.SortTBList;
            mTextBookReader.UpdateMyTextBookOpenTimeCallBack = booksShelf.UpdateTbListOpentime;
            mTextBookReader.SetOwnerVisibilityCallBack = SetMainWinVisibility;
            mTextBookReader.InitNotDownloadResPop(mTextBookReader.ResNotDownloadPop);
        }
        #endregion

        /// <summary>
        /// 书城加载完成事件回调函数
        /// </summary>
        /// <param name="sender">事件发起者</param>
        /// <param name="e">事件参数</param>
        private void BookShopTest_Loaded(object sender, RoutedEventArgs e)
        {
            booksShelf.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 按钮【添加教材】点击事件处理
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="e">触发参数</param>
        private void BtnAddTextBook_Click(object sender, EventArgs e)
        {
            //检查网络
            if (!CommonParamter.Instance.GetInternetState)
            {
                // Shows the message owned by this window and centered on it, then stops without
                // opening the bookshop.
                CustomMessageBox.Info("当前网络服务状态出现问题，请稍后尝试!", "确定", "", this, WindowStartupLocation.CenterOwner);
                return;
            }
            // Null sender and args are passed because btnBookShop_Click only changes panel
            // visibilities and ignores both.
            this.btnBookShop_Click(null, null);
        }

        /// <summary>
        /// 设置主窗口是否可见
        /// </summary>
        /// <param name="state"></param>
        private void SetMainWinVisibility(Visibility state)
        {
            // Marshals onto the UI thread so the reader can call this callback from any thread.
            // Invoke waits until the visibility is applied, and any exception is logged instead of
            // reaching the caller.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    this.Visibility = state;
                    if (state == Visibility.Visible)
                    {
                        //激活窗口
                        Activate();
                    }
                }
                catch (Exception ex)
                {
                    SELMELIO.Logs.LogHelper.Instance.Error(ex);
                }
            }), null);
        }

        // 退出sdk
        private void LoginCtrl_OnLogoutClick(object sender, DemoLoginEventArgs e)
        {
            SDKContext.Instance.Logout();
        }
        // 登录sdk
        private void LoginCtrl_OnLoginClick(object sender, DemoLoginEventArgs e)
        {
            // Login returns 0 on success; any other value is shown to the user as an error code,
            // and the panels stay unchanged.
            int result = SDKContext.Instance.Login(e.LoginData.Code, e.LoginData.UserId);
            if (result != 0)
            {
                //登陆失败处理

                MessageBox.Show(string.Format("登录失败.[{0}]", result));
                return;
            }

            //登陆成功处理
            testP2P.Visibility = Visibility.Hidden;
            wfhMainBrowser.Visibility = Visibility.Hidden;
            // The bookshelf takes the window's current visibility instead of a fixed Visible.
            this.booksShelf.Visibility = this.Visibility;
            loginCtrl.Visibility = Visibility.Hidden;
            bookShopTest.Visibility = Visibility.Hidden;

            // Runs synchronously on the UI thread right after the panels switch, so the window
            // waits for the list fetch and the post.
            SyncDataToCloud();

        }

        /// <summary>
        /// 数据同步到云
        /// </summary>
        private void SyncDataToCloud()
        {
            // The SDK returns the textbook list as a JSON string, which is deserialized into
            // LANTEVANOrderBook.
            string books = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, "");
            LANTEVANOrderBook bookInfo = JsonConvert.DeserializeObject<LANTEVANOrderBook>(books);
            // Nothing is sent when the JSON yields no object or the object has no Data.
            if (bookInfo == null || bookInfo.Data == null)
            {
                return;
            }
            MessageBox.Show(bookInfo.Data.list.Count.ToString());

            // OrderId is set from AppConstants.ORDER_NO before the whole object is serialized
            // again and posted.
            bookInfo.OrderId = AppConstants.ORDER_NO;
            string jsonData = JsonConvert.SerializeObject(bookInfo);
            // The return value of the post is not read, so a failed upload is not reported here.
            HttpHelper0.PostJson("http://localhost:18500/api/v1/lantevanOrder/necipub/addUpdateLantevanBook", jsonData);
        }

        //初始化
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Each panel switch sets every panel's Visibility so that one is shown.
            // btnBookShop_Click leaves testP2P as it was, and btnbookcenterTest_Click leaves
            // wfhMainBrowser as it was.
            testP2P.Visibility = Visibility.Hidden;
            wfhMainBrowser.Visibility = Visibility.Hidden;
            bookShopTest.Visibility = Visibility.Hidden;
            loginCtrl.Visibility = Visibility.Visible;
            booksShelf.Visibility = Visibility.Hidden;
        }
        //获取信息
        private void btnMyBookShelf_Click(object sender, RoutedEventArgs e)
        {
            testP2P.Visibility = Visibility.Hidden;
            wfhMainBrowser.Visibility = Visibility.Hidden;
            bookShopTest.Visibility = Visibility.Hidden;
            booksShelf.Visibility = this.Visibility;
            loginCtrl.Visibility = Visibility.Hidden;
        }
        //打开书城
        private void btnBookShop_Click(object sender, RoutedEventArgs e)
        {
            wfhMainBrowser.Visibility = Visibility.Hidden;
            bookShopTest.Visibility = Visibility.Visible;
            booksShelf.Visibility = Visibility.Hidden;
            loginCtrl.Visibility = Visibility.Hidden;
        }
        //打开书籍
        private void btnOpenBook_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnbookcenterTest_Click(object sender, RoutedEventArgs e)
        {
            testP2P.Visibility = Visibility.Hidden;
            booksShelf.Visibility = Visibility.Hidden;
            loginCtrl.Visibility = Visibility.Hidden;
            bookShopTest.Visibility = Visibility.Visible;
        }

        private void btn_openTest_Click(object sender, RoutedEventArgs e)
        {
            // Show is non-modal, so the test window and this window stay usable together.
            TestWindow ts = new TestWindow();
            ts.Show();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens a fixed book id through the SDK with this window as owner; any exception
                // is shown in full in a message box.
                SDKContext.Instance.OpenBook("1211001102161", 3, this);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }



        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            testP2P.Visibility = Visibility.Hidden;
            // Shows only the embedded browser, which loads the start URL set in the constructor.
            wfhMainBrowser.Visibility = Visibility.Visible;
            bookShopTest.Visibility = Visibility.Hidden;
            booksShelf.Visibility = Visibility.Hidden;
            loginCtrl.Visibility = Visibility.Hidden;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Shows only the testP2P panel.
            testP2P.Visibility = Visibility.Visible;
            wfhMainBrowser.Visibility = Visibility.Hidden;
            bookShopTest.Visibility = Visibility.Hidden;
            booksShelf.Visibility = Visibility.Hidden;
            loginCtrl.Visibility = Visibility.Hidden;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {

        }
    }



    /// <summary>
    /// CEF download handler that asks the user for a save path before each download and writes
    /// progress lines to the console.
    /// </summary>
    internal class DownloadTestHandler : CefDownloadHandler
    {
        private readonly CefWebBrowser _core;
        /// <summary>
        /// Captures the SynchronizationContext of the constructing thread, which is null when that
        /// thread has none.
        /// </summary>
        private SynchronizationContext m_SyncContext = null;

        public bool cancel = false;

        public DownloadTestHandler(CefWebBrowser core)
        {
            _core = core;
            this.m_SyncContext = SynchronizationContext.Current;
        }

        protected override void OnBeforeDownload(
            CefBrowser browser,
            CefDownloadItem downloadItem,
            string suggestedName,
            CefBeforeDownloadCallback callback)
        {
            // Stays empty when the user cancels the dialog, and an empty path means Continue is
            // never called.
            string tempPath = string.Empty;
            var sfd = new System.Windows.Forms.SaveFileDialog();
            // GetExtension keeps the leading dot. For "notes.pdf" it gives ".pdf", which is
            // trimmed to "pdf", and the filter becomes "pdf files(*.pdf)|*.pdf".
            string extetion = Path.GetExtension(suggestedName);
            Console.WriteLine(string.Format("当前URL：{0} {1} 名称：{2} 总大小：{3}",
                downloadItem.Url,
                downloadItem.OriginalUrl,
                suggestedName, downloadItem.TotalBytes));
            if (!String.IsNullOrEmpty(extetion))
            {
                if (extetion.StartsWith("."))
                {
                    extetion = extetion.Substring(1);
                }
                // Trimming the dot can leave an empty string, so it is checked again before the
                // dialog's extension and filter are set.
                if (!String.IsNullOrEmpty(extetion))
                {
                    sfd.DefaultExt = extetion;
                    sfd.AddExtension = true;
                    string filter = extetion + " files(*." + extetion + ")|*." + extetion;
                    sfd.Filter = filter;
                }
            }

            // RestoreDirectory puts the process's current directory back after the dialog closes.
            sfd.RestoreDirectory = true;
            sfd.Title = "文件下载";

            sfd.FileName = suggestedName;
            //选择文件夹 确定按钮
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tempPath = sfd.FileName;
            }


            // The callback is disposed whether or not a path was chosen. showDialog is false
            // because the path has already been picked here.
            using (callback)
            {
                if (!String.IsNullOrEmpty(tempPath))
                {
                    callback.Continue(tempPath, showDialog: false);
                }
            }

            base.OnBeforeDownload(browser, downloadItem, suggestedName, callback);
        }

        protected override void OnDownloadUpdated(
            CefBrowser browser,
            CefDownloadItem downloadItem,
            CefDownloadItemCallback callback)
        {
            // Called for each progress update; only the percentage and the speed are logged.
            Console.WriteLine(string.Format("当前进度：{0} 速度：{1}",
                downloadItem.PercentComplete,
                downloadItem.CurrentSpeed));
            base.OnDownloadUpdated(browser, downloadItem, callback);
        }
    }
}
