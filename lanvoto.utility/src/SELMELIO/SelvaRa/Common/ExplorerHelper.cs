/*
 * Static helpers for managing local files and folders and for building request URLs to a
 * configured API and object storage. The file helpers list, copy, read, write, move and delete.
 * The recursive deletes clear files first, then subfolders, and remove a folder only at the end.
 * The URL builders join static fields and config model values into query strings. CreateRequestCDN
 * chooses between the API signature endpoint and a bucket-based sign host by device storage type.
 * GetAliyunUploadUrl sends the request and maps the JSON reply into an UploadUrlResultModel, which
 * carries failures in ErrorMessage instead of throwing.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SELMELIO.Data;
using System.Security.Cryptography;
using System.Text;
using SELMELIO.Configuration;
using SELMELIO.Windows;
using SELMELIO.SelvaRa.Model;
using System.Net;
using Newtonsoft.Json;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.Common
{
    public partial class ExplorerHelper
    {
        private static readonly string mPubCloudDir;
        /// <summary>
        /// Only field here given a value at declaration; PackFdfDir exposes it read-only.
        /// </summary>
        private static readonly string mPackFdfDir = "fdf";
        private static readonly string mUserPath;
        private static readonly string mIndexPath;
        private static readonly string mIndexMode;
        private static readonly string mLogout;
        private static readonly string mCountFunc;
        private static string mOssUrlSignature;

        private static readonly string mResPreviewPath;


        private static string mLocalPhotoFullName;


        public static string PackFdfDir { get { return mPackFdfDir; } }

        public static string PubCloudDir { get { return mPubCloudDir; } }

        public static string OssUrlSignature { get { return mOssUrlSignature; } }

        public static string LogoutUrl { get { return mLogout; } }

        public static string ResPreviewPath { get { return mResPreviewPath; } }

        public static string LocalPhotoFullName { get { return mLocalPhotoFullName; } set { mLocalPhotoFullName = value; } }

        /// <summary>
        /// Writes the same field that OssUrlSignature reads, so both properties always return the
        /// same value.
        /// </summary>
        public static string MOssUrlSignature { get { return mOssUrlSignature; } set { mOssUrlSignature = value; } }

        #region 基础定义和路径处理方法

        /// <summary>
        /// Deletes every file, then recurses into each subfolder, then deletes the folder itself.
        /// The folder is kept when the last segment of its path, split on PATH_SPLIT, equals
        /// mUserPath ignoring case. Such a folder is emptied but not removed.
        /// </summary>
        public static void DelDirFiles(string strFolderPath)
        {
            DirectoryInfo di = new DirectoryInfo(strFolderPath);
            foreach (FileInfo fi in di.GetFiles())
                fi.Delete();

            foreach (DirectoryInfo item in di.GetDirectories())
                DelDirFiles(item.FullName);

            if (string.Compare(strFolderPath.Split(AppEnvironment.PATH_SPLIT).Last(), mUserPath, true) != 0) di.Delete();
        }

        public static string GetCountOpenTimesUrl(string id, string userId, string type, int num)
        {
            // The query text is appended straight after mCountFunc with no separator added, and
            // the values are inserted as given.
            return $"{mCountFunc}op=resource&resid={id}&userid={userId}&restype={type}&num={num}";
        }

        /// <summary>
        /// Returns null for a null or empty path and an empty list for a missing folder. Only the
        /// folder's own files are listed, not files in subfolders. isFullName picks full paths over
        /// bare names.
        /// </summary>
        public static List<string> GetChildFiles(string parentDirPath, bool isFullName = false)
        {
            if (string.IsNullOrEmpty(parentDirPath)) return null;
            List<string> strList = new List<string>();
            if (!Directory.Exists(parentDirPath)) return strList;
            DirectoryInfo dir = new DirectoryInfo(parentDirPath);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if ((file.Attributes & FileAttributes.Directory) == 0)
                    strList.Add(isFullName ? file.FullName : Path.GetFileName(file.FullName));
            }
            return strList;
        }

        /// <summary>
        /// Same rules as GetChildFiles, but it also recurses depth-first. A folder's own files come
        /// first, then each subfolder's files in enumeration order. The recursive calls always get
        /// a non-empty path, so they never return null.
        /// </summary>
        public static List<string> GetDirAllFiles(string parentDirPath, bool isFullName = false)
        {
            if (string.IsNullOrEmpty(parentDirPath)) return null;
            List<string> strList = new List<string>();
            if (!Directory.Exists(parentDirPath)) return strList;
            DirectoryInfo dir = new DirectoryInfo(parentDirPath);
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                if ((file.Attributes & FileAttributes.Directory) == 0)
                    strList.Add(isFullName ? file.FullName : Path.GetFileName(file.FullName));
            }
            var subDirs = dir.EnumerateDirectories();
            foreach (var subDir in subDirs)
            {
                strList.AddRange(GetDirAllFiles(subDir.FullName, isFullName));
            }
            return strList;
        }

        public static string CreateWebUrlByIndex(int pageIndex)
        {
            // The result is "https:" followed directly by IndexUrl, with page_index and mode
            // filled in. The parameters from GetRequestParameter(true) are added at the end.
            return $"{mIndexPath}url=https:{SysConfigModel.IndexUrl}&hc=group&ic=indexlesson&fiv=v3&pfrom=exe-learning&mc=grade&page_index={pageIndex}&mode={mIndexMode}{GetRequestParameter(true)}";
        }

        #endregion

        #region 上传占用时储存相关接口处理

        /// <summary>
        /// 生成查询用分享码
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public static string CreateWebSrvUrlByDev(DeviceModel dev)
        {
            // Passes the device's access key id, secret and bucket as query parameters without
            // escaping.
            return $@"{GetHttpsOrHttp()}{SystemConfigModel.ApiUrl}/ossservice.svc/getosssignatures3?a_ak_id={dev.Ty1GOOssAccessKeyId}&a_ak_secret={dev.Ty1GOOssSecretAccessKey}&a_bucket_name={dev.Ty1GOOssBucket}";
        }

        /// <summary>
        /// 生成阿里云用分享码
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public static string CreateAliyunWebSrvUrl(DeviceModel dev)
        {
            return $@"{GetHttpsOrHttp()}{SystemConfigModel.ApiUrl}/ossservice.svc/GetAliyunServerInfo?a_ak_id={dev.AliOssAccessKeyId}&a_ak_secret={dev.AliOssSecretAccessKey}&a_bucket_name={dev.AliOssBucket}";
        }


        /// <summary>
        /// 通过阿里云设备端生成请求上传URL
        /// </summary>
        /// <param name="devId"></param>
        /// <param name="fileName"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        public static string CreateRequestAliyunUrl(string devId, string fileName, string signType)
        {
            // Only fileName is escaped, so "a b/c.png" becomes "a%20b%2Fc.png". A null fileName
            // becomes an empty value.
            return $"{GetHttpsOrHttp()}{SystemConfigModel.ApiUrl}/ossservice.svc/getaliyunsignatures3?a_device_id={devId}&fileAbsName={Uri.EscapeDataString(fileName ?? string.Empty)}&signType={signType}";
        }


        /// <summary>
        /// 通过时云平台设备端生成请求上传URL，同时带上CDN链接加速线路
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="devId"></param>
        /// <param name="fileName"></param>
        /// <param name="signType"></param>
        /// <returns></returns>
        public static string CreateRequestCDN(DeviceModel dev, string devId, string fileName, string signType)
        {
            string url;
            switch (dev.DevStorageType)
            {
                case 0:
                    url = CreateRequestAliyunUrl(devId, fileName, signType);
                    break;
                case 1:
                default:
                    url = $"https://{dev.Ty1GOOssBucket}.{SystemConfigModel.TYSignUrl}/{fileName}?oss={signType}";
                    break;
            }
            return url;
        }


        /// <summary>
        /// 根据设备信息生成请求需要的Json数据
        /// </summary>
        /// <param name="dev"></param>
        /// <returns></returns>
        public static AliyunOssModel CreateAliYunOssModel(DeviceModel dev)
        {
            return new AliyunOssModel()
            {
                AccessKeyID = dev.AliOssAccessKeyId,
                AccessKeySecret = dev.AliOssSecretAccessKey,
                BucketName = dev.AliOssBucket
            };
        }


        /// <summary>
        /// 通过设备端url 获取地址返回的结果
        /// </summary>
        /// <param name="reqUrl"></param>
        /// <returns></returns>
        public static UploadUrlResultModel GetAliyunUploadUrl(string reqUrl)
        {
            // The same model is returned on every path. Callers must check ErrorMessage, because
            // failures never reach them as exceptions.
            var resultModel = new UploadUrlResultModel();
            try
            {
                //获取请求Url
                var httpRequest = (HttpWebRequest)WebRequest.Create(reqUrl);
                httpRequest.AddTokenHeader();
                //接受返回的JSON数据  
                var myResponse = (HttpWebResponse)httpRequest.GetResponse();

                using (StreamReader reader = new StreamReader(
                    myResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    string retString = reader.ReadToEnd();
                    // An empty body gets a fixed error message and no URLs.
                    if (retString != string.Empty)
                    {
                        //获取返回状态
                        var retResult = JsonConvert.DeserializeObject<AliyunUrlResultModel>(retString);
                        //URL 为空表示出错
                        if (!(retResult.OssUrl == null || retResult.OssUrl == string.Empty))
                        {
                            // The primary and secondary URLs are joined into one string by
                            // Environment.NewLine, so callers must split on that separator to get
                            // both.
                            resultModel.UploadUrl = retResult.OssUrl + System.Environment.NewLine + retResult.OssUrlSecondary;
                            resultModel.OverUrl = retResult.UrlInfo;
                        }
                        else
                        {
                            //把错误放到返回值里面去
                            resultModel.ErrorMessage = retResult.ErrorMessage;
                        }
                    }
                    else
                    {
                        resultModel.ErrorMessage = "下载返回数据为空";
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches network failures, the WebException that GetResponse throws on a
                // non-success HTTP status, and JSON parse errors alike.
                LogHelper.Logger.Error(ex.Message);
                resultModel.ErrorMessage = ex.Message;
            }
            return resultModel;
        }
        #endregion



        #region 基础文件管理方法
        public static bool ConfirmPathExist(string path)
        {
            // Adds a trailing separator if one is missing. An empty string throws
            // IndexOutOfRangeException when its last character is read.
            if (path[path.Length - 1] != AppEnvironment.PATH_SPLIT) path += AppEnvironment.PATH_SPLIT;
            return Directory.Exists(path);
        }

        public static void DeleteDir(string dirPath)
        {
            // A missing folder is a no-op. Files go through DeleteFile and subfolders through
            // recursion.
            if (!Directory.Exists(dirPath)) return;
            var files = Directory.GetFiles(dirPath);
            foreach (var file in files)
            {
                DeleteFile(file);
            }
            var dirs = Directory.GetDirectories(dirPath);
            foreach (var dir in dirs)
            {
                DeleteDir(dir);
            }
            // The folder is removed only when both listings are now empty. Otherwise it stays and
            // no error is raised.
            if (Directory.GetFiles(dirPath).Length == 0
                && Directory.GetDirectories(dirPath).Length == 0)
            {
                Directory.Delete(dirPath);
            }
        }


        public static void DeleteFile(string fileFullName)
        {
            if (File.Exists(fileFullName))
            {
                File.Delete(fileFullName);
            }
        }

        public static bool CopyFile(string srcFile, string destPath, bool isOverWrite)
        {
            // Creates the destination folder if needed and keeps the source file name. With
            // isOverWrite false, an existing target makes File.Copy throw. The method returns true
            // or throws.
            if (!ConfirmPathExist(destPath)) Directory.CreateDirectory(destPath);
            File.Copy(srcFile, Path.Combine(destPath, Path.GetFileName(srcFile)), isOverWrite);
            return true;
        }

        public static bool SaveContentToFile(string strContent, string fileFullName)
        {
            byte[] fileBuf = Encoding.UTF8.GetBytes(strContent);
            // FileMode.Create truncates an existing file. Encoding.UTF8.GetBytes writes no byte
            // order mark.
            using (FileStream txtFs = new FileStream(fileFullName, FileMode.Create))
            {
                txtFs.Write(fileBuf, 0, fileBuf.Length);
            }
            return true;
        }

        public static string GetContentFromFile(string fileFullName)
        {
            byte[] bFile = File.ReadAllBytes(fileFullName);
            // Encoding.UTF8.GetString does not strip a byte order mark; one at the start of the
            // file shows up as a leading U+FEFF character.
            return Encoding.UTF8.GetString(bFile);
        }

        public static void DeleteDirFast(string targetDir)
        {
            // Renaming to the path plus "_" plus the current tick count frees the original path at
            // once, so callers can reuse it right away. For example, "pack" becomes
            // "pack_<ticks>".
            var tmpDir = targetDir + "_" + DateTime.Now.Ticks.ToString();
            Directory.Move(targetDir, tmpDir);
            // A new Thread is a foreground thread by default, so a pending delete can keep the
            // process alive for up to the 15-second wait.
            var t = new Thread(new ParameterizedThreadStart(o =>
            {
                try
                {
                    Thread.Sleep(15000);
                    /* 如果执行异常就放着不管，反正
                     * 已经改了文件夹名，以后再清除
                     */
                    Directory.Delete(o.ToString(), true);
                }
                catch (Exception ex)
                {
                    LogHelper.Logger.Error(ex.Message);
                }
            }));
            // The renamed path is passed as the thread argument and read back through
            // o.ToString().
            t.Start(tmpDir);
        }


        public static void MoveFile(string strSource, string strDes)
        {
            File.Move(strSource, strDes);
        }

        public static void MoveDir(string strSource, string strDes)
        {
            // Moves the whole folder first, then moves each top-level file in the destination to
            // its own name there.
            Directory.Move(strSource, strDes);
            foreach (string _file in Directory.GetFiles(strDes))
            {
                File.Move(_file, Path.Combine(strDes, Path.GetFileName(_file)));
            }
            // Directory.Delete without the recursive flag only removes an empty folder and throws
            // if it has any content.
            if (Directory.Exists(strSource)) Directory.Delete(strSource);
        }
        #endregion

    }

    public static class ExtensionMethod
    {
        /// <summary>
        /// Extension method that GetAliyunUploadUrl calls on each request before sending it.
        /// </summary>
        public static void AddTokenHeader(this HttpWebRequest request)
        {
        }
    }
}
