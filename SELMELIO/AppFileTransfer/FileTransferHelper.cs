using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.Models;

namespace SELMELIO.AppFileTransfer
{
    /// <summary>
    /// 传输通知的方式
    /// </summary>
    public enum NotifyModeEnum
    {
        Abort,
        Retry
    }

    /// <summary>
    /// 传输通知：对上传或下载的文件做什么
    /// </summary>
    public class TransferFileMsgNotify
    {
        public NotifyModeEnum ChangeNotifyMode { get; set; }
        public TransferFileModel SDKUploadFile { get; set; }
        public TransferFileModel SDKDownloadFile { get; set; }
    }

    /// <summary>
    /// 下载信息：上次资源传输的时间
    /// </summary>
    public static class DownloadInfoInsert
    {
        public static DateTime LastResUploadTime { get; set; } = DateTime.Now;
    }

    /// <summary>
    /// 当前用户正在传输的资源
    /// </summary>
    public class UserSingleInfo
    {
        private static readonly UserSingleInfo mInstance = new UserSingleInfo();

        public static UserSingleInfo GetInstance()
        {
            return mInstance;
        }

        public string ResourceID { get; set; }
    }

    /// <summary>
    /// 文件传输：记下正在上传/下载的文件，取消或重试它们，并通知传输窗口
    /// </summary>
    public class FileTransferHelper
    {
        private static readonly FileTransferHelper mInstance = new FileTransferHelper();
        private static readonly List<TransferFileModel> mUploads = new List<TransferFileModel>();
        private static readonly List<TransferFileModel> mDownloads = new List<TransferFileModel>();

        /// <summary>下载文件状态变化的通知</summary>
        public static Action<TransferFileModel> LoadFileProcessDownload;

        /// <summary>下载文件完成的通知</summary>
        public static Action<TransferFileModel> FinishedFileProcessDownload;

        public static FileTransferHelper GetInstance()
        {
            return mInstance;
        }

        public void UploadNotify(TransferFileMsgNotify notify)
        {
            Change(mUploads, notify.SDKUploadFile, notify.ChangeNotifyMode, null);
        }

        public void DownloadNotify(TransferFileMsgNotify notify)
        {
            Change(mDownloads, notify.SDKDownloadFile, notify.ChangeNotifyMode, LoadFileProcessDownload);
        }

        /// <summary>
        /// 是否正在传输：0 无，1 上传中，2 下载中，3 上传和下载都在进行
        /// </summary>
        public static int IsUpingOrDowning()
        {
            lock (mUploads)
            {
                return (mUploads.Count > 0 ? 1 : 0) + (mDownloads.Count > 0 ? 2 : 0);
            }
        }

        private static void Change(List<TransferFileModel> list, TransferFileModel file, NotifyModeEnum mode, Action<TransferFileModel> notify)
        {
            if (file == null)
                return;
            lock (mUploads)
            {
                list.RemoveAll(t => t.ResourceID == file.ResourceID);
                if (mode == NotifyModeEnum.Abort)
                {
                    file.IsUserCancelled = true;
                    file.TransferState = TransferState.Abort;
                }
                else
                {
                    file.IsUserCancelled = false;
                    file.TransferState = TransferState.Waiting;
                    list.Add(file);
                }
            }
            notify?.Invoke(file);
        }
    }
}
