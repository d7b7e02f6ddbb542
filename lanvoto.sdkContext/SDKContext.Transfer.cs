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
    /// Downloads (008/011 TBsDownloadManager), export and import of textbook packages (011 ExportHelper/ImportHelper
    /// over 014's PackHelper/ExportTbFiles/ImportTbFiles), and the callbacks the plug-in hears them through.
    /// </summary>
    public partial class SDKContext
    {
        private readonly TBsDownloadManager mDownloadManager = new TBsDownloadManager();

        /// <summary>Starts downloading a textbook for the signed-in user: type 0 the whole book, 1 the chapters given;
        /// isPart also downloads the chapters' resources. False when nobody is signed in or no chapter is chosen.</summary>
        public bool AddNewDownloadTask(string tbId, int type, ChaptersModelList chapters = null, bool isPart = false)
        {
            if (mUserId == null || string.IsNullOrEmpty(tbId) || (type == 1 && (chapters == null || chapters.Count == 0)))
                return false;
            TransferTextbookModel book = GetLocalMyTextbookList().FirstOrDefault(t => t.ID == tbId);
            mDownloadManager.DownloadTextBookFiles(tbId, type, chapters, ref book, isPart);
            return true;
        }

        /// <summary>Pauses a running download, or resumes a paused one.</summary>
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

        /// <summary>Downloads the newer version of a textbook on the shelf.</summary>
        public void UpdateTextBook(string id)
        {
            TransferTextbookModel book = FindLocal(id);
            if (book != null)
                mDownloadManager.DownloadTextBookFiles(book.TBId ?? id, book.TransType, null, ref book, book.IsDownloadResource == 1, (int)TransferState.Update);
        }

        /// <summary>Size in bytes of the package a downloaded textbook exports to.</summary>
        public long GetExportBookSize(TransferTextbookModel book)
        {
            return book == null ? 0 : ExportHelper.Instance.GetBookSize(book);
        }

        /// <summary>Exports one of the signed-in user's fully downloaded textbooks to a package under destPath.</summary>
        public bool ExportBook(TransferTextbookModel book, string destPath, SetProcess progress, lanvoto.transfer.Common.CancelExportBook cancel)
        {
            if (book == null || FindLocal(book.ID)?.TransProgress != 100)
                return false;
            ExportHelper.Instance.SetProcessCallback = progress;
            ExportHelper.Instance.CancelExportBookCallBack = cancel;
            return ExportHelper.Instance.ExportBook(book.TextbookModel ?? book.Trans2TextBook(), destPath);
        }

        /// <summary>Imports textbook packages onto the shelf of the signed-in user.</summary>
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
