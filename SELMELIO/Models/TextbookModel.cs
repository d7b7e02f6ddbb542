using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// A textbook (title, cover, page range). Stored in table Textbooks, keyed by TextbookId.
    /// </summary>
    [Table("Textbooks")]
    public class TextbookModel : BaseModel
    {
        [PrimaryKey]
        public string TextbookId { get; set; }
        public string pkId { get; set; }
        public string BookName { get; set; }
        public string ShortName { get; set; }
        public string CoverPath { get; set; }
        public string ListPic { get; set; }
        public int OrderNum { get; set; }
        public string VersionId { get; set; }
        /// <summary>Index of the first page of the book body in the PDF.</summary>
        public string BookS { get; set; }
        /// <summary>Index of the last page of the book body in the PDF.</summary>
        public string BookE { get; set; }
        /// <summary>Printed number of the first body page.</summary>
        public string PageS { get; set; }
        /// <summary>Bytes the textbook takes on disk.</summary>
        public long Capacity { get; set; }
        /// <summary>Server path of the textbook file and of its cover (from the textbook service).</summary>
        public string path { get; set; }
        public string thumbPath { get; set; }

        [Ignore]
        public string Id { get { return TextbookId; } set { TextbookId = value; } }

        [Ignore]
        public string tbid { get { return TextbookId; } set { TextbookId = value; } }

        // 书名与 BookName 是同一个值（服务器的教材信息给的是 Name）
        [Ignore]
        public string Name { get { return BookName; } set { BookName = value; } }
    }
}
