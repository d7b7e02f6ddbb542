/*
 * Backs a WPF bookshelf of electronic textbooks. It loads the user's books through
 * TransferTextBookDataAccess, re-checks their local resource packages, and exposes a filtered,
 * ordered ObservableCollection and an empty-shelf visibility flag for binding. Two lists are
 * shared across methods: TextbookListAll holds everything loaded and is locked on its own instance
 * when it is changed or read off the UI thread, while TextbookList is the displayed subset that
 * SortMyTextBook, AddMyTextBook and Logout rebuild or replace. InitComboxData must run before
 * Refresh or SortMyTextBook, because those index the stage, subject and source selections it sets.
 * Download requests pass through an ActionBlock that handles one at a time, reach ConsumeBookQueue
 * and then the shared TBsDownloadManager, while chapter picking uses one modal dialog whose button
 * and close handlers finish the request.
 */
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Transfer;
using SELMELIO.Utilities;
using SELMELIO.SelvaRa.View;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lanvoto.books.View;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using SELMELIO.SelvaRa.Common;
using System.Collections.Concurrent;

namespace SELMELIO.SelvaRa.ViewModel
{
    /// <summary>
    /// 我的书架ViewModel
    /// </summary>
    public partial class MyTextBookViewModel : BaseModel
    {
        #region 属性相关
        /// <summary>
        /// 书架分页控件回调
        /// </summary>
        private SetPagingControl mSetPagingControlCallBack;

        /// <summary>
        /// 书架分页控件回调
        /// </summary>
        public SetPagingControl SetPagingControlCallBack
        {
            // Raises no change notification. Logout calls this delegate directly with the current
            // page, the total page count and the displayed list, so it must be assigned before
            // Logout runs while online.
            get
            {
                return mSetPagingControlCallBack;
            }
            set
            {
                mSetPagingControlCallBack = value;
            }
        }

        /// <summary>
        /// 书架页面码
        /// </summary>
        private int mCurPageNum;

        /// <summary>
        /// 书架页面码
        /// </summary>
        public int CurPageNum
        {
            get { return mCurPageNum; }
            set
            {
                // Notifies only on a real change, so assigning the same page number again does not
                // make bound pagers refresh.
                if (value != mCurPageNum)
                {
                    mCurPageNum = value;
                    NotifyPropertyChange("CurPageNum");
                }
            }
        }

        /// <summary>
        /// 每页显示本电子教材数量
        /// </summary>
        public static readonly int PAGESIZE = 12;

        /// <summary>
        /// 书架总页数
        /// </summary>
        private int mTotlePage;

        /// <summary>
        /// 书架总页数
        /// </summary>
        public int TotlePage
        {
            get { return mTotlePage; }
            set
            {
                // Same guard as CurPageNum: TotlePage is notified only when the count changes, and
                // Logout passes it to the paging callback cast to uint.
                if (value != mTotlePage)
                {
                    mTotlePage = value;
                    NotifyPropertyChange("TotlePage");
                }
            }
        }

        /// <summary>
        /// Unlike the guarded properties, the setter notifies on every assignment, even of the same
        /// instance. SortMyTextBook, AddMyTextBook and Logout replace the whole collection instead
        /// of editing it, and they rely on this notification to rebind the view.
        /// </summary>
        public ObservableCollection<TransferTextbookModel> TextbookList
        {
            get
            {
                return mTextBookList;
            }
            set
            {
                mTextBookList = value;
                NotifyPropertyChange("TextbookList");
            }
        }

        /// <summary>
        /// 全部教材列表
        /// </summary>
        internal List<TransferTextbookModel> TextbookListAll
        {
            // Holds every book from the last reload, unfiltered, and SortMyTextBook derives
            // TextbookList from it. AddMyTextBook and the delete paths lock on this list instance
            // when they change it, and the background update check locks on the same instance
            // while it reads. ReloadMyTextBooks may assign null here.
            get;
            set;
        }

        /// <summary>
        /// 业务逻辑类实例对象
        /// </summary>
        private TransferTextBookDataAccess mTextBookDA;

        private string keyword;

        public string Keyword
        {
            get
            {
                return keyword;
            }
            set
            {
                // Notifies only when the text actually differs. Init writes the backing field
                // directly, so the initial empty string raises no notification.
                if (keyword != value)
                {
                    keyword = value;
                    NotifyPropertyChange("Keyword");
                }
            }
        }

        private bool mShowKeyword;
        /// <summary>
        /// 是否显示关键词
        /// </summary>
        public bool ShowKeyword
        {
            get
            {
                return mShowKeyword;
            }
            set
            {
                // Init sets this through the property, so true is announced to bindings during
                // construction.
                if (mShowKeyword != value)
                {
                    mShowKeyword = value;
                    NotifyPropertyChange("ShowKeyword");
                }
            }
        }

        /// <summary>
        /// 检查要删除的电子教材列表,检查的前为："已下载","下载中","已暂停","等待下载","下载失败"
        /// </summary>
        private List<TransferTextbookModel> tbModelList;

        /// <summary>
        /// 删除电子教材做完后的回调方法
        /// </summary>
        private DelBookFinish mDelBookFinish;

        /// <summary>
        /// 删除电子教材做完后的回调方法
        /// </summary>
        public DelBookFinish DelBookFinishCallBack
        {
            set
            {
                mDelBookFinish = value;
            }
            get
            {
                return mDelBookFinish;
            }
        }

        /// <summary>
        /// 类路径，用于记录日志
        /// </summary>
        private static readonly string mClassPath;

        private MetaList mXDLst;
        /// <summary>
        /// 学段
        /// </summary>
        public MetaList XDLst
        {
            get
            {
                return mXDLst;
            }
            set
            {
                // Null assignments are silently ignored, so once a list is set it can be replaced
                // but never cleared. Every list and selection property below keeps the same guard.
                if (value != null)
                {
                    mXDLst = value;
                    NotifyPropertyChange("XDLst");
                }
            }
        }

        /// <summary>
        /// The selected stage item is read by string indexer with the keys "ValueList" (Refresh)
        /// and "Name" (SortMyTextBook), so it must be non-null before those run. InitComboxData
        /// sets it.
        /// </summary>
        private MetaModel mSelectXD;
        /// <summary>
        /// 学段
        /// </summary>
        public MetaModel SelectXD
        {
            get
            {
                return mSelectXD;
            }
            set
            {
                if (value != null)
                {
                    mSelectXD = value;
                    NotifyPropertyChange("SelectXD");
                }
            }
        }

        private MetaList mXKLst;
        /// <summary>
        /// 学科
        /// </summary>
        public MetaList XKLst
        {
            get
            {
                return mXKLst;
            }
            set
            {
                if (value != null)
                {
                    mXKLst = value;
                    NotifyPropertyChange("XKLst");
                }
            }
        }

        /// <summary>
        /// Same rule as SelectXD: Refresh reads its "ValueList" entry and SortMyTextBook compares
        /// its "Name" entry against each book's XK.
        /// </summary>
        private MetaModel mSelectXK;
        /// <summary>
        /// 学科
        /// </summary>
        public MetaModel SelectXK
        {
            get
            {
                return mSelectXK;
            }
            set
            {
                if (value != null)
                {
                    mSelectXK = value;
                    NotifyPropertyChange("SelectXK");
                }
            }
        }

        private MetaList mLYLst;
        /// <summary>
        /// 来源
        /// </summary>
        public MetaList LYLst
        {
            get
            {
                return mLYLst;
            }
            set
            {
                if (value != null)
                {
                    mLYLst = value;
                    NotifyPropertyChange("LYLst");
                }
            }
        }

        /// <summary>
        /// Same rule as SelectXD. Its "Name" entry is compared against each book's LYCN, not LY.
        /// </summary>
        private MetaModel mSelectLY;
        /// <summary>
        /// 来源
        /// </summary>
        public MetaModel SelectLY
        {
            get
            {
                return mSelectLY;
            }
            set
            {
                if (value != null)
                {
                    mSelectLY = value;
                    NotifyPropertyChange("SelectLY");
                }
            }
        }

        private ObservableCollection<TransferTextbookModel> mTextBookList;

        /// <summary>
        /// A process-wide instance from SingleInstance. All queueing, cancelling, condition checks
        /// and download UI state are delegated to it, so other screens that use the same manager
        /// see these changes.
        /// </summary>
        private TBsDownloadManager mDownloadManager;

        /// <summary>
        /// At most one chapter dialog is kept. ShowChaptersTreeWindow closes any earlier one before
        /// creating the next, and the close and download-button handlers read this field rather
        /// than their sender, which is null when the close handler is called directly.
        /// </summary>
        private lanvoto.books.View.TextBookDownloadTreeViewWindow mChaptersTreeWindow;
        internal int mUpdateTextbookNumber;

        /// <summary>
        /// Starts as Visibility.Visible, the enum's default value, so the empty-shelf message shows
        /// until a sort, an add or an offline logout finds at least one book.
        /// </summary>
        private System.Windows.Visibility mShowNoDataMessage;
        /// <summary>
        /// 显示无数据信息，空书架时用到。
        /// </summary>
        public System.Windows.Visibility ShowNoDataMessage
        {
            get
            {
                return mShowNoDataMessage;
            }
            set
            {
                if (mShowNoDataMessage != value)
                {
                    mShowNoDataMessage = value;
                    NotifyPropertyChange("ShowNoDataMessage");
                }
            }
        }

        /// <summary>
        /// 处理开始和暂停状态切换的队列
        /// </summary>
        private ActionBlock<TransferTextbookModel> mStartPauseQueue;

        /// <summary>
        /// Both ActionBlocks use default options, so each delegate handles one posted item at a
        /// time on a thread-pool thread. AddNewDownloadTB refuses new posts while any earlier
        /// request still waits in this block's input queue.
        /// </summary>
        private ActionBlock<DownloadBookPara> mDownloadQueue;

        private JsonHelper mJsHelper;

        /// <summary>
        /// AddMyTextBook invokes the Remove handler just before and the Add handler just after
        /// appending to TextbookListAll, so subscribers can detach and reattach their combo-box
        /// handlers around that change.
        /// </summary>
        internal EventHandler RemoveComboxEventsHandler;
        internal EventHandler AddComboxEventsHandler;

        private bool mIsShowAuthorizeData;

        /// <summary>
        /// 是否显示授权数据书架的按钮
        /// </summary>
        public bool IsShowAuthorizeData
        {
            get
            {
                return mIsShowAuthorizeData;
            }
            set
            {
                if (mIsShowAuthorizeData != value)
                {
                    mIsShowAuthorizeData = value;
                    NotifyPropertyChange("IsShowAuthorizeData");
                }
            }
        }
        /// <summary>
        /// 每次加载数量
        /// </summary>
        private int mBookCount;

        /// <summary>
        ///每次加载数量
        /// </summary>
        public int BookCount
        {
            get
            {
                return mBookCount;
            }
            set
            {
                // Init writes the backing field directly with PAGESIZE, 12, so the first value is
                // not announced.
                if (value != mBookCount)
                {
                    mBookCount = value;
                    NotifyPropertyChange("BookCount");
                }
            }
        }
        #endregion

        #region 构造函数
        static MyTextBookViewModel()
        {
            // Builds the log source name from three literals, giving
            // "SelvaRa-MyTextBookViewModel". Every AddLog call in the class that takes a class
            // path passes this value.
            mClassPath = string.Concat(new string[]
            {
				"SelvaRa","-","MyTextBookViewModel"
			});
        }

        public MyTextBookViewModel() : base()
        {
            Init();
        }

        private void Init()
        {
            // This base call comes before every use of pluginApi in the class: logging,
            // notifications, window owners and the user's grade read in InitComboxData.
            base.InitPluginAPI();
            mTextBookDA = new TransferTextBookDataAccess();
            mTextBookList = new ObservableCollection<TransferTextbookModel>();
            // This comes from a shared singleton rather than a new object, so several view models
            // can work against the same download state.
            mDownloadManager = SingleInstance<TBsDownloadManager>.GetInstance();

            // The method-group casts pick the Action overload of the ActionBlock constructor.
            // Posted items therefore run synchronously inside the block, one after another, off
            // the UI thread.
            mStartPauseQueue = new ActionBlock<TransferTextbookModel>((Action<TransferTextbookModel>)this.HandleStartPauseAction);

            mDownloadQueue = new ActionBlock<DownloadBookPara>((Action<DownloadBookPara>)this.ConsumeBookQueue);

            mChaptersTreeWindow = null;
            mJsHelper = new JsonHelper();
            mBookCount = PAGESIZE;
            keyword = string.Empty;
            ShowKeyword = true;
        }

        #endregion

        #region 下拉选择条件初始化
        /// <summary>
        /// 初始化学段、学科、来源条件
        /// </summary>
        public void InitComboxData(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            //初始化学段
            string strSelectXD = strInitXD;
            // The stage list is built from the user's grade and the requested stage value. This
            // call needs pluginApi to be initialised, which Init does.
            XDLst = MetaListUtility.GetXDMetaList(this.pluginApi.USER.Grade, strSelectXD);

            // When no stage was passed in, the stage falls back to the ValueList of the entry
            // whose ID the list reports as selected. An empty selected ID leaves it empty.
            if ("".Equals(strSelectXD) && XDLst.DataLst.Count > 0)
            {
                string strXD = XDLst.GetSelectedMetaID();
                if (strXD.Length > 0)
                {
                    MetaModel xd = XDLst.DataLst.Where(x => x.ID == strXD).FirstOrDefault();
                    if (xd != null)
                    {
                        strSelectXD = xd.ValueList;
                    }
                }
            }

            // Matching uses substring containment on ValueList. An empty strSelectXD is contained
            // in every non-null string, so it matches the first entry.
            MetaModel xdModel = XDLst.DataLst.Where(m => m.ValueList.Contains(strSelectXD)).FirstOrDefault();
            if (xdModel != null)
            {
                XDLst.TotleItem = xdModel.Name;
                XDLst.SelectedIndex = XDLst.DataLst.IndexOf(xdModel);
            }

            //每次初始化先选择全部
            XDLst.TotleItem = "全部";
            // Whatever the lookup above found, the stage combo is then set to its first entry with
            // the header text 全部. The stage filter therefore starts at the all-stages item after
            // every initialisation.
            XDLst.SelectedIndex = 0;

            //由于重新生成下拉条件，选中会丢失，重新加载之前选中的条件
            SelectXD = XDLst.SelectedItem;

            //初始化学科
            string strSelectXK = strInitXK;
            // Splitting on commas tells one ID from several. For example, "" or "a,b" (two parts)
            // takes the first branch: the full list with 全部 at index 0. A single ID such as "a"
            // goes to the else branch, which tries to preselect it.
            string[] xkArr = strInitXK.Split(',');
            if ("".Equals(strInitXK) || xkArr.Length > 1)
            {
                XKLst = MetaListUtility.GetXKMetaList(strInitXD, strInitXK);
                //每次初始化先选择全部
                XKLst.TotleItem = "全部";
                XKLst.SelectedIndex = 0;
            }
            else
            {
                // The list is built without a preselection. Only when the list's own selected meta
                // ID contains the requested ID is the header set to that subject's Name and the
                // index moved to the entry whose ID equals the selected meta ID. Otherwise the
                // list keeps the selection it was built with.
                XKLst = MetaListUtility.GetXKMetaList(strInitXD, string.Empty);
                string strId = XKLst.GetSelectedMetaID();
                if (strId.Length > 0)
                {
                    if (strId.Contains(strInitXK))
                    {
                        MetaModel xk = XKLst.DataLst.Where(x => x.ID == strInitXK).FirstOrDefault();
                        if (xk != null)
                        {
                            strSelectXK = xk.Name;
                        }
                        XKLst.TotleItem = strSelectXK;
                        XKLst.SelectedIndex = XKLst.DataLst.FindIndex(m => m.ID == strId);
                    }
                }
            }

            //由于重新生成下拉条件，选中会丢失，重新加载之前选中的条件
            SelectXD = XDLst.SelectedItem;
            // The selections are copied again because the rebuilt MetaList objects carry their own
            // SelectedItem, and the old selection objects belong to the replaced lists.
            SelectXK = XKLst.SelectedItem;

            //初始化来源
            string[] lyArr = strInitLY.Split(',');
            if ("".Equals(strInitLY) || lyArr.Length > 1)
            {
                // The source list is narrowed by the same stage and subject arguments. Empty or
                // comma-separated source IDs reset it to 全部 at index 0.
                LYLst = MetaListUtility.GetLYMetaList(strInitXD, strInitXK, strInitLY);
                //每次初始化先选择全部
                LYLst.TotleItem = "全部";
                LYLst.SelectedIndex = 0;
            }
            else
            {
                // Mirrors the single-subject branch. strInitLY is reused to hold the matched
                // source's display Name for the header.
                LYLst = MetaListUtility.GetLYMetaList(strInitXD, strInitXK, string.Empty);
                string strId = LYLst.GetSelectedMetaID();
                if (strId.Length > 0)
                {
                    if (strId.Contains(strInitLY))
                    {
                        MetaModel ly = LYLst.DataLst.Where(x => x.ID == strInitLY).FirstOrDefault();
                        if (ly != null)
                        {
                            strInitLY = ly.Name;
                        }
                        LYLst.TotleItem = strInitLY;
                        LYLst.SelectedIndex = LYLst.DataLst.FindIndex(m => m.ID == strId);
                    }
                }
            }

            //由于重新生成下拉条件，选中会丢失，重新加载之前选中的条件
            SelectLY = LYLst.SelectedItem;

            //初始化试下拉选择栏直接刷新数据(也可以在Loaded里面执行)
            this.ReloadMyTextBooks();
        }

        /// <summary>
        /// 初始化学科变化改变书籍列表
        /// </summary>
        internal void RefreshOnlyXKsByXD(string xdId)
        {
        }

        /// <summary>
        /// 刷新电子教材
        /// </summary>
        internal void Refresh(bool checkBookUpdate = false, string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // Empty or whitespace arguments fall back to the current selections' "ValueList"
            // entries. SelectXD, SelectXK and SelectLY must therefore be non-null before Refresh
            // runs, even if only one argument is missing.
            if (string.IsNullOrWhiteSpace(strInitXD))
            {
                strInitXD = SelectXD["ValueList"];
            }

            if (string.IsNullOrWhiteSpace(strInitXK))
            {
                strInitXK = SelectXK["ValueList"];
            }
            if (string.IsNullOrWhiteSpace(strInitLY))
            {
                strInitLY = SelectLY["ValueList"];
            }
            // The resolved stage, subject and source values go straight to the data query.
            // SortMyTextBook then filters again by the selections' display names.
            this.ReloadMyTextBooks(strInitXD, strInitXK, strInitLY);

        }

        /// <summary>
        /// 重新加载教材信息
        /// </summary>
        /// <param name="strInitXD"></param>
        private void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // The query result is used as returned. A null result skips the local check and later
            // leaves the displayed list as it was.
            var transTxtModelLst = mTextBookDA.GetMyTextBooks(strInitXD, strInitXK, strInitLY);

            //检查本地的教材列表
            if (transTxtModelLst != null)
            {
                // Items are changed in place, so the objects stored in TextbookListAll carry the
                // rechecked state. Only books with CheckState 1 are re-verified against their
                // local resource package: they keep 1 when LocalResReady is true and otherwise
                // drop to 2. Every other state is left untouched.
                transTxtModelLst.ToList().ForEach(item =>
                {
                    //根据checkState检查各个教材是否下载完成
                    if (item.CheckState == 1)
                    {
                        //检查本地电子教材元数据目录中的资源文件
                        //创建本地资源包类
                        item.LocalRes = new LocalResourceHelper();
                        //读取本地资源包
                        item.LocalRes.ReadLocalDocResource(item);
                        item.CheckState = (item.LocalRes.LocalResReady) ? 1 : 2;

                    }
                });
            }
            // Assigned without a lock and even when null. SortMyTextBook then does nothing, and
            // GetTBIsUpdate substitutes an empty list.
            this.TextbookListAll = transTxtModelLst;
            // The update check starts only when online and runs on a BackgroundWorker, so the sort
            // below runs at once on the calling thread without waiting for the server.
            if (ValidationHelper.IsOnline())
            {
                CheckTextBooksUpdate();
            }
            this.SortMyTextBook();
        }

        /// <summary>
        /// 检查所有电子教材的可否更新
        /// </summary>
        private void CheckTextBooksUpdate()
        {
            // No completion handler is attached. The worker's only effects are the request itself
            // and any logged exception.
            BackgroundWorker bg = new BackgroundWorker();
            bg.DoWork += new DoWorkEventHandler(this.CheckTextBooksUpdateDoWork);
            bg.RunWorkerAsync();
        }

        /// <summary>
        /// 检查电子教材是否更新（后台线程）
        /// </summary>
        /// <param name="sender">触发此方法的对象</param>
        /// <param name="e">事件对象</param>
        private void CheckTextBooksUpdateDoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks the worker thread until the asynchronous lookup finishes. Exceptions from the
            // request or from JSON parsing are logged under mClassPath instead of escaping the
            // worker.
            try
            {
                //调用封装的方法获取数据
                List<TBIsUpdateModel> tbIsUpdateModelList = GetTBIsUpdate().GetAwaiter().GetResult();
            }
            catch (Exception e2)
            {
                this.pluginApi.LOG.AddLog(mClassPath, e2.Message, e2);
            }
        }

        private async Task<List<TBIsUpdateModel>> GetTBIsUpdate()
        {
            #region 方法体

            /***************************Method Info****************************/

            /*
             * 方法名：GetTBIsUpdate
             * 功能：异步获取电子教材是否可以更新
             * 参数：无
             */

            /*****************************End*******************************/
            #endregion

            return await Task.Run<List<TBIsUpdateModel>>(() =>
            {
                // The ID list starts empty, so when no book qualifies the server is never called
                // and the task returns null.
                List<string> lstCheckUpdateIds = new List<string>();

                var lstAll = TextbookListAll ?? new List<TransferTextbookModel>();
                // Locks the same list instance that AddMyTextBook and the delete paths lock,
                // because this runs on a thread-pool thread while the UI thread may be adding or
                // removing books. When TextbookListAll is null, the lock is taken on a fresh empty
                // list.
                lock (lstAll)
                {
                    // Only verified books (CheckState 1) that have Resources take part. Books
                    // sharing a content ID are sent once because of Distinct.
                    var ccc = lstAll.Where(a => (a.CheckState == 1
                            && a.Resources != null)).ToList();
                    lstCheckUpdateIds = ccc.Select(m => m.Resources.Book.ContentID).Distinct().ToList();
                }

                if (lstCheckUpdateIds.Count > 0)
                {
                    ActionParam ap = new ActionParam();
                    // The IDs are joined with a vertical bar. For example, content IDs x, y and x
                    // give "x|y" after Distinct.
                    ap.StrBooks = string.Join("|", lstCheckUpdateIds);

                    string data = CLIENTUSERAPI.CheckTextBooksUpdate(ap);

                    // A response containing both "result" and the ERROR constant is treated as
                    // failure and yields null. Otherwise its "Data" member is deserialized into
                    // the list of update flags.
                    if (!(data.Contains("result") && data.Contains(ConstStr.ERROR)))
                    {
                        var result = JsonHelper.CreateInstance().DeserializeObject<JObject>(data);
                        if (result != null)
                        {
                            return JsonConvert.DeserializeObject<List<TBIsUpdateModel>>(result["Data"].ToString());
                        }
                    }
                }

                return null;
            });
        }

        /// <summary>
        /// 重新排序
        /// </summary>
        public void SortMyTextBook()
        {
            // With a null full list nothing changes: TextbookList and the empty-shelf flag keep
            // their previous values.
            if (TextbookListAll != null)
            {
                //获取当前下拉去默认选择的学科，学段，来源
                string xd = SelectXD["Name"];
                // Filters compare the selections' "Name" entries with each book's XD, XK and LYCN.
                // The literal 全部 in a slot turns off that slot's filter.
                string xk = SelectXK["Name"];
                string ly = SelectLY["Name"];

                //如果不等于全部则过滤学科，学段，下载状态进行筛选查看
                if (!xd.Equals("全部") || !xk.Equals("全部") || !ly.Equals("全部"))
                {
                    // Example: stage set to a specific name and the other two at 全部. Books with
                    // that XD match, and if there are two they show newest AddTime first. If none
                    // match, the code below falls back to the unfiltered shelf.
                    TransferTextbookModel[] arrayTB = TextbookListAll.Where(x =>
                    (x.XD == xd || xd.Equals("全部"))
                    && (x.XK == xk || xk.Equals("全部"))
                    && (x.LYCN == ly || ly.Equals("全部"))).ToArray();

                    if (arrayTB.Length < 1)
                    {
                        // An empty filter result falls back to books whose DownState is 13,
                        // ordered by ascending DOrder, the same view as when all three filters are
                        // 全部.
                        TextbookList = new ObservableCollection<TransferTextbookModel>(TextbookListAll.Where(a =>
                               (a.DownState == 13))
                               .OrderBy(m => m.DOrder).ToList());
                    }
                    else
                    {
                        TextbookList = new ObservableCollection<TransferTextbookModel>(arrayTB.OrderByDescending(a => a.AddTime).ToList());
                    }
                }
                else//否则显示已下载的电子教材并按顺序排列
                {
                    TextbookList = new ObservableCollection<TransferTextbookModel>(TextbookListAll.Where(a =>
                           (a.DownState == 13))
                           .OrderBy(m => m.DOrder).ToList());
                }

                //空书架标识
                if (this.TextbookList != null && this.TextbookList.Count >= 1)
                {
                    ShowNoDataMessage = Visibility.Collapsed;
                }
                else
                {
                    ShowNoDataMessage = Visibility.Visible;
                }
            }
        }
        #endregion

        #region  下载相关
        /// <summary>
        /// 开始下载电子教材（书架单本开始）
        /// </summary>
        /// <param name="tbId">电子教材ID</param>
        internal void StartDownloadTextBookById(string tbId, int downType, bool isDownloadResource = true, List<ChaptersModel> lstChapter = null)
        {
        }

        /// <summary>
        /// 电子教材下载
        /// </summary>
        /// <param name="tbId">电子教材Id</param>
        /// <param name="downType">下载类型：-1：章节更新下载</param>
        /// <param name="transTb"></param>
        /// <param name="isDownloadRes"></param>
        /// <param name="nStateFlg"></param>
        /// <param name="lstChapter"></param>
        private void DownloadTextBooks(string tbId, int downType, TransferTextbookModel transTb, bool isDownloadRes = true, int nStateFlg = 0, List<ChaptersModel> lstChapter = null)
        {
            // 1. 更改UI状态、保存电子教材状态
            mDownloadManager.UIHelper.ChangeUIDownState(transTb);

            //调用业务逻辑添加到此教材到下载执行队列
            ReturnInfo<CheckConditionDto> ri = mDownloadManager.ExecDownloadTextBook(tbId, transTb, downType, false, isDownloadRes, lstChapter: lstChapter);

            // Runs only when the model has no ImageUrl. A background task looks for
            // preview\cover.png under the book folder and, if the file exists, points the
            // displayed cover at it through RefreshThumb. The task starts after the download has
            // been handed to the manager.
            if (string.IsNullOrWhiteSpace(transTb.ImageUrl))
            {
                Task.Factory.StartNew(() =>
                {
                    string strImgPath = transTb.DirPath + @"\preview\cover.png";

                    if (File.Exists(strImgPath))
                    {
                        RefreshThumb(tbId, strImgPath);
                    }
                });
            }
        }
        #endregion

        #region 章节相关
        /// <summary>
        /// 显示章节树
        /// </summary>
        /// <param name="tbId"></param>
        private void ShowChaptersTreeWindow(string tbId, int referer = 0)
        {
            // Precondition: tbId must be in TextbookList, because transTb is used below without a
            // null check. Books not on the displayed shelf cannot open this dialog.
            var transTb = this.TextbookList.FirstOrDefault(tb => tb.TBId == tbId);

            // Close runs before the field is cleared, because closing fires
            // MChaptersTreeWindow_Closed, which reads mChaptersTreeWindow and must still see the
            // old window.
            if (mChaptersTreeWindow != null)
            {
                mChaptersTreeWindow.Close();
                mChaptersTreeWindow = null;
            }

            mChaptersTreeWindow = new TextBookDownloadTreeViewWindow(transTb, referer);
            // Both handlers are bound to this instance. The download-button handler later detaches
            // Closed before closing, so the close logic does not run twice.
            mChaptersTreeWindow.MTbChaptersTree.PART_BtnDownload.Click += new RoutedEventHandler(this.MTbChaptersTree_BtnDownloadClick);
            mChaptersTreeWindow.Closed += new EventHandler(this.MChaptersTreeWindow_Closed);
            mChaptersTreeWindow.ShowInTaskbar = false;

            // When no chapter is downloadable, only an information message is shown, owned by the
            // dialog that has not been shown yet. The method returns without ShowDialog and
            // without the cancel step below.
            if (transTb.ChaptersList.Count(m => m.CanDownload) < 1)
            {
                string message = string.Format("电子教材【{0}】已下载完成，该电子教材中的章节没有可下载章节！", transTb.Name);

                MessageWindow.ShowEx(message, "温馨提示", mChaptersTreeWindow);

                return;
            }



            // ShowDialog blocks until the dialog closes, so by the next line the Closed handler
            // has already run for this window.
            mChaptersTreeWindow.ShowDialog();

            // CloseFlg is set true only by the download-button handler before it closes the
            // window. False therefore means the user left without confirming, and the pending
            // chapter update is cancelled.
            if (mChaptersTreeWindow.CloseFlg == false)
            {
                //选择完成，则取消当前最新的选择，等待下次重新选择
                mDownloadManager.UIHelper.OnCancelChapterUpdate(mChaptersTreeWindow.TBModel);
            }
        }

        /// <summary>
        /// 章节选择显示框关闭时的处理
        /// </summary>
        /// <param name="sender">触发此方法的对象</param>
        /// <param name="e">事件对象</param>
        private void MChaptersTreeWindow_Closed(object sender, EventArgs e)
        {
            // Also called directly with null arguments from the download-button handler, so it
            // must not use sender or e. When CloseFlg is true, download conditions are re-checked
            // for the book and ConditionManager acts on the result. Otherwise the model's
            // IsIngoreCenter and AppResFlag are reset so the book leaves the pending state.
            if (mChaptersTreeWindow.CloseFlg == true)
            {
                //下载章节
                string tbId = mChaptersTreeWindow.TBModel.TBId;
                var ri = mDownloadManager.CheckConditionById(tbId, false, false, true);
                ConditionManager.HandleCondition(tbId, ri);
            }
            else
            {
                mChaptersTreeWindow.TBModel.IsIngoreCenter = false;
                mChaptersTreeWindow.TBModel.AppResFlag = 0;
            }
        }

        /// <summary>
        /// 章节下载按钮点击事件
        /// </summary>
        /// <param name="sender">触发此方法的对象</param>
        /// <param name="e">事件对象</param>
        private void MTbChaptersTree_BtnDownloadClick(object sender, RoutedEventArgs e)
        {

            // Walks the top-level chapters. For a marked parent (NeedDown), its LocalState is
            // reset to 0 and every child is queued, but only marked children are counted. For an
            // unmarked parent, only marked children are queued and counted. Example: parent A
            // marked with children a1 marked and a2 unmarked, parent B unmarked with b1 marked:
            // a1, a2 and b1 are queued and willCount ends at 2.
            int iCount = mChaptersTreeWindow.MTbChaptersTree.mLstChapters.Count;
            List<ChaptersModel> updateChapters = new List<ChaptersModel>();
            int willCount = 0;
            for (int i = 0; i < iCount; i++)
            {
                if (mChaptersTreeWindow.MTbChaptersTree.mLstChapters[i].NeedDown)
                {
                    mChaptersTreeWindow.MTbChaptersTree.mLstChapters[i].LocalState = 0;
                    if (mChaptersTreeWindow.MTbChaptersTree.mLstChapters[i].ChildChapters != null)
                    {
                        foreach (ChaptersModel cm in mChaptersTreeWindow.MTbChaptersTree.mLstChapters[i].ChildChapters)
                        {
                            updateChapters.Add(cm);
                            if (cm.NeedDown)
                                willCount++;
                        }
                    }
                }
                else
                {
                    if (mChaptersTreeWindow.MTbChaptersTree.mLstChapters[i].ChildChapters != null)
                    {
                        foreach (ChaptersModel cm in mChaptersTreeWindow.MTbChaptersTree.mLstChapters[i].ChildChapters)
                        {
                            if (cm.NeedDown)
                            {
                                updateChapters.Add(cm);
                                willCount++;
                            }
                        }
                    }
                }


            }

            // With nothing selected, the book is only restored to its previous display state.
            // Because the Closed handler is still attached and CloseFlg is set true first, closing
            // the window still runs the condition check in MChaptersTreeWindow_Closed.
            if (willCount == 0)
            {
                mChaptersTreeWindow.TBModel.AppResFlag = 0;//防止教材状态不对
                // The display state is restored only when the dialog was opened from this shelf
                // (RefererVMType 0). The book is looked up through Global.GetMyModel() rather than
                // this instance, and the dialog's NowState picks between the center state and the
                // shelf state.
                if (mChaptersTreeWindow.RefererVMType == 0)
                {
                    MyTextBookViewModel vm = Global.GetMyModel();
                    TransferTextbookModel curTB = vm.TextbookList.Where((item) => { return item.TBId == mChaptersTreeWindow.TBModel.TBId; })
                        .FirstOrDefault();
                    if (mChaptersTreeWindow.NowState == ConstStr.CENTERSHOW)
                    {
                        if (curTB != null)
                        {
                            curTB.IsCenterState();
                        }
                    }
                    else if (mChaptersTreeWindow.NowState == ConstStr.MYBOOKSHELFSHOW)
                    {
                        if (curTB != null)
                        {
                            curTB.IsShelfState();
                        }
                    }
                }

                mChaptersTreeWindow.CloseFlg = true;
                mChaptersTreeWindow.Close();
                return;
            }

            var transTB = mChaptersTreeWindow.TBModel;
            if (transTB != null)
            {

                //更新操作队列中的章节
                var filteredChapter = updateChapters.Where(c => c.ChaptersPath == null || (File.Exists(c.ChaptersPath) == false && (transTB.InternetDownloadRedirectUrl + c.NewestPath) != c.DownLoadPath)).ToList();
                mDownloadManager.UpdateChaptersInQueue(transTB.TBId, filteredChapter);

                // CloseFlg must be true before the direct call below, so the close logic takes the
                // download branch.
                mChaptersTreeWindow.CloseFlg = true;

                //下载完成后的处理，比如显示和变更最新完成的章节
                MChaptersTreeWindow_Closed(null, null);

                // The handler was just called directly, so it is detached before Close. The
                // condition check then runs exactly once for this path.
                mChaptersTreeWindow.Closed -= new EventHandler(this.MChaptersTreeWindow_Closed);
                mChaptersTreeWindow.Close();
            }
        }
        #endregion

        #region 修改本电子教材缩略图
        /// <summary>
        /// 修改本电子教材缩略图
        /// </summary>
        /// <param name="tbid">电子教材id</param>
        private void RefreshThumb(string tbid, string strFilePath)
        {
            //从当前用户关联的教材中，找到此本教材，并修改其缩略图
            TransferTextbookModel curTB = this.TextbookList.Where((item) => { return item.TBId == tbid; })
                .FirstOrDefault();

            // Only books on the displayed shelf are updated. The cover path changes only when it
            // differs, and the database write is sent to the UI thread because this method is
            // reached from a background task in DownloadTextBooks.
            if (curTB != null)
            {
                if (!string.Equals(curTB.CoverPath, strFilePath))
                {
                    curTB.CoverPath = strFilePath;
                    DispatcherHelper.CheckBeginInvokeOnUI(
                    () =>
                    {
                        mTextBookDA.UpdateTB(curTB);
                    });
                }
            }

            // The download manager's copy of the book gets the shelf book's ImageUrl as its medium
            // cover, and only when both lookups find the book.
            if (mDownloadManager.UIHelper != null)
            {
                var downloadTB = mDownloadManager.UIHelper.GetCurrentTB(tbid);
                if (downloadTB != null && curTB != null)
                {
                    downloadTB.Cover.Medium = curTB.ImageUrl;
                }
            }
        }
        #endregion

        /// <summary>
        /// 添加本书到我的书架（只是添加到显示列表中）
        /// </summary>
        /// <param name="transTB">电子教材</param>
        internal void AddMyTextBook(TransferTextbookModel transTB)
        {

            // The whole body runs on the UI thread, because it changes bound collections. Any
            // exception, including one from a null TextbookListAll in the Count call, is logged
            // instead of propagated.
            DispatcherHelper.CheckBeginInvokeOnUI(
            () =>
            {
                try
                {
                    //不存在则添加
                    if (this.TextbookList.Count(x => x.TBId == transTB.TBId) < 1 && this.TextbookListAll.Count(x => x.TBId == transTB.TBId) < 1)
                    {
                        //是否有序
                        if (transTB.DOrder <= 0)
                        {
                            // A book without a positive DOrder is placed after the others. For
                            // example, displayed orders 3, 7 and 5 give 8. An empty shelf asks
                            // BookOrder.GetBookOrder() for the value instead.
                            if (this.TextbookList.Count > 0)
                            {
                                transTB.DOrder = this.TextbookList.Max(t => t.DOrder) + 1;
                            }
                            else
                            {
                                transTB.DOrder = BookOrder.GetBookOrder();
                            }
                        }

                        this.TextbookList.Add(transTB);
                        if (RemoveComboxEventsHandler != null)
                        {
                            RemoveComboxEventsHandler(null, null);
                        }
                        // The handlers are invoked around the append to the full list. The append
                        // itself is locked because the background update check reads this list.
                        lock (this.TextbookListAll) { this.TextbookListAll.Add(transTB); }
                        if (AddComboxEventsHandler != null)
                        {
                            AddComboxEventsHandler(null, null);
                        }

                        // Replaces the collection sorted by ascending AddTime. This order differs
                        // from both SortMyTextBook orderings and lasts only until the next sort.
                        this.TextbookList = new ObservableCollection<TransferTextbookModel>(TextbookList.OrderBy(c => c.AddTime));

                        //空书架标识
                        if (this.TextbookList != null && this.TextbookList.Count >= 1)
                        {
                            ShowNoDataMessage = Visibility.Collapsed;
                        }
                        else
                        {
                            ShowNoDataMessage = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // An existing entry is replaced by the new model, which first inherits
                        // DOrder, RemarkText and Barcode from the old entry, so those shelf-side
                        // values survive a refresh of the book data.
                        var transTemp = this.TextbookList.Where(x => x.TBId == transTB.TBId).FirstOrDefault();
                        if (transTemp != null)
                        {
                            transTB.DOrder = transTemp.DOrder;
                            transTB.RemarkText = transTemp.RemarkText;
                            transTB.Barcode = transTemp.Barcode;
                            this.TextbookList[this.TextbookList.IndexOf(transTemp)] = transTB;
                        }

                        // Only the first matching entry in the full list is replaced. When none
                        // exists, the model is appended, so a book that was only displayed becomes
                        // part of the full list.
                        var tmpList = TextbookListAll.Where(m => m.TBId == transTB.TBId).ToList();
                        if (tmpList.Count > 0)
                        {
                            for (int i = 0; i < TextbookListAll.Count; i++)
                            {
                                if (TextbookListAll[i].TBId == transTB.TBId)
                                {
                                    transTB.DOrder = TextbookListAll[i].DOrder;
                                    transTB.RemarkText = TextbookListAll[i].RemarkText;
                                    transTB.Barcode = TextbookListAll[i].Barcode;
                                    lock (TextbookListAll) { TextbookListAll[i] = transTB; }
                                    break;
                                }
                            }

                        }
                        else
                        {
                            lock (TextbookListAll) { TextbookListAll.Add(transTB); }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.pluginApi.LOG.AddLog(mClassPath, "AddMyTextBook失败，请SDK开发人员排查原因.", ex);
                }
            });
        }
        #region 状态改变相关
        /// <summary>
        /// 暂停下载
        /// </summary>
        /// <param name="strId">电子教材Id</param>
        internal void StartPauseDownloadTB(string strId)
        {
            //查找到电子教材TB
            TransferTextbookModel mTextBook = TextbookList.Where(a => a.TBId == strId).FirstOrDefault();

            // Only books on the displayed shelf are handled, and any other ID is ignored without
            // notice. While an earlier start or pause request still waits in the queue, this one
            // is dropped and a FREQUENTLY_OPERATOR notification is shown on the UI thread instead.
            if (mTextBook != null)
            {
                if (mStartPauseQueue.InputCount > 0)
                {
                    //上一次的操作还在执行，不允许执行操作
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        //不允许频繁操作，需要提示用户
                        pluginApi.UI.ShowShortNotification(ConstStr.FREQUENTLY_OPERATOR);
                    });
                    return;
                }

                try
                {
                    // Posting hands the book to HandleStartPauseAction on the queue's own thread.
                    // Exceptions from Post are logged.
                    mStartPauseQueue.Post(mTextBook);
                }
                catch (Exception exs)
                {
                    this.pluginApi.LOG.AddLog(mClassPath, exs.Message, exs);
                }
            }
        }

        /// <summary>
        /// 处理这本电子教材开始下载或暂停操作的具体方法
        /// </summary>
        /// <param name="book"></param>
        private void HandleStartPauseAction(TransferTextbookModel book)
        {

            #region 方法体

            /***************************Method Info****************************/

            /*
             * 方法名：HandleStartPauseAction
             * 功能：改变下载状态，处理这本电子教材开始或暂停操作的具体方法
             * 参数：
             *      book    电子教材
             */

            /*****************************End*******************************/
            #endregion
        }
        #endregion

        #region 用户相关
        /// <summary>
        /// 处理用户登陆相关
        /// </summary>
        internal void Login()
        {
            //读取后台所有电子教材数据，如果本地已下载则显示在这里
            this.Refresh();
        }

        /// <summary>
        /// 处理用户退出相关
        /// </summary>
        internal void Logout()
        {
            //在线时退出则绑定真正的书架
            if (ValidationHelper.IsOnline())
            {
                // When online, the shelf is reloaded with the current selections, then the paging
                // callback gets the current page and total pages, so SetPagingControlCallBack must
                // be assigned.
                this.Refresh();
                //退出时需要显示分页，每次都重新加载书架，可以把当前页码重置
                this.SetPagingControlCallBack(this.CurPageNum, (uint)this.TotlePage, this.TextbookList.ToList());
            }
            else
            {
                try
                {
                    // When offline, the unfiltered local list becomes both the full and the
                    // displayed list, without the combo filters or the ordering of SortMyTextBook.
                    // All download queues are then cleared.
                    var myTextBooks = mTextBookDA.GetMyTextBooks().ToList();

                    if (myTextBooks != null)
                    {
                        TextbookListAll = myTextBooks;

                        TextbookList = new ObservableCollection<TransferTextbookModel>(myTextBooks);
                    }

                    //空书架标识
                    if (this.TextbookList != null && this.TextbookList.Count >= 1)
                    {
                        ShowNoDataMessage = Visibility.Collapsed;
                    }
                    else
                    {
                        ShowNoDataMessage = Visibility.Visible;
                    }

                    // Clearing the queues comes after the display update inside the same try, so a
                    // failure while loading skips it and is logged.
                    mDownloadManager.ClearAllQueue();
                }
                catch (Exception e)
                {
                    pluginApi.LOG.AddLog(mClassPath, "处理用户退出时清理相关信息出现异常", e);
                }
            }
        }
        #endregion

        /// <summary>
        /// 开始一本下载电子教材的异步下载队列
        /// </summary>
        /// <param name="book"></param>
        private void ConsumeBookQueue(DownloadBookPara book)
        {

            #region 方法体
            /***************************Method Info****************************/

            /*
             * 方法名：ConsumeBookQueue
             * 功能：开始一本下载电子教材的异步下载队列
             * 参数：
             *      book    DownloadBookPara对象
             */

            /*****************************End*******************************/
            #endregion
            TransferTextbookModel transTb = null;

            try
            {
                // The book is looked up first in local data, then in the download manager's
                // current list. When neither has it, all downloading books are cleared and a
                // failure with TEXTBOOK_NO_LONGER_EXISTS and DAIL_CODE is shown.
                var tiGlobal = mTextBookDA.GetTBsByTbId(book.BookId);
                if (tiGlobal == null)
                {
                    tiGlobal = mDownloadManager.UIHelper.GetCurrentTB(book.BookId);
                    if (tiGlobal == null)
                    {
                        mDownloadManager.ClearDownloadingTextBooks();

                        ConditionManager.ShowFailedInfo(transTb,
                                    ConstStr.TEXTBOOK_NO_LONGER_EXISTS, ConstStr.TEXTBOOK_NO_LONGER_EXISTS,
                                    (int)FailedCodes.DAIL_CODE);
                        return;
                    }
                }

                // Downloads work on a converted model rather than the stored record, so the stop
                // flag reset below applies to this new object.
                transTb = TransferTextbookModel.ModeConverter(tiGlobal);

                //下载一本图书之前重置停止状态
                transTb.SetStopFlagFalse();

                DownloadTextBooks(book.BookId, book.DownloadType, transTb, book.IsDownloadResource, lstChapter: book.LstChapter);
            }
            catch (Exception exs)
            {
                pluginApi.LOG.AddLog(mClassPath, exs.Message, exs);
                // On any exception the manager's dispatcher receives transTb, which is still null
                // when the failure happens before ModeConverter returns.
                mDownloadManager.DownloadDispatcher(transTb);
            }
        }

        /// <summary>
        /// 添加用户第一次下载此电子教材
        /// </summary>
        /// <param name="downType">下载类型：-1：章节更新下载</param>
        internal void AddNewDownloadTB(string tbId, int downType, bool isDownloadResource = true, List<ChaptersModel> lstChapter = null)
        {

            #region 方法体
            /***************************Method Info****************************/

            /*
             * 方法名：AddNewDownloadTB
             * 功能：添加用户第一次下载此电子教材
             * 参数：
             *      tbId    电子教材Id
             */

            /*****************************End*******************************/
            #endregion
            if (mDownloadQueue.InputCount > 0)
            {
                //上一次的操作还在执行，不允许执行操作
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    //不允许频繁操作，需要提示用户
                    pluginApi.UI.ShowShortNotification(ConstStr.FREQUENTLY_OPERATOR);
                });
                return;
            }

            // Packs the request for ConsumeBookQueue. A null LstChapter is passed through
            // unchanged, and the InputCount check above drops this request with a notification
            // while an earlier one is still waiting.
            var downBookActionParam = new DownloadBookPara();
            downBookActionParam.BookId = tbId;
            downBookActionParam.DownloadType = downType;
            downBookActionParam.IsDownloadResource = isDownloadResource;
            downBookActionParam.LstChapter = lstChapter;
            try
            {
                // Exceptions from Post are logged, and the request is then dropped.
                mDownloadQueue.Post(downBookActionParam);
            }
            catch (Exception exs)
            {
                this.pluginApi.LOG.AddLog(mClassPath, exs.Message, exs);
            }
        }
        #region 删除电子教材

        /// <summary>
        /// 删除电子教材（包含点击本电子教材右下角X按钮和右键删除）
        /// </summary>
        /// <param name="tbModel">电子教材</param>
        internal void DeleteTextBook(TransferTextbookModel tbModel)
        {
            //获取电子教材ID
            string tbId = tbModel.TBId;

            //下载中时
            if (tbModel.DownState == DownloadStateEnum.Downloading || tbModel.DownState == DownloadStateEnum.Paused || tbModel.DownState == DownloadStateEnum.Ready)
            {
                // For Downloading, Paused or Ready books the user is asked to confirm, and
                // confirming only cancels the download. The book is not removed from the shelf or
                // the database in this branch.
                MessageWindow window = new MessageWindow(pluginApi.UI.GetOwnerByPlugin(ConstStr.MYBOOKSHELF_PLUGINGUID));

                window.ManualSizeMode(402, 182);
                if (window.ShowQuestion("当前电子教材正处于下载状态，确定要删除吗？", "删除", "删除", "取消") == MessageBoxResult.OK)
                {
                    //取消这本电子教材下载任务
                    CancelDownloadTextBookByTBId(tbId);
                }
            }
            else
            {
                //检查要删除的电子教材列表,检查的前为："已下载","下载中","已暂停","等待下载","下载失败"
                tbModelList = new List<TransferTextbookModel>()
                {
                    tbModel
                };

                //租户后台电子教材是否允许删除
                FreeRent proDELTB = FreeRent.CreateInstance();
                // Reads the tenant's CanDeleteTextbooks entry. While online, a missing entry or
                // the value 1 goes through the service-package check below. Any other value skips
                // that check and goes straight to CheckDeleteOrDeactivate.
                DIct rentStore = proDELTB.GetRentStore("CanDeleteTextbooks");
                if (ValidationHelper.IsOnline())
                {
                    // A null rentStore counts as allowed, so tenants without the setting go
                    // through the service check as well.
                    if (rentStore == null || (rentStore != null && EFunc.ToInt(rentStore.dictValue) == 1))
                    {
                        //验证套餐服务
                        proDELTB.TextbookDELResultBackCallBack = new DelTextbookResultBack((rent, introduction) =>
                        {

                            #region 验证结果回调
                            /***************************Method Info****************************/

                            /*
                             * 方法名：delegate
                             * 功能：添加租户书架套餐服务
                             * 参数：
                             *      rent    数据字典
                             *      introduction    回调（true表示验证通过)
                             */

                            /*****************************End*******************************/
                            #endregion
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                // The callback is marshalled to the UI thread because it removes
                                // items from bound collections.
                                bool confirmDelete = introduction;
                                if (introduction)
                                {
                                    // Reads the tbModelList field when the callback runs, not a
                                    // captured copy, so it acts on whatever list the latest
                                    // DeleteTextBook call stored.
                                    tbModelList[0].NowState = ConstStr.MYBOOKSHELFSHOW;
                                }
                                else
                                {
                                    //如果删除后台电子教材失败，本地电子教材出现问题则修复
                                    if (rent != null)
                                    {
                                        // A failed check with a blank dictValue removes the
                                        // captured tbModel from the database and both lists at
                                        // once, shows the already-deleted notice, and skips the
                                        // retry question.
                                        string strId = rent.dictValue;
                                        if (string.IsNullOrWhiteSpace(strId))
                                        {
                                            try
                                            {
                                                mTextBookDA.DelTB(tbId);
                                                TextbookList.Remove(tbModel);
                                                lock (TextbookListAll) { TextbookListAll.Remove(tbModel); }
                                                pluginApi.UI.ShowShortNotification(ConstStr.TEXTBOOK_ALREADY_DELETED);//已经删除了该电子教材
                                            }
                                            catch (Exception exs)
                                            {
                                                pluginApi.LOG.AddLog(exs.Message, exs);
                                            }
                                            return;
                                        }
                                    }

                                    MessageWindow window = new MessageWindow(pluginApi.UI.GetOwnerByPlugin(ConstStr.MYBOOKSHELF_PLUGINGUID));
                                    window.ManualSizeMode(402, 182);
                                    //询问是否重新删除此电子教材
                                    confirmDelete = window.ShowQuestion(pluginApi.Business.Localization.GetLang("deleteFail"), pluginApi.Business.Localization.GetLang("deleteFail"), "重新删除", "取消") == MessageBoxResult.OK;
                                }

                                if (confirmDelete)
                                {
                                    // Local deletion removes the opened-book records, the database
                                    // row and both list entries. The book folder on disk is not
                                    // deleted here.
                                    TransferTextbookModel transTB = tbModelList[0];

                                    //删除打开电子教材布置的dat文件
                                    OpenBooksInfo.Instance.DelAllByTbId(transTB.TBId);

                                    //删除缓存的数据
                                    mTextBookDA.DelTB(transTB.TBId);
                                    TextbookList.Remove(transTB);
                                    lock (TextbookListAll) { TextbookListAll.Remove(transTB); }
                                }
                            });
                        });


                        //读取本本删除电子教材数据来进行服务服务验证
                        if (proDELTB.DeleteCheckServicePackageCallBack(rentStore) == false)
                        {
                            // When the package check returns false, CheckDeleteOrDeactivate is
                            // skipped. When it returns true, CheckDeleteOrDeactivate runs after
                            // the callback has been registered.
                            return;
                        }
                    }
                }
                else
                {
                    // Offline deletion is refused. Both outcomes of the single-button message
                    // return without deleting.
                    MessageWindow mssageWindow = new MessageWindow(pluginApi.UI.GetOwnerByPlugin(ConstStr.MYBOOKSHELF_PLUGINGUID));
                    mssageWindow.ManualSizeMode(402, 182);
                    if (mssageWindow.ShowQuestion(
                        CommUtils.replaceLang("当前处于离线状态，该教材将继续保留，若需删除，请联网后再操作。知道了！"), "知道了", "知道了", "") != MessageBoxResult.OK)
                    {
                        return;
                    }
                    else
                    {
                        //返回按钮
                        return;
                    }
                }

                //调用删除方法开始检查删除条件
                CheckDeleteOrDeactivate(tbModelList);
            }
        }

        /// <summary>
        /// 下载中取消这本教材的下载
        /// </summary>
        /// <param name="tbId">电子教材Id</param>
        internal void CancelDownloadTextBookByTBId(string tbId, bool bShowMessage = true)
        {
            #region 方法体
            /***************************Method Info****************************/

            /*
             * 方法名：CancelDownloadTextBookByTBId
             * 功能：下载中取消这本教材的下载
             * 参数：
             *      tbId    电子教材Id
             */

            /*****************************End*******************************/
            #endregion
            try
            {
                // Cancelling goes to the shared manager. bShowMessage false, used by
                // RemoveDownloadFailTB, cancels quietly, and exceptions are logged rather than
                // thrown to the caller.
                mDownloadManager.CancelDownloadTextBookByTBId(tbId, bShowMessage);
            }
            catch (Exception ex)
            {
                pluginApi.LOG.AddLog(ex.Message, ex);
            }
        }

        /// <summary>
        /// 继续上一章节下载本电子教材
        /// </summary>
        /// <param name="tbId">电子教材</param>
        internal void ContinueDownloadTextBook(string tbId)
        {
            #region 方法体

            /***************************Method Info****************************/

            /*
             * 方法名：ContinueDownloadTextBook
             * 功能：继续上一章节下载本电子教材
             * 参数：
             *      tbId    电子教材Id
             */

            /*****************************End*******************************/
            #endregion
            //这里执行的是章节更新下载，故添加downType参数为1
            StartDownloadTextBookById(tbId, 1, false);
        }
        #endregion

        #region 章节

        /// <summary>
        /// 选择章节进行下载教材，在章节更新完成后调用此已更新的教材（当Resource.Resource.checkVersion方法有返回chapterUpdate值时触发此方法）
        /// </summary>
        /// <param name="tbId">电子教材</param>
        internal void SelectChapters(string tbId)
        {
            //转到选择章节的页面
            ShowChaptersTreeWindow(tbId);
        }

        /// <summary>
        /// 更新电子教材中的内容，下载更新的章节
        /// </summary>
        internal void UpdateTextBook(string tbId)
        {
            // While online, a displayed book that IsPNTextbook has its update flag cleared and a
            // backup started before the chapter-update download of type 1 without resources is
            // requested. BackUpData returns at once, and its folder moves run on a separate task.
            if (ValidationHelper.IsOnline())
            {
                TransferTextbookModel transTb = TextbookList.Where(tb => tb.TBId == tbId).FirstOrDefault();

                if (transTb != null && transTb.IsPNTextbook())
                {
                    transTb.CanUpdateFlag = 0;
                    BackUpData(tbId);
                }
            }

            this.StartDownloadTextBookById(tbId, 1, false);
        }

        /// <summary>
        /// 备份数据
        /// </summary>
        /// <param name="tbId"></param>
        private void BackUpData(string tbId)
        {
            // Runs on a thread-pool task and looks the book up in TextbookList from there, so a
            // book that leaves the shelf before the task runs is not backed up.
            Task.Factory.StartNew(() =>
            {
                TransferTextbookModel transTb = TextbookList.Where(tb => tb.TBId == tbId).FirstOrDefault();

                if (transTb != null && transTb.IsPNTextbook())
                {
                    // An existing BackUpPath folder under the book means a backup is already in
                    // place, and nothing is moved again.
                    if (Directory.Exists(transTb.DirPath + "/" + DownFileNames.BackUpPath))
                    {
                        return;
                    }

                    // The Origin folder is deleted and recreated empty, so each target below is
                    // new, as Directory.Move requires.
                    string bakPath = transTb.DirPath + "/Origin";
                    if (Directory.Exists(bakPath))
                    {
                        Directory.Delete(bakPath, true);
                    }

                    Directory.CreateDirectory(bakPath);
                    // The six content folders are moved, not copied, so they are absent from the
                    // book folder until the update writes them again. manifest.json is copied, so
                    // the original stays in place.
                    MoveFolderData(transTb.DirPath + "/res", bakPath + "/res");
                    MoveFolderData(transTb.DirPath + "/app", bakPath + "/app");
                    MoveFolderData(transTb.DirPath + "/audio", bakPath + "/audio");
                    MoveFolderData(transTb.DirPath + "/book", bakPath + "/book");
                    MoveFolderData(transTb.DirPath + "/preview", bakPath + "/preview");
                    MoveFolderData(transTb.DirPath + "/thumb", bakPath + "/thumb");
                    File.Copy(transTb.DirPath + "/manifest.json", bakPath + "/manifest.json");
                }
            });
        }

        /// <summary>
        /// A missing source folder is skipped. The destination must not exist yet, which BackUpData
        /// ensures by recreating the Origin folder empty.
        /// </summary>
        private void MoveFolderData(string strFolder, string strBakFolder)
        {
            if (Directory.Exists(strFolder))
            {
                Directory.Move(strFolder, strBakFolder);
            }
        }

        #endregion

        #region 下载失败时重试
        /// <summary>
        /// 删除下载失败重试的电子教材
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="downloadFailedDelMyBookFlg">下载教材时失败则删除到我的书架的Flg</param>
        private void RemoveDownloadFailTB(string tbId, bool downloadFailedDelMyBookFlg)
        {
            //若有下载失败的电子教材则从书架上删除
            if (downloadFailedDelMyBookFlg)
            {
                // A false flag leaves everything as is. With true, the download is cancelled
                // quietly, the book is removed from the manager's UI through the success path when
                // it is displayed or through RemoveData otherwise, its database row and whole
                // folder are deleted, and its download state record is cleared last.
                CancelDownloadTextBookByTBId(tbId, false);
                var downloadTB = mDownloadManager.UIHelper.GetCurrentTB(tbId);
                if (downloadTB != null)
                {
                    var delTb = this.TextbookList.FirstOrDefault(tb => tb.TBId == tbId);
                    if (delTb != null)
                    {
                        mDownloadManager.UIHelper.OnDelTextBookSuccessaway(delTb);
                    }
                    else
                    {
                        mDownloadManager.UIHelper.RemoveData(downloadTB);
                    }
                }
                var tb = mTextBookDA.GetTBsByTbId(tbId);
                if (tb != null)
                {
                    mTextBookDA.DelTB(tbId);

                    // The folder is deleted recursively only when the stored record exists and its
                    // DirPath is present on disk.
                    if (Directory.Exists(tb.DirPath))
                    {
                        Directory.Delete(tb.DirPath, true);
                    }
                }

                DownloadStateService.DeleteInfo(tbId);
            }
        }
        #endregion

        /// <summary>
        /// 开始下载电子教材异步方法中的参数
        /// </summary>
        private class DownloadBookPara
        {
            /// <summary>
            /// 教材Id
            /// </summary>
            public string BookId { get; set; }

            /// <summary>
            /// 章节下载：-1：章节更新下载
            /// </summary>
            public int DownloadType { get; set; }

            /// <summary>
            /// 是否下载资源文件。
            /// </summary>
            public bool IsDownloadResource { get; set; }

            /// <summary>
            /// Optional chapter list handed to DownloadTextBooks and then to ExecDownloadTextBook.
            /// Null means no explicit chapters were given.
            /// </summary>
            public List<ChaptersModel> LstChapter;
        }
    }
}
