using System.Data;
using System.Linq;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>Reads and writes the chapters of the textbooks (table Chapters).</summary>
    public class ChaptersDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>The chapters of a textbook in catalogue order.</summary>
        public ChaptersModelList GetChaptersByTbId(string tbId)
        {
            return new ChaptersModelList(Conn.Query<ChaptersModel>(
                "SELECT * FROM Chapters WHERE TbId = ? OR VBOOKID = ? ORDER BY IORDER, rowid", tbId, tbId));
        }

        public ChaptersModelList GetChaptersByBookID(string bookId)
        {
            return GetChaptersByTbId(bookId);
        }

        /// <summary>The innermost chapter whose page range holds the page, or null.</summary>
        public ChaptersModel GetChaptersByPageNum(string tbId, int pageNum)
        {
            return Conn.FindWithQuery<ChaptersModel>(
                "SELECT * FROM Chapters WHERE TbId = ? AND CAST(StartIndex AS INTEGER) <= ? AND CAST(EndIndex AS INTEGER) >= ?"
                + " ORDER BY CAST(EndIndex AS INTEGER) - CAST(StartIndex AS INTEGER) LIMIT 1", tbId, pageNum, pageNum);
        }

        /// <summary>The chapters of a textbook as a table (for export).</summary>
        public DataTable GetTbSectionList(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM Chapters WHERE TbId = ? ORDER BY IORDER, rowid", bookId);
        }

        public bool IsExistCapterByChapterId(string chapterId, string textbookId)
        {
            return Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM Chapters WHERE ID = ? AND TbId = ?", chapterId, textbookId) > 0;
        }

        /// <summary>Stores a catalogue entry of an imported package.</summary>
        public bool Add(ChapterModel chapter)
        {
            return Conn.Insert(ToChapter(chapter)) == 1;
        }

        /// <summary>Updates the stored catalogue entry from an imported package.</summary>
        public void Adjust(ChapterModel chapter)
        {
            Conn.Execute("UPDATE Chapters SET Name = ?, ChapterName = ?, PId = ?, StartIndex = ?, EndIndex = ? WHERE ID = ? AND TbId = ?",
                chapter.ChapterName, chapter.ChapterName, chapter.ParentId, chapter.StartIndex, chapter.EndIndex, chapter.ChapterId, chapter.TextbookId);
        }

        /// <summary>Whether a chapter with this server key is stored.</summary>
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

        /// <summary>Replaces the stored chapters that have the same server key.</summary>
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
