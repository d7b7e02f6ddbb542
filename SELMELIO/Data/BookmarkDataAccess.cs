using System.Collections.Generic;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>Reads and writes the bookmarks (table Bookmark).</summary>
    public class BookmarkDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>All bookmarks of the user in a textbook, deleted ones included, by page.</summary>
        public BookMarkModelList GetBookMarkByTbid(string tbId, string userId)
        {
            return new BookMarkModelList(Conn.Table<BookMarkModel>().Where(b => b.TbID == tbId && b.UsreID == userId).OrderBy(b => b.PageNum));
        }

        /// <summary>The bookmarks of the user in a textbook with the given delete flag (0: not deleted).</summary>
        public BookMarkModelList GetBookMarkByTbid(string tbId, string userId, int delFlg)
        {
            return new BookMarkModelList(Conn.Table<BookMarkModel>().Where(b => b.TbID == tbId && b.UsreID == userId && b.DelFlg == delFlg).OrderBy(b => b.PageNum));
        }

        /// <summary>Stores the bookmarks, replacing those of the same user with the same ID.</summary>
        public void InsertBookMarks(IEnumerable<BookMarkModel> bookmarks)
        {
            Conn.RunInTransaction(() =>
            {
                foreach (var bookmark in bookmarks)
                {
                    Conn.Execute("DELETE FROM Bookmark WHERE ID = ? AND UsreID IS ?", bookmark.ID, bookmark.UsreID);
                    Conn.Insert(bookmark);
                }
            });
        }

        public int UpdateBookmarkDelFlg(string id, int delFlg, string lastModifyTime)
        {
            return Conn.Execute("UPDATE Bookmark SET DelFlg = ?, LastModifyTime = ? WHERE ID = ?", delFlg, lastModifyTime, id);
        }

        public int DelBookMark(string id)
        {
            return Conn.Execute("DELETE FROM Bookmark WHERE ID = ?", id);
        }

        public int DelBookMarks(string tbId, string userId)
        {
            return Conn.Execute("DELETE FROM Bookmark WHERE TbID = ? AND UsreID = ?", tbId, userId);
        }
    }
}
