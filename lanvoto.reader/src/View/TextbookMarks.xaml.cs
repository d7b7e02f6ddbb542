/*
 * Shows a book's bookmarks in a DataGrid, lets the user name, delete or open them, and hands the
 * chosen page back through GotoPagePageCallBack. On load it creates a TextbookMarkViewModel, binds
 * it as DataContext, gives it the BookMarkParamter from the constructor and calls Init. When
 * CurPageExist is false, it selects the first unnamed row and focuses that row's txtBookmark box
 * so a name can be typed. Edits are saved from the text box's LostFocus handler. FindCellControl,
 * GetCell, GetRow and GetVisualChild walk the grid's generated containers to reach a control
 * inside a cell.
 */
using SELMELIO.Controls;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.reader.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace lanvoto.reader.View
{
    /// <summary>
    /// TextbookMarks.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookMarks : lanvoto.utility.View.SDKBaseWindow
    {
        /// <summary>
        /// Set by the caller and invoked with the bookmark's PageNum from GotoPage; if it is left
        /// null, GotoPage still returns true and the window closes without navigating.
        /// </summary>
        public GotoPage GotoPagePageCallBack { get; set; }

        /// <summary>
        /// Kept from the constructor until Window_Loaded hands it to the view model; its BookID is
        /// also what btnDel_Click passes to DelBookMark.
        /// </summary>
        private BookMarkParamter mBookMarkParamter;
        /// <summary>
        /// Created only in Window_Loaded; the edit, save and delete handlers use it without a null
        /// check, so they rely on the window having loaded.
        /// </summary>
        private TextbookMarkViewModel mBookmarkVM;

        public TextbookMarks(BookMarkParamter bookmarkParamter)
        {
            InitializeComponent();
            mBookMarkParamter = bookmarkParamter;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                mBookmarkVM = new TextbookMarkViewModel();
                this.DataContext = mBookmarkVM;
                mBookmarkVM.BookmarkInfo = mBookMarkParamter;
                mBookmarkVM.Init();
                if (!mBookmarkVM.CurPageExist)
                {
                    //查找当前没有书签的页
                    int nCurPageIndex = -1;
                    // Picks the first row whose MarkName is null or empty: names "Ch1", "", "Ch3"
                    // give index 1. If every row is named, the index stays -1 and nothing is
                    // selected or focused.
                    for (int i = 0; i < mBookmarkVM.LstBookMark.Count; i++)
                    {
                        if (string.IsNullOrEmpty(mBookmarkVM.LstBookMark[i].MarkName))
                        {
                            nCurPageIndex = i;
                            break;
                        }
                    }

                    if (nCurPageIndex >= 0)
                    {
                        dgBookmark.Focus();
                        // The selection must be made before the cell lookup, because
                        // FindCellControl works from SelectedIndex; GetRow forces layout if that
                        // row's container is not generated yet.
                        dgBookmark.ItemsSource = mBookmarkVM.LstBookMark;
                        dgBookmark.SelectedIndex = nCurPageIndex;
                        TextBox bookMarkItem = FindCellControl<TextBox>(dgBookmark.SelectedIndex, 0, "txtBookmark");
                        if (bookMarkItem != null)
                        {
                            bookMarkItem.Focus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Reveals the name box in column 0 of the selected row and selects its text. With no
        /// selection SelectedIndex is -1, FindCellControl returns null and the click does nothing.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox bookMarkItem = FindCellControl<TextBox>(dgBookmark.SelectedIndex, 0, "txtBookmark");
                if (bookMarkItem == null)
                {
                    return;
                }
                bookMarkItem.Visibility = Visibility.Visible;
                bookMarkItem.Focus();
                bookMarkItem.SelectAll();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Saving happens here, when the name box loses focus. Blank or whitespace-only text saves
        /// nothing and leaves the box visible. The bookmark is the DataContext of the DataGridCell
        /// enclosing the event source; it gets the current time as LastModifyTime, the box is
        /// collapsed, and then SaveBookmark is called.
        /// </summary>
        private void txtBookmark_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null || string.IsNullOrWhiteSpace(tb.Text))
            {
                return;
            }
            var dataGridCell = (VisualHelper.VisualUpwardSearch<DataGridCell>(e.OriginalSource as DependencyObject) as DataGridCell);
            var bkInfo = dataGridCell.DataContext as BookMarkModel;
            if (bkInfo == null)
            {
                return;
            }
            bkInfo.LastModifyTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            tb.Visibility = Visibility.Collapsed;
            mBookmarkVM.SaveBookmark(bkInfo);
        }

        /// <summary>
        /// Needs a selected bookmark that is still in LstBookMark and a confirmed prompt.
        /// DelBookMark is given only the book ID. Any exception shows a failure message and is
        /// logged.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mBookmarkVM.SelectBookmark == null || !mBookmarkVM.LstBookMark.Contains(mBookmarkVM.SelectBookmark))
                {
                    return;
                }
                if (!CustomMessageBox.Question("确定删除书签吗?", "确定", "取消", this, WindowStartupLocation.CenterOwner))
                {
                    return;
                }
                mBookmarkVM.DelBookMark(mBookMarkParamter.BookID);
            }
            catch (Exception ex)
            {
                CustomMessageBox.Info("书签删除失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void lblBookmark_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The clicked bookmark is found by walking up from the click source to its
                // DataGridCell and reading that cell's DataContext.
                var dataGridCell = (VisualHelper.VisualUpwardSearch<DataGridCell>(e.OriginalSource as DependencyObject) as DataGridCell);
                var bkInfo = dataGridCell.DataContext as BookMarkModel;
                if (GotoPage(bkInfo))
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        #region 跳转到书签页
        /// <summary>
        /// Returns false for a null bookmark or one missing TbID, FileName or MarkName, such as an
        /// unnamed row, so the window stays open. Otherwise it invokes the callback if one is set
        /// and returns true.
        /// </summary>
        private bool GotoPage(BookMarkModel bkInfo)
        {
            if (bkInfo == null || string.IsNullOrEmpty(bkInfo.TbID) || string.IsNullOrEmpty(bkInfo.FileName) || string.IsNullOrEmpty(bkInfo.MarkName))
            {
                return false;
            }
            if (GotoPagePageCallBack != null)
            {
                GotoPagePageCallBack(bkInfo.PageNum);
            }
            return true;
        }
        #endregion

        #region 查找单元格里的控件
        /// <summary>
        /// Returns null when either index is -1, which is the case when nothing is selected.
        /// Otherwise it finds the cell and returns the first visual descendant of type T with the
        /// given name.
        /// </summary>
        private T FindCellControl<T>(int nRowIndex, int nColIndex, string name) where T : Visual
        {
            if (nRowIndex == -1 || nColIndex == -1)
            {
                return null;
            }
            DataGridCell bookmarkCell = GetCell(dgBookmark, nRowIndex, nColIndex);
            T bookMarkItem = VisualHelper.FindFirstVisualChild<T>(bookmarkCell, name);
            return bookMarkItem;
        }

        /// <summary>
        /// Gets the row container and then the DataGridCellsPresenter inside it, and asks that
        /// presenter's generator for the column's cell. If the cell is not generated, it scrolls
        /// the cell into view and asks once more. Returns null when no row container can be
        /// produced.
        /// </summary>
        public DataGridCell GetCell(DataGrid datagrid, int rowIndex, int columnIndex)
        {
            DataGridRow rows = GetRow(datagrid, rowIndex);
            if (rows != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rows);
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                if (cell == null)
                {
                    datagrid.ScrollIntoView(datagrid.Items[rowIndex], datagrid.Columns[columnIndex]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// ContainerFromIndex gives null for rows that are not generated yet. Forcing layout and
        /// scrolling the item into view creates the row, and the lookup is retried once; the result
        /// can still be null.
        /// </summary>
        public DataGridRow GetRow(DataGrid datagrid, int rowIndex)
        {
            DataGridRow rows = (DataGridRow)datagrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (rows == null)
            {
                datagrid.UpdateLayout();
                datagrid.ScrollIntoView(datagrid.Items[rowIndex]);
                rows = (DataGridRow)datagrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return rows;
        }

        /// <summary>
        /// Depth-first search that checks children in order and descends into each child before
        /// moving to the next. Returns the first element of type T at any depth, or null if there
        /// is none. The parent itself is never tested.
        /// </summary>
        public T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        #endregion

        #region 快捷键
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape reuses the close handler; passing null is harmless because btnClose_Click
                // ignores its event args.
                btnClose_Click(sender, null);
            }
        }
        #endregion
    }
}
