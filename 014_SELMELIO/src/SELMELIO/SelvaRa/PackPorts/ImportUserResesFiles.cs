using SELMELIO.Configuration;
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using System.Collections.Generic;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 导入用户资源数据文件
    /// </summary>
    public class ImportUserResesFiles
    {
        TextbooksDataAccess mTbDAOper = new TextbooksDataAccess();
        UserResourceDataAccess mUserResDA = new UserResourceDataAccess();
        PackHelper mPackOper;

        string mUserId;

        public string SrcUserId
        {
            get { return mUserId; }
            set { mUserId = value; }
        }

        string mBookId;

        public string TextBookId
        {
            get { return mBookId; }
            set { mBookId = value; }
        }

        bool mbIsCancel = false;

        public bool IsCancel
        {
            get { return mbIsCancel; }
            set { mbIsCancel = value; }
        }

        string mTbName;

        public string TbName
        {
            get { return mTbName; }
            set { mTbName = value; }
        }

        /// <summary>
        /// 初始化 (Pack文件包导出时产生的json)
        /// </summary>
        /// <param name="bookStateJsonFile">教材状态JSON文件</param>
        /// <returns></returns>
        public bool InitData(string bookStateJsonFile)
        {
            mPackOper = new PackHelper(bookStateJsonFile);

            BookMarkModelList mdl = mPackOper.GetPackUserBookMarkInfo();
            if (mdl == null)
                return false;
            this.SrcUserId = mdl.UserId;
            this.TextBookId = mdl.BookID;
            this.TbName = mdl.BookName;

            return true;
        }

        public UserResourceModelList GetPackUserResourcesInfo(string jsonFullName)
        {
            return mPackOper.GetPackUserReses(jsonFullName);
        }

        public BookMarkModelList GetPackUserBookMarkInfo(string jsonFullName)
        {
            return mPackOper.GetPackUserBookMarkInfo(jsonFullName);
        }

        public List<UserResourceModel> GetExistUserResources(UserResourceModelList lstPackUserReses)
        {
            return mUserResDA.GetExistUserResources(lstPackUserReses);
        }

        /// <summary>
        /// 1.7版新加的获取翻卡数据的文件夹
        /// </summary>
        /// <param name="parentPath">父目录</param>
        /// <returns></returns>
        public List<string> GetPageFdfFiles(string parentPath)
        {
            return mPackOper.GetPageFDFFilesPath(parentPath);
        }
    }
}
