using System.Collections.Generic;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>书签的读写（Bookmark表）</summary>
    public class BookmarkDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>用户在某教材中的全部书签（含已删除的），按页码排序</summary>
        public BookMarkModelList GetBookMarkByTbid(string tbId, string userId)
        {
            return new BookMarkModelList(Conn.Table<BookMarkModel>().Where(b => b.TbID == tbId && b.UsreID == userId).OrderBy(b => b.PageNum));
        }

        /// <summary>用户在某教材中指定删除标记的书签（0：未删除）</summary>
        public BookMarkModelList GetBookMarkByTbid(string tbId, string userId, int delFlg)
        {
            return new BookMarkModelList(Conn.Table<BookMarkModel>().Where(b => b.TbID == tbId && b.UsreID == userId && b.DelFlg == delFlg).OrderBy(b => b.PageNum));
        }

        /// <summary>保存书签，替换同一用户同ID的书签</summary>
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
