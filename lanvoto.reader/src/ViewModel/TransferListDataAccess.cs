/*
 * Works out what a user's textbook data needs to sync between this machine and the cloud: user
 * resource records, the textbook's FDF annotation file and its bookmarks. GetSyncBookData runs the
 * three comparisons in turn and bundles their results with a flag saying whether anything needs
 * transfer. Resources are matched by ID and compared by ModifyTime, the FDF by the local file's
 * write time against an entry in a cloud JSON listing, and bookmarks by LastModifyTime for each
 * ID. Where local data wins, a JSON descriptor is written into the user's annotation folder. The
 * resource and bookmark comparisons also change the local database while they plan.
 */
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa;
using SELMELIO.SelvaRa.Common;
using SELMELIO.ZaldeNix;
using SELMELIO.Utilities;
using lanvoto.utility;
using lanvoto.utility.Paramter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace lanvoto.reader.ViewModel
{
    public class TransferListDataAccess
    {
        private JsonHelper jsonHelper = new JsonHelper();
        private UpLoadHelper uploadhelper = new UpLoadHelper();
        private DownloadHelper downloadhelper = new DownloadHelper();
        private Md5Helper mMd5Oper = new Md5Helper();

        /// <summary>
        /// These names are appended to the cloud folder URL for downloading and joined to the local
        /// annotation folder when the JSON files are written.
        /// </summary>
        private string mTextBookAnnotFileName = "TextBookAnnot.json";
        private string mTextBookMarkFileName = "TextBookmarkList.json";
        private string mTextBookNoteFileName = "TextBookNoteList.json";

        private UserResourceDataAccess userResDA = new UserResourceDataAccess();

        private List<UserResourceModel> mUpdataUserResourcesList = new List<UserResourceModel>();
        /// <summary>
        /// 上传数据
        /// </summary>
        public List<UserResourceModel> UpdataUserResourcesList
        {
            get { return mUpdataUserResourcesList; }
            set { mUpdataUserResourcesList = value; }
        }
        
        private List<UserResourceModel> mDownLoadUserResourcesList = new List<UserResourceModel>();
        /// <summary>
        /// 下载数据
        /// </summary>
        public List<UserResourceModel> DownLoadUserResourcesList
        {
            get { return mDownLoadUserResourcesList; }
            set { mDownLoadUserResourcesList = value; }
        }
        
        private List<AnnotInfoModel> mUpLoadFdfList = new List<AnnotInfoModel>();
        /// <summary>
        /// 上传fdf
        /// </summary>
        public List<AnnotInfoModel> UpLoadFdfList
        {
            get { return mUpLoadFdfList; }
            set { mUpLoadFdfList = value; }
        }
        
        private List<AnnotInfoModel> mDownLoadFdfList = new List<AnnotInfoModel>();
        /// <summary>
        /// 下载Fdf
        /// </summary>
        public List<AnnotInfoModel> DownLoadFdfList
        {
            get { return mDownLoadFdfList; }
            set { mDownLoadFdfList = value; }
        }
        
        private List<AnnotInfoModel> mSyncAnnotList = new List<AnnotInfoModel>();
        /// <summary>
        /// Fdf同步完成后的标注数据
        /// </summary>
        public List<AnnotInfoModel> SyncAnnotList
        {
            get { return mSyncAnnotList; }
            set { mSyncAnnotList = value; }
        }
        
        private List<BookMarkModel> mSyncBookMarkList = new List<BookMarkModel>();
        /// <summary>
        /// 书签同步完成后的标注数据
        /// </summary>
        public List<BookMarkModel> SyncBookMarkList
        {
            get { return mSyncBookMarkList; }
            set { mSyncBookMarkList = value; }
        }
        
        private List<NoteModel> mSyncNoteList = new List<NoteModel>();
        /// <summary>
        /// 便签同步完成后的标注数据
        /// </summary>
        public List<NoteModel> SyncNoteList
        {
            get { return mSyncNoteList; }
            set { mSyncNoteList = value; }
        }

        public event EventHandler FinishSyncAnnotAndNote;

        public event EventHandler FinishSyncBookmark;

        /// <summary>
        /// Calling this only to check for changes still changes local state: GetUserResList may
        /// delete local resource rows, and GetSyncBookmarkData rewrites the local bookmark table
        /// and may write JSON. A cloud error while listing resources comes out as an exception. FDF
        /// and bookmark fetch errors come back as null instead.
        /// </summary>
        public Tuple<bool, List<UserResourceModel>, List<UserResourceModel>, List<UserResourceModel>, FDFInfoTransferModel, BookmarkTransferModel> GetSyncBookData(string url, string userid, string tbid)
        {
            //获取用户资源
            var userres = GetUserResList(userid, tbid);

            //获取FDF
            var fdfinfo = GetSyncFDFData(url, tbid, userid);

            //获取书签
            var bookmark = GetSyncBookmarkData(url, tbid, userid);

            bool IsNeedSync = false;
            // The local-delete list (Item3) is returned but does not set the flag on its own.
            // Example: an empty upload list, a download list holding one resource, and null FDF
            // and bookmark results give true.
            if (userres.Item1.Count > 0 || userres.Item2.Count > 0 || fdfinfo != null || bookmark != null)
            {
                IsNeedSync = true;
            }

            // Tuple order: need-sync flag, upload list, download list, local-delete list, FDF
            // plan, bookmark plan.
            return Tuple.Create(IsNeedSync, userres.Item1, userres.Item2,userres.Item3, fdfinfo, bookmark);
        }

        /// <summary>
        /// 根据云端数据，写入本地数据，队列化
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="tbid"></param>
        /// <param name="strUserResID">有值，只处理单个资源</param>
        /// <returns></returns>
        public Tuple<List<UserResourceModel>, List<UserResourceModel>,List<UserResourceModel>> GetUserResList(string userid, string tbid, string strUserResID = null)
        {
            List<UserResourceModel> download = new List<UserResourceModel>();//仅有云端日期大的，下载
            List<UserResourceModel> upload = new List<UserResourceModel>();//云端修改的 、本地日期大的、本地新增的并日期大的
            List<UserResourceModel> localdeletelist = new List<UserResourceModel>();//本地添加的，云端删除了的

            List<UserResourceModel> cloudreslist = null; ;
            // With strUserResID set, both the cloud lookup and the local lookup are narrowed to
            // that one resource. Otherwise every resource of the textbook for this user is
            // compared.
            if (!string.IsNullOrEmpty(strUserResID))
            {
                //查询单个资源
                cloudreslist = GetUserResCloudByResID(userid, strUserResID);
            }
            else
            {
                //查询指定教材
                cloudreslist = GetUserResCloud(userid, tbid);
            }

            if (cloudreslist == null)
            {
                cloudreslist = new List<UserResourceModel>();
            }

            UserResourceModelList localreslist = null;
            if (!string.IsNullOrEmpty(strUserResID))
            {
                UserResourceModel locreadModel = userResDA.GetUserResourcesById(strUserResID);
                if (locreadModel != null)
                {
                    localreslist = new UserResourceModelList();
                    localreslist.Add(locreadModel);
                }
            }
            else
            {
                localreslist = userResDA.GetAllUserResourcesByTbIdAndUserID(tbid, userid);
            }
            
            // A missing local record or list becomes an empty list, so every cloud record then
            // lands in download.
            if (localreslist == null)
            {
                localreslist = new UserResourceModelList();
            }

            List<string> strCloudIds = cloudreslist.Select(a => a.ID).ToList();
            List<string> strLocalIds = localreslist.Select(a => a.ID).ToList();
            List<string> strTotalIds = new List<string>();
            strTotalIds.AddRange(strCloudIds);
            strTotalIds.AddRange(strLocalIds);
            // IDs from both sides are merged and de-duplicated, so each resource is judged once.
            // Example: cloud A,B and local B,C give A,B,C. A is cloud-only and downloads, B is on
            // both sides and is compared by time, and C is local-only and uploads unless its
            // PosType is 3.
            List<string> strTotalUniqueIds = strTotalIds.Distinct().ToList();
            List<string> strdelids = new List<string>();

            foreach (string strid in strTotalUniqueIds)
            {
                UserResourceModel cloudresModel=null;
                // If an ID appears more than once within one list, only its first record is used.
                var cloudrelModelEnumerable = cloudreslist.Where(a => a.ID == strid);
                if(cloudrelModelEnumerable!=null&&cloudrelModelEnumerable.Count()>0)
                    cloudresModel = cloudrelModelEnumerable.FirstOrDefault();

                UserResourceModel localresModel=null;
                var localresModelEnumerable = localreslist.Where(a => a.ID == strid);
                if (localresModelEnumerable != null && localresModelEnumerable.Count() > 0)
                    localresModel = localresModelEnumerable.FirstOrDefault();

                if (cloudresModel != null && localresModel != null)
                {
                    //删除的情况
                    if (localresModel.PosType == 2)
                    {
                        // A local record with PosType 2 is put in download as the local model, not
                        // the cloud one, and the time comparison is skipped.
                        download.Add(localresModel);
                        continue;
                    }

                    //判断本地资源是否有改变
                    bool bChanged = UtilityHelper.IsUserResChanged(localresModel);

                    //时间格式必须是 2017-07-12 10:00:00 精确到秒
                    DateTime cloudDateTime = DateTime.Parse(localresModel.ModifyTime);
                    DateTime localDateTime = DateTime.Parse(cloudresModel.ModifyTime);
                    // cloudDateTime holds the local record's time and localDateTime the cloud
                    // record's, so ticks is local minus cloud and positive means the local copy is
                    // newer. DateTime.Parse throws on an unparsable time, which ends the whole
                    // comparison.
                    var ticks = cloudDateTime.Subtract(localDateTime).Ticks;
                    // A local change reported by IsUserResChanged forces an upload even when the
                    // cloud copy is newer. Equal times with no change put the ID in neither list.
                    // Example: a local time one second later gives positive ticks and an upload; a
                    // local time one second earlier with no change gives a download.
                    if (bChanged || ticks > 0)
                    {
                        //上传
                        localresModel.PosType = 3;
                        // Uploaded records get PosType 3 on the model; the local-only branch below
                        // treats PosType 3 as a record the cloud no longer has.
                        upload.Add(localresModel);
                    }
                    else if (ticks < 0)
                    {
                        //下载
                        download.Add(cloudresModel);
                    }
                    
                }
                else if (cloudresModel != null)
                {
                    //下载
                    download.Add(cloudresModel);
                }
                else if (localresModel != null)
                {
                    // For a local-only record, PosType 3 means it is deleted from the local
                    // database and reported in the delete list. Any other PosType is uploaded as
                    // new.
                    if (localresModel.PosType == 3)
                    {
                        if (!strdelids.Contains(localresModel.ID))
                        {
                            strdelids.Add(localresModel.ID);
                            localdeletelist.Add(localresModel);
                        }
                    }
                    else
                    {
                        upload.Add(localresModel);
                    }
                }
            }

            // Local rows are deleted here, while planning, before any transfer runs.
            if (strdelids.Count > 0)
            {
                userResDA.DelUserResByids(strdelids);
            }
            
            // The tuple is returned as (upload, download, local-delete), and GetSyncBookData reads
            // Item1 as the upload list.
            return Tuple.Create(upload, download, localdeletelist);
        }

        /// <summary>
        /// 比对本地与云端的标注文件信息，判定标注文件需要上传还是下载。
        /// 判断依据：纳入比对的字段为：LastModifyTime
        /// </summary>
        /// <param name="url"></param>
        public FDFInfoTransferModel GetSyncFDFData(string url, string tbid, string userid)
        {
            FDFInfoTransferModel result = new FDFInfoTransferModel();

             //准备本地地址
            string fdfFolderPath = LantevanPathHelper.GetAnnotFolderPath(userid, tbid);
            // The FDF is named after the textbook ID. Example: tbid "T1" gives "T1.fdf" in the
            // user's annotation folder, and the same name is looked up in the cloud listing.
            string strFDFName = tbid + ".fdf";
            string strFDFFilePath = System.IO.Path.Combine(fdfFolderPath, strFDFName);

            //获取本地FDF的Info，版本为1
            List<AnnotInfoModel> localFdfInfos = GetLocalFdfInfo(strFDFFilePath);
            AnnotInfoModel fdfInfoLocal = null;
            // GetLocalFdfInfo returns null when the file does not exist, and fdfInfoLocal then
            // stays null.
            if (localFdfInfos != null && localFdfInfos.Count > 0)
            {
                fdfInfoLocal = localFdfInfos[0];
            }

            //获取云盘URL标注更新信息字段
            AnnotInfoModel fdfInfoCloud = null;
            // The cloud side is a JSON listing under url. If GetResUrl yields an empty URL, no
            // request is made and the cloud entry stays null.
            string strAnnotFileUrl = url + "/" + mTextBookAnnotFileName;
            string strAnnotJsonUrl = TransFileCommonHelper.GetResUrl(DeviceFlags.ResourceNetFile, strAnnotFileUrl);
            if (!string.IsNullOrEmpty(strAnnotJsonUrl))
            {
                try
                {
                    string strJsonContent = HttpHelper.HttpGet(strAnnotJsonUrl, null, false, SecurityConst.SecurityKey);
                    List<AnnotInfoModel> annotModels = jsonHelper.JSONStringToList<AnnotInfoModel>(strJsonContent);
                    if (annotModels != null)
                    {
                        // The FDFName match ignores case, so "t1.FDF" matches "T1.fdf", and the
                        // first match wins.
                        var cloudFdfInfos = annotModels.Where(a => strFDFName.Equals(a.FDFName, StringComparison.CurrentCultureIgnoreCase));
                        if (cloudFdfInfos != null)
                        {
                            fdfInfoCloud = cloudFdfInfos.FirstOrDefault();
                        }
                    }
                }
                catch
                {
                    // Any fetch or parse failure returns null, and GetSyncBookData treats that the
                    // same as nothing to sync.
                    return null;
                }
            }
            // This descriptor path is written only when the local side wins.
            string strPath = Path.Combine(fdfFolderPath, mTextBookAnnotFileName);
            result.FDFName = strFDFName;
            result.LocalFolder = fdfFolderPath;
            if (fdfInfoLocal != null && fdfInfoCloud != null)
            {
                //上传还是下载
                DateTime dateLocalWriteTime = DateTime.Parse(fdfInfoLocal.LastModifyTime);
                DateTime dateCloudWriteTime = DateTime.Parse(fdfInfoCloud.LastModifyTime);
                // Example: a local file written at 10:00:05 against a cloud entry of 10:00:00
                // gives positive ticks and an upload plan. The reverse gives a download plan
                // carrying the cloud time, and equal times return null.
                var dateTimeSpan = dateLocalWriteTime.Subtract(dateCloudWriteTime).Ticks;
                if (dateTimeSpan > 0)
                {
                    // Upload plan: a one-entry JSON listing with the local file's name and write
                    // time replaces any older copy at strPath, and that path is returned in
                    // FDFJsonFilePath.
                    result.UploadFlg = true;
                    result.UrlFloder = url;
                    List<AnnotInfoModel> fdfModels = new List<AnnotInfoModel>();
                    fdfModels.Add(fdfInfoLocal);
                    string jsonContent = jsonHelper.ListToJson<AnnotInfoModel>(fdfModels);
                    WriteJsonFiles(jsonContent, strPath);

                    result.FDFJsonFilePath = strPath;
                }
                else if (dateTimeSpan < 0)
                {
                    result.UploadFlg = false;
                    result.UrlFloder = url;
                    // The download plan keeps the cloud time in LastWriteTime and leaves
                    // FDFJsonFilePath unset.
                    result.LastWriteTime = fdfInfoCloud.LastModifyTime;
                }
                else
                {
                    return null;
                }
            }
            else if (fdfInfoLocal != null)
            {
                // Local-only, which includes the case where the cloud listing was never fetched:
                // the same upload plan as above.
                result.UploadFlg = true;
                result.UrlFloder = url;
                List<AnnotInfoModel> fdfModels = new List<AnnotInfoModel>();
                fdfModels.Add(fdfInfoLocal);
                string jsonContent = jsonHelper.ListToJson<AnnotInfoModel>(fdfModels);
                WriteJsonFiles(jsonContent, strPath);

                result.FDFJsonFilePath = strPath;
            }
            else if (fdfInfoCloud != null)
            {
                // Cloud-only: a download plan.
                result.UploadFlg = false;
                result.UrlFloder = url;
                result.LastWriteTime = fdfInfoCloud.LastModifyTime;
            }
            else
            {
                // Neither side has the FDF, so there is nothing to transfer.
                return null;
            }

            return result;
        }

        /// <summary>
        /// 获取所有书签数据。
        /// 比对两个地址的书签数据，判定哪一个书签文件需要同步。
        /// 判断依据：纳入比对的字段为：LastModifyTime
        /// </summary>
        /// <param name="url"></param>
        public BookmarkTransferModel GetSyncBookmarkData(string url, string tbid, string userid)
        {
            BookmarkDataAccess bookmarkda = new BookmarkDataAccess();

            //读取本地所有书签
            List<BookMarkModel> localmarks = null;
            // Bookmarks are merged by ID into one list, and that list replaces the local table
            // further down.
            BookMarkModelList localmardList = bookmarkda.GetBookMarkByTbid(tbid, userid);
            if (localmardList!=null) {
                localmarks = localmardList.ToList();
            }
            string bookmarkpath = Path.Combine(LantevanPathHelper.GetAnnotFolderPath(userid, tbid), mTextBookMarkFileName);

            //读取云端所有书签
            List<BookMarkModel> cloudmarks = null;
            string strBookmarUrlkUrl = url + "/" + mTextBookMarkFileName;
            string strBookmarkDownUrl = TransFileCommonHelper.GetResUrl(DeviceFlags.ResourceNetFile, strBookmarUrlkUrl);
            // An empty URL skips the fetch and treats the cloud as having no bookmarks.
            if (!string.IsNullOrEmpty(strBookmarkDownUrl))
            {
                try
                {
                    string strJsonContent = HttpHelper.HttpGet(strBookmarkDownUrl, null, false, SecurityConst.SecurityKey);
                    cloudmarks = jsonHelper.JSONStringToList<BookMarkModel>(strJsonContent);
                }
                catch
                {
                    // On a fetch failure the method returns before the local table is rewritten.
                    return null;
                }
            }

            // Null lists become empty lists so that the merge below always runs.
            if (localmarks == null)
            {
                localmarks = new List<BookMarkModel>();
            }

            if (cloudmarks == null)
            {
                cloudmarks = new List<BookMarkModel>();
            }

            List<string> locids = localmarks.Select(a => a.ID).ToList();
            List<string> cloudids = cloudmarks.Select(a => a.ID).ToList();
            List<string> totalunuids = new List<string>();
            totalunuids.AddRange(locids);
            totalunuids.AddRange(cloudids);
            // Example: local IDs 1,2 and cloud IDs 2,3 give 1,2,3. ID 1 is kept and sets bModify,
            // ID 2 takes the newer side, and ID 3 is added from the cloud without setting either
            // flag.
            List<string> unilist = totalunuids.Distinct().ToList();

            List<BookMarkModel> newmarks = new List<BookMarkModel>();

            //是否有修改，写数据库
            bool bModify = false;
            //是否下载，写json文件
            bool bDownload = false;
            DateTime dateLocalWriteTime = DateTime.Now;
            DateTime dateCloudWriteTime = DateTime.Now;
            foreach (string strID in unilist)
            {
                // Only the first bookmark with a given ID on each side is considered.
                BookMarkModel cloudmarkModel = cloudmarks.Where(a => a.ID == strID).FirstOrDefault();
                BookMarkModel locmarkModel = localmarks.Where(a => a.ID == strID).FirstOrDefault();

                if (locmarkModel != null && cloudmarkModel != null)
                {
                    dateLocalWriteTime = DateTime.Parse(locmarkModel.LastModifyTime);
                    dateCloudWriteTime = DateTime.Parse(cloudmarkModel.LastModifyTime);

                    // A newer local copy sets bModify and a newer cloud copy sets bDownload. Equal
                    // times keep the local copy and set neither flag.
                    var dateTimeSpan = dateLocalWriteTime.Subtract(dateCloudWriteTime).Ticks;
                    if (dateTimeSpan > 0)
                    {
                        newmarks.Add(locmarkModel);
                        bModify = true;
                    }
                    else if (dateTimeSpan < 0)
                    {
                        newmarks.Add(cloudmarkModel);
                        bDownload = true;
                    }
                    else
                    {
                        newmarks.Add(locmarkModel);
                    }
                }
                else if (locmarkModel != null)
                {
                    newmarks.Add(locmarkModel);
                    bModify = true;
                }
                else if (cloudmarkModel != null)
                {
                    newmarks.Add(cloudmarkModel);
                }
            }

            //writer local db
            bookmarkda.DelBookMarks(tbid, userid);
            // After every fetch that did not fail, the table for this textbook and user is cleared
            // and refilled with the merged list, even when nothing differs. This is also where
            // cloud-only bookmarks reach the local database.
            bookmarkda.InsertBookMarks(newmarks);
            //write local json 
            if (bModify)
            {
                // Upload wins over download: if any bookmark is local-newer or local-only, the
                // whole merged list is written as JSON and its path returned, even if some cloud
                // entries were newer too.
                string jsonContent = jsonHelper.ListToJson<BookMarkModel>(newmarks);
                WriteJsonFiles(jsonContent, bookmarkpath);

                BookmarkTransferModel moveaInfo = new BookmarkTransferModel();
                moveaInfo.UrlFloder = url;
                moveaInfo.BookmarkJsonFilePath = bookmarkpath;
                return moveaInfo;
            }
            else if (bDownload)
            {
                // Only cloud-newer changes give a plan with DownloadFlg set and no folder or path.
                BookmarkTransferModel moveaInfo = new BookmarkTransferModel();
                moveaInfo.DownloadFlg = true;
                return moveaInfo;
            }

            // Null comes back when every shared ID had equal times and no bookmark was local-only.
            // A run whose only differences are cloud-only additions also ends here.
            return null;
        }

        /// <summary>
        /// Sends two requests to the resource list endpoint: pvt_biz_type 0 for ordinary resources
        /// and 1 for note resources, each with the timeout argument 30000. The results are
        /// concatenated. A response that does not deserialize, or whose Result is not "110",
        /// throws, so the caller never gets a partial list.
        /// </summary>
        private List<UserResourceModel> GetUserResCloud(string userid, string tbid)
        {
            List<UserResourceModel> userreslist = new List<UserResourceModel>();
            string strURL = ConfigHelper.WebServerUrl;

            //查询普通资源
            string ret = WebRequestHelper.HttpGetRequest(string.Format(WebApiConstants.LIST_RESOURCE_URL + "?userId={0}&tbId={1}&pvt_biz_type=0", userid, tbid), 30000);
            UserResourceJsonModel usermodel = jsonHelper.JsonsDeserialize<UserResourceJsonModel>(ret);
            // A success response with a null resource list adds nothing and still counts as
            // success.
            if (usermodel != null && usermodel.Result == "110")
            {
                if (usermodel.UserResourcesList != null)
                {
                    userreslist.AddRange(usermodel.UserResourcesList);
                }
            }
            else
            {
                throw new Exception("教材同步时，获取云端数据失败。");
            }

            //查询用户新增加的笔记资源
            ret = WebRequestHelper.HttpGetRequest(string.Format(WebApiConstants.LIST_RESOURCE_URL + "?userId={0}&tbId={1}&pvt_biz_type=1", userid, tbid), 30000);
            usermodel = jsonHelper.JsonsDeserialize<UserResourceJsonModel>(ret);
            if (usermodel != null && usermodel.Result == "110")
            {
                if (usermodel.UserResourcesList != null)
                {
                    userreslist.AddRange(usermodel.UserResourcesList);
                }
            }
            else
            {
                throw new Exception("教材同步时，获取云端数据失败。");
            }

            return userreslist;
        }

        /// <summary>
        /// Queries by resId for a single resource, with the same success rule and the same kind of
        /// exception as GetUserResCloud.
        /// </summary>
        private List<UserResourceModel> GetUserResCloudByResID(string userid,string strUserResID)
        {
            List<UserResourceModel> userreslist = new List<UserResourceModel>();
            string strURL = ConfigHelper.WebServerUrl;

            //查询单个资源
            string ret = WebRequestHelper.HttpGetRequest(string.Format(WebApiConstants.LIST_RESOURCE_URL + "?userId={0}&resId={1}", userid,strUserResID), 30000);
            UserResourceJsonModel usermodel = jsonHelper.JsonsDeserialize<UserResourceJsonModel>(ret);
            if (usermodel != null && usermodel.Result == "110")
            {
                if (usermodel.UserResourcesList != null)
                {
                    userreslist.AddRange(usermodel.UserResourcesList);
                }
            }
            else
            {
                throw new Exception("单个资源同步时，获取云端数据失败。");
            }

            return userreslist;
        }

        /// <summary>
        /// Builds the local FDF descriptor from the file system alone. It returns null if the file
        /// does not exist. Otherwise it returns one entry with the file name and its last write
        /// time, formatted with SdkConstants.DATE_TIME_FORMATE; the comparison later parses that
        /// time back with DateTime.Parse.
        /// </summary>
        public List<AnnotInfoModel> GetLocalFdfInfo(string strFDFFilePath)
        {
            if (!File.Exists(strFDFFilePath))
            {
                return null;
            }

            List<AnnotInfoModel> results = new List<AnnotInfoModel>();

            FileInfo fd = new FileInfo(strFDFFilePath);
            AnnotInfoModel strFDModel = new AnnotInfoModel()
            {
                FDFName = fd.Name,
                LastModifyTime = fd.LastWriteTime.ToString(SdkConstants.DATE_TIME_FORMATE)
            };
            results.Add(strFDModel);
            return results;
        }

        /// <summary>
        /// Replaces the file at jsonpath: an existing file is deleted, a missing folder is created,
        /// and the content is written through FileInfo.CreateText, which writes UTF-8.
        /// </summary>
        private void WriteJsonFiles(string jsoncontent,string jsonpath)
        {
            FileInfo syncfileobj = new FileInfo(jsonpath);
            if (syncfileobj.Exists)
            {
                syncfileobj.Delete();
            }
            DirectoryInfo dir = syncfileobj.Directory;
            if (!dir.Exists)
            {
                dir.Create();
            }
            StreamWriter writer = syncfileobj.CreateText();
            writer.Write(jsoncontent);
            writer.Flush();
            writer.Close();
        }
    }
}
