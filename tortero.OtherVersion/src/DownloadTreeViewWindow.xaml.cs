/*
 * Loads one book's chapter list into a draggable window, marks the chapters this user has already
 * transferred, and blocks downloading when permission is denied. When the window loads,
 * InitDataAsync runs on a background task. It first checks permission, then fetches the chapter
 * list over HTTP, then sets each chapter's checked state from the local transfer records. Back on
 * the UI thread, the list is stored in ChaptersTree and handed to the tree control, and the
 * download handler is attached only when permission was granted. Referer and GetBookAuth must be
 * set before the window loads, because InitDataAsync reads them then.
 */
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;
using SELMELIO.Threading;
using SELMELIO.Windows;
using lanvoto.books;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IxneRix
{
    /// <summary>
    /// 章节选择页面
    /// </summary>
    public partial class DownloadTreeViewWindow : Window
    {
        #region properties

        private string mTbId;

        /// <summary>
        /// A value of 0 makes download permission depend on GetBookAuth, and any other value grants
        /// it without a check.
        /// </summary>
        internal int Referer { get; set; }

        /// <summary>
        /// Called on a background thread with the book ID and the logged-in user ID. If it is null
        /// while Referer is 0, permission is granted.
        /// </summary>
        internal Func<string, string, bool> GetBookAuth { get; set; }

        /// <summary>
        /// 章节树
        /// </summary>
        public ChaptersModelList ChaptersTree { get; set; }
        #endregion

        #region construct

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="tbId">书籍ID</param>
        public DownloadTreeViewWindow(string tbId)
        {
            this.InitializeComponent();
            mTbId = tbId;
        }

        public string TbId
        {
            get { return mTbId; }
        }
        #endregion

        #region events
        /// <summary>
        /// 拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Download and cancel both only close the window, and ChaptersTree still holds the
            // loaded list afterwards.
            Close();
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Detaches the handler attached in Window_Loaded, so the control keeps no reference to
            // this window.
            this.mTbChaptersTree.BtnDownloadClick -= btnDownload_Click;
            base.OnClosing(e);
        }

        /// <summary>
        /// 加载章节数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The await resumes on the UI thread, so the control calls below can touch WPF
                // elements.
                var result = await InitDataAsync(this.mTbId);
                var enable = result.Item1;
                ChaptersModelList retChapters = result.Item2;
                this.ChaptersTree = retChapters;
                // The tree is filled even when permission is denied; in that case it gets an empty
                // list.
                this.mTbChaptersTree.InitData(mTbId, retChapters);
                this.mTbChaptersTree.SetEnableState(retChapters);
                this.mTbChaptersTree.CalculateSelectitem();

                // The mask is hidden before the permission message, so the empty, disabled tree
                // shows behind the box.
                this.mDownloadLoadingMask.Visibility = Visibility.Hidden;

                if (!enable)
                {
                    CustomMessageBox.Info("抱歉，您没有该书籍的下载权限!", "确定", "", null);
                    this.mTbChaptersTree.IsEnabled = false;
                    return;
                }
                // Removing before adding keeps exactly one subscription if Loaded runs more than
                // once.
                this.mTbChaptersTree.BtnDownloadClick -= this.btnDownload_Click;
                this.mTbChaptersTree.BtnDownloadClick += this.btnDownload_Click;
            }
            catch (Exception err)
            {
                LogHelper.Instance.Error(err);
                // Every failure ends here, including network or parse errors rethrown by
                // GetChaptersData, and the window then closes.
                CustomMessageBox.Info("章节列表获取失败，请稍后尝试!", "确定", "", null);
                this.Close();
            }
        }

        private async Task<Tuple<bool, ChaptersModelList>> InitDataAsync(string tbid)
        {
            // The lambda reassigns this in both branches, so this initial value is never returned.
            Tuple<bool, ChaptersModelList> result = Tuple.Create(true, new ChaptersModelList());
            await TaskEx.Run(() =>
           {
               bool enable = false;
               var retChapters = new ChaptersModelList();
               if (this.Referer == 0)
               {
                   if (this.GetBookAuth != null)
                   {
                       enable = this.GetBookAuth(tbid, CommonParamter.Instance.LoginUserId);
                   }
                   else
                   {
                       enable = true;
                   }
               }
               else
               {
                   enable = true;
               }

               if (enable == false)
               {
                   result = Tuple.Create(enable, retChapters);
               }
               else
               {
                   // retChapters was just created empty, so this branch always fetches from the
                   // server, and a null response becomes an empty list.
                   if (retChapters == null || retChapters.Count == 0)
                   {
                       retChapters = GetChaptersData(tbid) ?? new ChaptersModelList();
                   }
                   this.SetChapterState(retChapters, tbid);
                   result = Tuple.Create(enable, retChapters);
               }
           });

            return result;
        }

        /// <summary>
        /// 获取资源列表数据
        /// </summary>
        /// <param name="bookId"></param>
        /// <returns></returns>
        private ChaptersModelList GetChaptersData(string bookId)
        {
            try
            {
                string path = string.Format("textbook/clist.json?ids={0}", bookId);
                string result = WebRequestHelper.HttpGetRequest(path, 5000, 1, true);
                ChaptersResultModel chapterdata = JsonHelper.Instance.JsonsDeserialize<ChaptersResultModel>(result);
                // Only a Result of "110" counts as success; any other code, or a response that
                // deserializes to null, falls through to return null.
                if (chapterdata != null && chapterdata.Result == "110")
                {
                    return chapterdata.Chapterlist;
                }
            }
            catch (Exception err)
            {
                LogHelper.Instance.Error(string.Format("章节选择页面中获取章节信息失败.[Reason:{0}]", err));
                // The exception is rethrown after logging, so the failure reaches Window_Loaded's
                // catch, which informs the user and closes the window.
                throw;
            }
            return null;
        }

        /// <summary>
        /// 设置章节状态（是否已选中）
        /// </summary>
        /// <param name="treeChapters"></param>
        /// <param name="strTBId"></param>
        public void SetChapterState(ChaptersModelList treeChapters, string strTBId)
        {
            if (treeChapters == null) return;
            //获取当前登录用户ID
            string LoginUserId = CommonParamter.Instance.LoginUserId;
            TransferChaptersDataAccess dataAccess = new TransferChaptersDataAccess();
            TransferChapterModelList hasTransedChapters = dataAccess.GetTransedChapters(LoginUserId, strTBId);
            // When there are no transfer records, the chapters keep whatever IsChecked values they
            // already had.
            if (hasTransedChapters == null) return;
            foreach (var chapterMdl in treeChapters)
            {
                // A chapter is checked exactly when some transferred record has a matching
                // ChapterId. For example, records for IDs 3 and 7 check those two chapters and
                // clear all the others.
                chapterMdl.IsChecked = hasTransedChapters.Any(a => a.ChapterId == chapterMdl.ID);
            }
        }
        #endregion
    }
}
