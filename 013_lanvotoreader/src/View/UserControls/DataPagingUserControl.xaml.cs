using System;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// Previous/next paging; raises PageIndexChanngedCallBack with the new page number (1-based).
    /// </summary>
    public partial class DataPagingUserControl : UserControl
    {
        public Action<int> PageIndexChanngedCallBack { get; set; }

        public int TotalPages { get; set; }

        public int CurrentPage { get; set; }

        /// <summary>
        /// Total pages; setting it refreshes the page text and buttons.
        /// </summary>
        public int nTotalPage
        {
            get { return TotalPages; }
            set { TotalPages = value; SetbuttonColor(); }
        }

        /// <summary>
        /// Current page (1-based); setting it refreshes the page text and buttons.
        /// </summary>
        public int nCurPageIndex
        {
            get { return CurrentPage; }
            set { CurrentPage = value; SetbuttonColor(); }
        }

        /// <summary>
        /// Page-number strip settings; this control shows only "current/total", so MaxPageCount is only kept.
        /// </summary>
        public PageIndexSettings ucPageIndex { get; } = new PageIndexSettings();

        public DataPagingUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the current page and enables the buttons that lead to an existing page.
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
