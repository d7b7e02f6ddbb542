/*
 * Runs a textbook reader session: login authenticates over HTTP against a host picked by order
 * type, logs into the SDK and hooks the reader's close event. openBook, on the reader's
 * dispatcher, opens a book that is fully downloaded or else starts a download through downBook.
 * SDK progress callbacks reach bookDownLoadFinashHandler, which updates the progress form and, at
 * 100, opens the book and reports its status. Download state lives in static volatile flags that
 * the static CancelDownload shares, and one lock serializes starting and cancelling.
 * CancelDownload reaches the reader through currentAction, which the constructor sets and login
 * completes.
 */
using SELMELIO.Threading;
using Newtonsoft.Json;
using IxneRix.action.httpserver;
using IxneRix.Common;
using IxneRix.constant;
using IxneRix.ui;
using IxneRix.utils;
using IxneRix.WeldedexApplication;
using lanvoto.core.View.TextBookReader;
using lanvoto.reader.View.Textbook;
using lanvoto.sdkContext;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace IxneRix.action
{
    public class WeldedexAction
    {
        /// <summary>
        /// 这个锁代表同时只能执行一个下载或取消
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// When AppConstants.CLIENT_ID equals this, the one-minute visibility timer and the
        /// login-time update run, and updateUserBookDownStatus skips its report.
        /// </summary>
        private const string PRODUCT_CLIENT_ID = "YOUR_PRODUCT_CLIENT_ID";

        /// <summary>
        /// Set by downBook after the SDK accepts a task and cleared on completion or cancel; while
        /// it is set, closing the book does not quit, changeUser is ignored and further downBook
        /// calls only show a wait message.
        /// </summary>
        public static volatile bool isDownLoadBooking = false;
        /// <summary>
        /// This class only reads it, to pick the wait text in downBook, and clears it together with
        /// isDownLoadBooking.
        /// </summary>
        public static volatile bool isCancelBooking = false;
        public static volatile bool Repeatlogin = false;
        /// <summary>
        /// Each constructor overwrites it, so the static CancelDownload always works on the most
        /// recently created instance.
        /// </summary>
        public static WeldedexAction currentAction = null;

        /// <summary>
        /// 当前下载的教材
        /// </summary>
        public static volatile string currentDownLoadBook = null;
        /// <summary>
        /// Shared message window that downBook reuses for wait notices and the completion handler
        /// hides.
        /// </summary>
        public Test test = new Test();
        /// <summary>
        /// Its Dispatcher marshals progress callbacks and DoSm, so one must exist before the SDK
        /// reports progress; openBook creates it lazily and downBook replaces it on every new
        /// download.
        /// </summary>
        private ProgressForm proc = null;

        private IAuditingStoreService auditingStoreService = new AuditingStoreService();

        private TextBookReader mTextBookReader = null;
        /// <summary>
        /// Id of the last book handed to the SDK, used by openBook to restore a minimized reader
        /// instead of opening again.
        /// </summary>
        private static string oldRequestOpenBook = string.Empty;

        public WeldedexAction()
        {
            // Lets owner visibility changes start or stop the timer in OwnerStateChange.
            SDKContext.Instance.SetOwnerVisibilityCallBack(OwnerStateChange);
            currentAction = this;
        }

        /// <summary>
        /// Requests the first page of five textbooks and writes the returned string as UTF-16 bytes
        /// (Encoding.Unicode, no byte order mark) to a fixed path, replacing any existing file.
        /// </summary>
        private void queryBookList()
        {
            string data = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 5, 1, "");
            FileStream fs = new FileStream("e:/renjiao-1.txt", FileMode.Create);

            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(data);
            fs.Write(bytes, 0, bytes.Length);
            fs.Flush();
            fs.Close();
        }

        System.Timers.Timer t = null;

        /// <summary>
        /// Runs on a timer thread, so the work is posted to the reader's dispatcher; the reader is
        /// closed only after the modal dialog is dismissed, and that close goes through
        /// MTextBookReader_OnCloseBook.
        /// </summary>
        public void closeReader(Object source, ElapsedEventArgs e)
        {
            BaseBookReader.Instance.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mTextBookReader.BookIsOpen())
                {
                    TryReadInfo tryReadInfo = new TryReadInfo();
                    tryReadInfo.ShowDialog();
                    mTextBookReader.Close();
                }
            }), null);
        }

        private void OwnerStateChange(Visibility state)
        {
            BaseBookReader.Instance.Dispatcher.BeginInvoke(new Action(() =>
            {
                App.Logger.Info(string.Format("OwnerStateChange {0}", state));
                try
                {
                    if (PRODUCT_CLIENT_ID.Equals(AppConstants.CLIENT_ID))
                    {
                        if (state == Visibility.Visible)
                        {
                            // 60 * 1000 ms is one minute; with AutoReset false the timer fires
                            // closeReader once.
                            t = new System.Timers.Timer(60 * 1000);
                            t.Elapsed += this.closeReader;
                            t.AutoReset = false;
                            t.Enabled = true;
                        }
                        else
                        {
                            // If no Visible notification came first, t is null and the empty catch
                            // below absorbs the exception.
                            t.Stop();
                        }
                    }
                }
                catch
                {
                }
            }), null);
        }

        /// <summary>
        /// 初始化登录
        /// </summary>
        public void login()
        {
            // Replaces the singleton when it is missing or of another reader type, so the cast
            // below yields a non-null reader.
            if (BaseBookReader.Instance == null || !(BaseBookReader.Instance is TextBookReader))
            {
                BaseBookReader.Instance = new TextBookReader();
            }
            try
            {
                mTextBookReader = BaseBookReader.Instance as TextBookReader;
                mTextBookReader.BeginInit();
                mTextBookReader.EndInit();
                // Removing before adding keeps repeated logins, as changeUser causes, from
                // attaching the handler twice; removing a handler that is not attached does
                // nothing.
                mTextBookReader.OnCloseBook -= MTextBookReader_OnCloseBook;
                mTextBookReader.OnCloseBook += MTextBookReader_OnCloseBook;
                //设置登录后的获得的签名和用户Id
                Dictionary<String, String> query = new Dictionary<string, string>()
                {
                    { "client_id", AppConstants.CLIENT_ID },
                    { "user_id", AppConstants.USER_ID }
                };

                string productHost = "";

                // The chosen host is joined directly to the path, so the configured value has to
                // end with a slash.
                if ("product".Equals(AppConstants.ORDER_TYPE))
                {
                    productHost = SELMELIO.SelvaRa.Common.ConfigHelper.GetConfigKeyValue("productHost");
                }
                else
                {
                    productHost = SELMELIO.SelvaRa.Common.ConfigHelper.GetConfigKeyValue("testHost");
                }
                string ret = SELMELIO.SelvaRa.Common.HttpHelper.HttpPost(productHost + "jxw-sdk-web/saas/auth/authorizeCode.json", query, 300000, "");
                DemoResultModel result = JsonConvert.DeserializeObject<DemoResultModel>(ret);
                // Only state "500110" counts as success; a null result from an empty reply still
                // throws, with empty brackets because of the null-conditional.
                if (result == null || result.State != "500110")
                {
                    throw new Exception("登录失败." + "[" + result?.State + "]");
                }
                DemoLoginModel data = result.LoginData;
                // The SDK login must return 0; any other code throws and lands in the catch below.
                int rid = SDKContext.Instance.Login(data.Code, data.UserId);

                if (rid != 0)
                {
                    throw new Exception(string.Format("登录失败.[{0}]", result));
                }
                if (PRODUCT_CLIENT_ID.Equals(AppConstants.CLIENT_ID))
                {
                    Dictionary<String, string> _ = new Dictionary<String, string>();
                    _.Add("userId", AppConstants.USER_ID);
                    // An ENV of "-2" skips the login-time update call.
                    if (!"-2".Equals(AppConstants.ENV))
                    {
                        HttpHelper0.Get(AppService.GetUpdateLoginTime(), _);
                    }
                    
                }

                App.Logger.Info("用户登录成功");
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex, "用户登录失败");
                string errorcode = DateTime.Now.ToYMDHMSCode();
                auditingStoreService.SaveAsync("userID:" + AppConstants.USER_ID + ",clientID:" + AppConstants.CLIENT_ID, "用户登录失败", ex, errorcode);
                MessageBox.Show(ex.Message);
                App.Quit("");
            }
        }

        private void MTextBookReader_OnMinimizeClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing the book ends the process unless a download is running, so a pending download
        /// can still finish and open its book.
        /// </summary>
        private void MTextBookReader_OnCloseBook(object sender, EventArgs e)
        {
            App.Logger.Info("book close");
            if (!isDownLoadBooking)
            {
                App.Quit("");
            }
        }

        /// <summary>
        /// 开启本地监听服务
        /// </summary>
        public void startHttpServer()
        {
            // Tries Setup up to ten times; after each HttpListenerException it runs kill.bat and
            // waits 30 ms; other exception types leave the method at once. The attempt label is 11
            // - n, so the first try (n = 10) logs 1.
            ServerHelper httpserver = new ServerHelper();
            int n = 10;
            while (n > 0)
            {
                try
                {
                    httpserver.Setup();
                    // start success//
                    break;
                }
                catch (HttpListenerException e)
                {
                    App.Logger.Error(e, string.Format("启动本地服务失败第 {0}", 11 - n));
                }
                try
                {
                    kill();
                    Thread.Sleep(30);
                }
                catch (Exception e)
                {
                    App.Logger.Error(e, "结束本地端口18888失败");
                }
                n--;
            }
            // n only reaches 0 when all ten attempts failed, since a successful Setup breaks out
            // with n still positive.
            if (n <= 0)
            {
                throw new Exception("本地18888端口被占用，教材服务不能启动");
            }
            App.Logger.Info("本地服务启动成功");
        }

        /// <summary>
        /// Runs kill.bat from the application folder with the configured listener port as its
        /// argument, without a window, and blocks until it exits.
        /// </summary>
        private void kill()
        {
            Process p = new Process();
            string batFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kill.bat");
            string port = SELMELIO.SelvaRa.Common.ConfigHelper.GetConfigKeyValue("httpListenerPort");
            ProcessStartInfo psi = new ProcessStartInfo(batFile, port);

            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            p.StartInfo = psi;

            p.Start();
            p.WaitForExit();
        }

        public void logout()
        {
            SDKContext.Instance.Logout();
        }

        /// <summary>
        /// 打开教材
        /// </summary>
        /// <param name="msg"></param>
        public void openBook(string msg, string resourceId, int pageNumber)
        {
            // Invoke is synchronous, so the caller waits for the whole open or download start;
            // book, resource and page go into AppConstants because DoSm and
            // updateUserBookDownStatus read them later, and a page of -1 means no start page.
            BaseBookReader.Instance.Dispatcher.Invoke(new Action(() =>
            {
                AppConstants.BOOK_ID = msg;
                AppConstants.RESOURCE_ID = resourceId;
                AppConstants.PAGE_NUMBER = pageNumber;

                if (isDownload(msg))
                {
                    try
                    {
                        if (proc == null)
                        {
                            proc = new ProgressForm();
                        }

                        // When this check returns true, the method returns without opening the
                        // book or updating oldRequestOpenBook.
                        if (BookResourceChecker.CheckTextBooksUpdateDoWorkSingle(msg))
                        {
                            return;
                        }

                        //防止重复点击只打开1次
                        string requestOpenBook = msg;
                        // Same id with a minimized reader only brings the window back; in any
                        // other state the SDK opens the book again, even for the same id.
                        if (oldRequestOpenBook == requestOpenBook && mTextBookReader != null && mTextBookReader.WindowState == WindowState.Minimized)
                        {
                            mTextBookReader.WindowState = WindowState.Maximized;
                            mTextBookReader.Activate();
                            App.Logger.Info(string.Format("mTextBookReader max size"));
                        }
                        else
                        {
                            oldRequestOpenBook = requestOpenBook;
                            if (AppConstants.PAGE_NUMBER != -1)
                            {
                                SDKContext.Instance.OpenBook(msg, AppConstants.PAGE_NUMBER, null);
                            }
                            else
                            {
                                SDKContext.Instance.OpenBook(msg, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Logger.Error(ex, "openBook");
                        string errorcode = DateTime.Now.ToYMDHMSCode();
                        auditingStoreService.SaveAsync("书的ID" + msg + "," + resourceId, "您的账户状态异常,请重新登录!", ex, errorcode);
                        MessageBox.Show(ex.Message);
                        App.Quit("");
                    }
                }
                else
                {
                    // Reached when the book is missing locally or below 100 percent.
                    downBook(msg);
                }
            }));
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        /// <param name="bookId"></param>
        public static Thread CancelDownload(string bookId)
        {
            var service = new AuditingStoreService();
            return ThreadEx.Run((ThreadStart)delegate
            {
                lock (_lock)
                {
                    if (!string.IsNullOrWhiteSpace(bookId) && isDownLoadBooking)
                    {
                        try
                        {
                            App.Logger.Info("取消下载教材 " + bookId + "");
                        }
                        catch (Exception ex)
                        {
                            App.Logger.Error(ex, "取消下载教材文件出错");
                            service.SaveAsync("书的ID" + bookId + "", "CancelDownload-取消下载教材文件出错", ex, "");
                        }
                        try
                        {
                            SDKContext.Instance.DeleteTextBook(bookId);
                            App.Logger.Info("删除下载教材 " + bookId + "");
                        }
                        catch (Exception ex)
                        {
                            App.Logger.Error(ex, "删除下载教材出错");
                            service.SaveAsync("书的ID" + bookId + "", "CancelDownload-删除下载教材出错", ex, "");
                        }
                    }
                    isDownLoadBooking = false;
                    isCancelBooking = false;

                    try
                    {
                        if (!currentAction.mTextBookReader.IsVisible)
                        {
                            App.Logger.Info("主窗口不存在了，退出");
                            App.Quit("");
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Logger.Error(ex, "主窗口不存在了，退出失败");
                        service.SaveAsync("书的ID" + bookId + "", "CancelDownload-主窗口不存在了，退出失败", ex, "");
                        App.Quit("");
                    }
                }
            });
        }

        /// <summary>
        /// Invoke is synchronous, so result is set before it is returned; it stays false until
        /// login has set the reader.
        /// </summary>
        public bool ShowBook()
        {
            App.Logger.Info("show book");
            bool result = false;
            BaseBookReader.Instance.Dispatcher.Invoke(new Action(() =>
            {
                if (mTextBookReader != null)
                {
                    App.Logger.Info(string.Format("show book window state {0}", mTextBookReader.WindowState));
                    mTextBookReader.Activate();
                    result = true;
                }
            }));
            return result;
        }

        /// <summary>
        /// 切换用户
        /// </summary>
        public void changeUser(string userId, string clientId)
        {
            // 切换用户
            if (!AppConstants.USER_ID.Equals(userId))
            {
                if (isDownLoadBooking)
                {
                    return;
                }
                AppConstants.USER_ID = userId;
                AppConstants.CLIENT_ID = clientId;
                SDKContext.Instance.ReInit(AppConstants.CLIENT_ID);
                login();
            }
        }

        /// <summary>
        /// True only if a local entry with this id has TransProgress of at least 100. When the list
        /// cannot be read, App.Quit is called and, should execution continue, list stays null so
        /// the result is false.
        /// </summary>
        public bool isDownload(String bookId)
        {
            List<SELMELIO.Models.TransferTextbookModel> list = null;
            try
            {
                list = SDKContext.Instance.GetLocalMyTextbookList();
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex, "您的账户状态异常,请重新登录!");
                string errorcode = DateTime.Now.ToYMDHMSCode();
                auditingStoreService.SaveAsync("书的ID" + bookId, "您的账户状态异常,请重新登录", ex, errorcode);
                MessageBox.Show(ex.Message);
                App.Quit("您的账户状态异常");
            }

            if (list == null || list.Count() == 0)
            {
                return false;
            }

            foreach (var item in list)
            {
                if (item.TextBookId.Equals(bookId))
                {
                    if (item.TransProgress >= 100)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Under the lock, a running download only shows a wait message; otherwise a task the SDK
        /// refuses shows a refusal, and an accepted task records the id, shows a fresh progress
        /// form and sets the flag.
        /// </summary>
        private void downBook(string bookId)
        {
            lock (_lock)
            {
                if (isDownLoadBooking)
                {
                    if (isCancelBooking)
                    {
                        test.setText("正在取消下载，请稍等...");
                    }
                    else
                    {
                        test.setText("请等待下载完成...");
                    }

                    test.Show();
                    return;
                }
                else
                {
                    if (!SDKContext.Instance.AddNewDownloadTask(bookId, 0, null, true))
                    {
                        // This local hides the field, so the refusal window is separate and the
                        // completion handler does not hide it.
                        Test test = new Test();
                        test.setText("没有权限下载");
                        test.Show();
                        return;
                    }
                    currentDownLoadBook = bookId;
                    proc = new ProgressForm();
                    proc.Show();
                    isDownLoadBooking = true;
                    return;
                }
            }

        }

        /// <summary>
        /// Runs on its own thread; after a one-second pause it opens the book at
        /// AppConstants.PAGE_NUMBER on the progress form's dispatcher and records the id as last
        /// opened.
        /// </summary>
        private void DoSm(object str)
        {
            Thread.Sleep(1000);
            proc.Dispatcher.Invoke(new Action(() =>
            {
                SDKContext.Instance.OpenBook(str.ToString(), AppConstants.PAGE_NUMBER, null);
                oldRequestOpenBook = str.ToString();
                App.Logger.Info(string.Format("DoSm {0}", oldRequestOpenBook));
            }));
        }


        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="transferTextbookModel"></param>
        public void bookDownLoadFinashHandler(SELMELIO.Models.TransferTextbookModel transferTextbookModel)
        {
            proc.Dispatcher.Invoke(new Action(() =>
            {
                if (transferTextbookModel.TransProgress == 100)
                {
                    isDownLoadBooking = false;
                    isCancelBooking = false;
                    proc.Hide();
                    test.Hide();
                    if (AppConstants.PAGE_NUMBER != -1)
                    {
                        // With a start page the open is deferred by DoSm's one-second delay on a
                        // separate thread; without one the book opens at once.
                        new System.Threading.Thread(new ParameterizedThreadStart(DoSm)).Start(transferTextbookModel.TextBookId);
                    }
                    else
                    {
                        int openResult = SDKContext.Instance.OpenBook(transferTextbookModel.TextBookId, null);
                        App.Logger.Info(string.Format("open book reuslt {0}, {1}", openResult, transferTextbookModel.TextBookId));
                        oldRequestOpenBook = transferTextbookModel.TextBookId;
                    }
                    updateUserBookDownStatus();
                }
                else
                {
                    if (!proc.isClose)
                    {
                        proc.progressBar1.Visibility = Visibility.Visible;
                        proc.info.Content = "[" + transferTextbookModel.Name.Trim() + "]下载" + transferTextbookModel.TransProgress + "%";
                        proc.AddProgress(transferTextbookModel.TransProgress);
                    }
                }
            }));
        }

        /// <summary>
        /// 更新平台教材下载状态
        /// </summary>
        private void updateUserBookDownStatus()
        {
            try
            {
                Dictionary<String, Object> data = new Dictionary<String, Object>();
                data.Add("bookId", AppConstants.RESOURCE_ID);
                data.Add("userId", AppConstants.USER_ID_WELDEDEX);
                data.Add("downloadFlag", 1);

                string headUrl = null;

                if (!PRODUCT_CLIENT_ID.Equals(AppConstants.CLIENT_ID))
                {
                    if (!"-2".Equals(AppConstants.ENV))
                    {
                        headUrl = AppService.AddBookStatusUrl();
                        HttpHelper0.postJson(headUrl, data);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Logger.Error(ex, "updateUserBookDownStatus 更新平台教材状态失败");
                auditingStoreService.SaveAsync("", "updateUserBookDownStatus 更新平台教材状态失败", ex, "");
            }
        }
    }
}
