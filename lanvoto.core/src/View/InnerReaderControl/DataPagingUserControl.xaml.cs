using System;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.core.View.InnerReaderControl
{
    /// <summary>
    /// 分页：上一页/下一页，翻页时以新页码（从1开始）触发 _btnGo_Click
    /// </summary>
    public partial class DataPagingUserControl : UserControl
    {
        public event Action<int> _btnGo_Click;

        private int mTotalPages;
        private int mTotalCount;
        private int mCurrentPage = 1;

        public DataPagingUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 生成页码，回到第一页
        /// </summary>
        public void CreatePageNumbers(int totalPages, int totalCount)
        {
            mTotalPages = totalPages;
            mTotalCount = totalCount;
            mCurrentPage = 1;
            ShowPage();
        }

        /// <summary>
        /// 跳到某页（超出范围时取最近的一页）
        /// </summary>
        public void GoToPage(int page)
        {
            mCurrentPage = Math.Max(1, Math.Min(page, mTotalPages));
            ShowPage();
            _btnGo_Click?.Invoke(mCurrentPage);
        }

        private void ShowPage()
        {
            txtPage.Text = string.Format("{0}/{1}（共{2}条）", mCurrentPage, mTotalPages, mTotalCount);
            btnPrev.IsEnabled = mCurrentPage > 1;
            btnNext.IsEnabled = mCurrentPage < mTotalPages;
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(mCurrentPage - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            GoToPage(mCurrentPage + 1);
        }
    }
}
