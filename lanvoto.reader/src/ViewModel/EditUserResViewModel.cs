/*
 * Saves edits to an existing UserResourceModel supplied by the caller, who sets UserResModel,
 * binds type, format and share flags, checks CheckResInfo and calls SaveResInfo. Saving recomputes
 * size and MD5 from the local file. Online, it re-uploads the file only when the cloud copy is
 * missing or differs, posts the record, then updates the local row; offline, it only updates the
 * local row. Failures are reported through DoWorkAgrs.Result, and a background task refreshes the
 * reference copy only when the title changed.
 */
using System.Collections.Generic;
using Windows = System.Windows;
using System;
using System.ComponentModel;
using WinForm = System.Windows.Forms;

using SELMELIO.Models;
using SELMELIO.Data;
using SELMELIO.Utilities;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Logs;
using SELMELIO.Threading;

using SELMELIO.ZaldeNix;
using SELMELIO.SelvaRa.Common;
using lanvoto.utility.Paramter;
using lanvoto.utility;
using lanvoto.models;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.reader.ViewModel
{
    public class EditUserResViewModel : BaseModel
    {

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
                // Assigning null keeps the previous mInitTitle. SaveResInfo needs a non-null
                // model, because SetResInfo dereferences it without checks.
                if (value != null)
                {
                    mInitTitle = value.Title;
                }
                OnPropertyChanged(() => UserResModel);
            }
        }


        /// <summary>
        /// 测试权限
        /// </summary>
        private bool mNotShareRes = true;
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
        private bool mShareSameSchoolRes;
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
        /// Same contract as when creating: Result is set to "Error" only on failure and left alone
        /// on success.
        /// </summary>
        public DoWorkEventArgs DoWorkAgrs { get; set; }
        #region 私有成员变量

        private UserResourceDataAccess userResDA = new UserResourceDataAccess();

        /// <summary>
        /// Title as it was when the model was assigned; compared after saving to decide whether the
        /// reference copy is refreshed.
        /// </summary>
        private string mInitTitle = string.Empty;


        #endregion

        public bool IsChangedChapter { get; set; }
        public string OldChapterId { get; set; }
        public string OldChapterName { get; set; }
        #endregion
        #region 构造函数
        public EditUserResViewModel()
        {

        }


        #endregion
        #region 公开的方法



        /// <summary>
        /// 保存资源
        /// </summary>
        public void SaveResInfo(bool bInternetState)
        {
            SetResInfo(bInternetState);
        }

        #endregion
        #region 私有方法
        /// <summary>
        /// 保存资源
        /// </summary>
        private void SetResInfo(bool bInternetState)
        {

            if (this.SelectZylx != null)
            {
                mUserResModel.ExZynrlID = SelectZylx.Id;
                mUserResModel.ExZynrlName = SelectZylx.ShowText;
            }
            if (SelectZyFormat != null)
            {
                mUserResModel.Dzwjlx = SelectZyFormat.Id;
                mUserResModel.DzwjlxName = SelectZyFormat.ShowText;
            }
            mUserResModel.RangeType = GetShareRanngeType();

            //防止中途修改了资源，重新计算文件大小
            mUserResModel.FileSize = UtilityHelper.GetFileSize(PathHelper.GetConvertPath(UserResModel.FullPath));
            Md5Helper md5 = new Md5Helper();
            string md5New = md5.GetFileMd5Value(PathHelper.GetConvertPath(UserResModel.FullPath));
            if (mUserResModel.FileMd5 != md5New)
            {
                mUserResModel.FileMd5 = md5New;
                //需要重新生成h5页数
                mUserResModel.H5PageNum = 0;
                mUserResModel.OffineH5Staus = 0;
            }


            mUserResModel.Modifier = CommonParamter.Instance.LoginUserId;
            mUserResModel.ModifierName = CommonParamter.Instance.UserShowName;
            mUserResModel.ModifyTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            if (bInternetState)
            {
                //先判断md5值是否相同、相不相同重新上传文件
                UserResourceModel remoteRes = UserResourcesManager.Instance.GetCloudIUserRes(mUserResModel.ID);
                // The cloud record is looked up by ID, and the file is uploaded again only if that
                // record is absent or its MD5 differs, so metadata-only edits skip the transfer.
                if (remoteRes == null || remoteRes.FileMd5 != md5New)
                {
                    string sRemoteDir = PathHelper.GetServerSaveDir(UserResModel.FilePath);
                    string convertPath = PathHelper.GetConvertPath(UserResModel.FullPath);
                    if (!mUpload.UploadFile2(convertPath, sRemoteDir, "",null))
                    {
                        if (DoWorkAgrs != null)
                        {
                            DoWorkAgrs.Result = "Error";
                        }

                        LogHelper.Instance.Error("编辑资源上传文件失败。");
                        return;
                    }
                }
                //再上报数据
                JsonHelper jsonOper = new JsonHelper();
                // A clone carries State 100 to the server, so the local model's State changes only
                // after the server answers "110".
                UserResourceModel temp = UserResModel.Clone();
                temp.State = 100;  //100重新上传的状态新建作为状态100上传
                List<UserResourceModel> data = new List<UserResourceModel>() { temp };
                string postJson = jsonOper.ListToJson(data);
                Dictionary<string, string> postDic = new Dictionary<string, string>();
                postDic.Add("resList", postJson);
                string result = HttpHelper.HttpPost(ConfigHelper.WebServerUrl + WebApiConstants.SAVE_RESOURCE_URL, postDic, null, SecurityConst.SecurityKey);
                ReturnJsonUserResourcesModel returnResDatas = jsonOper.JsonsDeserialize<ReturnJsonUserResourcesModel>(result);
                // Any other answer, including an unparseable one, logs the result and returns
                // before the local row is updated.
                if (returnResDatas != null && returnResDatas.Result == "110")  //上报成功
                {
                    //修改资源posType
                    UserResModel.State = 100;
                    UserResModel.PosType = 3;
                    //上报成功插入本地数据表(网络操作不插入标签表)
                    userResDA.UpdateUserRes(UserResModel);
                }
                else
                {
                    LogHelper.Instance.Error("编辑资源上传文件成功，上传数据失败：[" + returnResDatas?.Result + "]。");
                    
                    if (DoWorkAgrs != null)
                    {
                        DoWorkAgrs.Result = "Error";
                    }
                    return;
                }
            }
            else //断网要插入两张表
            {
                //先插入基础表
                userResDA.UpdateUserRes(UserResModel);
            }

            //打点上传
            TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
            {
                ActionId = "jx200069",
                Passive =UserResModel.ID,
                FromPos = mClassPath + ".SetResInfo",
                Params  = "编辑资源分享范围:" + UserResModel.RangeType + ",群组id:" + UserResModel.GroupIds
            });

            //将文件拷贝到储存目录
            ThreadEx.Run(() => {
                // Runs in the background after saving; with the title unchanged, the reference
                // copy is left as it is.
                if (UserResModel.Title == mInitTitle)
                    return;
                UtilityHelper.CopyFileToReference(UserResModel);
            });
        }
        /// <summary>
        /// 判断资源信息是否符合保存条件
        /// </summary>
        /// <returns></returns>
        public string CheckResInfo()
        {
            // Only the title's characters are checked; the file, type, format and chapter are not
            // revalidated here.
            if (CommonHandle.CheckIsCoontainSpecialChar(mUserResModel.Title))
                return "资源名称不能包含特殊字符！";
            return string.Empty;
        }
        /// <summary>
        /// 得到共享范围类型
        /// </summary>
        /// <returns></returns>
        private string GetShareRanngeType()
        {
            // Same mapping as when creating: school "4" takes precedence over group "3", and
            // neither flag gives "0".
            string result = "0";

            if (ShareSameSchoolRes)
                result = "4";
            else if (ShareGroupRes)
                result = "3";
            return result;
        }

        #endregion

        #region 资源编辑未完成相关
        /// <summary>
        /// Used only by the online branch of SetResInfo.
        /// </summary>
        UpLoadHelper mUpload = new UpLoadHelper();
        #endregion
        /// <summary>
        /// Prefix for the tracker FromPos value.
        /// </summary>
        static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath(new[] { "lantevan", "sdk", "reader",  "ViewModel", "EditUserResViewModel" });
    }
}
