/*
 * The journal downloads of the shelf, by GUID, carried out by the part's transfer code: TBsDownloadManager
 * writes the transfer record and the file rows (cover and book) and queues them on DownloadQueueOper,
 * whose TransFileList downloads the files. A journal's records are filed under its GUID (TbId = ResId =
 * GUID). When the last file of a journal is in, its record and data are marked finished (read locally).
 */
using System.Collections.Generic;
using System.Linq;
using lanvoto.journal.DAO;
using lanvoto.journal.MyTextbook;
using lanvoto.journal.Transfer;
using lanvoto.journal.Transfer.DownloadOper;
using SELMELIO.Data;
using SELMELIO.Models;

namespace SELMELIO.Download
{
    internal class DownloadManager
    {
        public static DownloadManager Instance { get; } = new DownloadManager();

        private readonly TBsDownloadManager mManager = new TBsDownloadManager();
        private readonly TransTBRecordDao mRecords = new TransTBRecordDao();
        private readonly TransChaptersRecordsDao mFiles = new TransChaptersRecordsDao();
        private readonly object mLock = new object();

        private DownloadManager()
        {
            Queue.Files.OnTransFileFinished += (sender, file) => FileFinished(file);
        }

        private static DownloadQueueOper Queue
        {
            get { return Singleton.Get<DownloadQueueOper>(); }
        }

        /// <summary>Queues the cover (ImageUrl) and the book (BookUrl) of the shelf journal with this GUID.</summary>
        public void Add(string guid, string localPath, string updateFlg, bool isDownloadRes)
        {
            TransferJournalModel model = DataService.Instance[guid]?.Model;
            if (model == null)
            {
                return;
            }
            model.TbId = model.ResId = guid;
            string userId = Singleton.Get<GlobalParamMgr>().LogonUser.UserId;
            TransferJournalModel record = mManager.InsertTansferTextBookInfo(userId, guid, (int)TransferState.STATE_CONFIRM_DOWNLOAD, 1, model);
            if (isDownloadRes)
            {
                mManager.DownloadTextBookFiles(record, model.BookUrl, model.ImageUrl, 1);
            }
            model.TBBookLocalPath = record.TBBookLocalPath;
            model.TBImgLocalPath = record.TBImgLocalPath;
            mManager.RunNext();
            model.TransObject = Queue.GetContainer(guid);
        }

        public void Pause(string guid)
        {
            TransferJournalModel record = Record(guid);
            if (record != null)
            {
                mManager.SuspendDownloadTextBook(record);
            }
        }

        public void Resume(string guid)
        {
            TransferJournalModel record = Record(guid);
            if (record != null)
            {
                mManager.ResumeDownloadTextBook(record);
                Queue.DResume(record.TbId);
            }
        }

        /// <summary>Makes sure nothing of the journal waits in the queue and stores it as paused.</summary>
        public void VerificatePauseState(string guid)
        {
            TransferJournalModel record = Record(guid);
            if (record != null)
            {
                Queue.GetContainer(record.TbId).StopDownload();
                mRecords.UpdateState(record.TbId, TransferState.STATE_PAUSED_TEXTBOOK);
            }
        }

        /// <summary>Takes the journal out of the queue (its record stays).</summary>
        public void Remove(string guid)
        {
            TransferJournalModel record = Record(guid);
            if (record != null)
            {
                mManager.RemoveDownloadBook(record);
            }
        }

        /// <summary>Takes the journal (GUID or ReportID) out of the queue and drops its transfer records.</summary>
        public void Cancel(string id)
        {
            TransferJournalData data = DataService.Instance.AllData.FirstOrDefault(d => d.Model != null && (d.Model.GUID == id || d.Model.ReportID == id));
            TransferJournalModel record = data == null ? null : Record(data.Model.GUID);
            if (record != null)
            {
                mManager.RemoveDownloadBook(record);
                mManager.AbortAllDownload(new List<TransferJournalModel> { record });
            }
        }

        /// <summary>The stored transfer record of the journal with its transfer object, or null.</summary>
        private TransferJournalModel Record(string guid)
        {
            TransferJournalModel model = DataService.Instance[guid]?.Model;
            TransferJournalModel record = model == null ? null : mRecords.GetRecord(guid);
            if (record != null)
            {
                record.TransObject = model.TransObject;
            }
            return record;
        }

        private void FileFinished(TransferFileModel file)
        {
            lock (mLock)
            {
                var row = new TransferChapterModel { Id = file.Id, State = (int)TransferState.STATE_DOWNLOAD_FINISHED };
                mFiles.UpdateRecordById(row);
                GlobalResult rest = GlobalResult.Run(conn => conn.ExecuteScalar<int>("SELECT COUNT(*) FROM TransferChapters WHERE TbId = ? AND State != ?",
                    file.ResourceID, (int)TransferState.STATE_DOWNLOAD_FINISHED));
                if (rest.Code != 0 || (int)rest.Data > 0)
                {
                    return;
                }
                mRecords.UpdateState(file.ResourceID, TransferState.STATE_DOWNLOAD_FINISHED);
                TransferJournalData data = DataService.Instance[file.ResourceID];
                if (data != null)
                {
                    data.IsCompleted = true;
                    data._JournalState = JournalState.PlayByLocal;
                    if (data.Model != null)
                    {
                        data.Model.State = (int)TransferState.STATE_DOWNLOAD_FINISHED;
                    }
                }
            }
        }
    }
}
