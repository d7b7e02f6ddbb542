/*
 * Settings of the journal library and the reload of a journal's transfer state.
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

        /// <summary>True in a test set-up: no update check is sent to the server.</summary>
        public bool isTest { get; set; }

        /// <summary>Folder of the journal files; defaults to journals\ beside the local database.</summary>
        public string LibDataFolder { get; set; } = Path.Combine(SQLiteHelper.DataDirectory, "journals");
    }

    internal class ConfigurationManager
    {
        public static ConfigurationManager Instance { get; } = new ConfigurationManager();

        /// <summary>Takes the state of the journal's stored transfer record, when there is one.</summary>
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
