using System.Configuration;
using System.IO;
using SELMELIO.LocalDB;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>Settings of the file transfers.</summary>
    public static class CommonConfigHelper
    {
        /// <summary>Folder a transfer saves into when its file names none: Transfer under the data folder.</summary>
        public static string GetTransWorkPath()
        {
            return Path.Combine(SQLiteHelper.DataDirectory, "Transfer");
        }

        /// <summary>Whether files of a low permission are saved to their reduced ("depreciation") path; appSettings SELMELIO.NeedDepreciation.</summary>
        public static bool NeedDepreciation()
        {
            return ConfigurationManager.AppSettings["SELMELIO.NeedDepreciation"] == "true";
        }
    }
}
