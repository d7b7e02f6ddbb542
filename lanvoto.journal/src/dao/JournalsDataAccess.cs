/*
 * Keeps magazine records in the local SQLite database and writes a JSON copy of each record to its
 * storage folder. Reads and deletes go through the DBHelper.Connection.Table wrapper. Inserts and
 * raw SQL updates open a connection with GetConnection inside a using block, which disposes it
 * after the call. SaveJournal ties the parts together: it removes the stored row, can write the
 * JSON file, and then inserts the row again only for text-category books. ResetJournalID changes
 * the ID column only; it does not rename the folder or JSON file written under the old ID.
 */
using SELMELIO.Models;
using lanvoto.journal.Common;
using lanvoto.reader.Common;
using SQLite;
using System.Collections.Generic;
namespace lanvoto.dao
{
    /// <summary>
    /// 杂志类
    /// </summary>
    internal class JournalsDataAccess
    {
        /// <summary>
        /// 获得所有的article信息
        /// </summary>
        /// <returns>JournalModelList</returns>
        public JournalModelList GetAllJournalsInfo()
        {
            // Reads every row into the list, so an empty table gives an empty list.
            var list = DBHelper.Connection.Query<JournalModel>("select * from JournalModel");
            JournalModelList articleModelList = new JournalModelList(list);
            return articleModelList;
        }

        /// <summary>
        /// 将一个JournalModel更新到数据库中
        /// </summary>
        /// <param name="textbooks"></param>
        public void UpdateJournalsAllInfo(JournalModel textbooks)
        {
            var updateJournalModel = DBHelper.Connection.Table<JournalModel>();
            // Update writes to an existing row and does not insert one; InsertJournalsInfo adds
            // new records.
            updateJournalModel.Update(textbooks);
        }

        /// <summary>
        /// InsertOrReplace overwrites a row with the same key, so saving the same record twice
        /// leaves a single row.
        /// </summary>
        public void InsertJournalsInfo(JournalModel textbooks)
        {
            using (SQLiteConnection conn = DBHelper.Connection.GetConnection())
            {
                conn.InsertOrReplace(textbooks);
            }
        }

        /// <summary>
        /// Batch size used by InsertJournalModeList for each InsertOrReplaceAll call.
        /// </summary>
        const int nInsertModelList = 50;
        public void InsertJournalModeList(JournalModelList journalModelList)
        {
            if (journalModelList == null || journalModelList.Count == 0)
                return;

            using (SQLiteConnection conn = DBHelper.Connection.GetConnection())
            {
                int nIndex = 0;
                int nCount = journalModelList.Count;
                // Rounds the count down to whole batches. For example, 123 records give nSubCount
                // 100: batches start at 0 and 50, and the last 23 start at index 100.
                int nSubCount = (nCount / nInsertModelList) * nInsertModelList;
                while (nIndex < nSubCount)
                {
                    List<JournalModel> currentArticleModels = new List<JournalModel>();
                    for (int i = 0; i < nInsertModelList; i++)
                    {
                        currentArticleModels.Add(journalModelList[nIndex + i]);
                    }
                    conn.InsertOrReplaceAll(currentArticleModels);
                    nIndex += nInsertModelList;
                }
                // Runs only when the count is not a multiple of 50. For 100 records it is skipped.
                if (nSubCount < nCount)
                {
                    List<JournalModel> currentArticleModels = new List<JournalModel>();
                    for (int i = 0; i < nCount - nSubCount; i++)
                    {
                        currentArticleModels.Add(journalModelList[nIndex + i]);
                    }
                    conn.InsertOrReplaceAll(currentArticleModels);
                }
            }
        }

        /// <summary>
        /// 删除一个Article
        /// </summary>
        /// <param name="ID"></param>
        public void DeleteLocalJournals(string ID)
        {
            var deleteJournalsModel = DBHelper.Connection.Table<JournalModel>();
            // Removes every row with this ID and ignores the returned count. An unknown ID removes
            // nothing.
            var product = deleteJournalsModel.Delete(p => p.ID == ID);
        }

        /// <summary>
        /// 删除所有Article
        /// </summary>
        public void DeleteLocalJournalsAll()
        {
            var deleteJournalsModel = DBHelper.Connection.Table<JournalModel>();
            var product = deleteJournalsModel.Delete(p => p.ID != "");
        }

        public void SaveJournal(JournalModel textbook, bool bSetInfo = true)
        {
            // Because the row is deleted first, a record whose Type is not BookCat_Text ends up
            // with no row, even if it had one before.
            DeleteLocalJournals(textbook.ID);

            if (bSetInfo)
            {
                // 此版本框架针对static模式存储
                textbook.ResourceUrl = textbook.SavePath + textbook.ID + "/";
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(textbook);
                string strStorageDirPath = ResourceManager.GetJournalStorageDirPath(textbook.ID, false, "static");
                // The JSON file name is appended straight to the folder path that ResourceManager
                // returns.
                FileHandle fileHandle = new FileHandle(strStorageDirPath + JournalJsonNameEnum.JournalJsonName);
                fileHandle.StringToFile(json);
            }

            if (textbook.Type == (int)eBookCategory.BookCat_Text)
                InsertJournalsInfo(textbook);
        }

        /// <summary>
        /// 检测Book是否在本地书架
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public bool CheckBookExistByID(string strID)
        {
            var deleteJournalsModel = DBHelper.Connection.Table<JournalModel>();
            var m = deleteJournalsModel.Where(p => p.ID == strID);

            // True as soon as at least one row matches the ID.
            return (m.Count() > 0);
        }

        /// <summary>
        /// 获得本地杂志列表中某ID的状态
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public int GetStateByID(string strID)
        {
            var deleteJournalsModel = DBHelper.Connection.Table<JournalModel>();
            var m = deleteJournalsModel.Where(p => p.ID == strID);
            JournalModelList articleModelList = new JournalModelList(m);
            // A missing record returns 0, the same result as a record whose State is 0.
            if (articleModelList == null || articleModelList.Count <= 0)
                return 0;
            return articleModelList[0].State;
        }
        public void UpdateStateByID(int nState, string strID)
        {
            string sql = "UPDATE [JournalModel] set State=? where ID=?";
            using (SQLiteConnection conn = DBHelper.Connection.GetConnection())
            {
                // Values bind in placeholder order, State first and then ID. An ID with no row
                // updates nothing.
                conn.Execute(sql, nState.ToString(), strID);
            }
        }

        /// <summary>
        /// Returns the first row with this ID, or null when there is none.
        /// </summary>
        public JournalModel GetJournalsInfoByID(string strID)
        {
            JournalModel articleModel = null;
            var deleteJournalsModel = DBHelper.Connection.Table<JournalModel>();
            var m = deleteJournalsModel.Where(p => p.ID == strID);
            JournalModelList articleModelList = new JournalModelList(m);
            if (articleModelList != null && articleModelList.Count > 0)
            {
                articleModel = articleModelList[0];
            }
            return articleModel;
        }

        /// <summary>
        /// 重设杂志ID号(ID临时号转成正式ID号)
        /// </summary>
        /// <param name="strOldID"></param>
        /// <param name="strNewID"></param>
        public void ResetJournalID(string strOldID, string strNewID)
        {
            string sql = "UPDATE [JournalModel] set ID=? where ID=?";
            using (SQLiteConnection conn = DBHelper.Connection.GetConnection())
            {
                // New ID binds to the first placeholder and old ID to the second; an old ID with
                // no row changes nothing.
                conn.Execute(sql, strNewID, strOldID);
            }
        }
    }
}
