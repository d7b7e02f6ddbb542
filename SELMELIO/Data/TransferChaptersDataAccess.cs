using System.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>Reads and writes the download records of chapters (table TransferChapters).</summary>
    public class TransferChaptersDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>The chapter records the user has of a textbook.</summary>
        public TransferChapterModelList GetTransedChapters(string userId, string tbId)
        {
            return new TransferChapterModelList(Conn.Table<TransferChapterModel>().Where(c => c.UserJn == userId && c.TbId == tbId));
        }

        /// <summary>The chapter records of a textbook as a table (for export).</summary>
        public DataTable GetTransferState(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM TransferChapters WHERE TbId = ?", bookId);
        }

        /// <summary>The textbook's record when it has downloaded chapters (the local tables keep no subject: SubjectID None), else null.</summary>
        public eBookRow GetEntityBook(string textBookId)
        {
            bool exists = Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ?", textBookId) > 0;
            return exists ? new eBookRow { BookId = textBookId } : null;
        }

        public bool Exist(string chapterId)
        {
            return IsExistsChapter(chapterId);
        }

        public bool IsExistsChapter(string chapterId)
        {
            return Conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE ChapterId = ?", chapterId) > 0;
        }

        /// <summary>Stores the chapter state of an imported package.</summary>
        public bool Add(TransferChaptersFilesInfoModel info)
        {
            return Conn.Insert(ToRecord(info)) == 1;
        }

        public bool Update(TransferChaptersFilesInfoModel info)
        {
            return Conn.Execute("UPDATE TransferChapters SET TbId = ?, UserJn = ?, State = ?, LocalPath = ? WHERE ChapterId = ?",
                info.TextbookId, info.UserId, info.State, info.LocalPath, info.ChapterId) > 0;
        }

        /// <summary>Sets the state of a chapter record; false when there is none.</summary>
        public bool SaveChapterState(string chapterId, TransferState state)
        {
            return Conn.Execute("UPDATE TransferChapters SET State = ? WHERE ChapterId = ?", (int)state, chapterId) > 0;
        }

        private static TransferChapterModel ToRecord(TransferChaptersFilesInfoModel info)
        {
            return new TransferChapterModel
            {
                Id = info.ChapterId,
                ChapterId = info.ChapterId,
                TbId = info.TextbookId,
                UserJn = info.UserId,
                State = info.State,
                LocalPath = info.LocalPath
            };
        }
    }

    /// <summary>Checks the download of one textbook against the stored records.</summary>
    public class TransferDataAccess
    {
        private readonly TransferTextbookModel mTransTB;

        public TransferDataAccess(TransferTextbookModel transTB)
        {
            mTransTB = transTB;
        }

        /// <summary>Whether the textbook has chapter records and all of them are transferred.</summary>
        public bool IsCompleted()
        {
            var conn = SQLiteHelper.SqliteConn;
            int total = conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ?", mTransTB.ID);
            int done = conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ? AND State = ?", mTransTB.ID, (int)TransferState.Transferred);
            return total > 0 && total == done;
        }

        /// <summary>Whether the textbook is stored locally with a cover picture on disk.</summary>
        public bool CheckTBIsSuccess()
        {
            return new TextbooksDataAccess().ExistsThumbForTBook(mTransTB.ID);
        }
    }
}
