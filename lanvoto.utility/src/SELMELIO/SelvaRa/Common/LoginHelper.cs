/*
 * Exchanges a login credential for an access token and records who is logged in, in state shared
 * across the program. RequestLogin posts the credential to the configured web server, deserializes
 * the reply, and stores any non-empty token in the static HttpHelper.AccessToken. GetLoginInfo
 * calls it with the client id from the CommonParamter singleton. When the reply's token matches
 * the one HttpHelper now holds, GetLoginInfo copies the token and user id into that singleton.
 */
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.Utilities;
using lanvoto.models;
using System.Collections.Generic;
using Newtonsoft.Json;
using SELMELIO.SelvaRa.Paramter;

namespace SELMELIO.SelvaRa.Common
{
    public class LoginHelper
    {
        private JsonHelper mJsonOperate;
        private DevicesDataAccess mDevDbOper;
        private UserDataAccess mUserDataOper;
        private DownloadUuserPhotoHelper mDownloadUuserPhoto;
        private TextBookInfoDataAccess bookInfoDA;

        public SetUserPhoto SetUserPhotoCallBack { get; set; }

        /// <summary>
        /// 保存加密文件
        /// </summary>
        /// <param name="srcFile"></param>
        /// <param name="destFile"></param>
        /// <param name="content"></param>
        public void SaveEncryptFile(string srcFile, string destFile, string content)
        {
            if (string.IsNullOrEmpty(content))
                return;
        }

        /// <summary>
        /// 登录信息
        /// </summary>
        /// <param name="username"></param>
        /// <param name="pwd"></param>
        /// <param name="isAutoLogin"></param>
        public void SaveLoginInfo(string username, string pwd, bool isAutoLogin)
        {
        }

        public void DeleteLoginFile()
        {
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileFullName"></param>
        public void DeleteFile(string fileFullName)
        {
        }

        /// <summary>
        /// 保存登录返回信息到本地
        /// </summary>
        /// <param name="resultJson"></param>
        public void SaveLoginResultInfo(string resultJson)
        {
        }

        /// <summary>
        /// 保存登录返回信息到本地
        /// </summary>
        /// <param name="resultJson"></param>
        public void SaveLoginResultInfo(UserModel usermodel)
        {
        }

        /// <summary>
        /// 从本地存储获取用户登录信息
        /// </summary>
        /// <returns></returns>
        public List<string> GetLoginInfoFromLocal()
        {
            return null;
        }

        public string GetDecryptFileContent(string srcFile, string destFile)
        {
            return null;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="code">CODE登录凭证</param>
        /// <param name="ticket"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public LoginResultModel GetLoginInfo(string code, string ticket,string userId)
        {
            // The client id is read from the shared parameters, so it must be set before login is
            // attempted.
            var result = RequestLogin(code, ticket, userId, CommonParamter.Instance.ClientId);
            // 登录成功: 记下 token 与用户
            if (HttpHelper.AccessToken != null && result?.Data?.AccToken?.Token == HttpHelper.AccessToken)
            {
                // The match holds only when RequestLogin has just stored this reply's token. A
                // reply without a token compares null with the held token and fails, so the shared
                // parameters keep their earlier values.
                CommonParamter.Instance.AccToken = result.Data.AccToken;
                // The server's user id takes precedence; if it is null, the id passed in is used.
                // For example, a null UserId with userId "u1" records "u1".
                CommonParamter.Instance.LoginUserId = result.Data.AccToken.UserId ?? userId;
                // After login, the current user starts out as the logged-in user.
                CommonParamter.Instance.CurrentUserId = CommonParamter.Instance.LoginUserId;
            }
            // The reply is returned even when the login did not succeed. It is null when the
            // server sent nothing.
            return result;
        }

        /// <summary>
        /// 用登录凭证换取 token (POST WebServerUrl + LOGIN_URL); 成功 (返回了 token) 时之后的请求都带上它
        /// </summary>
        public static LoginResultModel RequestLogin(string code, string ticket, string userId, string clientId)
        {
            // Null arguments are sent as empty strings, so the form always carries all four keys.
            var paramDict = new Dictionary<string, string>
            {
                { "code", code ?? "" },
                { "ticket", ticket ?? "" },
                { "user_id", userId ?? "" },
                { "client_id", clientId ?? "" }
            };
            // Trimming the trailing slash lets the server URL be configured with or without one
            // and still be joined to the path by a single slash.
            string json = HttpHelper.HttpPost(ConfigHelper.WebServerUrl.TrimEnd('/') + "/" + lanvoto.utility.WebApiConstants.LOGIN_URL, paramDict, SdkConstant.DefaultTimeout);
            // An empty reply yields null without parsing; callers must check for it.
            if (string.IsNullOrEmpty(json)) return null;
            var result = JsonConvert.DeserializeObject<LoginResultModel>(json);
            // Only a non-empty token replaces the stored one. Otherwise the previous token stays
            // in use for later requests.
            if (!string.IsNullOrEmpty(result?.Data?.AccToken?.Token))
            {
                HttpHelper.AccessToken = result.Data.AccToken.Token;
            }
            return result;
        }

        public void SetUserAuthorityInfo(UserModel userMdl)
        {
        }

        public List<string> GetUserAuthoritylst(string data, int constId)
        {
            return null;
        }

        /// <summary>
        /// 获取用户
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<string> GetAuthorityBooklst(string data)
        {
            return null;
        }

        private List<string> GetLstBookid()
        {
            return null;
        }
    }
}
