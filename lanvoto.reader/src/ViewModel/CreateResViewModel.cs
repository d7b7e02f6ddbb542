/*
 * Creates a new user resource from a file the user picks. SelectResFile checks the chosen file and
 * sets SelectFilePath and the title. CheckResInfo has to return an empty string before SaveRes is
 * called. Saving stores a renamed copy, or an mp4 transcode for video formats, under the user's
 * resource folder and fills the rest of the same UserResourceModel. Online, it uploads the file
 * and posts the record to the web API, and only then inserts the local row; offline, it inserts
 * the local row only. Failures are reported through DoWorkAgrs.Result, and a background task runs
 * the upload callback and the reference copy.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using System.ComponentModel;
using Windows = System.Windows;
using WinForm = System.Windows.Forms;

using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Enums;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Logs;
using SELMELIO.CalveNix;
using SELMELIO.Data;
using SELMELIO.Threading;
using SELMELIO.SelvaRa.Common;

using lanvoto.utility;
using lanvoto.models;
using SELMELIO.SelvaRa.Paramter;
using lanvoto.utility.Paramter;
using SELMELIO.SelvaRa.Model;
using SELMELIO.ZaldeNix;

namespace lanvoto.reader.ViewModel
{
    /// <summary>
    /// One UserResourceModel instance lives for the whole view model: the constructor seeds its
    /// book and chapter fields, the bound properties collect the user's choices, and SetResInfo
    /// completes and persists that same instance.
    /// </summary>
    public class CreateResViewModel:BaseModel
    {
        /// <summary>
        /// Must be set by the caller before SaveRes if it wants failure reports: SetResInfo writes
        /// a message or "Error" into Result only when it stops early and leaves Result untouched on
        /// success.
        /// </summary>
        public DoWorkEventArgs DoWorkAgrs { get; set; }
        #region 属性
        /// <summary>
        /// 资源实体属性
        /// </summary>
        private UserResourceModel mUserResModel;
        public UserResourceModel UserResModel
        {
            get { return mUserResModel; }
            set
            {
                mUserResModel = value;
                OnPropertyChanged(() => UserResModel);
            }
        }
        /// <summary>
        /// 用户的资源文件路径
        /// </summary>
        private string mSelectFilePath;
        public string SelectFilePath
        {
            get { return mSelectFilePath; }
            set
            {
                mSelectFilePath = value;
                OnPropertyChanged(() => SelectFilePath);
            }
        }

        /// <summary>
        /// 测试权限
        /// </summary>
        private bool mNotShareRes;
        /// <summary>
        /// Not read when the share range is computed; range "0" comes only from ShareSameSchoolRes
        /// and ShareGroupRes both being false.
        /// </summary>
        public bool NotShareRes
        {
            get { return mNotShareRes; }
            set
            {
                mNotShareRes = value;
                OnPropertyChanged(() => NotShareRes);
            }
        }

        /// <summary>
        /// 校本共享
        /// </summary>
        private bool mShareSameSchoolRes = true;
        /// <summary>
        /// Defaults to true, so a new resource is saved with range "4" unless the user clears it.
        /// </summary>
        public bool ShareSameSchoolRes
        {
            get { return mShareSameSchoolRes; }
            set
            {
                mShareSameSchoolRes = value;
                OnPropertyChanged(() => ShareSameSchoolRes);
            }
        }
        /// <summary>
        /// 分组共享
        /// </summary>
        private bool mShareGroupRes;
        public bool ShareGroupRes
        {
            get { return mShareGroupRes; }
            set
            {
                mShareGroupRes = value;
                OnPropertyChanged(() => ShareGroupRes);
            }
        }

        /// <summary>
        /// 资源内容类型
        /// </summary>
        private ZyTypeModel mSelectZylx;

        /// <summary>
        /// 选择的资源内容类型
        /// </summary>
        public ZyTypeModel SelectZylx
        {
            get { return mSelectZylx; }
            set
            {
                mSelectZylx = value;
                OnPropertyChanged(() => SelectZylx);
            }
        }

        /// <summary>
        /// 资源格式
        /// </summary>
        private ZyTypeModel mSelectZyFormat;

        /// <summary>
        /// 资源格式
        /// </summary>
        public ZyTypeModel SelectZyFormat
        {
            get { return mSelectZyFormat; }
            set
            {
                mSelectZyFormat = value;
                OnPropertyChanged(() => SelectZyFormat);
            }
        }

        /// <summary>
        /// When non-empty it replaces the whole dialog filter built in SelectResFile, so it must
        /// use the OpenFileDialog "label|pattern" pair syntax; the extension whitelist check after
        /// selection still applies.
        /// </summary>
        public string FileterExt { get; set; } = string.Empty;

        /// <summary>
        /// 资源关键字
        /// </summary>
        public string InitKeywords { get; set; }

        /// <summary>
        /// 资源查询参数
        /// </summary>
        public CreateNewResParamter NewResParamter { get; set; }

        /// <summary>
        /// 上传文件回调
        /// </summary>
        public UploadData UploadDataCallback { get; set; }

        #endregion

        #region 私有成员变量

        /// <summary>
        /// Extensions accepted by SelectResFile, compared lowercased with the leading dot. The
        /// constructor swaps in a nine-entry list for BestPen or work-call use, and on kySmartDZB
        /// the list is not consulted.
        /// </summary>
        private List<string> mlstResType = new List<string>()
        {
           ".txt",".doc",".docx",".pdf",".ppt",".pptx",".wps",
             ".et", ".dps",".xls",".xlsx",".wav", ".mp3", ".midi", ".wma", ".mpeg",".avi", 
             ".rm", ".rmvb", ".wmv", ".asf", ".mov", ".flv",".3gp",".dat",".jpeg", ".gif",".bmp", 
             ".png",".mkv",".mmap",".mmp",".xmind", ".jpg",".mp4",".gsp",".ggb",".dwg",".ppsx",".vsd",
             ".pot",".pps",".rtf",".epub",".enbx"
        };
        public  List<string> mLstTextType = new List<string>()
        {
            ".txt",".doc",".docx",".pdf",".xls",".xlsx",".wps",
             ".et", ".pot",".pps",
             ".rtf",".ppsx"
        };
        public  List<string> mLstAudioType = new List<string>()
        {
             ".wav", ".mp3", ".midi", ".wma"
        };
        public  List<string> mLstVideoType = new List<string>()
        {
              ".mpeg",".avi",
             ".rm", ".rmvb", ".wmv", ".asf", ".mov", ".flv",".3gp",
             ".mkv",".mp4"
        };
        public  List<string> mLstCoursewareType = new List<string>()
        {
              ".ppt",
             ".pptx",
             ".dps"
        };
        public  List<string>mLstPictureType = new List<string>()
        {
            ".jpeg", ".gif",".bmp",
             ".png", ".jpg"
        };
        public  List<string> mLstOtherType = new List<string>()
        {
            ".epub",".vsd",".mmap",".mmp",
           ".gsp",".ggb",".dwg",".xmind"
        };

        /// <summary>
        /// Local data access used to insert the new row and to count resources created by a user.
        /// </summary>
        private UserResourceDataAccess userResDA = new UserResourceDataAccess();

        /// <summary>
        /// Performs the cloud upload in the online branch of SetResInfo.
        /// </summary>
        private UpLoadHelper mUpload = new UpLoadHelper();
        private JsonHelper mJsonOper = new JsonHelper();
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="_bookInfo"></param>
        public CreateResViewModel(CreateNewResParamter _bookInfo)
        {
            // Created even when no parameter is given, so bindings and later steps never meet a
            // null model.
            mUserResModel = new UserResourceModel();
            // With a null parameter NewResParamter stays null, so SetResInfo skips page-number
            // matching and the narrowed list below depends on the branch type alone.
            if (_bookInfo != null)
            {
                NewResParamter = _bookInfo;
                UserResModel.Tbid = _bookInfo.BookID;
                UserResModel.TbName = _bookInfo.BookName;
                UserResModel.OriTreeCode = _bookInfo.ChapterID;
                UserResModel.OriTreeName = _bookInfo.ChapterName;
                SelectFilePath = _bookInfo.SelectFilePath;
                UserResModel.Title = _bookInfo.Title;
            }
            

            // The narrowed list matches the BestPen dialog filter. For work-call use on other
            // branches the dialog still offers the wider filter, but picks outside these nine
            // extensions are rejected after selection.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.BestPen || 
                (NewResParamter != null && NewResParamter.WorkCallFlg))
            {
                mlstResType = new List<string>()
                            {
                            ".doc",".docx",".pdf", ".jpeg", 
                             ".bmp", ".png",".jpg",
                             ".mp4",".mp3"

                             };
            }
        }
        #endregion
        #region 公开的方法
        /// <summary>
        /// 选择主备件上传
        /// </summary>
        public String[] SelectResFile()
        {
            // Return contract: null means either the user cancelled or a valid file was accepted,
            // in which case SelectFilePath and the title are updated. A string array carries a
            // message for the user and leaves the current selection as it was.
            WinForm.OpenFileDialog fDialog = new WinForm.OpenFileDialog();
            fDialog.CheckFileExists = true;
            StringBuilder resFilter = new StringBuilder();
            // Filter pairs are "label|pattern" joined by "|"; the last Append in each branch omits
            // the trailing bar so the filter string ends cleanly.
            resFilter.Append("所有文件(*.*)|*.*|");
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.BestPen)
            {
                resFilter.Append("(*.doc)|*.doc|");
                resFilter.Append("(*.docx)|*.docx|");
                resFilter.Append("(*.pdf)|*.pdf|");
                resFilter.Append("(*.jpeg)|*.jpeg|");
                resFilter.Append("(*.png)|*.png|");
                resFilter.Append("(*.jpg)|*.jpg|");
                resFilter.Append("(*.bmp)|*.bmp|");
                resFilter.Append("(*.mp4)|*.mp4|");
                resFilter.Append("(*.mp3)|*.mp3");
            }
            else
            {
                resFilter.Append("(*.txt)|*.txt|");
                resFilter.Append("(*.doc)|*.doc|");
                resFilter.Append("(*.docx)|*.docx|");
                resFilter.Append("(*.ppt)|*.ppt|");
                resFilter.Append("(*.pptx)|*.pptx|");
                resFilter.Append("(*.pdf)|*.pdf|");
                resFilter.Append("(*.wps)|*.wps|");
                resFilter.Append("(*.et)|*.et|");
                resFilter.Append("(*.dps)|*.dps|");
                resFilter.Append("(*.xls)|*.xls|");
                resFilter.Append("(*.xlsx)|*.xlsx|");
                resFilter.Append("(*.gsp)|*.gsp|");
                resFilter.Append("(*.ggb)|*.ggb|");
                resFilter.Append("(*.enbx)|*.enbx|");
                resFilter.Append("(*.dwg)|*.dwg");
            }

            // kySmartDZB drops the filter built above and offers only the all-files entry, which
            // matches the skipped whitelist check below.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.kySmartDZB)
            {
                resFilter = new StringBuilder();
                resFilter.Append("所有文件(*.*)|*.*");
            }

            fDialog.Filter = string.IsNullOrEmpty(FileterExt) ? resFilter.ToString() : FileterExt;
            if (fDialog.ShowDialog() != WinForm.DialogResult.OK)
                return null;

            // Lowercased so ".PDF" matches ".pdf". A file with no extension gives an empty string
            // that no list contains, so it is rejected except on kySmartDZB.
            string sExt = Path.GetExtension(fDialog.FileName);
            sExt = sExt == null ? sExt : sExt.ToLower();
            if (SdkConstants.PROJECT_BRANCH_TYPE != ProjectBranchEnum.kySmartDZB && !this.mlstResType.Contains(sExt))
            {
                return new string[] {"选择的资源文件类型不支持上传！" };
            }
            FileInfo info = new FileInfo(fDialog.FileName);
            long sFileSize = info.Length;
            // Size is checked only after the type. A 0-byte file is rejected. The bound 314572800
            // is 300 × 1024 × 1024 bytes, so 314,572,801 bytes gets the over-300M message while
            // exactly 300 MiB passes.
            if (sFileSize == 0)
            {
                return new string[] { "选择的资源文件为空暂不支持上传！" };
            }
            else if (sFileSize > 314572800)
            {
                return new string[] { "请压缩或重新选择", "您所选择的文件大于300M" };
            }

            SelectFilePath = fDialog.FileName;
            // The title defaults to the file name without its extension, so "lesson1.docx" gives
            // "lesson1".
            UserResModel.Title = System.IO.Path.GetFileNameWithoutExtension(SelectFilePath);
            return null;
        }

        /// <summary>
        /// 判断资源信息是否符合保存条件
        /// </summary>
        /// <returns></returns>
        public string CheckResInfo()
        {
            // Checks run in this order and the first failure is returned as the user message; an
            // empty string means saving may proceed. The path must still exist on disk, since
            // SetResInfo copies or transcodes from it.
            if (string.IsNullOrEmpty(mSelectFilePath))
                return "请选择资源文件路径！";
            else if (!File.Exists(mSelectFilePath))
                return string.Format("选择的文件路径[{0}]不存在！", mSelectFilePath);
            else if (string.IsNullOrEmpty(mUserResModel.Title))
                return "资源名称不能为空！";
            else if (CommonHandle.CheckIsCoontainSpecialChar(mUserResModel.Title))
                return "资源名称不能包含特殊字符。" + Environment.NewLine + "\\ / : * ? \" < > | '";
            else if (mSelectZylx == null)
                return "资源类别不能为空！";
            else if (mSelectZyFormat == null)
                return "资源格式不能为空！";
            else if (string.IsNullOrEmpty(UserResModel.BookChapterInfo))
            {
                return "教材章节信息不能为空！";
            }
            return string.Empty;
        }

        /// <summary>
        /// 保存资源
        /// </summary>
        public void SaveRes(bool bInternetState)
        {
            // bInternetState chooses between upload-then-post and the local-only insert.
            SetResInfo(bInternetState);
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 保存资源
        /// </summary>
        private void SetResInfo(bool bInternetState)
        {
            // Order: fill the metadata, place the file in the user's folder, derive size, MD5 and
            // ids from the stored copy, then persist online or offline, record the tracking event
            // and start the background work. Every early return happens before any row is
            // inserted.
            ConstantsDataAccess constDA = new ConstantsDataAccess();

            string sUserId = CommonParamter.Instance.LoginUserId;
            string sUserName = CommonParamter.Instance.UserShowName;
            string sCurrentTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            // Compared with NewResParamter.BookID further down to decide whether that parameter's
            // page data still apply to the book now on the model.
            string oldTbid = mUserResModel.Tbid;

            //设置年份
            int yearValue;
            // If the looked-up value does not parse as an integer, Year keeps whatever the model
            // already holds.
            if (int.TryParse(constDA.GetContentEnum(1011, DateTime.Now.Year.ToString(), "", true), out yearValue))
            {
                mUserResModel.Year = yearValue;
            }
            if (SelectZylx != null)
            {
                mUserResModel.ExZynrlID = SelectZylx.Id;
                mUserResModel.ExZynrlName = SelectZylx.ShowText;
            }
            if (mSelectZyFormat != null)
            {
                mUserResModel.Dzwjlx = mSelectZyFormat.Id;
                mUserResModel.DzwjlxName = mSelectZyFormat.ShowText;
            }

            //资源保存目录
            string destFolder = LantevanPathHelper.GetResUserFolder(sUserId);
            //资源扩展名
            string sResNameExt = Path.GetExtension(this.SelectFilePath).ToLower();
            //资源名称
            string destFileName = UserResModel.OriTreeCode+DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1); ;
            //目的文件
            string destFilePath = string.Empty;

            // Extensions in FileFormat.lstFormateMV are transcoded with ffmpeg and stored as
            // ".mp4", so the stored name, FileFormat and Mtgslx all use ".mp4" rather than the
            // picked extension.
            if (FileFormat.lstFormateMV.Contains(sResNameExt))
            {
                sResNameExt = ".mp4";
                destFileName +=  sResNameExt;
                destFilePath = Path.Combine(destFolder, destFileName);
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }
                // ffmpeg arguments: input, -y to overwrite an existing output, then output. Both
                // paths are quoted so paths with spaces work.
                string strP = " -i \"" + mSelectFilePath + "\" -y \"" + destFilePath + "\"";
                System.Diagnostics.Process process = ProcessHelper.StartWithoutWindow(LantevanPathHelper.GetffmpegPath(), strP, "","");
                process.WaitForExit();
                process.Close();
                process.Dispose();
                // After the wait and a 1.5 s pause, every running process named ffmpeg is killed
                // with a 1 s pause after each kill; any error during this cleanup is ignored.
                Thread.Sleep(1500);
                try
                {
                    var ProcessList = System.Diagnostics.Process.GetProcessesByName("ffmpeg");
                    foreach (var p in ProcessList)
                    {
                        p.Kill();
                        Thread.Sleep(1000);
                    }
                }
                catch
                { }
                // Transcoding counts as successful only if the output file exists. Otherwise the
                // message is reported and nothing is recorded.
                if (!File.Exists(destFilePath))
                {
                    if(DoWorkAgrs != null)
                    {
                        DoWorkAgrs.Result = "视频转码失败,请选择其他格式类型。";
                    }
                    return;
                }
            }
            else
            {
                destFileName += sResNameExt;
                destFilePath = Path.Combine(destFolder, destFileName);
                // Non-video files are copied unchanged under the new name; the final true is
                // passed through to UtilityHelper.CopyFile.
                UtilityHelper.CopyFile(mSelectFilePath, destFolder, destFileName, true);
            }

            mUserResModel.FileFormat = sResNameExt;
            mUserResModel.Yhlx = constDA.GetContentEnum(1016, "教师", "A02", true);
            mUserResModel.Mtgslx = constDA.GetContentEnum(1017, sResNameExt.TrimStart(new char[] { '.' }), "", true);
            mUserResModel.SourceApp = "web01";
            // FilePath is the server-relative path built from the org path, user id and stored
            // name, while FullPath below is the local copy. The upload takes its target directory
            // from FilePath and its source from FullPath.
            mUserResModel.FilePath = string.Format("/my_cloud/{0}/{1}/sys/resuser/{2}", CommonParamter.Instance.OrgsPath, sUserId, destFileName);
            // Size and MD5 are read from the stored copy, so for transcoded videos they describe
            // the mp4, not the picked file.
            mUserResModel.FileSize = UtilityHelper.GetFileSize(destFilePath);
            Md5Helper md5 = new Md5Helper();
            mUserResModel.FileMd5 = md5.GetFileMd5Value(destFilePath);
            mUserResModel.State = 100;
            mUserResModel.RangeType = GetShareRanngeType();

            // Only 13-character book ids are split. Index 1 gives Rkxd and 2–3 give Zxxkc; Nj is
            // Rkxd plus index 7; 8–9 give Fascicule. For "ABCDEFGHIJKLM" that is "B", "CD", "BH"
            // and "IJ"; ids of other lengths leave these fields unchanged.
            if (mUserResModel.Tbid.Length == 13)
            {
                mUserResModel.Rkxd = mUserResModel.Tbid.Substring(1, 1);
                mUserResModel.Zxxkc = mUserResModel.Tbid.Substring(2, 2);
                mUserResModel.Nj = mUserResModel.Rkxd + mUserResModel.Tbid.Substring(7, 1);
                mUserResModel.Fascicule = mUserResModel.Tbid.Substring(8, 2);
            }

            mUserResModel.Creator = sUserId;

            mUserResModel.CreatorName = sUserName;
            mUserResModel.CreateTime = sCurrentTime;
            mUserResModel.Modifier = sUserId;
            mUserResModel.ModifierName = sUserName;
            mUserResModel.ModifyTime = sCurrentTime;
            // PosType 1 stays for offline saves; a successful online post switches it to 3 before
            // the insert.
            mUserResModel.PosType = 1;
            mUserResModel.FullPath = Path.Combine(destFolder, destFileName);
            // The ID is the chapter code followed by the integer form of the current time from
            // SdkConstants.ConvertDateTimeToInt.
            mUserResModel.ID = mUserResModel.OriTreeCode + SdkConstants.ConvertDateTimeToInt(DateTime.Now);

            if (this.NewResParamter != null)
            {
                // Page data are copied only if the model's book is still the parameter's book and
                // its chapter equals the left- or right-page chapter. Otherwise page 0 and an
                // empty position are stored.
                if ((NewResParamter.BookID == oldTbid) && NewResParamter.ChapterID == UserResModel.OriTreeCode)
                {
                    UserResModel.PageNum = NewResParamter.PageNum;
                    UserResModel.OriTreePos = NewResParamter.OriTreePos;
                }
                else if ((NewResParamter.BookID == oldTbid) && NewResParamter.RightPageChapterID == UserResModel.OriTreeCode)
                {
                    UserResModel.PageNum = NewResParamter.RightPageNum;
                    UserResModel.OriTreePos = NewResParamter.RightPageOriTreePos;
                }
                else
                {
                    UserResModel.PageNum = 0;
                    UserResModel.OriTreePos = string.Empty;
                }
            }

            if (bInternetState)  //上网情况
            {
                string sRemoteDir = PathHelper.GetServerSaveDir(UserResModel.FilePath);
                string convertPath = PathHelper.GetConvertPath(UserResModel.FullPath);
                // An upload failure stops here, so neither the web API nor the local table sees
                // the record, though the copied file stays in the user folder.
                if (!mUpload.UploadFile2(convertPath, sRemoteDir, "",null))
                {
                    if (DoWorkAgrs != null)
                    {
                        DoWorkAgrs.Result = "资源文件上传云端失败!";
                    }
                    return;
                }

                // The API takes a list, so the single model is wrapped and posted as JSON under
                // the "resList" key, with SecurityConst.SecurityKey passed to HttpPost.
                List<UserResourceModel> data = new List<UserResourceModel>() { mUserResModel };
                string postJson = mJsonOper.ListToJson(data);
                Dictionary<string, string> postDic = new Dictionary<string, string>();
                postDic.Add("resList", postJson);
                string result = HttpHelper.HttpPost(ConfigHelper.WebServerUrl + WebApiConstants.SAVE_RESOURCE_URL, postDic, null, SecurityConst.SecurityKey);
                ReturnJsonUserResourcesModel returnResDatas = mJsonOper.JsonsDeserialize<ReturnJsonUserResourcesModel>(result);
                // Only a Result of "110" is success; a null response object also falls into the
                // else branch through the null-conditional.
                if (returnResDatas?.Result == "110")  //上报成功
                {
                    //修改资源posType
                    UserResModel.PosType = 3;
                    //上报成功插入本地数据表(网络操作不插入标签表)
                    userResDA.InsertUserResurce(UserResModel);
                }
                else
                {
                    if (DoWorkAgrs != null)
                    {
                        DoWorkAgrs.Result = "Error";
                    }

                    LogHelper.Instance.Error("新建资源内上传文件成功之后上报数据失败:[" + returnResDatas?.Result + "]。");
                    return;
                }
            }
            else //断网要插入两张表
            {
                //先插入基础表
                userResDA.InsertUserResurce(UserResModel);
            }
            //打点上传
            TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
            {
                ActionId = "jx200066",
                Passive =UserResModel.ID,
                FromPos = mClassPath + ".SetResInfo",
                Params = "新建资源无分享"
            });

            //将文件拷贝到储存目录
            ThreadEx.Run(() => {
                // Runs on a background thread after the record is saved. The callback gets the new
                // ID and the content-type id, and CopyFileToReference then gets the model.
                if (UploadDataCallback != null)
                    UploadDataCallback(UserResModel.ID, mUserResModel.ExZynrlID);
                UtilityHelper.CopyFileToReference(UserResModel);
            });
        }
        /// <summary>
        /// 查找用户是否有对对应教材的资源操作
        /// </summary>
        /// <param name="strUserID">用户id</param>
        /// <returns></returns>
        public bool CheckUserIsCreated(string strUserID)
        {
            // True when the local table counts at least one resource created by the given user id.
            if (userResDA.GetUserResByCreatedID(strUserID) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 得到共享范围类型
        /// </summary>
        /// <returns></returns>
        private string GetShareRanngeType()
        {
            // School sharing wins over group sharing: both flags true gives "4", only the group
            // flag gives "3", and neither gives "0".
            string result = "0";
            if (ShareSameSchoolRes)
                result = "4";
            else if (ShareGroupRes)
                result = "3";
            return result;
        }
        #endregion
        /// <summary>
        /// Prefix for tracker FromPos values, such as mClassPath + ".SetResInfo".
        /// </summary>
        static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath(new[] { "lantevan", "sdk", "reader",  "ViewModel", "CreateResViewModel" });
    }
}
