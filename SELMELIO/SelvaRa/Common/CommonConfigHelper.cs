using System.Configuration;
using System.IO;
using SELMELIO.LocalDB;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>文件传输的设置</summary>
    public static class CommonConfigHelper
    {
        /// <summary>传输的文件未指定位置时保存到的目录：数据目录下的Transfer</summary>
        public static string GetTransWorkPath()
        {
            return Path.Combine(SQLiteHelper.DataDirectory, "Transfer");
        }

        /// <summary>低权限文件是否保存到降级（"depreciation"）路径；appSettings SELMELIO.NeedDepreciation</summary>
        public static bool NeedDepreciation()
        {
            return ConfigurationManager.AppSettings["SELMELIO.NeedDepreciation"] == "true";
        }
    }
}
