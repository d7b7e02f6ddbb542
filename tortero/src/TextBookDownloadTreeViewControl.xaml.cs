/*
 * Shows a textbook's chapters as a checkable tree for download and reports how many nodes are
 * selected and their total size. InitData links each chapter to its parent by PId and fills
 * TvList, which becomes the DataContext, with the root chapters. CalculateSelectitem runs on each
 * node title click; it resets and recomputes SelectCount and SelectedSize from the tree. The
 * download button checks that count before it raises BtnDownloadClick, and SetEnableState locks
 * chapters that are already checked.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SELMELIO.Models;
using SELMELIO.Windows;

namespace IxneRix {
    /// <summary>
    /// 章节控件.xaml 的交互逻辑
    /// </summary>
    public partial class TextBookDownloadTreeViewControl : UserControl {
        /// <summary>
        /// Raised only when SelectCount is nonzero, passing the button's sender and args on.
        /// </summary>
        public event RoutedEventHandler BtnDownloadClick;
        public TextBookDownloadTreeViewControl() {
            InitializeComponent();
        }
        bool isNewFlag = false;

        /// <summary>
        /// Rebuilt by CalculateSelectitem; a value of 0 blocks the download.
        /// </summary>
        public static readonly DependencyProperty SelectCountProperty = DependencyProperty.Register(
          "SelectCount", typeof(int), typeof(TextBookDownloadTreeViewControl), new PropertyMetadata(0));

        public int SelectCount
        {
            get { return (int)GetValue(SelectCountProperty); }
            set { SetValue(SelectCountProperty, value); }
        }

        /// <summary>
        /// A readable total such as "1.50KB"; it stays empty until the first calculation.
        /// </summary>
        public static readonly DependencyProperty SelectedSizeProperty = DependencyProperty.Register(
          "SelectedSize", typeof(string), typeof(TextBookDownloadTreeViewControl), new PropertyMetadata(""));

        public string SelectedSize
        {
            get { return (string)GetValue(SelectedSizeProperty); }
            set { SetValue(SelectedSizeProperty, value); }
        }

        private ObservableCollection<ChaptersModel> tvList = new ObservableCollection<ChaptersModel>();

        public ObservableCollection<ChaptersModel> TvList
        {
            get { return tvList; }
            set { tvList = value; }
        }

        private string mTbId;

        public void InitData(string tdId, ChaptersModelList sortedContentChapters) {
            mTbId = tdId;
            // Only roots, whose PId is empty or "0", go into TvList; their descendants are reached
            // through ForeachPropertyNode. Each call appends to TvList.
            foreach (var item in sortedContentChapters) {
                if (string.IsNullOrEmpty(item.PId) || item.PId == "0") {
                    ForeachPropertyNode(sortedContentChapters, item, item.ID);
                    TvList.Add(item);
                }
            }
            this.DataContext = TvList;
        }
        /// <summary>
        /// 更新显示教材章节的树
        /// </summary>
        /// <param name="sortedContentChapters"></param>
        internal void SetEnableState(ChaptersModelList sortedContentChapters)
        {
            if (null == sortedContentChapters || sortedContentChapters.Count == 0)
            {
                return;
            }
            // Recurses into children first, then disables each chapter whose IsChecked is true.
            // Unchecked and indeterminate (null) chapters stay enabled.
            foreach (ChaptersModel item in sortedContentChapters)
            {
                if (null != item.SubChaptersList)
                {
                    SetEnableState(item.SubChaptersList);
                }
                if (item.IsChecked != null)
                {
                    if (item.IsChecked == true)
                    {
                        item.IsEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// 遍历生成树
        /// </summary>
        /// <param name="list">数据集合</param>
        private void ForeachPropertyNode(ObservableCollection<ChaptersModel> list, ChaptersModel node,
            string id) {
            // Finds children by matching PId to this node's ID over the whole flat list. Each
            // child gets this node as ParentChapter before its own children are linked.
            var subChapters = list.Where(x => x.PId == id).ToList();
            if (subChapters.Count >= 0) {
                foreach (ChaptersModel item in subChapters) {
                    item.ParentChapter = node;
                    ForeachPropertyNode(list, item, item.ID);
                }
            }
        }
        /// <summary>
        /// 计算被选中树节点的总数，并统计文件大小
        /// </summary>
        /// <param name="CurrentNode">当前节点</param>
        public void SumSelectNodesCount(ChaptersModel CurrentNode) {
            // Only nodes with a non-null SubChaptersList are counted or descended into, so leaf
            // chapters never add to SelectCount. A node counts when it is enabled and checked, or
            // when it is indeterminate (null) whatever its IsEnabled.
            if (CurrentNode.SubChaptersList != null) {
                if ((CurrentNode.IsEnabled && CurrentNode.IsChecked == true) || CurrentNode.IsChecked == null) {
                    SelectCount++;
                }
                foreach (var item in CurrentNode.SubChaptersList) {
                    if (item.SubChaptersList != null) {
                        SumSelectNodesCount(item);
                    }
                }
            }
        }
        /// <summary>
        /// A running byte total that SumSelectedNodesSize adds to; CalculateSelectitem resets it to
        /// 0 before each pass.
        /// </summary>
        double mselectedSize = 0;

        public void SumSelectedNodesSize(ChaptersModel CurrentNode) {
            if (CurrentNode == null) {
                return;
            }
            // Adds TotalSize for every enabled, checked node at any depth, so a checked parent and
            // its checked children each add their own size.
            if (CurrentNode.IsEnabled && CurrentNode.IsChecked == true) {
                mselectedSize += Convert.ToDouble(CurrentNode.TotalSize);
            }
            if (CurrentNode.SubChaptersList != null && CurrentNode.SubChaptersList.Count > 0) {
                foreach (ChaptersModel item in CurrentNode.SubChaptersList) {
                    SumSelectedNodesSize(item);
                }
            }
        }
        /// <summary>
        /// 显示需要下载资源总数
        /// </summary>
        private void mNodeTitle_Click(object sender, RoutedEventArgs e) {
            CalculateSelectitem();
        }

        /// <summary>
        /// 显示需要下载资源总数
        /// </summary>
        public void CalculateSelectitem() {
            // Both totals are reset here because the Sum methods only add to them.
            SelectCount = 0;
            mselectedSize = 0;
            foreach (var item in TvList) {
                SumSelectNodesCount(item);
                SumSelectedNodesSize(item);
            }

            // Picks a unit by size: 512 gives "512.00B", 1536 gives "1.50KB" and 3145728 gives
            // "3.00MB". Exactly 0 falls to the last branch and shows "0.00MB".
            if (mselectedSize < 1024 && mselectedSize > 0)
                SelectedSize = mselectedSize.ToString("0.00") + "B";
            else if (mselectedSize >= 1024 && mselectedSize < 1024 * 1024)
                SelectedSize = (mselectedSize / 1024).ToString("0.00") + "KB";
            else
                SelectedSize = (mselectedSize / 1024 / 1024).ToString("0.00") + "MB";
        }
        /// <summary>
        /// 下载
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e) {
            // SelectCount is current only after CalculateSelectitem has run, for example after a
            // node title click.
            if (SelectCount == 0) {
                CustomMessageBox.Info("请先选择要下载的章节！", "确定", "", null, WindowStartupLocation.CenterOwner);
                return;
            }
            BtnDownloadClick?.Invoke(sender, e);
        }
        /// <summary>
        /// 右键事件
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            // Walks up from the clicked element to its TreeViewItem, then focuses it and marks the
            // event handled, so a right-click also focuses the item under the cursor.
            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem != null) {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source) {
            // Matches the exact type only, not subclasses, and returns null when no ancestor
            // matches.
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
        private void root_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e) {
            // Handling this stops WPF from moving the window when a touch pan reaches the end of
            // the scrollable content.
            e.Handled = true;
        }
    }
}
