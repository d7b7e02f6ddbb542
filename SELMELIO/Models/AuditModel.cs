using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// 对资源（ObjectType 0）或整本教材（ObjectType 1）的审核意见，含页面上的位置和附图。
    /// 存于AuditModel表，以ObjectId为键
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

        /// <summary>本机选取的图片（首次使用时创建）</summary>
        [Ignore]
        public ObservableCollection<AuditImageModel> ImageFileLocalPaths
        {
            get { return mImageFileLocalPaths ?? (mImageFileLocalPaths = new ObservableCollection<AuditImageModel>()); }
            set { mImageFileLocalPaths = value; }
        }

        /// <summary>已在服务器上的图片（首次使用时创建）</summary>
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

    /// <summary>审核意见的附图，或"添加图片"占位项</summary>
    public class AuditImageModel : BaseModel
    {
        public string ImageFileFullUrl { get; set; }

        public Visibility AddImageVisibility { get; set; } = Visibility.Collapsed;

        public Visibility ImageVisibility { get; set; } = Visibility.Visible;
    }

    /// <summary>
    /// AuditModel审核的对象（AuditModel.ObjectType）：教材资源、教材页、题目、全部页、用户资源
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
    /// 审核结果0（待审）、1（通过）、2（退回）之外的AuditModel.State：只保存在本机
    /// </summary>
    public enum AuditState
    {
        OnLocal = 3
    }
}
