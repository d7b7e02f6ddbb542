/*
 * Connects the SDK's textbook reader with a local HTTP server. The constructor registers SDK
 * callbacks for download progress, owner visibility and messages, starts the listener and stores
 * itself in currentAction. login fetches an authorization code over HTTP and passes it to the SDK
 * login, which must succeed before books can be downloaded. openBook opens a book at once when its
 * local copy is complete. Otherwise downBook starts a single download, guarded by _lock and the
 * static isDownLoadBooking flag, and shows a progress form. The progress callback updates that
 * form and, at 100 percent, opens the book and reports the download status.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using Newtonsoft.Json;
using lanvoto.core.View.TextBookReader;
using lanvoto.reader.View.Textbook;
using lanvoto.sdkContext;
using IxneRix.action.httpserver;
using IxneRix.ui;
using IxneRix.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
namespace IxneRix.action
{
    public class WeldedexAction
    {
        //当前的ZjyzAction
        public static WeldedexAction currentAction = null;
        /// <summary>
        /// Set by login to the singleton reader; closeReader calls it, so login must run before the
        /// close timer fires.
        /// </summary>
        private TextBookReader mTextBookReader;
        /// <summary>
        /// One-shot close timer, created only by OwnerStateChange when the owner becomes visible.
        /// </summary>
        private System.Timers.Timer t;
        /// <summary>
        /// Created by downBook. bookDownLoadFinashHandler and DoSm dispatch through its Dispatcher,
        /// so they depend on a download having started.
        /// </summary>
        private IxneRix.ui.ProgressForm proc = null;

        /// <summary>
        /// Makes downBook's check of isDownLoadBooking and its setting of that flag one atomic step
        /// across callers.
        /// </summary>
        private static Object _lock = new Object();

        /// <summary>
        /// Id of the book whose download task the SDK last accepted.
        /// </summary>
        public static volatile string currentDownLoadBook;

        /// <summary>
        /// True from an accepted download task until its progress reaches 100. While true it blocks
        /// new downloads and changeUser.
        /// </summary>
        public static volatile bool isDownLoadBooking = false;
        /// <summary>
        /// Only read here, to choose which waiting message downBook shows.
        /// </summary>
        public static volatile bool isCancelBooking = false;
        /// <summary>
        /// Raised by SetMessage on an authority error before the processes are killed.
        /// </summary>
        public static volatile bool Repeatlogin = false;

        /// <summary>
        /// The callbacks are registered before the server starts. If startHttpServer throws on its
        /// retry, currentAction is never set.
        /// </summary>
        public WeldedexAction()
        {
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(bookDownLoadFinashHandler);
            SDKContext.Instance.SetOwnerVisibilityCallBack(OwnerStateChange);
            SDKContext.Instance.SetNotificationMessageCallBack(SetMessage);
            startHttpServer();
            currentAction = this;
        }

        /// <summary>
        /// Acts only on AuthorityError; every other message kind is ignored. MessageBox.Show
        /// blocks, so the kill happens after the user dismisses the box.
        /// </summary>
        private void SetMessage(string tbId, string message, lanvoto.transfer.DownloadMsgEnum downloadMsgEnum)
        {
            if (downloadMsgEnum == lanvoto.transfer.DownloadMsgEnum.AuthorityError)
            {
                Repeatlogin = true;
                MessageBox.Show("您的账户状态异常,请重新登录!");
                KillProcess("weldedex");
            }
        }

        /// <summary>
        /// Compares the exact ProcessName, which excludes the file extension, and kills every
        /// match, which can include the current process.
        /// </summary>
        private void KillProcess(string processName)
        {
            System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process p in process)
            {
                if (p.ProcessName == processName)
                {
                    p.Kill();
                }
            }
        }

        private void queryBookList()
        {
            string list = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 5, 1);
            // Overwrites the file with the list encoded as UTF-16 (Encoding.Unicode).
            System.IO.FileStream aFile = new System.IO.FileStream("e:/welvalio-1.txt",System.IO.FileMode.Create);
            byte[] buf = System.Text.Encoding.Unicode.GetBytes(list);
            aFile.Write(buf, 0, buf.Length);
            aFile.Flush();
            aFile.Close();
        }

        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the work is posted to the reader's
        /// dispatcher to touch UI objects.
        /// </summary>
        public void closeReader(object source, ElapsedEventArgs e)
        {

            // 在UI线程中更新控件   
            BaseBookReader.Instance.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        // Only when a book is open: the dialog is modal, so Close runs only after
                        // the user dismisses TryReadInfo.
                        if (mTextBookReader.BookIsOpen())
                        {
                            TryReadInfo tryReadInfo = new TryReadInfo();
                            tryReadInfo.ShowDialog();
                            mTextBookReader.Close();
                        }
                    }
            ));
        }



        /// <summary>
        /// Applies only to one client id. Becoming Visible starts a one-shot 60-second timer that
        /// ends in closeReader; any other state stops the timer.
        /// </summary>
        private void OwnerStateChange(Visibility state)
        {
            BaseBookReader.Instance.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    delegate
                    {

                        // Any exception in this block is swallowed, so a visibility change never
                        // propagates an error.
                        try
                        {
                            if (AppConstants.CLIENT_ID.Equals("110000014"))
                            {
                                if (state == Visibility.Visible)
                                {
                                    t = new System.Timers.Timer(60000);   //实例化Timer类，设置间隔时间为60000毫秒（60秒）；   
                                    t.Elapsed += new System.Timers.ElapsedEventHandler(closeReader);  //到达时间的时候执行事件
                                    t.AutoReset = false;   //设置是执行一次（false）还是一直执行(true)；
                                    t.Enabled = true;     //是否执行System.Timers.Timer.Elapsed事件
                                }
                                else
                                {
                                    t.Stop();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }));
        }

        // 现在需要登录才能下载书，所以此登录放到从zjyz调用
        public void login()
        {

            // Guarantees the shared reader instance is a TextBookReader before casting, replacing
            // any other reader type.
            if (BaseBookReader.Instance == null ||
                  !(BaseBookReader.Instance is TextBookReader))
            {
                BaseBookReader.Instance = new TextBookReader();
            }

            mTextBookReader = BaseBookReader.Instance as TextBookReader;

            // The BeginInit/EndInit pair runs the WPF ISupportInitialize cycle on the reader.
            mTextBookReader.BeginInit();
            mTextBookReader.EndInit();


            var param = new Dictionary<string, string>();
            param["client_id"] = AppConstants.CLIENT_ID;
            param["user_id"] = AppConstants.USER_ID;

            string host = string.Empty;
            // The host comes from the "productHost" config key only when ORDER_TYPE is exactly
            // "product"; every other value uses "testHost".
            if ("product".Equals(AppConstants.ORDER_TYPE))
            {
                host = ConfigHelper.GetConfigKeyValue("productHost");
            }
            else
            {
               host =  ConfigHelper.GetConfigKeyValue("testHost");
            }
            // The path is appended directly, so the configured host must end with a separator.
            string url = host + "jxw-sdk-web/saas/auth/authorizeCode.json";
            string response = HttpHelper.HttpPost(url, param);

            DemoResultModel demoResultModel = JsonConvert.DeserializeObject<DemoResultModel>(response);
            // Only state "500110" counts as success. A null deserialization result also takes this
            // branch, and the null-conditional keeps the message building.
            if (demoResultModel == null || demoResultModel.State != "500110")
            {
                string tips = "登录失败.[" + demoResultModel?.State + "]";
                if ("501081".Equals(demoResultModel?.State))
                {
                    tips = "，登录失败，订单已过期";
                }
                if ("501082".Equals(demoResultModel?.State))
                {
                    tips = "，登录失败，用户已过期";
                }
                if("501098".Equals(demoResultModel?.State))
                {
                    tips = "，登录失败，渠道已过期";
                }
                // The box shows the raw state code, e.g. "登录失败.[501081]".
                System.Windows.MessageBox.Show("登录失败.[" + demoResultModel?.State + "]");
        }else
            {
                // The code and user id from the auth response go to the SDK login; any nonzero
                // return is treated as failure.
                DemoLoginModel model = demoResultModel.LoginData;
                int result = SDKContext.Instance.Login(model.Code, model.UserId);
                if (result != 0)
                {
                    System.Windows.MessageBox.Show(string.Format("登录失败.[{0}]", demoResultModel));
                }
                else
                {
                    // After a successful login, and only for this client id, a login-time endpoint
                    // chosen by ENV is called; ENV "-2" skips the call.
                    if ("110000014".Equals(AppConstants.CLIENT_ID))
                    {
                        var param1 = new Dictionary<string, string>();
                        param1.Add("userId", AppConstants.USER_ID);
                        string url1 = null;

                        if (!"-2".Equals(AppConstants.ENV))
                        {
                            if ("prod".Equals(AppConstants.ENV))
                            {
                                url1 = "http://www.partner-books.example/api/partner/api/v1/resource/user/updateLoginTime";
                            }
                            else if ("dev".Equals(AppConstants.ENV))
                            {
                                url1 = "http://203.0.113.10/api/partner/api/v1/resource/user/updateLoginTime";
                            }
                            else if ("test".Equals(AppConstants.ENV))
                            {
                                url1 = "http://203.0.113.10:8866/api/partner/api/v1/resource/user/updateLoginTime";
                            }
                            else if ("local".Equals(AppConstants.ENV))
                            {
                                url1 = "http://localhost:18800/api/v1/resource/user/updateLoginTime";
                            }
                            else if ("preprod".Equals(AppConstants.ENV))
                            {
                                url1 = "http://203.0.113.20/api/partner/api/v1/resource/user/updateLoginTime";
                            }

                            HttpHelper0.Get(url1, param1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If Setup throws HttpListenerException, kill runs and Setup is retried once; a second
        /// failure propagates to the constructor.
        /// </summary>
        public void startHttpServer()
        {
            ServerHelper server = new ServerHelper();
            try
            {
                server.Setup();
            }
            catch (System.Net.HttpListenerException)
            {
                kill();
                server.Setup();
            }
        }

        private void kill()
        {
            // Runs kill.bat from the working directory with the configured listener port as its
            // argument, without a window, and blocks until it exits.
            System.Diagnostics.Process proc = new System.Diagnostics.Process();

            string targetDir = "kill.bat";

            System.Diagnostics.ProcessStartInfo procStartInfo = new
              System.Diagnostics.ProcessStartInfo(targetDir, ConfigHelper.GetConfigKeyValue("httpListenerPort"));

            procStartInfo.CreateNoWindow = true;
            procStartInfo.UseShellExecute = false;
            procStartInfo.RedirectStandardOutput = true;

            proc.StartInfo = procStartInfo;

            proc.Start();
            proc.WaitForExit();
        }

        public void logout()
        {
            SDKContext.Instance.Logout();
        }

        //打开教材书
        public void openBook(String msg, String resourceId, int pageNumber)
        {
            //在UI线程中更新控件
            BaseBookReader.Instance.Dispatcher.Invoke(
                    new Action(
                        delegate
                        {
                            // These globals are read later: PAGE_NUMBER by DoSm and the progress
                            // handler, RESOURCE_ID by updateUserBookDownStatus.
                            AppConstants.BOOK_ID = msg;
                            AppConstants.RESOURCE_ID = resourceId;
                            AppConstants.PAGE_NUMBER = pageNumber;
                            if (isDownload(msg))
                            {
                                try
                                {
                                    // A page number of -1 means open without a target page.
                                    if (AppConstants.PAGE_NUMBER != -1)
                                        SDKContext.Instance.OpenBook(msg, AppConstants.PAGE_NUMBER);
                                    else SDKContext.Instance.OpenBook(msg);
                                }
                                catch (Exception)
                                {
                                    // Any exception from OpenBook is handled as an account-state
                                    // failure and ends the named processes.
                                    MessageBox.Show("您的账户状态异常,请重新登录!");
                                    KillProcess("weldedex");
                                }
                            }
                            else
                            {
                                //展示进度条完成下载
                                downBook(msg);
                            }
                        }
                    ));
        }


        //改变用户
        public void changeUser(String userId, String clientId)
        {
            // Does nothing when the user id is unchanged or a download is running. Otherwise the
            // SDK is reinitialized for the new client before logging in again.
            if (!AppConstants.USER_ID.Equals(userId))
            {
                if (!isDownLoadBooking)
                {
                    AppConstants.USER_ID = userId;
                    AppConstants.CLIENT_ID = clientId;
                    SDKContext.Instance.ReInit(AppConstants.CLIENT_ID);
                    login();
                }
            }
        }


        //若存在本地并且下载完成 则返回true
        public bool isDownload(String bookId)
        {
            // If fetching the list throws, the processes are killed; if execution continues, list
            // stays null and the method returns false.
            List<SELMELIO.Models.TransferTextbookModel> list = null;
            try
            {
                list = SDKContext.Instance.GetLocalMyTextbookList();
            }
            catch (Exception)
            {
                MessageBox.Show("您的账户状态异常,请重新登录!");
                KillProcess("weldedex");
            }
            if (list == null || list.Count() == 0)
            {
                return false;
            }
            foreach (SELMELIO.Models.TransferTextbookModel model in list)
            {
                // Needs an exact id match and progress of exactly 100, so a partial download of
                // the same book returns false.
                if (model.TextBookId.Equals(bookId) && model.TransProgress == 100)
                {
                    return true;
                }
            }
            return false;
        }

        //展示进度条完成下载
        private void downBook(String bookId)
        {
            lock (_lock)
            {
                if (!isDownLoadBooking)
                {
                    bool result = SDKContext.Instance.AddNewDownloadTask(bookId, 0);
                    // A false return means the SDK rejected the task; the flag stays clear and a
                    // permission message is shown.
                    if (!result)
                    {
                        Test msg = new Test();
                        msg.setText("没有权限下载");
                        msg.Show();
                    }
                    else
                    {
                        currentDownLoadBook = bookId;
                        //展示进度条  
                        proc = new ProgressForm();
                        proc.Show();
                        // Set while still holding the lock, so a concurrent call sees the download
                        // as running.
                        isDownLoadBooking = true;
                    }
                }
                else
                {
                    //需要提示：下载中不能打开书
                    Test msg = new Test();
                    // While a download is running, the caller gets a waiting message and no second
                    // task is started.
                    if (isCancelBooking)
                    {
                        msg.setText("正在取消下载，请稍等...");
                    }
                    else
                    {
                        msg.setText("等待下载完成...");
                    }
                    msg.Show();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread from the progress handler. It waits one second, then opens the
        /// book at the saved page on the progress form's dispatcher.
        /// </summary>
        private void DoSm(object str)
        {
            Thread.Sleep(1000);
            this.proc.Dispatcher.Invoke(
                   new Action(
                       delegate
                       {
                           SDKContext.Instance.OpenBook(str.ToString(), AppConstants.PAGE_NUMBER);
                       }
                   ));

        }

        //下载回调事件
        private void bookDownLoadFinashHandler(SELMELIO.Models.TransferTextbookModel transferTextbookModel)
        {
            //在UI线程中更新控件
            this.proc.Dispatcher.Invoke(
                     new Action(
                         delegate
                         {
                             // At 100 the flag is cleared and the form hidden first, so a new
                             // download may start before the book opens.
                             if (transferTextbookModel.TransProgress == 100)
                             {
                                 isDownLoadBooking = false;
                                 proc.Hide();

                                 if (AppConstants.PAGE_NUMBER != -1)
                                 {
                                     // When a target page was given, the open is deferred to DoSm
                                     // on a separate thread; otherwise the book opens right here.
                                     Thread t = new Thread(DoSm);
                                     t.Start(transferTextbookModel.TextBookId);
                                 }
                                 else
                                 {
                                     SDKContext.Instance.OpenBook(transferTextbookModel.TextBookId);
                                 }

                                 //完成后后台更新文件
                                 updateUserBookDownStatus();

                             }
                             else
                             {
                                 // Below 100, the bar updates only while the form is open; e.g.
                                 // progress 40 sets the label to "已完成40%" and passes 40 to
                                 // AddProgress.
                                 if (!proc.isClose)
                                 {
                                     proc.progressBar1.Visibility = Visibility.Visible;
                                     proc.info.Content = "已完成" + transferTextbookModel.TransProgress + "%";
                                     proc.AddProgress(transferTextbookModel.TransProgress);
                                 }
                             }
                         }));
        }

        /// <summary>
        /// Reports the downloaded book with RESOURCE_ID rather than the SDK book id, plus
        /// USER_ID_WELDEDEX and downloadFlag 1.
        /// </summary>
        private void updateUserBookDownStatus()
        {
            var param = new Dictionary<string, Object>();
            param.Add("bookId", AppConstants.RESOURCE_ID);
            param.Add("userId", AppConstants.USER_ID_WELDEDEX);
            param.Add("downloadFlag", 1);
            string url = null;

            // Skipped for the client id that login handles separately, and when ENV is "-2".
            if (!"110000014".Equals(AppConstants.CLIENT_ID))
            {
                if (!"-2".Equals(AppConstants.ENV))
                {
                    if ("prod".Equals(AppConstants.ENV))
                    {
                        url = "http://www.partner-books.example/api/course/api/v1/courseUserBook/elrazo/addUserBookStatus";
                    }
                    else if ("dev".Equals(AppConstants.ENV) || "local".Equals(AppConstants.ENV))
                    {
                        url = "http://203.0.113.10/api/course/api/v1/courseUserBook/elrazo/addUserBookStatus";
                    }
                    else if ("test".Equals(AppConstants.ENV))
                    {
                        url = "http://203.0.113.10:8866/api/course/api/v1/courseUserBook/elrazo/addUserBookStatus";
                    }
                    else if ("preprod".Equals(AppConstants.ENV))
                    {
                        url = "http://203.0.113.20/api/course/api/v1/courseUserBook/elrazo/addUserBookStatus";
                    }
                    // An ENV value matching none of the branches leaves url null, and no request
                    // is sent.
                    if (url != null)
                    {
                        HttpHelper0.postJson(url, param);
                    }
                }
            }
        }
    }
}
