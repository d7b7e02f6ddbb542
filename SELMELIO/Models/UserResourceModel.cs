using System.Collections.Generic;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// 用户制作或收藏的资源（文件、笔记、链接）及其在教材中的位置，存于UserResource表，以ID为键
    /// </summary>
    [Table("UserResource")]
    public class UserResourceModel : BaseModel
    {
        [PrimaryKey]
        public string ID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Title { get; set; }
        public string Keywords { get; set; }
        public string Tbid { get; set; }
        public string TbName { get; set; }
        public string OriTreeCode { get; set; }
        public string OriTreeName { get; set; }
        public string OriTreePos { get; set; }
        public string BookChapterInfo { get; set; }
        public int PageNum { get; set; }
        public int H5PageNum { get; set; }
        public int PosType { get; set; }
        public int State { get; set; }
        public string PvtbizType { get; set; }
        public string RangeType { get; set; }
        public string GroupIds { get; set; }
        public string FileFormat { get; set; }
        public string FilePath { get; set; }
        public string FullPath { get; set; }
        public long FileSize { get; set; }
        public string FileMd5 { get; set; }
        public string EcryType { get; set; }
        public bool IsCompress { get; set; }
        public int TextBookUId { get; set; }
        public SELMELIO.SelvaRa.Models.ContentType ContentType { get; set; }
        public ResModuleType ResModuleType { get; set; }
        public string ResourceUrl { get; set; }
        public string MachineID { get; set; }
        public string SourceApp { get; set; }
        public int OffineH5Staus { get; set; }
        public string Creator { get; set; }
        public string CreatorName { get; set; }
        public string CreateTime { get; set; }
        public string Modifier { get; set; }
        public string ModifierName { get; set; }
        public string ModifyTime { get; set; }
        public string Dzwjlx { get; set; }
        public string DzwjlxName { get; set; }
        public string ExZynrlID { get; set; }
        public string ExZynrlName { get; set; }
        public string Mtgslx { get; set; }
        public string Yhlx { get; set; }
        public string Rkxd { get; set; }
        public string Nj { get; set; }
        public string Zxxkc { get; set; }
        public string Fascicule { get; set; }
        public int Year { get; set; }
        public string resDesc { get; set; }

        // 资源下载/上传列表的字段
        public string bookId { get; set; }
        public string chapterId { get; set; }
        public string chapterName { get; set; }
        public string catalogname { get; set; }
        public string cloudBookId { get; set; }
        public string cloudChapterId { get; set; }
        public string tmk { get; set; }
        public string verify { get; set; }
        public int orderId { get; set; }
        public string fileName { get; set; }
        public string format { get; set; }
        public string iconLink { get; set; }
        public string chStyle { get; set; }
        public string author { get; set; }
        public int scount { get; set; }
        public int pageSize { get; set; }
        public string fileurl { get; set; }
        public string jsonurl { get; set; }
        public string sourceurl { get; set; }
        public string resourceid { get; set; }
        public string specialArtitle { get; set; }
        public string operation { get; set; }
        public int isbatch { get; set; }
        public string op_time { get; set; }
        public string addTime { get; set; }
        public string uploadtime { get; set; }
        public string uploadluid { get; set; }
        public string uploadname { get; set; }
        public string uploadxdid { get; set; }
        public string userOrg { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string folderId { get; set; }
        public bool forceDownload { get; set; }
        public string relativePath { get; set; }
        public string relativeFolderPath { get; set; }
        /// <summary>列表资源已下载时为1</summary>
        public int IsDown { get; set; }
        /// <summary>列表资源已上传时为1</summary>
        public int IsUpLoad { get; set; }

        // 部分调用方使用的其他写法（不重复保存）
        [Ignore]
        public string id { get { return ID; } set { ID = value; } }

        [Ignore]
        public string tbName { get { return TbName; } set { TbName = value; } }

        [Ignore]
        public long fileSize { get { return FileSize; } set { FileSize = value; } }

        [Ignore]
        public int state { get { return State; } set { State = value; } }

        [Ignore]
        public Dictionary<string, string> attrs { get; set; } = new Dictionary<string, string>();

        public SELMELIO.Enums.ResourceType resType { get; set; }

        public string uiType { get; set; }

        [Ignore]
        public StandardTagModel stdTag { get; set; }

        [Ignore]
        public ResFolderModel ResFolderModel { get { return new ResFolderModel { id = folderId }; } }

        [Ignore]
        public SELMELIO.Enums.ResourceType BaseResType { get { return resType; } }

        private bool mIsChecked;
        /// <summary>在"我的资源"列表（lanvoto.core MyResourcesControl）中勾选；不保存</summary>
        [Ignore]
        public bool IsChecked
        {
            get { return mIsChecked; }
            set { mIsChecked = value; RaisePropertyChanged("IsChecked"); }
        }

        public UserResourceModel Clone()
        {
            var copy = (UserResourceModel)MemberwiseClone();
            copy.attrs = attrs == null ? null : new Dictionary<string, string>(attrs);
            return copy;
        }

        public UserResourceModel Copy()
        {
            return Clone();
        }
    }

    public class UserResourceModelList : List<UserResourceModel>
    {
        public UserResourceModelList()
        {
        }

        public UserResourceModelList(IEnumerable<UserResourceModel> items) : base(items)
        {
        }
    }
}
