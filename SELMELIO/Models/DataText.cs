using System.Linq;
using SELMELIO.Data;
using SELMELIO.LocalDB;

namespace SELMELIO.Models
{
    /// <summary>Book knowledge (the book a chapter belongs to) read from a data source; only the local database is known.</summary>
    public class DataText
    {
        /// <summary>The local database (SQLiteHelper) as source.</summary>
        public const string DataTextLocal = "local";

        /// <summary>
        /// The book of the chapter, preferring the user's own chapter row; data stays null when the source is not
        /// local or the chapter or its book is not stored.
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
