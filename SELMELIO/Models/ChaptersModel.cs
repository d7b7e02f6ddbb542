using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>章节节点的子章节是否已加载</summary>
    public enum LoadState
    {
        Unload = 0,
        Loaded = 1
    }

    /// <summary>
    /// 教材的章节（目录节点），存于Chapters表；树的链接（子章节、父章节）和视图状态不保存
    /// </summary>
    [Table("Chapters")]
    public class ChaptersModel : BaseModel
    {
        private bool? mIsChecked = false;
        private bool mIsExpanded;
        private bool mIsSelected;
        private bool mIsEnabled = true;

        // 保存的列
        public string ID { get; set; }
        public string ChapterId { get; set; }
        public string TbId { get; set; }
        public string UserId { get; set; }
        public string PId { get; set; }
        public string Name { get; set; }
        public string ChapterName { get; set; }
        public string ChapterTitle { get; set; }
        public string Keywords { get; set; }
        public string StartIndex { get; set; }
        public string EndIndex { get; set; }
        public int BeginPageNumber { get; set; }
        public int PageNum { get; set; }
        public string Type { get; set; }
        public string ProdID { get; set; }
        public string ResId { get; set; }
        public string SdfResourceId { get; set; }
        public string NodeType { get; set; }
        public string Status { get; set; }
        public long TotalSize { get; set; }
        public long size { get; set; }
        public long FileCount { get; set; }
        public string ChaptersPath { get; set; }
        public string DownLoadPath { get; set; }
        public string NewestPath { get; set; }
        public TransferState DownloadState { get; set; }
        public TransferState State { get; set; }
        public string ChptrId { get; set; }
        public string ChptrIds { get; set; }
        public string ChptrAs { get; set; }
        public string ChptrTitle { get; set; }
        public string ChptrState { get; set; }
        public string BookChptr { get; set; }
        public string chptid { get; set; }
        public bool bIsUpdateOriginChap { get; set; }
        public string pkId { get; set; }
        public string VID { get; set; }
        public string VNAME { get; set; }
        public string VSTRINGID { get; set; }
        public string VPARENTID { get; set; }
        public string VBOOKID { get; set; }
        public string VTYPEID { get; set; }
        public string VTYPENAME { get; set; }
        public string VALIAS { get; set; }
        public int IORDER { get; set; }
        public int LEVEL { get; set; }
        public int NVALID { get; set; }

        // 部分调用方使用的其他标识写法（不保存）
        [Ignore]
        public string Id { get { return ID; } set { ID = value; } }

        [Ignore]
        public string id { get { return ID; } set { ID = value; } }

        [Ignore]
        public string ChapterID { get { return ChapterId; } set { ChapterId = value; } }

        // 树和视图状态（不保存）
        [Ignore]
        public ChaptersModel ParentChapter { get; set; }

        [Ignore]
        public ChaptersModelList SubChaptersList { get; set; }

        [Ignore]
        public ChaptersModelList subChapters { get; set; }

        [Ignore]
        public ChaptersModelList VSubChapters { get; set; } = new ChaptersModelList();

        [Ignore]
        public ChaptersModelList Children { get; set; }

        [Ignore]
        public ChaptersModelList children { get; set; }

        [Ignore]
        public ChaptersModelList Child { get; set; }

        [Ignore]
        public ChaptersModelList ChildrenChaptersList { get; set; }

        /// <summary>章节树服务返回的教材章节</summary>
        [Ignore]
        public List<ChaptersModel> Chapters { get; set; }

        [Ignore]
        public ResourcesModelList Resources { get; set; }

        [Ignore]
        public TransferChapterModel ChapterModel { get; set; }

        [Ignore]
        public bool? ChapterCheck { get; set; }

        [Ignore]
        public LoadState IsDynLoaded { get; set; }

        [Ignore]
        public bool Checked { get; set; }

        [Ignore]
        public bool NeedDown { get; set; }

        [Ignore]
        public bool SelectedState { get; set; }

        [Ignore]
        public string Img { get; set; }

        [Ignore]
        public string ToolTip { get; set; }

        [Ignore]
        public bool HasChildren
        {
            get { return Children != null && Children.Count > 0; }
        }

        [Ignore]
        public bool? IsChecked
        {
            get { return mIsChecked; }
            set { mIsChecked = value; RaisePropertyChanged(nameof(IsChecked)); }
        }

        [Ignore]
        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set { mIsExpanded = value; RaisePropertyChanged(nameof(IsExpanded)); }
        }

        [Ignore]
        public bool IsSelected
        {
            get { return mIsSelected; }
            set { mIsSelected = value; RaisePropertyChanged(nameof(IsSelected)); }
        }

        [Ignore]
        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { mIsEnabled = value; RaisePropertyChanged(nameof(IsEnabled)); }
        }

        /// <summary>本节点及其下（经Child）的所有节点，深度优先</summary>
        public List<ChaptersModel> GetAllNodes()
        {
            var nodes = new List<ChaptersModel> { this };
            if (Child != null)
            {
                foreach (var item in Child)
                {
                    nodes.AddRange(item.GetAllNodes());
                }
            }
            return nodes;
        }
    }

    public class ChaptersModelList : ObservableCollection<ChaptersModel>
    {
        public ChaptersModelList()
        {
        }

        public ChaptersModelList(IEnumerable<ChaptersModel> items) : base(items)
        {
        }
    }
}
