using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// 教材的出版社资源（热区、媒体、答案），放在某页上，存于Resources表
    /// </summary>
    [Table("Resources")]
    public class ResourcesModel : BaseModel
    {
        public string ID { get; set; }
        public string ResId { get; set; }
        public string pkId { get; set; }
        public string VBOOKID { get; set; }
        public string VCHAPTERSID { get; set; }
        public string VSECTIONSID { get; set; }
        public string VRESTYPEID { get; set; }
        public string VNAME { get; set; }
        public string VTYPE { get; set; }
        public string VALIAS { get; set; }
        public string ChapterID { get; set; }
        public string ProdID { get; set; }
        public string Title { get; set; }
        public string Label { get; set; }
        public string Key { get; set; }
        public string ResType { get; set; }
        public string ResFormat { get; set; }
        public string FileFormat { get; set; }
        public string FilePath { get; set; }
        public string LivePath { get; set; }
        public InnerResourceType InnerType { get; set; }
        public string URL { get; set; }
        public string URLs { get; set; }
        public string ValidName { get; set; }
        public string PASSWORD { get; set; }
        public string RELATIVEPATH { get; set; }
        public int PageNum { get; set; }
        public int PageNo { get; set; }
        public int H5PageNum { get; set; }
        public string OriTreePos { get; set; }
        public int LinkType { get; set; }
        public int LinkColor { get; set; }
        public int Gallery { get; set; }
        public string TurnPage { get; set; }
        public int IORDER { get; set; }
        public int WIDTH { get; set; }
        public int HEIGHT { get; set; }
        public string SCREENSHOT_URL { get; set; }
        public long SCREENSHOT_SIZE { get; set; }
        public long size { get; set; }
        public string packageTimestamp { get; set; }
        public string resTimestamp { get; set; }
        public string DOWNTIMESTAMP { get; set; }
        public string EXTRA1 { get; set; }
        public string EXTRA2 { get; set; }
        public bool DownCache { get; set; }
        public string ResourceId { get; set; }
        public string availablestate { get; set; }

        /// <summary>章节树中显示的下载状态</summary>
        [Ignore]
        public DownloadState? State { get; set; }

        [Ignore]
        public string ResID { get { return ResId; } set { ResId = value; } }

        [Ignore]
        public string tbid { get { return VBOOKID; } set { VBOOKID = value; } }

        [Ignore]
        public string tbCnChapterId { get { return ChapterID; } set { ChapterID = value; } }

        [Ignore]
        public bool IsSelected { get; set; }

        /// <summary>以文本表示的大小（字节），显示在下载树中</summary>
        [Ignore]
        public string Size { get; set; }

        /// <summary>资源被勾选下载时为"on"</summary>
        [Ignore]
        public string IsCheck { get; set; }
    }

    public class ResourcesModelList : ObservableCollection<ResourcesModel>
    {
        public ResourcesModelList()
        {
        }

        public ResourcesModelList(IEnumerable<ResourcesModel> items) : base(items)
        {
        }
    }
}
