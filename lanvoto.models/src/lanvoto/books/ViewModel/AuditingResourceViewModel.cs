/*
 * Holds the paging, sorting and result state for a list of auditing resources: the current page,
 * the total page count, a fixed page size, paired ascending and descending flags for title, time
 * and size, a no-data flag and the loaded result list. Every property is a plain field read and
 * write, so nothing here keeps the two flags of a pair exclusive or keeps the current page within
 * the total. Callers that change one value must set the related ones themselves.
 */
using SELMELIO.Models;
using System;
using System.Collections.Generic;
namespace lanvoto.books.ViewModel
{
    public class AuditingResourceViewModel : SELMELIO.Models.BaseModel
    {
        /// <summary>
        /// The two flags in each sort pair are stored independently, so both can be true or both
        /// false at once.
        /// </summary>
        private bool mTitleSortAsc;
        public bool TitleSortAsc
        {
            get { return this.mTitleSortAsc; }
            set { this.mTitleSortAsc = value; }
        }

        private bool mTitleSortDesc;
        public bool TitleSortDesc
        {
            get { return this.mTitleSortDesc; }
            set { this.mTitleSortDesc = value; }
        }

        /// <summary>
        /// Defaults to 0 and is never clamped, so a value of 0 or one past TotlePage is kept as
        /// given.
        /// </summary>
        private int mCurPageNum;
        public int CurPageNum
        {
            get { return this.mCurPageNum; }
            set { this.mCurPageNum = value; }
        }
        /// <summary>
        /// Static and readonly, so every instance shares the same 20, and it cannot change after
        /// the type is initialized.
        /// </summary>
        public static readonly int PAGESIZE = 20;

        private int mTotlePage;
        public int TotlePage
        {
            get { return mTotlePage; }
            set { this.mTotlePage = value; }
        }




        private bool mShowNoDataMessage;

        public bool ShowNoDataMessage
        {
            get { return mShowNoDataMessage; }
            set { this.mShowNoDataMessage = value; }
        }

        /// <summary>
        /// Null until assigned. The class only stores the delegate, so invoking it, and checking it
        /// for null first, is up to the code that reads it.
        /// </summary>
        private Action mSetPagingControlCallBack;
        /// <summary>
        /// 通知底部组件重新设置相关参数，用来初始化页码
        /// </summary>
        public Action SetPagingControlCallBack
        {
            get { return this.mSetPagingControlCallBack; }
            set { this.mSetPagingControlCallBack = value; }
        }

        #region 排序属性
        private bool mTimeSortAsc;

        public bool TimeSortAsc
        {
            get { return this.mTimeSortAsc; }
            set { this.mTimeSortAsc = value; }
        }

        private bool mTimeSortDesc;

        public bool TimeSortDesc
        {
            get { return this.mTimeSortDesc; }
            set { this.mTimeSortDesc = value; }
        }
        private bool mSizeSortAsc;

        public bool SizeSortAsc
        {
            get { return this.mSizeSortAsc; }
            set { this.mSizeSortAsc = value; }
        }

        private bool mSizeSortDesc;

        public bool SizeSortDesc
        {
            get { return this.mSizeSortDesc; }
            set { this.mSizeSortDesc = value; }
        }

        #endregion




        /// <summary>
        /// Null until assigned. The setter keeps the given list reference as it is, so later
        /// changes to that list show through this property.
        /// </summary>
        private List<AuditModelList> mAuditModelList;

        public List<AuditModelList> AuditModelList
        {
            get { return this.mAuditModelList; }
            set { 
                
                this.mAuditModelList = value;
               
            }
        }
    }
}
