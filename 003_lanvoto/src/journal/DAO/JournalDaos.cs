/*
 * Local database records of the journal transfer code (sqlite-net through lanvoto.dao.DBHelper):
 * transfer rows of journals (table TransferJournalModel), their file rows (TransferChapters), chapters,
 * textbooks, resources, user resources and bookmarks. Every call answers with a GlobalResult whose Code
 * is ErrCode.SUCCESS or the error (Desc holds the message, Data the rows read).
 */
using System;
using System.Collections.Generic;
using lanvoto.dao;
using lanvoto.journal.DAO.ODBC;
using Newtonsoft.Json;
using SELMELIO.Models;
using SQLite;

namespace lanvoto.journal.DAO
{
    internal class GlobalResult
    {
        public int Code { get; set; }
        public string Desc { get; set; }
        public object Data { get; set; }

        /// <summary>Runs the database work; an exception becomes a failed result.</summary>
        internal static GlobalResult Run(Func<SQLiteConnection, object> work)
        {
            try
            {
                using (SQLiteConnection conn = DBHelper.Connection.GetConnection())
                {
                    return new GlobalResult { Code = ErrCode.SUCCESS, Data = work(conn) };
                }
            }
            catch (Exception ex)
            {
                return new GlobalResult { Code = ErrCode.TSS_SQL_FAILED, Desc = ex.Message };
            }
        }
    }

    /// <summary>WHERE conditions of the DAOs (one '?' each).</summary>
    internal static class SqlCondition
    {
        public const string USER_ID = "UserId = ?";
        public const string USER_JN = "UserJn = ?";
        public const string TB_ID = "TbId = ?";
        /// <summary>TbId of the placeholder row of an account that downloads nothing.</summary>
        public const string STR_NO_TB = "-1";
    }

    internal class TransTBRecordDao
    {
        /// <summary>Stores the transfer row of a textbook, replacing the one of the same textbook and direction.</summary>
        public GlobalResult AddRecord(TransferJournalModel record)
        {
            return GlobalResult.Run(conn =>
            {
                conn.Execute("DELETE FROM TransferJournalModel WHERE TbId = ? AND TransType = ?", record.TbId, record.TransType);
                return conn.Insert(record);
            });
        }

        public GlobalResult UpdateTransferTb(TransferJournalModel record)
        {
            return AddRecord(record);
        }

        public GlobalResult UpdateState(string tbId, TransferState state)
        {
            return GlobalResult.Run(conn => conn.Execute("UPDATE TransferJournalModel SET State = ? WHERE TbId = ?", (int)state, tbId));
        }

        public GlobalResult DeleteByTbID(string tbId, int transType)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM TransferJournalModel WHERE TbId = ? AND TransType = ?", tbId, transType));
        }

        /// <summary>Adds the rows that match the condition (a WHERE clause when bWhere, else a whole query) to the list.</summary>
        public GlobalResult SelectBySql(string sql, bool bWhere, List<TransferJournalModel> records)
        {
            return GlobalResult.Run(conn =>
            {
                records.AddRange(conn.Query<TransferJournalModel>(bWhere ? "SELECT * FROM TransferJournalModel WHERE " + sql : sql));
                return records;
            });
        }

        /// <summary>The rows that match the condition with its '?' values; Data is the list.</summary>
        public GlobalResult SelectBySql(string sql, string[] args, bool bWhere)
        {
            return SelectBySql2(bWhere ? "SELECT * FROM TransferJournalModel WHERE " + sql : sql, args);
        }

        private GlobalResult SelectBySql2(string sql, object[] args)
        {
            return GlobalResult.Run(conn => conn.Query<TransferJournalModel>(sql, args));
        }

        /// <summary>The transfer row of a textbook, or null.</summary>
        public TransferJournalModel GetRecord(string tbId)
        {
            var rows = SelectBySql(SqlCondition.TB_ID, new[] { tbId }, true).Data as List<TransferJournalModel>;
            return rows != null && rows.Count > 0 ? rows[0] : null;
        }
    }

    internal class TransChaptersRecordsDao
    {
        /// <summary>Stores the file rows; a row without Id gets a new one.</summary>
        public GlobalResult InsertChapterDatas(List<TransferChapterModel> chapters)
        {
            chapters.ForEach(c => c.Id = c.Id ?? Guid.NewGuid().ToString("N"));
            return GlobalResult.Run(conn => conn.InsertAll(chapters));
        }

        public GlobalResult SelectBySql(string sql, bool bWhere, List<TransferChapterModel> chapters)
        {
            return GlobalResult.Run(conn =>
            {
                chapters.AddRange(conn.Query<TransferChapterModel>(bWhere ? "SELECT rowid, * FROM TransferChapters WHERE " + sql : sql));
                return chapters;
            });
        }

        public GlobalResult UpdateRecordById(TransferChapterModel chapter)
        {
            return GlobalResult.Run(conn => conn.Execute("UPDATE TransferChapters SET State = ?, Downloaded = ? WHERE Id = ?", chapter.State, chapter.Downloaded, chapter.Id));
        }

        public GlobalResult UpdateState(string resId, TransferState state)
        {
            return GlobalResult.Run(conn => conn.Execute("UPDATE TransferChapters SET State = ? WHERE ResId = ?", (int)state, resId));
        }

        /// <summary>Deletes the file rows of a textbook in one direction (bAll: whatever their state).</summary>
        public GlobalResult DeleteByTbID(string tbId, int transType, bool bAll = false)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM TransferChapters WHERE TbId = ? AND TransType = ?"
                + (bAll ? "" : " AND State != " + (int)TransferState.STATE_DOWNLOAD_FINISHED), tbId, transType));
        }

        public GlobalResult DeleteById(string id)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM TransferChapters WHERE Id = ?", id));
        }
    }

    internal class ChapterDao
    {
        /// <summary>Stores the chapters of a server reply (a JSON list); bReplace first removes the textbook's chapters.</summary>
        public GlobalResult AddChapterMdls(string json, bool bReplace)
        {
            return GlobalResult.Run(conn =>
            {
                var chapters = JsonConvert.DeserializeObject<List<ChaptersModel>>(json) ?? new List<ChaptersModel>();
                if (bReplace && chapters.Count > 0)
                {
                    conn.Execute("DELETE FROM Chapters WHERE TbId = ?", chapters[0].TbId);
                }
                return conn.InsertAll(chapters);
            });
        }

        /// <summary>The stored transfer row of the textbook (TSS_FILE_BOOK_EMPTY when it is not stored).</summary>
        public GlobalResult GetBookChapters(string tbId, out TransferJournalModel textbookInfo)
        {
            textbookInfo = new TransTBRecordDao().GetRecord(tbId);
            return new GlobalResult { Code = textbookInfo == null ? ErrCode.TSS_FILE_BOOK_EMPTY : ErrCode.SUCCESS };
        }

        /// <summary>Gives the textbook's chapters the new title and marks them unread.</summary>
        public GlobalResult UpdateReadFlgAndCphtTitle(string tbId, string chptrIds, string chapterTitle)
        {
            return GlobalResult.Run(conn => conn.Execute("UPDATE Chapters SET ChapterTitle = ?, Status = NULL WHERE TbId = ? AND ChptrIds = ?", chapterTitle, tbId, chptrIds));
        }

        public GlobalResult InsertChapterInfo(string userId, List<ChaptersModel> chapters)
        {
            chapters.ForEach(c => c.UserId = userId);
            return GlobalResult.Run(conn => conn.InsertAll(chapters));
        }

        /// <summary>Data is the textbook's ChaptersModelList.</summary>
        public GlobalResult SelectByTbId(string tbId)
        {
            return GlobalResult.Run(conn => new ChaptersModelList(conn.Query<ChaptersModel>("SELECT * FROM Chapters WHERE TbId = ?", tbId)));
        }

        public GlobalResult DeleteBookChapters(string tbId, string userId)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM Chapters WHERE TbId = ? AND UserId = ?", tbId, userId));
        }
    }

    internal class TextBooksDao
    {
        /// <summary>Resource version of the stored transfer row of the textbook ("" when none).</summary>
        public string GetResVersionByTbId(string tbId)
        {
            return new TransTBRecordDao().GetRecord(tbId)?.TBResVer ?? string.Empty;
        }

        public GlobalResult DeleteRecordById(string tbId)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM Textbooks WHERE TextbookId = ?", tbId));
        }
    }

    internal class ResourcesDao
    {
        public GlobalResult DeleteResMdlByResId(string condition, params string[] args)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM Resources WHERE " + condition, args));
        }
    }

    /// <summary>A user's resources to delete (by user).</summary>
    internal class UserResoures
    {
        public string UserId { get; set; }
    }

    internal class UserResourcesDao
    {
        public List<GlobalResult> DeleteRecord(UserResoures userRes)
        {
            return new List<GlobalResult> { GlobalResult.Run(conn => conn.Execute("DELETE FROM UserResource WHERE UserID = ?", userRes.UserId)) };
        }
    }

    internal class BookmarkDao
    {
        public GlobalResult DeleteTextBookInfo(string condition, params string[] args)
        {
            return GlobalResult.Run(conn => conn.Execute("DELETE FROM Bookmark WHERE " + condition, args));
        }
    }

    internal class OpenTBHistoryDao
    {
    }
}

namespace lanvoto.journal.DAO.ODBC
{
    /// <summary>Result codes of the DAOs and the download queue; TSS_SQL_ERROR is the text code of a database failure.</summary>
    internal static class ErrCode
    {
        public const int SUCCESS = 0;
        public const string TSS_SQL_ERROR = "TSS_SQL_ERROR";
        public const int TSS_SQL_FAILED = 100;
        public const int TSS_SQL_ITEM_NOT_FOUND = 101;
        public const int TSS_FILE_BOOK_EMPTY = 102;
        /// <summary>The queue holds no item of the book (nothing runs); one more is "running".</summary>
        public const int TSS_1STHALF_CODE_NO_TASKITEM = 0;
        /// <summary>The item was taken out of the waiting queue while it runs (suspended in place).</summary>
        public const int TSS_FROMTASKER_TASKITEM_RUNNING = 1;
        public const int TSS_QUEUE_ITEM_NOT_REMOVED = 1;
        public const int TSS_1STHALF_CODE_SUS_NOT_PROPER = 1;
        public const int TSS_QUEUE_ITEM_REMOVE_BUT_RUNNING = 2;
    }

    internal static class MsgCode
    {
        public const string SUCCESSED = "SUCCESSED";
        public const string BS_TB_EXIST = "BS_TB_EXIST";
    }
}
