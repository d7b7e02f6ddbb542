/*
 * 书架的期刊下载(按GUID)，由本部分的传输代码完成：TBsDownloadManager写传输记录与文件行(封面与书)，
 * 放入DownloadQueueOper的队列，由其TransFileList下载文件。期刊的记录以GUID归档(TbId = ResId = GUID)。
 * 期刊最后一个文件下载完后，其记录与数据标为完成(本地阅读)。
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

        /// <summary>将此GUID的书架期刊的封面(ImageUrl)与书(BookUrl)加入队列</summary>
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

        /// <summary>确保期刊没有项在队列中等待，并保存为暂停</summary>
        public void VerificatePauseState(string guid)
        {
            TransferJournalModel record = Record(guid);
            if (record != null)
            {
                Queue.GetContainer(record.TbId).StopDownload();
                mRecords.UpdateState(record.TbId, TransferState.STATE_PAUSED_TEXTBOOK);
            }
        }

        /// <summary>将期刊移出队列(记录保留)</summary>
        public void Remove(string guid)
        {
            TransferJournalModel record = Record(guid);
            if (record != null)
            {
                mManager.RemoveDownloadBook(record);
            }
        }

        /// <summary>将期刊(GUID或ReportID)移出队列并删除其传输记录</summary>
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

        /// <summary>期刊保存的传输记录及其传输对象，无则为null</summary>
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
