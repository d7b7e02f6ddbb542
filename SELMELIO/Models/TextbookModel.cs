using SQLite;

namespace SELMELIO.Models
{
    /// <summary>
    /// 教材（标题、封面、页码范围），存于Textbooks表，以TextbookId为键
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
        /// <summary>正文首页在PDF中的序号</summary>
        public string BookS { get; set; }
        /// <summary>正文末页在PDF中的序号</summary>
        public string BookE { get; set; }
        /// <summary>正文首页的印刷页码</summary>
        public string PageS { get; set; }
        /// <summary>教材占用的磁盘字节数</summary>
        public long Capacity { get; set; }
        /// <summary>教材文件及其封面在服务器上的路径（来自教材服务）</summary>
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
