using Newtonsoft.Json;
using SELMELIO.LocalDB;
using SELMELIO.Models;

namespace SELMELIO.Data
{
    /// <summary>点读答案资源的读写（TopicResource表）</summary>
    public class TopicResourceDataAccess
    {
        public bool Exist(string answerId)
        {
            return Get(answerId) != null;
        }

        public TopicResourceModel Get(string answerId)
        {
            return SQLiteHelper.SqliteConn.FindWithQuery<TopicResourceModel>("SELECT * FROM TopicResource WHERE AnswerId = ?", answerId);
        }

        public bool Add(LantevanPointReadResourcesInfoModel model)
        {
            var row = new TopicResourceModel
            {
                AnswerId = model.AnswerId,
                BookID = model.BookID,
                UnitId = model.UnitId,
                MID = model.MID,
                Data = model.PointReadData == null ? null : JsonConvert.SerializeObject(model.PointReadData)
            };
            return SQLiteHelper.SqliteConn.Insert(row) == 1;
        }

        /// <summary>把答案移到另一教材和单元</summary>
        public void UpdateExtendInfo(string answerId, string bookId, string unitId)
        {
            SQLiteHelper.SqliteConn.Execute("UPDATE TopicResource SET BookID = ?, UnitId = ? WHERE AnswerId = ?", bookId, unitId, answerId);
        }
    }
}
