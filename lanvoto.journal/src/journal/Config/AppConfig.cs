/*
 * 期刊库的设置，以及期刊传输状态的重新读取
 */
using System.IO;
using lanvoto.journal.DAO;
using SELMELIO.LocalDB;
using SELMELIO.Models;

namespace SELMELIO.Data.Config
{
    internal class AppConfig
    {
        public static AppConfig Instance { get; } = new AppConfig();

        /// <summary>测试环境时为true：不向服务器发送更新检查</summary>
        public bool isTest { get; set; }

        /// <summary>期刊文件的文件夹，默认为本地数据库旁的journals\</summary>
        public string LibDataFolder { get; set; } = Path.Combine(SQLiteHelper.DataDirectory, "journals");
    }

    internal class ConfigurationManager
    {
        public static ConfigurationManager Instance { get; } = new ConfigurationManager();

        /// <summary>有保存的传输记录时，取其状态</summary>
        public void ReloadTransTBSates(TransferJournalModel book)
        {
            TransferJournalModel record = new TransTBRecordDao().GetRecord(book.TbId);
            if (record != null)
            {
                book.State = record.State;
                book.Downloaded = record.Downloaded;
                book.SizeTotal = record.SizeTotal;
            }
        }
    }
}
