/*
 * Raises events for the host instead of searching itself: the top image button raises
 * TextSearchClicked; Enter or the box's template button zeroes the view model's ResultCount and
 * raises ExecuteSearch with it; clicking any text in a result row raises Navigate with that row's
 * PDFTextSearchResult. DataContext must be a TextSearchViewModel or null, since the casts throw
 * otherwise.
 */
using lanvoto.reader.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Utilities;
namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// SearchTextControl.xaml 的交互逻辑
    /// </summary>
    public partial class SearchTextControl : UserControl
    {
        public event TextSearchClickEventHandler TextSearchClicked;
        public event ExecuteSearchEventHandler ExecuteSearch;
        public event NavigateEventHandler Navigate;
        public SearchTextControl()
        {
            InitializeComponent();
        }
        private void Grid_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.searchregiongrid.Visibility == Visibility.Visible)
            {
                this.searchregiongrid.Visibility = Visibility.Visible;
            }
        }
        private void imgSearch_Click(object sender, RoutedEventArgs e)
        {
            if (this.TextSearchClicked != null)
            {
                this.TextSearchClicked(this);
            }

        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            TextSearchViewModel SearchViewModel = (TextSearchViewModel)this.DataContext;
            if (SearchViewModel != null)
            {
                // Zeroed before raising, so the handler starts from a fresh count.
                SearchViewModel.ResultCount = 0;
                if (this.ExecuteSearch != null)
                {
                    this.ExecuteSearch(SearchViewModel);
                }
            }
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press lands on a TextBlock in the row template, so walk up the visual tree to
            // the ListBoxItem holding the result.
            ListBoxItem item = VisualHelper.VisualUpwardSearch<ListBoxItem>(e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                PDFTextSearchResult searcherItem = (PDFTextSearchResult)item.DataContext;
                if (searcherItem != null && this.Navigate != null)
                {
                    this.Navigate(searcherItem);
                }
                // Handled even with no listener, so the ListBoxItem never gets the press and its
                // selection does not change.
                e.Handled = true;
            }
        }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TextSearchViewModel SearchViewModel = (TextSearchViewModel)this.DataContext;
                if (SearchViewModel != null)
                {
                    SearchViewModel.ResultCount = 0;
                    if (this.ExecuteSearch != null)
                    {
                        this.ExecuteSearch(SearchViewModel);
                    }
                }
                // Only Enter is consumed; other keys reach the TextBox as typed.
                e.Handled = true;
            }
        }
    }
}
