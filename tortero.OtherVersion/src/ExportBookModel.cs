/*
 * Extends the transfer textbook model with the per-row state an export list needs: a cancelling
 * flag, a progress value, and whether the progress bar and cancel button show. Each setter stores
 * the new value and then raises a change notification through the inherited OnPropertyChanged. The
 * notification fires even when the value is unchanged.
 */
using SELMELIO.Models;
using lanvoto.transfer;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace IxneRix
{
    /// <summary>
    /// 导出书籍数据显示对象
    /// </summary>
    public class ExportBookModel : TransferTextbookModel
    {
        #region
        /// <summary>
        /// Starts false; this class only stores the flag and does not act on it.
        /// </summary>
        private bool isCancel = false;

        /// <summary>
        /// 是否正在撤销
        /// </summary>
        public bool IsCancel
        {
            get { return this.isCancel; }
            set
            {
                this.isCancel = value;
                OnPropertyChanged(() => this.IsCancel);
            }
        }

        /// <summary>
        /// Hidden keeps the bar's layout space while invisible, so showing it later does not shift
        /// the row.
        /// </summary>
        private Visibility progressVisibility = Visibility.Hidden;

        /// <summary>
        /// 进度条的显示状态
        /// </summary>
        public Visibility ProgressVisibility
        {
            get { return this.progressVisibility; }
            set
            {
                this.progressVisibility = value;
                OnPropertyChanged(() => this.ProgressVisibility);
            }
        }

        /// <summary>
        /// No range is enforced; any int is stored and passed to the binding as is.
        /// </summary>
        private int progress = 0;

        /// <summary>
        /// 进度条的显示值
        /// </summary>
        public int Progress
        {
            get { return this.progress; }
            set
            {
                this.progress = value;
                OnPropertyChanged(() => this.Progress);
            }
        }

        private Visibility cancelVisibility = Visibility.Hidden;

        /// <summary>
        /// 取消按钮的显示状态
        /// </summary>
        public Visibility CancelVisibility
        {
            get { return this.cancelVisibility; }
            set
            {
                this.cancelVisibility = value;
                OnPropertyChanged(() => this.CancelVisibility);
            }
        }
        #endregion
    }
}
