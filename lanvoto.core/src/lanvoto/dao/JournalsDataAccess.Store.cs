using System.Collections.Generic;
using SELMELIO.LocalDB;
using SELMELIO.LocalDB.Access;
using SELMELIO.LocalDB.DBUtility;
using SQLite;

namespace lanvoto.dao
{
    /// <summary>本地数据库BookInfo表中的期刊行(不存在时创建)</summary>
    internal partial class JournalsDataAccess
    {
        private readonly BaseSQLiteStore _DBebi = OpenStore();

        private static BaseSQLiteStore OpenStore()
        {
            SQLiteHelper.SqliteConn.CreateTable<JournalModel>();
            return BookInfoLocalStore.Instance;
        }

        private void Execute(string sql, DBEntityRow parm = null)
        {
            _DBebi.Execute(sql, parm);
        }

        /// <summary>保存一批期刊(由PreCommitHelper在一个事务中执行)</summary>
        private void PreCommitForInsertBookInfo(JournalModelList journalModelList)
        {
            foreach (JournalModel journal in journalModelList)
            {
                InsertJournalsInfo(journal);
            }
        }
    }

    /// <summary>期刊对应的BookInfo行</summary>
    [Table("BookInfo")]
    internal class JournalModel
    {
        [PrimaryKey, Column("BookID")]
        public string BookId { get; set; }

        [Column("BookName")]
        public string Name { get; set; }

        public string CorrelativeBookId { get; set; }
        public int BookClassification { get; set; }

        [Column("BookType")]
        public string bookType { get; set; }

        public int State { get; set; }

        public int state
        {
            get { return State; }
        }

        public string WebSite { get; set; }
        public string CreateBy { get; set; }
        public string CreateAt { get; set; }
        public string UpdateBy { get; set; }
        public string UpdateAt { get; set; }
        public string Editor { get; set; }
        public string PublishVersion { get; set; }

        [Column("DocurementAuditionUser")]
        public string DocumentAuditionUser { get; set; }

        public string PlanPublicationDate { get; set; }
        public string LastHistoryAt { get; set; }
        public int VersionCount { get; set; }
        public int DownloadCount { get; set; }
        public int HistoryCount { get; set; }
    }

    internal class JournalModelList : List<JournalModel>
    {
        public const string SCHEMA = "BookInfo";
    }

    internal static class BookTypeConst
    {
        public const string Journals = "Journals";
    }

    internal enum BookStatusEnum
    {
        /// <summary>最低状态：已移除的书</summary>
        Remove = -1
    }
}
