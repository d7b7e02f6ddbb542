/*
 * 期刊传输代码的本地数据库记录(sqlite-net，经lanvoto.dao.DBHelper)：期刊传输行(表TransferJournalModel)、
 * 其文件行(TransferChapters)、章节、教材、资源、用户资源与书签。
 * 每次调用返回GlobalResult：Code为ErrCode.SUCCESS或错误码(Desc为消息，Data为读出的行)。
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

        /// <summary>执行数据库操作，异常时返回失败结果</summary>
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

    /// <summary>DAO的WHERE条件(各含一个'?')</summary>
    internal static class SqlCondition
    {
        public const string USER_ID = "UserId = ?";
        public const string USER_JN = "UserJn = ?";
        public const string TB_ID = "TbId = ?";
        /// <summary>不下载任何内容的账号的占位行TbId</summary>
        public const string STR_NO_TB = "-1";
    }

    internal class TransTBRecordDao
    {
        /// <summary>保存教材的传输行，替换同一教材同一方向的行</summary>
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

        /// <summary>将符合条件的行加入列表(bWhere时条件为WHERE子句，否则为整条查询)</summary>
        public GlobalResult SelectBySql(string sql, bool bWhere, List<TransferJournalModel> records)
        {
            return GlobalResult.Run(conn =>
            {
                records.AddRange(conn.Query<TransferJournalModel>(bWhere ? "SELECT * FROM TransferJournalModel WHERE " + sql : sql));
                return records;
            });
        }

        /// <summary>按条件及其'?'值查询的行，Data为列表</summary>
        public GlobalResult SelectBySql(string sql, string[] args, bool bWhere)
        {
            return SelectBySql2(bWhere ? "SELECT * FROM TransferJournalModel WHERE " + sql : sql, args);
        }

        private GlobalResult SelectBySql2(string sql, object[] args)
        {
            return GlobalResult.Run(conn => conn.Query<TransferJournalModel>(sql, args));
        }

        /// <summary>教材的传输行，无则为null</summary>
        public TransferJournalModel GetRecord(string tbId)
        {
            var rows = SelectBySql(SqlCondition.TB_ID, new[] { tbId }, true).Data as List<TransferJournalModel>;
            return rows != null && rows.Count > 0 ? rows[0] : null;
        }
    }

    internal class TransChaptersRecordsDao
    {
        /// <summary>保存文件行，无Id的行取新Id</summary>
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

        /// <summary>删除教材某一方向的文件行(bAll：不论状态)</summary>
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
        /// <summary>保存服务器返回的章节(JSON列表)，bReplace时先删除该教材的章节</summary>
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

        /// <summary>教材保存的传输行(未保存时为TSS_FILE_BOOK_EMPTY)</summary>
        public GlobalResult GetBookChapters(string tbId, out TransferJournalModel textbookInfo)
        {
            textbookInfo = new TransTBRecordDao().GetRecord(tbId);
            return new GlobalResult { Code = textbookInfo == null ? ErrCode.TSS_FILE_BOOK_EMPTY : ErrCode.SUCCESS };
        }

        /// <summary>给教材的章节设新标题并标为未读</summary>
        public GlobalResult UpdateReadFlgAndCphtTitle(string tbId, string chptrIds, string chapterTitle)
        {
            return GlobalResult.Run(conn => conn.Execute("UPDATE Chapters SET ChapterTitle = ?, Status = NULL WHERE TbId = ? AND ChptrIds = ?", chapterTitle, tbId, chptrIds));
        }

        public GlobalResult InsertChapterInfo(string userId, List<ChaptersModel> chapters)
        {
            chapters.ForEach(c => c.UserId = userId);
            return GlobalResult.Run(conn => conn.InsertAll(chapters));
        }

        /// <summary>Data为教材的ChaptersModelList</summary>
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
        /// <summary>教材保存的传输行的资源版本(无则为"")</summary>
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

    /// <summary>用户要删除的资源(按用户)</summary>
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
    /// <summary>DAO与下载队列的结果码；TSS_SQL_ERROR为数据库失败的文本码</summary>
    internal static class ErrCode
    {
        public const int SUCCESS = 0;
        public const string TSS_SQL_ERROR = "TSS_SQL_ERROR";
        public const int TSS_SQL_FAILED = 100;
        public const int TSS_SQL_ITEM_NOT_FOUND = 101;
        public const int TSS_FILE_BOOK_EMPTY = 102;
        /// <summary>队列中没有该书的项(没有在运行)；再多一项即"运行中"</summary>
        public const int TSS_1STHALF_CODE_NO_TASKITEM = 0;
        /// <summary>该项运行中被移出等待队列(原地暂停)</summary>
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
