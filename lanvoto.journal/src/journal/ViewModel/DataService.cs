/*
 * 期刊书架的数据：报告列表(库文件夹中的XML文件JRY2xml)、各期刊的下载数据(按GUID)、
 * 数据文件夹及服务器的更新检查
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

        /// <summary>处理中期刊的文件夹；未关联时为库文件夹</summary>
        public string DataFolder
        {
            get { return mDataFolder ?? AppConfig.Instance.LibDataFolder; }
            set { mDataFolder = value; }
        }

        /// <summary>解密后期刊文件的文件夹</summary>
        public string FilesFolder
        {
            get { return Path.Combine(DataFolder, "files"); }
        }

        public void DetachProceedingsDataFolder()
        {
            mDataFolder = null;
        }

        /// <summary>此GUID期刊的下载数据(未创建时为null)</summary>
        public TransferJournalData this[string guid]
        {
            get
            {
                TransferJournalData data;
                return mData.TryGetValue(guid ?? string.Empty, out data) ? data : null;
            }
        }

        /// <summary>已创建的全部下载数据</summary>
        public IEnumerable<TransferJournalData> AllData
        {
            get { return mData.Values; }
        }

        /// <summary>
        /// 期刊的新下载数据：传输记录已完成时为本地阅读(PlayByLocal，已完成)，否则为在线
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

    /// <summary>书架的报告列表，以XML保存在库文件夹中(文件JRY2xml)</summary>
    internal class ReportHelper
    {
        private static string ListFile
        {
            get { return Path.Combine(AppConfig.Instance.LibDataFolder, "JRY2xml"); }
        }

        private static readonly XmlSerializer mSerializer = new XmlSerializer(typeof(List<TransferJournalModel>));

        /// <summary>所有保存的报告(列表文件不存在时为空)</summary>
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

        /// <summary>将报告移出列表，并删除其已下载文件与传输记录</summary>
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

    /// <summary>调用GlobalConfig.ApiPath的期刊服务器</summary>
    internal static class DA
    {
        private static readonly HttpClient mClient = new HttpClient();

        /// <summary>
        /// 查询哪些期刊(逗号连接的GUID)有新版本；返回JSON对象，
        /// 每个GUID一项，含NeedUpdate与NewVersion
        /// </summary>
        public static async Task<string> RetrieveTextbooksNewNameV2Async(string guids)
        {
            var content = new FormUrlEncodedContent(new Dictionary<string, string> { { "guids", guids } });
            HttpResponseMessage reply = await mClient.PostAsync(GlobalConfig.ApiPath + "journal/newVersion", content).ConfigureAwait(false);
            return await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}
