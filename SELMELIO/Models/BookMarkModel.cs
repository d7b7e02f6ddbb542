using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>A bookmark on a page of a textbook. Stored in table Bookmark; ID is TbID + FileName.</summary>
    [Table("Bookmark")]
    public class BookMarkModel : BaseModel
    {
        private string mMarkName;

        public string ID { get; set; }
        public string TbID { get; set; }
        public string UsreID { get; set; }
        /// <summary>Page file name (the page number as text).</summary>
        public string FileName { get; set; }
        public int PageNum { get; set; }
        public int SortNum { get; set; }
        public string LastModifyTime { get; set; }
        /// <summary>1 when the bookmark was deleted (kept until the next cloud sync).</summary>
        public int DelFlg { get; set; }

        public string MarkName
        {
            get { return mMarkName; }
            set { mMarkName = value; RaisePropertyChanged(nameof(MarkName)); }
        }

        [Ignore]
        public bool ReadonlyMark { get; set; }
    }

    public class BookMarkModelList : ObservableCollection<BookMarkModel>
    {
        public BookMarkModelList()
        {
        }

        public BookMarkModelList(IEnumerable<BookMarkModel> items) : base(items)
        {
        }

        /// <summary>Textbook, name and owner of the bookmarks when they travel in a package file.</summary>
        public string BookID { get; set; }
        public string BookName { get; set; }
        public string UserId { get; set; }
    }
}
