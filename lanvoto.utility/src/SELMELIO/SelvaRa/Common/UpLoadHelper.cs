/*
 * Queues file uploads onto one shared TransferListHelper kept in GlobalData and wraps a few upload
 * cases around it. The two UpLoadFile overloads build a TransferFileModel; the shorter one first
 * prefixes the path with the current user's StudyDisk and UserTicket. UploadUserPhoto queues the
 * photo and then reports the change through VisitUserInfo. UploadFile2 queues a file and blocks
 * until that job finishes. UploadFile3 records the file's MD5 in a package-info row.
 */
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using System;
using System.Linq;
using System.Windows;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 传文件帮助类 上传
    /// </summary>
    public class UpLoadHelper
    {
        private TransferListHelper transferList;
        /// <summary>
        /// 获取或者设置列表数据
        /// </summary>
        public TransferListHelper TransferList
        {
            // The getter falls back to the global list and creates it if needed, so every instance
            // without its own list shares one queue and one set of worker threads.
            get
            {
                if (transferList == null)
                {
                    if (GlobalData.TransFilesList == null)
                    {
                        GlobalData.TransFilesList = new TransferListHelper();
                    }
                    transferList = GlobalData.TransFilesList;
                }
                return transferList;
            }
            set { transferList = value; }
        }

        /// <summary>
        /// 将文件上传到测评平台
        /// </summary>
        /// <param name="fileUrl">资源路径。形如：studydisk/userid/xxx.jpg或courseware/userid/演示文稿/</param>
        /// <param name="filePath">文件路径(本地路径)</param>
        /// <param name="userRm">用户资源模型，如果为空则不更新版本号和修改时间</param>
        /// <param name="isOverride">是否覆盖,true为覆盖原来文件,false为创建一个文件(添加名称后缀)</param>
        /// <param name="notifyChange">变更通知对象，如果为空则不通知变更</param>
        public void UpLoadFile(string fileUrl, string filePath, UserResourceModel userRm, bool isOverride = true, NotifyInfo notifyChange = null)
        {
            // The file path and fileUrl become the job's source and destination, so queuing the
            // same file to the same URL again re-queues the existing job instead of adding a new
            // one.
            TransferList.StartTrans(new TransferFileModel
            {
                TransType = TransferType.UpLoad, SrcFilePath = filePath, SrcFullName = filePath, FileName = System.IO.Path.GetFileName(filePath),
                DestDir = fileUrl, UploadSubjoinPath = fileUrl, UserRm = userRm, DeviceFlag = DeviceFlags.SERVER
            });
        }

        /// <summary>
        /// 将文件上传到测评平台
        /// </summary>
        /// <param name="fileUrl">资源路径。形如：studydisk/userid/xxx.jpg或courseware/userid/演示文稿/</param>
        /// <param name="filePath">文件路径(本地路径)</param>
        /// <param name="isOverride">是否覆盖,true为覆盖原来文件,false为创建一个文件(添加名称后缀)</param>
        public void UpLoadFile(string fileUrl, string filePath, bool isOverride = true)
        {
            var user = DataHelper.GetCurrentUser();
            if (user != null)
            {
                // For example StudyDisk "sd", UserTicket "u1" and fileUrl "a.jpg" give
                // "sd/u1/a.jpg"; when there is no current user nothing is queued and the call
                // returns silently.
                var resUrl = string.Format("{0}/{1}/{2}", user.StudyDisk, user.UserTicket, fileUrl);
                UserResourceModel urm = new UserResourceModel()
                {
                    MachineID = DataHelper.GetCurrentDevice().Guid,
                    UserID = user.UserTicket,
                    UserName = user.CName,
                    ResourceUrl = resUrl
                };
                UpLoadFile(resUrl, filePath, urm, isOverride);
            }
        }

        /// <summary>
        /// 上传用户头像图片,对应无NotifyInfo中MsgRelateUrl=User,路径为srcFile的路径，如上传美化头像
        /// </summary>
        /// <param name="srcFile">上传文件路径(美化过的头像路径,如mfhead.png文件路径)</param>
        /// <param name="destPath">目标路径(现已无用)</param>
        /// <param name="destName">目标文件名称，如果为""就和源文件名称一样(现已无用)</param>
        /// <param name="device">备课机设备信息，如果为空就获取本机的CustomDevice</param>
        public bool UploadUserPhoto(string srcFile, string destPath, string destName = "", DeviceModel device = null)
        {
            bool isSuccessful = false;

            var customDevice = BLL.GetCustomDevice();
            var cdGuid = customDevice != null ? customDevice.DeviceGUID : null;
            var notifyInfo = VisitUserInfo.GetVisitInfoByID(cdGuid);
            // The flag is set while the upload is queued and cleared again before the change is
            // reported below.
            notifyInfo.IsHaveToModifyDB = true;
            // The relative URL is the numeric value of DeviceFlags.User between '&' and '@', and
            // the UpLoadFile overload used here prefixes it with the user's StudyDisk and
            // UserTicket.
            notifyInfo.MsgRelateUrl = "&" + (int)DeviceFlags.User + "@";
            string newMD5 = EncryptHelper.MD5EncryptFile(srcFile);
            UserPhoto userPhoto = new UserPhoto(BLL.GetCurUserID(), srcFile, newMD5, false);
            // UpLoadFile only queues the transfer, so VisitUserPhotoChange below runs without
            // waiting for the upload to finish.
            UpLoadFile(notifyInfo.MsgRelateUrl, srcFile, false);
            notifyInfo.IsHaveToModifyDB = false;
            // The return value is the result of reporting the photo change, not the outcome of the
            // upload.
            isSuccessful = VisitUserInfo.VisitUserPhotoChange(userPhoto, notifyInfo);
            return isSuccessful;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="srcFile">上传文件路径(文件烧录到设备内的位置,如vendoraccount项目的路径)</param>
        /// <param name="destPath">目标路径(现已无用)</param>
        /// <param name="destName">目标文件名称，如果为""就和源文件名称一样(现已无用)</param>
        /// <param name="device">备课机设备信息，如果为空就获取本机的CustomDevice </param>
        public bool UploadFile2(string srcFile, string destPath, string destName = "", DeviceModel device = null)
        {
            bool isSuccessful = false;
            var customDevice = BLL.GetCustomDevice();
            var cdGuid = customDevice != null ? customDevice.DeviceGUID : null;
            var notifyInfo = VisitUserInfo.GetVisitInfoByID(cdGuid);
            UpLoadFile(notifyInfo.MsgRelateUrl, srcFile, false);
            //等待传输列表传完该文件
            var transFile = TransferList.WaitTransList.LastOrDefault(t => t.TransType == TransferType.UpLoad && t.SrcFilePath == srcFile);
            // Blocks the calling thread and checks every 100 ms; a job that is suspended ends the
            // wait, so the method then returns false.
            while (transFile != null && (transFile.TransState == TransferState.WaitTransfer || transFile.TransState == TransferState.Transferring))
            {
                System.Threading.Thread.Sleep(100);
            }
            // Only a job that ends in Success counts; Failed, Abort, Suspend or no matching entry
            // return false.
            isSuccessful = transFile != null && transFile.TransState == TransferState.Success;
            return isSuccessful;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="srcFile">上传文件路径(文件烧录到设备内的位置,如vendoraccount项目的路径)</param>
        /// <param name="destPath">目标路径(现已无用)</param>
        /// <param name="destName">目标文件名称，如果为""就和源文件名称一样(现已无用)</param>
        /// <param name="device">备课机设备信息，如果为空就获取本机的CustomDevice </param>
        /// <returns>item1为是否上传成功，item2为上传文件的MD5</returns>
        public Tuple<bool, string> UploadFile3(string srcFile, string destPath, string destName = "", DeviceModel device = null)
        {
            bool isSuccessful = false;
            string md5 = string.Empty;
            md5 = EncryptHelper.MD5EncryptFile(srcFile);
            UserPackageInfo userPackageInfo = new UserPackageInfo();
            userPackageInfo.MD5 = md5;
            // The package-info record is given only the MD5 of the source file.
            DBBLL.AddNewUserPackageInfo(userPackageInfo);

            return new Tuple<bool, string>(isSuccessful, md5);
        }
    }
}
