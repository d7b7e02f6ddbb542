/*
 * Drives the reader's startup and a named-pipe command service around one shared SDK context. Run
 * parses the launch parameter into AppConstants, checks for updates, starts the pipe server, then
 * initializes the SDK, logs in and opens the requested book. Each pipe message is marshalled to
 * the UI thread and matched against open, book-info, export, import and exit commands, with export
 * and import running on background tasks. Progress callbacks, wired once in the constructor, go
 * through SendProgress to the pipe writer registered for that book. OpType decides whether SDK
 * download progress goes to the reading window or to the exporter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using System.IO.Pipes;
using IxneRix.Common;
using IxneRix.WeldedexApplication;
using Newtonsoft.Json;
using IxneRix.utils;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using lanvoto.sdkContext;
using IxneRix.constant;
using IxneRix.WeldedexModel;
using lanvoto.transfer;
using lanvoto.reader.View.Textbook;
using Microsoft.Win32;
using SELMELIO.OsInfo;
using SELMELIO.SelvaRa.Paramter;
using IxneRix.updater;

namespace IxneRix.action
{
    /// <summary>
    /// Kind of request last started. SetMessage and UpdateDownloadProgress branch on it, so an
    /// export request redirects later SDK download callbacks to the exporter until a book is opened
    /// again.
    /// </summary>
    public enum ReaderType
    {
        OpenBook,
        ExportBook,
        ImportBook
    }

    /// <summary>
    /// Kept as one shared Instance. Each construction runs InitConfig, which prefixes the host onto
    /// the URL constants again and subscribes the callbacks again.
    /// </summary>
    public class RunManager
    {
        /// <summary>
        /// 操作命令：（打开教材（兼容打开旧版），导出教材， 导入教材）
        /// </summary>
        public ReaderType OpType { get; set; }

        // 不经 App.Logger：管道服务不依赖 WPF 的 App 类
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Built during type initialization. A configuration error rethrown by InitConfig therefore
        /// fails the first use of RunManager.
        /// </summary>
        public static RunManager Instance = new RunManager();

        #region 导入导出
        /// <summary>
        /// Audit sink used on every failure path here. Where a fourth argument is a time-based
        /// code, the same code is shown to the user.
        /// </summary>
        AuditingStoreService auditingStoreService = new AuditingStoreService();
        /// <summary>
        /// 最后一次导出命令
        /// </summary>
        private ExportBookCmd LastExportCmd;
        /// <summary>
        /// Created in StartService; its Received event feeds Dispatch.
        /// </summary>
        PipeServerHelper pipeServer;
        /// <summary>
        /// 请求导出/导入的客户端管道（按教材ID），每个客户端只收到自己教材的进度
        /// </summary>
        Dictionary<string, StreamWriter> pipStreams = new Dictionary<string, StreamWriter>();
        /// <summary>
        /// Performs book info, download-and-export and import; its three progress events are
        /// subscribed in InitConfig.
        /// </summary>
        ReaderService newReader = new ReaderService();
        #endregion

        #region 记录变量
        /// <summary>
        /// 教材进度(导出和导入为-1——100)
        /// </summary>
        Dictionary<string, int> oldProgress = new Dictionary<string, int>();

        /// <summary>
        /// Static lock so one open request finishes resetting parameters, switching user and
        /// opening before the next begins.
        /// </summary>
        static object lockOpenBook = new object();
        /// <summary>
        /// 教材列表
        /// </summary>
        public List<TransferTextbookModel> MyTextbookList = new List<TransferTextbookModel>();
       
        public RunManager()
        {
            InitConfig();
        }

        /// <summary>
        /// 重置sdk参数
        /// </summary>
        /// <param name="param">参数</param>
        public void ResetSdkParam(string param)
        {
            // Segments are read by position after splitting on '/'. For example
            // "x//b1/u1/r1/e1/w1/c1/7" splits into nine parts, giving BOOK_ID b1, USER_ID u1,
            // RESOURCE_ID r1, ENV e1, USER_ID_WELDEDEX w1, CLIENT_ID c1 and PAGE_NUMBER 7. Fewer
            // than eight parts throws IndexOutOfRangeException after the earlier constants have
            // already been overwritten.
            string[] val = param.Split('/');
            //重置BookID
            AppConstants.BOOK_ID = val[2];

            //重置UserId
            AppConstants.USER_ID = val[3];
            //重置ResourceId
            AppConstants.RESOURCE_ID = val[4];

            //重置env环境
            AppConstants.ENV = val[5];

            //重置用户id
            AppConstants.USER_ID_WELDEDEX = val[6];

            //重置ClientId
            AppConstants.CLIENT_ID = val[7];

            // Only exactly nine parts carry a page number. With eight, PAGE_NUMBER keeps its
            // previous value, and a non-numeric ninth part makes Convert.ToInt32 throw.
            if (val.Count() == 9)
            {
                AppConstants.PAGE_NUMBER = Convert.ToInt32(val[8]);
            }
        }

        private void InitConfig()
        {
            // Because ORDER_TYPE is assigned "product" here, the host is read from the productHost
            // key.
            AppConstants.ORDER_TYPE = "product";
            string server = string.Empty;
            string httpMode = string.Empty;
            try
            {
                if ("product".Equals(AppConstants.ORDER_TYPE))
                {
                    server = ConfigHelper.GetConfigKeyValue("productHost");
                }
                else
                {
                    server = ConfigHelper.GetConfigKeyValue("testHost");
                }

                httpMode = ConfigHelper.GetConfigKeyValue("httpMode");
                // Both the host and the httpMode keys must be present and non-empty, or
                // construction fails.
                if (string.IsNullOrEmpty(server) ||
                    string.IsNullOrEmpty(httpMode))
                {
                    throw new Exception("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点");
                }
                // Guarantees exactly one separator between the host and the paths appended below.
                if (!server.EndsWith("/"))
                {
                    server = server + "/";
                }
                // Prefixes the host onto the current values of the URL constants. Running this
                // again would prefix a second time.
                AppConstants.SERVER_URL = server + AppConstants.SERVER_URL;
                AppConstants.LOGIN_URL = server + AppConstants.LOGIN_URL;
            }
            catch (Exception e)
            {
                 Logger.Error(e);
                auditingStoreService.SaveAsync("读取配置文件失败", "读取配置文件失败，请检查配置项中是否有host节点和httpMode节点,错误详情", e, "");
                // The error is logged and audited, then rethrown so the instance is never built
                // half-configured.
                throw e;
            }
            lanvoto.utility.WebApiConstants.HTTPMODE = httpMode;
            // Subscribed once per instance; these handlers turn ReaderService progress into pipe
            // messages for the requesting client.
            newReader.PackBookProgress += NewReader_PackBookProgress;
            newReader.DownloadBookProgress += NewReader_DownloadBookProgress;
            newReader.ImportProgress += NewReader_ImportProgress;

            //设置下载消息回调方法
            SDKContext.Instance.SetNotificationMessageCallBack(SetMessage);
            //设置下载监听进度回调方法
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(UpdateDownloadProgress);
            //设置是否重新下载允许回调
            SDKContext.Instance.SetQuestionRetryDownloadFailCallBack(ShowAskWindow);
            //设置是否重新下载资源打包
            SDKContext.Instance.SetQuestionRetryResourceDownloadFailCallBack(AskRetryDownloadResouce);
            // The SDK calls this to drop a book from the local list after its download failed.
            SDKContext.Instance.SetRemoveTBFromMyTextBookCallBack(RemoveDownloadFailTB);
        }

        /// <summary>
        /// Only the account-state notification is acted on; every other message is just logged.
        /// Opening a book then quits the application, while exporting sends a failure to the
        /// exporting client. Import requests get no reply here.
        /// </summary>
        private void SetMessage(string tbId, string message, DownloadMsgEnum downloadMsgEnum)
        {
            Logger.Info(string.Format("SetMessage {0},{1},{2}",tbId,message, downloadMsgEnum));
            if (downloadMsgEnum == DownloadMsgEnum.AccountStateException)
            {
                // One time-based code ties the audit record to the code shown in the message box.
                string numAll = ObjExtension.ToYMDHMSCode(DateTime.Now);
                auditingStoreService.SaveAsync(string.Format("SetMessage {0},{1},{2}", tbId, message, downloadMsgEnum), "您的账户状态异常, 没有相关权限", null, numAll);
                switch (OpType)
                {
                    case ReaderType.OpenBook:
                        string msg = "您的账户状态异常,请重新登录!\n错误码：" + numAll;
                        Logger.Info("您的账户状态异常,请重新登录!");
                        MessageBox.Show(msg);
                        App.Quit("");
                        break;
                    case ReaderType.ExportBook:
                        try
                        {
                            // LastExportCmd is set by ExportBook. A null progress makes
                            // SendProgress skip its duplicate check, so the failure is always
                            // written if a pipe is registered for that book.
                            if (LastExportCmd != null)
                            {
                                DownloadProgressCmd cmd = new DownloadProgressCmd();
                                cmd.CommandID = LastExportCmd.CommandID;
                                cmd.BookID = LastExportCmd.BookId;
                                cmd.Success = false;
                                cmd.Data = "您的账户状态异常，可能没有权限";
                                SendProgress(cmd.BookID, null, cmd);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "导出教材出错，可能没有权限!");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing if the ID is not in MyTextbookList. Removal and the SDK delete share one
        /// try, so a delete failure is only logged.
        /// </summary>
        private void RemoveDownloadFailTB(string tbId)
        {
            TransferTextbookModel book = MyTextbookList.FirstOrDefault(p => p.ID == tbId);
            if (book != null)
            {
                try
                {
                    MyTextbookList.Remove(book);
                    SDKContext.Instance.DeleteTextBook(tbId);
                    Logger.Info("RemoveDownloadFailTB " + tbId);
                }
                catch(Exception ex)
                {
                    Logger.Error(ex, "RemoveDownloadFailTB " + tbId);
                }
            }
        }

        /// <summary>
        /// Answers the SDK's retry question with false on every call.
        /// </summary>
        private bool ShowAskWindow()
        {
            Logger.Info("ShowAskWindow");
            bool close = false;
            return close;
        }

        /// <summary>
        /// Returns false for any failure count.
        /// </summary>
        private bool AskRetryDownloadResouce(int failResoourceCount)
        {
            Logger.Info(string.Format("AskRetryDownloadResouce {0}", failResoourceCount));
            bool result = false;
            return result;
        }

        /// <summary>
        /// Null updates are ignored. Every non-null update reaches the branch on OpType below.
        /// </summary>
        private void UpdateDownloadProgress(TransferTextbookModel transmodel)
        {
            if (transmodel == null)
            {
                return;
            }
            // ChangeUser refuses to switch users while this flag is set. It stays set from the
            // first progress report until one reports exactly 100.
            this.isDownLoadBooking =  true;
            if (transmodel.TransProgress == 100)
            {
                this.isDownLoadBooking = false;
            }
            // Import requests do not change OpType, so routing follows whichever of open or export
            // ran last. The ImportBook value matches neither case, so its reports are dropped.
            switch (OpType)
            {   
                case ReaderType.OpenBook:
                    OpenBookDownloadProgress(transmodel);
                    break;
                case ReaderType.ExportBook:
                    newReader.DownloadProgressCallBack(transmodel);
                    break;
            }
        }

        /// <summary>
        /// 打开教材时的下载进度交给阅读窗口（单列一个方法：导出的进度不依赖阅读窗口的类型）
        /// </summary>
        private void OpenBookDownloadProgress(TransferTextbookModel transmodel)
        {
            // Needs WeldedexAction.currentAction to exist, which holds once a book has been opened
            // through NormalRun.
            WeldedexAction.currentAction.bookDownLoadFinashHandler(transmodel);
        }
        #endregion

        /// <summary>
        /// 重新加载我的教材
        /// </summary>
        /// <param name="strInitXD"></param>
        /// <param name="strInitXK"></param>
        /// <param name="strInitLY"></param>
        public void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // Loads from the SDK only while the list is empty, so repeated calls do not duplicate
            // entries. The filter arguments are not used.
            if (MyTextbookList == null || MyTextbookList.Count == 0)
            {
                List<TransferTextbookModel> textBooks = SDKContext.Instance.GetLocalMyTextbookList();
                if (textBooks != null)
                {
                    foreach (TransferTextbookModel book in textBooks)
                    {
                        // When resource download is enabled (value 1), the continue option shows
                        // for books whose resources were not downloaded or whose TransType is 1.
                        // Otherwise it is hidden for all books.
                        if (CommonParamter.Instance.ResourceDownload == 1)
                        {
                            if (book.IsDownloadResource == 0 || book.TransType == 1)
                            {
                                book.IsShowContinue = true;
                            }
                            else
                            {
                                book.IsShowContinue = false;
                            }
                        }
                        else
                        {
                            book.IsShowContinue = false;
                        }
                        // Transfer state is reset on load, so no book appears mid-transfer after a
                        // reload.
                        book.TransState = 0;
                        MyTextbookList.Add(book);
                    }
                }
            }
        }

        public bool InitSDK()
        {
            string server = AppConstants.SERVER_URL; 
            //1.初始化sdk
            bool result = SDKContext.Instance.Init(server, AppConstants.CLIENT_ID, OsExtensions.IsLessThan(Environment.OSVersion, OsVersion.Win10), "161");
            Logger.Info(string.Format("NormalRun success {0}", result));
            if (!result)
            {
                auditingStoreService.SaveAsync("InitSDK " + server + ", " + AppConstants.CLIENT_ID, "初始化sdk失败", new Exception("初始化sdk失败"), "");
            }
            // Marked initialized even when Init returned false. ImportBook and BookInfo will then
            // skip their first-time init and go through ChangeUser.
            IsInitialSDK = true;
            // Removing before adding keeps a single OpenResult registration when InitSDK runs more
            // than once.
            SDKContext.Instance.RemoveNotifyOpenBookReusltCallBack(OpenResult);
            SDKContext.Instance.SetNotifyOpenBookReusltCallBack(OpenResult);
            return result;
        }

        /// <summary>
        /// 打开教材结果处理
        /// </summary>
        /// <param name="result">加载是否成功</param>
        /// <param name="bookid">打开的教材id</param>
        /// <param name="msg">失败的失败消息</param>
        private void OpenResult(bool result, string bookid, string msg)
        {
            Logger.Info("打开" + bookid + ", " + (result?"成功":"失败") + ",消息:"+msg);
            // Only a failure whose message equals "教材加载失败" (ignoring case) is handled. Other
            // failures are logged only.
            if (!result && string.Compare("教材加载失败", msg, true) == 0)
            {
                try
                {
                    // The local copy is deleted first so the next open fetches the book again; a
                    // delete failure is logged and the flow continues.
                    SDKContext.Instance.DeleteTextBook(bookid);
                    Logger.Info("DeleteTextBook " + bookid + " success");
                }
                catch(Exception ex)
                {
                    Logger.Error(ex, "DeleteTextBook " + bookid + " failed");
                }
                auditingStoreService.SaveAsync("教材加载失败", "bookId:" + bookid, ELogLevel.Error);
                IxneRix.ui.Test test = new ui.Test();
                test.setText("教材努力加载失败了, 请重新打开试试吧");
                // The dialog is modal, so quitting happens only after the user closes it.
                test.ShowDialog();
                App.Quit("");
                
            }
        }

        /// <summary>
        /// 登陆
        /// </summary>
        public bool Login()
        {
            try
            {
                // Authorization asks the server for a code using the current CLIENT_ID and
                // USER_ID, so callers must set these first.
                Dictionary<string, string> loginPara = new Dictionary<string, string>();
                loginPara["client_id"] = AppConstants.CLIENT_ID;
                loginPara["user_id"] = AppConstants.USER_ID;

                string server = string.Empty;
                if ("product".Equals(AppConstants.ORDER_TYPE))
                {
                    server = ConfigHelper.GetConfigKeyValue("productHost");
                }
                else
                {
                    server = ConfigHelper.GetConfigKeyValue("testHost");
                }

                // The POST uses a 300000 ms timeout. The body is deserialized into
                // DemoResultModel.
                DemoResultModel loginModel = JsonConvert.DeserializeObject<DemoResultModel>(
                    HttpHelper.HttpPost(server + "jxw-sdk-web/saas/auth/authorizeCode.json", loginPara, 300000, ""));
                // Only state "500110" counts as success. A null response is covered by the ?.
                // operators in the message.
                if (loginModel == null || !loginModel.State.Equals("500110"))
                {
                    throw new Exception("登录失败.[" + loginModel?.State + "," + loginModel?.Message + "]");
                }
                else
                {
                    var loginData = loginModel.LoginData;
                    // The SDK login takes the returned code and user ID; any non-zero result is a
                    // failure.
                    int result = SDKContext.Instance.Login(loginData.Code, loginData.UserId);
                    if (result != 0)
                    {
                        throw new Exception("登录失败.[" + loginModel?.State + "," + loginModel?.Message + "]");
                    }

                    //只有中小学数字教材平台才上报登录
                    if ("YOUR_CLIENT_ID".Equals(AppConstants.CLIENT_ID))
                    {
                        Dictionary<string, string> loginPara2 = new Dictionary<string, string>();
                        loginPara2.Add("userId", AppConstants.USER_ID);//userId

                        // An ENV value of "-2" skips the login-time report.
                        if (!"-2".Equals(AppConstants.ENV))
                        {
                            HttpHelper0.Get(AppService.GetUpdateLoginTime(), loginPara2);
                        }
                    }
                    Logger.Info("用户登录成功");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including those thrown above, is replaced by one exception
                // carrying the user, the client and a time-based code. The original exception is
                // kept only in the audit record.
                string numAll = ObjExtension.ToYMDHMSCode(DateTime.Now);
                auditingStoreService.SaveAsync($"userID:{AppConstants.USER_ID},clientID:{AppConstants.CLIENT_ID}", "用户登录失败", ex, numAll);
                throw new Exception($"用户登录失败 {AppConstants.USER_ID },{AppConstants.CLIENT_ID }\n错误码：{numAll}");
            }
        }

        /// <summary>
        /// 切换为新用户执行登录操作
        /// </summary>
        /// <param name="clientID"></param>
        /// <param name="userId"></param>
        public void ChangeUser(string clientID, string userId)
        {
            // No-op when the user is unchanged or a download is in progress, so a request for the
            // current user never logs in again.
            if (!AppConstants.USER_ID.Equals(userId)&&!this.isDownLoadBooking)
            {
                string lastUserId = AppConstants.USER_ID;
                AppConstants.USER_ID = userId;
                // The SDK is re-initialized only when the client changes; a user change alone
                // needs just a new login.
                if (AppConstants.CLIENT_ID != clientID)
                {
                    AppConstants.CLIENT_ID = clientID;
                    SDKContext.Instance.ReInit(AppConstants.CLIENT_ID);
                }
                try
                {
                    // USER_ID is assigned before this call because Login reads the constant rather
                    // than a parameter.
                    Login();
                }
                catch
                {
                    //登录失败时还原用户ID，下次切换重新登录
                    AppConstants.USER_ID = lastUserId;
                    throw;
                }
            }
        }

        private bool HasRun()
        {
            return ProcessUtils.CheckRunning();
        }

        /// <summary>
        /// Set and cleared by UpdateDownloadProgress; read by ChangeUser.
        /// </summary>
        public bool isDownLoadBooking = false;

        /// <summary>
        /// Full startup from the current AppConstants: optional splash, main window, SDK init,
        /// login and book open. If SDK init fails the application quits.
        /// </summary>
        private void NormalRun(bool firstRun = true)
        {
            
            if (firstRun)
            {
                SplashScreen splashScreen1 = new SplashScreen("loading.png");
                splashScreen1.Show(true);
            }
            
            // The main window is assigned before any login or open, so dialogs raised in these
            // steps have an owner window to attach to.
            Application.Current.MainWindow = new MainWindow1();

            //1.初始化sdk
            if (!InitSDK())
            {
                App.Quit("初始化sdk出错");
            }
            //2.登陆
            WeldedexAction action = new WeldedexAction();
            // This new action is assumed to become WeldedexAction.currentAction, which OpenBook
            // later checks to decide between a full startup and a switch.
            action.login();
            //3.打开教材
            action.openBook(AppConstants.BOOK_ID, AppConstants.RESOURCE_ID, AppConstants.PAGE_NUMBER);
        }

        /// <summary>
        /// Hands the current launch parameters as query values to an already running local HTTP
        /// service, then shuts this process down. If the request throws, it starts normally
        /// instead, without the splash screen.
        /// </summary>
        private void HttpRun()
        {
            try
            {
                Dictionary<string, string> loginPara = new Dictionary<string, string>();
                loginPara.Add("bookId", AppConstants.BOOK_ID);
                loginPara.Add("sourceId", AppConstants.RESOURCE_ID);
                loginPara.Add("userId", AppConstants.USER_ID);//userId
                loginPara.Add("clientId", AppConstants.CLIENT_ID);
                loginPara.Add("pageNumber", AppConstants.PAGE_NUMBER + "");
                HttpHelper0.Get("http://localhost:18888/openBook", loginPara);
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Logger.Error(ex,"本地服务器连接失败，重新打开");
                NormalRun(false);
                auditingStoreService.SaveAsync("", "HttpRun-本地服务器连接失败，重新打开", ex, "");
            }
        }

        /// <summary>
        /// Static, so every instance shares it. It records that SDK init has been attempted.
        /// </summary>
        static bool IsInitialSDK = false;
        public void Run(string param)
        {
            try
            {
                //1.重置参数
                ResetSdkParam(param);
            }
            catch (Exception ex)
            {
                // A bad parameter is only logged and audited, so startup continues with whatever
                // values the constants already hold.
                Logger.Error(ex, "打开教材传入参数有误");
                auditingStoreService.SaveAsync(param, "打开教材传入参数有误", ex, "");
            }
            try
            {
                //自动更新插件
                Updater.CheckUpdateStatus();
            }
            catch(Exception ex)
            {
                // An update failure does not stop startup.
                Logger.Error(ex, "更新星河插件失败");
                auditingStoreService.SaveAsync(param, "更新星河插件失败", ex, "");
            }
            // The pipe server starts before the first book opens.
            StartService();

            NormalRun(true);
        }

        /// <summary>
        /// 启动命名管道
        /// </summary>
        public void StartService()
        {
            // Listens on the pipe name defined by App. Each received line arrives with the writer
            // used to reply to that client.
            pipeServer = new PipeServerHelper(App.PIPENAME);
            pipeServer.Received += PipeServer_Received;
            pipeServer.Closed += PipeServer_Closed;
            pipeServer.StartServer();
        }

        private void PipeServer_Closed()
        {
            Logger.Info("client close");
        }

        private void PipeServer_Received(StreamWriter pipStream, string msg)
        {
            // BeginInvoke queues the handling on the UI thread without blocking the pipe reader,
            // because handlers open windows and show dialogs.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Dispatch(pipStream, msg)));
        }

        /// <summary>
        /// 处理一条管道消息，回复写入该客户端的管道
        /// </summary>
        public void Dispatch(StreamWriter pipStream, string msg)
        {
            try
            {
                // The message is tried against each command type in turn, and the first type that
                // parses wins. Open is checked before live-open, book info, export, import and
                // exit, so this order matters if a message could parse as more than one type.
                OpenBookCmd openBook = BookInfoCommand.ToCommand<OpenBookCmd>(msg);
                if (openBook != null)
                {
                    OpenBook(openBook);
                    return;
                }
                OpenBookLiveCmd openBookLive = BookInfoCommand.ToCommand<OpenBookLiveCmd>(msg);
                if (openBookLive != null)
                {
                    // A live open reuses the normal open path with only the URL. Unlike a plain
                    // open, it then writes a ResponseCmd with the same CommandID to that client.
                    OpenBook(new OpenBookCmd { BookUrl = openBookLive.BookUrl });
                    pipStream.WriteLine(new ResponseCmd { CommandID = openBookLive.CommandID }.ToMsgDataStr());
                    return;
                }
                BookInfoCmd book = BookInfoCommand.ToCommand<BookInfoCmd>(msg);
                if (book != null)
                {
                    BookInfo(pipStream, book);
                    return;
                }
                ExportBookCmd exportBookCmd = BookInfoCommand.ToCommand<ExportBookCmd>(msg);
                if (exportBookCmd != null)
                {
                    Logger.Info("exportBookCmd " + exportBookCmd.BookId + "," + exportBookCmd.SavePath);
                    ExportBook(pipStream, exportBookCmd);
                    return;
                }
                ImportBookCmd importCmd = BookInfoCommand.ToCommand<ImportBookCmd>(msg);
                if (importCmd != null)
                {
                    ImportBook(pipStream, importCmd);
                    return;
                }
                ExitReaderCmd exitReader = BookInfoCommand.ToCommand<ExitReaderCmd>(msg);
                if (exitReader != null)
                {
                    // Exit sends no reply before quitting.
                    Exit();
                }
            }
            catch (Exception ex)
            {
                // On any failure the client gets no reply; the message and the exception are only
                // audited.
                auditingStoreService.SaveAsync(msg, "处理管道消息失败了", ex, "");
            }
        }

        private void Exit()
        {
            App.Quit("");
        }


        private void OpenBook(OpenBookCmd openBookCmd)
        {
            string param = openBookCmd.BookUrl;
            OpType = ReaderType.OpenBook;

            lock (lockOpenBook)
            {
                // Without a current action nothing has been opened yet, so this runs the full
                // startup. Otherwise it switches user and book in the existing window.
                if (WeldedexAction.currentAction == null)
                {
                    ResetSdkParam(param);
                    NormalRun();
                }
                else
                {
                    OpenBookParams curParam = ReaderService.ParseParam(param);

                    // May throw when the login fails. The exception reaches Dispatch's catch, and
                    // the book is not switched.
                    ChangeUser(curParam.CLIENT_ID, curParam.USER_ID);

                    // 直接切换教材
                    WeldedexAction.currentAction.openBook(curParam.BOOK_ID, curParam.RESOURCE_ID, curParam.PAGE_NUMBER);
                }
            }
        }

        /// <summary>
        /// Runs the export on a background task and replies through SendProgress for this book ID.
        /// Only an immediate false result is reported here.
        /// </summary>
        private void ExportBook(StreamWriter pipStream, ExportBookCmd exportBook)
        {
            SetPipStream(exportBook.BookId, pipStream);
            OpType = ReaderType.ExportBook;
            // Kept for SetMessage, which reports an account-state failure against the latest
            // export only.
            LastExportCmd = exportBook;
            Task.Factory.StartNew(() =>
            {
                if (!newReader.DownloadAndExport(exportBook.BookId, exportBook.SavePath, exportBook.DownloadType, null))
                {
                    //导出失败
                    PackProgressCmd cmd = new PackProgressCmd();
                    cmd.CommandID = exportBook.CommandID;
                    cmd.BookID = exportBook.BookId;
                    cmd.Progress = 0;
                    cmd.Success = false;
                    cmd.Data = "导出教材失败";
                    // Written straight to this client rather than through SendProgress, so the
                    // progress value of 0 is not filtered as a duplicate.
                    pipStream.WriteLine(cmd.ToMsgDataStr());
                }
                return;
            });
        }

        private void ImportBook(StreamWriter pipStream, ImportBookCmd importCmd)
        {
            //2.取出需要数据
            string bookUrl = importCmd.BookUrl;
            // The URL is parsed outside the try, so a parse error reaches Dispatch's catch and the
            // client gets no reply.
            OpenBookParams curParam = ReaderService.ParseParam(bookUrl);
            SetPipStream(curParam.BOOK_ID, pipStream);
            try
            {
                // The first request initializes the SDK from its own URL. Later requests only
                // switch user.
                if (IsInitialSDK == false && !string.IsNullOrWhiteSpace(bookUrl))
                {
                    //参数转换(切换用户)
                    ResetSdkParam(bookUrl); 
                    //3.1 初始化SDK 
                    InitSDK();
                    //3.2 登录
                    Login();
                }
                else
                {
                    ChangeUser(curParam.CLIENT_ID, curParam.USER_ID);
                }
            }
            catch (Exception e)
            {
                // 登录失败：回复失败的导入进度（教师端只等 IMPORT_PACKPROGRESS）
                ImportProgressCmd cmd = new ImportProgressCmd();
                cmd.CommandID = importCmd.CommandID;
                cmd.BookID = curParam.BOOK_ID;
                // Progress -1 with Success false marks the import as failed.
                cmd.Progress = -1;
                cmd.Success = false;
                cmd.Data = e.Message;
                pipStream.WriteLine(cmd.ToMsgDataStr());
                return;
            }

            // The import runs on a background task; its progress reaches the client through
            // NewReader_ImportProgress.
            Task.Factory.StartNew(() =>
            {
                newReader.InportBook(importCmd.BookFile, curParam.BOOK_ID);
                return;
            });
        }

        /// <summary>
        /// Always replies once with the same command object. On success it is filled with the
        /// book's size and name; on any failure it carries Success false and the error text.
        /// </summary>
        private void BookInfo(StreamWriter pipStream, BookInfoCmd bookInfo)
        {
            if (bookInfo != null)
            {
                bookInfo.BookInfoObj = new BookInfoData();
                // The size defaults to 0 so a failed request still returns a defined value.
                bookInfo.BookInfoObj.BookSize = 0;
                try
                {
                    OpenBookParams curParam = ReaderService.ParseParam(bookInfo.BookUrl);

                    if (IsInitialSDK == false && !string.IsNullOrWhiteSpace(bookInfo.BookUrl))
                    {
                        // 首次：取本请求的参数（之后由 ChangeUser 切换用户）
                        ResetSdkParam(bookInfo.BookUrl);
                        //3.1 初始化SDK 
                        InitSDK();
                        //3.2 登录（失败时回复 Success=false 的 BOOKINFO：教师端只等 BOOKINFO）
                        Login();
                    }

                    // Runs on every request, including the first; it returns early when the user
                    // is unchanged.
                    ChangeUser(curParam.CLIENT_ID, curParam.USER_ID);

                    var temp = newReader.GetBookInfo(curParam.BOOK_ID);
                    // Both a missing result and a non-empty ErrorMsg become a failed reply
                    // carrying that message.
                    if (temp == null || !string.IsNullOrWhiteSpace(temp.ErrorMsg))
                    {
                        throw new Exception(temp == null ? "获取教材信息出错" : temp.ErrorMsg);
                    }
                    bookInfo.BookInfoObj.BookSize = temp.BookSize;
                    bookInfo.BookInfoObj.BookName = temp.BookName;
                }
                catch (Exception ex)
                {
                    bookInfo.Success = false;
                    bookInfo.Data = ex.Message;
                }
                pipStream.WriteLine(bookInfo.ToMsgDataStr());
            }
        }


        /// <summary>
        /// One writer per book ID, with null stored under "". A later request for the same book
        /// replaces the earlier client's writer and resets its last progress to 0.
        /// </summary>
        private void SetPipStream(string bookId, StreamWriter pipStream)
        {
            lock (pipStreams)
            {
                pipStreams[bookId ?? ""] = pipStream;
                oldProgress[bookId ?? ""] = 0;
            }
        }

        /// <summary>
        /// 把进度写给请求该教材的客户端（progress 为 null 时总是发送）
        /// </summary>
        private void SendProgress(string bookId, int? progress, BookInfoCommand cmd)
        {
            // A null book ID maps to "", matching how SetPipStream stores it.
            bookId = bookId ?? "";
            lock (pipStreams)
            {
                StreamWriter pipStream;
                // Drops the message when no client asked for this book or the value equals the
                // last one sent. After registration the first 0 is skipped, then 5 is sent, a
                // repeated 5 is skipped and 6 is sent.
                if (!pipStreams.TryGetValue(bookId, out pipStream)
                    || (progress != null && oldProgress[bookId] == progress))
                {
                    return;
                }
                if (progress != null)
                {
                    oldProgress[bookId] = progress.Value;
                }
                // Writing inside the lock keeps messages from the background export and import
                // tasks from interleaving on one writer.
                pipStream.WriteLine(cmd.ToMsgDataStr());
            }
        }

        /// <summary>
        /// Exceptions from building or writing progress are discarded, so a closed client pipe does
        /// not break the download.
        /// </summary>
        private void NewReader_DownloadBookProgress(string bookId, int progress)
        {
            try
            {
                DownloadProgressCmd cmd = new DownloadProgressCmd();
                cmd.BookID = bookId;
                cmd.Progress = progress;
                SendProgress(bookId, progress, cmd);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Packing progress for an export goes to the client that requested it, filtered by
        /// SendProgress like download progress.
        /// </summary>
        private void NewReader_PackBookProgress(string bookId, int progress)
        {
            try
            {
                PackProgressCmd cmd = new PackProgressCmd();
                cmd.BookID = bookId;
                cmd.Progress = progress;
                SendProgress(bookId, progress, cmd);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 导入进度
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="progress"></param>
        private void NewReader_ImportProgress(string bookId, int progress)
        {
            try
            {
                ImportProgressCmd cmd = new ImportProgressCmd();
                cmd.BookID = bookId;
                cmd.Progress = progress;
                // Any value other than -1 counts as success. A -1 marks a failed import.
                cmd.Success = progress == -1 ? false : true;
                SendProgress(bookId, progress, cmd);
            }
            catch (Exception)
            {
            }
        }
    }
}
