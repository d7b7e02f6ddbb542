using SELMELIO.LocalDB;
using SELMELIO.Models;

namespace SELMELIO.Data
{
    /// <summary>Looks entries up in the local code tables (table Constants).</summary>
    public class ConstantsDataAccess
    {
        /// <summary>
        /// With byName, the code of the entry called value in table csid (under parentCode when one is given);
        /// otherwise the name of the entry whose code is value. Empty when there is no such entry.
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
