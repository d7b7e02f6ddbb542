/*
 * Describes a journal_state row that tracks one transfer's state, type, progress and timestamps
 * for a user and journal id. Most properties carry both a Column name for storage and a
 * JsonProperty name, so the same object can move between the table and JSON. The base type is
 * SELMELIO.Models.BaseModel, reached through the DbModel alias.
 */
using SELMELIO.Attributes;
using DbModel = SELMELIO.Models.BaseModel;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    [Table("journal_state")]
    public class TransferJournalStateModel : DbModel
    {
        private string mUserID;

        private string mJournalId;

        private int mTransState;

        private int mTransType;

        private int mTransProgress;

        private string mDownloadTime;

        private string mSwitchZipTime;

        private int downloadResType;

        /// <summary>
        /// UserID and JournalId are the only NotNull columns, capped at 32 and 20 characters.
        /// </summary>
        [Column("user_id")]
        [JsonProperty("user_id")]
        [MaxLength(32)]
        [NotNull]
        public string UserID
        {
            get { return mUserID; }
            set { mUserID = value; }
        }

        [JsonProperty("journal_id")]
        [Column("journal_id")]
        [MaxLength(20)]
        [NotNull]
        public string JournalId
        {
            get { return mJournalId; }
            set { mJournalId = value; }
        }

        /// <summary>
        /// TransState and TransType are raw ints with no Default attribute, unlike TransProgress.
        /// </summary>
        [JsonProperty("trans_state")]
        [Column("trans_state")]
        public int TransState
        {
            get { return mTransState; }
            set { mTransState = value; }
        }

        [JsonProperty("trans_type")]
        [Column("trans_type")]
        public int TransType
        {
            get { return mTransType; }
            set { mTransType = value; }
        }

        /// <summary>
        /// Times are held as strings capped at 32 characters rather than as DateTime, so callers
        /// decide their format.
        /// </summary>
        [JsonProperty("download_time")]
        [Column("download_time")]
        [MaxLength(32)]
        public string DownloadTime
        {
            get { return mDownloadTime; }
            set { mDownloadTime = value; }
        }

        [JsonProperty("trans_progress")]
        [Column("trans_progress")]
        [Default(0)]
        public int TransProgress
        {
            get { return mTransProgress; }
            set { mTransProgress = value; }
        }

        /// <summary>
        /// JsonIgnore keeps this time out of JSON, so it lives only in the opentextbook_time column
        /// and is dropped in any JSON round trip.
        /// </summary>
        [JsonIgnore]
        [Column("opentextbook_time")]
        [MaxLength(32)]
        public string OpenTextBookTime { get; set; }


        /// <summary>
        /// The JSON key and column are both downloadRes, while the property is IsDownloadResource
        /// and its field downloadResType; its Default is 1, where TransProgress defaults to 0.
        /// </summary>
        [JsonProperty("downloadRes")]
        [MaxLength(32)]
        [Column("downloadRes")]
        [Default(1)]
        //记录是否下载资源
        public int IsDownloadResource
        {
            get { return downloadResType; }
            set { downloadResType = value; }
        }

    }
}
