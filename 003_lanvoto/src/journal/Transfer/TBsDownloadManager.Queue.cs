/*
 * The download queue side of TBsDownloadManager: the last DAO result, the tasker state and RunNext,
 * which queues the file rows of the textbooks to download (TransferChapters rows not finished) on the
 * shared DownloadQueueOper, whose TransFileList moves the files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using lanvoto.journal.DAO;
using lanvoto.journal.MyTextbook;
using lanvoto.journal.Transfer.DownloadOper;
using SELMELIO.Models;

namespace lanvoto.journal.Transfer
{
    internal partial class TBsDownloadManager
    {
        private const int TASKER_KIND = 1;

        /// <summary>Result of the last database call.</summary>
        private GlobalResult mResultOfAccessDB = new GlobalResult();
        private object mReaderSvrProcess = new ReaderSvrProcess();
        /// <summary>True once a tasker has queued files.</summary>
        internal bool mbHaveTasker;
        private int miTaskItemId;
        private int itaskResult;
        private int iResponse;
        /// <summary>A suspend turns rows in STATE_DOWNLOADING into STATE_DOWNLOADING_PAUSE.</summary>
        private bool mChapterStateSus = true;

        /// <summary>Marks the next textbook as downloading and queues every file row not yet finished nor queued.</summary>
        internal void RunNext()
        {
            this.SetDownloadingCount();
            List<TransferChapterModel> rows = new List<TransferChapterModel>();
            this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).SelectBySql(
                "transType = 1 AND State != " + (int)TransferState.STATE_DOWNLOAD_FINISHED + " ORDER BY rowid ASC", true, rows);
            Singleton.Get<DownloadQueueOper>().DEnqueue(rows);
            this.mbHaveTasker = this.mbHaveTasker || rows.Count > 0;
        }

        /// <summary>Answer of the tasker for the task miTaskItemId: it runs again, the queue goes on.</summary>
        private void DTaskCallBack(int taskResult, int response)
        {
            this.mbHaveTasker = true;
            this.RunNext();
        }

        /// <summary>File name of a cover picture: the last part of its address, without the query.</summary>
        private static string WebPicPathToSave(string imgUrl)
        {
            return Path.GetFileName((imgUrl ?? string.Empty).Split('?')[0]);
        }
    }
}

namespace lanvoto.journal.Transfer.DownloadOper
{
    /// <summary>
    /// The queue of files to download: a TransFileList. A file is a TransferChapters row (Id, ResUrl to
    /// LocalPath); ResourceID holds the row's TbId and ResExtendObjectID its ResId.
    /// </summary>
    internal class DownloadQueueOper
    {
        public TransFileList Files { get; } = new TransFileList();

        private IEnumerable<TransferFileModel> BookFiles(string tbId)
        {
            return this.Files.LstTransFiles.Where(f => f.ResourceID == tbId).ToList();
        }

        /// <summary>Queues the rows that are not queued yet.</summary>
        public void DEnqueue(IEnumerable<TransferChapterModel> rows)
        {
            foreach (TransferChapterModel row in rows)
            {
                if (this.Files.LstTransFiles.Any(f => f.Id == row.Id))
                {
                    continue;
                }
                this.Files.StartTrans(new TransferFileModel
                {
                    Id = row.Id,
                    Name = row.ResName,
                    DownFileUrl = row.ResUrl,
                    SavePath = row.LocalPath,
                    Type = (int)TransferType.Download,
                    TransType = TransferType.Download,
                    State = TransferState.Pending,
                    ResourceID = row.TbId,
                    ResExtendObjectID = row.ResId
                });
            }
        }

        /// <summary>The book's queued files, for its transfer object.</summary>
        public mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer GetContainer(string tbId)
        {
            return new mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer(this.BookFiles(tbId));
        }

        /// <summary>Suspends the waiting files of the book that holds the file with this ResId.</summary>
        public int DSuspendFromQueue(string resId)
        {
            TransferFileModel file = this.Files.LstTransFiles.FirstOrDefault(f => f.ResExtendObjectID == resId);
            if (file == null)
            {
                return DAO.ODBC.ErrCode.TSS_1STHALF_CODE_NO_TASKITEM;
            }
            this.GetContainer(file.ResourceID).StopDownload();
            return DAO.ODBC.ErrCode.TSS_FROMTASKER_TASKITEM_RUNNING;
        }

        /// <summary>Puts the book's suspended files back in the queue.</summary>
        public void DResume(string tbId)
        {
            foreach (TransferFileModel file in this.BookFiles(tbId).Where(f => f.State == TransferState.Paused))
            {
                file.State = TransferState.Pending;
            }
        }

        /// <summary>Takes the book's files out of the queue; a file in transfer goes on until it ends.</summary>
        public int DRemoveFromQueueByBookId(string tbId)
        {
            bool running = false;
            foreach (TransferFileModel file in this.BookFiles(tbId))
            {
                running |= file.State == TransferState.Transing;
                if (file.State != TransferState.Transing)
                {
                    file.State = TransferState.Canceled;
                }
                this.Files.LstTransFiles.Remove(file);
            }
            return running ? DAO.ODBC.ErrCode.TSS_QUEUE_ITEM_REMOVE_BUT_RUNNING : DAO.ODBC.ErrCode.SUCCESS;
        }
    }
}

namespace mytextbook.lantevan.cn.fileDownload.DataModel
{
    /// <summary>The queued files of one book.</summary>
    internal class BookInfoContainer
    {
        private readonly List<TransferFileModel> mFiles;

        public BookInfoContainer(IEnumerable<TransferFileModel> files)
        {
            mFiles = files.ToList();
        }

        /// <summary>Suspends the files that wait for their transfer.</summary>
        public void StopDownload()
        {
            foreach (TransferFileModel file in mFiles.Where(f => f.State == TransferState.Pending))
            {
                file.State = TransferState.Paused;
            }
        }
    }
}
