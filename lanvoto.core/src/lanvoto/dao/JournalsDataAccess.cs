/*
 * Stores journal records as rows of the local BookInfo table and reads them back as JournalModel
 * objects. SaveJournal is the usual write path: it asks CheckBookExistByID whether the row exists,
 * then either updates it in place, bumping its history and version counters, or inserts it.
 * Inserts are serialized by a static lock shared by every instance. UpdateJournalsAllInfo,
 * InsertJournalsInfo and SaveJournal rethrow errors, while lookups, state updates and deletes
 * swallow them and return empty, false, 0 or null. ResetJournalID moves a record to a new ID
 * across three tables in one transaction.
 */
using SELMELIO.LocalDB.Access;
using SELMELIO.LocalDB.DBUtility;
using SELMELIO.Models;
using lanvoto.models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace lanvoto.dao
{
    internal partial class JournalsDataAccess
    {
        /// <summary>
        /// Static, so the lock in InsertJournalsInfo serializes inserts across all instances of
        /// this class; no other method here takes it.
        /// </summary>
        static object obj = new object();

        public JournalModelList GetAllJournalsInfo()
        {
            JournalModelList list = new JournalModelList();

            try
            {
                // Only journal rows that are not removed: BookType must equal
                // BookTypeConst.Journals and State must differ from the Remove value. On any
                // exception the method returns the empty list created above; otherwise it returns
                // whatever Fill produced.
                string cmdText = string.Format(@"SELECT * from BookInfo where BookType='{0}' and State!={1};", BookTypeConst.Journals, (int)BookStatusEnum.Remove);
                JournalModelList Data = _DBebi.Fill<JournalModelList>(cmdText, 0, 0);

                list = Data;

            }
            catch (Exception er)
            {
            }

            return list;
        }

        /// <summary>
        /// Writes back only the mutable columns, matched by BookID. CorrelativeBookId, CreateBy,
        /// CreateAt, Editor, PublishVersion, the audition user and PlanPublicationDate keep their
        /// stored values, so changes to those model fields are not saved by this path. If no row
        /// has the ID, nothing is written.
        /// </summary>
        public void UpdateJournalsAllInfo(JournalModel textbooks)
        {
            try
            {
                string sql = "UPDATE BookInfo set BookName=@bookName,BookClassification=@bookClassification,BookType=@BookType"
                    + ",State=@state,WebSite=@webSite,UpdateAt=@updateAt"
                   + ",UpdateBy=@updateBy,LastHistoryAt=@lastHistoryAt,VersionCount=@versionCount,DownloadCount=@downloadCount"
                   + ",HistoryCount=@historyCount WHERE BookID=@bookId;";

                DBEntityRow parm = _DBebi.NewParams;

                parm.Set("bookName", textbooks.Name);
                parm.Set("bookClassification", (int)textbooks.BookClassification);
                parm.Set("BookType", textbooks.bookType);
                parm.Set("state", (int)textbooks.State);
                parm.Set("webSite", textbooks.WebSite);
                parm.Set("updateAt", textbooks.UpdateAt);
                parm.Set("updateBy", textbooks.UpdateBy);
                parm.Set("lastHistoryAt", textbooks.LastHistoryAt);
                parm.Set("versionCount", textbooks.VersionCount);
                parm.Set("downloadCount", textbooks.DownloadCount);
                parm.Set("historyCount", textbooks.HistoryCount);
                parm.Set("bookId", textbooks.BookId);

                Execute(sql, parm);

              
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public void InsertJournalsInfo(JournalModel textbooks)
        {
            try
            {
                lock (obj)
                {
                    // With Insert or Replace, a new row that conflicts with an existing one on a
                    // primary key or unique constraint makes SQLite delete the old row first.
                    // Every column, creation data included, then comes from the model.
                    string sql = @"Insert or Replace into BookInfo(BookID,BookName,CorrelativeBookId,BookClassification,BookType,State,WebSite,
                                   CreateBy,CreateAt,UpdateBy,UpdateAt,Editor,PublishVersion,DocurementAuditionUser,PlanPublicationDate,LastHistoryAt,VersionCount,
                                  DownloadCount,HistoryCount)
                                 values (@bookId,@bookName,@correlativeBookId,@bookClassification,@BookType,@state,@webSite,@createBy,@createAt,@updateBy,@updateAt,@editor,
                                 @publishVersion,@documentAuditionUser,@PlanPublicationDate,@lastHistoryAt,@versionCount,@downloadCount,@historyCount);";

                    DBEntityRow parm = _DBebi.NewParams;

                    parm.Set("bookId", textbooks.BookId);
                    parm.Set("bookName", textbooks.Name);
                    parm.Set("correlativeBookId", textbooks.CorrelativeBookId);
                    parm.Set("bookClassification", (int)textbooks.BookClassification);
                    parm.Set("BookType", textbooks.bookType);
                    parm.Set("state", (int)textbooks.State);
                    parm.Set("webSite", textbooks.WebSite);
                    parm.Set("createBy", textbooks.CreateBy);
                    parm.Set("createAt", textbooks.CreateAt);
                    parm.Set("updateBy", textbooks.UpdateBy);
                    parm.Set("updateAt", textbooks.UpdateAt);
                    parm.Set("editor", textbooks.Editor);
                    parm.Set("publishVersion", textbooks.PublishVersion);
                    parm.Set("documentAuditionUser", textbooks.DocumentAuditionUser);
                    parm.Set("PlanPublicationDate", textbooks.PlanPublicationDate);
                    parm.Set("lastHistoryAt", textbooks.LastHistoryAt);
                    parm.Set("versionCount", textbooks.VersionCount);
                    parm.Set("downloadCount", textbooks.DownloadCount);
                    parm.Set("historyCount", textbooks.HistoryCount);

                    Execute(sql, parm);
                }
             
            }
            catch (Exception er)
            {
                throw;
            }

          
        }

        /// <summary>
        /// Null or empty input returns before any work. Otherwise insertion goes to PreCommitHelper
        /// along with the store's Generation, the Insert type and the list schema.
        /// PreCommitForInsertBookInfo is named by a string plus a parameter type array, so renaming
        /// it or changing its parameters must be matched here.
        /// </summary>
        public void InsertJournalModeList(JournalModelList journalModelList)
        {
            if (journalModelList == null || journalModelList.Count == 0)
            {
                return;
            }

            PreCommitHelper.Invoke(BookInfoLocalStore.Instance.Generation, PreCommitTypes.Types.Insert.ToString(), JournalModelList.SCHEMA,this, "PreCommitForInsertBookInfo", new Type[] { typeof(JournalModelList) }, new object[] { journalModelList });
        }

        public void DeleteLocalJournals(string ID)
        {
            try
            {
                // Also deletes rows whose CorrelativeBookId points at this ID, so removing a
                // record removes its correlated records with it. Errors are swallowed.
                string sql = "delete From BookInfo where BookID=@id or CorrelativeBookId=@id";

                DBEntityRow parm = _DBebi.NewParams;
                parm.Set("id", ID);

                Execute(sql, parm);
            }
            catch (Exception er)
            {
            }
        }

        public void DeleteLocalJournalsAll()
        {
            try
            {
                // There is no BookType filter, so this clears every row in BookInfo, not only
                // journals.
                Execute("delete From BookInfo");
            }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Mutates the caller's model before writing. With bSetInfo true and an existing row whose
        /// model has HistoryCount 3 and VersionCount 1, the model ends with 4 and 2 and a fresh
        /// LastHistoryAt. A new row only gets the timestamp and keeps its counters. Passing false
        /// writes the model's values unchanged. A null model is ignored.
        /// </summary>
        public void SaveJournal(JournalModel textbook, bool bSetInfo = true)
        {
            if (textbook == null)
            {
                return;
            }

            try
            {
                if (CheckBookExistByID(textbook.BookId))
                {
                    if (bSetInfo)
                    {
                        textbook.LastHistoryAt = DateTime.Now.ToString(BaseSQLiteStore.DATETIMEFORMAT);
                        textbook.HistoryCount++;
                        textbook.VersionCount++;
                    }

                    UpdateJournalsAllInfo(textbook);
                }
                else
                {
                    if (bSetInfo)
                    {
                        textbook.LastHistoryAt = DateTime.Now.ToString(BaseSQLiteStore.DATETIMEFORMAT);
                    }

                    InsertJournalsInfo(textbook);
                }

            }
            catch (Exception er)
            {
                throw;
            }
        }

        public bool CheckBookExistByID(string strID)
        {
            try
            {
                // Only rows with State at or above the Remove value count as existing. A row with
                // a lower State makes this return false, so SaveJournal takes the insert path for
                // it. Query errors also yield false.
                string strSql = "select * from BookInfo where BookID='" + EscapeSql(strID) + "' and State>=" + (int)BookStatusEnum.Remove;
            
                JournalModelList Data = _DBebi.Fill<JournalModelList>(strSql, 0, 0);

                if (Data != null && Data.Count != 0)
                {
                    return true;
                }
            }
            catch (Exception er)
            {
            }

            return false;
        }

        public int GetStateByID(string strID)
        {
            try
            {
                // Unlike CheckBookExistByID, there is no State filter here. Returns the first
                // matching row's state; a missing row or a failed query returns 0, which callers
                // cannot tell apart from a stored State of 0.
                string strSql = "select * from BookInfo where BookID='" + EscapeSql(strID) + "'";

                JournalModelList Data = _DBebi.Fill<JournalModelList>(strSql, 0, 0);

                if (Data != null && Data.Count > 0)
                {
                    return Data[0].state;
                }
            }
            catch (Exception er)
            {
            }

            return 0;
        }

        public void UpdateStateByID(int nState, string strID)
        {
            try
            {
                // nState is an int, so concatenating it cannot break the SQL text, and the ID goes
                // through a parameter. Errors are swallowed.
                string strSql = "update BookInfo set State=" + nState + " where BookID=@bookId";

                DBEntityRow parm = _DBebi.NewParams;
                parm.Set("bookId", strID);
              
                Execute(strSql, parm);
              

            }
            catch (Exception er)
            {
            }
        }

        public JournalModel GetJournalsInfoByID(string strID)
        {
            try
            {
                // State is not checked, so removed rows are returned too.
                string cmdText = string.Format(@"select * from BookInfo where BookID='{0}';", EscapeSql(strID));

                JournalModelList data = _DBebi.Fill<JournalModelList>(cmdText, 0, 0);

                // If Fill returned null, this Count access throws and the catch turns it into a
                // null result, the same as no match.
                if (data.Count != 0)
                {
                    return data[0];
                }
            }
            catch (Exception err)
            {
            }

            return null;
        }


        public void ResetJournalID(string strOldID, string strNewID)
        {
            try
            {
                // One parameter row serves all three statements below. Only BookID columns change,
                // so BookInfo rows whose CorrelativeBookId holds the old ID keep pointing at it.
                // Any exception is swallowed, and the caller gets no sign of whether the rename
                // happened.
                DBEntityRow parm = _DBebi.NewParams;
                parm.Set("newId", strNewID);
                parm.Set("oldId", strOldID);

                //三张表在一个事务中更新
                SELMELIO.LocalDB.SQLiteHelper.SqliteConn.RunInTransaction(() =>
                {
                    string updatePageSql = "update PageCollection set BookID=@newId where BookID=@oldId;";
                    Execute(updatePageSql, parm);

                    string updateBookSql = "update BookInfo set BookID=@newId where BookID=@oldId;";
                    Execute(updateBookSql, parm);

                    string updateVersionSql = "update BookVersionInfo set BookID=@newId where BookID=@oldId;";
                    Execute(updateVersionSql, parm);
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: a'b becomes
        /// a''b. Null becomes an empty string, so a null ID is looked up as ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }
    }
}
