using System.Data;
using System.Linq;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>教材章节的读写（Chapters表）</summary>
    public class ChaptersDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>按目录顺序获取教材的章节</summary>
        public ChaptersModelList GetChaptersByTbId(string tbId)
        {
            return new ChaptersModelList(Conn.Query<ChaptersModel>(
                "SELECT * FROM Chapters WHERE TbId = ? OR VBOOKID = ? ORDER BY IORDER, rowid", tbId, tbId));
        }

        public ChaptersModelList GetChaptersByBookID(string bookId)
        {
            return GetChaptersByTbId(bookId);
        }

        /// <summary>页码范围包含该页的最内层章节，没有则为null</summary>
        public ChaptersModel GetChaptersByPageNum(string tbId, int pageNum)
        {
            return Conn.FindWithQuery<ChaptersModel>(
                "SELECT * FROM Chapters WHERE TbId = ? AND CAST(StartIndex AS INTEGER) <= ? AND CAST(EndIndex AS INTEGER) >= ?"
                + " ORDER BY CAST(EndIndex AS INTEGER) - CAST(StartIndex AS INTEGER) LIMIT 1", tbId, pageNum, pageNum);
        }

        /// <summary>教材的章节表（用于导出）</summary>
        public DataTable GetTbSectionList(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM Chapters WHERE TbId = ? ORDER BY IORDER, rowid", bookId);
        }

        public bool IsExistCapterByChapterId(string chapterId, string textbookId)
        {
            return Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM Chapters WHERE ID = ? AND TbId = ?", chapterId, textbookId) > 0;
        }

        /// <summary>保存导入教材包的一条目录</summary>
        public bool Add(ChapterModel chapter)
        {
            return Conn.Insert(ToChapter(chapter)) == 1;
        }

        /// <summary>用导入的教材包更新已存的目录</summary>
        public void Adjust(ChapterModel chapter)
        {
            Conn.Execute("UPDATE Chapters SET Name = ?, ChapterName = ?, PId = ?, StartIndex = ?, EndIndex = ? WHERE ID = ? AND TbId = ?",
                chapter.ChapterName, chapter.ChapterName, chapter.ParentId, chapter.StartIndex, chapter.EndIndex, chapter.ChapterId, chapter.TextbookId);
        }

        /// <summary>是否已存有该服务器主键的章节</summary>
        public bool CheckChapters(string pkId)
        {
            return Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM Chapters WHERE pkId = ?", pkId) > 0;
        }

        public void AddChapters(ChaptersModelList chapters)
        {
            Conn.RunInTransaction(() =>
            {
                foreach (var chapter in chapters)
                {
                    Conn.Insert(Keyed(chapter));
                }
            });
        }

        /// <summary>替换服务器主键相同的已存章节</summary>
        public void UpdateChapters(ChaptersModelList chapters)
        {
            Conn.RunInTransaction(() =>
            {
                foreach (var chapter in chapters)
                {
                    Conn.Execute("DELETE FROM Chapters WHERE pkId = ?", chapter.pkId);
                    Conn.Insert(Keyed(chapter));
                }
            });
        }

        private static ChaptersModel Keyed(ChaptersModel chapter)
        {
            if (string.IsNullOrEmpty(chapter.TbId))
            {
                chapter.TbId = chapter.VBOOKID;
            }
            if (string.IsNullOrEmpty(chapter.ID))
            {
                chapter.ID = chapter.VSTRINGID ?? chapter.pkId;
            }
            return chapter;
        }

        private static ChaptersModel ToChapter(ChapterModel chapter)
        {
            return new ChaptersModel
            {
                ID = chapter.ChapterId,
                ChapterId = chapter.ChapterId,
                TbId = chapter.TextbookId,
                PId = chapter.ParentId,
                Name = chapter.ChapterName,
                ChapterName = chapter.ChapterName,
                StartIndex = chapter.StartIndex,
                EndIndex = chapter.EndIndex
            };
        }
    }
}
