/*
 * Holds one user's finished downloads as an observable list of export rows, tracks how many rows
 * are checked and their total size, and runs an export through the SDK. InitData must run first to
 * fill the list; SetSelectInfo then totals whatever rows are checked at that moment. Any progress
 * and cancel callbacks should be assigned before ExportBook, because it passes whichever delegates
 * these properties hold when it is called.
 */
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using lanvoto.sdkContext;
using lanvoto.transfer.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Collections.Generic;

namespace IxneRix
{
    /// <summary>
    /// 已下载书籍列表
    /// </summary>
    public class ExportBookViewModel : BaseModel
    {
        #region properties

        /// <summary>
        /// 已下载书籍列表
        /// </summary>
        private ObservableCollection<ExportBookModel> mTextbookList = new ObservableCollection<ExportBookModel>();

        public ObservableCollection<ExportBookModel> TextbookList
        {
            get { return mTextbookList; }
            set
            {
                mTextbookList = value;
                OnPropertyChanged(() => this.TextbookList);
            }
        }

        /// <summary>
        /// 已选书籍数量
        /// </summary>
        private int mCheckCount = 0;

        public int CheckedCount
        {
            get { return mCheckCount; }
            set
            {
                mCheckCount = value;
                OnPropertyChanged(() => this.CheckedCount);
            }
        }

        private double mCheckedSumSize = 0;

        /// <summary>
        /// 已选书籍大小
        /// </summary>
        public double CheckedSumSize
        {
            get { return mCheckedSumSize; }
            set
            {
                mCheckedSumSize = value;
                OnPropertyChanged(() => this.CheckedSumSize);
            }
        }

        /// <summary>
        /// 取消导出回调方法
        /// </summary>
        public CancelExportBook CancelExportBookCallback { get; set; }

        /// <summary>
        /// 进度回调方法
        /// </summary>
        public SetProcess SetProcessCallback { get; set; }
        #endregion
        #region public

        /// <summary>
        /// 初始化已下载书籍数据
        /// </summary>
        /// <param name="userId">当前登录用户Id</param>
        public void InitData(string userId)
        {
            // The clear happens before the user check, so an empty userId still leaves an empty
            // list.
            this.TextbookList.Clear();
            if (string.IsNullOrEmpty(userId)) return;

            TransferTextBookDataAccess dataAccess = new TransferTextBookDataAccess();
            TransferTextbookModelList tbModelList = dataAccess.GetUserDownloadedFinishTextbooks(userId);
            if (tbModelList == null) return;

            // Sizes are rewritten on the source items before they are copied, so each row's
            // SumSize is the SDK's export size rather than the stored download size.
            this.SetExportTbSumSize(tbModelList, userId);
            foreach (var item in tbModelList)
            {
                // BeginInvoke only queues the add on the UI thread, so InitData can return before
                // rows appear. Only ID, Name and SumSize are copied, so every new row starts with
                // IsChecked at its default.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var model = new ExportBookModel()
                    {
                        ID = item.ID,
                        Name = item.Name,
                        SumSize = item.SumSize
                    };
                    this.TextbookList.Add(model);
                }));
            }
        }

        /// <summary>
        /// 给导出library对象的SumSize赋值
        /// </summary>
        /// <param name="enumTbMdls">library对象</param>
        private void SetExportTbSumSize(IEnumerable<TransferTextbookModel> enumTbMdls, string userid)
        {
            // Each item's SumSize is overwritten in place, which is what the copies in InitData
            // rely on.
            foreach (TransferTextbookModel tbMdl in enumTbMdls)
            {
                long exportSize = SDKContext.Instance.GetExportBookSize(tbMdl);
                tbMdl.SumSize = exportSize;
            }
        }

        /// <summary>
        /// 设置选择框
        /// </summary>
        public void SetSelectInfo()
        {
            // Where returns a lazy query, and Count and Sum each enumerate it again. Example:
            // checked rows of size 100 and 250 give CheckedCount 2 and CheckedSumSize 350; no
            // checked rows give 0 and 0.
            var checkedBooks = this.TextbookList.Where(o => o.IsChecked);
            if (checkedBooks == null)
            {
                this.CheckedCount = 0;
                this.CheckedSumSize = 0;
                return;
            }
            this.CheckedCount = checkedBooks.Count();
            this.CheckedSumSize = checkedBooks.Sum(o => o.SumSize);
        }
        #endregion

        #region events

        /// <summary>
        /// 导出书籍
        /// </summary>
        /// <param name="bookModel">书籍元数据</param>
        /// <param name="destPath">导出目录</param>
        /// <returns>导出成功</returns>
        public bool ExportBook(TransferTextbookModel bookModel, string destPath)
        {
            try
            {
                // A null book, an empty ID or an empty destination stops the export before the SDK
                // is called and returns false.
                if (bookModel == null || string.IsNullOrEmpty(bookModel.ID) || string.IsNullOrEmpty(destPath))
                {
                    LogHelper.Instance.Error("导出书籍失败：书籍号为空！");
                    return false;
                }
                // The SDK result is returned unchanged as the success flag.
                var ret = SDKContext.Instance.ExportBook(bookModel, destPath, SetProcessCallback, CancelExportBookCallback);
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text and turned into false, so callers
                // only ever see a boolean.
                LogHelper.Instance.Error("导出书籍失败：" + ex.ToString());
                return false;
            }
        }
        #endregion
    }
}
