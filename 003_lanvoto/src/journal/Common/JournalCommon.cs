/*
 * Storage places and file writing of the journal library.
 */
using System.IO;
using System.Text;
using SELMELIO.Data.Config;

namespace lanvoto.journal.Common
{
    /// <summary>Category of a book; journal rows are kept for text books.</summary>
    public enum eBookCategory
    {
        BookCat_Text
    }

    internal static class ResourceManager
    {
        /// <summary>
        /// Folder of a journal's files under the library folder: mode\id\ (temp\id\ for a temporary copy),
        /// ending with a separator.
        /// </summary>
        public static string GetJournalStorageDirPath(string id, bool isTemp, string mode)
        {
            return Path.Combine(AppConfig.Instance.LibDataFolder, isTemp ? "temp" : mode, id) + Path.DirectorySeparatorChar;
        }
    }

    /// <summary>A file written as UTF-8 text; its folder is created when missing.</summary>
    internal class FileHandle
    {
        private readonly string mPath;

        public FileHandle(string path)
        {
            mPath = path;
        }

        public void StringToFile(string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(mPath));
            File.WriteAllText(mPath, text, Encoding.UTF8);
        }
    }
}
