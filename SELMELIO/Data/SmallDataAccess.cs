using System.Collections.Generic;
using System.Linq;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>The textbooks the user activated (table TextBookInfo).</summary>
    public class TextBookInfoDataAccess
    {
        public List<TextBookInfoModel> GetAllTextBookInfo()
        {
            return SQLiteHelper.SqliteConn.Table<TextBookInfoModel>().OrderBy(t => t.Id).ToList();
        }
    }

    /// <summary>Where the user left each textbook (table OpenBookHistory).</summary>
    public class OpenBookHistoryDataAccess
    {
        public OpenBookHistoryModel GetOpenBookHistoryInfo(string tbId, string userId)
        {
            return SQLiteHelper.SqliteConn.Table<OpenBookHistoryModel>().Where(h => h.TbID == tbId && h.UsreID == userId).FirstOrDefault();
        }

        /// <summary>The user's latest record, which carries the view settings (page layout).</summary>
        public OpenBookHistoryModel GetSettingHistoryInfo(string userId)
        {
            return SQLiteHelper.SqliteConn.Table<OpenBookHistoryModel>().Where(h => h.UsreID == userId)
                .OrderByDescending(h => h.LastTime).FirstOrDefault();
        }

        /// <summary>Stores the record, replacing the user's earlier one for the textbook.</summary>
        public void SaveOpenBookHistory(OpenBookHistoryModel model)
        {
            var conn = SQLiteHelper.SqliteConn;
            conn.RunInTransaction(() =>
            {
                conn.Execute("DELETE FROM OpenBookHistory WHERE TbID = ? AND UsreID = ?", model.TbID, model.UsreID);
                conn.Insert(model);
            });
        }
    }

    /// <summary>Click counts per item and user (table OperateRecords).</summary>
    public class OperateRecordsDataAccess
    {
        public static OperateRecordsDataAccess Instance { get; } = new OperateRecordsDataAccess();

        /// <summary>The records of the item and user as rows with the columns id, user_id, type and click_num.</summary>
        public List<Dictionary<string, object>> GetRecord(string id, string userId)
        {
            return SQLiteHelper.SqliteConn.Table<OperateRecordModel>().Where(r => r.Id == id && r.UserId == userId).ToList()
                .Select(r => new Dictionary<string, object>
                {
                    ["id"] = r.Id,
                    ["user_id"] = r.UserId,
                    ["type"] = r.Type,
                    ["click_num"] = r.ClickNum
                }).ToList();
        }

        public void InsertRecord(string id, string userId, string type, int num)
        {
            SQLiteHelper.SqliteConn.Insert(new OperateRecordModel { Id = id, UserId = userId, Type = type, ClickNum = num });
        }

        public void UpdateRecord(string id, string userId, string type, int num)
        {
            SQLiteHelper.SqliteConn.Execute("UPDATE OperateRecords SET type = ?, click_num = ? WHERE id = ? AND user_id = ?", type, num, id, userId);
        }

        public void UpdateRecord(string id, string userId, int num)
        {
            SQLiteHelper.SqliteConn.Execute("UPDATE OperateRecords SET click_num = ? WHERE id = ? AND user_id = ?", num, id, userId);
        }

        public void DeleteRecord(string id, string userId)
        {
            SQLiteHelper.SqliteConn.Execute("DELETE FROM OperateRecords WHERE id = ? AND user_id = ?", id, userId);
        }
    }

    /// <summary>The chapter data of the "Dtp" shelf's textbooks (table Chapters).</summary>
    public class TextbookDAO
    {
        /// <summary>Stores the chapter list (JSON array) of a downloaded book in place of the old one and returns it.</summary>
        public ChaptersModelList SaveTextbookData(string type, string bookId, string json)
        {
            var chapters = Newtonsoft.Json.JsonConvert.DeserializeObject<ChaptersModelList>(json) ?? new ChaptersModelList();
            var conn = SQLiteHelper.SqliteConn;
            conn.RunInTransaction(() =>
            {
                conn.Execute("DELETE FROM Chapters WHERE TbId = ?", bookId);
                foreach (var chapter in chapters)
                {
                    chapter.TbId = bookId;
                    chapter.Type = type;
                    conn.Insert(chapter);
                }
            });
            return chapters;
        }

        public ChaptersModelList GetBookData(string bookId)
        {
            return new ChaptersModelList(SQLiteHelper.SqliteConn.Table<ChaptersModel>().Where(c => c.TbId == bookId));
        }

        /// <summary>Deletes the stored chapter data of the book.</summary>
        public void UpdateTextbookData(string bookId)
        {
            SQLiteHelper.SqliteConn.Execute("DELETE FROM Chapters WHERE TbId = ?", bookId);
        }
    }

    /// <summary>Local store of the signed-in users (kept by the login helper; no queries yet).</summary>
    public class UserDataAccess
    {
    }

    /// <summary>Local store of the storage devices (kept by the login helper; no queries yet).</summary>
    public class DevicesDataAccess
    {
    }
}
