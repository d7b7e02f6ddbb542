/*
 * Sets up an offline textbook session from a slash-separated parameter string. The constructor
 * fills the static OffLineAppConstants, initializes SDKContext, logs in, loads the locally
 * downloaded book list and registers SDK callbacks. Callers then use LantevanMessage to read the
 * target book's name and size from the server list, DownloadAndExport to export a book already on
 * disk or queue a download, and ExportBook or InportBook to move book packages. SDK callbacks
 * drive the rest: UpdateDownloadProgress either drives the ProgressToOffLine window and opens the
 * book at 100%, or raises DownloadProgressEvent and exports to the remembered save path. Static
 * flags, guarded by one shared lock, allow only one single-book download at a time across
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using lanvoto.core.View.TextBookReader;
using lanvoto.reader.View.Textbook;
using lanvoto.sdkContext;
using lanvoto.transfer.Common;
using lanvoto.transfer;
using lanvoto.utility;
using lanvoto.books;
using lanvoto.models;
using SELMELIO.Models;
using lanvoto.books.ViewModel;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Logs;
using SELMELIO.Utilities;
using SELMELIO.Threading;
using SELMELIO.OsInfo;
using IxneRix.constant;

namespace IxneRix.OffLine
{
    /// <summary>
    /// Holds one offline session, but most settings it writes are static, so a second instance
    /// overwrites what the first put into OffLineAppConstants and the download flags.
    /// </summary>
    public class WeldedexLantevanForOffLine
    {
        /// <summary>
        /// 全部教材列表
        /// </summary>
        private ObservableCollection<TextbookCenterModel> allBookLst = null;
        /// <summary>
        /// LantevanMessage fills this list by appending each time it runs and never clears it, so a
        /// repeated call adds duplicate entries.
        /// </summary>
        public ObservableCollection<TextbookCenterModel> AllBookLst
        {
            get { return allBookLst; }
            set { allBookLst = value; }
        }
        /// <summary>
        /// 我的教材列表
        /// </summary>
        private ObservableCollection<TransferTextbookModel> mTextBookList;
        /// <summary>
        /// 阅读器控件
        /// </summary>
        private TextBookReader mTextBookReader;
        /// <summary>
        /// 掌教平台，下载教材的提示语句
        /// </summary>
        private string info=string.Empty;
        public string Info
        {
            get { return info; }
            set { info = value; }
        }

        public string Chapter = "";

        /// <summary>
        /// The getter creates an empty collection when the field is null, so callers never get null
        /// here, even after null was set.
        /// </summary>
        public  ObservableCollection<TransferTextbookModel> MyTextbookList
        {
            get
            {
                if (mTextBookList == null)
                {
                    mTextBookList = new ObservableCollection<TransferTextbookModel>();
                }

                 return mTextBookList;
            }

            set
            {
                mTextBookList = value;
            }
        }

        public ObservableCollection<ChaptersModel> TvList
        {
            get
            {
                return this.tvList;
            }
            set
            {
                this.tvList = value;
            }
        }

       
        /// <summary>
        /// DownloadAndExport(savepath, type) passes this tree to the SDK when type is "chapter", so
        /// it must be set before that call.
        /// </summary>
        public ChaptersModelList ChaptersTree
        {
            get;
            set;
        }
        private ObservableCollection<ChaptersModel> tvList = new ObservableCollection<ChaptersModel>();//选中章节后形成的特殊树
        public ObservableCollection<ExportBookModel> TextbookList
        {
            get
            {
                return mTextbookList;
            }
            set
            {
                mTextbookList = value;
            }
        }
        private ObservableCollection<ExportBookModel> mTextbookList = new ObservableCollection<ExportBookModel>();

        private double mselectedSize;
        /// <summary>
        /// The constructor sets this to true when BOOK_ID is already in the local list, which makes
        /// DownloadAndExport export the book instead of downloading it.
        /// </summary>
        public bool LocalBook=false;
        /// <summary>
        /// Created in the constructor; its Dispatcher is used to move SDK progress callbacks onto
        /// the window's thread.
        /// </summary>
        public ProgressToOffLine ProgressToOffLine;
        public string bookid="";
 
        /// <summary>
        /// Kept by DownloadAndExport(savepath, type) so that UpdateDownloadProgress can export to
        /// the same path when a download reaches 100; while it is empty, ExportBook returns false.
        /// </summary>
        private string Svaepath = "";
        /// <summary>
        /// pepstr must have at least 8 '/'-separated segments, or the indexing below throws;
        /// segments 0 and 1 are not read. For example, "a/b/B1/U1/R1/E/W1/C1/12" gives BOOK_ID B1,
        /// USER_ID U1, RESOURCE_ID R1, ENV E, USER_ID_WELDEDEX W1, CLIENT_ID C1 and PAGE_NUMBER 12.
        /// </summary>
        public WeldedexLantevanForOffLine(string pepstr, string chapter)
        {
            ProgressToOffLine =new ProgressToOffLine();
            allBookLst = new ObservableCollection<TextbookCenterModel>();
            mTextBookList = new ObservableCollection<TransferTextbookModel>();
            // Routes export progress from ExportBook through SetPackProgressValue to
            // SetPackProgressEvent.
            SetProcessCallback = SetPackProgressValue;
            string[] lantevanArray = pepstr.Split('/');
            // These values are static and are read later by callbacks and by the other methods of
            // every instance.
            bookid = OffLineAppConstants.BOOK_ID = lantevanArray[2]; //书籍id
            OffLineAppConstants.USER_ID = lantevanArray[3]; //用户id
            OffLineAppConstants.RESOURCE_ID = lantevanArray[4]; //资源id
            OffLineAppConstants.ENV = lantevanArray[5]; //判断测试还是线上环境
            OffLineAppConstants.USER_ID_WELDEDEX = lantevanArray[6];//获取掌教用户Id
            OffLineAppConstants.CLIENT_ID = lantevanArray[7]; //客户端ID
            // Because ORDER_TYPE is set to "product" here, the fixed-host branch below is the one
            // taken in this constructor.
            OffLineAppConstants.ORDER_TYPE = "product"; //调用电子教材正式环境
            
            // Only exactly nine segments set a page; otherwise PAGE_NUMBER keeps its earlier
            // value, and later code treats -1 as "no page". A non-numeric ninth segment makes
            // Convert.ToInt32 throw out of the constructor.
            if(lantevanArray.Count()==9){
                OffLineAppConstants.PAGE_NUMBER = Convert.ToInt32(lantevanArray[8]); //定位到章节页
            }
            //获取服务器配置信息
            string host = string.Empty, httpMode = string.Empty;
            try {
                if("product".Equals( OffLineAppConstants.ORDER_TYPE)){
                    host = "https://czpt.mypep.cn/";
                }else{
                  host = ConfigHelper.GetConfigKeyValue("testHost");
                }
                httpMode = "https://";
                // httpMode is a literal just above, so only an empty host reaches this return, and
                // it leaves the constructor before SDK init, login and callback registration.
                if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(httpMode)){
                    MessageBox.Show("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点");
                    return;
                }
                // The host is prepended to whatever SERVER_URL and LOGIN_URL currently hold, with
                // a '/' ensured between them.
                if (!host.EndsWith("/")) host += "/"; //服务器访问地址后面加上/
                OffLineAppConstants.SERVER_URL = host + OffLineAppConstants.SERVER_URL;
                OffLineAppConstants.LOGIN_URL = host + OffLineAppConstants.LOGIN_URL;
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and construction goes on with whatever URLs were
                // built.
                LogHelper.Instance.Error("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点,错误详情：" + ex);
            }
            // An empty eighth segment, e.g. "a/b/B1/U1/R1/E/W1/", throws here before the SDK is
            // initialized.
            if (string.IsNullOrEmpty(OffLineAppConstants.CLIENT_ID))
            {
                throw new Exception("请在配置文件中填写正确的clientid");
            }
            // The steps below run in this order: SDK init with the server URL and client id, then
            // login, then loading the local list that LocalBook is computed from.
            WebApiConstants.HTTPMODE = httpMode;
            //初始化sdkContext
            SDKContext.Instance.Init(OffLineAppConstants.SERVER_URL, OffLineAppConstants.CLIENT_ID, Environment.OSVersion.IsLessThan(SELMELIO.OsInfo.OsVersion.Windows10RTM), "161");
            //登录
            login();
            //获取已下载的教材列表
            ReloadMyTextBooks();
          
            //如果当前书籍，已经有下载了，则直接显示
            if (MyTextbookList.FirstOrDefault(book => book.ID == OffLineAppConstants.BOOK_ID) != null)
            {
                // Checked only once, at construction; later downloads do not update this flag.
                LocalBook = true;
            }
            //注册通知下载消息的回调接口
            SDKContext.Instance.SetNotificationMessageCallBack(SetMessage);
            // ShowAskWindow raises ShowAskWindowEvent and then always returns false to the SDK.
            SDKContext.Instance.SetQuestionRetryDownloadFailCallBack(ShowAskWindow);
            //注册通知下载失败时询问重新下载
            SDKContext.Instance.SetQuestionRetryResourceDownloadFailCallBack(AskRetryDownloadResouce);
            // UpdateDownloadProgress receives every progress report; it removes this registration
            // itself after opening a book at a given page.
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(UpdateDownloadProgress);
            //刷新UI的回调注册
            SDKContext.Instance.SetRemoveTBFromMyTextBookCallBack(RemoveDownloadFailTB);
        }
        /// <summary>
        /// Reuses BaseBookReader.Instance when it already is a TextBookReader and replaces it
        /// otherwise, then runs the BeginInit/EndInit pair before requesting an auth code. Failures
        /// only show a message box and return, so the constructor goes on after a failed login.
        /// </summary>
        private void login()
        {
            //实例化阅读器
            if (BaseBookReader.Instance == null || !(BaseBookReader.Instance is TextBookReader))
            {
                BaseBookReader.Instance = new TextBookReader();
            }
            mTextBookReader = BaseBookReader.Instance as TextBookReader;
            mTextBookReader.BeginInit();
            mTextBookReader.EndInit();
            //调用登录
            Dictionary<String, String> requestParams = new Dictionary<string, string>();
            requestParams["client_id"] = OffLineAppConstants.CLIENT_ID;
            requestParams["user_id"] = OffLineAppConstants.USER_ID;
            //此处为模拟平台方获取授权码
            string host = "";
            //测试和正式环境的区别
            if("product".Equals( OffLineAppConstants.ORDER_TYPE)){
            
            host = ConfigHelper.GetConfigKeyValue("productHost");//获取地址
            host = "https://czpt.mypep.cn/";
            }else{
            host = ConfigHelper.GetConfigKeyValue("testHost");//获取地址
            }
            //sdk接口
            DemoResultModel authCodeResult = null;
            try
            {
                // client_id and user_id are posted as form parameters, with 300000 as the timeout
                // argument; a thrown exception is logged and leaves authCodeResult null.
                string loginResult = HttpHelper.HttpPost(host + "jxw-sdk-web/saas/auth/authorizeCode.json", requestParams, 300000);
                authCodeResult = JsonConvert.DeserializeObject<DemoResultModel>(loginResult);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("登录请求失败：" + ex);
            }
            // State "500110" is the only value treated as success; the returned code and user id
            // are then passed to the SDK Login, where any result other than 0 counts as failure.
            if (authCodeResult != null && authCodeResult.State == "500110")
            {
                DemoLoginModel loginMode = authCodeResult.LoginData;
                int nRes = SDKContext.Instance.Login(loginMode.Code, loginMode.UserId);
                if (nRes != 0)
                {
                    // The message is built from authCodeResult through string.Format, so it shows
                    // that object's ToString text rather than nRes.
                    MessageBox.Show(string.Format("登录失败.[{0}]", authCodeResult));
                    return;
                }
            }
            else
            {
                // When the request threw or returned unparsable JSON, authCodeResult is null and
                // the ?. operator makes the message read "登录失败.[]".
                MessageBox.Show("登录失败.[" + authCodeResult?.State + "]");
                return;
            }
        }


        //预下载
        public OffLineLantevanMessage LantevanMessage()
        {
            // Asks the SDK for page 1 of the book list with a page size of 500, turns each entry
            // into a TextbookCenterModel, and returns the entry matching BOOK_ID. It returns null
            // on an empty response, a null parse result, an ErrorMsg other than "success" or an
            // empty list. An exception, such as a null Data, returns an object whose ErrorMsg
            // holds the raw response.
            OffLineLantevanMessage lantevanVerson = new OffLineLantevanMessage();
            var fstrValue = "";
            try{
            
            //获取教材列表json
            fstrValue = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, "");
            //拿不到数据
            if (string.IsNullOrEmpty(fstrValue))
            {
                LogHelper.Instance.Error("获取教材列表失败：服务器返回数据为空");
                // An empty string and null both end here, before any parsing.
                return null;
            }
            //转换数据
                QueryRootobject bookResult = JsonHelper.Instance.JsonsDeserialize<QueryRootobject>(fstrValue);
            //转换数据成功
            if(null !=  bookResult)
            {
                //json返回状态不成功或者数据为空
                if(bookResult.ErrorMsg != "success" || bookResult.Data.BookList.Count() == 0)
                {
                    // ErrorMsg must be exactly "success"; any other text, even with books present,
                    // yields null.
                    return null;
                }
                //将结果添加到全部图书字典中
                long bookSize = 0;
                // bookSize and resSize are shared across iterations; long.TryParse writes 0 on
                // failure, so an unparsable or missing size becomes 0 and does not carry over from
                // the previous book.
                long resSize = 0;
                foreach(BooksList book in bookResult.Data.BookList)
                {
                    TextbookCenterModel model = new TextbookCenterModel();
                    long.TryParse(book.Detail.BookSize, out bookSize);
                    model.BookSize = bookSize;
                    long.TryParse(book.Detail.ResSize, out resSize);
                    model.ResSize = resSize;
				   
                    // Content and Series both take Detail.Series.
                    model.Content = book.Detail.Series;
                    model.ED = book.Detail.Edition;
                    model.Series = book.Detail.Series;
                    model.ID = book.ID;
                          
                    //无副标题置为空
                    model.SubHeading = string.IsNullOrEmpty(book.Detail.SubHeading) ? "" : book.Detail.SubHeading;
                    model.ModifyTime = book.Detail.PubTime;
                    // The four parts are joined with no separator, so "A", "B", "C" and "D" give
                    // "ABCD"; null parts count as empty strings.
                    model.Name = book.Detail.RkxdName + book.Detail.ZxxkcName + book.Detail.FasciculeName + book.Detail.Edition;
                    // Only Show == 1 grants download access; 0, 2 or any other value gives false.
                    model.IsHasDownloadAccess = book.Detail.Show == 1 ? true : false;
                    model.Show = book.Detail.Show;
                    // Every book from the server list is marked true here, whatever its Show
                    // value.
                    model.IsHasDownload = true;

                    // Entries are appended, so after two calls FirstOrDefault below still finds
                    // the first copy.
                    allBookLst.Add(model);
                }
                  //找到当前这书的模型，并赋值
                    TextbookCenterModel book1 = this.AllBookLst.FirstOrDefault(book => book.ID == OffLineAppConstants.BOOK_ID);
                  if(null != book1)
                  {
                      lantevanVerson.BookName = book1.Name;
                      // BookSize in the result takes the resource size (ResSize), not
                      // model.BookSize. When no entry matches BOOK_ID, the object is returned with
                      // neither field set.
                      lantevanVerson.BookSize =book1.ResSize;
                  }
                  return lantevanVerson;
            }
               // Reached only when deserialization returned null.
               LogHelper.Instance.Error("获取教材列表失败：获取缓存或缓存数据失败");
            return null;
		}
		catch(Exception  e)
		{
		LogHelper.Instance.Error("获取教材列表失败：捕捉到异常"+e.Message.ToString());
            // The raw JSON is appended so the caller can see the response that failed to convert.
            lantevanVerson.ErrorMsg="所有教材列表"+fstrValue;
                   return lantevanVerson;
		}

        }
        /// <summary>  
        /// 根据数据的大小选择显示的单位  
        /// </summary>  
        /// <param name="mSelectedSize">数据大小</param>  
        /// <returns>返回（B、KB、MB、GB）格式的数据大小</returns>  
        private string SelectSize(Int64 mselectedSize)
        {
            //当数据在1kb以下  
            if (mselectedSize < 1024 && mselectedSize > 0)
            {
                //以字节的形式返回  
                return mselectedSize.ToString("0.00") + "B";
            }
            //当数据在1MB以下，但是大于1KB  
            else if (mselectedSize >= 1024 && mselectedSize < 1024 * 1024)
            {
                //将数据转换为B，去mSelectedSize/1024  
                return (mselectedSize / 1024).ToString("0.00") + "KB";
            }
            //当数据在1GB以下，但是大于1MB  
            else if (mselectedSize >= 1024 * 1024 && mselectedSize < 1024 * 1024 * 1024)
            {
                //将数据转换为mb  
                return (mselectedSize / 1024 / 1024).ToString("0.00") + "MB";
            }
            else
            {
                //否则，转化为GB，再返回  
                return (mselectedSize / 1024 / 1024 / 1024).ToString("0.00") + "GB";
            }
        }

        /// <summary>
        /// 通过章节ID 获取章节列表数据(与SDK无关系，是demo请求服务器得到章节列表)
        /// </summary>
        /// <param name="tbid">教材ID</param>          
        private Tuple<bool, ChaptersModelList> InitDataAsync(string tbid)
        {
            Tuple<bool, ChaptersModelList> tplRes = Tuple.Create<bool, ChaptersModelList>(true, new ChaptersModelList());
            bool succeed = true;
            ChaptersModelList tList = new ChaptersModelList();
            if (tList == null || tList.Count == 0)
            {
                // A null from GetChaptersData becomes an empty list, so the returned flag is true
                // even when fetching failed, and an empty tree is the only sign of failure.
                tList = this.GetChaptersData(tbid) ?? new ChaptersModelList();

            }
            tplRes = Tuple.Create(succeed, tList);
            return tplRes;
        }
         /// <summary>
        /// 获取书籍的持续数据列表
        /// </summary>
        /// <returns></returns>
        private ChaptersModelList GetChaptersData(string bookId)
        {
            try
            {
                // The book id is placed in the ids query parameter as given.
                string methods = string.Format("textbook/clist.json?ids={0}", bookId);
                string responseVlaue = WebRequestHelper.HttpGetRequest(methods, 5000, 1);
                ChaptersResultModel model = JsonHelper.Instance.JsonsDeserialize<ChaptersResultModel>(responseVlaue);
                // Result must be "110"; any other value, or a null parse, returns null, and
                // exceptions are logged and also return null.
                if (model == null || model.Result != "110")
                {
                    return null;
                }
                return model.Chapterlist;

            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("章节选择页面中获取章节信息失败.[Reason:{0}]", ex));
            }

            return null;
        }

         //**********下载教材******************
         //实际需求（实际场景是从章节界面进入阅读器，所以是否要做这个弹框，如何获取savepath可能都需要调整）
         /// <summary>
         /// 掌教平台，下载电子书，并导出
         /// </summary>
         public event OffLineDownAndExport offlineDAEevent;
         /// <summary>
         /// When the book is already in MyTextbookList, it is exported straight to savepath.
         /// Otherwise, with a subscriber, type "book" queues a whole-book download (mode 0, no
         /// chapters) and "chapter" queues mode 1 with ChaptersTree. Any other type queues nothing,
         /// still raises offlineDAEevent(true) and returns false. Without a subscriber, a
         /// whole-book download is always queued.
         /// </summary>
         public bool DownloadAndExport(string savepath, string type)
         {
             bool bRes = false;
             try
             {
                 // Stored first so that the 100% progress callback later exports to this path.
                 Svaepath = savepath;
                 TransferTextbookModel model = this.MyTextbookList.FirstOrDefault(book => book.ID == OffLineAppConstants.BOOK_ID);
                 if (model != null)
                 { //因为每次进去默认载入了所有下载的教材放于MyTextbookList中，这里拿不到ID说明并没有下载则直接开始下载即可
                     bRes = this.ExportBook(model, Svaepath);
                     return bRes;
                 }
                 else
                 {
                     if (offlineDAEevent != null)
                     {
                         
                         if (type == "book")
                         {
                             //调用sdk的下载接口AddNewDownloadTask( 章节ID, 1, 章节JSON对象, 目标路径)
                             //目前不要求传入章节数据和目标路径
                             bRes = SDKContext.Instance.AddNewDownloadTask(OffLineAppConstants.BOOK_ID, 0, null, true);
                             if (!bRes)
                             {
                                 return false;
                             }
                         }
                         else if (type == "chapter")
                         {
                             bRes = SDKContext.Instance.AddNewDownloadTask(OffLineAppConstants.BOOK_ID, 1, ChaptersTree, true);
                             if (!bRes)
                             {
                                 return false;
                             }
                         }
                         // Raised only when the chosen task was accepted or when the type matched
                         // neither branch; a refused task returns false without raising it.
                         offlineDAEevent(true);
                     }
                     else
                     {
                         //调用sdk的下载接口AddNewDownloadTask( 章节ID, 1, 章节JSON对象, 目标路径)
                         //目前不要求传入章节数据和目标路径
                         bRes = SDKContext.Instance.AddNewDownloadTask(OffLineAppConstants.BOOK_ID, 0, null, true);
                     }

                     return bRes;
                 }
             }
             catch (Exception exce)
             {
                 LogHelper.Instance.Error("下载或导出书籍失败：" + exce);
                 return false;
             }
         }
         //掌教平台下载书籍
         private static object _lock = new object();
         /// <summary>
         /// Set after a task is accepted; cleared by CancelDownload or when the window-driven
         /// progress path reaches 100.
         /// </summary>
         public static volatile bool isDownLoadBooking = false;
         public static volatile bool isCancelBooking = false;

         /// <summary>
         /// Set when a download starts; CancelDownload does not reset it.
         /// </summary>
         public static volatile string currentDownLoadBook = "";

         /// <summary>
         /// 下载书籍
         /// </summary>
         /// <param name="bookId">书籍id</param>
         public void DownloadAndExport(string bookId)
         {
             // While a download is running, the request only shows a waiting message and queues
             // nothing, so the new bookId is dropped. A refused task shows a no-permission message
             // and leaves the busy flag false, so a later call can try again.
             lock (_lock)
             {
                 if (!isDownLoadBooking)
                 {
                     bool bReq = SDKContext.Instance.AddNewDownloadTask(bookId, 0, null, true);
                     if (!bReq)
                     {
                         ((Label)ProgressToOffLine.prolable).Content = "没有权限下载";
                         // The window is shown from the caller's thread, inside the lock.
                         ProgressToOffLine.Show();
                         return;
                     }
                     ProgressToOffLine.Show();
                     currentDownLoadBook = bookId;
                     isDownLoadBooking = true;
                 }
                 else
                 {
                     ((Label)ProgressToOffLine.prolable).Content = "等待下载完成";
                     ProgressToOffLine.Show();
                 }
             }
         }
         /// <summary>
         /// 取消下载书籍
         /// </summary>
         public static Thread CancelDownload(string bookId)
         {

             // Work runs on the thread returned to the caller, which can Join it to wait. Under
             // the shared lock it cancels and then deletes the book, each in its own try, so the
             // delete is still tried when the cancel throws. Each failure is logged and sent to
             // the auditing store.
             var auditingStoreService = new IxneRix.WeldedexApplication.AuditingStoreService();
             return ThreadEx.Run(() =>
                 {

                     lock (_lock)
                     {
                        
                         // A blank id or an idle state skips both SDK calls, but the flags below
                         // are still reset.
                         if (!string.IsNullOrWhiteSpace(bookId) && isDownLoadBooking)
                         {
                             try
                             {
                                 SDKContext.Instance.CancelDownloadTextBookByTBId(bookId);
                                 App.Logger.Info("取消下载教材 " + bookId);

                             }
                             catch (Exception ex)
                             {

                                 App.Logger.Error(ex, "取消下载教材文件出错");
                                 auditingStoreService.SaveAsync("书的ID" + bookId, "CancelDownload-" +
                                                    "取消下载教材文件出错",
                                                    ex, "");
                             }
                             try
                             {
                                 SDKContext.Instance.DeleteTextBook(bookId);
                                 App.Logger.Info("删除下载教材 " + bookId);
                             }
                             catch (Exception ex)
                             {
                                 App.Logger.Error(ex, "删除下载教材出错");
                                 auditingStoreService.SaveAsync("书的ID" + bookId, "CancelDownload-" +
                                                     "删除下载教材出错",
                                                     ex, "");
                             }


                         }
                         // Reset whatever the outcome of the cancel and delete, so a new download
                         // can start afterwards.
                         WeldedexLantevanForOffLine.isDownLoadBooking = false;
                         WeldedexLantevanForOffLine.isCancelBooking = false;
                     }
                 });
         }
         /// <summary>
         /// 获取已下载的教材列表
         /// </summary>
         /// <param name="strInitXD">学段</param>
         /// <param name="strInitXK">学科</param>
         /// <param name="strInitLY">列表来源类型</param>
         private void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
         {
             // Loads only while the list is empty; once it holds any book, further calls add
             // nothing.
             if (MyTextbookList == null || MyTextbookList.Count == 0)
             {
                 List<TransferTextbookModel> myTextBooksList = SDKContext.Instance.GetLocalMyTextbookList();
                 if (myTextBooksList == null)
                 {
                     return;
                 }
                 foreach (TransferTextbookModel book in myTextBooksList)
                 {
                     // IsShowContinue is true only when ResourceDownload is 1 and the book has
                     // IsDownloadResource 0 or TransType 1. For example, ResourceDownload 1 with
                     // IsDownloadResource 1 and TransType 0 gives false.
                     if (CommonParamter.Instance.ResourceDownload == 1 && (book.IsDownloadResource == 0 || book.TransType == 1))
                     {
                         book.IsShowContinue = true;
                     }
                     else
                     {
                         book.IsShowContinue = false;
                     }

                     // Every loaded book starts with TransState 0, whatever the SDK reported.
                     book.TransState = 0;

                     MyTextbookList.Add(book);
                 }
             }
         }

         /// <summary>
         /// 询问窗口
         /// </summary>
         /// <returns></returns>
         public event ShowAskWindowHandler ShowAskWindowEvent;
         /// <summary>
         /// Raises the event with BOOK_ID and false, then returns false to the SDK whether or not
         /// anything subscribed.
         /// </summary>
         private bool ShowAskWindow()
         {
             if (ShowAskWindowEvent != null)
             {
                 ShowAskWindowEvent(OffLineAppConstants.BOOK_ID, false);
             }

             return false;
         }
         //下载失败时询问重新下载资源
         public event AskRetryDownloadResouceHandler AskRetryDownloadResouceEvent;
         /// <summary>
         /// The failure count is not passed to the event; the SDK always gets false back.
         /// </summary>
         private bool AskRetryDownloadResouce( int failResoourceCount)
         {
             if (AskRetryDownloadResouceEvent != null)
             {
                 AskRetryDownloadResouceEvent(OffLineAppConstants.BOOK_ID, false);
             }
             return false;
         }
         /// <summary>
         /// 错误消息提示操作文本
         /// </summary>
         private void SetMessage(string tbId, string message, DownloadMsgEnum downloadMsgEnum)
         {
             // Only UserStateError is handled; every other message kind is ignored. Killing
             // "OffLineWeldedex" ends every process of that name, which can include this one.
             if (downloadMsgEnum == DownloadMsgEnum.UserStateError)
             {
                 MessageBox.Show("您的账户状态异常,请重新登录!");
                 KillProcess("OffLineWeldedex");
             }
         }
         /// <summary>
         /// ProcessName is compared exactly, without the ".exe" extension, and every match is
         /// killed; exceptions from Kill are not caught here.
         /// </summary>
         public void KillProcess(string processName)
         {
             //获取进程名称
             System.Diagnostics.Process[] myProcesses = System.Diagnostics.Process.GetProcesses();
             foreach (System.Diagnostics.Process thisProcess in myProcesses)
             {
                 if (thisProcess.ProcessName == processName)
                 {
                     //Kill（）强制关闭进程
                     thisProcess.Kill();
                 }
             }
         }
         /// <summary>
         /// 下载进度回调事件
         /// </summary>
         public event DownloadProgressHandler DownloadProgressEvent;
         /// <summary>
         /// 更新下载教材进度
         /// </summary>
         /// <param name="transmodel">教材的实体类</param>
         private void UpdateDownloadProgress(TransferTextbookModel transmodel)
         {
             // A true ShowProgress entry for this book selects the window path; a missing or false
             // entry raises DownloadProgressEvent instead and exports when the value reaches 100.
             if (OffLineCommon.ShowProgress.ContainsKey(transmodel.TextBookId)
                 && OffLineCommon.ShowProgress[transmodel.TextBookId])
             {
                 // Invoke is synchronous, so the SDK's callback thread waits until the window's
                 // thread has handled the update.
                 ProgressToOffLine.Dispatcher.Invoke(new Action(() =>
                 {

                     // Only exactly 100 ends the download; any other value updates the bar and
                     // label.
                     if (transmodel.TransProgress == 100)
                     {
                         isDownLoadBooking = false;
                         ProgressToOffLine.Close();
                         
                         //如果配置文件有配置页码，则打开书籍并定位到页码
                         if (OffLineAppConstants.PAGE_NUMBER != -1)
                         {
                             // A separate thread waits 1000 ms before opening the book at
                             // PAGE_NUMBER on the window's thread and then unregisters the
                             // progress callback; the other branch keeps the callback and reports
                             // the download instead.
                             Thread thread = new Thread(()=>{
                                            Thread.Sleep(1000);
                                            ProgressToOffLine.Dispatcher.Invoke(new Action(() =>
                                            {
                                                  SDKContext.Instance.OpenBook(transmodel.TextBookId.ToString(), OffLineAppConstants.PAGE_NUMBER);
                                                  
                                                SDKContext.Instance.SetNotificationDownloadProgressCallBack(null);
                                             
                                            }));
                                         
                             });
                             thread.Start();
                         }
                         else
                         {
                             SDKContext.Instance.OpenBook(transmodel.TextBookId);
                             // Runs only when no page was given, right after the book opens.
                             updateUserBookDownStatus();
                         }
                         
                     }
                     else
                     {
                         ((ProgressBar)ProgressToOffLine.progressBar1).Visibility = Visibility.Visible;
                         ((Label)ProgressToOffLine.prolable).Content = "已完成" + transmodel.TransProgress.ToString() + "%";
                         // The label shows the raw value, e.g. 40 gives "已完成40%", and AddProgress
                         // gets the same number.
                         ProgressToOffLine.AddProgress(transmodel.TransProgress);

                     }
                 }
                     ));

             }
             else
             {
                 if (DownloadProgressEvent != null)
                 {
                     // Raised before the export check, so subscribers also see the final 100.
                     DownloadProgressEvent(transmodel.TextBookId, transmodel.TransProgress);

                 }
                 if (transmodel.TransProgress == 100)
                 {
                     // Svaepath is empty unless DownloadAndExport(savepath, type) ran first, and
                     // then ExportBook returns false.
                     this.ExportBook(transmodel, Svaepath);

                 }
             }
           

         }
         /// <summary>
         /// 通知平台  已经下载这本书
         /// </summary>
         private void updateUserBookDownStatus()
         {
             // The values come from AppConstants; in this class only openBook writes
             // AppConstants.RESOURCE_ID. downloadFlag 1 marks the book as downloaded.
             Dictionary<string, object> dic = new Dictionary<string, object>();
             dic.Add("bookId", AppConstants.RESOURCE_ID);
             dic.Add("userId", AppConstants.USER_ID_WELDEDEX);
             dic.Add("downloadFlag", 1);
             utils.HttpHelper0.postJson("http://203.0.113.10:8866/api/course/api/v1/courseUserBook/necipub/addUserBookStatus", dic);
         }

         //**导出*****
         /// <summary>
         /// 取消导出电子书的回调
         /// </summary>
         public CancelExportBook CancelExportBookCallback { get; set; }

         /// <summary>
         /// 导出电子书时，进度条相关的回调
         /// </summary>
         public SetProcess SetProcessCallback { get; set; }
         /// <summary>
         /// 导出电子书
         /// </summary>
         /// <param name="bookModel">书籍的实体类</param>
         public bool ExportBook(TransferTextbookModel bookModel, string destPath)
         {
             // Returns false after logging when the model is null or has an empty ID or the path
             // is empty. Otherwise it hands the SDK SetProcessCallback, which the constructor sets
             // to SetPackProgressValue, and CancelExportBookCallback, which stays null unless a
             // caller sets it. Exceptions are logged and also return false.
             try
             {
                 if (bookModel == null || string.IsNullOrEmpty(bookModel.ID) || string.IsNullOrEmpty(destPath))
                 {
                     LogHelper.Instance.Error("导出书籍失败：书籍号为空！");
                     return false;
                 }

                 return SDKContext.Instance.ExportBook(bookModel, destPath, SetProcessCallback, CancelExportBookCallback);
             }
             catch (Exception ee)
             {
                 LogHelper.Instance.Error("导出书籍失败：" + ee);
                 return false;
             }
         }

         /// <summary>
         /// Receives export progress through SetProcessCallback, with the book id and progress
         /// value passed along unchanged.
         /// </summary>
         public event SetPackProgressHandler SetPackProgressEvent;
         /// <summary>
         /// 设置打包进度条
         /// </summary>
         /// <param name="progress">进度</param>
         private void SetPackProgressValue(string id, int progress)
         {
             if (SetPackProgressEvent != null)
             {
                 SetPackProgressEvent(id, progress);
             }
         }


         //**导入*************
         /// <summary>
         /// 导入单个电子书
         /// </summary>
         /// <param name="inportpath">导入电子书的路径</param>
         public void InportBook(string inportpath)
         {
             // The single path is wrapped in an array; the SDK gets showQuestionCallBack for
             // questions and processValeCallBack for progress, with null for the other callbacks.
             string[] settings = { inportpath };
             try
             {
                 SDKContext.Instance.InportBook(settings, null, showQuestionCallBack, null, null, processValeCallBack);
             }
             catch (Exception ex)
             {
                 // The message shows the exception text and the path that was being imported.
                 MessageBox.Show("导入教材时出错" + ex.Message + "路径：" + settings[0]);

             }
         }
         // 显示选择窗口
         private bool showQuestionCallBack(string strMessage)
         {
             // Returns false for every question, whatever the message.
             return false;
         }

         public event InportBookHandler InportBookEvent;
         // 更新进度条
         private void processValeCallBack(double nValue)
         {
             //在这改进度
             if (InportBookEvent != null)
             {
                 // Progress goes only to InportBookEvent subscribers; without one it is dropped.
                 InportBookEvent(nValue);
             }
         }
         public delegate void InportBookHandler(double value);
         public delegate void OffLineDownAndExport(bool result);

         public delegate void ShowAskWindowHandler(string bookid, bool result);

         public delegate void AskRetryDownloadResouceHandler(string bookid, bool result);

         public delegate void DownloadProgressHandler(string bookid, int progress);

         public delegate void SetPackProgressHandler(string id, int progress);

         //**openbook************
         public void openBook(string msg, string resourceId, int pageNumber, System.Windows.Window window = null)
         {
             // Runs synchronously on the reader's dispatcher and writes the AppConstants book id,
             // resource id and page before opening. A page of -1 opens the book without a
             // position.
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
                 catch (Exception ex)
                 {
                     // Any exception from opening is reported as an account problem, and every
                     // process named "weldedex" is killed, which differs from the
                     // "OffLineWeldedex" name used in SetMessage.
                     MessageBox.Show("您的账户状态异常,请重新登录!");
                     KillProcess("weldedex");
                 }
             }
                 ));
         }

         /// <summary>
         ///中心侧工具请求移除缓存目录的记录(下载教材时发生异常导致下载失败或者异常搪塞提前结束等情况)
         /// </summary>
         private void RemoveDownloadFailTB(string tbId)
         {
             Console.WriteLine("RemoveDownloadFailTB:" + tbId);
             // ObservableCollection raises its change notifications on the thread that changes it,
             // so the removal runs on the application dispatcher.
             Application.Current.Dispatcher.Invoke(new Action(
                 () =>
                 {
                     // Only the first book with this ID is removed; when none matches, nothing
                     // changes.
                     TransferTextbookModel downloadFailTextbook = MyTextbookList.FirstOrDefault(book => book.ID == tbId);
                     //如果不存在引起下载失败的教材在我的教材列表中
                     if (downloadFailTextbook == null)
                         return;
                     MyTextbookList.Remove(downloadFailTextbook);
                 }
                 ));
         }
    }
}
