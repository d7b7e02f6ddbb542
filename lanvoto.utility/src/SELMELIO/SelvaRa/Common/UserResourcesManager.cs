using System;
using System.Collections.Generic;
using System.Windows;
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Windows;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 自有资源管理处理类
    /// </summary>
    public class UserResourcesManager
    {
        #region 定义

        /// <summary>
        /// 定义转换公用类处理变量
        /// </summary>
        private DownloadHelper downloadhelper;

        /// <summary>
        /// 用户资源业务逻辑对象
        /// </summary>
        UserResourceDataAccess mUserResDAOper;

        /// <summary>
        /// Json对象
        /// </summary>
        JsonHelper mJsonOper;

        /// <summary>
        /// 资源上传助手
        /// </summary>
        private static UpLoadHelper mUpload;

        /// <summary>
        /// 加密对象
        /// </summary>
        EncryptorHelper mEncryOper;

        /// <summary>
        /// 加密对象
        /// </summary>
        Md5Helper md5;
        #endregion

        #region 全局定义

        /// <summary>
        /// 类路径，用于数据分析打点
        /// </summary>
        private static readonly string mClassPath;

        /// <summary>
        /// 转成云资源后 下载的回调处理
        /// </summary>
        private Action<string, string> pd;

        /// <summary>
        /// 用户资源下载助手
        /// </summary>
        public DownloadHelper CenterDownloadUserRes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 下载云资源结束时的回调处理
        /// </summary>
        public Action<string, string> DownloadCloudResFinishCallback
        {
            get
            {
                return null;
            }

            set
            {
            }
        }
        #endregion

        #region 单件对象

        /// <summary>
        /// 当前唯一的实例对象
        /// </summary>
        private static UserResourcesManager uniqueInstance = null;

        /// <summary>
        /// 同步锁
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// 单实例化对象
        /// </summary>
        public static UserResourcesManager Instance
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private UserResourcesManager()
        {
        }

        #endregion

        #region 构造及析构

        /// <summary>
        /// 静态构造
        /// </summary>
        static UserResourcesManager()
        {
            mClassPath = SELMELIO.DataAnalytics.Bootstrap.TrackerUtils.GetClassOrMethodFullPath("SELMELIO.SelvaRa.CloudRes", "UserResourcesManager");

            mUpload = new UpLoadHelper();
        }

        #endregion

        #region 业务处理
        public System.Tuple<bool, string, string, DeviceFlags> GetUserResInfo(UserResourceModel userResMdl, string userId)
        {
            return null;
        }

        /// <summary>
        /// 下载订订户资源
        /// </summary>
        public void DownloadSubscriberUserRes()
        {
        }

        private UserResourceModel CreateNewUserResByUserRes(UserResourceModel userRes, bool IsCopyFile = false, bool IsClearPosInfo = false, bool IsCreateNewId = true)
        {
            return null;
        }

        public string SaveNewUserRes(UserResourceModel userRes, bool IsCopyFile, bool IsClearPosInfo, bool IsCreateNewId)
        {
            return null;
        }


        /// <summary>
        /// 获取可拖动到的本地自有资源的名称
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="bookId"></param>
        /// <param name="userResTitle"></param>
        /// <returns></returns>
        public string GetDragLocalUserResourceTitle(string userId, string bookId, string userResTitle)
        {
            return null;
        }

        /// <summary>
        /// 获取资源库一定前缀名称的资源最大编号
        /// </summary>
        /// <param name="splitResTitle">资源前缀名称</param>
        /// <returns>编号数值</returns>
        private int GetUserResourceMaxNum(string splitResTitle, UserResourceModelList lstUserRes)
        {
            return 0;
        }

        /// <summary>
        /// 新方法直接读取资源库中的资源
        /// </summary>
        /// <param name="isOnline">是否在线资源</param>
        /// <param name="strUserID">所属用户ID</param>
        /// <param name="strBookid">所属教材ID</param>
        /// <param name="isContainsLocalNoteRes">本地是否是否包含笔记资源</param>
        /// <returns></returns>
        public List<UserResourceModel> GetUserResList(bool isOnline, string strUserID, string strBookid, bool isContainsLocalNoteRes)
        {
            return null;
        }
        
        /// <summary>
        /// 从资源中心下载用户资源
        /// </summary>
        /// <param name="userResMdl">待下载的用户资源</param>
        /// <param name="owner">父窗口</param>
        public void DownloadUserResFromResCenter(UserResourceModel userResMdl, Window owner = null)
        {
        }

        /// <summary>
        /// 从资源中心下载用户资源完成后时的回调
        /// </summary>
        /// <param name="tranfilemodel"></param>
        private void DownloadUserResFromCenterResFinish(TransferFileModel tranfilemodel)
        {
        }

        /// <summary>
        /// 下载用户资源
        /// </summary>
        /// <param name="downloadRes">下载用户资源</param>
        public bool DownloadUserRes(UserResourceModel downloadRes)
        {
                return true;
        }

        /// <summary>
        /// 提供给第三方 组合的唯一用户自有资源名称
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="resTitle"></param>
        /// <returns></returns>
        public string GetResNewTitle(string userId, string resTitle)
        {
            return null;
        }

        /// <summary>
        /// 通过ID获取云资源的用户资源
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UserResourceModel GetCloudIUserRes(string id)
        {
            return null;
        }

        /// <summary>
        /// 更新服务器用户资源信息
        /// </summary>
        /// <param name="userResModel"></param>
        /// <returns></returns>
        public bool UpdSvrUserData(UserResourceModel userResModel)
        {
            return true;
        }

        /// <summary>
        /// 本地云资源转换成用户资源
        /// </summary>
        /// <param name="cloudRes"></param>
        /// <returns></returns>
        public UserResourceModel CloudResToUserRes(ResourcesModel cloudRes)
        {
            return null;
        }

        /// <summary>
        /// 上传用户资源文件
        /// </summary>
        /// <param name="userResourceModel"></param>
        /// <returns></returns>
        public bool UploadUserFile(UserResourceModel userResourceModel)
        {
            return true;
        }

        #endregion
    }
}
