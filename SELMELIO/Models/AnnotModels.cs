namespace SELMELIO.Models
{
    /// <summary>阅读器页面注释的内容（资源、笔记、页面跳转）</summary>
    public class AnnotContentModel : BaseModel
    {
        public string Id { get; set; }
        public int ResType { get; set; }
        public string Title { get; set; }
        public string FilePath { get; set; }
        public int PageNum { get; set; }
        public int GotoPageIndex { get; set; }
        /// <summary>注释跳转的页码，逗号分隔</summary>
        public string TurnPageInfo { get; set; }
        /// <summary>可见该注释的用户类型（如 "a07"）</summary>
        public string Yhlx { get; set; }
    }

    /// <summary>页面上注释提示的矩形和标题</summary>
    public class AnnotTooltipModel
    {
        public string Id { get; set; }
        public int PageIndex { get; set; }
        public string Title { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }

    /// <summary>云端列出的教材注释文件（FDF）</summary>
    public class AnnotInfoModel
    {
        public string FDFName { get; set; }
        public string LastModifyTime { get; set; }
    }

    /// <summary>与云端同步时注释文件的处理</summary>
    public class FDFInfoTransferModel
    {
        public string FDFName { get; set; }
        public string LocalFolder { get; set; }
        public string UrlFloder { get; set; }
        public string FDFJsonFilePath { get; set; }
        public string LastWriteTime { get; set; }
        public bool UploadFlg { get; set; }
    }

    /// <summary>与云端同步时书签文件的处理</summary>
    public class BookmarkTransferModel
    {
        public string BookmarkJsonFilePath { get; set; }
        public string UrlFloder { get; set; }
        /// <summary>带有要上传的书签文件时为真</summary>
        public bool UploadFlg => !string.IsNullOrEmpty(BookmarkJsonFilePath);
        public bool DownloadFlg { get; set; }
    }
}
