using System.Linq;
using SELMELIO.Data;
using SELMELIO.LocalDB;

namespace SELMELIO.Models
{
    /// <summary>从数据源读取的教材知识（章节所属教材）；目前只支持本地数据库</summary>
    public class DataText
    {
        /// <summary>以本地数据库（SQLiteHelper）为数据源</summary>
        public const string DataTextLocal = "local";

        /// <summary>
        /// 章节所属的教材，优先取用户自己的章节行；数据源不是本地、或章节或其教材未保存时data为null
        /// </summary>
        public SELMELIO.SDKParamter.DataText.GetBookKnowLedge GetGetBookKnowLedge(string source, string userId, string chapterId)
        {
            var result = new SELMELIO.SDKParamter.DataText.GetBookKnowLedge();
            if (source != DataTextLocal)
            {
                return result;
            }
            var chapter = SQLiteHelper.SqliteConn.Table<ChaptersModel>().Where(c => c.ChapterId == chapterId).ToList()
                .OrderBy(c => c.UserId == userId ? 0 : 1).FirstOrDefault();
            TextbookModel book = chapter == null ? null : new TextbooksDataAccess().GetTexbooksInfoByID(chapter.TbId);
            if (book != null)
            {
                result.data = new SELMELIO.SDKParamter.DataText.BookKnowLedgeData { book_id = book.TextbookId, book_name = book.BookName ?? book.Name };
            }
            return result;
        }
    }
}

namespace SELMELIO.SDKParamter.DataText
{
    public class GetBookKnowLedge
    {
        public BookKnowLedgeData data { get; set; }
    }

    public class BookKnowLedgeData
    {
        public string book_id { get; set; }

        public string book_name { get; set; }
    }
}
