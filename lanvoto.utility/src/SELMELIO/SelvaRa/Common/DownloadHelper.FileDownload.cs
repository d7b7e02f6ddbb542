using System;
using System.IO;
using System.Threading;
using SELMELIO.Logs.LogTools;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.Common
{
    public partial class DownloadHelper
    {
        public DownloadHelper()
        {
            mTransferOper = new TransferListHelper(1);
        }

        /// <summary>
        /// 同步下载 fileUrl 到 savePath 目录 (文件名取 newName 或 URL 的最后一段); isUnzip 时解压到 savePath
        /// </summary>
        public bool DownloadFileSync(string fileUrl, string savePath, bool isOverride, bool isUnzip, DeviceFlags deviceFlg, bool isSync,
            NotifyInfo notifyChange = null, string password = null, string newName = null)
        {
            string fileName = string.IsNullOrEmpty(newName) ? fileUrl.Split('/')[fileUrl.Split('/').Length - 1] : newName;
            bool ok = Fetch(fileUrl, Path.Combine(savePath, fileName), isOverride, isUnzip);
            if (ok && notifyChange != null) notifyChange(Path.Combine(savePath, fileName));
            return ok;
        }

        internal static bool Fetch(string fileUrl, string fileFullName, bool isOverride, bool isUnzip)
        {
            try
            {
                if (!isOverride && File.Exists(fileFullName)) return true;
                if (!new HttpHelper().HttpDownFile(fileUrl, fileFullName, isOverride)) return false;
                if (isUnzip) new ZipHelper().UnZipFile(fileFullName, Path.GetDirectoryName(fileFullName));
                return true;
            }
            catch (Exception ex)
            {
                Util.WriteLog(ex.ToString());
                return false;
            }
        }
    }

    /// <summary>
    /// 一个待下载文件及其传输状态
    /// </summary>
    public class DownloadFileInfo
    {
        public string mSavePath;
        public string mFileName;
        public string mSourceFile;
        public string mLastWriteTime;
        public bool mIsOverWrite;
        public bool mIsEncrypt;
        public bool mIsUnzip;
        public string mPassword;
        public NotifyInfo mNotifyChange;
        public DeviceFlags mDeviceFlg;
        public string mUserUId;
        public bool mIsSuccess;
        public DownloadTransferInfo mTransferInfo = new DownloadTransferInfo();
    }

    public class DownloadTransferInfo
    {
        public volatile TransferState mTransferState = TransferState.Wait;
    }

    public partial class TransferListHelper
    {
        /// <summary>
        /// 单个文件下载结束 (成功或失败) 后调用
        /// </summary>
        public Action<TransferFileModel> SingleIsFinishedCallBack { get; set; }

        /// <summary>
        /// 单个文件传输失败后调用
        /// </summary>
        public Action<TransferFileModel> SingleFailedCallback { get; set; }

        /// <summary>
        /// 在后台下载; 结束时 mTransferState 置为 eTsCompleted (mIsSuccess 为结果)
        /// </summary>
        public void DownloadFileAsync(DownloadFileInfo info)
        {
            info.mTransferInfo.mTransferState = TransferState.Transing;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string fullName = Path.Combine(info.mSavePath, info.mFileName);
                info.mIsSuccess = DownloadHelper.Fetch(info.mSourceFile, fullName, info.mIsOverWrite, info.mIsUnzip);
                info.mTransferInfo.mTransferState = TransferState.eTsCompleted;
                try
                {
                    TransferFileModel model = new TransferFileModel { DownFileUrl = info.mSourceFile, FileFullName = fullName, FileName = info.mFileName, TransState = info.mIsSuccess ? TransferState.Success : TransferState.Failed };
                    SingleIsFinishedCallBack?.Invoke(model);
                    if (!info.mIsSuccess) SingleFailedCallback?.Invoke(model);
                    if (info.mIsSuccess) info.mNotifyChange?.Invoke(fullName);
                }
                catch (Exception ex)
                {
                    Util.WriteLog(ex.ToString());
                }
            });
        }
    }

    /// <summary>
    /// 当前用户与客户端配置
    /// </summary>
    public static class SelvaRaMain
    {
        public class ConfigCache
        {
            /// <summary>
            /// 机器下载的资源是否加密保存
            /// </summary>
            public bool NeedEncryption { get; set; }
        }

        public static ConfigCache cfgCache = new ConfigCache();

        public static string UserPhotoDownloadPath
        {
            get { return Util.folderPath + "up_photo"; }
        }

        public static string TryGetCurUid()
        {
            return CommonParamter.Instance.LoginUserId;
        }
    }
}
