/*
 * Backs a textbook screen with two lists: a local list of the user's downloaded textbooks
 * (TextbookList) and a paged catalogue search result (BookLst), both tied to SDKContext.Instance.
 * The constructor registers handlers with SDKContext so that download progress, messages,
 * thumbnails, deletions and retry questions come back into this class. Most of those handlers
 * switch to the WPF dispatcher before they touch bound collections or show a dialog. User actions
 * such as start, pause, cancel, continue and update first set the item's TransState and
 * TransProgress, then pass the work to SDKContext. InitTextbookData builds a hashed key from its
 * query and skips repeated queries. It loads the catalogue page on a background task, using a
 * static lock and a request counter so that stale responses are dropped.
 */
using SELMELIO.CSharp;
using SELMELIO.DataBase;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;

using Newtonsoft.Json;

using lanvoto.books;
using lanvoto.books.Common;
using lanvoto.books.ViewModel;
using lanvoto.context.Common;
using lanvoto.models;
using lanvoto.sdkContext;
using lanvoto.sdkContext.Utilities;
using lanvoto.transfer;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IxneRix
{
    /// <summary>
    /// Derives from BaseModel, whose OnPropertyChanged(() =&gt; Prop) is called by each bindable
    /// property setter below to notify the view.
    /// </summary>
    public class TestViewModel : BaseModel
    {
        /// <summary>
        /// 每页的数量,在获取书列表时使用
        /// </summary>
        public static readonly int PAGESIZE = 12;

        /// <summary>
        /// This prefix is the first piece of the string that InitTextbookData hashes into keyStr.
        /// </summary>
        private const string CachePreKey = "TestViewModel";

        /// <summary>
        /// InitTextbookData writes this backing field directly through int.TryParse, which bypasses
        /// the setter and raises no change notification. An unparsable value such as "abc" stores
        /// 0. The paging UI learns of the new value only through SetPagingControlCallBack.
        /// </summary>
        private int mCurPageNum = 1;
        /// <summary>
        /// 当前页
        /// </summary>
        public int CurPageNum
        {
            get { return mCurPageNum; }
            set
            {
                mCurPageNum = value;
                OnPropertyChanged(() => CurPageNum);
            }
        }

        /// <summary>
        /// This field is filled the same way as mCurPageNum: TryParse writes it directly, and the
        /// setter is used only on the reset paths, which set it to 0.
        /// </summary>
        private int mTotlePage = 0;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotlePage
        {
            get { return mTotlePage; }
            set
            {
                mTotlePage = value;
                OnPropertyChanged(() => TotlePage);
            }
        }
        /// <summary>
        /// The lock is static, so catalogue loads from every TestViewModel instance run one at a
        /// time.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Holds the key of the last catalogue query started. When a new key equals it, the same
        /// query is being repeated.
        /// </summary>
        private string tempKeyStr = string.Empty;

        /// <summary>
        /// Each catalogue load increments this counter and captures its value. A background task
        /// whose captured value no longer matches knows that a newer request has started, and it
        /// stops. The counter wraps back to 0 at 100.
        /// </summary>
        public volatile int countRequest = 0;

        private Md5Helper md5Helper = new Md5Helper();

        private TextbookCenterModel mSelectBookInfo;

        public TextbookCenterModel SelectBookInfo
        {
            get { return mSelectBookInfo; }
            set
            {
                mSelectBookInfo = value;
                OnPropertyChanged(() => SelectBookInfo);
            }
        }

        /// <summary>
        /// The constructor fills this field, and BookLst returns the same object, so mBookLst and
        /// BookLst name one collection.
        /// </summary>
        private ObservableCollection<TextbookCenterModel> mBookLst;
        /// <summary>
        /// 查询的教材列表
        /// </summary>
        public ObservableCollection<TextbookCenterModel> BookLst
        {
            get { return mBookLst; }
            set
            {
                mBookLst = value;
                OnPropertyChanged(() => BookLst);
            }
        }
        private ObservableCollection<TransferTextbookModel> mTextBookList;

        private string keyword = string.Empty;
        public string Keyword
        {
            get { return keyword; }
            set
            {
                keyword = value;
                OnPropertyChanged(() => Keyword);
            }
        }
        private bool isHasDownloadAccess = false;
        private bool isShowBookList = true;
        private string info = string.Empty;
        /// <summary>
        /// SetMessage appends one line for each download message rather than replacing the text, so
        /// Info accumulates a running log.
        /// </summary>
        public string Info
        {
            get { return info; }
            set
            {
                info = value;
                OnPropertyChanged(() => Info);
            }
        }



        /// <summary>
        /// 我的教材列表
        /// </summary>
        public ObservableCollection<TransferTextbookModel> TextbookList
        {
            // The getter recreates an empty collection whenever the field is null. As a result,
            // reading TextbookList never returns null, even after the setter was given null.
            get
            {
                if (mTextBookList == null)
                {
                    mTextBookList = new ObservableCollection<TransferTextbookModel>();
                }
                return mTextBookList;
            }
            // Callbacks look items up in whatever collection is current. After a replacement,
            // updates for books that are not in the new collection are silently ignored.
            set
            {
                mTextBookList = value;
                this.OnPropertyChanged(() => this.TextbookList);
            }
        }

        /// <summary>
        /// Registers eight handlers on the SDKContext singleton. The handlers do not assume which
        /// thread calls them, and most of them marshal onto Application.Current.Dispatcher before
        /// touching TextbookList or showing a message box.
        /// </summary>
        public TestViewModel()
        {
            this.mBookLst = new ObservableCollection<TextbookCenterModel>();
            this.mTextBookList = new ObservableCollection<TransferTextbookModel>();
            SDKContext.Instance.SetAddMyTextBookCallBack(new AddMyTextBook(AddMyTextBook));
            SDKContext.Instance.SetDelBookFinishCallBack(new DelBookFinish(DelBookFinish));
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(new NotifyDownloadProgress(UpdateDownloadProgress));
            SDKContext.Instance.SetNotificationMessageCallBack(new NotifyDownloadMessage(SetMessage));
            SDKContext.Instance.SetQuestionRetryDownloadFailCallBack(new QuestionRetryDownloadFail(ShowAskWindow));
            SDKContext.Instance.SetRefreshThumbCallBack(new RefreshThumb(RefreshThumb));
            SDKContext.Instance.SetRemoveTBFromMyTextBookCallBack(new RemoveTBFromMyTextBook(RemoveDownloadFailTB));
            SDKContext.Instance.SetQuestionRetryResourceDownloadFailCallBack(new QuestionRetryResourceDownloadFail(AskRetryDownloadResouce));
        }

        #region 下载回调函数
        /// <summary>
        /// 资源重试是否重试
        /// </summary>
        /// <param name="failResoourceCount"></param>
        /// <returns></returns>
        private bool AskRetryDownloadResouce(int failResoourceCount)
        {
            // Dispatcher.Invoke is synchronous, so the SDK caller blocks until the user answers.
            // isRetry then holds the dialog's result, where true means retry. The failed-resource
            // count is placed at the front of the question, for example 3 gives a message starting
            // with "3".
            bool isRetry = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                isRetry = CustomMessageBox.Question($"{failResoourceCount}个资源文件下载失败，是否重试？", "是", "否", null);
            }));
            return isRetry;
        }
        private bool ShowAskWindow()
        {
            // Uses the same blocking pattern as AskRetryDownloadResouce, but with a fixed question
            // and no count.
            bool isRetry = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                isRetry = CustomMessageBox.Question("下载失败，是否重试？", "是", "否", null);
            }));
            return isRetry;
        }


        /// <summary>
        /// Builds one line from the current time, the textbook id, the message and the enum name,
        /// and ends it with CRLF. Unlike the other handlers, it sets Info on the calling thread
        /// without going through the dispatcher.
        /// </summary>
        private void SetMessage(string tbId, string message, DownloadMsgEnum downloadMsgEnum)
        {
            Info += DateTime.Now.ToString() + "教材id:" + tbId + ",消息:【" + message + "】消息类型:[" + downloadMsgEnum.ToString() + "]\r\n";
        }

        private void DelBookFinish(TransferTextbookModel tbModel)
        {
            Console.WriteLine("DelBookFinish:" + tbModel.ID);
            // Matches on ID. A deletion for a book that is not in the list is ignored.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var mItem = this.TextbookList.FirstOrDefault(book => book.ID == tbModel.ID);
                if (mItem == null)
                    return;
                this.TextbookList.Remove(mItem);
            }));
        }

        /// <summary>
        /// 更新下载进度
        /// </summary>
        /// <param name="tb"></param>
        private void UpdateDownloadProgress(TransferTextbookModel tb)
        {
            Console.WriteLine(string.Format("UpdateDownloadProgress:{0}", tb.TransProgress));
            // The null-conditional on Application.Current means an update is dropped when there is
            // no current application.
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                // This lookup compares the list item's TextBookId with the incoming ID, whereas
                // DelBookFinish compares ID with ID.
                var mItem = this.TextbookList.FirstOrDefault(a => a.TextBookId == tb.ID);
                if (mItem != null)
                {
                    mItem.Speed = tb.Speed;
                    mItem.TransProgress = tb.TransProgress;
                    // Only an exact value of 100 triggers the reload. Because the item was just
                    // found, the list is not empty, so ReloadMyTextBooks skips its loading branch
                    // and only recomputes each item's IsShowContinue flag.
                    if (mItem.TransProgress == 100)
                    {//下载完成刷新列表
                        ReloadMyTextBooks();
                    }
                }
            }));
        }
        #endregion

        /// <summary>
        /// 刷新数据调用
        /// </summary>
        /// <param name="checkBookUpdate"></param>
        internal void Refresh(bool checkBookUpdate = false,string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // The local list is reloaded first, so that CheckTextBooksUpdate has items whose
            // versions it can send.
            ReloadMyTextBooks(strInitXD, strInitXK, strInitLY);
            if (checkBookUpdate)
            {
                CheckTextBooksUpdate();
            }
        }

        #region 方法

        #region 资源共通服务
        /// <summary>
        /// 清空列表
        /// </summary>
        private void ClearBookList(string keyStr = "")
        {
            // Invoke waits for the clear to finish, so when InitTextbookData's task calls this
            // method, BookLst is already empty before the new query runs.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.mBookLst.Clear();
                this.BookLst.Clear();
            }));
        }
        /// <summary>
        /// 重新获取本地教材列表
        /// </summary>
        private void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            var strLoginUserId = CommonParamter.Instance.LoginUserId;
            // Without a logged-in user id the method does nothing, and the list stays as it is.
            if (string.IsNullOrEmpty(strLoginUserId))
            {
            }
            else
            {
                // Books are pulled from the SDK only when the list is empty. An existing list is
                // kept, and only its flags are recomputed below.
                if (this.TextbookList == null || this.TextbookList.Count == 0)
                {
                    var mLocalList = SDKContext.Instance.GetLocalMyTextbookList();
                    if (mLocalList == null)
                    {
                        // A null local list returns before the flag pass, leaving TextbookList
                        // empty.
                        return;
                    }

                    foreach (TransferTextbookModel tbItem in mLocalList)
                    {

                        // Continue is shown only when ResourceDownload is 1 and the book either
                        // has IsDownloadResource 0 or TransType 1. For example, ResourceDownload
                        // 1, IsDownloadResource 0 and TransType 0 give true, while
                        // ResourceDownload 0 gives false whatever the book fields are.
                        if (CommonParamter.Instance.ResourceDownload == 1 && (tbItem.IsDownloadResource == 0 || tbItem.TransType == 1))
                        {
                            tbItem.IsShowContinue = true;
                        }
                        else
                        {
                            tbItem.IsShowContinue = false;
                        }

                        // Loaded books start in TransState 0, which StartPauseDownloadTB treats as
                        // paused, so the first click on one of them switches it to 1.
                        tbItem.TransState = 0;
                        this.TextbookList.Add(tbItem);
                    }
                }
                // The second pass applies the same Continue rule to every item, including those
                // just added and those that were already in the list.
                foreach (var tempItem in this.TextbookList)
                {
                    //是否显示继续按钮：需要只下载了一部分资源，或者正在下载的时候 才显示“继续”
                    if (CommonParamter.Instance.ResourceDownload == 1 && (tempItem.IsDownloadResource == 0 || tempItem.TransType == 1))
                    {
                        tempItem.IsShowContinue = true;
                    }
                    else
                    {
                        tempItem.IsShowContinue = false;
                    }

                    if (string.IsNullOrEmpty(tempItem.ImageSource))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 后台检查教材升级信息
        /// </summary>
        private void CheckTextBooksUpdate()
        {
            // BackgroundWorker runs CheckTextBooksUpdateDoWork on a thread-pool thread. No
            // completion handler is attached.
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += CheckTextBooksUpdateDoWork;
            backgroundWorker.RunWorkerAsync();
        }

        private void CheckTextBooksUpdateDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (this.TextbookList == null || this.TextbookList.Count == 0)
            {
                return;
            }

            // GetTBIsUpdate contains no await, so its whole body, including the HTTP post, runs
            // synchronously on this worker thread. .Result then returns the finished list, or
            // null.
            var tbList = GetTBIsUpdate()?.Result;
            if (tbList == null)
            {
                return;
            }

            // Flags are written on the dispatcher because TextbookList items are bound to the
            // view.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (var mItem in this.TextbookList)
                {
                    var bookID = mItem.ID;
                    // The server's Tbid is matched against the item's ID, although the request was
                    // built from TextBookId. Items with no matching entry keep their previous
                    // IsShowUpdate.
                    var tb = tbList.Where(a => a.Tbid == bookID).FirstOrDefault();
                    if (tb != null)
                    {
                        //设置下载状态。
                        mItem.IsShowUpdate = tb.IsUpdate;
                    }
                }
            }));
        }

        /// <summary>
        /// 获取需要进行升级的教材集合
        /// </summary>
        /// <returns></returns>
        private async Task<List<TBIsUpdateModel>> GetTBIsUpdate()
        {
            if (this.TextbookList == null ||
                this.TextbookList.Count == 0)
            {
                return null;
            }

            var mTbIds = this.TextbookList.Select(a => a.TextBookId).ToList();

            var mJsonHelper = new JsonHelper();
            // Returns a dictionary of chapter ids keyed by textbook id, which is looked up below
            // for each book.
            var mIdAndCapIds = TBUpdateHelper.GetDownloadChapterId(mTbIds);
            var mDownTBVersion = new List<TBVersionParameterModel>();
            foreach (var tbItem in this.TextbookList)
            {
                string mTemp = string.Empty;
                // If the dictionary is null, the call is skipped and ChapterIds stays
                // string.Empty. If the key is missing, TryGetValue sets mTemp to null, so
                // ChapterIds is null.
                mIdAndCapIds?.TryGetValue(tbItem.TextBookId, out mTemp);
                mDownTBVersion.Add(new TBVersionParameterModel()
                {
                    Tbid = tbItem.TextBookId,
                    ChapterIds = mTemp,
                    TBVersion = tbItem.TbVersion,
                    ResVersion = tbItem.ResVersion
                });
                mTemp = null;
            }

            Dictionary<string, string> mPostDic = new Dictionary<string, string>();
            // The version list is sent as JSON in the single form field "tb_list".
            mPostDic["tb_list"] = mJsonHelper.ListToJson(mDownTBVersion);
            var postRes = WebRequestHelper.HttpPostRequest(@"textbook/check_tbrenew.json", mPostDic, 10000, 0, false);
            // An empty or whitespace response counts as "no update information" and yields null.
            if (string.IsNullOrWhiteSpace(postRes))
            {
                return null;
            }
            var nStr = mJsonHelper.JsonsDeserialize<TBIsUpdateResultModel>(postRes);
            // Only a Result of "110" returns the list. Any other result yields null, which
            // CheckTextBooksUpdateDoWork treats as nothing to mark.
            if (nStr.Result == "110")
            {
                return nStr.LstTbUpdate;
            }
            return null;
        }

        /// <summary>
        /// 显示章节树窗口
        /// </summary>
        /// <param name="tbId"></param>
        internal void ShowChaptersTreeWindow(string tbId, Window owner)
        {
            // Any window that is already open is closed first, so at most one chapter tree window
            // is held in mChaptersTreeWindow. ShowDialog keeps this dispatcher call blocked until
            // the new window closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (mChaptersTreeWindow != null)
                {
                    mChaptersTreeWindow.Close();
                }
                mChaptersTreeWindow = new DownloadTreeViewWindow(tbId);
                mChaptersTreeWindow.Referer = 0;
                mChaptersTreeWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                mChaptersTreeWindow.Owner = owner;
                // Removing the handler before adding it keeps exactly one Closed subscription,
                // even if the same window object passes through here again.
                mChaptersTreeWindow.Closed -= MChaptersTreeWindow_Closed;
                mChaptersTreeWindow.Closed += MChaptersTreeWindow_Closed;
                mChaptersTreeWindow.mTbChaptersTree.BtnDownloadClick += MTbChaptersTree_BtnDownloadClick;
                mChaptersTreeWindow.ShowDialog();
            }));
        }

        /// <summary>
        /// 章节树窗口被关闭时触发的事件（激活父窗体）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MChaptersTreeWindow_Closed(object sender, EventArgs e)
        {
            // Uses the field rather than sender. When ShowChaptersTreeWindow closes an old window,
            // the field still points to that window at that moment, so the owner that gets
            // activated is the correct one.
            if (mChaptersTreeWindow.Owner != null)
                mChaptersTreeWindow.Owner.Activate();
        }

        /// <summary>
        /// 在章节树的下载按钮被按下后触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MTbChaptersTree_BtnDownloadClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var chapters = mChaptersTreeWindow.ChaptersTree;
            // Nothing is queued unless a tree exists, a textbook id is set, and at least one
            // chapter, at any depth, is checked.
            if (chapters == null || string.IsNullOrEmpty(mChaptersTreeWindow.TbId) || !this.IsExistCheckedChapters(chapters))
            {
                return;
            }
            // The list item is matched by TextBookId. If no item is found, the download is still
            // queued, only without the UI state being reset.
            var mItem = TextbookList.FirstOrDefault(a => a.TextBookId == mChaptersTreeWindow.TbId);
            if (mItem != null)
            {
                mItem.TransProgress = 0;
                mItem.TransState = 1;           // 下载中
            }
            // When every node is checked, the whole book is requested with type 0 and no chapter
            // list. Otherwise type 1 is used with the tree. For example, parent A checked with A1
            // checked and A2 unchecked gives exist = true and all = false, which leads to a
            // chapter download.
            if (this.IsAllCheckedChapters(chapters))
            {
                SDKContext.Instance.AddNewDownloadTask(mChaptersTreeWindow.TbId, 0, null, true);           // 整本下载
            }
            else
            {
                SDKContext.Instance.AddNewDownloadTask(mChaptersTreeWindow.TbId, 1, chapters, true);       // 按章节下载
            }
        }


        /// <summary>
        /// 是否存在选中的章节
        /// </summary>
        /// <param name="treeChapters"></param>
        /// <returns></returns>
        internal bool IsExistCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            // Depth-first search that stops at the first hit. Because the comparison is with true,
            // only an explicit true counts. An empty collection returns false.
            foreach (var chap in treeChapters)
            {
                if (chap.IsChecked == true)
                {
                    return true;
                }
                if (chap.SubChaptersList != null && this.IsExistCheckedChapters(chap.SubChaptersList))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测是否是全选(遍历所有节点，若所有节点都被选中返回true)
        /// </summary>
        /// <param name="treeChapters"></param>
        /// <returns></returns>
        internal bool IsAllCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            // Fails on the first node whose IsChecked equals false, and otherwise descends into
            // its children. An empty collection returns true, so a leaf-only tree in which every
            // node is checked yields true.
            foreach (var chap in treeChapters)
            {
                if (chap.IsChecked == false)
                {
                    return false;
                }
                if (chap.SubChaptersList != null && !this.IsAllCheckedChapters(chap.SubChaptersList))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 刷新封皮
        /// </summary>
        /// <param name="tbid"></param>
        /// <param name="strFilePath"></param>
        private void RefreshThumb(string tbid, string strFilePath)
        {
            Console.WriteLine("RefreshThumb:" + tbid + ",路径:" + strFilePath);
            // BeginInvoke queues the refresh without blocking the SDK thread that reports the
            // thumbnail.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.TextbookList.Any(tb => tb.ID == tbid))
                {//防止在下载成功后立即删除教材导致下载线程未释放教材封皮导致刷新封皮异常
                    // Makes up to three attempts. An attempt ends the loop once the file exists. A
                    // missing file or an exception, which is logged, moves on to the next attempt
                    // at once, with no wait in between.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            var transTb = this.TextbookList.Where(a => a.ID == tbid).FirstOrDefault();
                            if (System.IO.File.Exists(strFilePath))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    transTb.ImageSource = strFilePath;
                                }));
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.Error("设置封皮失败！" + ex.ToString());
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// 给下载教材列表追加下载任务
        /// </summary>
        /// <param name="transTB"></param>
        internal void AddMyTextBook(TransferTextbookModel transTB)
        {
            Console.WriteLine("AddMyTextBook:" + transTB.ID + ",名称:" + transTB.Name);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Duplicates are detected by comparing each existing item's ID with the
                    // incoming TextBookId. A book that is already present is not added again.
                    if (!this.TextbookList.Any(tb => tb.ID == transTB.TextBookId))
                    {
                        this.TextbookList.Add(transTB);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("我的教材列表追加教材失败。" + ex);
                }
            }));
        }

        /// <summary>
        /// 启动/暂停教材下载
        /// </summary>
        /// <param name="strId">书的ID</param>
        internal void StartPauseDownloadTB(string strId)
        {
            if (string.IsNullOrEmpty(strId))
            {
                return;
            }
            var mItem = TextbookList?.FirstOrDefault(a => a.ID == strId);
            // A missing item or a finished item, with progress 100, leaves both the state and the
            // SDK untouched.
            if (mItem == null || mItem.TransProgress == 100)
            {//下载完成后点击按钮无反应
                return;
            }
            // Only state 0 becomes 1. Any other value, including 1, becomes 0. The SDK call after
            // this toggles the real download.
            if (mItem.TransState == 0)          // 之前状态为暂停
            {
                mItem.TransState = 1;           // 下载中
            }
            else
            {
                mItem.TransState = 0;           // 暂停中
            }
            SDKContext.Instance.StartPauseDownloadTB(mItem.ID);

        }

        /// <summary>
        /// 登录
        /// </summary>
        internal void Login()
        {

        }

        /// <summary>
        /// 退出登录
        /// </summary>
        internal void Logout()
        {

        }


        /// <summary>
        /// 新建下载任务
        /// </summary>
        /// <param name="tbId">教材ID</param>
        /// <param name="downType">下载类型</param>
        /// <param name="chaptersModels">章节列表</param>
        /// <param name="isDownloadResource">是否下载课音频及视频</param>
        internal void AddNewDownloadTB(string tbId, int downType, ChaptersModelList chaptersModels, bool isDownloadResource = true)
        {
            // Looks the item up by TextBookId, resets its progress, and marks it as downloading. A
            // book that is not in the list is still handed to the SDK.
            var mItem = TextbookList.FirstOrDefault(a => a.TextBookId == tbId);
            if (mItem != null)
            {
                mItem.TransProgress = 0;
                mItem.TransState = 1;           // 下载中
            }

            SDKContext.Instance.AddNewDownloadTask(tbId, downType, chaptersModels, isDownloadResource);
        }

        /// <summary>
        /// 激活
        /// </summary>
        internal bool ActiveBook(string id, string code, out string msg)
        {
            // msg must be assigned before it can be passed by ref. The SDK then fills it with its
            // own text.
            msg = "";
            return SDKContext.Instance.ActiveTextbook(id, code, ref msg);
        }

        /// <summary>
        /// 查看窗体
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="owner"></param>
        internal void OpenBook(string tbId, Window owner = null)
        {
            SDKContext.Instance.OpenBook(tbId, owner);
        }

        /// <summary>
        /// 删除教材
        /// </summary>
        /// <param name="tbModel"></param>
        internal void DeleteTextBook(TransferTextbookModel tbModel)
        {
            var mItem = TextbookList.FirstOrDefault(book => book.ID == tbModel.ID);
            if (mItem == null)
                return;

            // The list is changed only when the SDK reports success. If the SDK returns false, the
            // item stays visible.
            if (SDKContext.Instance.DeleteTextBook(tbModel.ID))
            {
                this.TextbookList.Remove(tbModel);
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        internal void CancelDownloadTextBookByTBId(string tbId, bool bShowMessage = true)
        {
            // Short-circuit: when bShowMessage is false, the question is skipped and the cancel
            // goes ahead.
            var ret = !bShowMessage || CustomMessageBox.Question("确定要取消下载该本教材?", "确定", "取消", null);
            if (!ret)
            {
                return;
            }

            var transTb = this.TextbookList.FirstOrDefault(book => book.ID == tbId);
            if (transTb == null || transTb.TransProgress == 100)
            {//下载完成后点击按钮无反应
                return;
            }

            // The mask stays on while the blocking SDK cancel runs off the UI thread. The item is
            // then removed and unmasked on the dispatcher.
            transTb.IsMask = true;
            transTb.MaskText = "取消中...";
            ThreadEx.Run(() =>
            {
                SDKContext.Instance.CancelDownloadTextBookByTBId(tbId);
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.TextbookList.Remove(transTb);
                    transTb.IsMask = false;
                }));
            });

        }

        /// <summary>
        /// 继续下载指定TB
        /// </summary>
        /// <param name="tbId"></param>
        internal void ContinueDownloadTextBook(string tbId)
        {
            var mItem = TextbookList.FirstOrDefault(tb => tb.ID == tbId);
            if (mItem == null)
            {
                return;
            }
            // A finished book whose resources were never fetched is switched to IsDownloadResource
            // 1, but only when ResourceDownload is 1, so that continuing also fetches the
            // resources.
            if (mItem.TransProgress == 100 && mItem.IsDownloadResource == 0)
            {
                if (CommonParamter.Instance.ResourceDownload == 1)
                    mItem.IsDownloadResource = 1;
            }
            if (mItem != null)
            {
                mItem.TransProgress = 0;
                mItem.TransState = 1;           // 下载中
            }
            SDKContext.Instance.ContinueDownloadTextBook(tbId);
        }

        internal void SelectChapters(string tbId, Window owner)
        {
            this.ShowChaptersTreeWindow(tbId, owner);
        }

        #region 教材更新
        /// <summary>
        /// 更新教材
        /// </summary>
        /// <param name="tbId"></param>
        internal void UpdateTextBook(string tbId)
        {
            var mItem = TextbookList.FirstOrDefault(tb => tb.ID == tbId);
            if (mItem == null)
            {
                return;
            }
            // The UI flags change at once, and the SDK update runs on a background thread.
            // Exceptions from the update are logged and not raised back to the caller.
            mItem.IsShowUpdate = false;
            mItem.IsShowDownloading = true;
            mItem.TransProgress = 0;
            mItem.TransState = 1;
            ThreadEx.Run(() =>
            {
                try
                {
                    SDKContext.Instance.UpdateTextBook(tbId);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("教材更新失败。" + ex);
                }
            });
        }
        #endregion


        /// <summary>
        /// 清理失败教材
        /// </summary>
        /// <param name="tbId">失败教材id</param>
        private void RemoveDownloadFailTB(string tbId)
        {
            Console.WriteLine("RemoveDownloadFailTB:" + tbId);
            // Invoke makes the SDK caller wait until the failed book has left the list.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var mItem = this.TextbookList.Where(book => book.ID == tbId).FirstOrDefault();
                if (mItem == null)
                    return;
                this.TextbookList.Remove(mItem);
            }));
        }
        #endregion
        #endregion

        /// <summary>
        /// 需要下载的Book
        /// </summary>
        class DownloadBookPara
        {
            /// <summary>
            /// 书籍ID
            /// </summary>
            public string BookId { get; set; }

            /// <summary>
            /// 下载类型
            /// </summary>
            public int DownloadType { get; set; }
            /// <summary>
            /// 是否下载资源文件
            /// </summary>
            public bool IsDownloadResource { get; set; } = true;
        }

        /// <summary>
        /// 分页控件方法
        /// </summary>
        public delegate void SetPagingControl();
        /// <summary>
        /// 分页控件委托
        /// </summary>
        public SetPagingControl SetPagingControlCallBack { get; set; }

        /// <summary>
        /// The chapter tree window currently shown. MChaptersTreeWindow_Closed and
        /// MTbChaptersTree_BtnDownloadClick both read it instead of their sender.
        /// </summary>
        private DownloadTreeViewWindow mChaptersTreeWindow;

        internal void InitTextbookData(bool fromOut = false, string keyword = "", int pageNum = 1, int pageSize = 12, bool isUpdate = false)
        {
            string subject = "";
            string edition = "";
            string grade = "";
            // Eleven values are joined and hashed into keyStr: the prefix, the filters, the
            // keyword, the page, the page size, the token flag, the user id and two user
            // attributes. A null attribute formats as an empty string. Repeating the same keyword
            // and page for the same user therefore produces the same key.
            string keyStr = md5Helper.GetStringMd5Value(string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}", CachePreKey, subject, edition, grade,
                keyword, pageNum, pageSize, CommonParamter.Instance.IsTokenExist,
                CommonParamter.Instance.LoginUserId, CommonParamter.Instance.AccToken?.userAttribute?.rkxd, CommonParamter.Instance.AccToken?.userAttribute?.zxxkc));
            // Calls made with fromOut and an unchanged key return without even invoking the paging
            // callback.
            if (fromOut)
            {//app.service调用时只做缓存同步
                if (tempKeyStr == keyStr)
                    return;
            }
            // For an unchanged key, the paging control is refreshed and the load runs again only
            // when isUpdate is set. A new key is stored before the load starts.
            if (tempKeyStr == keyStr)
            {
                SetPagingControlCallBack?.Invoke();
                if (!isUpdate)
                    return;
            }
            else
                tempKeyStr = keyStr;

            // The counter is incremented and then reset to 0 once it reaches 100. For example, 99
            // becomes 100, is reset to 0, and this request captures 0.
            Interlocked.Increment(ref countRequest);//对请求做一个标记
            if (!(countRequest < 100))
                Interlocked.Exchange(ref countRequest, 0);

            var currentItem = countRequest;
            Task.Factory.StartNew(() =>
            {
                // The static lock serializes loads. A second call waits here until the previous
                // task has finished.
                lock (locker)
                {
                    try
                    {
                        string res = "";
                        ClearBookList(keyStr);
                        var tmp = SDKContext.Instance.GetTextbookList(subject, edition, grade, keyword
                        , pageNum, pageSize, 1, "");

                        // If another InitTextbookData ran while the SDK call blocked, this task
                        // stops without touching the page values. The finally block still invokes
                        // the paging callback.
                        if (currentItem != countRequest)
                            return;

                        if (string.IsNullOrEmpty(tmp))
                        {
                            CurPageNum = 1;
                            TotlePage = 0;
                            LogHelper.Instance.Error("获取教材列表失败：服务器返回数据为空");
                            return;
                        }
                        var queryRootobject = JsonHelper.Instance.JsonsDeserialize<QueryRootobject>(tmp);
                        if (queryRootobject != null)
                        {
                            // An error message other than "success", or a missing or empty book
                            // list, resets paging to page 1 of 0 through the setters.
                            if (queryRootobject.ErrorMsg != "success" || queryRootobject.Data?.BookList == null || queryRootobject.Data.BookList.Count() == 0)
                            {
                                CurPageNum = 1;
                                TotlePage = 0;
                                return;
                            }

                            if (queryRootobject.Data != null && queryRootobject.Data.Page != null)
                            {
                                // These values are written to the backing fields, and the view
                                // sees them when SetPagingControlCallBack runs in finally.
                                int.TryParse(queryRootobject.Data.Page.Total, out mTotlePage);
                                int.TryParse(queryRootobject.Data.Page.Current, out mCurPageNum);
                            }
                            else
                            {
                                CurPageNum = 1;
                                TotlePage = 0;
                                LogHelper.Instance.Error("获取教材列表失败：没有可用的分页信息");
                                return;
                            }

                            long tLong = 0;
                            foreach (var model in queryRootobject.Data.BookList)
                            {
                                // Checked for each book, so a newer request that starts partway
                                // through clears the partial page and stops adding books.
                                if (currentItem != countRequest)
                                {//请求过期
                                    ClearBookList(keyStr);
                                    break;
                                }

                                TextbookCenterModel sTbDetailModel = new TextbookCenterModel();
                                // TryParse writes 0 for an unparsable size, so a bad BookSize or
                                // ResSize shows as 0.
                                long.TryParse(model.Detail.BookSize, out tLong); sTbDetailModel.BookSize = tLong;
                                tLong = 0; long.TryParse(model.Detail.ResSize, out tLong); sTbDetailModel.ResSize = tLong;
                                sTbDetailModel.Content = model.Detail.Series;
                                sTbDetailModel.ED = model.Detail.Edition;
                                sTbDetailModel.Series = model.Detail.Series;
                                sTbDetailModel.ID = model.ID;
                                sTbDetailModel.SubHeading = string.IsNullOrEmpty(model.Detail.SubHeading) ? "" : model.Detail.SubHeading;
                                sTbDetailModel.ModifyTime = model.Detail.PubTime;
                                sTbDetailModel.Name = model.Name;
                                // Download access is granted only when Show equals 1.
                                sTbDetailModel.IsHasDownloadAccess = model.Detail.Show == 1 ? true : false;
                                sTbDetailModel.Show = model.Detail.Show;
                                sTbDetailModel.IsHasDownload = true;

                                // Each book is queued onto the dispatcher with BeginInvoke, so
                                // books appear in BookLst after this task has moved on.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    BookLst.Add(sTbDetailModel);
                                }));
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Error("获取教材列表失败：获取缓存或缓存数据失败");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception resets paging to page 1 of 0 and is logged rather than
                        // rethrown.
                        CurPageNum = 1;
                        TotlePage = 0;
                        LogHelper.Instance.Error("获取教材列表失败：" + ex);
                    }
                    finally
                    {
                        // Runs after every path, including the early returns, on the background
                        // thread that holds the lock.
                        SetPagingControlCallBack?.Invoke();
                    }
                }
            });
        }
    }
}
