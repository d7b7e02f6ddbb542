using SELMELIO.Models;
using System.Collections.Generic;

namespace SELMELIO.SelvaRa.Paramter
{
    /// <summary>
    /// 教科书打开画面调用参数（open01.pdf）
    /// </summary>
    public class OpenPdfParamter
    {

        /// <summary>
        /// 0：过期更新 1:未订阅更新 ,2:缺陷更新
        /// </summary>
        private int mOpenFlg;

        /// <summary>
        /// 双页true,单页false
        /// </summary>
        private bool mIsDoubleSheet;



        /// <summary>
        /// 教材ID
        /// </summary>
        public string TextBookID { get; set; }

        /// <summary>
        /// 0：有效教材打开 1:不期教材打开
        /// </summary>
        public int OpenFlg
        {
            get { return mOpenFlg; }
            set { mOpenFlg = value; }
        }

        /// <summary>
        /// true:双画面，false:单页
        /// </summary>
        public bool IsDoubleSheet
        {
            get { return mIsDoubleSheet; }
            set { mIsDoubleSheet = value; }
        }

        /// <summary>
        /// 登录用户ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 初始化画面页码
        /// </summary>
        public int InitPageNum { get; set; }

        /// <summary>
        /// 初始化我的资源
        /// </summary>
        public List<UserResourceModel> UserResList { get; set; }

        /// <summary>
        /// 无教材权限的订阅flg
        /// </summary>
        public bool IsSubscibe { get; set; }
    }
}
