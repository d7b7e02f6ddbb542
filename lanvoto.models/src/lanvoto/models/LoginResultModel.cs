/*
 * Describes the shape of a login reply. LoginResultModel extends SdkResultModel with a Data object
 * read from the "dataMap" key. That LoginDataModel carries the access token from "access_token"
 * and the user record from "user_bean".
 */
using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// 登录结果实体类数据解析实体类
    /// </summary>
    public class LoginResultModel:SdkResultModel
    {
        #region LoginResultModel实体字段定义
        private LoginDataModel mData;
        #endregion
        #region LoginResultModel实体属性方法定义
        /// <summary>
        /// 具体信息
        /// </summary>
        [JsonProperty("dataMap")]
        public LoginDataModel Data
        {
            get { return mData; }
            set { mData = value; }
        }
        #endregion
    }
    /// <summary>
    /// 登录提示信息实体类数据解析实体类
    /// </summary>
    public class LoginDataModel
    {
        #region LoginDataModel实体字段定义
        /// <summary>
        /// UserModel is written fully qualified because this file imports no SELMELIO namespace; if
        /// "user_bean" or "access_token" is absent, Json.NET leaves the property null, so callers
        /// should check before use.
        /// </summary>
        private SELMELIO.Models.UserModel mUser;
        private AccessTokenModel mAccToken;
        #endregion
        #region LoginDataModel实体属性方法定义
        /// <summary>
        /// 用户验证令牌
        /// </summary>
        [JsonProperty("access_token")]
        public AccessTokenModel AccToken
        {
            get { return mAccToken; }
            set { mAccToken = value; }
        }
        /// <summary>
        /// 具体信息
        /// </summary>
        [JsonProperty("user_bean")]
        public SELMELIO.Models.UserModel User
        {
            get { return mUser; }
            set { mUser = value; }
        }
        #endregion
    }
}
