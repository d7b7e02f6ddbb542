/*
 * Backs a "my textbooks" shelf view. It keeps three filter option lists (XD, XK, LY) with their
 * selections, a visible TextbookList and a fuller TextbookListAll, and the paging and message
 * properties a view binds to. Refresh and ReloadMyTextBooks rebuild the option lists from
 * mTextBookDA and reassign the selections, and assigning SelectXK or SelectLY re-runs
 * FilterMyTextBook. With checkBookUpdate the server is asked which books changed, and other parts
 * are told through AppMessageManager. Download requests go through DownloadTextBooks, which posts
 * DownloadBookPara items to a lazily built ActionBlock drained by ConsumeBookQueue. Cancel, delete
 * and update paths report state with UpdateDownloadBookRecord and clear database rows, caches and
 * folders, several of them under lock(this).
 */
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Helpers;
using SELMELIO.HttpProxy;
using SELMELIO.Logs;
using SELMELIO.Logs.BizLog;
using SELMELIO.Models;
using SELMELIO.Models.Log;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Transfer;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.Utilities;
using lanvoto.books.View;
using lantevan.ttsbooks.app.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Threading.Tasks.Dataflow;
using SdkCommand = lanvoto.utility.SdkCommand;

namespace lanvoto.books.ViewModel
{
    public partial class MyTextBooksDtpViewModel : BaseModel
    {
        /// <summary>
        /// XD options for the first combo box. ReloadMyTextBooks and RefreshOnlyXKsByXD build this
        /// list from mTextBookDA after dropping items whose Value is "0". SortMyTextBook matches a
        /// book's category code against its ItemIdList.
        /// </summary>
        private MetaList mXDLst;
        public MetaList XDLst {
            get { return this.mXDLst; }
            set { this.SetProperty(ref this.mXDLst, value); }
        }

        /// <summary>
        /// Unlike SelectXK and SelectLY, assigning the XD selection does not re-run
        /// FilterMyTextBook. The XK list for a new XD has to be rebuilt separately, as
        /// RefreshOnlyXKsByXD does.
        /// </summary>
        private MetaModel mSelectXD;
        public MetaModel SelectXD {
            get { return this.mSelectXD; }
            set { this.SetProperty(ref this.mSelectXD, value); }
        }

        /// <summary>
        /// XK options. In both places that build this list, a synthetic entry with Id "0" named 全部
        /// is inserted at index 0, ahead of the data items.
        /// </summary>
        private MetaList mXKLst;
        public MetaList XKLst {
            get { return this.mXKLst; }
            set { this.SetProperty(ref this.mXKLst, value); }
        }

        private MetaModel mSelectXK;
        public MetaModel SelectXK {
            get { return this.mSelectXK; }
            // SetProperty runs first, so FilterMyTextBook already sees the new selection. Every
            // assignment, including those made during a reload, triggers a filter pass.
            set
            {
                this.SetProperty(ref this.mSelectXK, value);
                FilterMyTextBook();
            }
        }

        /// <summary>
        /// LY options, built from mTextBookDA with Value "0" items removed. Unlike XKLst, no 全部
        /// entry is inserted into this list here.
        /// </summary>
        private MetaList mLYLst;
        public MetaList LYLst {
            get { return this.mLYLst; }
            set { this.SetProperty(ref this.mLYLst, value); }
        }

        private MetaModel mSelectLY;
        public MetaModel SelectLY {
            get { return this.mSelectLY; }
            // Same pattern as SelectXK. DeleteTextBook and CancelDownloadTextBookByTBId reset this
            // to LYLst.Items.First(), which re-runs the filter after a book leaves the lists.
            set
            {
                this.SetProperty(ref this.mSelectLY, value);
                FilterMyTextBook();
            }
        }

        /// <summary>
        /// Prefix of namespace, class name and a trailing dot. UpdateDownloadBookRecord appends the
        /// current method name to it to tag its trace entry.
        /// </summary>
        static readonly string mClassPath = $"{SelvaRaConstStr._SelvaRaNameSpace}.{nameof(MyTextBooksDtpViewModel)}.";

        private int mBookCount = 0;
        public int BookCount {
            get { return this.mBookCount; }
            set { this.SetProperty(ref this.mBookCount, value); }
        }

        public SetPagingControl SetPagingControlCallBack { set; get; }
        /// <summary>
        /// The collection the view shows. ReloadMyTextBooks clears it rather than replacing it when
        /// it already exists, and most download, pause and cancel methods look books up here by Id.
        /// </summary>
        private ObservableCollection<TransferTextbookModel> mTextBookList;
        public ObservableCollection<TransferTextbookModel> TextbookList {
            get { return this.mTextBookList; }
            set { this.SetProperty(ref this.mTextBookList, value); }

        }
        /// <summary>
        /// The unfiltered book list used by the update check and SortMyTextBook. It can be null,
        /// which Refresh, GetTBIsUpdate, SortMyTextBook and DeleteTextBook check for before use.
        /// </summary>
        internal List<TransferTextbookModel> TextbookListAll { get; set; }
        private TransferTextBookDataAccess mTextBookDA;
        private TBsDownloadManager mDownloadManager;
        /// <summary>
        /// A single chapter-tree window, reused while it is still loaded. ShowChaptersTreeWindow
        /// creates a new one only when this is null or the old window has unloaded.
        /// </summary>
        private TextBookDownloadTreeViewWindow mChaptersTreeWindow;
        /// <summary>
        /// Number of books the server reported as updatable. It is written inside Refresh's
        /// background task and read by that task's continuation to decide on the batch-update
        /// message.
        /// </summary>
        internal int mUpdateTextbookNumber;
        private int mCurPageNum = 0;
        /// <summary>
        /// Books per page for the paging properties below.
        /// </summary>
        public static readonly int PAGESIZE = 12;
        private int mTotlePage = 0;
        public int CurPageNum {
            get { return this.mCurPageNum; }
            set { this.SetProperty(ref this.mCurPageNum, value); }
        }
        public int TotlePage {
            get { return this.mTotlePage; }
            set { this.SetProperty(ref this.mTotlePage, value); }
        }
        private string keyword;
        public string Keyword {
            get { return this.keyword; }
            set
            {
                this.SetProperty(ref this.keyword, value);
            }
        }
        private bool mShowKeyword;
        public bool ShowKeyword {
            get
            {
                return this.mShowKeyword;
            }
            set
            {
                this.SetProperty(ref this.mShowKeyword, value);
            }
        }
        /// <summary>
        /// Starts collapsed, so the "no data" message is hidden until something sets it to visible.
        /// </summary>
        private Visibility mShowNoDataMessage = Visibility.Collapsed;
        public Visibility ShowNoDataMessage {
            get { return this.mShowNoDataMessage; }
            set { this.SetProperty(ref this.mShowNoDataMessage, value); }
        }

        /// <summary>
        /// Created on first use in StartPauseDownloadTB. With default options an ActionBlock runs
        /// one item at a time, so pause and resume toggles are applied in the order they were
        /// posted.
        /// </summary>
        ActionBlock<TransferTextbookModel> mStartPauseQueue;
        /// <summary>
        /// Created on first use in DownloadTextBooks and drained by ConsumeBookQueue one item at a
        /// time. A slow item, which can sleep for up to about 15 seconds, holds back every later
        /// book.
        /// </summary>
        ActionBlock<DownloadBookPara> mDownloadQueue;
        JsonHelper mJsHelper = new JsonHelper();
        private bool mMyBookLoaded = false;
        SELMELIO.SelvaRa.Common.TransFileCommonHelper mTransFileCommonHelper = new SELMELIO.SelvaRa.Common.TransFileCommonHelper();
        /// <summary>
        /// Invoked with (this, null) after a book is removed during cancel or failed-download
        /// cleanup.
        /// </summary>
        internal EventHandler RemoveComboxEventsHandler;
        internal EventHandler AddComboxEventsHandler;
        /// <summary>
        /// Invoked by BackUpData with the book id and the LastestTime stored in its update record.
        /// </summary>
        public DelBookFinish DelBookFinishCallBack { set; get; }
        public bool IsShowAuthorizeData { get; set; } = true;

        /// <summary>
        /// Used by AddMyTextBook as the resource-download flag for newly added books.
        /// </summary>
        public bool CacheRes { get; set; }

        public MyTextBooksDtpViewModel() : base()
        {

        }
        private void Init()
        {
        }

        /// <summary>
        /// Runs Refresh on a thread-pool thread without the server update check. An initial id that
        /// matches no item, such as the default empty string when no item has that Id, falls back
        /// to the Id "0" entry.
        /// </summary>
        public void InitComboxData(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            Task.Run(() =>
            {
                Refresh(checkBookUpdate: false, strInitXD, strInitXK, strInitLY);
            });
        }
        /// <summary>
        /// Rebuilds the XD list and the XK list that belongs to xdId, then selects that XD and the
        /// 全部 XK entry. Single throws unless exactly one XD item has Id xdId.
        /// </summary>
        internal void RefreshOnlyXKsByXD(string xdId)
        {
            MetaList _xdLst = new MetaList()
            {
                ContentType = MetaType.XD,
                Items = mTextBookDA.GetMyTextbooksItems(MetaType.XD, new MetaModel()).Items.Where(o => { return o.Value != "0"; }).ToList()
            };
            MetaList _xKLst = new MetaList()
            {
                ContentType = MetaType.XK,
                Items = new List<MetaModel>() { new MetaModel { Id = "0", Value = string.Empty, Name = "全部" } }
            };
            MetaModel qc = new MetaModel();
            qc.Id = xdId;
            _xKLst.Items = mTextBookDA.GetMyTextbooksItems(MetaType.XK, qc).Items.Where(o => { return o.Value != "0"; }).ToList();
            // The query on the previous line replaced the list built in the initializer, so the 全部
            // entry is inserted again at index 0.
            _xKLst.Items.Insert(0, new MetaModel() { Id = "0", Value = string.Empty, Name = "全部" });
            // The lists are assigned before the selections, so First() below picks from the new XK
            // list. The SelectXK assignment then triggers FilterMyTextBook.
            this.XDLst = _xdLst;
            this.XKLst = _xKLst;
            this.SelectXD = this.XDLst.Items.Single(o => { return o.Id == xdId; });
            this.SelectXK = this.XKLst.Items.First();
        }
        /// <summary>
        /// Reloads the lists and selections synchronously. With checkBookUpdate, a background task
        /// sends every book's id and last time to the server, marks the books it reports as
        /// updated, and then broadcasts messages.
        /// </summary>
        internal void Refresh(bool checkBookUpdate = false, string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            ReloadMyTextBooks(strInitXD, strInitXK, strInitLY);
            if (checkBookUpdate)
            {
                Task.Run(async () =>
                {
                    List<TBIsUpdateModel> param = await GetTBIsUpdate();
                    // This request runs synchronously inside the task. If it throws, the task
                    // faults, yet the ContinueWith below still runs, because no continuation
                    // options restrict it.
                    HttpResult result = ApiProvider.Instance.GetTBsIsUpdate(param);
                    //设置可更新的个数
                    var listNeedUpdateBooks = (from o in result.List<TBIsUpdateModel>()
                                               where o.IsUpdate
                                               select o).ToList();

                    // Only entries with IsUpdate true are counted. For example, three returned
                    // entries with two flagged give a count of 2.
                    mUpdateTextbookNumber = listNeedUpdateBooks.Count;
                    //更新书本是否有更新
                    if (this.TextbookListAll != null)
                    {
                        foreach (var tb in listNeedUpdateBooks)
                        {
                            // Every entry in TextbookListAll with the reported Id is flagged. Its
                            // DownloadType is reset to 0 both in memory and through mTextBookDA.
                            foreach (var scl in this.TextbookListAll.Where(a => a.Id == tb.BookId))
                            {
                                scl.IsNeedUpdate = true;
                                scl.DownloadType = 0;
                                mTextBookDA.UpdateDownloadType(scl.Id, scl.DownloadType);
                            }
                        }
                    }
                    //首页推荐做更新提示
                    AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_event_textbook_not_update_count_changed, Value = this });

                }).ContinueWith((t) =>
                {
                    // Sent after the update task finishes, whether it succeeded or not. The
                    // batch-update message follows only when at least one book needs an update.
                    AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_textbooks_list_changed, Value = this });
                    //首页推荐做批量更新
                    if (mUpdateTextbookNumber > 0) { AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_myTextbooks_data_batch_update, Value = this }); }
                });
            }
        }
        /// <summary>
        /// Resolves the initial selections by Id in the unfiltered lists. A missing id becomes a
        /// fallback item with Id "0", while a duplicate id makes SingleOrDefault throw.
        /// </summary>
        private void ReloadMyTextBooks(string strInitXD = "", string strInitXK = "", string strInitLY = "")
        {
            // An existing collection is cleared instead of replaced, so a view already bound to it
            // keeps the same instance.
            if (this.TextbookList == null)
                this.TextbookList = new ObservableCollection<TransferTextbookModel>();
            else
                this.TextbookList.Clear();
            List<MetaModel> lstXD = mTextBookDA.GetMyTextbooksItems(MetaType.XD, new MetaModel()).Items;
            List<MetaModel> lstXK = mTextBookDA.GetMyTextbooksItems(MetaType.XK, new MetaModel()).Items;
            List<MetaModel> lstLY = mTextBookDA.GetMyTextbooksItems(MetaType.LY, new MetaModel()).Items;
            MetaModel xd = lstXD.SingleOrDefault(o => { return o.Id == strInitXD; });
            MetaModel xk = lstXK.SingleOrDefault(o => { return o.Id == strInitXK; });
            MetaModel ly = lstLY.SingleOrDefault(o => { return o.Id == strInitLY; });
            if (xd == null) xd = new MetaModel()
            {
                Id = "0",
                Value = string.Empty,
                Name = "全部",
                ChildList = new MetaList()
            };
            if (xk == null) xk = new MetaModel()
            {
                Id = "0",
                Value = string.Empty,
                Name = "全部",
                ChildList = new MetaList()
            };
            if (ly == null) ly = new MetaModel()
            {
                Id = "0",
                Value = string.Empty,
                Name = "全部",
                ChildList = new MetaList()
            };
            // XDLst and LYLst exclude Value "0" items. The Single calls at the end therefore need
            // an item with the chosen Id whose Value isn't "0", including for the fallback Id "0".
            this.XDLst = new MetaList()
            {
                ContentType = MetaType.XD,
                Items = lstXD.Where(o => { return o.Value != "0"; }).ToList()
            };
            MetaList _xKLst = new MetaList()
            {
                ContentType = MetaType.XK,
                Items = new List<MetaModel>() { new MetaModel { Id = "0", Value = string.Empty, Name = "全部" } }
            };
            // The XK options are narrowed to the selected XD by passing a query model whose Id is
            // that XD's Id.
            MetaModel qc = new MetaModel();
            qc.Id = xd.Id;
            _xKLst.Items = mTextBookDA.GetMyTextbooksItems(MetaType.XK, qc).Items.Where(o => { return o.Value != "0"; }).ToList();
            _xKLst.Items.Insert(0, new MetaModel() { Id = "0", Value = string.Empty, Name = "全部" });
            this.XKLst = _xKLst;
            this.LYLst = new MetaList()
            {
                ContentType = MetaType.LY,
                Items = lstLY.Where(o => { return o.Value != "0"; }).ToList()
            };
            // SelectXK is assigned before SelectLY, so the filter pass it triggers still sees the
            // previous LY selection. The filter then runs a second time once SelectLY is assigned.
            this.SelectXD = this.XDLst.Items.Single(o => { return o.Id == xd.Id; });
            this.SelectXK = this.XKLst.Items.Single(o => { return o.Id == xk.Id; });
            this.SelectLY = this.LYLst.Items.Single(o => { return o.Id == ly.Id; });
        }
        /// <summary>
        /// Runs the update check on a BackgroundWorker thread. The server's reply is not applied to
        /// any book here, unlike in Refresh.
        /// </summary>
        private void CheckTextBooksUpdate()
        {
            var bw = new BackgroundWorker();
            bw.DoWork += CheckTextBooksUpdateDoWork;
            bw.RunWorkerAsync();

        }
        private void CheckTextBooksUpdateDoWork(object sender, DoWorkEventArgs e)
        {
            // Blocking with GetResult is possible here because GetTBIsUpdate contains no await, so
            // its task is already complete when it returns.
            List<TBIsUpdateModel> result = GetTBIsUpdate().GetAwaiter().GetResult();
            ApiProvider.Instance.GetTBsIsUpdate(result);
        }
        /// <summary>
        /// Builds one request entry per book in TextbookListAll, or an empty list when it is null.
        /// Each LastestTime must convert to a 64-bit integer, otherwise Convert.ToInt64 throws.
        /// </summary>
        private async Task<List<TBIsUpdateModel>> GetTBIsUpdate()
        {
            List<TBIsUpdateModel> param = new List<TBIsUpdateModel>();
            if (TextbookListAll != null)
            {
                foreach (var tb in TextbookListAll)
                {
                    param.Add(new TBIsUpdateModel()
                    {
                        BookId = tb.Id,
                        LastCheckUpdateTime = Convert.ToInt64(tb.LastestTime)
                    });
                }
            }
            return param;
        }

        /// <summary>
        /// Reads the stored download record for one book id.
        /// </summary>
        private DownloadRecordTextbookModel GetMyBookDownloadRecord(string bookid = "")
        {
            return mTextBookDA.GetMyBookRecord(bookid);
        }

        /// <summary>
        /// Does not reorder the list. For each book and each of its category strings, it syncs
        /// download records for the child whose Id equals the book's Id. It then either resets the
        /// state when the book folder is absent or fills in grade, subject, publisher and class
        /// texts.
        /// </summary>
        public void SortMyTextBook()
        {
            string cls;
            if (TextbookListAll != null && TextbookListAll.Count > 0)
            {
                // A list that holds only a book with Id "-1" is treated as empty and skipped.
                if (TextbookListAll.Count == 1 && TextbookListAll[0].Id == "-1")
                    return;
                foreach (var tb in TextbookListAll)
                {
                    foreach (var scl in tb.BookCategories)
                    {
                        // The class code is the last '|' segment cut at its first '.'. For
                        // example, "a|b|12.3" gives "12.3" and then "12".
                        cls = (scl.Split('|').Last()).Split('.').First();
                        var sncl = tb.ChineseSingleNameClass;
                        var cn = tb.ChineseName + sncl;
                        // If no child matches, this default instance is kept, and its default
                        // Level decides which path the existence check below tests.
                        ChildTextBookModel ctb = new ChildTextBookModel();
                        if (tb.HasChild && tb.Childs.Any(cd => cd.Id == tb.Id))
                        {
                            foreach (var ctbitem in tb.Childs.Where(cd => cd.Id == tb.Id))
                            {
                                ctb = ctbitem;
                                ctb.LastestTime = ctb.CheckUpdateTime;
                                ctb.DownloadState = ((int)TransferState.Complete).ToString();
                                ctb.DownloadTime = ctb.CheckUpdateTime;
                                // Level is true only when Version is non-empty and not "0".
                                ctb.Level = !(ctb.Version == null || ctb.Version == "" || ctb.Version == "0");

                                // Joins all of the book's categories with commas. For example,
                                // ["x","y"] becomes "x,y".
                                string strbookCategory = string.Empty;
                                foreach (var bc in tb.BookCategories)
                                {
                                    if (strbookCategory.Length <= 0)
                                        strbookCategory = bc;
                                    else
                                        strbookCategory += "," + bc;
                                }
                                // This runs inside the outer category loop, so the same record is
                                // written once for every category string the book has.
                                mTextBookDA.AddDownloadRecord(ctb.Id, ctb.DownloadState, ctb.DownloadTime, strbookCategory);
                            }

                        }

                        DownloadRecordTextbookModel record = GetMyBookDownloadRecord(tb.Id);
                        // The record read just above supplies the class category that is kept when
                        // the state is rewritten as "0".
                        if (!FileHelper.Exist(PathHelper.GetTBPath(tb.Id, ctb.Level)))
                        {

                            if (tb.HasChild && tb.Childs.Any(cd => cd.Id == tb.Id))
                            {
                                mTextBookDA.AddDownloadRecord(tb.Id, "0", ctb.DownloadTime, record.ClassCategory);
                                tb.Childs.Where(cd => cd.Id == tb.Id).First().DownloadState = "0";
                            }
                            tb.DownloadState = "0";
                        }
                        else
                        {
                            // The first XD id equal to the class code sets the grade. If none
                            // matches, GradeText and GradeId are left as they were.
                            foreach (var xd in XDLst.ItemIdList)
                            {
                                if (cls == xd)
                                {
                                    tb.GradeText = XDLst.Items.SingleOrDefault(o => o.Id == xd).Name;
                                    tb.GradeId = xd;
                                    break;
                                }
                            }
                            string strSubid = string.Empty;
                            foreach (var xk in XKLst.ItemIdList)
                            {
                                // Builds a substring marker from the XK id; for example, "5" gives
                                // "-5.", which matches a Category such as "a-5.3". The 全部 entry
                                // with Id "0" is tested first as "-0.".
                                strSubid = string.Format("-{0}.", xk);
                                if (tb.Category.Contains(strSubid))
                                {
                                    tb.SubjectText = XKLst.Items.SingleOrDefault(o => o.Id == xk).Name;
                                    tb.SubjectId = xk;
                                    break;
                                }
                            }
                            foreach (var ly in LYLst.ItemIdList)
                            {
                                switch (ly)
                                {
                                    // For LY ids "3" and "4", the publisher text is taken from the
                                    // record's class category, but only when the book's
                                    // ChineseName contains that LY item's Name.
                                    case "3"://必修树
                                    case "4"://教师适用
                                        if (tb.ChineseName.Contains(LYLst.Items.SingleOrDefault(o => o.Id == ly).Name))
                                        {
                                            // Takes the text after the last "](" and before the
                                            // next ")[". For example, "[a](P)[b]" splits into "[a"
                                            // and "P)[b]", which then yields "P".
                                            tb.PublishText = record.ClassCategory.Split(new string[] { "](" }, StringSplitOptions.RemoveEmptyEntries).Last().Split(new string[] { ")[" }, StringSplitOptions.RemoveEmptyEntries).First();
                                            tb.PublishId = ly;
                                        }
                                        break;
                                    default:
                                        if (tb.BookCategories != null)
                                        {
                                            foreach (var bookCategory in tb.BookCategories)
                                            {
                                                // This reassigns the outer cls. The value is
                                                // recomputed from the next category at the top of
                                                // the outer loop.
                                                cls = (bookCategory.Split('|').Last()).Split('.').First();
                                                if (cls == ly)
                                                {
                                                    tb.PublishText = LYLst.Items.SingleOrDefault(o => o.Id == cls).Name;
                                                    tb.PublishId = ly;
                                                    // A direct match ends the loop over this book's
                                                    // categories.
                                                    break;
                                                }
                                                else
                                                {
                                                    // Without a direct match, cls is repeatedly passed
                                                    // through Restore until some LY item has that Id or
                                                    // cls is two characters or shorter. PublishText
                                                    // comes from the matched item, while PublishId is
                                                    // the current ly.
                                                    do
                                                    {
                                                        if (LYLst.Items.FirstOrDefault(o => o.Id == cls) != null)
                                                        {
                                                            tb.PublishText = LYLst.Items.SingleOrDefault(o => o.Id == cls).Name;
                                                            tb.PublishId = ly;
                                                            // This break leaves only the do-while, so the loop
                                                            // over categories continues with the next one.
                                                            break;
                                                        }
                                                        cls = Restore(cls);
                                                    } while (cls.Length > 2);

                                                }

                                            }
                                        }
                                        break;
                                }
                            }
                            // Requires a ListXd entry whose Value equals ChineseName plus
                            // ChineseSingleNameClass. With no such entry, Name is read on null and
                            // throws.
                            tb.ClassText = ConfigHelper.ListXd.Items.FirstOrDefault(x => x.Value == cn).Name;
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Looks the book up in the visible list and records the resource flag on it. Passing
        /// nStateFlg 0 means the book is marked Wait and queued; downType is passed along but does
        /// not decide the queued DownloadType.
        /// </summary>
        internal void StartDownloadTextBookById(string tbId, int downType, bool isDownloadResource = true, List<ChaptersModel> lstChapter = null)
        {
            TransferTextbookModel transTb = TextbookList.FirstOrDefault(book => tbId == book.Id);
            if (transTb != null) { transTb.CacheRes = isDownloadResource; }
            DownloadTextBooks(tbId, downType, transTb, isDownloadResource, 0, lstChapter);
        }

        /// <summary>
        /// nStateFlg picks the queue action: 0 marks the book Wait and posts DownloadType 0, 1
        /// posts DownloadType 1, and any other value posts nothing. In every case the chapter
        /// download is then started on BookMarkPageDownloadViewModel.
        /// </summary>
        public void DownloadTextBooks(string tbId, int downType, TransferTextbookModel transTb, bool isDownloadRes = true, int nStateFlg = 0, List<ChaptersModel> lstChapter = null, bool delBookFlg = true)
        {
            TransferTextbookModel tb;
            if (mDownloadQueue == null)
            {
                // The queue is built on the first call and then shared by every later download
                // request.
                mDownloadQueue = new ActionBlock<DownloadBookPara>(book =>
                {
                    ConsumeBookQueue(book);
                });
            }
            ///当书本不存在的时候，则添加到已下载书本
            if (transTb == null)
            {
                // A book not given by the caller is rebuilt from its database row and download
                // record, and added to both lists unless it is already visible or nStateFlg is 1.
                // Without a row, only the Id is set.
                transTb = new TransferTextbookModel();
                var dtBook = mTextBookDA.GetBookInfoByBookid(tbId);
                if (dtBook != null && dtBook.Rows.Count > 0)
                {
                    tb = new TransferTextbookModel(dtBook.Rows[0]);
                    // Category text starting with "[" clears delBookFlg.
                    if (tb.Category.StartsWith("[")) //同步书本状态(同步过来的数据添加到书架，没有下载状态)
                    {
                        delBookFlg = false;
                    }

                    var downRecord = mTextBookDA.GetDownloadRecord(tbId);
                    if (downRecord != null && downRecord.Rows.Count > 0)
                    {
                        // These columns come from the first download-record row; when that record
                        // exists, the book is also marked IsAuthorizeBook.
                        tb.DownloadState = downRecord.Rows[0]["STATE"].ToString();
                        tb.DownloadTime = downRecord.Rows[0]["DownloadTime"].ToString();
                        tb.BookCategories = downRecord.Rows[0]["ClassCategory"].ToString();
                        tb.IsAuthorizeBook = true;
                    }
                    TransferTextbookModel existsTB = TextbookList.FirstOrDefault(delegate (TransferTextbookModel book)
                    {
                        return tb.Id == book.Id;
                    });
                    //非加入(重复添加进我的书架)
                    if (existsTB == null && nStateFlg != 1)
                    {
                        TextbookList.Add(tb);
                        TextbookListAll.Add(tb);
                    }
                }
                else
                {
                    tb = new TransferTextbookModel();
                    tb.Id = tbId;
                }

                transTb = tb;
            }

            if (nStateFlg == 0)
            {
                transTb.DownloadState = ((int)TransferState.Wait).ToString();
                mDownloadQueue.Post(new DownloadBookPara { BookId = tbId, DownloadType = 0, IsDownloadResource = isDownloadRes });
            }
            if (nStateFlg == 1)
            {
                mDownloadQueue.Post(new DownloadBookPara { BookId = tbId, DownloadType = 1, IsDownloadResource = isDownloadRes });
            }

            ChaptersModelList chaptersTree = new ChaptersModelList();
            if (lstChapter != null)
            {
                // A JSON round trip turns the List<ChaptersModel> into a ChaptersModelList made of
                // new objects. Without chapters, an empty list is passed on.
                chaptersTree = mJsHelper.FromJson<ChaptersModelList>(mJsHelper.ToJson(lstChapter));
            }

            BookMarkPageDownloadViewModel.Instance.StartDownload(tbId, transTb.BookName, isDownTTSData: LantevanAppConfig.IsAddDownloadBookData, chaptersTree);
        }

        #region 批量下载教材目录章节功能start
        /// <summary>
        /// Stops the book's current chapter download and plays the animation before opening the
        /// tree window. The Closed and download-button handlers are attached only when a new window
        /// is created, so a window that is still loaded is not opened again.
        /// </summary>
        private void ShowChaptersTreeWindow(string tbId, int referer = 0)
        {
            BookMarkPageDownloadViewModel.Instance.StopDownload(tbId);
            MyTextbooksDelegateCollection.PlayAnimationCallBack?.Invoke(tbId);
            if (mChaptersTreeWindow == null || !mChaptersTreeWindow.IsLoaded)
            {
                mChaptersTreeWindow = new TextBookDownloadTreeViewWindow(tbId, referer);
                mChaptersTreeWindow.Width = 465;
                mChaptersTreeWindow.Height = 800;
                // Owned by the main window and centered on it, so it stays above that window.
                mChaptersTreeWindow.Owner = Application.Current.MainWindow;
                mChaptersTreeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mChaptersTreeWindow.Closed += MChaptersTreeWindow_Closed;
                mChaptersTreeWindow.MTbChaptersTree.BtnDownloadClick += MTbChaptersTree_BtnDownloadClick;
                mChaptersTreeWindow.Show();
            }
        }

        private void MChaptersTreeWindow_Closed(object sender, EventArgs e)
        {
            // Closing the window restarts the chapter download for the book it showed.
            BookMarkPageDownloadViewModel.Instance.StartDownload(mChaptersTreeWindow.Tbid);
        }

        private void MTbChaptersTree_BtnDownloadClick(object sender, RoutedEventArgs e)
        {
            SelectChapterDownload(mChaptersTreeWindow.Tbid, mChaptersTreeWindow.MTbChaptersTree.ChapterModelListTree);
        }

        /// <summary>
        /// Reports Wait to the server first, then queues the book with the chapters picked in the
        /// tree.
        /// </summary>
        internal void SelectChapterDownload(string tbid, ChaptersModelList chaptersTree)
        {
            UpdateDownloadBookRecord(tbid, ((int)TransferState.Wait).ToString());
            TransferTextbookModel transTb = TextbookList.FirstOrDefault(book => tbid == book.Id);
            MyTextbooksDelegateCollection.PlayAnimationCallBack?.Invoke(tbid);
            DownloadTextBooks(tbid, 0, transTb, true, 0, chaptersTree.ToList());
        }
        #endregion 批量下载教材目录章节功能end

        /// <summary>
        /// Points the Thumb of every visible book with this id at cover.png inside strFilePath,
        /// without checking that the file exists, then broadcasts a list change.
        /// </summary>
        private void RefreshThumb(string tbid, string strFilePath)
        {
            string strThumbPath = FileHelper.MergePaths(strFilePath, @"cover.png");

            foreach (var tbObj in TextbookList.Where(a => a.Id == tbid))
            {
                tbObj.Thumb = strThumbPath;
            }
            OutputToLog.Instance.Info("finish--RefreshThumb");
            AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_textbooks_list_changed, Value = this });
        }

        /// <summary>
        /// Queues the book using this view model's CacheRes flag, then reloads the lists and
        /// selections without an update check.
        /// </summary>
        internal void AddMyTextBook(TransferTextbookModel transTB)
        {
            DownloadTextBooks(transTB.Id, 0, transTB, this.CacheRes);
            Refresh(false);
        }

        /// <summary>
        /// Only books in the visible list are queued. The queue is built on first use, so toggles
        /// run one after another in the order they were posted.
        /// </summary>
        internal void StartPauseDownloadTB(string strId)
        {
            TransferTextbookModel book = TextbookList.FirstOrDefault(b => b.Id == strId);
            if (mStartPauseQueue == null)
            {
                mStartPauseQueue = new ActionBlock<TransferTextbookModel>(item =>
                {
                    HandleStartPauseAction(item);
                });
            }
            if (book != null)
                mStartPauseQueue.Post(book);
        }

        /// <summary>
        /// Find is ignored, and Wait or Start becomes Pause. Any other state, for example Pause or
        /// Cancel, is reported as Wait and restarted. The server report always comes before the
        /// local change.
        /// </summary>
        private void HandleStartPauseAction(TransferTextbookModel book)
        {
            if (book.State == TransferState.Find) return;
            if (book.State == TransferState.Wait || book.State == TransferState.Start)
            {
                UpdateDownloadBookRecord(book.Id, ((int)TransferState.Pause).ToString());
                book.Pause();
            }
            else
            {
                UpdateDownloadBookRecord(book.Id, ((int)TransferState.Wait).ToString());
                book.Restart();
            }
        }

        /// <summary>
        /// Returns at once for a null or empty list, or for the single "-1" placeholder. Otherwise
        /// Wait() is called again on books in Wait state, and other states are left unchanged.
        /// </summary>
        internal void Login()
        {
            if (this.TextbookList != null && this.TextbookList.Count > 0)
            {
                if (this.TextbookList.Count == 1 && this.TextbookList[0].Id == "-1")
                    return;
            }
            else
            {
                return;
            }
            foreach (TransferTextbookModel tb in TextbookList)
            {
                switch (tb.GetTransferState())
                {
                    case TransferState.Wait:
                        tb.Wait();

                        break;

                    case TransferState.Pause:
                        break;

                    case TransferState.Complete:
                        break;

                    default:
                        break;
                }
            }
        }

        internal void Logout()
        {

        }

        /// <summary>
        /// Runs on the download queue's thread. If the book is not visible, the lists are reloaded
        /// and annotated once and the book is looked up again; if it is still missing, the item is
        /// dropped.
        /// </summary>
        private void ConsumeBookQueue(DownloadBookPara book)
        {
            TransferTextbookModel tb = null;
            lock (this)
            {
                tb = (from item in TextbookList where item.Id == book.BookId select item).FirstOrDefault();
            }
            if (tb == null)
            {
                Refresh();
                SortMyTextBook();
                tb = (from item in TextbookList where item.Id == book.BookId select item).FirstOrDefault();
            }
            if (tb == null) return;
            switch (tb.DownloadState)
            {
                // Proceeds only when the state is the numeric text of TransferState.Wait or the
                // literal "Wait"; "Start" and every other state fall through and do nothing.
                case string s when s == ((int)TransferState.Wait).ToString():
                case "Wait":
                    {
                        tb.Start(book.IsDownloadResource);
                        if (book.IsDownloadResource)
                        {
                            // Waits up to 10 × 1 s for IsDownloadResource to turn true, then
                            // another 5 s if cover.png is still absent. This blocks the queue for
                            // up to 15 seconds.
                            int i = 0;
                            while (!tb.IsDownloadResource && i < 10)
                            {
                                System.Threading.Thread.Sleep(1000);
                                i++;
                            }
                            if (!File.Exists(FileHelper.MergePaths(PathHelper.GetTBPath(tb.Id, tb.Level), ("cover.png"))))
                            {
                                System.Threading.Thread.Sleep(5000);
                            }
                        }

                        string json;
                        // The ppt-enabled short name is used unless the book's CacheRes is false.
                        string urlShortname = LantevanAppConfig.ShortNameWithPpt;//加载与ppt启用的策略;
                        if (!tb.CacheRes) urlShortname = LantevanAppConfig.ShortName;
                        // DV2 books get chapter data from the download endpoint. The chapters are
                        // saved through TextbookDAO, progress is reset to 0, and the bookmark
                        // download is started with the saved list.
                        if (tb.DvXmlSource == "DV2")
                        {
                            Dictionary<string, string> param = applyURLStragyAndParam(tb.Id, urlShortname);
                            var htmlString = HttpProxy.GetText($"{ApiProvider.Instance.SiteConfig.TextbooksBaseUrlNew}/diamond/downloader/download", param, MIMEHeader.UrlencodedMIME, true);
                            TextbookDAO dao = new TextbookDAO();

                            var downLoadInfo = mJsHelper.FromJson<DownLoadInfo>(htmlString);
                            json = mJsHelper.ToJson(downLoadInfo.Chapters);
                            ChaptersModelList lstChapter = dao.SaveTextbookData("0", downLoadInfo.BookDetail.BookId, json);
                            BookMarkPageDownloadViewModel.Instance.Progress = 0;
                            BookMarkPageDownloadViewModel.Instance.StartDownload(downLoadInfo.BookDetail.BookId, tb.BookName, isDownTTSData: LantevanAppConfig.IsAddDownloadBookData, lstChapter);
                        }
                        else
                        {
                            var param = new Dictionary<string, string>();
                            var htmlString = HttpProxy.GetText($"{ApiProvider.Instance.SiteConfig.TextbooksBaseUrl}{urlShortname}/small/package/{tb.Id}.pkg", param);
                            json = Regex.Match(htmlString, @"(?<=/\*SheBao\:)(.+?)(?=\*/)").Value;
                        }
                        // Whichever branch ran, json is read as a TransferTextbookModel and merged
                        // into the visible book.
                        TransferTextbookModel transTb = mJsHelper.FromJson<TransferTextbookModel>(json);
                        tb.RefreshModel(transTb);
                        tb.CacheRes = transTb.CacheRes;
                        tb.Come_in = "download";
                        tb.Come_in_ex = "列表id(0)";
                    }
                    break;
                case "Start":
                default:
                    break;
            }
        }

        /// <summary>
        /// Refuses a book that is already waiting or downloading and broadcasts the booklimit
        /// message with its id. Otherwise it records an await-download entry before starting the
        /// download.
        /// </summary>
        internal void AddNewDownloadTB(string tbId, int downType, bool isDownloadResource = true, List<ChaptersModel> lstChapter = null)
        {
            TransferTextbookModel downloadTB = mTransFileCommonHelper.GetWaiTingTB(tbId);
            if (downloadTB != null)
            {
                AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_download_booklimit_exceed, Value = tbId });
                return;
            }

            downloadTB = mTransFileCommonHelper.GetDownloadingTB(tbId);
            if (downloadTB != null)
            {
                AppMessageManager.Instance.TransMsg(SdkCommand.Create(StringId.id_download_booklimit_exceed, tbId));
                return;
            }

            TransFileHelper.InsertAwaitDownloadHandle(tbId, downType, isDownloadResource, lstChapter);
            StartDownloadTextBookById(tbId, downType, isDownloadResource, lstChapter);
        }

        /// <summary>
        /// There are three outcomes. A waiting book is dropped from the await store, both lists and
        /// the database. A downloading book is left in place and a refusal is broadcast. Any other
        /// book is removed from the lists, and its data is cleared only when delTextbookRecordOnly
        /// is true.
        /// </summary>
        internal void DeleteTextBook(TransferTextbookModel tbModel, bool delTextbookRecordOnly)
        {

            TextbookDAO dao = new TextbookDAO();
            var downloadTB = mTransFileCommonHelper.GetWaiTingTB(tbModel.Id);
            if (downloadTB != null)
            {
                TransFileHelper.DeleteAwaitDownloadHandle(tbModel.Id);
                TextbookList.Remove(tbModel);
                TextbookListAll.Remove(tbModel);
                mTextBookDA.DelTextbook(tbModel.Id);
                mTextBookDA.DelDownLoadRecord(tbModel.Id);

                AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_textbooks_list_changed, Value = this });
                return;
            }
            downloadTB = mTransFileCommonHelper.GetDownloadingTB(tbModel.Id);
            if (downloadTB != null)
            {
                TransFileHelper.DeleteAwaitDownloadHandle(tbModel.Id);
                AppMessageManager.Instance.TransMsg(SdkCommand.Create(StringId.id_download_booklimit_exceed, tbModel.Id));
                return; //正在下载时不允许删除
            }
            {
                TextbookList.Remove(tbModel);
                if (TextbookListAll != null)
                    TextbookListAll.Remove(tbModel);
                // Resetting the LY selection re-runs the filter, so the view reflects the removal.
                SelectLY = LYLst.Items.First();
                if (delTextbookRecordOnly)
                {
                    // Cached resources are cleared only for books that were downloaded with
                    // CacheRes on.
                    if (tbModel.CacheRes)
                        CacheResManager.ClearBookRes(tbModel.Id);
                    dao.UpdateTextbookData(tbModel.Id);
                    mTextBookDA.DelTextbook(tbModel.Id);
                    mTextBookDA.DelDownLoadRecord(tbModel.Id);
                    var downTbInfo = mTextBookDA.GetDownTbInfoByID(tbModel.Id);
                    if (downTbInfo != null && downTbInfo.Rows.Count > 0)
                    {
                        mTextBookDA.DelDownTbInfo(tbModel.Id);
                    }
                    mTransFileCommonHelper.DeleteCompleteTB(tbModel.Id);
                }

                AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_textbooks_list_changed, Value = this });
            }
        }

        /// <summary>
        /// Runs under lock(this) and does nothing for a book that is not visible. The chapter
        /// download is stopped first. A book still downloading is kept, with a message, unless
        /// bShowMessage is false, in which case cancelling continues.
        /// </summary>
        internal void CancelDownloadTextBookByTBId(string tbId, bool bShowMessage = true)
        {
            lock (this)
            {
                TransferTextbookModel tb = TextbookList.
                    FirstOrDefault(book => book.Id == tbId);
                if (tb == null) return;
                BookMarkPageDownloadViewModel.Instance.StopDownload(tb.Id);
                var downloadTB = mTransFileCommonHelper.GetDownloadingTB(tb.Id);
                if (downloadTB != null && bShowMessage)
                {
                    AppMessageManager.Instance.TransMsg(new SdkCommand { Id = StringId.id_download_booklimit_exceed, Value = tbId });
                    return; //正在下载时不允许删除
                }
                // The book stays in the lists when either its id or the last path part of it has a
                // completion record.
                var bakTbId = FileHelper.GetDicLastPath(tb.Id);
                if (mTransFileCommonHelper.GetCompleteTb(bakTbId) == null && mTransFileCommonHelper.GetCompleteTb(tb.Id) == null)
                {
                    TextbookList.Remove(tb);
                    TextbookListAll.Remove(tb);
                }
                SelectLY = LYLst.Items.First();

                string filePath = LantevanAppConfig.GetDefaultTxtFilePath(ConstStr.strCancelDownTextBookSource);
                SourceRecordHandle.WriteRecord(filePath, "CancelDownloadTextBookByTBId", tbId);

                // Cancel is reported to the server before any local cleanup starts.
                UpdateDownloadBookRecord(tbId, ((int)TransferState.Cancel).ToString());
                ///已下载时取消下载，则先删除目录下已下载文件
                var updateTB = mTextBookDA.GetUpdateTextbookInfo(tbId);
                // An update-info row means a newer version was being fetched. Its JSON, folders,
                // cache and completion record are removed; then an empty OldVersion wipes the book
                // entirely, while otherwise the old version's download record is restored.
                if (updateTB != null && updateTB.Rows.Count > 0)
                {
                    ///删除资源库新版本文件
                    foreach (var scl in tb.Childs)
                    {
                        BookFileService.DeleteLocalBookJson(tb.Id, scl.Id, updateTB.Rows[0]["DownloadVersion"].ToString());
                    }
                    ///删除资源库新版本解压文件
                    FileHelper.DeletePath(PathHelper.GetTBNewPath(tb.Id));
                    FileHelper.DeletePath(PathHelper.GetExpandDir(tb.Id));
                    CacheResManager.ClearBookRes(tb.Id);

                    mTransFileCommonHelper.DeleteCompleteTB(tbId);
                    if (string.IsNullOrEmpty(updateTB.Rows[0]["OldVersion"].ToString()))//第一次下载取消
                    {
                        ///删除下载记录 
                        mTextBookDA.DelDownLoadRecord(tbId);
                        ///删除书籍记录
                        mTextBookDA.DelTextbook(tbId);
                        ///删除临时记录
                        mTextBookDA.DelUpdateTextbook(tbId);
                        //删除DownTbInfo
                        mTextBookDA.DelDownTbInfo(tbId);
                        ///删除本地数据库中保存的书本章节数据
                        new TextbookDAO().UpdateTextbookData(tbId);
                        return;
                    }
                    else
                    {
                        mTextBookDA.UpdateOldDownloadRecord(updateTB.Rows[0]["Id"].ToString(), updateTB.Rows[0]["OldVersion"].ToString());
                        
                        ///更新书架数据
                        bool oldLevel = updateTB.Rows[0]["Level"].ToString().Equals("U001", StringComparison.CurrentCultureIgnoreCase);
                        var relverdate = updateTB.Rows[0]["RelVerDate"].ToString();
                        var stopDate = updateTB.Rows[0]["StopDate"].ToString();
                        // The old textbook row is restored only for level "U001" (any case) when
                        // now is at or after RelVerDate and before StopDate. Because of &&, the
                        // two dates are parsed only when the level matches.
                        if (oldLevel == true && DateTime.Now.Ticks - Convert.ToDateTime(relverdate).Ticks >= 0 && DateTime.Now.Ticks - Convert.ToDateTime(stopDate).Ticks < 0)
                        {
                            mTextBookDA.UpdateOldTextbooks(updateTB.Rows[0]["Id"].ToString(), updateTB.Rows[0]["OldVersion"].ToString());
                            mTextBookDA.DelUpdateTextbook(tbId);
                        }
                    }
                }
                else
                {
                    ///删除下载记录 
                    mTextBookDA.DelDownLoadRecord(tbId);
                    ///删除书籍记录
                    mTextBookDA.DelTextbook(tbId);
                    ///删除临时记录
                    mTextBookDA.DelUpdateTextbook(tbId);
                    ///删除DownTbInfo
                    mTextBookDA.DelDownTbInfo(tbId);
                    ///删除本地资源库新版本文件
                    FileHelper.DeletePath(PathHelper.GetTBNewPath(tbId));
                    FileHelper.DeletePath(PathHelper.GetExpandDir(tb.Id));
                    CacheResManager.ClearBookRes(tb.Id);

                    mTransFileCommonHelper.DeleteCompleteTB(tbId);

                    if (this.RemoveComboxEventsHandler != null)
                        this.RemoveComboxEventsHandler(this, null);
                    new TextbookDAO().UpdateTextbookData(tbId);
                }
            }
        }
      
        /// <summary>
        /// Resumes only books in Pause or Cancel state that have a download record. With nStateFlg
        /// left at 0, the book is marked Wait and queued again with its stored chapters.
        /// </summary>
        internal void ContinueDownloadTextBook(string tbId)
        {
            lock (this)
            {
                TransferTextbookModel tb = TextbookList.FirstOrDefault(book => book.Id == tbId);
                if (tb != null && (tb.DownloadState == ((int)TransferState.Pause).ToString() || tb.DownloadState == ((int)TransferState.Cancel).ToString()))
                {
                    var record = mTextBookDA.GetDownloadRecord(tb.Id);
                    if (record != null)
                    {
                        var lstChapter = new TextbookDAO().GetBookData(tb.Id);
                        DownloadTextBooks(tb.Id, 2, tb, lstChapter: lstChapter.ToList<ChaptersModel>());
                    }
                }
            }
        }

        /// <summary>
        /// The 1 here is downType. nStateFlg stays 0, so the book is marked Wait and queued as
        /// DownloadType 0.
        /// </summary>
        internal void SelectChapters(string tbId)
        {
            TransferTextbookModel tb = TextbookList.FirstOrDefault(book => book.Id == tbId);
            DownloadTextBooks(tbId, 1, tb);
        }

        /// <summary>
        /// BackUpData only starts its folder work in the background before the re-download is
        /// queued. The book must be in the visible list, since tb is dereferenced for CacheRes.
        /// </summary>
        internal void UpdateTextBook(string tbId)
        {
            BackUpData(tbId);
            TransferTextbookModel tb = TextbookList.FirstOrDefault(book => book.Id == tbId);
            DownloadTextBooks(tbId, 2, tb, isDownloadRes: tb.CacheRes, lstChapter: new TextbookDAO().GetBookData(tb.Id).ToList());
            var clientException = new LantevanClientException(ErrorId.error_textbook_update_click, tbId).ToJson();
            OutputToLog.Instance.Info($"{clientException}");
        }
        /// <summary>
        /// Reads LastestTime from the first update-info row, so that row must exist. The folder
        /// work runs on the thread pool and only when the server reports at least one book-history
        /// record.
        /// </summary>
        private void BackUpData(string tbId)
        {
            TransferTextbookModel tb = TextbookList.FirstOrDefault(book => book.Id == tbId);
            var updateTbInfo = mTextBookDA.GetUpdateTextbookInfo(tbId);
            DelBookFinishCallBack?.Invoke(tb.Id, updateTbInfo.Rows[0]["LastestTime"].ToString());
            switch (tb.GetTransferState())
            {
                case TransferState.Complete:
                    Task.Run(() =>
                    {
                        var param = new Dictionary<string, string>();
                        param.Add("returnType", "json");
                        OutputToLog.Instance.Info("start-CheckBookHistoryMonku(BackUpData)");
                        var cout = ApiProvider.Instance.HttpPOST("/" + StringId.id_source_bookrecord, "1.1", param).List<RemoteBookHistoryModel>().Count();
                        OutputToLog.Instance.Info("finish-CheckBookHistoryMonku(BackUpData):" + cout.ToString());
                        if (cout > 0)
                        {
                            // The parent is found through the child whose Id equals the book's Id.
                            // First throws when either lookup finds nothing.
                            var dr = tb.Childs.First(cd => cd.Id == tb.Childs.First(ch => ch.Id == tb.Id).Parent);
                            var newPath = PathHelper.GetBookPath(dr.Id, dr.Level);
                            var bakPath = FileHelper.MergePaths(PathHelper.GetBookPath(dr.Id, dr.Level), "bak");
                            // The parent's bak folder is deleted before MoveFolderData is called
                            // with the parent folder and its bak folder; each child folder is then
                            // handled the same way.
                            FileHelper.DeleteDirectory(bakPath);
                            MoveFolderData(newPath, bakPath);
                            foreach (var cd in tb.Childs)
                            {
                                newPath = PathHelper.GetBookPath(cd.Id, cd.Level);
                                bakPath = FileHelper.MergePaths(PathHelper.GetBookPath(cd.Id, cd.Level), "bak");
                                MoveFolderData(newPath, bakPath);
                            }

                        }
                    });
                    break;
                case TransferState.Cancel:
                    Task.Run(() =>
                    {
                        var param = new Dictionary<string, string>();
                        param.Add("returnType", "json");
                        OutputToLog.Instance.Info("start-CheckBookHistoryMonku(82)");
                        var cout = ApiProvider.Instance.HttpPOST("/" + StringId.id_source_bookrecord, "1.1", param).List<RemoteBookHistoryModel>().Count();
                        OutputToLog.Instance.Info("finish-CheckBookHistoryMonku(82):" + cout.ToString());
                        if (cout > 0)
                        {
                            var dr = tb.Childs.First(cd => cd.Id == tb.Childs.First(ch => ch.Id == tb.Id).Parent);
                            // A non-empty UpdateChecksum setting for the folder's GitlabPath means
                            // MoveFolderData is called with the bak and book folders. An empty one
                            // deletes the book folder instead.
                            var uc = LantevanAppConfig.getConfigString("UpdateChecksum", dr.GitlabPath);
                            if (!string.IsNullOrEmpty(uc))
                            {
                                var newPath = PathHelper.GetBookPath(dr.Id, dr.Level);
                                var bakPath = FileHelper.MergePaths(PathHelper.GetBookPath(dr.Id, dr.Level), "bak");
                                MoveFolderData(bakPath, newPath);
                            }
                            else
                            {
                                FileHelper.DeletePath(PathHelper.GetBookPath(dr.Id, dr.Level));
                            }
                            foreach (var cd in tb.Childs)
                            {
                                uc = LantevanAppConfig.getConfigString("UpdateChecksum", cd.GitlabPath);
                                if (!string.IsNullOrEmpty(uc))
                                {
                                    var newPath = PathHelper.GetBookPath(cd.Id, cd.Level);
                                    var bakPath = FileHelper.MergePaths(PathHelper.GetBookPath(cd.Id, cd.Level), "bak");
                                    MoveFolderData(bakPath, newPath);
                                }
                                else
                                {
                                    FileHelper.DeletePath(PathHelper.GetBookPath(cd.Id, cd.Level));
                                }
                            }
                            ///删除本地资源库新版本文件
                            FileHelper.DeletePath(PathHelper.GetTBNewPath(dr.Id));
                            FileHelper.DeletePath(PathHelper.GetExpandDir(dr.Id));
                            // The returned value is discarded, so this call is not awaited.
                            _ = (new JavascriptService()).EnalbelResource(dr.Id, tb.Id);
                        }
                    });
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Does nothing unless both folders exist. Otherwise it deletes strFolder and moves
        /// strBakFolder into its place.
        /// </summary>
        private void MoveFolderData(string strFolder, string strBakFolder)
        {
            DirectoryInfo directionInfo = new DirectoryInfo(strFolder);
            if (!directionInfo.Exists)
                return;
            DirectoryInfo directionInfoBak = new DirectoryInfo(strBakFolder);
            if (!directionInfoBak.Exists)
                return;
            //如果路径无后缀名，则需加上"\"
            if (directionInfo.FullName.Contains("\\") && !(directionInfo.FullName.Substring(directionInfo.FullName.Length - 1) == "\\"))
                strFolder += "\\";
            if (directionInfoBak.FullName.Contains("\\") && !(directionInfoBak.FullName.Substring(directionInfoBak.FullName.Length - 1) == "\\"))
                strBakFolder += "\\";
            FileHelper.DeletePath(strFolder);
            FileHelper.MoveDirectory(strBakFolder, strFolder);//目录移动
        }
        /// <summary>
        /// 取消下载时候如果下载失败，需要移除这本书
        /// </summary>
        private void RemoveDownloadFailTB(string tbId, bool downloadFailedDelMyBookFlg)
        {
            // When downloadFailedDelMyBookFlg is true, the book must be visible and not
            // downloading, or the method returns before anything is recorded. It is removed from
            // the visible list unless it has a completion record, and its DownloadStateList entry
            // is dropped.
            lock (this)
            {
                if (downloadFailedDelMyBookFlg)
                {
                    TransferTextbookModel tb = TextbookList.FirstOrDefault(book => book.Id == tbId);
                    if (tb == null) return;
                    var downloadTB = mTransFileCommonHelper.GetDownloadingTB(tb.Id);
                    if (downloadTB != null)
                    {
                        AppMessageManager.Instance.TransMsg(SdkCommand.Create(StringId.id_download_booklimit_exceed, tbId));
                        return; //正在下载时不允许删除
                    }
                    if (mTransFileCommonHelper.GetCompleteTb(tb.Id) == null)
                        TextbookList.Remove(tb);

                    if (this.RemoveComboxEventsHandler != null)
                        this.RemoveComboxEventsHandler(this, null);

                    var idx = (from sc in LantevanAppConfig.DownloadStateList where sc.TbId == tbId select sc).FirstOrDefault();
                    if (idx != null)
                    {
                        LantevanAppConfig.DownloadStateList.Remove(idx);
                    }
                }
               

                // The record file and the Cancel report are written whether or not the flag was
                // set.
                string filePath = LantevanAppConfig.GetDefaultTxtFilePath(ConstStr.strRemoveDownloadFailTBBook);
                SourceRecordHandle.WriteRecord(filePath, "RemoveDownloadFailTB", tbId);

                UpdateDownloadBookRecord(tbId, ((int)TransferState.Cancel).ToString());
            }
        }
        #region 方法UpdateDownloadBookRecord 更新数据库

        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool UpdateDownloadBookRecord(string tbid, string state)
        {
            // A null id returns false. Otherwise the state change is traced and sent on the thread
            // pool, so true means only that the report was started.
            if (tbid == null) return false;

            DataRecord record = new DataRecord()
            {
                id = tbid,
                state = state
            };
            OutputToLog.Instance.TraceError(record.ToJson(), null, mClassPath + MethodBase.GetCurrentMethod().Name + "()," + MyLoggerMessage.FormatMessage(SELMELIO.Configuration.LoginContext.LoginId, CL_STATUS: "/DownloadStateChanged/"));
            Task.Run(() => ApiProvider.Instance.DownloadStateChanged(record));
            return true;
        }
        #endregion

        /// <summary>
        /// True only when auto-reporting is enabled and the book is in Start or Wait state.
        /// </summary>
        private bool IsAutoPostDownloadReportState(TransferTextbookModel book)
        {
            return (LantevanAppConfig.IsAutoPostDownloadReport && (TransferState.Start == book.GetTransferState() || TransferState.Wait == book.GetTransferState()));
        }

        /// <summary>
        /// Message type for mDownloadQueue. The posts in this class set BookId, DownloadType and
        /// IsDownloadResource, and ConsumeBookQueue reads BookId and IsDownloadResource.
        /// </summary>
        private class DownloadBookPara
        {
            public string BookId { get; set; }
            public int DownloadType { get; set; }
            public bool IsDownloadResource { get; set; }
            public List<ChaptersModel> LstChapter;
        }
    }
}
