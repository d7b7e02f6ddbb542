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
    /// 用户教材及其下载状态（TransferTextbook表）、"Dtp"书架的下载记录（DownloadRecord表）和待更新教材（UpdateTextbook表）的读写
    /// </summary>
    public class TransferTextBookDataAccess
    {
        private static readonly int[] FinishedStates = { (int)TransferState.Transferred, (int)TransferState.Finished, (int)TransferState.Completed };

        private static SQLiteConnection Conn
        {
            get { return SQLiteHelper.SqliteConn; }
        }

        // 书架

        /// <summary>书架上的全部教材，最近添加的在前</summary>
        public List<TransferTextbookModel> GetMyTextBooks()
        {
            return Conn.Table<TransferTextbookModel>().OrderByDescending(t => t.AddTime).ToList();
        }

        /// <summary>按学段、学科、出版社筛选书架；"全部"或为空时不按该项筛选</summary>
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
            return GetTBsByTbId(tbId);
        }

        /// <summary>用户已下载完成的教材</summary>
        public TransferTextbookModelList GetUserDownloadedFinishTextbooks(string userId)
        {
            return new TransferTextbookModelList(Conn.Table<TransferTextbookModel>()
                .Where(t => t.UserID == userId).ToList()
                .Where(t => t.TransProgress >= 100 || FinishedStates.Contains(t.State)));
        }

        /// <summary>用户下一本等待下载的教材id，没有则为null</summary>
        public string GetFirstTransTBId(string userId)
        {
            int waiting = (int)TransferState.Waiting;
            return Conn.Table<TransferTextbookModel>().Where(t => t.UserID == userId && t.State == waiting)
                .OrderBy(t => t.DOrder).FirstOrDefault()?.ID;
        }

        /// <summary>用户的教材是否以两种状态之一存在</summary>
        public bool IsExistsTransferBook(string id, string userId, TransferState state1, TransferState state2)
        {
            int s1 = (int)state1, s2 = (int)state2;
            return Conn.Table<TransferTextbookModel>().Where(t => t.ID == id && t.UserID == userId && (t.State == s1 || t.State == s2)).Count() > 0;
        }

        /// <summary>用model替换该教材的已存记录</summary>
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

        /// <summary>保存下载对应的教材（Textbooks表）</summary>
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

        /// <summary>设置该教材所有已下载章节记录的状态</summary>
        public int UpdateChaptersInfoState(string id, int state)
        {
            return Conn.Execute("UPDATE TransferChapters SET State = ? WHERE TbId = ?", state, id);
        }

        /// <summary>教材的传输记录表（用于导出）</summary>
        public DataTable GetBookTransferInfo(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM TransferTextbook WHERE ID = ?", bookId);
        }

        /// <summary>创建目录，被占用时最多重试retryCount次；返回目录是否存在</summary>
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

        // "Dtp"书架：记录以教材id（Id）为键

        public DataTable GetBookInfoByBookid(string bookId)
        {
            return GetBookTransferInfo(bookId);
        }

        public DataTable GetDownTbInfoByID(string bookId)
        {
            return GetBookInfoByBookid(bookId);
        }

        public int DelDownTbInfo(string bookId)
        {
            return DelTB(bookId);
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

        /// <summary>教材的下载记录（列Id、STATE、DownloadTime、ClassCategory、DownloadType）</summary>
        public DataTable GetDownloadRecord(string bookId)
        {
            return SQLiteHelper.ExecuteDataTable(Conn, "SELECT * FROM DownloadRecord WHERE Id = ?", bookId);
        }

        /// <summary>教材的下载记录，bookId为空时取最近下载的教材</summary>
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

        /// <summary>取消更新后，记录恢复为旧版本的下载完成</summary>
        public int UpdateOldDownloadRecord(string bookId, string oldVersion)
        {
            return Conn.Execute("UPDATE DownloadRecord SET STATE = ? WHERE Id = ?", ((int)TransferState.Complete).ToString(), bookId);
        }

        /// <summary>取消更新后，书架上的教材恢复旧版本</summary>
        public int UpdateOldTextbooks(string bookId, string oldVersion)
        {
            int version;
            int.TryParse(oldVersion, out version);
            return Conn.Execute("UPDATE TransferTextbook SET Version = ? WHERE ID = ?", version, bookId);
        }

        /// <summary>
        /// 教材的待更新信息（列Id、OldVersion、DownloadVersion、Level、RelVerDate、StopDate、LastestTime）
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
