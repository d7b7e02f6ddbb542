/*
 * Backs a textbook-center page. It fills three filter lists (stage, subject and source), each
 * headed by a placeholder entry, then posts the chosen filters, the keyword and the page number to
 * the GetBookCenterListDtp service and loads the deserialized books into BookLst. InitData must
 * run before any search or clear, because it creates the bound collections and sets the page to 1.
 * SearchBookLst clears the previous results and awaits GetBookCenterDataAsync, which builds its
 * form from GetPostParameter. It drops the reply if a newer search started while it waited.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Model;
using Newtonsoft.Json;
using lanvoto.models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace lanvoto.books.ViewModel
{
    /// <summary>
    /// 教材中心数据模型(数据处理服务中心方式)
    /// </summary>
    public class BookCenterDtpViewModel : BaseModel
    {
        /// <summary>
        /// Sequence number of the latest search. Each SearchBookLst call takes the next value and
        /// compares it after its await to decide whether its reply is still current.
        /// </summary>
        private volatile int countRequest = 0;

        /// <summary>
        /// Sent as pageSize in every request.
        /// </summary>
        public const int PAGESIZE = 12;//每页数量

        #region Datas

        private int mBookCount = 0;
        /// <summary>
        /// Total count reported by the server. Unlike the other properties, its setter raises no
        /// change notification.
        /// </summary>
        public int BookCount
        {
            get { return mBookCount; }
            set { mBookCount = value; }
        }

        private MetaList mXDLst;
        public MetaList XDLst
        {
            get { return mXDLst; }
            set { SetProperty(ref mXDLst, value, "XDLst"); }
        }

        private MetaModel mSelectXD;
        public MetaModel SelectXD
        {
            get { return mSelectXD; }
            set { SetProperty(ref mSelectXD, value, "SelectXD"); }
        }

        private MetaList mXKLst;
        public MetaList XKLst
        {
            get { return mXKLst; }
            set { SetProperty(ref mXKLst, value, "XKLst"); }
        }

        private MetaModel mSelectXK;
        public MetaModel SelectXK
        {
            get { return mSelectXK; }
            set { SetProperty(ref mSelectXK, value, "SelectXK"); }
        }

        private MetaList mLYLst;
        public MetaList LYLst
        {
            get { return mLYLst; }
            set { SetProperty(ref mLYLst, value, "LYLst"); }
        }

        private MetaModel mSelectLY;
        public MetaModel SelectLY
        {
            get { return mSelectLY; }
            set { SetProperty(ref mSelectLY, value, "SelectLY"); }
        }

        private string mKeyword;
        public string Keyword
        {
            get { return mKeyword; }
            set { SetProperty(ref mKeyword, value, "Keyword"); }
        }

        private bool mShowKeyword = false;
        public bool ShowKeyword
        {
            get { return mShowKeyword; }
            set { SetProperty(ref mShowKeyword, value, "ShowKeyword"); }
        }

        private bool mShowNoDataMessage = false;
        public bool ShowNoDataMessage
        {
            get { return mShowNoDataMessage; }
            set { SetProperty(ref mShowNoDataMessage, value, "ShowNoDataMessage"); }
        }

        private string mMessageContent = "";
        public string MessageContent
        {
            get { return mMessageContent; }
            set { SetProperty(ref mMessageContent, value, "MessageContent"); }
        }

        private ObservableCollection<BookCenterDtpModel> mBookLst;
        public ObservableCollection<BookCenterDtpModel> BookLst
        {
            get { return mBookLst; }
            set { SetProperty(ref mBookLst, value, "BookLst"); }
        }

        private BookCenterDtpModel mSelectBook;
        public BookCenterDtpModel SelectBook
        {
            get { return mSelectBook; }
            set { SetProperty(ref mSelectBook, value, "SelectBook"); }
        }

        private bool mShowBookDetail = false;
        public bool ShowBookDetail
        {
            get { return mShowBookDetail; }
            set { SetProperty(ref mShowBookDetail, value, "ShowBookDetail"); }
        }

        private string selectImagePath;
        public string SelectedImagePath
        {
            get { return selectImagePath; }
            set { SetProperty(ref selectImagePath, value, "SelectedImagePath"); }
        }

        private ObservableCollection<ImagePathModel> mBookImagesLst;
        public ObservableCollection<ImagePathModel> BookImagesLst
        {
            get { return mBookImagesLst; }
            set { SetProperty(ref mBookImagesLst, value, "BookImagesLst"); }
        }

        private string mAppKey;
        /// <summary>
        /// Always reads true, and any value assigned to it is discarded.
        /// </summary>
        public bool IsShowAuthorizeData
        {
            get
            {
                return true;
            }
            set { }
        }

        private bool mIsShowAuthorizeData;
        private int mCurPageNum;
        /// <summary>
        /// Page number sent as PageNum. It starts at 1 in InitData and is moved past the returned
        /// page by SearchBookLst after each non-empty result.
        /// </summary>
        public int CurPageNum
        {
            get { return mCurPageNum; }
            set { SetProperty(ref mCurPageNum, value, "CurPageNum"); }
        }

        private Action<int, int> mSetPageControlCallback;
        public Action<int, int> SetPageControlCallback
        {
            get { return mSetPageControlCallback; }
            set { mSetPageControlCallback = value; }
        }

        private bool mUseJoinInLogic;
        #endregion

        public bool UseJoinInLogic
        {
            set
            {
                SetProperty(ref mUseJoinInLogic, value, "UseJoinInLogic");
            }

            get
            {
                return mUseJoinInLogic;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // Both collections are created only here, and ClearData and SearchBookLst call Clear
            // on them, so this must run before either.
            BookLst = new ObservableCollection<BookCenterDtpModel>();
            BookImagesLst = new ObservableCollection<ImagePathModel>();
            CurPageNum = 1;
        }

        public void ClearData()
        {
            this.BookLst.Clear();
            this.BookImagesLst.Clear();
        }

        /// <summary>
        /// 初始化学段/年级/学科组合框
        /// </summary>
        public void InitComboxData(string strInitXD = "",string strInitXK = "",string strInitLY = "")
        {
            // Each list begins with a placeholder named after the filter with empty EX_Data,
            // followed by the entries from SelectionHelper.
            this.XDLst = new MetaList { new MetaModel { EX_Name = "学段", EX_Data = "" } };
            this.XDLst.AddRange(SelectionHelper.GetXDMetaList(XDTypes.BOOKCENTER));
            // Appending "" turns a null argument into an empty string. If no entry's BH equals it,
            // the selection becomes null, which GetPostParameter sends as an empty id.
            this.SelectXD = XDLst.FirstOrDefault(o => o.BH == strInitXD + "");

            this.XKLst = new MetaList { new MetaModel { EX_Name = "学科", EX_Data = "" } };
            this.XKLst.AddRange(SelectionHelper.GetXKMetaList(XKTypes.BOOKCENTER));

            this.SelectXK = XKLst.FirstOrDefault(o => o.BH == strInitXK + "");

            this.LYLst = new MetaList { new MetaModel { EX_Name = "来源", EX_Data = "" } };
            this.LYLst.AddRange(SelectionHelper.GetLYMetaList(LYTypes.BOOKCENTER));
            this.SelectLY = LYLst.FirstOrDefault(o => o.BH == strInitLY + "");
        }

        internal void RefreshOnlyXKsByXD(string xdId)
        {
            // A null or empty stage id leaves the subject list and its selection unchanged.
            if (string.IsNullOrEmpty(xdId))
            {
                return;
            }
            // The existing list is cleared and refilled in place rather than replaced. Only the
            // subjects returned for this stage follow the placeholder.
            this.XKLst.Clear();
            this.XKLst.Add(new MetaModel { EX_Name = "学科", EX_Data = "" });
            this.XKLst.AddRange(SelectionHelper.GetXKMetaListByXD(XKTypes.BOOKCENTER, xdId));
            // Resets the subject selection to the entry whose BH is empty, or to null if none has
            // one.
            this.SelectXK = XKLst.FirstOrDefault(o => o.BH == "" + "");
        }

        /// <summary>
        /// 查询相应教材
        /// </summary>
        public async void SearchBookLst()
        {
            // The method is async void, so callers cannot await it. Any exception is caught and
            // logged below rather than rethrown.
            try
            {
                // Hides the previous results and messages before the request, so an old page is
                // not shown while the new one loads.
                this.MessageContent = "";
                this.ShowNoDataMessage = false;
                this.ShowBookDetail = false;
                ShowKeyword = false;
                this.BookLst.Clear();
                this.BookImagesLst.Clear();
                this.CurKCCount = 0;

                // The counter wraps from 999 back to 1; for example, the 1000th search takes
                // number 1. The local copy taken next is what gets compared after the await.
                ++countRequest;
                if (countRequest > 999)
                {
                    countRequest = 1;
                }
                int request = countRequest;

                var result = await GetBookCenterDataAsync();

                // A search started meanwhile changes countRequest, and a set isKilled also
                // applies. In either case this reply is dropped before any list or message is
                // touched.
                if (countRequest != request || this.isKilled)
                {
                    //=>ajax请求完成之前 用户进行了新的操作，这个活动作废
                    return;
                }

                // GetBookCenterDataAsync returns null on failure, so errors and empty results both
                // end in the empty-data message with the keyword shown.
                if (result == null || result.RESULT_DATA == null || result.RESULT_DATA.Count == 0)
                {
                    this.ShowNoDataMessage = true;
                    this.MessageContent = "数据为空";
                    ShowKeyword = true;
                    return;
                }

                foreach (var item in result.RESULT_DATA)
                {
                    this.BookLst.Add(item);
                }

                BookCount = result.RESULT_COUNT;
                // If the server replies with PAGE_NUM 3, CurPageNum becomes 3 here and 4 two lines
                // below, so the next search requests page 4.
                this.CurPageNum = result.PAGE_NUM;

                // Equals the number of books added from this reply.
                this.CurKCCount = this.BookLst.Count;
                this.CurPageNum += 1;
                ShowKeyword = true;
            }
            catch (Exception ex)
            {
                _SelmelioLog.WriteException(ex, "ViewModel.BookCenterDtpViewModel>42 "
                    + "exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 获取教材中心数据
        /// </summary>
        /// <returns></returns>
        private async Task<BookCenterDtpResultModel> GetBookCenterDataAsync()
        {
            try
            {
                // Parameters are read from the current filters and page at the moment of the call.
                var parameter = GetPostParameter();

                string result = await GetServerStringAsync("GetBookCenterListDtp", parameter);
                // Network or deserialization failures are caught below and turned into null, which
                // SearchBookLst treats as no data.
                var ResponseModel = JsonConvert.DeserializeObject<BookCenterDtpResultModel>(result);
                return ResponseModel;
            }
            catch (Exception ex)
            {
                _SelmelioLog.WriteException(ex, "ViewModel.BookCenterDtpViewModel>184 "
                    + "exception:" + ex.Message);
                return null;
            }
        }


        /// <summary>
        /// 获取POST请求的数据
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetPostParameter()
        {
            // Null selections become empty ids, while Keyword is passed as it stands and may be
            // null. SX, OrderBy and InUse carry the same fixed values in every request.
            return new Dictionary<string, string>()
                    {
                        {"BookName", Keyword},
                        {"XKId", SelectXK==null?"":SelectXK.ToString()},
                        {"XueDuanId",SelectXD==null?"": SelectXD.ToString()},
                        {"LaiYuanId",SelectLY ==null?"": SelectLY.ToString()},
                        {"SX","0" },
                        {"OrderBy", "FromLantevanCenter desc" },
                        {"pageSize", PAGESIZE.ToString()},
                        {"PageNum", this.CurPageNum.ToString()},
                        {"InUse","1" }
                    };
        }

    }
}
