/*
 * Loads one book's chapter list for a download-selection window and holds the view models for
 * exporting downloaded books. When the window loads, Window_Loaded awaits InitDataAsync, which
 * runs on a worker thread: it checks download permission, fetches the chapters over HTTP in
 * GetChaptersData, then marks chapters already transferred for the user through SetChapterState.
 * Back on the UI thread the chapters go to the tree control, and only a permitted user gets the
 * download handler attached. ExportBookViewModel fills its list with the user's finished
 * downloads, sized by the SDK, tracks the checked count and total size, and passes exports to the
 * SDK with its two callbacks.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.sdkContext;
using lanvoto.transfer.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxneRix
{
    /// <summary>
    /// DownloadTreeViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadTreeViewWindow : Window
    {
        #region private Fields
        /// <summary>
        /// Book id from the constructor, exposed read-only through TbId and used for every load in
        /// this window.
        /// </summary>
        private string mTbId;
        #endregion

        #region public Property
        /// <summary>
        /// Stays null until Window_Loaded receives data; when permission is denied it is still
        /// assigned, holding an empty list.
        /// </summary>
        public ChaptersModelList ChaptersTree { get; set; }

        public string TbId
        {
            get { return mTbId; }
        }
        #endregion

        #region 输入参数
        /// <summary>
        /// Only when this is 0 is GetBookAuth consulted; any other value grants permission
        /// outright.
        /// </summary>
        internal int Referer { get; set; }

        /// <summary>
        /// Called on a worker thread with the book id and the logged-in user id; a null callback
        /// counts as permission granted.
        /// </summary>
        internal Func<string, string, bool> GetBookAuth { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tbId"></param>
        public DownloadTreeViewWindow(string tbId)
        {
            InitializeComponent();
            // Only stores the id; nothing is fetched until the Loaded event fires.
            mTbId = tbId;
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the drag starts only on a left
            // press.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Reached only through the tree control's BtnDownloadClick, which is attached after the
        /// permission check succeeds.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Detaching here keeps the tree control from holding this window after it closes; removing
        /// a handler that was never added does nothing.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            //移除事件绑定
            this.mTbChaptersTree.BtnDownloadClick -= new RoutedEventHandler(this.btnDownload_Click);
            base.OnClosing(e);
        }

        /// <summary>
        /// 窗体Loaded事件处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure while loading, including the exception rethrown by GetChaptersData, is
            // logged and reported, and the window closes.
            try
            {
                //获取数据
                var result = await this.InitDataAsync(mTbId);
                var lstModel = result.Item2;
                //绑定绑定章节信息
                this.ChaptersTree = lstModel;
                this.mTbChaptersTree.InitData(this.mTbId, lstModel);
                this.mTbChaptersTree.SetEnableState(lstModel);
                this.mTbChaptersTree.CalculateSelectitem();
                // The loading mask is hidden before the permission check, so a denied user still
                // sees the empty tree behind the message.
                this.mDownloadLoadingMask.Visibility = System.Windows.Visibility.Collapsed;
                var hasAuth = result.Item1;
                // On denial the tree is disabled and no download handler is attached, so the
                // window can only be closed.
                if (!hasAuth)
                {
                    CustomMessageBox.Info("抱歉，您没有该书籍的下载权限!", "确定", "", null, WindowStartupLocation.CenterScreen);
                    this.mTbChaptersTree.IsEnabled = false;
                    return;
                }
                //在此注册下载按钮的点击事件
                this.mTbChaptersTree.BtnDownloadClick -= new RoutedEventHandler(this.btnDownload_Click);
                this.mTbChaptersTree.BtnDownloadClick += new RoutedEventHandler(this.btnDownload_Click);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                CustomMessageBox.Info("章节列表获取失败，请稍后尝试!", "确定", "", null, WindowStartupLocation.CenterScreen);
                this.Close();
            }
        }

        /// <summary>
        /// 异步获取章节列表数据
        /// </summary>
        /// <param name="tbid">书籍ID</param>
        /// <returns></returns>
        private async Task<Tuple<bool, ChaptersModelList>> InitDataAsync(string tbid)
        {
            // Placeholder; the worker lambda overwrites it on both of its exit paths, and an
            // exception inside it surfaces at the await instead.
            var result = Tuple.Create(true, new ChaptersModelList());
            // The permission callback, HTTP request and database read all run off the UI thread;
            // result is written there and read after the await.
            await TaskEx.Run(() =>
            {
                //此处进行是否有权限体验或者购买
                var hasAuth = false;
                var treeChapters = new ChaptersModelList();
                // For example, Referer 0 with a callback returning false yields (false, empty
                // list), while Referer 2 yields permission regardless of the callback.
                if (this.Referer == 0)
                {
                    if (this.GetBookAuth != null)
                    {
                        hasAuth = this.GetBookAuth(tbid, SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.LoginUserId);
                    }
                    else
                    {
                        hasAuth = true;//兼容性问题
                    }
                }
                else
                {
                    hasAuth = true;//兼容性问题
                }
                if (!hasAuth)
                {
                    result = Tuple.Create(hasAuth, treeChapters);
                    return;
                }
                if (treeChapters == null || treeChapters.Count == 0)
                {
                    // A null from an unexpected server response becomes an empty list, so the
                    // window shows an empty tree rather than an error.
                    treeChapters = this.GetChaptersData(tbid) ?? new ChaptersModelList();
                }
                this.SetChapterState(treeChapters, tbid);
                result = Tuple.Create(hasAuth, treeChapters);

            });
            return result;
        }

        /// <summary>
        /// 获取章节信息
        /// </summary>
        /// <param name="bookId">书籍ID</param>
        /// <returns></returns>
        private ChaptersModelList GetChaptersData(string bookId)
        {

            try
            {
                // A deserialized response whose Result is not "110" is treated as no data and
                // returns null.
                string paramer = SELMELIO.SelvaRa.Common.WebRequestHelper.HttpGetRequest(string.Format("textbook/clist.json?ids={0}", bookId), 5000, 0, true);
                ChaptersResultModel returnMod = JsonHelper.Instance.JsonsDeserialize<ChaptersResultModel>(paramer);
                if (returnMod == null || returnMod.Result != "110")
                {
                    return null;
                }
                return returnMod.Chapterlist;
            }
            catch (Exception ex)
            {
                // The exception is rethrown after logging so that Window_Loaded shows the failure
                // message and closes.
                LogHelper.Instance.Error(string.Format("章节选择页面中获取章节信息失败.[Reason:{0}]", ex));
                throw;
            }
            return null;
        }
        /// <summary>
        /// 初始化章节选中状态
        /// </summary>
        /// <param name="treeChapters"></param>
        /// <param name="strTBId"></param>
        public void SetChapterState(ChaptersModelList treeChapters, string strTBId)
        {
            // A null list or null transfer records leave each chapter's IsChecked exactly as the
            // server sent it.
            if (treeChapters == null)
            {
                return;
            }

            string strLoginUserId = CommonParamter.Instance.LoginUserId;

            TransferChapterModelList chapterMdls = new SELMELIO.Data.TransferChaptersDataAccess().GetTransedChapters(strLoginUserId, strTBId);

            if (chapterMdls == null)
            {
                return;
            }
            foreach (ChaptersModel chapterMdl in treeChapters)
            {
                // A chapter is checked only if its ID appears among the transferred records; with
                // records c1 and c3 and chapters c1, c2 and c3, c2 ends unchecked even if it
                // arrived checked.
                chapterMdl.IsChecked = chapterMdls.Any(a => a.ChapterId == chapterMdl.ID);
            }
        }
    }
    /// <summary>
    /// View model for the export list: it loads the user's finished downloads, totals the checked
    /// items and delegates the export itself to the SDK.
    /// </summary>
    public class ExportBookViewModel : BaseModel
    {
        private ObservableCollection<ExportBookModel> mTextbookList = new ObservableCollection<ExportBookModel>();
        private int mCheckCount;
        private double mCheckedSumSize;

        public ObservableCollection<ExportBookModel> TextbookList
        {
            get => mTextbookList;
            set
            {
                mTextbookList = value; 
                OnPropertyChanged(() => TextbookList);
            }
        }

        public int CheckedCount
        {
            get => mCheckCount;
            set
            {
                mCheckCount = value;
                OnPropertyChanged(() => CheckedCount);
            }
        }

        public double CheckedSumSize
        {
            get => mCheckedSumSize;
            set
            {
                mCheckedSumSize = value;
                OnPropertyChanged(() => CheckedSumSize);
            }
        }

        /// <summary>
        /// Both callbacks are forwarded unchanged to the SDK export call and may be null.
        /// </summary>
        public CancelExportBook CancelExportBookCallback { get; set; }
        public SetProcess SetProcessCallback { get; set; }

        public void InitData(string userId)
        {
            // The list is cleared at once on the caller's thread; an empty user id or a null query
            // result leaves it empty.
            TextbookList.Clear();
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            TransferTextbookModelList textbooks = new SELMELIO.Data.TransferTextBookDataAccess().GetUserDownloadedFinishTextbooks(userId);

            if (textbooks == null)
            {
                return;
            }
            // Sizes are set on the source models first, so every ExportBookModel copies the
            // SDK-reported export size.
            SetExportTbSumSize(textbooks, userId);
            foreach (TransferTextbookModel item in textbooks)
            {
                // Each add is queued with BeginInvoke, so the method returns before the rows
                // appear, and a SetSelectInfo call right after may not count them.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ExportBookModel bookModel = new ExportBookModel
                    {
                        ID = item.ID,
                        Name = item.Name,
                        SumSize = item.SumSize,
                    };
                    TextbookList.Add(bookModel);
                }));
            }
        }

        /// <summary>
        /// Overwrites each model's SumSize with the size the SDK reports for exporting it.
        /// </summary>
        private void SetExportTbSumSize(IEnumerable<TransferTextbookModel> enumTbMdls, string userid)
        {
            foreach (var tbMdl in enumTbMdls)
            {
                var sumSize = SDKContext.Instance.GetExportBookSize(tbMdl);

                tbMdl.SumSize = sumSize;
            }
        }

        /// <summary>
        /// Recomputes from the IsChecked flags; for example, three books with two checked, of sizes
        /// 1.5 and 2.0, give CheckedCount 2 and CheckedSumSize 3.5.
        /// </summary>
        public void SetSelectInfo()
        {
            var checkEnumBooks = TextbookList.Where(o => o.IsChecked);
            if (checkEnumBooks == null)
            {
                CheckedCount = 0;
                CheckedSumSize = 0;
                return;
            }

            CheckedCount = checkEnumBooks.Count();
            CheckedSumSize = checkEnumBooks.Sum(o => o.SumSize);
        }

        /// <summary>
        /// Returns false and logs when the model, its ID or the destination path is empty;
        /// otherwise it returns the SDK's result.
        /// </summary>
        public bool ExportBook(TransferTextbookModel bookModel, string destPath)
        {
            if (bookModel == null || string.IsNullOrEmpty(bookModel.ID) || string.IsNullOrEmpty(destPath))
            {
                LogHelper.Instance.Error("导出书籍失败：书籍号为空！");
                return false;
            }

            return SDKContext.Instance.ExportBook(bookModel, destPath, SetProcessCallback, CancelExportBookCallback);
        }
    }
    /// <summary>
    /// Per-row UI state for the export list; each setter raises change notification, even when the
    /// value is unchanged.
    /// </summary>
    public class ExportBookModel : TransferTextbookModel
    {
        /// <summary>
        /// Rows start unchecked with progress 0, and the progress and cancel elements start
        /// collapsed.
        /// </summary>
        bool isChecked = false;
        bool isCancel = false;
        Visibility progressVisibility = Visibility.Collapsed;
        int progress = 0;
        Visibility cancelVisibility = Visibility.Collapsed;

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        public bool IsCancel
        {
            get => isCancel;
            set
            {
                isCancel = value;
                OnPropertyChanged(() => IsCancel);
            }
        }

        public Visibility ProgressVisibility
        {
            get => progressVisibility;
            set
            {
                progressVisibility = value;
                OnPropertyChanged(() => ProgressVisibility);
            }
        }

        public int Progress
        {
            get => progress;
            set
            {
                progress = value;
                OnPropertyChanged(() => Progress);
            }
        }

        public Visibility CancelVisibility
        {
            get => cancelVisibility;
            set
            {
                cancelVisibility = value;
                OnPropertyChanged(() => CancelVisibility);
            }
        }
    }
}
