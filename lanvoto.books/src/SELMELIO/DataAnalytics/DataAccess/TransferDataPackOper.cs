using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELMELIO.DataAnalytics.DataAccess.Entities;
using SELMELIO.Models;

namespace SELMELIO.DataAnalytics.DataAccess.Entities
{
    /// <summary>
    /// 教材打包的参数: 教材, 章节 ("999999" 为整册) 与教材文件夹
    /// </summary>
    internal class DataParaInfo
    {
        public string BookId { get; set; }

        public string ChapterId { get; set; }

        public string RootPath { get; set; }

        public bool HasNoParallelText { get; set; }
    }
}

namespace SELMELIO.DataAnalytics.DataAccess
{
    /// <summary>
    /// 教材包的文件信息: 教材文件夹中各文件的大小, 按章节 (文件夹 {RootPath}\{ChapterId}) 求和
    /// </summary>
    internal class TransferDataPackOper
    {
        private DataParaInfo mInfo;

        private Dictionary<string, long> mFiles = new Dictionary<string, long>();

        /// <summary>读入教材文件夹中的文件与大小</summary>
        public void GetBookPackInfo(DataParaInfo info)
        {
            mInfo = info;
            mFiles = Directory.Exists(info.RootPath)
                ? Directory.GetFiles(info.RootPath, "*", SearchOption.AllDirectories).ToDictionary(f => f, f => new FileInfo(f).Length)
                : new Dictionary<string, long>();
        }

        /// <summary>章节文件的大小 (字节); info 为空时用 GetBookPackInfo 的教材</summary>
        public long GetFileInfoList(TransferChapterModel chapter, DataParaInfo info = null)
        {
            info = info ?? mInfo;
            if (info == null || chapter == null || string.IsNullOrEmpty(chapter.ChapterId))
            {
                return 0;
            }
            string dir = Path.Combine(info.RootPath, chapter.ChapterId) + Path.DirectorySeparatorChar;
            return mFiles.Where(f => f.Key.StartsWith(dir, StringComparison.OrdinalIgnoreCase)).Sum(f => f.Value);
        }

        public void CloseMemoryPack()
        {
            mFiles = new Dictionary<string, long>();
            mInfo = null;
        }
    }
}
