using System.IO;
using SELMELIO.LocalDB;

namespace SELMELIO.Configuration
{
    /// <summary>
    /// Working folders of the program's jobs, under the data folder: {data}\{app}\{key}.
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
    /// <summary>Jobs that own a working folder (BookConfigManager).</summary>
    public enum AppType
    {
        /// <summary>Textbook package import/export.</summary>
        PackPort
    }

    /// <summary>Working folders of a job.</summary>
    public enum PathKey
    {
        /// <summary>Where imported packages are unpacked.</summary>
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
