using SELMELIO.LocalDB;
using SELMELIO.Models;

namespace SELMELIO.Data
{
    /// <summary>在本地代码表中查找条目（Constants表）</summary>
    public class ConstantsDataAccess
    {
        /// <summary>
        /// byName时返回csid表中名为value的条目的代码（给了parentCode时限其下级），否则返回代码为value的条目名称；没有则为空
        /// </summary>
        public string GetContentEnum(int csid, string value, string parentCode, bool byName)
        {
            string column = byName ? "Name" : "Code";
            var entry = SQLiteHelper.SqliteConn.FindWithQuery<ConstantsModel>(
                "SELECT * FROM Constants WHERE CSID = ? AND " + column + " = ? AND (? = '' OR ParentCode = ?)",
                csid.ToString(), value, parentCode ?? "", parentCode ?? "");
            if (entry == null)
            {
                return string.Empty;
            }
            return (byName ? entry.Code : entry.Name) ?? string.Empty;
        }
    }
}
