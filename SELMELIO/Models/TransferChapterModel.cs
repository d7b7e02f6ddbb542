using System.Collections.Generic;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// 用户某教材一个章节（或教材文件、缩略图）的下载记录，存于TransferChapters表
    /// </summary>
    [Table("TransferChapters")]
    public class TransferChapterModel : BaseModel
    {
        public string Id { get; set; }
        public string ChapterId { get; set; }
        public string TbId { get; set; }
        public string UserJn { get; set; }
        public string ResId { get; set; }
        public string ResName { get; set; }
        public string ResType { get; set; }
        public string ResUrl { get; set; }
        public string Img { get; set; }
        public string LocalPath { get; set; }
        public string LocalSdfPath { get; set; }
        public int State { get; set; }
        public int TransType { get; set; }
        public int Downloaded { get; set; }
        public string IsBase64 { get; set; }
        public string NoZip { get; set; }
        public string ChapterTitle { get; set; }

        [Ignore]
        public bool IsChecked { get; set; }

        [Ignore]
        public bool IsExportChapter { get; set; }
    }

    public class TransferChapterModelList : List<TransferChapterModel>
    {
        public TransferChapterModelList()
        {
        }

        public TransferChapterModelList(IEnumerable<TransferChapterModel> items) : base(items)
        {
        }
    }
}
