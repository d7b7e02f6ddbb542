/*
 * Connects an offline textbook tool to the reader SDK. It also downloads, exports, imports and
 * opens one textbook. The constructor parses a slash-separated launch string into the static
 * OffLineAppConstants values, initializes SDKContext, logs in, loads the local book list and
 * registers SDK callbacks. Those callbacks route download messages, retry questions, progress and
 * removals back into this class. Download progress either drives the `test` progress window and
 * then opens the book, or raises DownloadProgressEvent and auto-exports to the path stored by
 * DownloadAndExport. Export, pack progress and import progress are surfaced to callers through
 * public events.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using lanvoto.books.Common;
using IxneRix.action;
using lanvoto.models;
using lanvoto.sdkContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using lanvoto.transfer;
using lanvoto.transfer.Common;
using SELMELIO.SelvaRa.PackPorts;
using lanvoto.models.Tool;
using SELMELIO.Threading;
using System.Windows;
using lanvoto.reader.ViewModel.TextBookReader;
using lanvoto.reader.View.Textbook;
using lanvoto.core.View.TextBookReader;
using lanvoto.books.View;
using System.IO;
using lanvoto.context;
using SELMELIO.Logs;
using SELMELIO.Models.Books;
using lanvoto.core.View;
using System.Windows.Controls;
using lanvoto.books.ViewModel;
using lanvoto.utility;
using SELMELIO.OsInfo;
using SELMELIO.Utilities;
using Xilium.CefGlue;
using CefRuntime = Xilium.CefGlue.CefRuntime;
using IxneRix;

namespace IxneRix.OffLine
{
    /// <summary>
    /// 离线 实现接口
    /// </summary>
    public class WeldedexLantevanForOffLine
    {
        /// <summary>
        /// Filled by LantevanMessage from the server textbook list; entries are appended on every
        /// call and never cleared here.
        /// </summary>
        private ObservableCollection<TextbookCenterModel> allBookLst = new ObservableCollection<TextbookCenterModel>();
        /// <summary>
        /// 教材中心的所有书籍列表信息
        /// </summary>
        public ObservableCollection<TextbookCenterModel> AllBookLst
        {
            get { return allBookLst; }
            set { allBookLst = value; }
        }

        /// <summary>
        /// Public and reset to empty by the constructor.
        /// </summary>
        public string Chapter = "";
        /// <summary>
        /// 书籍信息
        /// </summary>
        private string info = string.Empty;

        /// <summary>
        /// 书籍信息
        /// </summary>
        public string Info
        {
            get { return info; }
            set { info = value; }
        }

        /// <summary>
        /// Books already held locally by the SDK, filled once by ReloadMyTextBooks and searched by
        /// BOOK_ID to decide between exporting directly and starting a download.
        /// </summary>
        private ObservableCollection<TransferTextbookModel> mTextBookList = new ObservableCollection<TransferTextbookModel>();

        public ObservableCollection<TransferTextbookModel> MyTextbookList
        {
            get
            {
                // Recreates the collection if a caller assigned null, so readers of the property
                // never receive null.
                if (this.mTextBookList == null)
                {
                    mTextBookList = new ObservableCollection<TransferTextbookModel>();
                }
                return mTextBookList;
            }

            set { mTextBookList = value; }
        }

        /// <summary>
        /// Cached reference to the shared BaseBookReader instance, set in login.
        /// </summary>
        private lanvoto.core.View.TextBookReader.TextBookReader mTextBookReader;
        private ObservableCollection<SELMELIO.Models.ChaptersModel> tvList = new ObservableCollection<SELMELIO.Models.ChaptersModel>();

        public ObservableCollection<SELMELIO.Models.ChaptersModel> TvList
        {
            get { return tvList; }
            set { tvList = value; }
        }

        /// <summary>
        /// Chapter selection passed to the SDK when DownloadAndExport is called with type
        /// "chapter".
        /// </summary>
        public SELMELIO.Models.ChaptersModelList ChaptersTree { get; set; }
        private double mselectedSize = 0;


        /// <summary>
        /// Separate from mTextBookList despite the similar name: this one holds ExportBookModel
        /// items.
        /// </summary>
        private ObservableCollection<ExportBookModel> mTextbookList = new ObservableCollection<ExportBookModel>();
        public ObservableCollection<ExportBookModel> TextbookList{ get{ return mTextbookList; } set{ mTextbookList = value; } }

        /// <summary>
        /// Set by the constructor when the requested book is already in MyTextbookList.
        /// </summary>
        public bool LocalBook = false;

        /// <summary>
        /// Progress window shared by the whole-book download path and UpdateDownloadProgress; it is
        /// also the dispatcher used to marshal progress updates onto its UI thread.
        /// </summary>
        public ProgressToOffLine test = new ProgressToOffLine();

        /// <summary>
        /// Same value as OffLineAppConstants.BOOK_ID, taken from the launch string.
        /// </summary>
        public string bookid;

        /// <summary>
        /// 导出保存路径
        /// </summary>
        private string Svaepath = "";

        /// <summary>
        /// The launch string needs at least eight '/'-separated segments; indexes 2 to 7 are read
        /// without a length check. For example, "a/b/B1/U1/R1/E1/W1/C1/12" gives BOOK_ID "B1",
        /// CLIENT_ID "C1" and PAGE_NUMBER 12. With exactly eight segments, PAGE_NUMBER keeps
        /// whatever value it already had.
        /// </summary>
        public WeldedexLantevanForOffLine(string pepstr,string chapter)
        {
            // Assigned first so that any ExportBook call made later passes a non-null progress
            // callback to the SDK.
            SetProcessCallback = new SetProcess(SetPackProgressValue);
            Chapter = "";
            string[] lantevanArray = pepstr.Split('/');
            // The book id is written both to this instance and to the static constants that the
            // rest of the class reads.
            bookid = OffLineAppConstants.BOOK_ID = lantevanArray[2];
            OffLineAppConstants.USER_ID = lantevanArray[3];
            OffLineAppConstants.RESOURCE_ID = lantevanArray[4];
            OffLineAppConstants.ENV = lantevanArray[5];
            OffLineAppConstants.USER_ID_WELDEDEX = lantevanArray[6];//保存教材使用用户表示
            OffLineAppConstants.CLIENT_ID = lantevanArray[7];
            OffLineAppConstants.ORDER_TYPE = "product";   //测试环境使用 testlist  正式环境使用 product
            // A ninth segment must parse as an integer, otherwise Convert.ToInt32 throws out of
            // the constructor.
            if (lantevanArray.Count() == 9)
            {
                OffLineAppConstants.PAGE_NUMBER = Convert.ToInt32(lantevanArray[8]);
            }
            string HOST = string.Empty;
            string HTTPMODE = string.Empty;

            // Errors while resolving the host are only logged, so construction continues with
            // whatever HOST and HTTPMODE values were reached.
            try
            {
                if ("product".Equals(OffLineAppConstants.ORDER_TYPE))
                {
                    HOST = "https://textbook-platform.example/";
                    
                }
                else
                {
                    HOST = ConfigHelper.GetConfigKeyValue("testHost");
                }
                HTTPMODE = "https://";

                if (string.IsNullOrEmpty(HOST) || string.IsNullOrEmpty(HTTPMODE))
                {
                    MessageBox.Show("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点");
                    return;
                }

                // Guarantees a trailing slash so the relative SERVER_URL and LOGIN_URL paths can
                // be appended directly.
                if (!HOST.EndsWith("/"))
                    HOST += '/';

                OffLineAppConstants.SERVER_URL = HOST+ OffLineAppConstants.SERVER_URL;
                OffLineAppConstants.LOGIN_URL = HOST+ OffLineAppConstants.LOGIN_URL;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点,错误详情：" + ex.ToString());
            }

            // This check runs after the host try/catch, so an empty client id stops construction
            // with an exception even when the host was resolved.
            if (string.IsNullOrEmpty(OffLineAppConstants.CLIENT_ID))
            {
                throw new Exception("请在配置文件中填写正确的clientid");
            }

            WebApiConstants.HTTPMODE = HTTPMODE;
            // The SDK must be initialized before login, because login calls
            // SDKContext.Instance.Login.
            SDKContext.Instance.Init(
                OffLineAppConstants.SERVER_URL,
                OffLineAppConstants.CLIENT_ID,
                Environment.OSVersion.IsLessThan(OsVersion.Windows10),
                "161"
            );
            // Order matters here. Login comes first, then the local list is loaded, and only then
            // is the requested book looked up in it to set LocalBook.
            login();
            ReloadMyTextBooks();
            var localTextbook = MyTextbookList.FirstOrDefault(book => book.ID == OffLineAppConstants.BOOK_ID);
            if (null != localTextbook)
            {
                LocalBook = true;
            }
            // Callbacks are registered last. From here the SDK calls SetMessage, ShowAskWindow,
            // AskRetryDownloadResouce, UpdateDownloadProgress and RemoveDownloadFailTB on this
            // instance.
            SDKContext.Instance.SetNotificationMessageCallBack(new NotifyDownloadMessage(SetMessage));
            SDKContext.Instance.SetQuestionRetryDownloadFailCallBack(new QuestionRetryDownloadFail(ShowAskWindow));
            SDKContext.Instance.SetQuestionRetryResourceDownloadFailCallBack(new QuestionRetryResourceDownloadFail(AskRetryDownloadResouce));
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(new NotifyDownloadProgress(UpdateDownloadProgress));
            SDKContext.Instance.SetRemoveTBFromMyTextBookCallBack(new RemoveTBFromMyTextBook(this.RemoveDownloadFailTB));
        }

        /// <summary>
        /// 登录接口 返回结果信息
        /// </summary>
        private void login()
        {
         
            // Replaces the shared reader instance when it is missing or of another type, so the
            // cast below never yields null.
            if (BaseBookReader.Instance == null || !(BaseBookReader.Instance is TextBookReader))
            {
                BaseBookReader.Instance = new TextBookReader();
            }
            mTextBookReader = BaseBookReader.Instance as TextBookReader;
            // Runs the reader's initialization bracket before the SDK is used to open books
            // through it.
            mTextBookReader.BeginInit();
            mTextBookReader.EndInit();

            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            //externalCode || clientId
            dicParam["client_id"] = OffLineAppConstants.CLIENT_ID;
            dicParam["user_id"] = OffLineAppConstants.USER_ID;
            string HOST = string.Empty;
            if ("product".Equals(OffLineAppConstants.ORDER_TYPE))
            {
                HOST = ConfigHelper.GetConfigKeyValue("productHost");
                HOST = "https://textbook-platform.example/";
            }
            else
            {
                HOST = ConfigHelper.GetConfigKeyValue("testHost");
            }
            // The authorize request always goes to the host picked by ORDER_TYPE, not to
            // SERVER_URL.
            string url = HOST + "jxw-sdk-web/saas/auth/authorizeCode.json";
            DemoResultModel resultModel = null;
            try
            {
                // Posts client_id and user_id as form parameters. Network or JSON errors leave
                // resultModel null, which is handled as a login failure below.
                var strRes = HttpHelper.HttpPost(url, dicParam, 300000);

                resultModel = Newtonsoft.Json.JsonConvert.DeserializeObject<DemoResultModel>(strRes);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("登录请求失败：" + ex.ToString());
            }

            // Only state "500110" counts as success. A null response or any other state shows a
            // message box with the state, and no SDK login happens.
            if (resultModel == null || resultModel.State != "500110")
            {
                var strtips = "登录失败." + "[" + resultModel?.State + "]";
                if (resultModel?.State == "501081") { strtips = "，登录失败，订单已过期"; }
                if (resultModel?.State == "501082") { strtips = "，登录失败，用户已过期"; }
                if (resultModel?.State == "501098") { strtips = "，登录失败，渠道已过期"; }
                System.Windows.MessageBox.Show("登录失败." + "[" + resultModel?.State + "]");
            }
            else
            {
                var loginData = resultModel.LoginData;
                // The code and user id returned by the authorize call are exchanged for an SDK
                // session; a non-zero return is treated as failure.
                int i = SDKContext.Instance.Login(loginData.Code, loginData.UserId);
                if (i != 0)
                {
                    System.Windows.MessageBox.Show(string.Format("登录失败.[{0}]", resultModel));
                    return;
                }
            };
            
        }

        /// <summary>
        /// 自定义 打印信息 显示到解析出来的js端
        /// </summary>
        /// <returns></returns>
        public OffLineLantevanMessage LantevanMessage()
        {
            // Returned with empty fields when the requested book is not in the list, so callers
            // can tell "not found" apart from the null returned on errors.
            OffLineLantevanMessage lantevanMsg = new OffLineLantevanMessage();
            string s="";
            try
            {
                // Calls the SDK with fixed arguments and expects a JSON string; an empty reply
                // ends the method with null.
                s = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, "");

                if (string.IsNullOrEmpty(s))
                {
                    SELMELIO.Logs.LogHelper.Instance.Error("获取教材列表失败：服务器返回数据为空");
                    return null;
                }

                QueryRootobject models = JsonHelper.Instance.JsonsDeserialize<QueryRootobject>(s);

                if (models != null)
                {
                    // A non-"success" ErrorMsg or an empty BookList both return null without
                    // adding anything to allBookLst.
                    if ("success" != models.ErrorMsg || models.Data.BookList.Count() == 0)
                    {
                        return null;
                    }
                    Int64 size = 0;
                    foreach (var item in models.Data.BookList)
                    {
                        TextbookCenterModel t = new TextbookCenterModel();
                        
                        // TryParse sets size to 0 when the text is not a valid number. The size is
                        // also reset before ResSize is parsed, so a bad value there gives 0 rather
                        // than the book size.
                        Int64.TryParse(item.Detail.BookSize, out size);
                        t.BookSize = size;
                        
                        size = 0;
                        Int64.TryParse(item.Detail.ResSize, out size);
                        t.ResSize = size;
                        t.Content = item.Detail.Series;
                        t.ED = item.Detail.Edition;
                        t.Series = item.Detail.Series;
                        t.ID = item.ID;
                        t.SubHeading = string.IsNullOrEmpty(item.Detail.SubHeading) ? "" : item.Detail.SubHeading;
                        t.ModifyTime = item.Detail.PubTime;
                        // Display name is built by concatenating four detail fields with no
                        // separator.
                        t.Name = item.Detail.RkxdName + item.Detail.ZxxkcName + item.Detail.FasciculeName + item.Detail.Edition;
                        // Download access is granted only when Show equals 1.
                        t.IsHasDownloadAccess = item.Detail.Show == 1 ? true : false;
                        t.Show = item.Detail.Show;
                        t.IsHasDownload = true;
                        allBookLst.Add(t);
                    }

                     // Looks up the launched book in the accumulated list; its ResSize, not
                     // BookSize, is reported as the size.
                     var centerBook=allBookLst.FirstOrDefault(book => book.ID == OffLineAppConstants.BOOK_ID);
                    if (null != centerBook)
                    {
                        lantevanMsg.BookName=centerBook.Name;
                        lantevanMsg.BookSize = centerBook.ResSize;
                    }

                    return lantevanMsg;
                }
                else
                {
                    SELMELIO.Logs.LogHelper.Instance.Error("获取教材列表失败：获取缓存或缓存数据失败");
                    return null;
                }
                
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("获取教材列表失败：捕捉到异常" + ex.Message.ToString());
                // On an exception the raw server reply is returned in ErrorMsg so it can be shown
                // to the caller.
                lantevanMsg.ErrorMsg = "所有教材列表" + s;
                return lantevanMsg;
            }
            finally
            {
               
            }
            

        }

        /// <summary>
        /// 自定义方法 显示当前字节大小
        /// </summary>
        /// <returns></returns>
        private string SelectSize(long mselectedSize)
        {
            // Picks the unit by range with binary multiples. For example, 1536 falls in the KB
            // range and gives "1.50KB", and 5242880 gives "5.00MB". Zero and negative values reach
            // the last branch and are formatted as GB.
            if (mselectedSize < 1024 && mselectedSize > 0)
            {
                return mselectedSize.ToString("0.00") + "B";
            }
            else if (mselectedSize >= 1024 && mselectedSize < 1048576)
            {
                return (mselectedSize / 1024.0).ToString("0.00") + "KB";
            }
            else if (mselectedSize >= 1048576 && mselectedSize < 1073741824)
            {
                return (mselectedSize / 1024.0 / 1024).ToString("0.00") + "MB";
            }
            else
            {
                return (mselectedSize / 1024.0 / 1024 / 1024).ToString("0.00") + "GB";
            }

        }

        /// <summary>
        /// Always queries the server for chapters, because the local list is created empty just
        /// before the check. A failed query yields an empty list, and the flag in the returned
        /// tuple is always true.
        /// </summary>
        private Tuple<bool, SELMELIO.Models.ChaptersModelList> InitDataAsync(string tbid)
        {


            Tuple<bool, SELMELIO.Models.ChaptersModelList> tuple = Tuple.Create<bool, SELMELIO.Models.ChaptersModelList>(true, new SELMELIO.Models.ChaptersModelList());

            //获取目录结构数据
            bool isSuccessed = true;
            SELMELIO.Models.ChaptersModelList chapters = new SELMELIO.Models.ChaptersModelList();
            if (chapters == null || chapters.Count == 0)
            {
                chapters = GetChaptersData(tbid);

                if (chapters == null)
                {
                    chapters = new SELMELIO.Models.ChaptersModelList();

                }
            }
            tuple = Tuple.Create<bool, SELMELIO.Models.ChaptersModelList>(isSuccessed, chapters);
            return tuple;
        }

        /// <summary>
        /// Requests the chapter list for one book id through the relative "textbook/clist.json"
        /// endpoint; the request uses the helper's own base address.
        /// </summary>
        private SELMELIO.Models.ChaptersModelList GetChaptersData(string bookId)
        {
            try
            {
                //获取教材章节列表
                string requomeUri = string.Format("textbook/clist.json?ids={0}", bookId);
                string answerJson = WebRequestHelper.HttpGetRequest(requomeUri, 5000, 1, false);

                SELMELIO.Models.ChaptersResultModel result = SELMELIO.Utilities.JsonHelper.Instance.JsonsDeserialize<SELMELIO.Models.ChaptersResultModel>(answerJson);

                if (result != null)
                {
                    // Only result code "110" yields chapters. Any other code, a null result or an
                    // exception returns null, which callers must handle.
                    if (result.Result == "110")
                    {
                        return result.Chapterlist;
                    }
                }
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error(string.Format("章节选择页面中获取章节信息失败.[Reason:{0}]", ex));
            }
            return null;
        }
        /// <summary>
        /// 导出整本
        /// </summary>
        /// <param name="savepath"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool DownloadAndExport(string savepath, string type)
        {
            bool result = false;
            try
            {
                Svaepath = savepath;
                var localTextbook = MyTextbookList.FirstOrDefault(book => book.ID == OffLineAppConstants.BOOK_ID);
                // A book already held locally is exported straight away, and no download task is
                // created.
                if (null != localTextbook)
                {
                    result = ExportBook(localTextbook, Svaepath);
                    return result;
                }
                // With a subscriber, type "book" queues a whole-book task and "chapter" queues a
                // chapter task using ChaptersTree. Afterwards the event is raised with true. Any
                // other type queues nothing, raises the event, and returns false.
                if (offlineDAEevent != null)
                {
                    if (type == "book")
                    {
                        result = SDKContext.Instance.AddNewDownloadTask(OffLineAppConstants.BOOK_ID, 0, null, true);
                        if (result == false)
                            return false;

                    }
                    else if (type == "chapter")
                    {
                        result = SDKContext.Instance.AddNewDownloadTask(OffLineAppConstants.BOOK_ID, 1, ChaptersTree, true);
                        if (result == false)
                            return false;
                    }
                    offlineDAEevent(true);
                }
                else
                {
                    // Without subscribers the type is ignored and a whole-book task is always
                    // requested.
                    result = SDKContext.Instance.AddNewDownloadTask(OffLineAppConstants.BOOK_ID, 0, null, true);
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("下载或导出书籍失败：" + ex.ToString());
                return false;
            }
        }

        #region 整本下载功能
        /// <summary>
        /// Guards isDownLoadBooking so concurrent calls cannot queue two whole-book tasks.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// 整本书下载任务是否已执行
        /// </summary>
        private bool isDownLoadBooking = false;

        public event OffLineDownAndExport offlineDAEevent;
        public delegate void OffLineDownAndExport(bool result);

        /// <summary>
        /// 整本越下载
        /// </summary>
        /// <param name="bookId"></param>
        public void DownloadAndExport(string bookId)
        {
            
            lock (_lock)
            {
                // A refused task leaves the flag false, so the caller can try again. While a task
                // runs, later calls only show the waiting message.
                if (!isDownLoadBooking)
                {
                    var result = SDKContext.Instance.AddNewDownloadTask(bookId, 0, null, true);
                    if (result == false)
                    {
                        test.prolable.Content = "没有权限下载";
                        test.Show();
                    }
                    else
                    {
                        test.Show();
                        isDownLoadBooking = true;
                    }
                    
                }
                else
                {
                    test.prolable.Content = "等待下载完成";
                    test.Show();
                }
            }
             
        }

        #endregion
        /// <summary>
        /// 加载本机书籍
        /// </summary>
        /// <param name="strInitXD">传入的书籍序列</param>
        /// <param name="strInitXK">传入的学科</param>
        /// <param name="strInitLY">传入的来源</param>
        private void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // Loads only when the list is empty, so repeated calls keep the existing entries and
            // their states.
            if (MyTextbookList == null || MyTextbookList.Count == 0)
            {
                List<TransferTextbookModel> tempList = SDKContext.Instance.GetLocalMyTextbookList();
                if (tempList == null)
                {
                    return;
                }

                foreach (SELMELIO.Models.TransferTextbookModel book in tempList)
                {
                    // A continue option is shown only when resource download is enabled (value 1)
                    // and the book either lacks its resources or has TransType 1.
                    if (SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.ResourceDownload == 1 && (book.IsDownloadResource == 0 || book.TransType == 1))
                        book.IsShowContinue = true;
                    else
                        book.IsShowContinue = false;
                    // Every loaded book starts in the InQueue state.
                    book.TransState = (int)BookStateEnum.InQueue;
                    MyTextbookList.Add(book);
                }
            }
        }

        /// <summary>
        /// 提示重新下载事件
        /// </summary>
        public event ShowAskWindowHandler ShowAskWindowEvent;

        public delegate void ShowAskWindowHandler(string bookid, bool result);

        /// <summary>
        /// Called by the SDK when a download fails. It notifies subscribers with the current
        /// BOOK_ID and false, and always answers false to the SDK.
        /// </summary>
        private bool ShowAskWindow()
        {

            if (ShowAskWindowEvent != null)
            {
                ShowAskWindowEvent(OffLineAppConstants.BOOK_ID, false);
            }

            

            return false;
        }

        /// <summary>
        /// 提示重新下载所有连接
        /// </summary>
        public event AskRetryDownloadResouceHandler AskRetryDownloadResouceEvent;

        public delegate void AskRetryDownloadResouceHandler(string bookid,bool result);

        /// <summary>
        /// The failed resource count is not passed on; subscribers get only BOOK_ID and false, and
        /// the SDK always receives false.
        /// </summary>
        private bool AskRetryDownloadResouce(int failResoourceCount)
        {

            if (AskRetryDownloadResouceEvent != null)
            {
                AskRetryDownloadResouceEvent(OffLineAppConstants.BOOK_ID,false);
            }
            

            return false;
        }


        private void SetMessage(string tbId, string message, DownloadMsgEnum downloadMsgEnum)
        {
            // Only the conflict message is acted on. The user is told to log in again and every
            // process named "OffLineWeldedex" is ended; all other messages are ignored.
            if (downloadMsgEnum == DownloadMsgEnum.TBUC_IS_CONFLICT)
            {
                MessageBox.Show("您的账户状态异常,请重新登录!");
                KillProcess("OffLineWeldedex");
                return;
            }
        }

        /// <summary>
        /// 杀系统进程
        /// </summary>
        /// <param name="processName"></param>
        public void KillProcess(string processName)
        {
            // Matches the exact process name without extension and kills every match, which can
            // include the current process.
            System.Diagnostics.Process[] Proc = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process thisProc in Proc)
            {
                if (thisProc.ProcessName == processName)
                {

                    thisProc.Kill();//结束进程

                }
            }
        }


        /// <summary>
        /// 下载进度事件
        /// </summary>
        public event DownloadProgressHandler DownloadProgressEvent;

        public delegate void DownloadProgressHandler(string bookid, int progress);

        private void UpdateDownloadProgress(TransferTextbookModel transmodel)
        {
            // Two paths are possible. If the book is flagged in OffLineCommon.ShowProgress, the
            // `test` window shows progress; otherwise progress goes to DownloadProgressEvent and
            // the book is exported when it finishes.
            if (OffLineCommon.ShowProgress.ContainsKey(transmodel.TextBookId) && OffLineCommon.ShowProgress[transmodel.TextBookId])
            {
                // The SDK callback may arrive off the UI thread, so window updates are marshalled
                // to the window's dispatcher.
                test.Dispatcher.Invoke(new Action(delegate
                {
                    if (transmodel.TransProgress == 100)
                    {
                        // Reset here so DownloadAndExport(bookId) can queue a new whole-book task
                        // after this one completes.
                        isDownLoadBooking = false;
                        test.Close();
                        if (OffLineAppConstants.PAGE_NUMBER != -1){
                            // With a page number, opening waits one second on a background thread
                            // and then returns to the dispatcher. The progress callback is also
                            // cleared there, so no more progress reaches this instance.
                            System.Threading.Thread myThread= new System.Threading.Thread(() =>
                            {
                                System.Threading.Thread.Sleep(1000);
                                test.Dispatcher.Invoke(new Action(() =>
                                {
                                    SDKContext.Instance.OpenBook(transmodel.TextBookId.ToString(), OffLineAppConstants.PAGE_NUMBER);
                                    
                                    SDKContext.Instance.SetNotificationDownloadProgressCallBack(null);
                                }));
                            });
                            myThread.Start();
                        }
                        else{
                            // Without a page number the book opens immediately and the progress
                            // callback stays registered.
                            SDKContext.Instance.OpenBook(transmodel.TextBookId);
                        }
                        
                        return;

                    }
                    else
                    {
                        test.progressBar1.Visibility = System.Windows.Visibility.Visible;
                        test.prolable.Content = "已完成" + transmodel.TransProgress.ToString() + "%";

                        test.AddProgress(transmodel.TransProgress);

                        return;
                    }

                }));
            }
            else
            {
                if (DownloadProgressEvent != null)
                {
                    DownloadProgressEvent(transmodel.TextBookId, transmodel.TransProgress);
                }
                // Progress below 100 is only reported; the export runs once at 100.
                if (transmodel.TransProgress != 100)
                    return;
                //自动保存书籍到指定目录
                ExportBook(transmodel, Svaepath);
                
            }
        }


        #region 导出/导入教材或资源相关方法

        /// <summary>
        /// 对外回调函数，用于取消打包操作
        /// </summary>
        public CancelExportBook CancelExportBookCallback { get; set; }
        /// <summary>
        /// 对外回调函数，用于设置百分比
        /// </summary>
        public SetProcess SetProcessCallback { get; set; }


        /// <summary>
        /// 导出教材
        /// </summary>
        /// <param name="bookModel"></param>
        /// <param name="destPath"></param>
        /// <returns></returns>
        public bool ExportBook(TransferTextbookModel bookModel, string destPath)
        {
            // A null model, empty book ID or empty destination returns false before the SDK is
            // called. SDK exceptions are logged and also return false.
            try
            {
                if (null == bookModel || String.IsNullOrEmpty(bookModel.ID) || String.IsNullOrEmpty(destPath))
                {
                    LogHelper.Instance.Error("导出书籍失败：书籍号为空！");
                    return false;
                }
                // Passes the progress callback set in the constructor and whatever cancel callback
                // the caller assigned, which may be null.
                return SDKContext.Instance.ExportBook(bookModel, destPath,SetProcessCallback,CancelExportBookCallback);

            }
            catch (Exception exc)
            {
                LogHelper.Instance.Error("导出书籍失败：" + exc.ToString());
                return false;
            }
        }

        public event SetPackProgressHandler SetPackProgressEvent;

        public delegate void SetPackProgressHandler(string id, int progress);

        /// <summary>
        /// Adapts the SDK pack progress callback to SetPackProgressEvent; it does nothing when no
        /// one is subscribed.
        /// </summary>
        private void SetPackProgressValue(string id, int progress)
        {
            if (SetPackProgressEvent != null)
            {
                SetPackProgressEvent(id, progress);
            }
        }

        #endregion


        /// <summary>
        /// 导入教材
        /// </summary>
        /// <param name="inportpath"></param>
        public void InportBook(string inportpath)
        {
            // The SDK import takes an array of paths, so the single path is wrapped in a
            // one-element array.
            string[] inportpathArr = new string[1];
            inportpathArr[0] = inportpath;

            try
            {
                // Only the question callback and the progress callback are supplied; the other
                // callback slots are passed as null.
                SDKContext.Instance.InportBook(inportpathArr, null, new ShowQuestionMessgae(showQuestionCallBack), null, null, new SetProcessValue(processValeCallBack));
            }
            catch (Exception ex)
            {

                System.Windows.MessageBox.Show("导入教材时出错" + ex.Message + "路径：" + inportpathArr[0]);
            }
        }

        /// <summary>
        /// Answers every SDK import question with false.
        /// </summary>
        private bool showQuestionCallBack(string strMessage)
        {

            return false;
        }

        public event InportBookHandler InportBookEvent;

        public delegate void InportBookHandler(double value);

        /// <summary>
        /// Forwards raw import progress values to InportBookEvent subscribers.
        /// </summary>
        private void processValeCallBack(double nValue)
        {
            if (InportBookEvent != null)
            {
                InportBookEvent(nValue);
            }
        }


        /// <summary>
        /// Sets the AppConstants values, not OffLineAppConstants, on the reader's dispatcher
        /// thread. A page number of -1 opens the book without a page. Any exception is reported as
        /// an account problem and processes named "weldedex" are ended.
        /// </summary>
        public void openBook(string msg, string resourceId, int pageNumber,Window window=null)
        {
            BaseBookReader.Instance.Dispatcher.Invoke(new Action(() =>
            {
                AppConstants.BOOK_ID = msg;
                AppConstants.RESOURCE_ID = resourceId;
                AppConstants.PAGE_NUMBER = pageNumber;
                try
                {
                    if (AppConstants.PAGE_NUMBER != -1)
                    {
                        SDKContext.Instance.OpenBook(msg, AppConstants.PAGE_NUMBER);
                    }
                    else
                    {
                        SDKContext.Instance.OpenBook(msg);
                    }
                    
                }
                catch(Exception ex)
                {
                    MessageBox.Show("您的账户状态异常,请重新登录!");
                   KillProcess("weldedex");
                    return;
                }

            }));
        }

        /// <summary>
        /// Called by the SDK to drop a book whose download failed. The change runs on the
        /// application dispatcher because MyTextbookList is an ObservableCollection, and only the
        /// first book with a matching ID is removed.
        /// </summary>
        private void  RemoveDownloadFailTB(string tbId)
        {
            Console.WriteLine("RemoveDownloadFailTB:" + tbId);
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                TransferTextbookModel searchBoook = MyTextbookList.FirstOrDefault(book => book.ID == tbId);
                if (searchBoook == null)
                {
                    return;
                }

                MyTextbookList.Remove(searchBoook);
            }));
        }
    }
}
