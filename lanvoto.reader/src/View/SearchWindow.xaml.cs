/*
 * Runs a popup window for text search results whose state lives in a TextSearchViewModel: keyword,
 * result pages, counts and sort flags. The window holds no search logic itself. It raises
 * ExecuteSearch with the view model for an outside handler to fill, and Navigate with the clicked
 * result, after which it hides. Paging works by two callbacks wired on Loaded: the paging control
 * reports page changes to ChangePage, and the view model pushes totals back through SetPagingData.
 * Keyword highlighting is done on LayoutUpdated and guarded by IsUpdateHighLight, which a sort
 * change clears so the refreshed rows are highlighted again. A static field holds the single
 * shared instance.
 */
using SELMELIO.DataAnalytics;
using SELMELIO.Logs;
using SELMELIO.LocalDB;
using SELMELIO.Utilities;
using lanvoto.reader.ViewModel;
using lanvoto.reader.View.UserControls;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace lanvoto.reader.View
{
    /// <summary>
    /// SearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SearchWindow : Window
    {
        /// <summary>
        /// Created lazily by SingleInstance and never cleared in this class.
        /// </summary>
        private static SearchWindow mSearchWindow;
        public event TextSearchClickEventHandler TextSearchClicked;
        public event ExecuteSearchEventHandler ExecuteSearch;
        public event NavigateEventHandler Navigate;

        private TextSearchViewModel mTextSearchViewModel = new TextSearchViewModel();
        /// <summary>
        /// Foreground applied to each keyword match in the result rows.
        /// </summary>
        private SolidColorBrush highightBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF57BB7E"));
        public SearchWindow()
        {
            InitializeComponent();
            DataContext = mTextSearchViewModel;
            this.Loaded += SearchWindow_Loaded;
        }

        private void SearchWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Wired on Loaded, so paging callbacks are not connected before the window has been
            // loaded.
            ucPagingControl.PageIndexChanngedCallBack = ChangePage;
            mTextSearchViewModel.SetPagingControlCallBack = SetPagingData;
            InitSort();
        }

        public static SearchWindow SingleInstance()
        {
            if (mSearchWindow == null)
            {
                mSearchWindow = new SearchWindow();
            }
            return mSearchWindow;
        }

        /// <summary>
        /// Checks the static instance rather than this object, then queues Clear on the UI thread
        /// from a background task.
        /// </summary>
        public void ClearSearchWindow()
        {
            if (mSearchWindow == null)
            {
                return;
            }

            Task.Factory.StartNew(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    mTextSearchViewModel.Clear();
                }));
            });

        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Counters are reset before ExecuteSearch is raised, so the handler fills results
            // starting from page 1.
            mTextSearchViewModel.ResultCount = 0;
            mTextSearchViewModel.CurPageNum = 1;
            mTextSearchViewModel.TotlePage = 0;
            ExecuteSearch?.Invoke(mTextSearchViewModel);
            mTextSearchViewModel.SearchTitleVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles clicks on either a Grid or a TextBlock. A Grid whose DataContext is null or a
        /// string is ignored. A TextBlock's DataContext is cast directly, so it must be a
        /// PDFTextSearchResult or null. Any other sender type leaves model null and does nothing.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PDFTextSearchResult model = null;
            if (sender is Grid)
            {
                Grid gd = sender as Grid;
                if (gd.DataContext == null || gd.DataContext is string)
                {
                    return;
                }
                model = (PDFTextSearchResult)gd.DataContext;
            }
            else if (sender is TextBlock)
            {
                model = (PDFTextSearchResult)(sender as TextBlock).DataContext;
            }

            if (model != null)
            {
                Navigate?.Invoke(model);

                this.Visibility = Visibility.Collapsed;
            }
        }

        private void tb_keyword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Passes null event args, which btnSearch_Click does not read. Marking the key
                // handled stops Enter from going on to other handlers.
                btnSearch_Click(sender, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds each TextBlock's inlines, with matches coloured. The escaped keyword is wrapped
        /// in a capture group so that Regex.Split keeps the matches as tokens. Example: keyword
        /// "ab" and text "xABy" split into "x", "AB", "y", and only "AB" becomes a coloured Run
        /// because matching ignores case. Blank text, one icon glyph and any TextBlock with a Tag
        /// are skipped.
        /// </summary>
        private void HighlighterKeyWords(string keyWords, DependencyObject depObj)
        {
            if (string.IsNullOrEmpty(keyWords))
            {
                return;
            }

            var patten = $"({Regex.Escape(keyWords)})";
            Regex reg = new Regex(patten, RegexOptions.IgnoreCase);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var item in FindVisualChildren<TextBlock>(depObj))
                {
                    if (string.IsNullOrEmpty(item.Text) ||
                    string.IsNullOrWhiteSpace(item.Text) ||
                    string.IsNullOrEmpty(item.Text.Trim()) ||
                    item.Text == "\ue62d")
                    {
                        continue;
                    }

                    if (item.Tag != null)
                    {
                        continue;
                    }

                    var tokens = reg.Split(item.Text);
                    item.Inlines.Clear();
                    foreach (var item2 in tokens)
                    {
                        if (reg.Match(item2).Success)
                        {
                            Run run = new Run(item2);
                            run.Foreground = highightBrush;
                            item.Inlines.Add(run);
                        }
                        else
                        {
                            item.Inlines.Add(item2);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Depth-first and lazy: each matching child is yielded before its own descendants. A null
        /// root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private void HighlighterKeyWords()
        {
            HighlighterKeyWords(tb_keyword.Text, datagridLst);
        }

        public void ChangePage(int nPagNum)
        {
            mTextSearchViewModel.CurPageNum = nPagNum;
            mTextSearchViewModel.RefreshDisplayUserRes();
        }

        /// <summary>
        /// Uses synchronous Invoke, so the view model may call this from any thread and the control
        /// is updated before the call returns.
        /// </summary>
        public void SetPagingData(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                ucPagingControl.TotalPages = mTextSearchViewModel.TotlePage;
                ucPagingControl.CurrentPage = mTextSearchViewModel.CurPageNum;
                ucPagingControl.SetbuttonColor();
            }));
        }

        /// <summary>
        /// Cycles the title sort: none goes to ascending, ascending to descending, and descending
        /// back to ascending. The old flags are read before InitSort clears all four, so the
        /// position column's sort is cleared too and only one flag stays set.
        /// </summary>
        private void gridSortTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool titleAsc = mTextSearchViewModel.TitleSortAsc;
            bool titleDesc = mTextSearchViewModel.TitleSortDesc;

            InitSort();
            if (titleAsc == true)
            {
                mTextSearchViewModel.TitleSortDesc = true;
            }
            else if (titleDesc == true)
            {
                mTextSearchViewModel.TitleSortAsc = true;
            }
            else
            {
                mTextSearchViewModel.TitleSortAsc = true;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Same cycle as the title column, applied to the position sort flags.
        /// </summary>
        private void gridPos_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool posAsc = mTextSearchViewModel.PosSortAsc;
            bool posDesc = mTextSearchViewModel.PosSortDesc;

            InitSort();
            if (posAsc == true)
            {
                mTextSearchViewModel.PosSortDesc = true;
            }
            else if (posDesc == true)
            {
                mTextSearchViewModel.PosSortAsc = true;
            }
            else
            {
                mTextSearchViewModel.PosSortAsc = true;

            }

            e.Handled = true;
        }

        private void rabtnSort_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new sort order starts again from page 1. Clearing IsUpdateHighLight makes the
                // next layout pass re-highlight the refreshed rows.
                mTextSearchViewModel.CurPageNum = 1;
                mTextSearchViewModel.TotlePage = 0;

                mTextSearchViewModel.RefreshDisplayUserRes();
                mTextSearchViewModel.IsUpdateHighLight = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("搜索结果排序失败。" + ex.ToString());
            }
        }

        private void InitSort()
        {
            mTextSearchViewModel.TitleSortAsc = false;
            mTextSearchViewModel.TitleSortDesc = false;
            mTextSearchViewModel.PosSortAsc = false;
            mTextSearchViewModel.PosSortDesc = false;
        }

        private void datagridLst_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires very often. The flag limits highlighting to one pass until a
            // sort change clears it again.
            if (mTextSearchViewModel.IsUpdateHighLight == false)//防止高亮一直轮询
            {
                HighlighterKeyWords();
                mTextSearchViewModel.IsUpdateHighLight = true;
            }
        }
    }
}
