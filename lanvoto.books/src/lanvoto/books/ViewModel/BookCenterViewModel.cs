/*
 * Drives a textbook search screen. It builds the XD, XK and LY filter lists, sends a paged search
 * to the book API, and turns each reply into display models with locally cached covers. The list,
 * the paging numbers and the loading indicators are published through change-notifying properties.
 * InitData runs InitComboxData before InitTextbookData so the search reads filled-in selections,
 * and downloadedBookList must already be filled by GetUserDownloadBookList for books to be marked
 * as downloaded. InitTextbookData hands its work to lambdas passed to to.UiThread and to.Thread,
 * and the shared tempKeyStr field lets it skip a repeated request key and drop a reply once a
 * later call has replaced that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using SELMELIO.Utilities;
using System.Diagnostics;
using SELMELIO.Enums;
using SELMELIO.Models;
using SELMELIO.Windows;
using SELMELIO.Logs;
using SELMELIO.LocalDB;
using SELMELIO.Api;
using SELMELIO.Models.Book;
using SELMELIO.Configuration.Models;
using SELMELIO.Configuration;
using SELMELIO.SelvaRa.Access;
using SELMELIO.SelvaRa.Resource;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Auth;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Enums;
using lanvoto.models;

namespace lanvoto.books.ViewModel
{
    public partial class BookCenterViewModel : BaseModel
    {
        #region 学段学科来源字段

        /// <summary>
        /// 学段集合
        /// </summary>
        private MetaList _xdLst;

        /// <summary>
        /// 当前选中学段
        /// </summary>
        private MetaModel _selectXD;

        /// <summary>
        /// 学科集合
        /// </summary>
        private MetaList _xkLst;

        /// <summary>
        /// 当前选中学科
        /// </summary>
        private MetaModel _selectXK;

        /// <summary>
        /// 来源集合
        /// </summary>
        private MetaList _lyLst;

        /// <summary>
        /// 来源选择器
        /// </summary>
        private MetaModel _selectLY;
        #endregion

        private TransFileCommonHelper transFiel;

        public EventHandler NotifyTokenInvalidHandler;

        /// <summary>
        /// 已下载的教材ID列表
        /// </summary>
        internal List<string> downloadedBookList = new List<string>();

        /// <summary>
        /// Request key of the most recent InitTextbookData call. A new call carrying the same key
        /// returns at once, and a worker lambda whose key no longer matches discards its reply.
        /// </summary>
        private string tempKeyStr;

        public volatile int countRequest;

        /// <summary>
        /// 初始化设置分页控件
        /// </summary>
        public SetPagingControl SetPagingControlCallBack { get; set; }

        /// <summary>
        /// 是否显示审核问题描述按钮
        /// </summary>
        Visibility _showAuditQuestionBtn;
        public Visibility ShowAuditQuestionBtn
        {
            get
            {
                return _showAuditQuestionBtn;
            }
            set
            {
                _showAuditQuestionBtn = value;
                // The string passed to NotifyPropertyChanged must match the property name exactly,
                // or bindings on this property never refresh; every setter in this class follows
                // the same pattern.
                NotifyPropertyChanged("ShowAuditQuestionBtn");
            }
        }

        private Visibility mShowNoDataMessage;
        /// <summary>
        /// 显示无数据状态
        /// </summary>
        public Visibility ShowNoDataMessage
        {
            get { return mShowNoDataMessage; }
            set
            {
                mShowNoDataMessage = value;

                NotifyPropertyChanged("ShowNoDataMessage");
            }
        }
        /// <summary>
        /// 显示加载等待成功控件
        /// </summary>
        private Visibility mShowWaitingControl;
        /// <summary>
        /// 晒出哪个开始控件
        /// </summary>
        public Visibility ShowWaitingControl
        {
            get { return mShowWaitingControl; }
            set
            {
                mShowWaitingControl = value;

                NotifyPropertyChanged("ShowWaitingControl");
            }
        }

        /// <summary>
        /// 当前页数量设置
        /// </summary>
        int mCurPageNum = 1;

        public int CurPageNum
        {
            get
            {
                return mCurPageNum;
            }
            set
            {
                // Unlike most properties here, this setter raises no change notification, so the
                // view learns the current page only through SetPagingControlCallBack.
                mCurPageNum = value;
            }
        }

        /// <summary>
        /// Twelve items per page, the same value as the default pageSize argument of
        /// InitTextbookData.
        /// </summary>
        public readonly static int PAGESIZE = 12;
        /// <summary>
        /// 总页数
        /// </summary>
        int mTotlePage = 10;

        /// <summary>
        /// 设置总页数
        /// 当总页数<=1时，不显示后继按钮，当当前页数等于总页数时，不显示后继按钮
        /// </summary>
        public int TotlePage
        {
            get
            {
                return mTotlePage;
            }
            set
            {
                // No change notification is raised here either; the paging control receives the
                // total from SetPagingControlCallBack, for example (1, 0) when a search comes back
                // empty.
                mTotlePage = value;
            }
        }

        /// <summary>
        /// 清空下载列表
        /// </summary>
        internal void ClearDownloadList()
        {
            // A new list instance replaces the old one instead of clearing it, so anything still
            // holding the previous reference keeps the old ids.
            downloadedBookList = new List<string>();
        }

        /// <summary>
        /// 学段集合
        /// </summary>
        public MetaList XDLst
        {
            get
            {
                return _xdLst;
            }
            set
            {
                _xdLst = value;
                NotifyPropertyChanged("XDLst");
            }
        }

        /// <summary>
        /// 当前选中学段
        /// </summary>
        public MetaModel SelectXD
        {
            get
            {
                return _selectXD;
            }
            set
            {
                _selectXD = value;
                NotifyPropertyChanged("SelectXD");
            }
        }

        /// <summary>
        /// 学科集合
        /// </summary>
        public MetaList XKLst
        {
            get
            {
                return _xkLst;
            }
            set
            {
                _xkLst = value;
                NotifyPropertyChanged("XKLst");
            }
        }

        /// <summary>
        /// 来源集合
        /// </summary>
        public MetaList LYLst
        {
            get
            {
                return _lyLst;
            }
            set
            {
                _lyLst = value;
                NotifyPropertyChanged("LYLst");
            }
        }

        /// <summary>
        /// 当前选中学科
        /// </summary>
        public MetaModel SelectXK
        {
            get
            {
                return _selectXK;
            }
            set
            {
                _selectXK = value;
                NotifyPropertyChanged("SelectXK");
            }
        }

        /// <summary>
        /// 来源选择器
        /// </summary>
        public MetaModel SelectLY
        {
            get
            {
                return _selectLY;
            }
            set
            {
                _selectLY = value;
                NotifyPropertyChanged("SelectLY");
            }
        }

        #region 书籍列表字段

        /// <summary>
        /// 书籍列表
        /// </summary>
        private ObservableCollection<TextbookCenterModel> _bookLst;
        /// <summary>
        /// 书籍列表展示处理器
        /// </summary>
        public ObservableCollection<TextbookCenterModel> BookLst
        {
            get
            {
                return _bookLst;
            }
            set
            {
                _bookLst = value;
                NotifyPropertyChanged("BookLst");
            }
        }

        /// <summary>
        /// 当前选中的教材信息
        /// </summary>
        private TextbookCenterModel _selectBookInfo;
        /// <summary>
        /// 获取或者设置当前选中的教材信息
        /// </summary>
        public TextbookCenterModel SelectBookInfo
        {
            get
            {
                return _selectBookInfo;
            }
            set
            {
                _selectBookInfo = value;
                NotifyPropertyChanged("SelectBookInfo");
            }
        }
        #endregion
        /// <summary>
        /// 搜索关键字
        /// </summary>
        private string _keyword;
        /// <summary>
        /// 获取或者设置搜索关键字
        /// </summary>
        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                _keyword = value;
                NotifyPropertyChanged("Keyword");
            }
        }

        /// <summary>
        /// 是否要隐藏审核按钮
        /// </summary>
        private double _auditOpacity = 1;
        public double AuditOpacity
        {
            get
            {
                return _auditOpacity;
            }
            set
            {
                _auditOpacity = value;
                NotifyPropertyChanged("AuditOpacity");
            }
        }
        #region 下载标识
        /// <summary>
        /// 是否允许下载
        /// </summary>
        private bool _isHasDownloadAccess = true;
        /// <summary>
        /// 是否允许教材下载
        /// </summary>
        public bool IsHasDownloadAccess
        {
            get
            {
                return _isHasDownloadAccess;
            }
            set
            {
                _isHasDownloadAccess = value;
                NotifyPropertyChanged("IsHasDownloadAccess");
            }
        }
        #endregion
        #region  是否显示列表
        /// <summary>
        /// 是否显示数据
        /// </summary>
        private bool _isShowBookList = true;
        /// <summary>
        /// 是否需要显示数据列表
        /// </summary>
        public bool IsShowBookList
        {
            get
            {
                return _isShowBookList;
            }
            set
            {
                _isShowBookList = value;
                NotifyPropertyChanged("IsShowBookList");
            }
        }
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public BookCenterViewModel()
        {

        }

        /// <summary>
        /// 获取用户已经依次的书籍列表
        /// </summary>
        internal void GetUserDownloadBookList()
        {
            #region 1 从数据库获取数据信息
            // Ids of the textbooks recorded locally for the current SELMELIOAccount user; they are
            // matched against the server list below.
            var didList = new TextbookLocalResMgr().GetUserTextbookIdList(SELMELIOAccount.UserID);
            string didStr = string.Join(",", didList);
            Console.WriteLine(didStr);
            if (!string.IsNullOrEmpty(didStr))
            {
                didStr = "did in (" + didStr + ")";
            }
            #endregion
            #region 2 根据下载信息查询获取教材列表信息
            // Unfiltered search for page 1 with up to 1000 items; a locally recorded book that the
            // server does not return within these 1000 is never counted as downloaded.
            string strResp = GetTextbookList("", "", "", "", 1, 1000);
            //1 读取请求返回
            TextbookListModel respModel = strResp.ToObject<TextbookListModel>();
            // When the reply cannot be parsed or reports a total of zero, downloadedBookList is
            // left as it was rather than emptied.
            if (respModel != null && respModel.total > 0)
            {
                downloadedBookList.Clear();
                respModel.data.ForEach((book) =>
                {
                    // Keeps only ids that are both stored locally and returned by the server, each
                    // id once. Example: local [a, b, c] and server [b, c, d] give [b, c].
                    if (didList.Contains(book.id) && !downloadedBookList.Contains(book.id))
                    {
                        downloadedBookList.Add(book.id);
                    }
                });
            }
            #endregion
        }

        /// <summary>
        /// 初始化数据内容
        /// </summary>
        internal void InitData()
        {
            // The selections must be in place first, because InitTextbookData reads SelectXD,
            // SelectXK and SelectLY to build its query.
            InitComboxData();//初始化数据，下拉列表

            #region 5 获取页面导航值
            // Page 1 with a placeholder total of 10. The real total is written later by the UI
            // lambda in InitTextbookData from the server's pagetotal.
            CurPageNum = 1;//当前页号
            TotlePage = 10;//总页数
            #endregion
            InitTextbookData();//加载教材数据
            if (SetPagingControlCallBack != null)
            {
                // Passes the current CurPageNum and TotlePage values to the paging control
                // whenever a callback is registered.
                SetPagingControlCallBack(CurPageNum, TotlePage);
            }
        }

        /// <summary>
        /// 根据学段学科以及来源进行跳转，初始化数据内容
        /// </summary>
        /// <param name="strInitXD"></param>
        /// <param name="strInitXK"></param>
        /// <param name="strInitLY"></param>
        internal void InitComboxData(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            #region 初始化【学段】数据
            // The XD options come from the "data" array of the JSON returned by XdXkAccess.GetXD.
            // The "全部" entry with an empty id is appended last, whereas the LY list below puts it
            // first.
            var xdList = JsonToObject.CreateBuilder().FromJson(XdXkAccess.GetXD()).Build().GetList<MetaModel>("data");
            xdList.Add(new MetaModel() { id = "", name = "全部" });
            #region 设置初始化选中初始值
            // strInitXD must not be null, since Equals is called on it; the defaults are empty
            // strings.
            if (!strInitXD.Equals(""))
            {
                // An id that is not in the list leaves the current SelectXD untouched.
                var selectXD = xdList.FirstOrDefault(o => o.id == strInitXD);

                if (selectXD != null)
                {
                    SelectXD = selectXD;
                }
            }
            #endregion
            // The list is assigned only when object.Equals reports a difference, which avoids
            // raising a redundant XDLst notification.
            if (!Equals(XDLst, xdList))
            {
                XDLst = xdList;
            }
            #endregion

            #region 初始化【学科】数据
            // Outside a web request HttpContext.Current is null, so the null-conditional and
            // coalescing operators give an empty subject id.
            string initXK = System.Web.HttpContext.Current?.Request["subject"] ?? "";
            if (SelectXD == null)
            {
                // With no stage chosen, XdXkAccess.FindXD is asked for an XD based on the subject
                // request value, and its result may still be null.
                SelectXD = XdXkAccess.FindXD(initXK);
            }

            // "xd_all" is the lookup key used when no XD is selected; otherwise the selected XD's
            // id picks its XK list.
            string key = SelectXD == null ? "xd_all" : SelectXD.id;
            if (XdXkAccess.dictT3_XKbyXD.ContainsKey(key))
            {
                XKLst = XdXkAccess.dictT3_XKbyXD[key];

                #region 设置初始化选中初始值
                // A requested XK is applied only when the XK list for the chosen XD contains it.
                if (!strInitXK.Equals("") && XKLst.Exists(o => o.id == strInitXK))
                {
                    var selectXK = XKLst.FirstOrDefault(o => o.id == strInitXK);

                    // Assigns only when the id actually changes, so an unchanged selection raises
                    // no SelectXK notification.
                    if (selectXK != null && (SelectXK == null || !SelectXK.id.Equals(selectXK.id)))
                    {
                        SelectXK = selectXK;
                    }
                }
                #endregion

                if (SelectXK == null)
                {
                    // Without a selection, the subject from the request is preferred, then the
                    // first entry whose id is not empty. Example: a list ["" 全部, "a", "b"] with no
                    // matching subject selects "a".
                    SelectXK = XKLst.Find(o => o.id == initXK) ??
                               (XKLst.Find(o => o.id != ""));
                }
            }
            else
            {
                // An XD with no entry in dictT3_XKbyXD gets a one-item XK list holding only "全部",
                // which is selected.
                XKLst = new MetaList() { new MetaModel() { id = "", name = "全部", tag = "ck_xk" } };
                SelectXK = XKLst[0];
            }
            #endregion

            #region 初始化【来源】数据

            var lyList = JsonToObject.CreateBuilder().FromJson(LyAccess.GetLY()).Build().GetList<MetaModel>("data");

            // A missing or unparsable LY reply becomes an empty list, so the Insert below cannot
            // fail on null.
            lyList = lyList ?? new MetaList();

            // Putting "全部" at index 0 makes it the first LY option.
            lyList.Insert(0, new MetaModel() { id = "", name = "全部", tag = "T3_LY" });
            #region 设置初始化选中初始值
            if (!strInitLY.Equals(""))
            {
                var selectLY = lyList.FirstOrDefault(o => o.id == strInitLY);

                if (selectLY != null)
                {
                    SelectLY = selectLY;
                }
            }
            #endregion
            if (!Equals(LYLst, lyList))
            {
                LYLst = lyList;
            }
            #endregion

            #region 初始化搜索关键字

            // The fallbacks guarantee that all three selections are non-null before
            // InitTextbookData reads their ids. They are new objects, not entries of the lists.
            SelectXD = SelectXD ?? new MetaModel() { id = "", name = "全部", tag = "T3_XD" };
            SelectXK = SelectXK ?? new MetaModel() { id = "", name = "全部", tag = "ck_xk" };
            SelectLY = SelectLY ?? new MetaModel() { id = "", name = "全部", tag = "T3_LY" };
            #endregion

        }

        /// <summary>
        /// 初始化下载查询数据
        /// </summary>
        internal void InitTextbookData(bool fromOut = false, string strInitXD = "", string strInitXK = "", string strInitLY = "", string keyword = "", int pageNum = 1, int pageSize = 12, bool isUpdate = false)
        {
            #region 如果是外部调用，直接根据参数先还原筛选条件

            // An external caller's filter ids are applied to the selections before the query is
            // built from them.
            if (fromOut)
            {
                InitComboxData(strInitXD, strInitXK, strInitLY);
            }

            #endregion

            string keyStr = System.Web.HttpContext.Current?.Request["key"];
            string rkxd = "";//入库学段 若为空表示全部
            string zxxkc = "";//学科 若为空表示全部
            string publisher = "";// 来源
            string name = "";// 查询关键字
            int pageno = 1;
            // EveryTotal is used only when pageSize is 0 or less; otherwise pageSize wins.
            // Example: pageSize 12 sends 12, pageSize 0 sends EveryTotal.
            int pagesize = CacheTextBookInfo.Instance.EveryTotal;
            // An empty id means "all" and is sent as an empty string, and the same holds for XK
            // and LY below.
            if (this.SelectXD != null && !string.IsNullOrEmpty(this.SelectXD.id))
            {
                rkxd = this.SelectXD.id;
            }
            if (this.SelectXK != null && !string.IsNullOrEmpty(this.SelectXK.id))
            {
                zxxkc = this.SelectXK.id;
            }

            if (this.SelectLY != null && !string.IsNullOrEmpty(this.SelectLY.id))
            {
                publisher = this.SelectLY.id;
            }
            // Only a non-empty keyword is searched and copied into Keyword; an empty argument
            // sends an empty name even if Keyword holds text.
            if (!string.IsNullOrEmpty(keyword))
            {
                this.Keyword = name = keyword;
            }
            // A page number of 0 or less falls back to page 1.
            if (pageNum > 0)
            {
                pageno = pageNum;//页数
            }
            if (pageSize > 0)
            {
                pagesize = pageSize;//每页数目
            }
            // 还原统一关键字
            if (string.IsNullOrWhiteSpace(keyStr))
                keyStr = Guid.NewGuid().ToString();

            // A repeated request key ends the call with no query. Without a "key" request value
            // each call draws a new Guid, so such calls always proceed.
            if (tempKeyStr == keyStr)
            {
                return;
            }
            else
            {
                tempKeyStr = keyStr;
            }

            #region 开启线程加载教材数据

            // Before the fetch, the no-data message is hidden and the waiting indicator shown;
            // later, only the reply branches hide the indicator again.
            to.UiThread(() =>
            {
                ClearBookList("");//清空目录菜单列表

                #region 加载友情提醒方法，设置等待结果集返回
                //设置等待加载标识，防止未加载完成，用户鼠标滚动加载
                ShowNoDataMessage = Visibility.Collapsed;
                ShowWaitingControl = Visibility.Visible;//加载等待，正在加载数据，方法结果集返回后，停止显示
                Console.WriteLine(@"开始加载教材_" + keyStr);
                #endregion
            });


            to.Thread(() =>
            {
                #region 执行http请求

                #region 2  请求httpServer获取教材列表信息
                logic.Instace().GetUrlContanLockComments(key: keyStr);//查询教材列表写日志
                // The filter, keyword and paging values were captured above, so the query uses
                // what the selections held when the call started.
                var resp = GetTextbookList(rkxd, zxxkc, publisher, name, pageno, pagesize);

                #endregion

                #region 3 解析获取的数据
                //3.1 读取结果信息的有效性
                if (tempKeyStr != keyStr)
                {
                    // A later call has replaced tempKeyStr while this request was running, so this
                    // reply is dropped without touching the list or the indicators.
                    return;
                }
                TextbookListModel booksList = resp.ToObject<TextbookListModel>();
                // Null parse results, a total of 0 or less, and a null or empty data list are all
                // handled as "no results".
                if (booksList == null || booksList.total <= 0 || booksList.data == null || booksList.data.Count <= 0)
                {

                    logic.Instace().GetUrlContanLockComments(empty: keyStr);
                    Console.WriteLine(@"数据为空_" + keyStr);

                    #region 5 UI界面处理响应结果数据信息
                    to.UiThread(() =>
                    {
                        //设置查询结果为空标识
                        ShowNoDataMessage = Visibility.Visible;
                        //设置当前加载完成，加载数据中等待标识就不用再展示了
                        ShowWaitingControl = Visibility.Collapsed;//加载等待，正在加载数据，方法结果集返回后，停止显示

                        #region 回调更新分页页数的数据   
                        //当上一页CurPageNum处于数字加一时，并且当前页的数量大于1时显示向右加载按钮。
                        if (SetPagingControlCallBack != null) SetPagingControlCallBack(1, 0);
                        #endregion
                    });
                    #endregion
                    // The no-results path ends here; BookLst keeps whatever it held before.
                    return;
                }
                #endregion

                #region 4.1 解析教材数据，装载数组
                // Each item is converted by serialising the detail model to JSON and reading it
                // back as a TextbookCenterModel.
                var bookCountList = booksList.data.Select<TextbookDetailModel, TextbookCenterModel>(m => JsonToObject.CreateBuilder().FromJson(m.GetJson()).Build().To<TextbookCenterModel>()).ToList();
                bookCountList.ForEach(m =>
                {
                    // Both local path names depend only on the book id and are set even when
                    // Textbooks is null.
                    m.ScreenLocalLocationName = SELMELIO.SelvaRa.Common.TransFileCommonHelper.GetLocalDlScreenTextbookFileSavePath(m.id);
                    m.FromPenLocalLocationName = SELMELIO.SelvaRa.Common.TransFileCommonHelper.GetUsbDeviceDlAccessFilePath(m.id);
                    // Inside ForEach this return skips only the current book; the transfer flags
                    // stay unset for books without Textbooks.
                    if (m.Textbooks == null) return;
                    // Each flag comes from AccessIsNeedToTransFile, comparing the review save path
                    // with one of the two local paths.
                    m.TextbookDownloadTaskFromLocal = SELMELIO.SelvaRa.Common.TransFileCommonHelper.AccessIsNeedToTransFile(m.Textbooks.ReviewSavePath, m.FromPenLocalLocationName);
                    m.ScreenDownloadTextbookFromLocal = SELMELIO.SelvaRa.Common.TransFileCommonHelper.AccessIsNeedToTransFile(m.Textbooks.ReviewSavePath, m.ScreenLocalLocationName);
                });
                if (bookCountList != null)
                {
                    for (int i = 0; i < bookCountList.Count; i++)
                    {
                        TextbookCenterModel model = bookCountList[i];
                        if (model.Textbooks != null && model.Textbooks.Textbook != null)
                        {
                            // Books without a Textbook entry get no cover work, and their
                            // LocalThumb stays as the conversion left it.
                            var task = new Task((obj) =>
                            {
                                TextbookCenterModel transferTextbookModel = obj as TextbookCenterModel;

                                #region 将书籍封面缓存到本地
                                var thumbDownUrl = model.Textbooks.Textbook.DefaultShowThumbnail;
                                // LocalThumb is cleared first, so a missing URL or a failed
                                // download leaves no cover path.
                                model.LocalThumb = null;
                                if (!string.IsNullOrWhiteSpace(thumbDownUrl))
                                {
                                    // Builds {workspace}\TextbookInfo\{did}\Thumbnail.{ext},
                                    // taking ext from the URL; for example "png" gives
                                    // ...\Thumbnail.png.
                                    string thumbSavePath = string.Format(@"{0}\TextbookInfo\{1}\{2}.{3}",
                                        SELMELIOConfig.GetWorkSpace(), model.did, "Thumbnail",
                                        MimeTypeExtensionParseHelper.FindExtensionFromUrl(thumbDownUrl));
                                    var ret = Downloader.Instace().CacheFromInternetToLocal(thumbDownUrl, thumbSavePath);
                                    if (ret == RetCode.Suc)
                                    {
                                        // The final path always ends in .jpg. Example:
                                        // ...\Thumbnail.png becomes ...\Thumbnail.jpg.
                                        string localThumbfilePath = Path.Combine(Path.GetDirectoryName(thumbSavePath),
                                            Path.GetFileNameWithoutExtension(thumbSavePath) + ".jpg");
                                        // Conversion and deletion happen only when the extensions
                                        // differ, compared ignoring case. A .jpg or .JPG download
                                        // is used as saved, and deleting the only copy is avoided.
                                        if (!string.Equals(thumbSavePath, localThumbfilePath, StringComparison.OrdinalIgnoreCase))
                                        {
                                            BooksAccess.ConvertToJpg(thumbSavePath, localThumbfilePath);
                                            File.Delete(thumbSavePath);
                                        }
                                        model.LocalThumb = localThumbfilePath;
                                    }
                                }
                                #endregion
                            }, model);
                            // RunSynchronously completes each cover task before the loop moves on,
                            // so all covers are fetched one by one before the UI lambda is queued.
                            task.RunSynchronously();
                        }
                    }
                }
                #endregion

                #region 4.2 根据请求url进行身份合法性的判断，过滤不同步的链接
                // The request key is read again after the slow work. An empty key becomes a fresh
                // Guid, which can never equal keyStr.
                string keyStr2 = System.Web.HttpContext.Current?.Request["key"];
                if (string.IsNullOrEmpty(keyStr2))//老版本的传值方式，可能会出现临界状态
                    keyStr2 = Guid.NewGuid().ToString();

                //如果开启线程1回来的值和开启线程这回来的值不一致　或者　地址值一样时,直接返回error
                if (keyStr2 != keyStr)
                {
                    logic.Instace().GetUrlContanLockComments(key: keyStr);
                    // 刚开线程没回上来还是错误的
                    if (tempKeyStr != keyStr)
                    {
                        // A mismatched key aborts only when tempKeyStr has also moved on. Key-less
                        // calls therefore still publish their reply while they remain the latest
                        // call.
                        return;
                    }
                }
                #endregion

                #region 5 UI界面处理响应结果数据信息
                to.UiThread(() =>
                {
                    //日志记录
                    logic.Instace().GetUrlContanLockComments(empty: keyStr); ;
                    Console.WriteLine(@"加载完成列表_" + keyStr);
                    //回调更新分页页数的数据   
                    //当上一页CurPageNum处于数字加一时，并且当前页的数量大于1时显示向右加载按钮。
                    if (SetPagingControlCallBack != null) SetPagingControlCallBack(Int32.Parse(booksList.pageno), booksList.pagetotal);
                    // Parses booksList.pageno as an integer, so a non-numeric value throws here.
                    // Results are applied on an explicit update, on the first load, or when the
                    // page changed; the same page without isUpdate leaves the list and flags as
                    // they are.
                    if (isUpdate || BookLst == null || Int32.Parse(booksList.pageno) != CurPageNum)
                    {
                        CurPageNum = Int32.Parse(booksList.pageno);
                        TotlePage = booksList.pagetotal;
                        //初始化每一页的数据，用于分页标记

                        //设置查询结果有数据标识
                        ShowNoDataMessage = Visibility.Collapsed;
                        //设置当前加载完成，加载数据中等待标识就不用再展示了
                        ShowWaitingControl = Visibility.Collapsed;//加载等待，正在加载数据，方法结果集返回后，停止显示

                        // The collection is replaced as a whole, which raises one BookLst
                        // notification instead of one per item.
                        BookLst = new ObservableCollection<TextbookCenterModel>(bookCountList);

                        // Books whose id is in downloadedBookList are flagged and get their
                        // checked-image button shown; the list must be filled by
                        // GetUserDownloadBookList beforehand.
                        foreach (var book in BookLst)
                        {
                            var downloadedBook = downloadedBookList.Find(d => d == book.id);
                            if (!string.IsNullOrEmpty(downloadedBook))// 已下载过
                            {
                                book.IsDownloaded = true;
                                book.isShowCheckedImageBtn = Visibility.Visible;
                            }
                        }

                        // For external calls the selections are reconciled again with the
                        // requested ids, in three cases: no usable XD, an XD that differs, or an
                        // XD that already matches.
                        if (fromOut)
                        {
                            //외부 들어와서 각 변수 초기화 안 됐을 때
                            if (SelectXD == null ||
                                (string.IsNullOrWhiteSpace(SelectXD.id) && !string.IsNullOrWhiteSpace(strInitXD)))
                            {
                                // This case applies when nothing is selected, or "全部" is selected
                                // while a specific XD was requested; an id missing from XDLst
                                // leaves both selections unchanged.
                                var xd = XDLst.Find(m => m.id == strInitXD);
                                if (xd != null)
                                {
                                    SelectXD = xd;

                                    #region 学科

                                    if (XdXkAccess.dictT3_XKbyXD.ContainsKey(SelectXD.id))
                                    {
                                        XKLst = XdXkAccess.dictT3_XKbyXD[SelectXD.id];
                                        var xk = XKLst.FirstOrDefault(o => o.id == strInitXK);
                                        if (xk != null)
                                        {
                                            SelectXK = xk;
                                        }
                                    }
                                    else
                                    {
                                        // An XD without subjects gets a list holding only "全部",
                                        // but SelectXK is not changed here.
                                        XKLst = new MetaList() { new MetaModel() { id = "", name = "全部", tag = "ck_xk" } };

                                    }
                                    #endregion
                                }
                            }
                            //초기화 되었지만 불일치
                            else if (SelectXD.id != strInitXD)
                            {
                                // A requested XD found in XDLst replaces the selection; an empty
                                // request selects the "全部" entry, whose id is "".
                                var xd = XDLst.Find(m => m.id == strInitXD);
                                if (xd != null)
                                {
                                    SelectXD = xd;
                                }
                                else if (string.IsNullOrWhiteSpace(strInitXD))
                                {
                                    SelectXD = XDLst.Find(m => m.id == "");
                                }

                                #region 学科
                                // SelectXD may still be the earlier choice when a non-empty
                                // requested id was not found, and its XK list is then rebuilt for
                                // that earlier choice.
                                if (XdXkAccess.dictT3_XKbyXD.ContainsKey(SelectXD.id))
                                {
                                    XKLst = XdXkAccess.dictT3_XKbyXD[SelectXD.id];
                                    var xk = XKLst.FirstOrDefault(o => o.id == strInitXK);
                                    if (xk != null)
                                    {
                                        SelectXK = xk;
                                    }
                                    else if (string.IsNullOrWhiteSpace(strInitXK))
                                    {
                                        // An empty requested XK selects the entry with an empty id
                                        // when the list has one.
                                        SelectXK = XKLst.Find(m => m.id == "");
                                    }
                                }
                                else
                                {
                                    XKLst = new MetaList()
                                    {new MetaModel() {id = "", name = "全部", tag = "ck_xk"}};
                                }
                                #endregion
                            }
                            else // 입력값과 동일할 때
                            {
                                if (string.IsNullOrWhiteSpace(SelectXD.id))
                                {
                                    #region 学科

                                    // This lookup uses the indexer without ContainsKey, so
                                    // dictT3_XKbyXD must contain "xd_all" or a
                                    // KeyNotFoundException is thrown.
                                    XKLst = XdXkAccess.dictT3_XKbyXD["xd_all"];
                                    var xk = XKLst.FirstOrDefault(o => o.id == strInitXK);
                                    if (xk != null)
                                    {
                                        SelectXK = xk;
                                    }
                                    else if (string.IsNullOrWhiteSpace(strInitXK))
                                    {
                                        SelectXK = XKLst.Find(m => m.id == "");
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // The XD already matches, so the current XKLst is searched as
                                    // it is, without reloading it.
                                    var xk = XKLst.Find(m => m.id == strInitXK);
                                    if (xk != null)
                                    {
                                        SelectXK = xk;
                                    }
                                    else if (string.IsNullOrWhiteSpace(strInitXK))
                                    {
                                        SelectXK = XKLst.Find(m => m.id == "");
                                    }
                                }
                            }
                        }

                        //设置查询结果有数据标识
                        ShowNoDataMessage = Visibility.Collapsed;
                        //设置当前加载完成，加载数据中等待标识就不用再展示了
                        ShowWaitingControl = Visibility.Collapsed;//加载等待，正在加载数据，方法结果集返回后，停止显示
                    }
                });
                #endregion
                #endregion
            });

            #endregion
        }

        /// <summary>
        /// 清空当前目录列表
        /// </summary>
        private void ClearBookList(string keyStr = "")
        {
        }
        /// <summary>
        /// 缓存相应的书籍信息到SqlLiteDB中
        /// </summary>
        /// <param name="bookDetail">书籍详细对象</param>
        private void CacheBookDetail(BookDetail bookDetail)
        {
        }
        /// <summary>
        /// 获取教材数据列表
        /// </summary>
        /// <param name="rkxd"></param>
        /// <param name="zxxkc"></param>
        /// <param name="publisher"></param>
        /// <param name="name"></param>
        /// <param name="pageno"></param>
        /// <param name="pagesize"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        internal string GetTextbookList(string rkxd, string zxxkc, string publisher, string name, int pageno = 1, int pagesize = 10, int detail = 0)
        {
            // Times only the API call; the elapsed milliseconds are written to the console.
            Stopwatch watch = Stopwatch.StartNew();

            // All filters are sent as strings, with empty strings for "all". The raw response text
            // is returned for callers to parse into TextbookListModel.
            string strResp = APIV1CallHelper.Instace().Searchbook(
                    searchMap: new Dictionary<string, string>()
                    {
                {"name", name},
                {"pageno", pageno.ToString()},
                {"pagesize", pagesize.ToString()},
                {"rkxd", rkxd},
                {"zxxkc", zxxkc},
                {"publisher", publisher},
                {"withromanization", SELMELIOConfig.Instance().WithRomanization.ToString()}
                    });

            watch.Stop();
            Console.WriteLine(@"获取信息消耗时间-2：{0}", watch.ElapsedMilliseconds);
            return strResp;
        }

        /// <summary>
        /// 获取审核不通过的citation信息
        /// </summary>
        private void GetAuditBookResultList()
        {
        }





        /// <summary>
        /// 重新获取学科，研制自由端的学科是写死的，需要服务器根据所选择的学段进行调整
        /// </summary>
        internal void RefreshOnlyXKsByXD(string xdId)
        {
            //003 特殊
            if (xdId == "001"
                || xdId == "002"
                || xdId == "003"
                || xdId == "004"
                || xdId == "005"
                || xdId == "006"
                || xdId == "007"
                || xdId == "008"
                || xdId == "009")//ID可以在预加载里面统一配置
            {
            }
            else
            {
                // TryGetValue writes straight into the backing field, so no XKLst change
                // notification is raised, and a missing key leaves _xkLst null.
                XdXkAccess.dictXDbyRKXD_to_XK.TryGetValue(xdId, out _xkLst);
                if (_xkLst == null || _xkLst.Count <= 0)
                {
                    // An XD without subjects shows a tip and returns, leaving _xkLst null or empty
                    // and SelectXK unchanged.
                    TipAccess.Instace().ShowText("无法找到学科信息");
                    return;
                }
                string xkId = System.Web.HttpContext.Current?.Request["subject"] ?? "";
                var xk = XKLst.FirstOrDefault(o => o.id == xkId);
                // The subject from the request is preferred; otherwise the first entry is chosen,
                // and the check above ensures there is at least one.
                SelectXK = xk != null ? xk : XKLst.First();
            }
        }

        private static readonly object locker = new object();
        private bool isGetDataBusy;
        private static object GetListLocker = new object();
        private List<TextbookState_List> TextbookState_Lists;
    }
}
