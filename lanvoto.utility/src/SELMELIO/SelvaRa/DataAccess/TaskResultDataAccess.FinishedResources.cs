using System.Collections.Generic;
using System.Data;

using SELMELIO.LocalDB;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;

namespace SELMELIO.SelvaRa.DataAccess
{
    internal partial class TaskResultDataAccess
    {
        /// <summary>
        /// 当前用户已完成的资源（taskresult 表），新完成的在前
        /// </summary>
        public List<TaskResultModel> GetFinishedResourcesList()
        {
            var list = new List<TaskResultModel>();
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                foreach (IDataReader reader in DBHelper.ExecuteReader(connect, CommandType.Text,
                    "SELECT resultid, userid, title, fileformat, result, finish_time FROM taskresult WHERE userid = @userid ORDER BY finish_time DESC",
                    new SQLiteParameter("@userid", CommonParamter.Instance.CurrentUserId)))
                {
                    list.Add(new TaskResultModel
                    {
                        ResultID = reader["resultid"].ConvertTo<string>(),
                        UserID = reader["userid"].ConvertTo<string>(),
                        Title = reader["title"].ConvertTo<string>(),
                        FileFormat = reader["fileformat"].ConvertTo<string>(),
                        Result = reader["result"].ConvertTo<string>(),
                        FinishTime = reader["finish_time"].ConvertTo<string>()
                    });
                }
            }
            return list;
        }
    }
}
