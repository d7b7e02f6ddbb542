/*
 * 期刊库的存储位置与文件写入
 */
using System.IO;
using System.Text;
using SELMELIO.Data.Config;

namespace lanvoto.journal.Common
{
    /// <summary>书的类别；期刊记录按课本保存</summary>
    public enum eBookCategory
    {
        BookCat_Text
    }

    internal static class ResourceManager
    {
        /// <summary>
        /// 库文件夹下期刊文件的文件夹：mode\id\（临时副本为temp\id\），以分隔符结尾
        /// </summary>
        public static string GetJournalStorageDirPath(string id, bool isTemp, string mode)
        {
            return Path.Combine(AppConfig.Instance.LibDataFolder, isTemp ? "temp" : mode, id) + Path.DirectorySeparatorChar;
        }
    }

    /// <summary>以UTF-8文本写文件，文件夹不存在时创建</summary>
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
