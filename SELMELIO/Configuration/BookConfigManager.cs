using System.IO;
using SELMELIO.LocalDB;

namespace SELMELIO.Configuration
{
    /// <summary>
    /// 各功能在数据目录下的工作目录：{data}\{app}\{key}
    /// </summary>
    public static class BookConfigManager
    {
        public static string GetValue(string app, PathKey key)
        {
            return Path.Combine(SQLiteHelper.DataDirectory, app, key.ToString());
        }
    }
}

namespace SELMELIO
{
    /// <summary>拥有工作目录的功能（BookConfigManager）</summary>
    public enum AppType
    {
        /// <summary>教材包导入/导出</summary>
        PackPort
    }

    /// <summary>功能的工作目录</summary>
    public enum PathKey
    {
        /// <summary>导入的教材包解压到的目录</summary>
        PackImportPath
    }

    public static class AppTypeExtensions
    {
        public static string GetEnumDescription(this AppType type)
        {
            return type.ToString();
        }
    }
}
