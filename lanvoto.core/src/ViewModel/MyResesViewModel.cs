using SELMELIO.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace lanvoto.core.ViewModel
{
    /// <summary>
    /// 我的资源列表分页
    /// </summary>
    public class MyResesViewModel : BaseModel
    {
        private List<UserResourceModel> mAllReses = new List<UserResourceModel>();
        private ObservableCollection<UserResourceModel> mPagedCollection = new ObservableCollection<UserResourceModel>();
        private int mCurrIndex = 1;

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalCount
        {
            get { return mAllReses.Count; }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPages
        {
            get { return (TotalCount + PageSize - 1) / PageSize; }
        }

        /// <summary>
        /// 当前页码（从1开始）；设置时取出该页数据
        /// </summary>
        public int CurrIndex
        {
            get { return mCurrIndex; }
            set
            {
                mCurrIndex = Math.Max(1, Math.Min(value, TotalPages));
                PagedCollection = new ObservableCollection<UserResourceModel>(mAllReses.Skip((mCurrIndex - 1) * PageSize).Take(PageSize));
                RaisePropertyChanged("CurrIndex");
            }
        }

        /// <summary>
        /// 当前页数据
        /// </summary>
        public ObservableCollection<UserResourceModel> PagedCollection
        {
            get { return mPagedCollection; }
            set
            {
                mPagedCollection = value;
                RaisePropertyChanged("PagedCollection");
            }
        }

        /// <summary>
        /// 勾选的资源
        /// </summary>
        public List<UserResourceModel> CheckedUserResources
        {
            get { return mAllReses.FindAll(o => o.IsChecked); }
        }

        /// <summary>
        /// 设置数据并回到第一页
        /// </summary>
        public void SetData(List<UserResourceModel> lstUserRes)
        {
            mAllReses = lstUserRes ?? new List<UserResourceModel>();
            CurrIndex = 1;
            RaisePropertyChanged("TotalCount");
            RaisePropertyChanged("TotalPages");
        }

        /// <summary>
        /// 类型筛选：只留下所属教材在 bookIds 中的资源；bookIds 为 null 时（"全部"）不筛选
        /// </summary>
        public static List<UserResourceModel> FilterByBooks(List<UserResourceModel> lstUserRes, ICollection<string> bookIds)
        {
            return bookIds == null ? lstUserRes : lstUserRes.FindAll(o => bookIds.Contains(o.bookId));
        }
    }
}
