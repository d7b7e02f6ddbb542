using System.Collections.Generic;
using System.Collections.ObjectModel;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>教材某页上的书签，存于Bookmark表；ID为TbID + FileName</summary>
    [Table("Bookmark")]
    public class BookMarkModel : BaseModel
    {
        private string mMarkName;

        public string ID { get; set; }
        public string TbID { get; set; }
        public string UsreID { get; set; }
        /// <summary>页面文件名（页码文本）</summary>
        public string FileName { get; set; }
        public int PageNum { get; set; }
        public int SortNum { get; set; }
        public string LastModifyTime { get; set; }
        /// <summary>书签已删除时为1（保留到下次云同步）</summary>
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

        /// <summary>书签随教材包文件传递时的教材、名称和所有者</summary>
        public string BookID { get; set; }
        public string BookName { get; set; }
        public string UserId { get; set; }
    }
}
