/*
 * The main window hosts a Chromium browser, a login control, a bookshelf, a bookshop panel and a
 * P2P test panel, and its click handlers switch among them by setting each panel's Visibility. On
 * load it makes sure the shared BaseBookReader.Instance is a TextBookReader, initializes it, and
 * wires callbacks so the reader can sort and timestamp the bookshelf list and hide or show this
 * window. A successful SDK login shows the bookshelf, then posts the user's textbook list as JSON,
 * tagged with an order number, to a local HTTP endpoint. Closing the window asks the reader to
 * close any open book. Popups are loaded in the browser's own main frame, and a CefGlue download
 * handler asks where to save each file and logs its progress.
 */
using lanvoto.books.View;
using lanvoto.core.View.TextBookReader;
using lanvoto.reader.View.Textbook;
using lanvoto.sdkContext;
using System.Windows;
using System.Windows.Controls;

using System;
using System.Collections.Generic;
using System.Threading;

using Xilium.CefGlue.WindowsForms;
using Xilium.CefGlue;
using System.IO;
using System.ComponentModel;

namespace IxneRix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared reader taken from BaseBookReader.Instance in MainWindow_Loaded; it stays null
        /// until Loaded has run.
        /// </summary>
        private TextBookReader mTextBookReader;

        private CefWebBrowser cefBrowser;

        private DownloadTestHandler cefWebClientDownloadHandler;

        public MainWindow()
        {
            InitializeComponent();

            Application.Current.MainWindow = this;   //设置主窗口 打开小窗体需要
            this.loginCtrl.OnLoginClick += this.LoginCtrl_OnLoginClick;
            this.loginCtrl.OnLogoutClick += this.LoginCtrl_OnLogoutClick;

            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;

            // CefWebBrowser is a Windows Forms control, so it is created in code and placed in
            // wfhMainBrowser through its Child property rather than declared in XAML.
            cefBrowser = new CefWebBrowser();
            cefBrowser.BeforePopup += CefBrowser_BeforePopup;

            this.wfhMainBrowser.Child = cefBrowser;
            cefBrowser.StartUrl = "https://downloads.example/download.html";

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

        void CefBrowser_BeforePopup(object sender, BeforePopupEventArgs e)
        {
            // The popup's target URL replaces the current page in the main frame; setting Handled
            // to true stops a separate popup window from opening.
            cefBrowser.Browser.GetMainFrame().LoadUrl(e.TargetUrl);
            e.Handled = true;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The cleanup is queued with BeginInvoke, so it runs after this handler returns. The
            // empty catch swallows every failure, including mTextBookReader still being null when
            // Loaded never ran.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    //如果阅读器已经打开
                    if (mTextBookReader.BookIsOpen())
                    {
                        //关闭 并清除缓存数据
                        mTextBookReader.CloseBook(true);
                    }
                }
                catch
                {

                }
            }));


        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //初始书城上架处理
            this.booksShelf.OnAddTextbook = new EventHandler(BtnAddTextBook_Click);
            // An existing TextBookReader singleton is reused; null or any other BaseBookReader
            // subtype is replaced, so the as-cast below cannot yield null.
            if (BaseBookReader.Instance == null || !(BaseBookReader.Instance is TextBookReader))
            {
                BaseBookReader.Instance = (BaseBookReader)new TextBookReader();
            }
            this.mTextBookReader = BaseBookReader.Instance as TextBookReader;

            // BeginInit is followed directly by EndInit, which completes initialization with no
            // property changes in between.
            mTextBookReader.BeginInit();
            mTextBookReader.EndInit();

            //使用指定的应用程序的Current属性
            //检索与当前线程关联的应用程序对象。
            Application.Current.MainWindow = this;   //设置主窗口 打开小窗体需要

            // These delegates let the reader update the bookshelf list and this window's
            // visibility without holding references to either control.
            mTextBookReader.SortMyTextBookCallBack = new SortMyTextBook(this.booksShelf.SortTBList);
            mTextBookReader.UpdateMyTextBookOpenTimeCallBack = new UpdateMyTextBookOpenTime(this.booksShelf.UpdateTbListOpentime);
            this.mTextBookReader.SetOwnerVisibilityCallBack = new SetOwnerVisibility(this.SetMainWinVisibility);

            // The reader's own ResNotDownloadPop is handed back to it to set up the popup.
            mTextBookReader.InitNotDownloadResPop(mTextBookReader.ResNotDownloadPop);
        }

        private void BookShopTest_Loaded(object sender, RoutedEventArgs e)
        {
            this.booksShelf.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 上架
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAddTextBook_Click(object sender, EventArgs e)
        {
            // Adding a textbook needs the network: when offline, a message box owned by this
            // window is shown and nothing else happens. Otherwise it switches to the bookshop
            // panel through btnBookShop_Click, whose arguments are never read, so passing null is
            // harmless.
            if (!SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.GetInternetState)
            {
                SELMELIO.Windows.CustomMessageBox.Info("当前网络服务状态出现问题，请稍后尝试!", "确定", "", this);
                return;
            }

            btnBookShop_Click(null, null);
        }


        /// <summary>
        /// 设置当前窗体的显示
        /// </summary>
        /// <param name="state"></param>
        private void SetMainWinVisibility(Visibility state)
        {
            // Invoke runs the change on the UI thread and blocks the caller until it is done, so
            // the reader's callback works whichever thread it calls from. Activate is called only
            // when showing, to bring the window to the front. Errors are logged, not rethrown.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    this.Visibility = state;
                    if (state == Visibility.Visible)
                    {
                        this.Activate();
                    }
                }
                catch (Exception ex)
                {
                    SELMELIO.Logs.LogHelper.Instance.Error(ex);
                }
            }));
        }

        private void LoginCtrl_OnLogoutClick(object sender, DemoLoginEventArgs e)
        {
            SDKContext.Instance.Logout();
        }

        private void LoginCtrl_OnLoginClick(object sender, DemoLoginEventArgs e)
        {
            // Login returns an error code where 0 means success; any other value shows the code
            // and leaves every panel as it was.
            int errno = SDKContext.Instance.Login(e.LoginData.Code, e.LoginData.UserId);

            if (errno != 0)
            {
                MessageBox.Show(string.Format("登录失败.[{0}]", errno));
                return;
            }

            this.testP2P.Visibility = System.Windows.Visibility.Collapsed;
            this.wfhMainBrowser.Visibility = System.Windows.Visibility.Collapsed;
            // The bookshelf copies the window's own Visibility instead of Visible, so it stays
            // hidden while the window is hidden.
            this.booksShelf.Visibility = this.Visibility;
            this.loginCtrl.Visibility = System.Windows.Visibility.Collapsed;

            this.bookShopTest.Visibility = Visibility.Collapsed;
            // The cloud sync runs synchronously on the UI thread after the panels have been
            // switched.
            SyncDataToCloud();
        }
        private void SyncDataToCloud()
        {
            //取我的书架数据
            var list = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, "");
            // GetTextbookList returns a JSON string. A null result or a response without data ends
            // the sync quietly with nothing posted.
            LANTEVANOrderBook lanteVanOrderBook = Newtonsoft.Json.JsonConvert.DeserializeObject<LANTEVANOrderBook>(list);
            if (lanteVanOrderBook == null || lanteVanOrderBook.Data == null)
            {
                return;
            }
            MessageBox.Show( lanteVanOrderBook.Data.list.Count.ToString() ?? "");
            //公司平台需要的JSON参数jsonData 
            lanteVanOrderBook.OrderId = AppConstants.ORDER_NO;
            // OrderId is set on the deserialized response, so the posted JSON is that response
            // with orderId added. Only members mapped by JsonProperty are written, because
            // Newtonsoft drops unmapped fields when it deserializes.
            var jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(lanteVanOrderBook);
            IxneRix.utils.HttpHelper0.PostJson(
               "http://localhost:18500/api/v1/lantevanOrder/necipub/addUpdateLantevanBook", jsonData);

        }

        /// <summary>
        /// Shows only the login control.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            this.testP2P.Visibility = System.Windows.Visibility.Collapsed;
            this.wfhMainBrowser.Visibility = System.Windows.Visibility.Collapsed;
            this.bookShopTest.Visibility = Visibility.Collapsed;
            this.loginCtrl.Visibility = System.Windows.Visibility.Visible;
            this.booksShelf.Visibility = Visibility.Collapsed;
        }



        private void btnMyBookShelf_Click(object sender, RoutedEventArgs e)
        {
            this.testP2P.Visibility = System.Windows.Visibility.Collapsed;
            this.wfhMainBrowser.Visibility = System.Windows.Visibility.Collapsed;
            this.bookShopTest.Visibility = Visibility.Collapsed;
            // As after login, the bookshelf copies the window's Visibility.
            this.booksShelf.Visibility = this.Visibility;

            this.loginCtrl.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Unlike the other view switches, this one leaves testP2P unchanged.
        /// </summary>
        private void btnBookShop_Click(object sender, RoutedEventArgs e)
        {
            this.wfhMainBrowser.Visibility = System.Windows.Visibility.Collapsed;
            this.bookShopTest.Visibility = Visibility.Visible;
            this.booksShelf.Visibility = Visibility.Collapsed;
            this.loginCtrl.Visibility = System.Windows.Visibility.Collapsed;
        }


        #region private 打开书籍
        private void btnOpenBook_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Leaves wfhMainBrowser unchanged.
        /// </summary>
        private void btnbookcenterTest_Click(object sender, RoutedEventArgs e)
        {
            this.testP2P.Visibility = System.Windows.Visibility.Collapsed;
            this.booksShelf.Visibility = Visibility.Collapsed;
            this.loginCtrl.Visibility = System.Windows.Visibility.Collapsed;
            this.bookShopTest.Visibility = Visibility.Visible;
        }
        private void btn_openTest_Click(object sender, RoutedEventArgs e)
        {
            TestWindow test = new TestWindow();
            test.Show();
        }

        /// <summary>
        /// P2P新接口测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens a fixed book id through the SDK with this window as owner. Only exceptions
                // are reported; the returned code is not checked.
                int errno = SDKContext.Instance.OpenBook("1211001102161", 3, this);
            }
            catch (Exception ev)
            {
                MessageBox.Show(ev.ToString());
            }


        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {   
            // Shows only the embedded browser.
            this.testP2P.Visibility = System.Windows.Visibility.Collapsed;
            this.wfhMainBrowser.Visibility = System.Windows.Visibility.Visible;
            this.bookShopTest.Visibility = Visibility.Collapsed;
            this.booksShelf.Visibility = Visibility.Collapsed;
            this.loginCtrl.Visibility = System.Windows.Visibility.Collapsed;
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Shows only the P2P test panel.
            this.testP2P.Visibility = System.Windows.Visibility.Visible;
            this.wfhMainBrowser.Visibility = System.Windows.Visibility.Collapsed;
            this.bookShopTest.Visibility = Visibility.Collapsed;
            this.booksShelf.Visibility = Visibility.Collapsed;

            this.loginCtrl.Visibility = System.Windows.Visibility.Collapsed;
        }


        #region 测试方法调用

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
        }
        #endregion


    }

    /// <summary>
    /// CefGlue download handler that asks the user for a save path before each download starts and
    /// writes progress to the console.
    /// </summary>
    class DownloadTestHandler : CefDownloadHandler
    {
        private readonly CefWebBrowser _core;
        public bool cancel;

        /// <summary>
        /// Captured from the thread that constructs the handler; it is null when that thread has no
        /// synchronization context.
        /// </summary>
        private System.Threading.SynchronizationContext m_SyncContext = null;

        public DownloadTestHandler(CefWebBrowser core)
        {
            this._core = core;
            m_SyncContext = System.Threading.SynchronizationContext.Current;
        }

        protected override void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
            string _FilePath = string.Empty;

            var saveFileDialog = new System.Windows.Forms.SaveFileDialog();

            // Example: suggestedName "report.pdf" gives ".pdf", stripped to "pdf", producing the
            // filter "pdf files(*.pdf)|*.pdf". A name with no extension gives an empty ext, and
            // the dialog gets no filter or default extension.
            string ext = Path.GetExtension(suggestedName);
            Console.WriteLine(string.Format("当前URL：{0} {1} 名称：{2} 总大小：{3}", downloadItem.Url, downloadItem.OriginalUrl, suggestedName, downloadItem.TotalBytes));

            if (!string.IsNullOrEmpty(ext))
            {
                if (ext.StartsWith("."))
                {
                    ext = ext.Substring(1);
                }
                // Checked again because stripping the dot could leave an empty string.
                if (!string.IsNullOrEmpty(ext))
                {

                    saveFileDialog.DefaultExt = ext;
                    saveFileDialog.AddExtension = true;
                    string Filter = ext + " files(*." + ext + ")|*." + ext;
                    saveFileDialog.Filter = Filter;
                }
            }
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = ("文件下载");
            saveFileDialog.FileName = suggestedName;

            // If the user cancels, _FilePath stays empty.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _FilePath = saveFileDialog.FileName;
            }

            // The callback is disposed in every case. Continue is called only when a path was
            // chosen, so a cancelled dialog means the download is never started. The false
            // argument tells CEF not to show its own dialog.
            using (callback)
            {
                if (!string.IsNullOrEmpty(_FilePath))
                {
                    callback.Continue(_FilePath, false);
                }
            }

            base.OnBeforeDownload(browser, downloadItem, suggestedName, callback);
        }

        protected override void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            // Called on every progress update. Each call logs the percentage and the current
            // speed.
            Console.WriteLine(string.Format("当前进度：{0} 速度：{1}", downloadItem.PercentComplete, downloadItem.CurrentSpeed));

            base.OnDownloadUpdated(browser, downloadItem, callback);
        }
    }

    /// <summary>
    /// Shape of the SDK textbook list response, which is also reused as the body posted to the sync
    /// endpoint.
    /// </summary>
    public class LANTEVANOrderBook
    {
        [Newtonsoft.Json.JsonProperty("orderId")]
        public string OrderId { get; set; }

        [Newtonsoft.Json.JsonProperty("errno")]
        public string Errno { get; set; }

        [Newtonsoft.Json.JsonProperty("data")]
        public LANTEVANBookDetail Data { get; set; }

        [Newtonsoft.Json.JsonProperty("errmsg")]
        public string Errmsg { get; set; }
    }

    /// <summary>
    /// Both total and list are kept as they arrive in the response; total stays a string.
    /// </summary>
    public class LANTEVANBookDetail
    {
        [Newtonsoft.Json.JsonProperty("total")]
        public string total { get; set; }

        [Newtonsoft.Json.JsonProperty("list")]
        public List<LANTEVANBook> list { get; set; }
    }

    /// <summary>
    /// Only the id of each book is kept, so it is the only book field the sync posts.
    /// </summary>
    public class LANTEVANBook
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }
    }
}
