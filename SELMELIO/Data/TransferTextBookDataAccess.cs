using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>
    /// Reads and writes the user's textbooks and their download state (table TransferTextbook), the
    /// download records of the "Dtp" shelf (table DownloadRecord) and pending updates (table UpdateTextbook).
    /// </summary>
    public class TransferTextBookDataAccess
    {
        private static readonly int[] FinishedStates = { (int)TransferState.Transferred, (int)TransferState.Finished, (int)TransferState.Completed };

        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        // shelf

        /// <summary>All textbooks on the shelf, most recently added first.</summary>
        public List<TransferTextbookModel> GetMyTextBooks()
        {
            return Conn.Table<TransferTextbookModel>().OrderByDescending(t => t.AddTime).ToList();
        }

        /// <summary>The shelf filtered by school stage, subject and publisher; "全部" (all) or empty leaves a filter out.</summary>
        public List<TransferTextbookModel> GetMyTextBooks(string xd, string xk, string ly)
        {
            return GetMyTextBooks().Where(t => Matches(t.XD, xd) && Matches(t.XK, xk) && Matches(t.LYCN, ly)).ToList();
        }

        public TransferTextbookModel GetTBsByTbId(string tbId)
        {
            return Conn.Table<TransferTextbookModel>().Where(t => t.ID == tbId).FirstOrDefault();
        }

        public TransferTextbookModel GetTrasnTbByID(string id, string userId)
        {
            return Conn.Table<TransferTextbookModel>().Where(t => t.ID == id && t.UserID == userId).FirstOrDefault();
        }

        public TransferTextbookModel GetTransferBookIsExists(string tbId)
        {
            return Conn.Table<TransferTextbookModel>().Where(t => t.ID == tbId).FirstOrDefault();
        }

        /// <summary>The user's textbooks whose download has finished.</summary>
        public TransferTextbookModelList GetUserDownloadedFinishTextbooks(string userId)
        {
            return new TransferTextbookModelList(Conn.Table<TransferTextbookModel>()
                .Where(t => t.UserID == userId).ToList()
                .Where(t => t.TransProgress >= 100 || FinishedStates.Contains(t.State)));
        }

        /// <summary>The id of the user's next textbook waiting for download, or null.</summary>
        public string GetFirstTransTBId(string userId)
        {
            int waiting = (int)TransferState.Waiting;
            return Conn.Table<TransferTextbookModel>().Where(t => t.UserID == userId && t.State == waiting)
                .OrderBy(t => t.DOrder).FirstOrDefault()?.ID;
        }

        /// <summary>Whether the user's textbook is stored in one of the two states.</summary>
        public bool IsExistsTransferBook(string id, string userId, TransferState state1, TransferState state2)
        {
            int s1 = (int)state1, s2 = (int)state2;
            return Conn.Table<TransferTextbookModel>().Where(t => t.ID == id && t.UserID == userId && (t.State == s1 || t.State == s2)).Count() > 0;
        }

        /// <summary>Replaces the stored record of the textbook with the model.</summary>
        public void UpdateTB(TransferTextbookModel model)
        {
            Conn.RunInTransaction(() =>
            {
                Conn.Execute("DELETE FROM TransferTextbook WHERE ID = ? AND UserID IS ?", model.ID, model.UserID);
                Conn.Insert(model);
            });
        }

        public int DelTB(string tbId)
        {
            return Conn.Execute("DELETE FROM TransferTextbook WHERE ID = ?", tbId);
        }

        public int UpdateOpenTimeByID(string userId, string bookId, string openTime)
        {
            return Conn.Execute("UPDATE TransferTextbook SET opentime = ? WHERE UserID = ? AND ID = ?",
                openTime, userId, bookId);
        }

        /// <summary>Stores the textbook behind a download (table Textbooks).</summary>
        public void AddTransferTextBooksInfo(TextbookModel model)
        {
            Conn.InsertOrReplace(model);
        }

        public int DeleteTransferTextBooksInfoById(string id, string userId, TransferState state)
        {
            return Conn.Execute("DELETE FROM TransferTextbook WHERE ID = ? AND UserID = ? AND State = ?", id, userId, (int)state);
        }

        public int UpdateTransferTextBooksInfoState(TransferTextbookModel model)
        {
            return Conn.Execute("UPDATE TransferTextbook SET State = ? WHERE ID = ? AND UserID = ?", model.State, model.ID, model.UserID);
        }

        public int UpdateTransferProgessById(TransferTextbookModel model)
        {
            return Conn.Execute("UPDATE TransferTextbook SET Progress = ? WHERE ID = ? AND UserID = ?", model.Progress, model.ID, model.UserID);
        }

        /// <summary>Sets the state of every downloaded chapter record of the textbook.</summary>
        public int UpdateChaptersInfoState(string id, int state)
        {
            return Conn.Execute("UPDATE TransferChapters SET State = ? WHERE TbId = ?", state, id);
        }

        /// <summary>The transfer records of a textbook as a table (for export).</summary>
        public DataTable GetBookTransferInfo(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM TransferTextbook WHERE ID = ?", bookId);
        }

        /// <summary>Creates the folder, trying up to retryCount times while it is locked; returns whether it exists.</summary>
        public bool CreateObjPath(string dirPath, int retryCount)
        {
            for (int i = 0; i < Math.Max(1, retryCount); i++)
            {
                try
                {
                    Directory.CreateDirectory(dirPath);
                    return true;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
            return Directory.Exists(dirPath);
        }

        // the "Dtp" shelf: records keyed by the book id (Id)

        public DataTable GetBookInfoByBookid(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM TransferTextbook WHERE ID = ?", bookId);
        }

        public DataTable GetDownTbInfoByID(string bookId)
        {
            return GetBookInfoByBookid(bookId);
        }

        public int DelDownTbInfo(string bookId)
        {
            return Conn.Execute("DELETE FROM TransferTextbook WHERE ID = ?", bookId);
        }

        public int DelTextbook(string bookId)
        {
            return Conn.Execute("DELETE FROM Textbooks WHERE TextbookId = ?", bookId);
        }

        public void AddDownloadRecord(string bookId, string state, string downloadTime, string classCategory)
        {
            Conn.RunInTransaction(() =>
            {
                Conn.Execute("DELETE FROM DownloadRecord WHERE Id = ?", bookId);
                Conn.Insert(new DownloadRecordTextbookModel { Id = bookId, STATE = state, DownloadTime = downloadTime, ClassCategory = classCategory });
            });
        }

        /// <summary>The download record of a book (columns Id, STATE, DownloadTime, ClassCategory, DownloadType).</summary>
        public DataTable GetDownloadRecord(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM DownloadRecord WHERE Id = ?", bookId);
        }

        /// <summary>The download record of a book, or of the latest downloaded book when bookId is empty.</summary>
        public DownloadRecordTextbookModel GetMyBookRecord(string bookId)
        {
            if (string.IsNullOrEmpty(bookId))
            {
                return Conn.FindWithQuery<DownloadRecordTextbookModel>("SELECT * FROM DownloadRecord ORDER BY DownloadTime DESC LIMIT 1");
            }
            return Conn.FindWithQuery<DownloadRecordTextbookModel>("SELECT * FROM DownloadRecord WHERE Id = ?", bookId);
        }

        public int DelDownLoadRecord(string bookId)
        {
            return Conn.Execute("DELETE FROM DownloadRecord WHERE Id = ?", bookId);
        }

        public int UpdateDownloadType(string bookId, int downloadType)
        {
            return Conn.Execute("UPDATE DownloadRecord SET DownloadType = ? WHERE Id = ?", downloadType, bookId);
        }

        /// <summary>After a cancelled update the record is the finished download of the old version again.</summary>
        public int UpdateOldDownloadRecord(string bookId, string oldVersion)
        {
            return Conn.Execute("UPDATE DownloadRecord SET STATE = ? WHERE Id = ?", ((int)TransferState.Complete).ToString(), bookId);
        }

        /// <summary>After a cancelled update the shelf book has its old version again.</summary>
        public int UpdateOldTextbooks(string bookId, string oldVersion)
        {
            int version;
            int.TryParse(oldVersion, out version);
            return Conn.Execute("UPDATE TransferTextbook SET Version = ? WHERE ID = ?", version, bookId);
        }

        /// <summary>
        /// The pending update of a book (columns Id, OldVersion, DownloadVersion, Level, RelVerDate, StopDate, LastestTime).
        /// </summary>
        public DataTable GetUpdateTextbookInfo(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM UpdateTextbook WHERE Id = ?", bookId);
        }

        public int DelUpdateTextbook(string bookId)
        {
            return Conn.Execute("DELETE FROM UpdateTextbook WHERE Id = ?", bookId);
        }

        private static bool Matches(string value, string filter)
        {
            return string.IsNullOrEmpty(filter) || filter == "全部" || value == filter;
        }
    }
}
