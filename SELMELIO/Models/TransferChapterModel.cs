using System.Collections.Generic;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// Download record of one chapter (or the book file or thumbnail) of a textbook for a user.
    /// Stored in table TransferChapters.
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
