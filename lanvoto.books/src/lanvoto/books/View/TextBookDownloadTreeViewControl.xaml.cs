/*
 * Shows a book's chapter tree for choosing resources to download in bulk, and reports how many are
 * selected and their total size in MB. InitData takes the flat sorted chapter list and keeps only
 * top-level chapters as tree roots. It then walks every root and its children to copy resource
 * availability from the matching list entries. CalculateSelectitem sums selection figures across
 * all roots, using SumSelectNodesCount and SumSelectedNodesSize as per-root steps. The download
 * button forwards its click to a single stored handler, and the mouse handlers adjust focus,
 * bubbling and touch feedback.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using lanvoto.books.Business;
using System.Linq;
using System.Windows.Media;
using SELMELIO.Windows;

namespace lanvoto.books.View
{
    /// <summary>
    /// 图书打包下载页面(树结构)
    /// </summary>
    public partial class TextBookDownloadTreeViewControl : UserControl
    {
        /// <summary>
        /// Backing field for BtnDownloadClick; it holds at most one handler.
        /// </summary>
        private RoutedEventHandler hv;
        private bool isNewFlag;
        /// <summary>
        /// Book id remembered from InitData.
        /// </summary>
        private string mTbId;
        private double mselectedSize;

        /// <summary>
        /// Number of selected distinct nodes, recomputed by the summing methods; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty SelectCountProperty =
            DependencyProperty.Register("SelectCount", typeof(int), typeof(TextBookDownloadTreeViewControl), new PropertyMetadata(0));

        /// <summary>
        /// Selected size in MB kept as text, since it is produced with double.ToString; it stays an
        /// empty string until a sum runs.
        /// </summary>
        public static readonly DependencyProperty SelectedSizeProperty =
            DependencyProperty.Register("SelectedSize", typeof(string), typeof(TextBookDownloadTreeViewControl), new PropertyMetadata(""));

        private ObservableCollection<ChaptersModel> tvList;

        /// <summary>
        /// 选中数量
        /// </summary>
        public int SelectCount
        {
            get { return (int)GetValue(SelectCountProperty); }
            set { SetValue(SelectCountProperty, value); }
        }

        /// <summary>
        /// 选中大小(MB)
        /// </summary>
        public string SelectedSize
        {
            get { return (string)GetValue(SelectedSizeProperty); }
            set { SetValue(SelectedSizeProperty, value); }
        }

        /// <summary>
        /// 树结构数据
        /// </summary>
        public ObservableCollection<ChaptersModel> TvList
        {
            get { return tvList; }
            set { tvList = value; }
        }

        public TextBookDownloadTreeViewControl()
        {
            InitializeComponent();
        }
        #region 数据初始化

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="tdId"></param>
        /// <param name="sortedContentChapters"></param>
        public void InitData(string tdId, ChaptersModelList sortedContentChapters)
        {
            mTbId = tdId;
            // Top-level chapters are those whose PId is null, empty or "0"; the roots are the same
            // objects as the list entries, so later changes to them show in both.
            TvList = new ObservableCollection<ChaptersModel>(sortedContentChapters.Where(c => string.IsNullOrEmpty(c.PId) || c.PId == "0"));
            // Must run after TvList is assigned, because SetEnableState iterates it.
            SetEnableState(sortedContentChapters);
        }
        /// <summary>
        /// 设置资源可用状态
        /// 循环遍历树结构的数据
        /// 如果树结构上的数据 在DRM内不可用，则将树结构上的资源的下载DownloadState设置为 3不可下载
        /// </summary>
        /// <param name="sortedContentChapters"></param>
        internal void SetEnableState(ChaptersModelList sortedContentChapters)
        {
            foreach (var node in TvList)
            {
                // Every root starts collapsed; ForeachPropertyNode expands it again when its
                // ChapterId is found in the list.
                node.IsExpanded = false;
                ForeachPropertyNode(sortedContentChapters, node, node.ChapterId);
            }
        }
        /// <summary>
        /// 设置资源可用状态
        /// </summary>
        /// <param name="list"></param>
        /// <param name="node"></param>
        /// <param name="id"></param>
        private void ForeachPropertyNode(ObservableCollection<ChaptersModel> list, ChaptersModel node, string id)
        {
            //先遍历循环给的drm数据，如果章节和资源的key对应
            foreach (var chapter in list)
            {
                // Only the first chapter with a matching id is used, because of the break below.
                if (chapter.ChapterId == id)
                {
                    node.IsExpanded = true;
                    // For each resource of the matching chapter, the node's resource with the same
                    // ResourceId gets its State reset to NoVersion and its availablestate copied;
                    // resources on either side with no partner are left untouched.
                    foreach (var item in chapter.Resources)
                    {
                        foreach (var info in node.Resources)
                        {
                            if (info.ResourceId == item.ResourceId)
                            {
                                info.State = DownloadState.NoVersion;
                                info.availablestate = item.availablestate;
                                break;
                            }
                        }
                    }
                    break;
                }
            }

            // Children are visited whether or not a match was found, so the whole subtree is
            // processed depth-first.
            if (node.Child != null)
            {
                foreach (var item in node.Child)
                {
                    ForeachPropertyNode(list, item, item.ChapterId);
                }
            }
        }
        /// <summary>
        /// 节点选中数量统计
        /// </summary>
        /// <param name="CurrentNode"></param>
        public void SumSelectNodesCount(ChaptersModel CurrentNode)
        {
            if (CurrentNode == null)
                return;
            // Deduplicates by NodeType and ResId, keeping the first of each group, so the same
            // resource reached through several nodes counts once; for example, three nodes sharing
            // NodeType and ResId with Status "on" add 1.
            var checknode = CurrentNode.GetAllNodes();
            var comnode = checknode.GroupBy(o => new { o.NodeType, o.ResId }).Select(p => p.First()).ToList();
            // Overwrites SelectCount rather than adding to it; CalculateSelectitem reads it right
            // after this call.
            SelectCount = comnode.Count(p => p.Status == "on");
        }
        #endregion
        #region 资源下载

        /// <summary>
        /// 节点选中大小统计
        /// </summary>
        /// <param name="CurrentNode"></param>
        public void SumSelectedNodesSize(ChaptersModel CurrentNode)
        {
            if (CurrentNode == null)
                return;

            var checknode = CurrentNode.GetAllNodes();
            var comnode = checknode.GroupBy(o => new { o.NodeType, o.ResId }).Select(p => p.First()).ToList();

            var list = comnode.Where(p => p.Status == "on").ToList();
            // Size comes from the Resources lists of the selected distinct nodes, and only
            // resources whose own IsCheck is "on" count.
            if (list != null && list.Count > 0 && list.Any(p => p.Resources != null))
            {
                var reslist = list.Select(p => p.Resources).ToList();
                double sizecount = 0;
                foreach (var sizelist in reslist)
                {
                    if (sizelist == null) continue;
                    foreach (var item in sizelist)
                    {
                        //过滤选中
                        if (item!=null && item.IsCheck == "on")
                        {
                            //将字节转换成MB
                            sizecount += (double.Parse(item.Size) / 1024.00 / 1024.00);
                        }
                    }
                }

                // Written as unrounded double text, which CalculateSelectitem parses back.
                SelectedSize = sizecount.ToString();
            }
            else
                SelectedSize = 0.ToString();
        }

        private void mNodeTitle_Click(object sender, RoutedEventArgs e)
        {
            //阻止冒泡
            e.Handled = true;
            // The clicked TextBlock's DataContext is taken as the chapter node, and its ResId is
            // passed on to TextbookJsNotify.
            var item = ((sender as TextBlock).DataContext as ChaptersModel);
            TextbookJsNotify.OnResourceClick(item.ResId);
        }
        /// <summary>
        /// Totals count and size over all roots: each root's sums are written to the properties,
        /// read back and added, and the totals are written last. For roots with 2 items at 1.5 MB
        /// and 3 items at 0.5 MB, the result is SelectCount 5 and SelectedSize "2". With a null or
        /// empty TvList, the properties keep their previous values.
        /// </summary>
        public void CalculateSelectitem()
        {
            if (null != TvList && TvList.Count > 0)
            {
                int totalCount = 0;
                double totalSize = 0;
                foreach (var item in TvList)
                {
                    SumSelectNodesCount(item);
                    totalCount += SelectCount;
                    SumSelectedNodesSize(item);
                    // Parses the text SumSelectedNodesSize just wrote, so both use the same
                    // culture's number format.
                    totalSize += double.Parse(SelectedSize);
                }
                SelectCount = totalCount;
                SelectedSize = totalSize.ToString();
            }
        }
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Log(SystemLogType.Message, "=====================================资源开始下载=======================================");
            if (this.hv != null)
                this.hv(sender, new RoutedEventArgs());
        }
        /// <summary>
        /// Custom accessors: adding replaces any earlier handler instead of combining, and removing
        /// clears the handler whichever one is passed.
        /// </summary>
        public event RoutedEventHandler BtnDownloadClick
        {
            add
            {
                hv = value;
            }
            remove
            {
                hv = null;
            }
        }

        /// <summary>
        /// 右键按下时使所在的树节点获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is TreeViewItem)
                {
                    // Starts from the element actually hit and climbs the visual tree, so a
                    // right-click on text inside an item focuses that item; marking it handled
                    // keeps the event from reaching further TreeViewItems and the later
                    // non-preview right-button event.
                    TreeViewItem parentTreeViewItem = TextBookDownloadTreeViewControl.VisualUpwardSearch<TreeViewItem>(e.OriginalSource) as
                        TreeViewItem;
                    if (parentTreeViewItem != null)
                    {
                        parentTreeViewItem.Focus();
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, so a right-click never raises out of the handler.
                LogHelper.Log(SystemLogType.Error, "图书目录页TreeView树形控件隐藏父级文本框失败:" + ex.Message + "\r\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns source itself when it already is a T, otherwise the nearest visual ancestor of
        /// type T, and null when source is not a DependencyObject or no such ancestor exists.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(object source)
        {
            DependencyObject parent = source as DependencyObject;
            while (parent != null && !(parent is T))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }
        /// <summary>
        /// ListView控件，终于解决掉了下拉刷新并且顺带解决掉了滑动到底部超出部分显示白色的问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void root_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops WPF's default boundary feedback, which moves the
            // whole window when a touch pan runs past the end of scrollable content.
            e.Handled = true;
        }
        #endregion
    }
}
