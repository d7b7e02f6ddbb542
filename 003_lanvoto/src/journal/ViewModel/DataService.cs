/*
 * Data of the journal shelf: the report list (an XML file JRY2xml in the library folder), the download
 * data of each journal (by GUID), the data folders, and the server's update check.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;
using lanvoto.journal.DAO;
using SELMELIO.Data.Config;
using SELMELIO.Models;

namespace SELMELIO.Data
{
    internal class DataService
    {
        public static DataService Instance { get; } = new DataService();

        private readonly ConcurrentDictionary<string, TransferJournalData> mData = new ConcurrentDictionary<string, TransferJournalData>();
        private string mDataFolder;

        public ReportHelper ReportHelper { get; } = new ReportHelper();

        /// <summary>Folder of the journal in work; the library folder when none is attached.</summary>
        public string DataFolder
        {
            get { return mDataFolder ?? AppConfig.Instance.LibDataFolder; }
            set { mDataFolder = value; }
        }

        /// <summary>Folder of the decrypted journal files.</summary>
        public string FilesFolder
        {
            get { return Path.Combine(DataFolder, "files"); }
        }

        public void DetachProceedingsDataFolder()
        {
            mDataFolder = null;
        }

        /// <summary>The download data of the journal with this GUID (null when none was made).</summary>
        public TransferJournalData this[string guid]
        {
            get
            {
                TransferJournalData data;
                return mData.TryGetValue(guid ?? string.Empty, out data) ? data : null;
            }
        }

        /// <summary>All download data made so far.</summary>
        public IEnumerable<TransferJournalData> AllData
        {
            get { return mData.Values; }
        }

        /// <summary>
        /// New download data of a journal: read locally (PlayByLocal, completed) when its transfer record is
        /// finished, online otherwise.
        /// </summary>
        public TransferJournalData CreateTransferJournalData(string guid, string reportId, GlobalConfig.LIB_RES_FLAG flag)
        {
            TransferJournalModel record = new TransTBRecordDao().GetRecord(guid);
            bool finished = record != null && record.State == (int)TransferState.STATE_DOWNLOAD_FINISHED;
            var data = new TransferJournalData
            {
                _JournalState = finished ? JournalState.PlayByLocal : JournalState.Online,
                IsCompleted = finished
            };
            mData[guid] = data;
            return data;
        }
    }

    /// <summary>The report list of the shelf, kept as XML in the library folder (file JRY2xml).</summary>
    internal class ReportHelper
    {
        private static string ListFile
        {
            get { return Path.Combine(AppConfig.Instance.LibDataFolder, "JRY2xml"); }
        }

        private static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(List<TransferJournalModel>));

        /// <summary>Every stored report (none when the list file is missing).</summary>
        public List<TransferJournalModel> GetReportListAll()
        {
            if (!File.Exists(ListFile))
            {
                return new List<TransferJournalModel>();
            }
            using (var stream = File.OpenRead(ListFile))
            {
                return (List<TransferJournalModel>)mSerializer.Deserialize(stream);
            }
        }

        public void SaveReportList(List<TransferJournalModel> reports)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ListFile));
            using (var stream = File.Create(ListFile))
            {
                mSerializer.Serialize(stream, reports);
            }
        }

        /// <summary>Takes the report off the list and deletes its downloaded files and transfer records.</summary>
        public void DeleteReportList(string guid)
        {
            SaveReportList(GetReportListAll().Where(r => r.GUID != guid).ToList());
            var dao = new TransTBRecordDao();
            TransferJournalModel record = dao.GetRecord(guid);
            if (record == null)
            {
                return;
            }
            foreach (string file in new[] { record.TBBookLocalPath, record.TBImgLocalPath }.Where(File.Exists))
            {
                File.Delete(file);
            }
            new TransChaptersRecordsDao().DeleteByTbID(guid, record.TransType, true);
            dao.DeleteByTbID(guid, record.TransType);
        }
    }

    /// <summary>Calls to the journal server at GlobalConfig.ApiPath.</summary>
    internal static class DA
    {
        private static readonly HttpClient mClient = new HttpClient();

        /// <summary>
        /// Asks which journals (GUIDs joined by commas) have a new version; the reply is a JSON object with
        /// one entry per GUID holding NeedUpdate and NewVersion.
        /// </summary>
        public static async Task<string> RetrieveTextbooksNewNameV2Async(string guids)
        {
            var content = new FormUrlEncodedContent(new Dictionary<string, string> { { "guids", guids } });
            HttpResponseMessage reply = await mClient.PostAsync(GlobalConfig.ApiPath + "journal/newVersion", content).ConfigureAwait(false);
            return await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
