/*
 * Downloads and uploads files over HTTP for transfer tasks, building full URLs from
 * server-relative paths with GetResUrl before passing them to an HttpHelper instance. The
 * model-based DownloadFile fills in a missing URL and target path on the TransferFileModel. It
 * skips the transfer when the file already exists and overwriting is off. The path-based
 * DownloadFile records its run in two volatile flags, so GetDownloadStatus and Abort can be called
 * from another thread while it runs. Uploads post the source file with WebClient and report a
 * failure as false plus the exception message instead of throwing.
 */
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace SELMELIO.SelvaRa.Common
{
    public class TransFileCommonHelper
    {
        /// <summary>
        /// Shared by all download methods of this instance.
        /// </summary>
        private HttpHelper mHttpOper = new HttpHelper();
        private static TransFileCommonHelper _Instance;
        /// <summary>
        /// Set by Abort and checked once the path-based download returns. It is volatile so that a
        /// write from another thread is seen.
        /// </summary>
        private volatile bool mIsAbort;
        /// <summary>
        /// True only while the path-based DownloadFile is running. GetDownloadStatus reports it.
        /// </summary>
        private volatile bool mIsDownloading;

        /// <summary>
        /// 教材下载任务的参数 (由 10 个参数的构造函数给出)
        /// </summary>
        private string mResourceType, mTransferId, mUserId;
        private List<ResourcesModel> mLstRes;
        private Action<ResourcesModel, bool> mOnItemCompleted;
        /// <summary>
        /// When set, a pending cancellation makes DownloadCommonFile return false before any
        /// request is made.
        /// </summary>
        private BackgroundWorker mWorker;
        private LantevanTimer mSpeedTimer;
        private int mTotalSize, mTotalPageCount, mChapterCount;

        public TransFileCommonHelper()
        {
        }

        public TransFileCommonHelper(TransferTextbookModel transTB)
        {
            // A null model leaves the transfer id null instead of throwing.
            mTransferId = transTB?.ID;
        }

        public TransFileCommonHelper(string resourceType, string transferId, string userId, List<ResourcesModel> lstRes,
            Action<ResourcesModel, bool> onItemCompleted, BackgroundWorker worker, LantevanTimer speedTimer,
            int totalSize, int totalPageCount, int chapterCount)
        {
            mResourceType = resourceType;
            mTransferId = transferId;
            mUserId = userId;
            mLstRes = lstRes;
            mOnItemCompleted = onItemCompleted;
            mWorker = worker;
            mSpeedTimer = speedTimer;
            mTotalSize = totalSize;
            mTotalPageCount = totalPageCount;
            mChapterCount = chapterCount;
        }

        public static TransFileCommonHelper Instance
        {
            // On first access this builds a helper with the parameterless constructor, so that
            // shared helper has no worker, resource list or callback.
            get { return _Instance ?? (_Instance = new TransFileCommonHelper()); }
        }

        /// <summary>
        /// 续传时已下载的字节数
        /// </summary>
        public long DownloadedSize { get; set; }

        public List<string> LstDownloadServices { get; } = new List<string>();

        public List<string> LstUploadServices { get; } = new List<string>();

        public bool DownloadFile(TransferFileModel transFileMdl, TransportInfo transInfo = null)
        {
            // A URL given directly takes priority. Only when it is empty is one built from
            // UrlPathName, e.g. "res/a.pdf" becomes the first server address plus "/res/a.pdf".
            if (string.IsNullOrEmpty(transFileMdl.DownFileUrl) && !string.IsNullOrEmpty(transFileMdl.UrlPathName))
            {
                transFileMdl.DownFileUrl = GetResUrl(transFileMdl.DeviceFlag, transFileMdl.UrlPathName);
            }
            if (string.IsNullOrEmpty(transFileMdl.FileFullName) && !string.IsNullOrEmpty(transFileMdl.DestPath))
            {
                transFileMdl.FileFullName = Path.Combine(transFileMdl.DestPath, transFileMdl.NewName ?? Path.GetFileName(transFileMdl.DownFileUrl));
            }
            // Unless IsOverride is set, an existing file counts as success without contacting the
            // server.
            if (!transFileMdl.IsOverride && File.Exists(transFileMdl.FileFullName)) return true;
            return mHttpOper.HttpDownFile(transFileMdl, transInfo);
        }

        /// <summary>
        /// 传输列表 (TransferListHelper) 的下载
        /// </summary>
        public bool DownloadFile3(TransferFileModel transFileMdl)
        {
            return DownloadFile(transFileMdl);
        }

        public bool DownloadFileFromUrl(TransferFileModel transFileMdl)
        {
            // Uses the model's fields as they are, without the URL and path filling that
            // DownloadFile does.
            return mHttpOper.HttpDownFile(transFileMdl.DownFileUrl, transFileMdl.FileFullName, transFileMdl.IsOverride);
        }

        /// <summary>
        /// 下载 originalPath (服务器相对路径或 URL) 到 savePath 目录; depreciationPath 为旧文件, 成功后删除
        /// </summary>
        public bool DownloadFile(string originalPath, string savePath, string depreciationPath)
        {
            // Reset at the start so that an Abort from an earlier run does not fail this one.
            mIsAbort = false;
            mIsDownloading = true;
            try
            {
                string url = GetResUrl(DeviceFlags.SERVER, originalPath);
                // The file is saved under savePath with the name taken from originalPath. An Abort
                // received while the download runs makes the result false even if the file was
                // fetched.
                bool ok = mHttpOper.HttpDownFile(url, Path.Combine(savePath, Path.GetFileName(originalPath))) && !mIsAbort;
                // The old file is deleted only after a successful, unaborted download, so a failed
                // download leaves it in place.
                if (ok && !string.IsNullOrEmpty(depreciationPath) && File.Exists(depreciationPath)) File.Delete(depreciationPath);
                return ok;
            }
            finally
            {
                // Cleared in finally so that GetDownloadStatus returns to false even when the
                // download throws.
                mIsDownloading = false;
            }
        }

        public bool UploadFile(string originalPath)
        {
            // Targets the server device with no NewName or UploadSubjoinPath, so the file keeps
            // its own name and the path parameter is empty.
            return UploadFile(new TransferFileModel { SrcFullName = originalPath, FileName = Path.GetFileName(originalPath), DeviceFlag = DeviceFlags.SERVER });
        }

        public bool UploadFile(TransferFileModel transFileMdl, DeviceModel device = null)
        {
            return UploadFile1(transFileMdl, device).Item1;
        }

        /// <summary>
        /// 上传文件到 WebApiConstants.UPLOAD_FILE_URL (path = UploadSubjoinPath, name = NewName 或文件名)
        /// </summary>
        public Tuple<bool, string> UploadFile1(TransferFileModel transFileMdl, DeviceModel device = null)
        {
            try
            {
                string name = transFileMdl.NewName ?? transFileMdl.FileName ?? Path.GetFileName(transFileMdl.SrcFullName);
                // Both query values are escaped, e.g. the name "a b.pdf" is sent as "a%20b.pdf". A
                // null subpath is sent as an empty path.
                string url = GetResUrl(transFileMdl.DeviceFlag, lanvoto.utility.WebApiConstants.UPLOAD_FILE_URL)
                    + "?path=" + Uri.EscapeDataString(transFileMdl.UploadSubjoinPath ?? "") + "&name=" + Uri.EscapeDataString(name);
                using (var client = new WebClient())
                {
                    // Blocks until the server replies, and the response body is not kept.
                    client.UploadFile(url, transFileMdl.SrcFullName);
                }
                return new Tuple<bool, string>(true, null);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing source file or a network error, is logged and
                // returned rather than rethrown.
                LogHelper.Instance.Error(ex);
                return new Tuple<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// 资源地址: URL 原样返回; 相对路径接在该设备的首个服务器地址 (无则 ConfigHelper.WebServerUrl) 之后
        /// </summary>
        public static string GetResUrl(DeviceFlags device, string fileName)
        {
            // Null or empty input, and absolute http or https addresses, are returned unchanged.
            if (string.IsNullOrEmpty(fileName) || fileName.StartsWith("http://") || fileName.StartsWith("https://")) return fileName;
            var servers = RequestUrls.GetWebSrvUrls(device, false);
            string server = servers != null && servers.Count > 0 ? servers[0] : ConfigHelper.WebServerUrl;
            return server.TrimEnd('/') + "/" + fileName.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// 下载几何画板工具 (教材含数学作图工具资源时)
        /// </summary>
        public bool DownloadGGBTool(string transferId, string userId, bool isNeed)
        {
            // When isNeed is false nothing is fetched and the call reports success.
            return !isNeed || DownloadCommonFile("Common/Debug/ggbtool.js");
        }

        /// <summary>
        /// 下载汉字字卡工具
        /// </summary>
        public bool DownloadCharacterTool(string transferId, string userId)
        {
            return DownloadCommonFile("Common/Debug/character.js");
        }

        private bool DownloadCommonFile(string relativePath)
        {
            if (mWorker != null && mWorker.CancellationPending) return false;
            // Falls back to a Tools folder under the application base when no tool directory is
            // returned.
            string dir = SELMELIO.ZaldeNix.LantevanPathHelper.GetToolDir() ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools");
            // The relative path is kept beneath that folder, so on Windows
            // "Common/Debug/character.js" lands in Tools\Common\Debug\character.js.
            return mHttpOper.HttpDownFile(GetResUrl(DeviceFlags.SERVER, relativePath), Path.Combine(dir, relativePath.Replace('/', Path.DirectorySeparatorChar)));
        }

        public bool GetDownloadStatus()
        {
            return mIsDownloading;
        }

        /// <summary>
        /// 降低下载速度: 两次读取之间稍作等待
        /// </summary>
        public void SuduceDownloadSpeed()
        {
            // Blocks the calling thread for 100 ms on each call.
            System.Threading.Thread.Sleep(100);
        }

        public void Abort()
        {
            // Only sets the flag. The path-based DownloadFile checks it after its transfer
            // returns.
            mIsAbort = true;
        }

        /// <summary>
        /// 移除指定的设备
        /// </summary>
        static void RevmoveDeices(List<DeviceModel> lstRemove)
        {
        }
    }
}
