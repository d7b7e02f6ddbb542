using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// A review note on a resource (ObjectType 0) or on a whole textbook (ObjectType 1), with its position
    /// on the page and attached pictures. Stored in table AuditModel, keyed by ObjectId.
    /// </summary>
    [Table(TableName)]
    public class AuditModel : BaseModel
    {
        public const string TableName = "AuditModel";

        private ObservableCollection<AuditImageModel> mImageFileLocalPaths;
        private ObservableCollection<AuditImageModel> mImagesFullUrls;

        [PrimaryKey]
        public string ObjectId { get; set; }
        public int ObjectType { get; set; }
        public string Id { get; set; }
        public string TbId { get; set; }
        public string Title { get; set; }

        [Column("page_num")]
        public int PageNum { get; set; }
        public string Pos { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public int State { get; set; }
        public string StateText { get; set; }
        public string AuditContent { get; set; }
        public string AuditUserId { get; set; }
        public string AuditUserName { get; set; }
        public string ReviewResultName { get; set; }
        public string CreateTime { get; set; }
        public string ImageFileUrl { get; set; }
        public string ResultCode { get; set; }
        public string Msg { get; set; }

        /// <summary>Pictures picked on this computer (created on first use).</summary>
        [Ignore]
        public ObservableCollection<AuditImageModel> ImageFileLocalPaths
        {
            get { return mImageFileLocalPaths ?? (mImageFileLocalPaths = new ObservableCollection<AuditImageModel>()); }
            set { mImageFileLocalPaths = value; }
        }

        /// <summary>Pictures already on the server (created on first use).</summary>
        [Ignore]
        public ObservableCollection<AuditImageModel> ImagesFullUrls
        {
            get { return mImagesFullUrls ?? (mImagesFullUrls = new ObservableCollection<AuditImageModel>()); }
            set { mImagesFullUrls = value; }
        }
    }

    public class AuditModelList : List<AuditModel>
    {
        public AuditModelList()
        {
        }

        public AuditModelList(IEnumerable<AuditModel> items) : base(items)
        {
        }
    }

    /// <summary>A picture attached to a review note, or the "add picture" placeholder.</summary>
    public class AuditImageModel : BaseModel
    {
        public string ImageFileFullUrl { get; set; }

        public Visibility AddImageVisibility { get; set; } = Visibility.Collapsed;

        public Visibility ImageVisibility { get; set; } = Visibility.Visible;
    }

    /// <summary>
    /// What an AuditModel reviews (AuditModel.ObjectType): a book resource, the book's page, a topic, all pages, a user resource.
    /// </summary>
    public enum AuditingObjectType
    {
        Textbook = 0,
        PageInfo = 1,
        Subject = 2,
        AllPage = 3,
        Resource = 4
    }

    /// <summary>
    /// AuditModel.State beside the review answers 0 (open), 1 (passed), 2 (sent back): kept on this machine only.
    /// </summary>
    public enum AuditState
    {
        OnLocal = 3
    }
}
