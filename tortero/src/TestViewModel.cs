/*
 * Backs a textbook window with two lists: a paged catalogue (BookLst) built from JSON that
 * SDKContext returns, and the user's local books (TextbookList) with their download state. The
 * constructor registers handlers with SDKContext.Instance. Progress, messages, thumbnails,
 * removals and retry prompts then come back through these handlers, which pass collection work to
 * the WPF dispatcher. InitTextbookData builds an MD5 key from its query to skip repeat loads. It
 * runs the query on a background task under a static lock and uses a request counter to drop stale
 * results. Download actions set TransState and TransProgress on the matching model before
 * forwarding the request to SDKContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using Newtonsoft.Json.Linq;
using lanvoto.books;
using lanvoto.books.Common;
using lanvoto.books.ViewModel;
using lanvoto.models;
using lanvoto.sdkContext;
using lanvoto.transfer;

namespace IxneRix
{
    /// <summary>
    /// 测试Viewmodel
    /// </summary>
    public class TestViewModel : BaseModel
    {
        /// <summary>
        /// Signature of the callback the window assigns. InitTextbookData invokes it on the
        /// caller's thread when it skips a repeat load, and on the background task thread after
        /// each real load.
        /// </summary>
        public delegate void SetPagingControl();
        public SetPagingControl SetPagingControlCallBack { get; set; }


        /// <summary>
        /// Page size exposed to callers; it equals the default pageSize of InitTextbookData.
        /// </summary>
        public static readonly int PAGESIZE = 12;
        /// <summary>
        /// First part of the string that InitTextbookData hashes into its load key.
        /// </summary>
        private const string CachePreKey = "TestViewModel";
        /// <summary>
        /// Static, so catalogue loads from every TestViewModel instance run one at a time.
        /// </summary>
        private static readonly object locker = new object();



        #region 变量

        /// <summary>
        /// The background load writes this field directly through int.TryParse, bypassing the
        /// CurPageNum setter, so no change notification fires for that write. A failed parse leaves
        /// 0 here.
        /// </summary>
        private int mCurPageNum = 1;
        private bool isShowBookList = true;
        private string keyword = string.Empty;
        private string info = string.Empty;
        /// <summary>
        /// MD5 key of the most recent load request. InitTextbookData compares against it to
        /// recognise a repeated request.
        /// </summary>
        private string tempKeyStr = string.Empty;
        private TextbookCenterModel mSelectBookInfo;
        private ObservableCollection<TextbookCenterModel> mBookLst;
        private ObservableCollection<TransferTextbookModel> mTextBookList;
        private DownloadTreeViewWindow mChaptersTreeWindow;
        /// <summary>
        /// Filled the same way as mCurPageNum, straight from the parsed server page data without
        /// notification.
        /// </summary>
        private int mTotlePage;
        private Md5Helper md5Helper = new Md5Helper();
        //是否有下载权限
        private bool isHasDownloadAccess = false;
        /// <summary>
        /// Generation number for catalogue loads. Each call increments it, and a running task gives
        /// up once the value no longer matches the one it captured. Example: the first call sets 1,
        /// and a second call before the first finishes sets 2, so the first task sees 1 != 2 and
        /// stops. When the counter reaches 100 it is reset to 0.
        /// </summary>
        public volatile int countRequest = 0;
        #endregion

        #region 属性
        public int CurPageNum
        {
            get
            {
                return mCurPageNum;
            }
            set
            {
                mCurPageNum = value;
                OnPropertyChanged(() => CurPageNum);
            }
        }
        public int TotlePage
        {
            get
            {
                return mTotlePage;
            }
            set
            {
                mTotlePage = value;
                OnPropertyChanged(() => TotlePage);
            }
        }
        public ObservableCollection<TextbookCenterModel> BookLst
        {
            get { return this.mBookLst; }
            set
            {
                mBookLst = value;
                OnPropertyChanged(() => BookLst);
            }
        }

        public TextbookCenterModel SelectBookInfo
        {
            get { return this.mSelectBookInfo; }
            set
            {
                mSelectBookInfo = value;
                OnPropertyChanged(() => SelectBookInfo);
            }
        }

        /// <summary>
        /// 关键词
        /// </summary>
        public string Keyword
        {
            get
            {
                return keyword;
            }
            set
            {
                keyword = value;
                OnPropertyChanged(() => Keyword);
            }
        }


        public string Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
                OnPropertyChanged(() => Info);
            }
        }


        /// <summary>
        /// The getter creates an empty collection if the field is null, so callers never get null
        /// from it.
        /// </summary>
        public ObservableCollection<TransferTextbookModel> TextbookList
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
                this.OnPropertyChanged(() => TextbookList);
            }
        }

        #endregion

        private class DownloadBookPara
        {
            public string BookId { get; set; }

            /// <summary>
            /// 下载教材类型
            ///0：全部
            ///1：部分
            /// </summary>
            public int DownloadType { get; set; }
            /// <summary>
            /// 是否下载资源
            /// true:下载资源一起
            /// false：只下载电子教材
            /// </summary>
            public bool IsDownloadResource { get; set; } = true;
        }

        /// <summary>
        /// Both collections exist before any handler is registered, so a handler that fires right
        /// away has a list to work on. The eight handlers cover adding, deleting, progress,
        /// messages, retry prompts, thumbnails, failed-book removal and resource retry.
        /// </summary>
        public TestViewModel()
        {
            mBookLst = new ObservableCollection<TextbookCenterModel>();
            mTextBookList = new ObservableCollection<TransferTextbookModel>();

            SDKContext.Instance.SetAddMyTextBookCallBack(AddMyTextBook);
            SDKContext.Instance.SetDelBookFinishCallBack(DelBookFinish);
            SDKContext.Instance.SetNotificationDownloadProgressCallBack(UpdateDownloadProgress);
            SDKContext.Instance.SetNotificationMessageCallBack(SetMessage);
            SDKContext.Instance.SetQuestionRetryDownloadFailCallBack(ShowAskWindow);
            SDKContext.Instance.SetRefreshThumbCallBack(RefreshThumb);
            SDKContext.Instance.SetRemoveTBFromMyTextBookCallBack(RemoveDownloadFailTB);
            SDKContext.Instance.SetQuestionRetryResourceDownloadFailCallBack(AskRetryDownloadResouce);
        }

        /// <summary>
        /// 询问是否重试下载资源
        /// </summary>
        /// <returns></returns>
        private bool AskRetryDownloadResouce(int failResoourceCount)
        {
            // Dispatcher.Invoke blocks the calling thread until the user answers, so the answer
            // can be returned synchronously to SDKContext.
            bool isRetry = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                isRetry = CustomMessageBox.Question(string.Format("{0}个资源文件下载失败，是否重试？", failResoourceCount), "是", "否");
            }));
            return isRetry;
        }

        #region 私有方法
        /// <summary>
        /// 初始化教材数据
        /// </summary>
        internal void InitTextbookData(bool fromOut = false, string keyword = "", int pageNum = 1, int pageSize = 12, bool isUpdate = false)
        {
            //初始化XD、XK、LY
            string XD = "";
            // XD, XK and LY all stay empty. They add nothing to the cache key, and GetTextbookList
            // receives empty strings for them.
            string XK = "";
            string LY = "";

            //判断是否存在缓存
            string keyStr = md5Helper.GetStringMd5Value($"{CachePreKey}{XD}{XK}{LY}{keyword}{pageNum}{pageSize}{CommonParamter.Instance.IsTokenExist}{CommonParamter.Instance.LoginUserId}{CommonParamter.Instance.AccToken?.userAttribute?.rkxd?.ToString()}{CommonParamter.Instance.AccToken?.userAttribute?.zxxkc?.ToString()}");

            //解决窗口show时两次加载数据，判断缓存key要与窗口打开参数key一致
            //from out 表示从教材中心的详情页进来的，onWindowShow 中的参数要忽略
            if (fromOut && tempKeyStr == keyStr)
            {
                // A call from outside whose key matches the last load does nothing, not even the
                // paging refresh below.
                return;
            }
            // The key covers keyword, page number, page size, token presence, user id and two
            // token attributes, so changing any of them counts as a new request. Example: asking
            // again for page 2 with the same keyword gives the same key; the paging control is
            // refreshed, and loading continues only if isUpdate is true. Asking for page 3 gives a
            // new key, which is stored.
            if (tempKeyStr == keyStr)
            {
                SetPagingControlCallBack?.Invoke();
                if (!isUpdate)
                    return;
            }
            else
            {
                tempKeyStr = keyStr;
            }


            // Interlocked makes the increment atomic even when several callers arrive together.
            Interlocked.Increment(ref countRequest);
            if (countRequest >= 100)
            {
                // Wraps the counter. A call that pushes it to 100 resets it to 0, and 0 becomes
                // that call's captured value.
                Interlocked.Exchange(ref countRequest, 0);
            }

            // The captured generation. Any later call changes countRequest, so the task can detect
            // that it has been superseded.
            int requestCount = countRequest;
            Task.Factory.StartNew(() =>
            {
                // Tasks queue on the static lock, so a newer request waits for an older one to
                // leave. The older one usually leaves early through the generation checks.
                lock (locker)
                {
                    try
                    {
                        // Blocks until the UI thread has emptied the list, so rows from the
                        // previous page never mix with the new results.
                        ClearBookList(keyStr);
                        string strInfoQueryJson = SDKContext.Instance.GetTextbookList(XD, XK, LY, keyword, pageNum, pageSize, 1, "");
                        // Superseded after the query returned. Returning inside try still runs
                        // finally, so the paging callback fires anyway.
                        if (requestCount != countRequest)
                            return;

                        if (string.IsNullOrEmpty(strInfoQueryJson))
                        {
                            // These go through the setters, so the UI is notified that the pager
                            // is back to page 1 with no pages.
                            CurPageNum = 1;
                            TotlePage = 0;
                            LogHelper.Instance.Error("获取教材列表失败：服务器返回数据为空");
                            return;
                        }
                        QueryRootobject QueryResultItem = JsonHelper.Instance.JsonsDeserialize<QueryRootobject>(strInfoQueryJson);
                        if (null == QueryResultItem)
                        {
                            LogHelper.Instance.Error("获取教材列表失败：获取缓存或缓存数据失败");
                            return;
                        }
                        // Anything other than "success", or an empty book list, resets the pager.
                        // When Data is null, the ?. yields null, which is not equal to 0. This
                        // branch is then skipped and the Page check below handles the null Data.
                        if (QueryResultItem.ErrorMsg != "success" || QueryResultItem.Data?.BookList.Count() == 0)
                        {
                            CurPageNum = 1;
                            TotlePage = 0;
                            return;
                        }

                        if (null != QueryResultItem.Data && null != QueryResultItem.Data.Page)
                        {
                            // Parsed straight into the fields. The window learns the new totals
                            // through SetPagingControlCallBack in finally, not through property
                            // change.
                            int.TryParse(QueryResultItem.Data.Page.Total, out mTotlePage);
                            int.TryParse(QueryResultItem.Data.Page.Current, out mCurPageNum);
                        }
                        else
                        {
                            CurPageNum = 1;
                            TotlePage = 0;
                            LogHelper.Instance.Error("获取教材列表失败：没有可用的分页信息");
                            return;
                        }


                        // tempSize is reused for both sizes. TryParse writes 0 on a failed parse,
                        // so a bad size string becomes 0.
                        long tempSize = 0;

                        foreach (BooksList item in QueryResultItem.Data.BookList)
                        {
                            // A newer request started while this one was still building rows. The
                            // partial list is cleared on the UI thread and no more rows are added.
                            if (requestCount != countRequest)
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    mBookLst.Clear();
                                    BookLst.Clear();
                                }));
                                break;
                            }
                            TextbookCenterModel resultTextbookCenterModel = new TextbookCenterModel();
                            long.TryParse(item.Detail.BookSize, out tempSize);
                            resultTextbookCenterModel.BookSize = tempSize;
                            tempSize = 0;
                            long.TryParse(item.Detail.ResSize, out tempSize);
                            resultTextbookCenterModel.ResSize = tempSize;
                            resultTextbookCenterModel.Content = item.Detail.Series;
                            resultTextbookCenterModel.ED = item.Detail.Edition;
                            resultTextbookCenterModel.Series = item.Detail.Series;
                            resultTextbookCenterModel.ID = item.ID;
                            resultTextbookCenterModel.SubHeading = string.IsNullOrEmpty(item.Detail.SubHeading) ? "" : item.Detail.SubHeading;
                            resultTextbookCenterModel.ModifyTime = item.Detail.PubTime;

                            resultTextbookCenterModel.Name = item.Name;
                            // Download access is true only when Show equals 1. Example: Show 1
                            // gives true; Show 0 or 2 gives false.
                            resultTextbookCenterModel.IsHasDownloadAccess = (item.Detail.Show == 1 ? 1 : 0) != 0 ? true : false;
                            resultTextbookCenterModel.Show = item.Detail.Show;
                            // Every catalogue row built here is marked as downloadable.
                            resultTextbookCenterModel.IsHasDownload = true;

                            // BeginInvoke queues each add without waiting. The rows reach the
                            // collection on the UI thread in server order, possibly after the loop
                            // has finished.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                mBookLst.Add(resultTextbookCenterModel);
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during parsing or building is logged. The finally block
                        // still refreshes the paging control.
                        LogHelper.Instance.Error("获取教材列表失败：" + ex);
                        return;
                    }
                    finally
                    {
                        //调窗口中的方法更新分页控件
                        SetPagingControlCallBack?.Invoke();
                    }
                }
            });
        }

        private void ClearBookList(string keyStr = "")
        {
            // Invoke, not BeginInvoke, so the caller continues only after the list is actually
            // empty.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                mBookLst.Clear();
                BookLst.Clear();
            }));
        }
        /// <summary>
        /// 询问重试下载
        /// </summary>
        /// <returns></returns>
        private bool ShowAskWindow()
        {
            bool isRetry = false;
            // Blocks until the user answers, like the resource retry prompt, so the bool can be
            // returned to the caller.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                isRetry = CustomMessageBox.Question("下载失败，是否重试？", "是", "否");
            }));
            return isRetry;
        }

        /// <summary>
        /// 获取资源消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="downloadMsgEnum"></param>
        private void SetMessage(string tbId, string message, DownloadMsgEnum downloadMsgEnum)
        {
            // Appends one line per message. The Info setter raises a change notification on every
            // append, on whichever thread SetMessage is called.
            Info += "教材id:" + tbId + ",消息:【" + message + "】消息类型:[" + downloadMsgEnum.ToString() + "]\r\n";
        }

        /// <summary>
        /// 删除Tb完成的回调
        /// </summary>
        private void DelBookFinish(TransferTextbookModel tbModel)
        {
            Console.WriteLine("DelBookFinish:" + tbModel.ID);
            // Matches on ID and removes the entry on the UI thread. An unknown ID is ignored.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var deleteBook = TextbookList.FirstOrDefault(book => book.ID == tbModel.ID);
                if (null == deleteBook) return;
                TextbookList.Remove(deleteBook);
            }));
        }

        /// <summary>
        /// 更新下载进度
        /// </summary>
        /// <param name="tb"></param>
        private void UpdateDownloadProgress(TransferTextbookModel tb)
        {
            Console.WriteLine(string.Format("UpdateDownloadProgress:{0}", tb.TransProgress));
            // If there is no running application, the ?. skips the whole update.
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                // The list entry's TextBookId is compared with the incoming model's ID.
                var tbModel = TextbookList.FirstOrDefault(a => a.TextBookId == tb.ID);
                if (null != tbModel)
                {
                    tbModel.Speed = tb.Speed;
                    tbModel.TransProgress = tb.TransProgress;

                    if (tbModel.TransProgress == 100)
                    {
                        // Reaching 100 percent re-runs ReloadMyTextBooks. The list is not empty,
                        // so it only recomputes the continue-button flags.
                        ReloadMyTextBooks();
                    }
                }
            }));
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        /// <param name="checkBookUpdate">检测教材更新</param>
        internal void Refresh(bool checkBookUpdate = false, string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // Recomputes the flags of the local list first, then optionally starts the background
            // update check.
            ReloadMyTextBooks(strInitXD, strInitXK, strInitLY);
            if (checkBookUpdate)
                CheckTextBooksUpdate();
        }

        /// <summary>
        /// 加载教材
        /// </summary>
        private void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // Nothing loads without a logged-in user.
            if (string.IsNullOrEmpty(CommonParamter.Instance.LoginUserId))
                return;

            // The SDK's local list is fetched only when TextbookList is empty. Each fetched book
            // starts with TransState 0 before it is added.
            if (TextbookList == null || TextbookList.Count == 0)
            {
                var tbList = SDKContext.Instance.GetLocalMyTextbookList();

                if (null == tbList) return;
                foreach (var item in tbList)
                {
                    //判断是否显示继续下载按钮
                    if (CommonParamter.Instance.ResourceDownload == 1)
                    {
                        // Continue-button rule: with ResourceDownload set to 1, show the button
                        // when resources were not downloaded or TransType is 1. With any other
                        // setting, never show it. Example: ResourceDownload 1, IsDownloadResource
                        // 0, TransType 0 gives true; ResourceDownload 0 gives false whatever the
                        // item holds.
                        if (item.IsDownloadResource == 0 || item.TransType == 1)
                        {
                            item.IsShowContinue = true;
                        }
                        else
                        {
                            item.IsShowContinue = false;
                        }
                    }
                    else
                    {
                        item.IsShowContinue = false;
                    }

                    item.TransState = 0;
                    TextbookList.Add(item);
                }
            }

            // Applies the same rule to every entry, including books already in the list, so a
            // changed ResourceDownload setting reaches them too.
            foreach (TransferTextbookModel item in TextbookList)
            {
                //判断是否显示继续下载按钮
                if (CommonParamter.Instance.ResourceDownload == 1)
                {
                    if (item.IsDownloadResource == 0 || item.TransType == 1)
                    {
                        item.IsShowContinue = true;
                    }
                    else
                    {
                        item.IsShowContinue = false;
                    }
                }
                else
                {
                    item.IsShowContinue = false;
                }
            }
        }
        //检查教材更新
        private void CheckTextBooksUpdate()
        {
            // DoWork runs on a pool thread. No completion handler is attached, so results are
            // written onto the models from that thread.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += CheckTextBooksUpdateDoWork;
            worker.RunWorkerAsync();
        }
        //检查教材更新
        private void CheckTextBooksUpdateDoWork(object sender, DoWorkEventArgs e)
        {
            //无教材，就返回
            if (TextbookList == null || TextbookList.Count == 0)
                return;

            // GetTBIsUpdate contains no await, so it runs to completion on this worker thread, and
            // .Result only unwraps its value.
            var tbUpdateList = GetTBIsUpdate()?.Result;
            if (tbUpdateList == null)
                return;

            //检查教材是否有更新
            var books = Application.Current.Dispatcher.Invoke(() => TextbookList.ToList());
            foreach (TransferTextbookModel textbook in books)
            {
                var bookID = textbook.ID;
                // The server answer is matched by the list entry's ID against Tbid, while the
                // request was built from TextBookId.
                var tbIsUpdate = tbUpdateList.Where(a => a.Tbid == bookID).FirstOrDefault();
                if (tbIsUpdate != null)
                    textbook.IsShowUpdate = tbIsUpdate.IsUpdate;
            }
        }

        //获取教材是否有更新
        private async Task<List<TBIsUpdateModel>> GetTBIsUpdate()
        {
            try
            {
                // Returns null for an empty list, an empty response, any result code other than
                // "110", or any exception.
                if (TextbookList == null || TextbookList.Count == 0)
                    return null;

                JsonHelper jsonHelper = new JsonHelper();
                // Chapter ids come from TBUpdateHelper, keyed by TextBookId.
                var dicTbChapterIdList = TBUpdateHelper.GetDownloadChapterId(TextbookList.Select(a => a.TextBookId).ToList());

                List<TBVersionParameterModel> tbList = new List<TBVersionParameterModel>();
                foreach (TransferTextbookModel tb in TextbookList)
                {
                    string chapterIds = string.Empty;
                    // If the dictionary is null, the call is skipped and chapterIds stays an empty
                    // string. If the dictionary lacks the key, TryGetValue sets chapterIds to
                    // null.
                    dicTbChapterIdList?.TryGetValue(tb.TextBookId, out chapterIds);
                    tbList.Add(new TBVersionParameterModel() { Tbid = tb.TextBookId, ChapterIds = chapterIds, TBVersion = tb.TbVersion, ResVersion = tb.ResVersion });
                }


                var paras = new Dictionary<string, string>();
                // The whole request goes as one form field, tb_list, holding the JSON array of
                // per-book versions and chapter ids.
                paras["tb_list"] = jsonHelper.ListToJson(tbList);

                var result = SELMELIO.SelvaRa.Common.WebRequestHelper.HttpPostRequest("textbook/check_tbrenew.json", paras);
                if (string.IsNullOrWhiteSpace(result))
                    return null;
                var data = jsonHelper.JsonsDeserialize<TBIsUpdateResultModel>(result);
                // Only the code "110" is treated as a valid answer carrying the update list.
                if (data.Result == "110")
                    return data.LstTbUpdate;
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// 显示章节选择窗口
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="owner"></param>
        internal void ShowChaptersTreeWindow(string tbId, Window owner)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Only one chapter window is kept. An open one is closed before a new one replaces
                // it.
                if (mChaptersTreeWindow != null)
                {
                    mChaptersTreeWindow.Close();
                }

                //绑定章节列表
                mChaptersTreeWindow = new DownloadTreeViewWindow(tbId);
                mChaptersTreeWindow.Referer = 0;
                mChaptersTreeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mChaptersTreeWindow.Owner = owner;
                // Removing the handler before adding it keeps it from being attached twice to the
                // same window.
                mChaptersTreeWindow.Closed -= MChaptersTreeWindow_Closed;
                mChaptersTreeWindow.Closed += MChaptersTreeWindow_Closed;

                //下载按钮事件
                mChaptersTreeWindow.mTbChaptersTree.BtnDownloadClick += MTbChaptersTree_BtnDownloadClick;
                // ShowDialog runs inside Invoke, so the calling thread stays blocked until the
                // dialog closes.
                mChaptersTreeWindow.ShowDialog();
            }));
        }

        private void MChaptersTreeWindow_Closed(object sender, EventArgs e)
        {
            // When the chapter window closes, focus goes back to its owner.
            if (mChaptersTreeWindow.Owner != null)
            {
                mChaptersTreeWindow.Owner.Activate();
            }
        }

        private void MTbChaptersTree_BtnDownloadClick(object sender, RoutedEventArgs e)
        {
            // Nothing starts unless there is a tree, a book id and at least one checked chapter.
            var selChapters = mChaptersTreeWindow.ChaptersTree;
            if (selChapters == null
                || string.IsNullOrEmpty(mChaptersTreeWindow.TbId)
                || !IsExistCheckedChapters(selChapters))
                return;


            // The matching local book is shown as downloading from 0 percent before the task is
            // queued.
            var transTB = TextbookList.FirstOrDefault(a => a.TextBookId == mChaptersTreeWindow.TbId);
            if (null != transTB)
            {
                transTB.TransProgress = 0;
                transTB.TransState = 1;
            }

            // A fully checked tree downloads the whole book (type 0, no chapter list). Anything
            // less downloads only the selection (type 1).
            if (IsAllCheckedChapters(selChapters))
                SDKContext.Instance.AddNewDownloadTask(mChaptersTreeWindow.TbId, 0, null);
            else
                SDKContext.Instance.AddNewDownloadTask(mChaptersTreeWindow.TbId, 1, selChapters);
        }


        /// <summary>
        /// 是否存在选中节点
        /// </summary>
        /// <param name="treeChapters"></param>
        /// <returns></returns>
        internal bool IsExistCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            // Depth-first search that returns at the first checked node at any depth. Example: an
            // unchecked parent with one checked child yields true through recursion. An empty tree
            // yields false.
            foreach (ChaptersModel item in treeChapters)
            {
                if (item.IsChecked == true)
                    return true;

                if (item.SubChaptersList == null) continue;
                if (IsExistCheckedChapters(item.SubChaptersList))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 是否全部选中
        /// </summary>
        /// <param name="treeChapters"></param>
        /// <returns></returns>
        internal bool IsAllCheckedChapters(IEnumerable<ChaptersModel> treeChapters)
        {
            // Fails at the first node whose IsChecked equals false, at any depth. Example: a
            // checked parent with one unchecked grandchild yields false. An empty tree yields
            // true.
            foreach (ChaptersModel item in treeChapters)
            {
                if (item.IsChecked == false)
                    return false;

                if (item.SubChaptersList == null) continue;
                if (!IsAllCheckedChapters(item.SubChaptersList))
                    return false;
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
            // Queued on the dispatcher. The lookup and the file check run on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (TextbookList.Any(tb => tb.ID == tbid))
                {
                    // Up to three checks run back to back. The first one that finds the file
                    // queues the ImageSource update and stops. If the file never exists, the cover
                    // stays unchanged.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            var transTb = TextbookList.Where(a => a.ID == tbid).FirstOrDefault();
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
        #endregion

        #region 公共方法

        /// <summary>
        /// 添加教材
        /// </summary>
        /// <param name="transTB"></param>
        internal void AddMyTextBook(TransferTextbookModel transTB)
        {

            Console.WriteLine("AddMyTextBook:" + transTB.ID + ",名称:" + transTB.Name);
            // Queued on the UI thread because the SDK callback may come from elsewhere. Failures
            // are logged, not thrown.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The duplicate check compares existing IDs with the incoming TextBookId. If a
                    // match is found, the book is not added again.
                    if (!TextbookList.Any(tb => tb.ID == transTB.TextBookId))
                    {
                        TextbookList.Add(transTB);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("我的教材列表追加教材失败。" + ex);
                }
            }));
        }

        /// <summary>
        /// 开始、暂停下载教材
        /// </summary>
        /// <param name="strId"></param>
        internal void StartPauseDownloadTB(string strId)
        {
            // Empty ids, unknown books and finished downloads (100 percent) are ignored.
            if (string.IsNullOrEmpty(strId)) return;

            var transTB = TextbookList?.FirstOrDefault(a => a.ID == strId);
            if (null == transTB || transTB.TransProgress == 100) return;

            // Toggles the shown state: 0 becomes 1, and any other value becomes 0. The SDK is then
            // asked to toggle the real download.
            if (transTB.TransState == 0)
            {
                transTB.TransState = 1;
            }
            else
            {
                transTB.TransState = 0;
            }

            SDKContext.Instance.StartPauseDownloadTB(transTB.ID);
        }


        /// <summary>
        /// 用户登陆
        /// </summary>
        internal void Login()
        {

        }

        /// <summary>
        /// 用户退出登陆
        /// </summary>
        internal void Logout()
        {

        }

        /// <summary>
        /// 添加新的下载任务
        /// </summary>
        /// <param name="tbId"></param>
        internal void AddNewDownloadTB(string tbId, int downType, ChaptersModelList chaptersModels, bool isDownloadResource = true)
        {
            // The local entry is marked as downloading if present. The task is forwarded to the
            // SDK even when no entry matches.
            var transTB = TextbookList.FirstOrDefault(a => a.TextBookId == tbId);
            if (null != transTB)
            {
                transTB.TransProgress = 0;
                transTB.TransState = 1;
            }

            SDKContext.Instance.AddNewDownloadTask(tbId, downType, chaptersModels, isDownloadResource);
        }
        internal bool ActiveBook(string id, string code, out string msg)
        {
            // msg is set before the call so it is assigned even though the SDK supplies the final
            // value.
            msg = "";
            return SDKContext.Instance.ActiveTextbook(id, code, out msg);
        }

        internal void OpenBook(string tbId,Window owner=null)
        {
            SDKContext.Instance.OpenBook(tbId, owner);
        }

        /// <summary>
        /// 删除教材
        /// </summary>
        internal void DeleteTextBook(TransferTextbookModel tbModel)
        {
            // The entry is looked up by ID, and the list changes only after the SDK reports a
            // successful delete.
            var transModel = TextbookList.FirstOrDefault(book => book.ID == tbModel.ID);
            if (transModel == null)
                return;
            if (SDKContext.Instance.DeleteTextBook(tbModel.ID))
            {
                TextbookList.Remove(tbModel);
            }
        }

        /// <summary>
        /// 取消下载教材
        /// </summary>
        /// <param name="tbId"></param>
        internal void CancelDownloadTextBookByTBId(string tbId, bool bShowMessage = true)
        {
            // The confirmation can be skipped with bShowMessage set to false. Finished downloads
            // cannot be cancelled.
            if (bShowMessage && !CustomMessageBox.Question("确定要取消下载该本教材?", "确定", "取消")) return;

            var transTb = TextbookList.FirstOrDefault(book => book.ID == tbId);
            if (transTb == null || transTb.TransProgress == 100)
                return;

            // The mask shows that cancelling is in progress while the SDK call runs off the UI
            // thread.
            transTb.IsMask = true;
            transTb.MaskText = "取消中...";

            ThreadEx.Run(new ThreadStart(() =>
            {
                SDKContext.Instance.CancelDownloadTextBookByTBId(tbId);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The entry is removed on the UI thread only after the SDK cancel call has
                    // returned.
                    TextbookList.Remove(transTb);
                    transTb.IsMask = false;
                }));

            }));
        }

        /// <summary>
        /// 继续下载教材
        /// </summary>
        /// <param name="tbId"></param>
        internal void ContinueDownloadTextBook(string tbId)
        {
            var transTb = TextbookList.FirstOrDefault(tb => tb.ID == tbId);
            if (transTb == null)
                return;

            //电子教材下载完成，但是之前选择是下载电子教材，这次选择电子教材和资源一起下载属于补充下载资源
            if (transTb.TransProgress == 100 && transTb.IsDownloadResource == 0 && CommonParamter.Instance.ResourceDownload == 1)
            {
                transTb.IsDownloadResource = 1;
            }

            if (transTb != null)
            {
                // Progress and state are reset for every continued book, finished or not, before
                // the SDK resumes it.
                transTb.TransProgress = 0;
                transTb.TransState = 1;
            }
            SDKContext.Instance.ContinueDownloadTextBook(tbId);
        }

        /// <summary>
        /// 选择章节
        /// </summary>
        /// <param name="tbId"></param>
        /// <param name="owner"></param>
        internal void SelectChapters(string tbId, Window owner)
        {
            // Opens the chapter dialog; it blocks until the user closes it.
            ShowChaptersTreeWindow(tbId, owner);
        }

        /// <summary>
        /// 更新教材
        /// </summary>
        /// <param name="tbId"></param>
        internal void UpdateTextBook(string tbId)
        {
            var htmlTB = TextbookList.FirstOrDefault(tb => tb.ID == tbId);
            if (htmlTB == null) return;

            // Flags are switched on the calling thread first, so the card shows downloading at
            // once. The SDK update then runs on its own thread, and its exceptions are only
            // logged.
            htmlTB.IsShowUpdate = false;
            htmlTB.IsShowDownloading = true;
            htmlTB.TransProgress = 0;
            htmlTB.TransState = 1;
            ThreadEx.Run(new ThreadStart(() =>
            {
                try
                {
                    SDKContext.Instance.UpdateTextBook(tbId);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("教材更新失败。" + ex);
                }
            }));
        }
        #endregion

        #region 大窗口调用
        /// <summary>
        /// 移除下载失败的TB
        /// </summary>
        /// <param name="tbId"></param>
        private void RemoveDownloadFailTB(string tbId)
        {
            Console.WriteLine("RemoveDownloadFailTB:" + tbId);
            // Invoke blocks the calling thread until the failed book is removed. An unknown id
            // changes nothing.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var downFailBook = TextbookList.FirstOrDefault(book => book.ID == tbId);
                if (null == downFailBook) return;
                TextbookList.Remove(downFailBook);
            }));
        }

        #endregion
    }
}
