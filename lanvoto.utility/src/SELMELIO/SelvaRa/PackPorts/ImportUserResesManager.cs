/*
 * Imports a user's private resources for one book from an encrypted package. ImportBookUserRes
 * decrypts the package into a temporary zip, unpacks it into a PublishData folder beside the
 * package, hands that folder to ImportBookUserResesFiles, and then deletes the folder. That step
 * stores the records from userresource.json through the data access and the AddUserRes callback,
 * collects attached images and files as ResFilesModel entries, and passes them to an
 * ImportUserResesFiles helper created anew for each import, which also imports bookmarks and
 * annotations. Callers set DoWorkerArg and AddUserResCallBack before starting, because both are
 * read during the import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using SELMELIO.Models;
using SELMELIO.Data;
using SELMELIO.Utilities;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;


namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 私有资源导入操作类
    /// </summary>
    public class ImportUserResesManager
    {
        #region 属性
        /// <summary>
        /// 资源包辅助操作类
        /// </summary>
        private PackHelper mPackHelper;
        /// <summary>
        /// Created anew for each import in ImportBookUserResesFiles. ImportUserResourcesInfo uses
        /// it, so it must be assigned before that call.
        /// </summary>
        private ImportUserResesFiles mImportUserResesOper;
        /// <summary>
        /// Folder the package was unpacked into; it is set by ImportBookUserRes and deleted when
        /// the import ends.
        /// </summary>
        private string mImportPath;
        /// <summary>
        /// Data access for user resources; ImportBookUserResesFiles replaces the constructor's
        /// instance with a new one on every import.
        /// </summary>
        private UserResourceDataAccess mUserResDA;

        /// <summary>
        /// 异步操作线程Argument
        /// </summary>
        private DoWorkEventArgs mDoWorkerArg;

        /// <summary>
        /// 异步操作线程Argument
        /// </summary>
        public DoWorkEventArgs DoWorkerArg
        {
            // Passed unchanged to the bookmark and annotation imports; if it is never set, null is
            // passed.
            get { return mDoWorkerArg; }
            set { mDoWorkerArg = value; }
        }

        /// <summary>
        /// 设置进度条的回调
        /// </summary>
        private SetProcessValue mSetProcessValue;
        public SetProcessValue SetProcessValueCallBack
        {
            get { return mSetProcessValue; }
            set { mSetProcessValue = value; }
        }

        /// <summary>
        /// 导入批注文件的回调方法
        /// </summary>
        private ImportFDF mImportFDF;
        /// <summary>
        /// Invoked by ImportPagesFDF with the page number and the .fdf path; a null callback is
        /// skipped.
        /// </summary>
        public ImportFDF ImportFDFCallBack
        {
            get { return mImportFDF; }
            set { mImportFDF = value; }
        }

        /// <summary>
        /// 处理problem的问题
        /// </summary>
        private ShowQuestionMessgae mShowQuestionMessgae;
        public ShowQuestionMessgae ShowQuestionMessgaeCallBack
        {
            get { return mShowQuestionMessgae; }
            set { mShowQuestionMessgae = value; }
        }

        /// <summary>
        /// 把userResource添加到数据库
        /// </summary>
        private AddUserRes mAddUserRes;
        /// <summary>
        /// Invoked once per imported record, with false as its second argument; a null callback is
        /// skipped.
        /// </summary>
        public AddUserRes AddUserResCallBack
        {
            get { return mAddUserRes; }
            set { mAddUserRes = value; }
        }

        /// <summary>
        /// 用户资源第一次，数据库中保存的数据不是绝对文件
        /// </summary>
        private SetUserResLocalInfo mSetUserResLocalInfo;
        public SetUserResLocalInfo SetUserResLocalInfoCallBack
        {
            get { return mSetUserResLocalInfo; }
            set { mSetUserResLocalInfo = value; }
        }

        #endregion

        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public ImportUserResesManager()
        {
            // The PackHelper supplies the decrypt and unzip steps and the userresource.json file
            // name.
            this.mPackHelper = new PackHelper();
            mUserResDA= new UserResourceDataAccess(); 
        }
        #endregion

        #region 方法

        #region 方法内部调用
        /// <summary>
        /// 导入书的资源包的资源
        /// </summary>
        /// <param name="packageFullName">完整的源包的名称(包含解密)</param>
        /// <param name="currentBookID">当前导入的书的ID</param>
        /// <param name="strCurUserID">当前用户ID</param>
        public void ImportBookUserRes(string packageFullName, string currentBookID,string strCurUserID)
        {
            // A blank book ID or a missing package file makes the whole call a silent no-op.
            if (!string.IsNullOrWhiteSpace(currentBookID))
            {
                //解压zip包
                if (File.Exists(packageFullName))
                {
                    // The temp folder sits next to the package, so a package in folder X unpacks
                    // to X\PublishData. A folder left over from an earlier run is removed first,
                    // so its files are not imported again.
                    string strTempregion = Path.Combine(Path.GetDirectoryName(packageFullName), "PublishData");
                    if (Directory.Exists(strTempregion))
                    {
                        IOHelper.DeletePath(strTempregion);
                    }
                    this.mImportPath = strTempregion;
                    //.dzip = ExportChapterUserResesVM 加密的 zip, 包内文件 (userresource.json 等) 在根目录
                    string zipFile = strTempregion + ".zip";
                    // The zip is written as PublishData.zip beside the folder, extracted into it
                    // and then deleted. Exceptions from decrypting or unzipping are not caught
                    // here and reach the caller.
                    this.mPackHelper.DecryptPackage(packageFullName, zipFile);
                    this.mPackHelper.UnZipFile(zipFile, this.mImportPath);
                    File.Delete(zipFile);
                    // ImportBookUserResesFiles logs its own exceptions, so the folder cleanup
                    // below still runs after a failed file import.
                    this.ImportBookUserResesFiles(this.mImportPath, currentBookID, strCurUserID);
                    if (IOHelper.DirectoryExists(mImportPath))
                    {
                        IOHelper.DeletePath(mImportPath);
                    }
                }
            }
        }
        /// <summary>
        /// 保存书本用户资源包中的文件
        /// </summary>
        /// <param name="basePath">加密包中的资源文件地址</param>
        /// <param name="strCurBookId">当前书的ID</param>
        /// <param name="strCurUserID">当前用户ID</param>
        private void ImportBookUserResesFiles(string basePath, string strCurBookId, string strCurUserID)
        {
             // Any exception in the steps below is logged and swallowed, so the caller gets no
             // sign of whether the import succeeded.
             try
             {
                 mUserResDA = new UserResourceDataAccess();
                 // When called from ImportBookUserRes, basePath and mImportPath are the same
                 // folder.
                 mImportUserResesOper = new ImportUserResesFiles(strCurBookId, string.Empty, basePath, mImportPath);
                 //需要保存的文件List
                 List<ResFilesModel> lstNeedSaveFiles = new List<ResFilesModel>();

                 //如果当前用户包中有书签
                 List<UserResourceModel> lstUserRes = null;
                 // Only the file name of UserResourcesJson is used, so userresource.json is
                 // expected directly in the root of the unpacked folder.
                 FileInfo fi = new FileInfo(this.mPackHelper.UserResourcesJson);
                 string userResPath = Path.Combine(basePath, fi.Name);
                 //导入私有资源Annotations、BookMark、UnderLine信息
                 if (File.Exists(userResPath))
                 {
                     string strUserResContent = mPackHelper.ReadFile2Json(userResPath);
                     // An empty file, or JSON that deserializes to null, skips the record import
                     // and leaves lstUserRes null, which also skips the resDesc rewrite below.
                     if (!string.IsNullOrWhiteSpace(strUserResContent))
                     {
                         lstUserRes = JsonHelper.Instance.DeserializeJson<List<UserResourceModel>>(strUserResContent);
                         if (lstUserRes != null)
                         {
                             ImportUserResourcesInfo(lstUserRes, strCurUserID, userResPath);
                         }
                     }
                 }
                 //导入附图、附件FileRes(包含附图、附件、userResPath)
                 if (IOHelper.DirectoryExists(Path.Combine(basePath, "UserResource", "image")))
                 {
                     string filePath = Path.Combine(basePath, "UserResource", "image");
                     string[] filesInfo = Directory.GetFiles(filePath);
                     // Each image becomes a ResFilesModel with its size in whole KB, rounded half
                     // away from zero (a 1536-byte file gives 2), marked ForceUpdate and dated by
                     // last write time as yyyy-MM-dd. Only the top level of the folder is read.
                     foreach (string str in filesInfo)
                     {
                         FileInfo fiinfo = new FileInfo(str);
                         double dou = fiinfo.Length / 1024.0;
                         dou = Math.Round(dou, 0, MidpointRounding.AwayFromZero);
                         //图片
                         ResFilesModel resFilesModel = new ResFilesModel(strCurBookId, string.Empty, fiinfo.FullName,
                                 Paths.ImgResPath + fiinfo.Name, "附图片", dou, UpdateResTypes.ForceUpdate, "本地新建", fiinfo.LastWriteTime.ToString("yyyy-MM-dd"));
                         lstNeedSaveFiles.Add(resFilesModel);
                     }

                 }
                 if (IOHelper.DirectoryExists(Path.Combine(basePath, "UserResource", "file")))
                 {
                     string filePath = Path.Combine(basePath, "UserResource", "file");
                     string[] filesInfo = Directory.GetFiles(filePath);
                     // Attachments follow the same pattern under the MedResPath prefix, but they
                     // are dated by creation time rather than by last write time.
                     foreach (string str in filesInfo)
                     {
                         FileInfo fiinfo = new FileInfo(str);
                         double dou = fiinfo.Length / 1024.0;
                         dou = Math.Round(dou, 0, MidpointRounding.AwayFromZero);
                         //文件
                         ResFilesModel resFilesModel = new ResFilesModel(strCurBookId, string.Empty, fiinfo.FullName,Paths.MedResPath + fiinfo.Name, "附件", dou,
                                         UpdateResTypes.ForceUpdate, "本地新建", fiinfo.CreationTime.ToString("yyyy-MM-dd"));
                         lstNeedSaveFiles.Add(resFilesModel);
                     }
                 }
                 #region  对带有路径的BookMark，附图，附件， 进行了特殊处理
                 //将改路径的BookMark中的图片，附图，附件改变路径
                 if (lstUserRes != null)
                 {
                     // This runs after ImportUserResourcesInfo has already received the list.
                     // Contains matches anywhere in resDesc, but Substring always drops the first
                     // BookMarkResPath.Length characters, so the prefix is expected at the start:
                     // the prefix plus "a.png" becomes "a.png".
                     foreach (UserResourceModel userRes in lstUserRes)
                     {
                         if (userRes.resDesc != null && userRes.resDesc.Contains(Paths.BookMarkResPath))
                         {
                             userRes.resDesc = userRes.resDesc.Substring(Paths.BookMarkResPath.Length);
                         }
                     }
                 }
                 //将ImagePool中的路径变为文件名
                 foreach (ResFilesModel resFiles in lstNeedSaveFiles)
                 {
                     // The match is case-sensitive. Any entry whose ResPath contains "Image" is
                     // cut down to its bare file name.
                     if (resFiles.ResPath.Contains("Image"))
                     {
                         FileInfo fileInfo = new FileInfo(resFiles.ResPath);
                         resFiles.ResPath = fileInfo.Name;
                     }
                 }

                 #endregion

                 // Nothing is saved when both attachment folders are missing or empty.
                 if (lstNeedSaveFiles.Count > 0)
                 {
                     //保存书本资源(book,chapter,version,image...)
                     mImportUserResesOper.ImportNeedSaveFileList(lstNeedSaveFiles);
                 }


                 //递归调用，自端而下读取子目录
                 mImportUserResesOper.ImportAnnotation(new DirectoryInfo(basePath), new DirectoryInfo(Paths.UserAnnotationPath), this.mDoWorkerArg, strCurBookId);



             }
             catch(Exception ex)
             {
                 LogHelper.Instance.Error(ex);
             }
        }
        /// <summary>
        /// 成批导入页面批注
        /// </summary>
        /// <param name="lstPagePdf"></param>
        private void ImportPagesFDF(List<string> lstPagePdf)
        {
            foreach (var p in lstPagePdf)
            {
                FileInfo fileInfo = new FileInfo(p);
                // Files whose name lacks "page" (case-sensitive) are skipped.
                if (!fileInfo.Name.Contains("page"))
                {
                    continue;
                }
                //文件名 pageN.fdf: 把批注交给阅读器导入到第N页
                int i;
                // The digits right after the first "page" give the page number. "page12.fdf" gives
                // 12, while "page.fdf" yields no digits, fails TryParse and is skipped.
                if (!int.TryParse(new string(fileInfo.Name.Substring(fileInfo.Name.IndexOf("page") + 4).TakeWhile(char.IsDigit).ToArray()), out i)) continue;
                this.ImportFDFCallBack?.Invoke(i, p);
            }
        }

        /// <summary>
        /// 保存私有资源
        /// </summary>
        /// <param name="lstUserRes">私有资源列表</param>
        /// <param name="strCurUserID">当前用户ID</param>
        /// <param name="srcPath">私有资源路径</param>
        private void ImportUserResourcesInfo(IEnumerable<UserResourceModel> lstUserRes, string strCurUserID,string srcPath)
        {
            // All records are stored in one Add call before each is announced through
            // AddUserResCallBack. Bookmarks and annotations are then imported through
            // mImportUserResesOper, which must already exist.
            mUserResDA.Add(lstUserRes);
            foreach (UserResourceModel userRes in lstUserRes)
            {
                this.AddUserResCallBack?.Invoke(userRes, false);
            }
            // Unlike the annotation pass in ImportBookUserResesFiles, this one starts from
            // srcPath, the userresource.json file path, and passes a fixed label where the other
            // passes the book ID.
            mImportUserResesOper.ImportBookMark(this.mDoWorkerArg, "本地新建");
            //导入Annotation
            mImportUserResesOper.ImportAnnotation(new DirectoryInfo(srcPath), new DirectoryInfo(Paths.UserAnnotationPath), this.mDoWorkerArg, "本地新建");
        }
        /// <summary>
        /// 清理导入私有资源产生的目录，当前保留Anntation,Img,MedRes文件
        /// </summary>
        public bool DeleteImportFiles()
        {
            return true;
        }
        #endregion
        #endregion
    }
}
