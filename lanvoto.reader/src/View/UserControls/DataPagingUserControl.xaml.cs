using System;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 上一页/下一页分页；以新页码(从1开始)触发PageIndexChanngedCallBack
    /// </summary>
    public partial class DataPagingUserControl : UserControl
    {
        public Action<int> PageIndexChanngedCallBack { get; set; }

        public int TotalPages { get; set; }

        public int CurrentPage { get; set; }

        /// <summary>
        /// 总页数，设置时刷新页码文字与按钮
        /// </summary>
        public int nTotalPage
        {
            get { return TotalPages; }
            set { TotalPages = value; SetbuttonColor(); }
        }

        /// <summary>
        /// 当前页(从1开始)，设置时刷新页码文字与按钮
        /// </summary>
        public int nCurPageIndex
        {
            get { return CurrentPage; }
            set { CurrentPage = value; SetbuttonColor(); }
        }

        /// <summary>
        /// 页码条设置；本控件只显示"当前/总数"，MaxPageCount仅保存
        /// </summary>
        public PageIndexSettings ucPageIndex { get; } = new PageIndexSettings();

        public DataPagingUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示当前页，并启用能到达已有页的按钮
        /// </summary>
        public void SetbuttonColor()
        {
            txtPage.Text = string.Format("{0}/{1}", CurrentPage, TotalPages);
            btnPrev.IsEnabled = CurrentPage > 1;
            btnNext.IsEnabled = CurrentPage < TotalPages;
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            GoTo(CurrentPage - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            GoTo(CurrentPage + 1);
        }

        private void GoTo(int page)
        {
            if (page < 1 || page > TotalPages)
            {
                return;
            }
            CurrentPage = page;
            SetbuttonColor();
            PageIndexChanngedCallBack?.Invoke(page);
        }
    }

    public class PageIndexSettings
    {
        public int MaxPageCount { get; set; }
    }
}
