/*
 * TBsDownloadManager的下载队列部分：上次DAO结果、任务状态与RunNext；RunNext将要下载的教材的
 * 文件行(未完成的TransferChapters行)放入共享的DownloadQueueOper，由其TransFileList传输文件。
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

        /// <summary>上次数据库调用的结果</summary>
        private GlobalResult mResultOfAccessDB = new GlobalResult();
        private object mReaderSvrProcess = new ReaderSvrProcess();
        /// <summary>任务已放入文件后为true</summary>
        internal bool mbHaveTasker;
        private int miTaskItemId;
        private int itaskResult;
        private int iResponse;
        /// <summary>暂停时将STATE_DOWNLOADING的行改为STATE_DOWNLOADING_PAUSE</summary>
        private bool mChapterStateSus = true;

        /// <summary>将下一本教材标为下载中，并将未完成且未入队的文件行放入队列</summary>
        internal void RunNext()
        {
            this.SetDownloadingCount();
            List<TransferChapterModel> rows = new List<TransferChapterModel>();
            this.mResultOfAccessDB = ((TransChaptersRecordsDao)this.mTransChaptersDAOper).SelectBySql(
                "transType = 1 AND State != " + (int)TransferState.STATE_DOWNLOAD_FINISHED + " ORDER BY rowid ASC", true, rows);
            Singleton.Get<DownloadQueueOper>().DEnqueue(rows);
            this.mbHaveTasker = this.mbHaveTasker || rows.Count > 0;
        }

        /// <summary>任务miTaskItemId的应答：重新运行，队列继续</summary>
        private void DTaskCallBack(int taskResult, int response)
        {
            this.mbHaveTasker = true;
            this.RunNext();
        }

        /// <summary>封面图片的文件名：地址的最后一段，不含查询部分</summary>
        private static string WebPicPathToSave(string imgUrl)
        {
            return Path.GetFileName((imgUrl ?? string.Empty).Split('?')[0]);
        }
    }
}

namespace lanvoto.journal.Transfer.DownloadOper
{
    /// <summary>
    /// 要下载的文件队列(TransFileList)。每个文件为一行TransferChapters(Id，ResUrl到LocalPath)；
    /// ResourceID存行的TbId，ResExtendObjectID存其ResId
    /// </summary>
    internal class DownloadQueueOper
    {
        public TransFileList Files { get; } = new TransFileList();

        private IEnumerable<TransferFileModel> BookFiles(string tbId)
        {
            return this.Files.LstTransFiles.Where(f => f.ResourceID == tbId).ToList();
        }

        /// <summary>将尚未入队的行放入队列</summary>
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

        /// <summary>书已入队的文件，供其传输对象使用</summary>
        public mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer GetContainer(string tbId)
        {
            return new mytextbook.lantevan.cn.fileDownload.DataModel.BookInfoContainer(this.BookFiles(tbId));
        }

        /// <summary>暂停含此ResId文件的书的等待中文件</summary>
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

        /// <summary>将书已暂停的文件放回队列</summary>
        public void DResume(string tbId)
        {
            foreach (TransferFileModel file in this.BookFiles(tbId).Where(f => f.State == TransferState.Paused))
            {
                file.State = TransferState.Pending;
            }
        }

        /// <summary>将书的文件移出队列；传输中的文件继续到结束</summary>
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
    /// <summary>一本书已入队的文件</summary>
    internal class BookInfoContainer
    {
        private readonly List<TransferFileModel> mFiles;

        public BookInfoContainer(IEnumerable<TransferFileModel> files)
        {
            mFiles = files.ToList();
        }

        /// <summary>暂停等待传输的文件</summary>
        public void StopDownload()
        {
            foreach (TransferFileModel file in mFiles.Where(f => f.State == TransferState.Pending))
            {
                file.State = TransferState.Paused;
            }
        }
    }
}
