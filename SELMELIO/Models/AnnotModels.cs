namespace SELMELIO.Models
{
    /// <summary>What a page annotation of the reader stands for (a resource, a note, a page jump).</summary>
    public class AnnotContentModel : BaseModel
    {
        public string Id { get; set; }
        public int ResType { get; set; }
        public string Title { get; set; }
        public string FilePath { get; set; }
        public int PageNum { get; set; }
        public int GotoPageIndex { get; set; }
        /// <summary>Comma-separated page numbers the annotation turns to.</summary>
        public string TurnPageInfo { get; set; }
        /// <summary>User roles (e.g. "a07") that may see the annotation.</summary>
        public string Yhlx { get; set; }
    }

    /// <summary>The rectangle and title of an annotation's tooltip on a page.</summary>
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

    /// <summary>An annotation file (FDF) of a textbook as listed in the cloud.</summary>
    public class AnnotInfoModel
    {
        public string FDFName { get; set; }
        public string LastModifyTime { get; set; }
    }

    /// <summary>What to do with an annotation file when syncing with the cloud.</summary>
    public class FDFInfoTransferModel
    {
        public string FDFName { get; set; }
        public string LocalFolder { get; set; }
        public string UrlFloder { get; set; }
        public string FDFJsonFilePath { get; set; }
        public string LastWriteTime { get; set; }
        public bool UploadFlg { get; set; }
    }

    /// <summary>What to do with the bookmark file when syncing with the cloud.</summary>
    public class BookmarkTransferModel
    {
        public string BookmarkJsonFilePath { get; set; }
        public string UrlFloder { get; set; }
        /// <summary>带有要上传的书签文件时为真</summary>
        public bool UploadFlg => !string.IsNullOrEmpty(BookmarkJsonFilePath);
        public bool DownloadFlg { get; set; }
    }
}
