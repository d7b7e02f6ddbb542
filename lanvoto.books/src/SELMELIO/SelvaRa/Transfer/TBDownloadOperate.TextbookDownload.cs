using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;
using lanvoto.transfer;
using lanvoto.utility.QueryCondition;

namespace SELMELIO.SelvaRa.Transfer
{
    /// <summary>
    /// 由TBsDownloadManager驱动的单本教材下载：教材文件、封面及选中章节的文件存到ResourceDir\&lt;user&gt;\&lt;textbook&gt;，
    /// 状态与进度写入TransferTextbook记录并回调
    /// </summary>
    public partial class TBDownloadOperate
    {
        private readonly object mDlLock = new object();
        private readonly TransFileCommonHelper mDlHelper = new TransFileCommonHelper();
        private string mDlServerPath;

        /// <summary>置位时停止下载(暂停)，正在下载的文件先完成</summary>
        internal bool StopFlag;

        internal TransferTextbookModel TransInfo { get; private set; }

        internal IEnumerable<ChaptersModel> Chapters { get; private set; }

        internal bool IsDownloading { get; private set; }

        internal RefreshThumb RefreshThum { get; set; }

        internal AddMyTextBook AddMyTextBookToTransInfo { get; set; }

        internal RemoveTBFromMyTextBook RemoveTBFromMyTextBook { get; set; }

        internal NotifyDownloadCount NotifyDownloadCount { get; set; }

        internal NotifyDownloadMessage NotificationMessage { get; set; }

        internal NotifyDownloadProgress NotificationDownloadProgress { get; set; }

        internal QuestionRetryDownloadFail QuestionRetryDownloadFail { get; set; }

        internal QuestionRetryResourceDownloadFail QuestionRetryResourceDownloadFail { get; set; }

        internal TBDownloadOperate(string tbId, TransferTextbookModel transInfo, IEnumerable<ChaptersModel> chapters)
        {
            Reset(transInfo, chapters);
        }

        /// <summary>取同一教材新下载的教材记录与章节</summary>
        internal TBDownloadOperate Reset(TransferTextbookModel transInfo, IEnumerable<ChaptersModel> chapters)
        {
            TransInfo = transInfo;
            Chapters = chapters;
            return this;
        }

        internal static string GetBookDir(string userId, string tbId)
        {
            return string.Format(@"{0}\{1}\{2}", AppClientConfig.ResourceDir, userId, tbId);
        }

        internal static IEnumerable<ChaptersModel> AllChapters(IEnumerable<ChaptersModel> chapters)
        {
            return (chapters ?? Enumerable.Empty<ChaptersModel>()).SelectMany(c => new[] { c }.Concat(AllChapters(c.children)));
        }

        internal static IEnumerable<ChaptersModel> CheckedChapters(IEnumerable<ChaptersModel> chapters)
        {
            return AllChapters(chapters).Where(c => c.IsChecked == true);
        }

        /// <summary>
        /// 下载教材文件(serverPath指向文件时)、封面及选中章节的文件
        /// 完成或暂停(StopFlag)时返回；有文件失败时将教材标为失败并抛出异常
        /// </summary>
        internal void DownloadTextbookFile(TransferTextbookModel textbook, string serverPath, bool isUpdate)
        {
            lock (mDlLock)
            {
                TransInfo = textbook ?? TransInfo;
                mDlServerPath = serverPath;
                var files = new List<string>();
                if (!string.IsNullOrEmpty(serverPath) && Path.HasExtension(serverPath))
                {
                    files.Add(serverPath);
                }
                files.AddRange(CheckedChapters(Chapters).Select(c => c.DownLoadPath).Where(p => !string.IsNullOrEmpty(p)));
                string dir = GetBookDir(TransInfo.UserID, TransInfo.TBId);
                Directory.CreateDirectory(dir);
                IsDownloading = true;
                try
                {
                    SaveState(TransferState.Downloading, 0);
                    if (!string.IsNullOrEmpty(TransInfo.ThumbNail) && !StopFlag && mDlHelper.DownloadFile(TransInfo.ThumbNail, dir, null))
                    {
                        RefreshThum?.Invoke(TransInfo.TBId, Path.Combine(dir, Path.GetFileName(TransInfo.ThumbNail)));
                    }
                    for (int i = 0; i < files.Count; i++)
                    {
                        bool ok = !StopFlag && mDlHelper.DownloadFile(files[i], dir, null);
                        if (StopFlag)
                        {
                            SaveState(TransferState.Paused, TransInfo.TransProgress);
                            return;
                        }
                        if (!ok)
                        {
                            SaveState(TransferState.Failed, TransInfo.TransProgress);
                            throw new IOException(files[i]);
                        }
                        SaveState(TransferState.Downloading, (i + 1) * 100 / files.Count);
                    }
                    TransInfo.Path = dir;
                    TransInfo.TbResRootPath = dir;
                    SaveState(TransferState.Downloaded, 100);
                }
                finally
                {
                    IsDownloading = false;
                }
            }
        }

        /// <summary>保存教材当前状态并报告</summary>
        internal void TransInfoTBStateChanged()
        {
            SaveState((TransferState)TransInfo.State, TransInfo.TransProgress);
        }

        internal void SuspendDownloadTB()
        {
            StopFlag = true;
            mDlHelper.Abort();
        }

        /// <summary>重新开始已暂停的下载(在停止的运行结束后)</summary>
        internal bool ResumeDownloadTextbook(TransferTextbookModel transTB)
        {
            StopFlag = false;
            Task.Run(() =>
            {
                try
                {
                    DownloadTextbookFile(TransInfo ?? transTB, mDlServerPath, false);
                }
                catch (IOException ex)
                {
                    NotificationMessage?.Invoke(TransInfo.TBId, ProjectResources.DownTBContenFail + ":" + ex.Message, DownloadMsgEnum.Error);
                }
            });
            return true;
        }

        private void SaveState(TransferState state, int progress)
        {
            var info = TransInfo;
            info.State = (int)state;
            info.OperatType = (int)state;
            info.Progress = progress;
            info.TransProgress = progress;
            DAO<TransferTextbookModel>.UpdateBy(t => t.UserID == info.UserID && t.TBId == info.TBId && t.TransType == info.TransType, t =>
            {
                t.State = info.State;
                t.OperatType = info.OperatType;
                t.Progress = progress;
                t.TransProgress = progress;
                t.Path = info.Path;
                t.TbResRootPath = info.TbResRootPath;
            });
            NotificationDownloadProgress?.Invoke(info);
        }
    }
}
