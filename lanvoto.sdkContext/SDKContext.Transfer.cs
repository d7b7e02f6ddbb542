using System.ComponentModel;
using System.Linq;
using lanvoto.transfer;
using lanvoto.transfer.Common;
using SELMELIO.Models;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.SelvaRa.Transfer;
using SELMELIO.Utilities;

namespace lanvoto.sdkContext
{
    /// <summary>
    /// 教材下载（lanvoto.books TBsDownloadManager）、教材包导出导入（lanvoto.books ExportHelper/ImportHelper，基于 lanvoto.utility 的
    /// PackHelper/ExportTbFiles/ImportTbFiles），以及通知插件的各回调
    /// </summary>
    public partial class SDKContext
    {
        private readonly TBsDownloadManager mDownloadManager = new TBsDownloadManager();

        /// <summary>为当前用户开始下载教材：type 0 整本，1 指定章节；isPart 同时下载章节资源。
        /// 未登录或未选章节时返回 false</summary>
        public bool AddNewDownloadTask(string tbId, int type, ChaptersModelList chapters = null, bool isPart = false)
        {
            if (mUserId == null || string.IsNullOrEmpty(tbId) || (type == 1 && (chapters == null || chapters.Count == 0)))
                return false;
            TransferTextbookModel book = GetLocalMyTextbookList().FirstOrDefault(t => t.ID == tbId);
            mDownloadManager.DownloadTextBookFiles(tbId, type, chapters, ref book, isPart);
            return true;
        }

        /// <summary>暂停正在进行的下载，或继续已暂停的下载</summary>
        public void StartPauseDownloadTB(string id)
        {
            TransferTextbookModel book = FindLocal(id);
            if (book == null)
                return;
            if (book.State == (int)TransferState.Downloading || book.State == (int)TransferState.Transfers)
                mDownloadManager.SuspendDownloadTextBook(book);
            else
                mDownloadManager.ResumeDownloadTextBook(book);
        }

        public void ContinueDownloadTextBook(string id)
        {
            TransferTextbookModel book = FindLocal(id);
            if (book != null)
                mDownloadManager.ResumeDownloadTextBook(book);
        }

        public void CancelDownloadTextBookByTBId(string id)
        {
            TransferTextbookModel book = FindLocal(id);
            if (book != null)
                mDownloadManager.CancelDownloadTextBookByTBId(book);
        }

        /// <summary>下载书架上教材的新版本</summary>
        public void UpdateTextBook(string id)
        {
            TransferTextbookModel book = FindLocal(id);
            if (book != null)
                mDownloadManager.DownloadTextBookFiles(book.TBId ?? id, book.TransType, null, ref book, book.IsDownloadResource == 1, (int)TransferState.Update);
        }

        /// <summary>已下载教材导出包的大小（字节）</summary>
        public long GetExportBookSize(TransferTextbookModel book)
        {
            return book == null ? 0 : ExportHelper.Instance.GetBookSize(book);
        }

        /// <summary>把当前用户已下载完成的教材导出为 destPath 下的教材包</summary>
        public bool ExportBook(TransferTextbookModel book, string destPath, SetProcess progress, lanvoto.transfer.Common.CancelExportBook cancel)
        {
            if (book == null || FindLocal(book.ID)?.TransProgress != 100)
                return false;
            ExportHelper.Instance.SetProcessCallback = progress;
            ExportHelper.Instance.CancelExportBookCallBack = cancel;
            return ExportHelper.Instance.ExportBook(book.TextbookModel ?? book.Trans2TextBook(), destPath);
        }

        /// <summary>把教材包导入到当前用户的书架</summary>
        public void InportBook(string[] filePaths, DoWorkEventArgs e, ShowQuestionMessgae question, System.EventHandler<StringEventArg> showFilePath,
                               AddMyTextBook addMyTextBook, SetProcessValue progress)
        {
            if (mUserId == null)
                return;
            ImportHelper.Instance.InportBook(filePaths, e, question, showFilePath, addMyTextBook, progress);
        }

        public void SetNotificationMessageCallBack(NotifyDownloadMessage callBack)
        {
            mDownloadManager.NotificationMessageCallBack = callBack;
        }

        public void SetNotificationDownloadProgressCallBack(NotifyDownloadProgress callBack)
        {
            mDownloadManager.NotificationDownloadProgressCallBack = callBack;
        }

        public void SetQuestionRetryDownloadFailCallBack(QuestionRetryDownloadFail callBack)
        {
            mDownloadManager.QuestionRetryDownloadFailCallBack = callBack;
        }

        public void SetQuestionRetryResourceDownloadFailCallBack(QuestionRetryResourceDownloadFail callBack)
        {
            mDownloadManager.QuestionRetryResourceDownloadFailCallBack = callBack;
        }

        public void SetRemoveTBFromMyTextBookCallBack(RemoveTBFromMyTextBook callBack)
        {
            mDownloadManager.RemoveTBFromMyTextBookCallBack = callBack;
        }

        public void SetRefreshThumbCallBack(RefreshThumb callBack)
        {
            mDownloadManager.RefreshThumbCallBack = callBack;
        }

        public void SetAddMyTextBookCallBack(AddMyTextBook callBack)
        {
            mDownloadManager.AddMyTextBookCallBack = callBack;
        }

        private TransferTextbookModel FindLocal(string id)
        {
            return GetLocalMyTextbookList().FirstOrDefault(t => t.ID == id);
        }

        partial void StopTransfers()
        {
            mDownloadManager.AbortAllDownload(GetLocalMyTextbookList());
        }

        partial void StopTransfer(TransferTextbookModel book)
        {
            mDownloadManager.CancelDownloadTextBookByTBId(book);
        }
    }
}
