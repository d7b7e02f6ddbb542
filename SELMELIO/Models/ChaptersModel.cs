using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>Whether the sub-chapters of a chapter node have been loaded.</summary>
    public enum LoadState
    {
        Unload = 0,
        Loaded = 1
    }

    /// <summary>
    /// A chapter (catalogue node) of a textbook. Stored in table Chapters; the tree links
    /// (sub-chapters, parent) and the view state are not stored.
    /// </summary>
    [Table("Chapters")]
    public class ChaptersModel : BaseModel
    {
        private bool? mIsChecked = false;
        private bool mIsExpanded;
        private bool mIsSelected;
        private bool mIsEnabled = true;

        // stored columns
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

        // other spellings of the identity used by some callers (not stored)
        [Ignore]
        public string Id { get { return ID; } set { ID = value; } }

        [Ignore]
        public string id { get { return ID; } set { ID = value; } }

        [Ignore]
        public string ChapterID { get { return ChapterId; } set { ChapterId = value; } }

        // tree and view state (not stored)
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

        /// <summary>The chapters of a textbook as the chapter-tree service returns them.</summary>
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

        /// <summary>This node and every node below it (through Child), depth first.</summary>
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
