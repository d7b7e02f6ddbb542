/*
 * Decides whether a remote file must be fetched into a local directory and, when it must, queues
 * it and blocks the calling thread until the transfer reports completion. Each method takes the
 * local file name from the URL's last path segment and packs URL, folder, overwrite, unzip,
 * encryption and user settings into a DownloadFileInfo. It then compares that with local state
 * such as file existence, timestamps or a textbook record. Queued transfers go through the
 * TransferListHelper assigned via TransferOperList, which starts null and must be set before any
 * queue step; the other paths hand off to DownloadFileSync.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using SELMELIO.Logs.LogTools;
using SELMELIO.Models;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 从网络下载文件
    /// </summary>
    public partial class DownloadHelper
    {
        #region 私有成员

        /// <summary>
        /// Shared transfer queue: each method that needs a download calls DownloadFileAsync on it
        /// and then polls the DownloadFileInfo it passed in.
        /// </summary>
        TransferListHelper mTransferOper = null;        // 文件传输类

        /// <summary>
        /// Rebuilt on every textbook download call; supplies the archive password and the IsUpdate,
        /// Exists and WriteFile checks used for textbook resources.
        /// </summary>
        TextBookFileHelper mTbFileOper = null;   // 教科书资源文件操作类

        #endregion

        #region 属性定义

        /// <summary>
        /// 资源文件传输操作类
        /// </summary>
        public TransferListHelper TransferOperList
        {
            get { return mTransferOper; }
            set { mTransferOper = value; }
        }
        #endregion

        #region 公共成员方法

        /// <summary>
        /// 自定义的用户资源下载方法。
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <param name="savePath"></param>
        /// <param name="lastWriteTime"></param>
        /// <param name="isOverride"></param>
        /// <param name="isUnzip"></param>
        /// <param name="notifyChange"></param>
        //新框架里有可以直接下载到对应的目录里面去
        public void DownLoadFile2Path(string fileUrl, string savePath, string lastWriteTime, bool isOverride = true, bool isUnzip = false, NotifyInfo notifyChange = null)
        {
            // Takes the text after the last '/', e.g. "res/books/a.zip" gives "a.zip"; a URL
            // ending in '/' yields an empty name, so the existence check then tests the folder
            // itself, which File.Exists reports as missing.
            string saveFileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];

            DownloadFileInfo downloadInfo = new DownloadFileInfo()
            {
                mSavePath = savePath,
                mFileName = saveFileName,
                mSourceFile = fileUrl,
                mLastWriteTime = lastWriteTime,
                mIsOverWrite = isOverride,
                mIsEncrypt = false,
                mIsUnzip = isUnzip,
                mNotifyChange = notifyChange,//用来在文件下载完成之后跳转
                mDeviceFlg = GlobalConfig.DFlags,
                mUserUId = SelvaRaMain.TryGetCurUid()
            };

            // A download is needed when the file is missing or, if a timestamp was given, when the
            // local copy is older than it.
            bool IsNeedDownload = false;
            if (!System.IO.File.Exists(Path.Combine(downloadInfo.mSavePath, downloadInfo.mFileName)))
            {              
                IsNeedDownload = true;
            }

            // A null or empty lastWriteTime skips the age test, so an existing file is then kept
            // whatever its age.
            if ((!string.Empty.Equals(downloadInfo.mLastWriteTime)) && null != downloadInfo.mLastWriteTime)
            {
                FileInfo tempFileInfo = new FileInfo(Path.Combine(downloadInfo.mSavePath, downloadInfo.mFileName));
                DateTime fileCreateTime = tempFileInfo.LastWriteTime;
                // Parsed with the current culture; a string that is not a date throws
                // FormatException out of this method.
                DateTime latestCreateTime = Convert.ToDateTime(downloadInfo.mLastWriteTime);
                // Only a strictly older local file triggers a re-download: local 10:00 against a
                // given 10:05 downloads, while 10:05 against 10:05 does not.
                if (DateTime.Compare(fileCreateTime, latestCreateTime) == -1)
                {                  
                    IsNeedDownload = true;
                }
            }

            if (IsNeedDownload)
            {
                // Queues the transfer, then polls every 100 ms on this thread, so the call returns
                // only once the state becomes eTsCompleted; no other state ends the wait.
                mTransferOper.DownloadFileAsync(downloadInfo);
                while (true)
                {
                    if (downloadInfo.mTransferInfo.mTransferState == TransferState.eTsCompleted)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 教材下载方法
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <param name="savePath"></param>
        /// <param name="userRm"></param>
        /// <param name="isOverride"></param>
        /// <param name="deviceFlg"></param>
        /// <param name="notifyChange"></param>
        public void DownLoadFile2Path(string fileUrl, string savePath, UserResourceModel userRm, bool isOverride = true, DeviceFlags deviceFlg = DeviceFlags.PC, NotifyInfo notifyChange = null)
        {
            string saveFileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];

            // 删除目标路径中原有的文件
            DirectoryInfo objDir = new DirectoryInfo(savePath);
            // Every file directly in savePath is deleted first (subfolders are kept), so the later
            // existence and empty-folder checks find no files and the non-sync branch always
            // downloads.
            if (objDir.Exists)
            {
                foreach (FileInfo fileInfo in objDir.GetFiles()) fileInfo.Delete();
            }
            else
            {
                objDir.Create();
            }

            // 下载资源文件信息
            DownloadFileInfo downloadInfo = new DownloadFileInfo()
            {
                mDeviceFlg = deviceFlg,
                mSourceFile = fileUrl,
                mSavePath = savePath,
                mFileName = saveFileName,
                mLastWriteTime = "",
                mIsOverWrite = isOverride,
                mIsEncrypt = DUtility.Util.bIsPC ? false : Convert.ToBoolean(SelvaRaMain.cfgCache.NeedEncryption),//默认机器下载的资源不需要进行加密
                mIsUnzip = userRm.IsCompress,
                mNotifyChange = notifyChange,
                mUserUId = SelvaRaMain.TryGetCurUid()
            };

            mTbFileOper = new TextBookFileHelper(userRm.TextBookUId, GlobalConfig.DFlags);
            // 判断不是教材配图的情况下，下载的压缩文件是否包含教材的特殊标识，有就要添加加密标识和密码
            int tbUid = userRm.TextBookUId;
            // Four inclusive textbook id ranges mark encrypted archives; && binds tighter than ||,
            // so 9527 gives true and 9505 gives false.
            bool specialTag = tbUid >= 9501 && tbUid <= 9504 || tbUid >= 9526 && tbUid <= 9529 || (tbUid >= 10201 && tbUid <= 10204) || (tbUid >= 10223 && tbUid <= 10226);
            // Picture content is excluded even for a marked textbook, so it keeps the
            // configuration-based encryption flag set above.
            if (userRm.ContentType != SELMELIO.SelvaRa.Models.ContentType.TcPic && specialTag)
            {
                downloadInfo.mIsEncrypt = true;
                downloadInfo.mPassword = mTbFileOper.PassWord;
            }

            //自定义同步排序部件的下载直接使用
            if (userRm.ResModuleType == ResModuleType.CustomTheme || userRm.ResModuleType == ResModuleType.UserData || userRm.ResModuleType == ResModuleType.ExamData)
            {
                // These module types skip the checks below and go straight to DownloadFileSync
                // with overwrite forced on; the DownloadFileInfo built above, including its
                // password, is not used on this path.
                DownloadFileSync(fileUrl, savePath, true, userRm.IsCompress, deviceFlg, true, notifyChange, null, null);
            }
            else
            {
                bool IsNeedDownload = false;

                // 本地文件不存在，则需下载
                string strLocalFile = Path.Combine(downloadInfo.mSavePath, downloadInfo.mFileName);
                if (!File.Exists(strLocalFile)) IsNeedDownload = true;

                // 判断教材是否可更新，如果可更新，则需要下载
                if (userRm.ResModuleType == ResModuleType.TeachDataSpecial
                        && mTbFileOper.IsUpdate(downloadInfo.mLastWriteTime)) IsNeedDownload = true;
                //专有自定义部件的下载判断逻辑(部件本身是文件夹，不是文件)
                if (userRm.ResModuleType == ResModuleType.CustomSpecial)
                {
                    // The component is a folder: with no files in it a queued download is needed;
                    // otherwise, on PC, it is refreshed at once through DownloadFileSync instead.
                    if (objDir.GetFiles().Length <= 0) IsNeedDownload = true;

                    else if (GlobalConfig.DFlags == DeviceFlags.PC)
                        DownloadFileSync(fileUrl, savePath, true, userRm.IsCompress, deviceFlg, true, notifyChange, null, null);
                }

                // 需要下载
                if (IsNeedDownload)
                {
                    mTransferOper.DownloadFileAsync(downloadInfo);
                    while (true)
                    {
                        if (downloadInfo.mTransferInfo.mTransferState == TransferState.eTsCompleted)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }

                    // 记录下载的教材
                    if (userRm.ResModuleType == ResModuleType.TeachDataSpecial && !mTbFileOper.Exists())
                    {
                        // The record is written once, only when none exists, using the empty
                        // lastWriteTime set on downloadInfo above.
                        mTbFileOper.WriteFile(downloadInfo.mLastWriteTime);
                    }
                }
            }
        }

        /// <summary>
        /// 下载应用程序，用于个人中心内专门指向内容中心的工具包
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <param name="savePath"></param>
        /// <param name="appCenter"></param>
        /// <param name="isOverride"></param>
        /// <param name="isUnzip"></param>
        public void DownloadAppTool(string fileUrl, string savePath, AppCenterModel appCenter, bool isOverride = true, bool isUnzip = false)
        {
            string fileName = fileUrl.Split('/')[fileUrl.Split('/').Length - 1];
            DownloadFileInfo downloadInfo = new DownloadFileInfo()
            {
                mSavePath = savePath,
                mFileName = fileName,
                mSourceFile = fileUrl,
                mLastWriteTime = "",
                mIsOverWrite = isOverride,
                mIsEncrypt = false,
                mIsUnzip = isUnzip,
                mDeviceFlg = GlobalConfig.DFlags,
                mUserUId = SelvaRaMain.TryGetCurUid()
            };

            bool IsNeedDownload = false;

            // Only existence matters here, so an existing file is never refreshed and the version
            // file below is written only after a real download.
            if (!System.IO.File.Exists(Path.Combine(downloadInfo.mSavePath, downloadInfo.mFileName)))
                IsNeedDownload = true;

            if (IsNeedDownload)
            {
                Util.WriteLog(downloadInfo.mFileName + "需要下载");

                mTransferOper.DownloadFileAsync(downloadInfo);

                while (true)
                {
                    if (downloadInfo.mTransferInfo.mTransferState == TransferState.eTsCompleted)
                        break;
                    System.Threading.Thread.Sleep(100);
                }

                //文件下载完成后 . 把对应的txt文件写为当前版本的version.txt
                string clientFileVersion = Path.Combine(savePath, string.Format("{0}.txt", appCenter.AppName));
                // The version file sits beside the download as AppName plus ".txt", e.g. AppName
                // "Tool" gives "Tool.txt"; a newly created file receives VersionInfo.
                if (!File.Exists(clientFileVersion))
                {
                    FileStream stream = File.Create(clientFileVersion);
                    StreamWriter sw = new StreamWriter(stream);
                    sw.Write(appCenter.VersionInfo);
                    sw.Close();
                    stream.Close();
                }
                else
                {
                    // An existing version file is only filled in when it is empty; non-empty text
                    // is left as it is.
                    if (null == File.ReadAllText(clientFileVersion) || string.Empty == File.ReadAllText(clientFileVersion))
                        File.WriteAllText(clientFileVersion, appCenter.VersionInfo);
                }

                Util.WriteLog(string.Format("写入 {0} ， 成功", appCenter.AppName));
            }
        }

        /// <summary>
        /// 从网络同步下载文件
        /// </summary>
        /// <param name="fileUrl">远程文件路径</param>
        /// <param name="savePath">本地保存路径</param>
        /// <param name="isOverride">是否覆盖本地文件</param>
        /// <param name="deviceFlg">设备类型标识</param>
        public bool DownLoadFile(string fileUrl, string savePath, bool isOverride = true, bool isUnzip = false, DeviceFlags deviceFlg = DeviceFlags.PC, string newName = "")
        {
            // Returns DownloadFileSync's result; the async variant passes false instead of true as
            // the last argument.
            return DownloadFileSync(fileUrl, savePath, isOverride, isUnzip, deviceFlg, true);
        }

        /// <summary>
        /// 从网络异步下载文件
        /// </summary>
        /// <param name="fileUrl">远程文件路径</param>
        /// <param name="savePath">本地保存路径</param>
        /// <param name="isOverride">是否覆盖本地文件</param>
        /// <param name="deviceFlg">设备类型标识</param>
        public void DownLoadFileAsync(string fileUrl, string savePath, bool isOverride = true, bool isUnzip = false, DeviceFlags deviceFlg = DeviceFlags.PC)
        {
            try
            {
                // BeginInvoke runs the delegate on a thread pool thread under .NET Framework and
                // throws on .NET Core; this catch sees only errors raised while starting it, not
                // errors inside DownloadFileSync.
                Action action = () => DownloadFileSync(fileUrl, savePath, isOverride, isUnzip, deviceFlg, false);
                action.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                DUtility.Util.WriteLog(ex);
            }
        }

        /// <summary>
        /// 下载选择用户授权的头像图片
        /// </summary>
        /// <param name="photoPathName"></param>
        public bool DownloadUserPhoto(string photoPathName)
        {
            // The default avatar counts as success without any download.
            if (photoPathName.Contains("up_photo/default.png")) return true;
            // An empty path, like a photo already on disk, falls through to false, so false does
            // not by itself mean a failed download.
            if (photoPathName.Length > 0)
            {
                ///获取文件名称
                string GetFile;
                ///获取文件名称
                string strFileName = photoPathName.Substring(photoPathName.LastIndexOf("/") + 1);
                // The local name is the text after the last '/', e.g. "up_photo/u12.png" gives
                // "u12.png", placed in UserPhotoDownloadPath.
                GetFile = Path.Combine(SelvaRaMain.UserPhotoDownloadPath, strFileName);
                if (!File.Exists(GetFile))
                {
                    // Downloads through the synchronous path with overwrite on and no unzip,
                    // returning its result.
                    return DownLoadFile(photoPathName, SelvaRaMain.UserPhotoDownloadPath, true, false);
                }
            }
            return false;
        }

        #endregion
    }
}
