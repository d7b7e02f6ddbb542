using System.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>章节下载记录的读写（TransferChapters表）</summary>
    public class TransferChaptersDataAccess
    {
        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        /// <summary>用户在某教材中的章节记录</summary>
        public TransferChapterModelList GetTransedChapters(string userId, string tbId)
        {
            return new TransferChapterModelList(Conn.Table<TransferChapterModel>().Where(c => c.UserJn == userId && c.TbId == tbId));
        }

        /// <summary>教材的章节记录表（用于导出）</summary>
        public DataTable GetTransferState(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM TransferChapters WHERE TbId = ?", bookId);
        }

        /// <summary>教材有已下载章节时返回其记录（本地表不存学科：SubjectID为None），否则为null</summary>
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

        /// <summary>保存导入教材包的章节状态</summary>
        public bool Add(TransferChaptersFilesInfoModel info)
        {
            return Conn.Insert(ToRecord(info)) == 1;
        }

        public bool Update(TransferChaptersFilesInfoModel info)
        {
            return Conn.Execute("UPDATE TransferChapters SET TbId = ?, UserJn = ?, State = ?, LocalPath = ? WHERE ChapterId = ?",
                info.TextbookId, info.UserId, info.State, info.LocalPath, info.ChapterId) > 0;
        }

        /// <summary>设置章节记录的状态；没有记录时返回false</summary>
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

    /// <summary>按已存记录检查一本教材的下载</summary>
    public class TransferDataAccess
    {
        private readonly TransferTextbookModel mTransTB;

        public TransferDataAccess(TransferTextbookModel transTB)
        {
            mTransTB = transTB;
        }

        /// <summary>教材是否有章节记录且全部传输完成</summary>
        public bool IsCompleted()
        {
            var conn = SQLiteHelper.SqliteConn;
            int total = conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ?", mTransTB.ID);
            int done = conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ? AND State = ?", mTransTB.ID, (int)TransferState.Transferred);
            return total > 0 && total == done;
        }

        /// <summary>教材是否已存在本地且封面图片在磁盘上</summary>
        public bool CheckTBIsSuccess()
        {
            return new TextbooksDataAccess().ExistsThumbForTBook(mTransTB.ID);
        }
    }
}
