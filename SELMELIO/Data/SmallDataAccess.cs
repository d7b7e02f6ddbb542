using System.Collections.Generic;
using System.Linq;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>用户激活的教材（TextBookInfo表）</summary>
    public class TextBookInfoDataAccess
    {
        public List<TextBookInfoModel> GetAllTextBookInfo()
        {
            return SQLiteHelper.SqliteConn.Table<TextBookInfoModel>().OrderBy(t => t.Id).ToList();
        }
    }

    /// <summary>用户在每本教材中看到的位置（OpenBookHistory表）</summary>
    public class OpenBookHistoryDataAccess
    {
        public OpenBookHistoryModel GetOpenBookHistoryInfo(string tbId, string userId)
        {
            return SQLiteHelper.SqliteConn.Table<OpenBookHistoryModel>().Where(h => h.TbID == tbId && h.UsreID == userId).FirstOrDefault();
        }

        /// <summary>用户最近的一条记录，带有阅读设置（页面布局）</summary>
        public OpenBookHistoryModel GetSettingHistoryInfo(string userId)
        {
            return SQLiteHelper.SqliteConn.Table<OpenBookHistoryModel>().Where(h => h.UsreID == userId)
                .OrderByDescending(h => h.LastTime).FirstOrDefault();
        }

        /// <summary>保存记录，替换该用户此前对该教材的记录</summary>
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

    /// <summary>按条目和用户的点击次数（OperateRecords表）</summary>
    public class OperateRecordsDataAccess
    {
        public static OperateRecordsDataAccess Instance { get; } = new OperateRecordsDataAccess();

        /// <summary>条目和用户的记录，每行含id、user_id、type、click_num列</summary>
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

    /// <summary>"Dtp"书架教材的章节数据（Chapters表）</summary>
    public class TextbookDAO
    {
        /// <summary>保存已下载教材的章节列表（JSON数组），替换旧的并返回</summary>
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

        /// <summary>删除该教材已存的章节数据</summary>
        public void UpdateTextbookData(string bookId)
        {
            SQLiteHelper.SqliteConn.Execute("DELETE FROM Chapters WHERE TbId = ?", bookId);
        }
    }

    /// <summary>已登录用户的本地存储（由登录帮助类维护；暂无查询）</summary>
    public class UserDataAccess
    {
    }

    /// <summary>存储设备的本地存储（由登录帮助类维护；暂无查询）</summary>
    public class DevicesDataAccess
    {
    }
}
