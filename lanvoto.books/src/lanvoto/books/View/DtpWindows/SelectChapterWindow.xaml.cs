/*
 * Lets the user pick chapters of one book, named by the id given to the constructor, from a tree
 * read from that book's toc.json. When the window loads, the table of contents is parsed on a
 * background task, the top-level chapters are bound to the tree view, and the waiting overlay is
 * hidden. Selection flags live on the chapter models themselves: the select-all box sets them, and
 * CalculateSelectitem totals the page counts and PDF sizes of the selected content chapters into
 * SelectCount and SelectedSize. OK hands the book id and the whole tree back through
 * SelectChapterCallBack, and a load failure sends "{-1}" with a null tree through the same
 * callback.
 */
using SELMELIO.Configuration;
using SELMELIO.CalveNix;
using SELMELIO.Models;
using lanvoto.books.Model;
using lanvoto.books.View.DtpViews;
using lanvoto.books.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lanvoto.books.View.DtpWindows
{
    /// <summary>
    /// SelectChapterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectChapterWindow : Window
    {
        /// <summary>
        /// Book id from the constructor; it names the folder holding toc.json and is passed back to
        /// the callback on OK.
        /// </summary>
        string mTbId;
        ChaptersDataAccess mChapterDA;
        /// <summary>
        /// Parsed tree, assigned only after a successful load, so it stays null when loading fails.
        /// </summary>
        private ChaptersModelList mChaptersTree;

        /// <summary>
        /// Bound sum of PageCount over the selected content chapters (a page total, not a chapter
        /// count); starts at 0.
        /// </summary>
        public static readonly DependencyProperty SelectCountProperty =
         DependencyProperty.Register("SelectCount", typeof(int), typeof(SelectChapterWindow), 
             new PropertyMetadata(0));

      
        public int SelectCount
        {
            get
            {
                return (int)GetValue(SelectCountProperty);
            }
            set
            {
                SetValue(SelectCountProperty, value);
            }
        }

        /// <summary>
        /// Display text for the selected size after dividing by 1024 and rounding; empty until the
        /// first calculation.
        /// </summary>
        public static readonly DependencyProperty SelectedSizeProperty =
          DependencyProperty.Register("SelectedSize", typeof(string), typeof(SelectChapterWindow), new PropertyMetadata(""));
        /// <summary>
        /// Raw running sum of PdfSize; CalculateSelectitem resets it, and both it and
        /// SumSelectedNodesSize add to it.
        /// </summary>
        private double mselectedSize;

        public string SelectedSize
        {
            get
            {
                return (string)GetValue(SelectedSizeProperty);
            }
            set
            {
                SetValue(SelectedSizeProperty, value);
            }
        }

        /// <summary>
        /// Root nodes for the tree view; null until the Loaded handler builds it.
        /// </summary>
        ObservableCollection<ChaptersModel> tvList;
        public ObservableCollection<ChaptersModel> TvList
        {
            get { return tvList; }
            set { tvList = value; }
        }

        /// <summary>
        /// Gets (book id, tree) on OK and ("{-1}", null) on either load failure, so it has to be
        /// assigned before the window loads.
        /// </summary>
        Action<string, ChaptersModelList> mSelectChapterCallBack;
        public Action<string, ChaptersModelList> SelectChapterCallBack
        {
            get { return mSelectChapterCallBack; }
            set { mSelectChapterCallBack = value; }
        }

        public SelectChapterWindow(string tbId)
        {
            InitializeComponent();

            mTbId = tbId;
            mChapterDA = new ChaptersDataAccess();
        }

        private async void SelectChapterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // On failure GetChapterDataAsync has already hidden the overlay and shown a message,
            // so this handler just stops.
            var treeChapters = await GetChapterDataAsync(mTbId);
            if (treeChapters == null)
                return;

            var list = treeChapters.CatalogChapters.ToList();
            var c = treeChapters.ContentChapters;
            list.AddRange(c);
            // Catalog and content chapters are merged so roots can come from either list; only
            // items whose ParentId is "0" or empty become top-level nodes.
            var cc = list.Where(p => p.ParentId == "0" || p.ParentId == String.Empty).ToList();
            tvList = new ObservableCollection<ChaptersModel>();
            foreach (var item in cc) { tvList.Add(item); }
            mDownListTree.ItemsSource = tvList;
            this.gridWaiting.Visibility = Visibility.Collapsed;
        }

        private void TitleBor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is down, because WPF throws if it is
            // called otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops right-button presses from going on to the
            // tree items.
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the item's expansion on each click.
        /// </summary>
        void mNodeTitle_Click(object sender, RoutedEventArgs e)
        {
            if (sender is TreeViewItem)
            {
                var tvi = sender as TreeViewItem;
                if (tvi != null)
                {
                    if (tvi.IsExpanded)
                        tvi.IsExpanded = false;
                    else
                        tvi.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Resets both totals, then adds each selected content chapter and walks the subtree of
        /// each catalog entry. Example: two selected chapters with PdfSize 1000 and 2000 and
        /// PageCount 10 and 12 give SelectCount 22 and a raw size of 3000.
        /// </summary>
        public void CalculateSelectitem()
        {
            SelectCount = 0;
            mselectedSize = 0;
            var ccdir = this.mChaptersTree.ContentChapters;
            foreach (var item in ccdir)
            {
                if (item.SelectedState)
                {
                    var ccmdl = item as ContentChaptersModel;
                    var pdfsize = ccmdl.PdfSize;
                    mselectedSize += (double)pdfsize;
                    SelectCount += ccmdl.PageCount;
                }
                // For catalog entries, selected descendants are added by walking the subtree
                // twice, once for pages and once for size.
                var cmmdl = item as CatalogsModel;
                if (cmmdl != null)
                {
                    if (cmmdl.Children != null && cmmdl.Children.Count > 0)
                    {
                        var cm = cmmdl.Children as ObservableCollection<ChaptersModel>;
                        foreach (var child in cm)
                        {
                            SumSelectNodesCount(child);

                            SumSelectedNodesSize(child);
                        }
                    }
                }
            }

            // 3000 / 1024 is 2.9297, which rounds to 2.93; 1536 gives 1.5.
            var t = Math.Round((mselectedSize / 1024), 2);
            SelectedSize = (string)t.ToString();
        }


        /// <summary>
        /// Depth-first walk that adds this node's PageCount if it is selected and is a content
        /// chapter, then always recurses into Children. Selected children are counted whether or
        /// not their parent is selected.
        /// </summary>
        public void SumSelectNodesCount(ChaptersModel CurrentNode)
        {
            if (CurrentNode.SelectedState)
            {
                var cn = CurrentNode as ContentChaptersModel;
                if (cn != null)
                {
                    SelectCount = SelectCount + cn.PageCount;
                }
            }
            if (CurrentNode.Children != null && CurrentNode.Children.Count > 0)
            {
                var node = CurrentNode.Children as ObservableCollection<ChaptersModel>;
                foreach (var item in node)
                    SumSelectNodesCount(item);
            }
        }
        /// <summary>
        /// Same depth-first walk as SumSelectNodesCount, but adds PdfSize to mselectedSize, which
        /// the caller must reset first.
        /// </summary>
        public void SumSelectedNodesSize(ChaptersModel CurrentNode)
        {
            if (CurrentNode.SelectedState)
            {
                var cn = CurrentNode as ContentChaptersModel;
                if (cn != null)
                {
                    var pdfsize = cn.PdfSize;
                    mselectedSize += (double)pdfsize;
                }
            }
            if (CurrentNode.Children != null && CurrentNode.Children.Count > 0)
            {
                var node = CurrentNode.Children as ObservableCollection<ChaptersModel>;
                foreach (var item in node)
                    SumSelectedNodesSize(item);
            }
        }

        private void root_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Handling the event stops WPF from moving the window as boundary feedback when touch
            // panning reaches the end of a scroll.
            e.Handled = true;
        }

        /// <summary>
        /// Parsing runs on a pool thread through Task.Factory.StartNew. The code after the await
        /// touches UI elements. A null result and an exception each hide the overlay, show a
        /// message and report "{-1}" to the callback.
        /// </summary>
        private async Task<ChaptersModelList> GetChapterDataAsync(string tbid)
        {
            try {
                var treeChapters = await Task<ChaptersModelList>.Factory.StartNew(() =>
                {
                    return GetChaptersData(tbid);
                });
                if (treeChapters == null)
                {
                    this.gridWaiting.Visibility = Visibility.Collapsed;
                    MessageBox.Show(this, "教材数据错误，请重新下载");
                    this.SelectChapterCallBack("{-1}", null);
                    return null;
                }
                
                if (treeChapters != null)
                    mChaptersTree = treeChapters;

                return treeChapters;
            }
            catch (Exception ex)
            {
                this.gridWaiting.Visibility = Visibility.Collapsed;
                MessageBox.Show(this, "目录加载错误");
                this.SelectChapterCallBack("{-1}", null);
                return null;
            }
        }

        /// <summary>
        /// 加载教材数据并转换为章节数据模型集合及章节树模型
        /// </summary>
        private ChaptersModelList GetChaptersData(string bookId)
        {
            // Reads BooksRoot/bookId/toc.json; an empty result returns null, which leads to the
            // data-error message.
            string strTBChapterData = SELMELIO.Utils.FileHelper.ReadFile(ConfigHelper.BooksRoot + System.IO.Path.DirectorySeparatorChar + bookId + System.IO.Path.DirectorySeparatorChar + "toc.json");
            if (string.IsNullOrEmpty(strTBChapterData))
                return null;

            var contentChapters = mChapterDA.LoadOriginalChapterItem(strTBChapterData);

            // The returned tree is built from the same JSON text.
            var treeChapters = mChapterDA.LoadOriginalTreeChapter(strTBChapterData);
            SetChapterState(treeChapters, bookId);

            return treeChapters;
        }

        /// <summary>
        /// Runs on the background task, before the window has bound any nodes.
        /// </summary>
        private void SetChapterState(ChaptersModelList treeChapters, string strTBId)
        {
            foreach (ContentChaptersModel ccm in treeChapters.ContentChapters)
            {
                ForeachPropertyNode(tvList, ccm, ccm.Id);
            }
        }

        private void ForeachPropertyNode(ObservableCollection<ChaptersModel> list, ChaptersModel node, string id)
        {
            // SetChapterState passes each chapter together with its own Id, so this matches at
            // once and gives every content chapter the close icon and the tooltip "关闭" (close).
            if (node.Id == id)
            {
                node.Img = "ic_t_close";
                node.ToolTip = "关闭";
                return;
            }

            if (node.HasChildren)
            {
                foreach (var item in node.Children)
                {
                    ForeachPropertyNode(node.Children, item, id);
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The tree goes back with its SelectedState flags, which is how the caller learns the
            // selection.
            this.SelectChapterCallBack(mTbId, mChaptersTree);
            this.Close();
        }

        private void cbAll_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) check state is treated as unchecked.
            SetSelectedState(mChaptersTree, cbAll.IsChecked != null && (bool)cbAll.IsChecked);
        }

        /// <summary>
        /// Sets the flag on every content and catalog chapter, then recomputes the totals. A null
        /// tree from a failed load is ignored.
        /// </summary>
        private void SetSelectedState(ChaptersModelList sortedContentChapters, bool selected)
        {
            if (sortedContentChapters == null) return;

            foreach (ContentChaptersModel ccm in sortedContentChapters.ContentChapters)
            {
                ccm.SelectedState = selected;
            }
            foreach (ChaptersModel rtm in sortedContentChapters.CatalogChapters)
            {
                rtm.SelectedState = selected;
            }

            CalculateSelectitem();
        }
    }
}
