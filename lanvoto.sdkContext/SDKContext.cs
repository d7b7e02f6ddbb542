using System;
using System.Collections.Generic;
using System.Linq;
using lanvoto.models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;

namespace lanvoto.sdkContext
{
    /// <summary>
    /// The textbook SDK as the plug-in sees it: one object that keeps the SDK server, the client and the signed-in
    /// user, signs in and lists textbooks on the SDK server (014 HttpHelper), reads the user's shelf from the local
    /// database, and hands downloads, export/import (SDKContext.Transfer.cs) and the reader (SDKContext.Reader.cs) on.
    /// </summary>
    public partial class SDKContext
    {
        // SDK server calls, relative to the server given to Init (e.g. {host}jxw-sdk-web/saas)
        private const string AccessTokenApi = "auth/accessToken.json";
        private const string TextbookListApi = "textbook/list.json";
        private const string ActiveTextbookApi = "textbook/active.json";
        private const string TokenInvalidCode = "401";

        private readonly TransferTextBookDataAccess mTransferTbDA = new TransferTextBookDataAccess();
        private string mServer;
        private string mClientId;
        private string mVersion;
        private AccessTokenModel mToken;
        private string mUserId;
        private DelBookFinish mDelBookFinishCallBack;

        public static SDKContext Instance { get; } = new SDKContext();

        /// <summary>Raised when the SDK server answers that the access token is no longer valid (the user is signed out).</summary>
        public event EventHandler WhenTokenInvalidHandler;

        /// <summary>Sets the SDK server and the client; false when either is missing.</summary>
        /// <param name="isLessThanWin10">whether the system is older than Windows 10 (the reader window checks this itself)</param>
        public bool Init(string server, string clientId, bool isLessThanWin10, string version)
        {
            if (string.IsNullOrWhiteSpace(server) || string.IsNullOrWhiteSpace(clientId))
            {
                LogHelper.Instance.Error("SDK初始化失败：服务器地址或客户端ID为空");
                return false;
            }
            mServer = server.EndsWith("/") ? server : server + "/";
            mClientId = clientId;
            mVersion = version;
            return true;
        }

        /// <summary>Changes the client; the user signed in for the old client is signed out.</summary>
        public void ReInit(string clientId)
        {
            Logout();
            mClientId = clientId;
        }

        /// <summary>Signs in with the authorisation code the client's server issued for the user: 0 on success,
        /// -1 when Init was not called or an argument is missing, 1 when the server does not answer, 2 when it refuses.</summary>
        public int Login(string code, string userId)
        {
            if (mServer == null || string.IsNullOrEmpty(code) || string.IsNullOrEmpty(userId))
                return -1;
            string json = HttpHelper.HttpPost(mServer + AccessTokenApi, new Dictionary<string, string>
            {
                { "client_id", mClientId },
                { "code", code },
                { "user_id", userId },
                { "version", mVersion ?? "" }
            });
            if (string.IsNullOrEmpty(json))
                return 1;
            LoginResultModel result = null;
            try
            {
                result = JsonConvert.DeserializeObject<LoginResultModel>(json);
            }
            catch (JsonException ex)
            {
                LogHelper.Instance.Error("登录应答无法解析：" + ex.Message);
            }
            AccessTokenModel token = result?.Data?.AccToken;
            if (token == null || string.IsNullOrEmpty(token.Token))
            {
                LogHelper.Instance.Error(string.Format("登录失败.[{0},{1}]", result?.Code, result?.Message));
                return 2;
            }
            mToken = token;
            mUserId = userId;
            SELMELIO.Common.AppGlobal.CurrUserId = userId;
            return 0;
        }

        /// <summary>Signs the user out: transfers stop, the token is dropped.</summary>
        public void Logout()
        {
            StopTransfers();
            mToken = null;
            mUserId = null;
            SELMELIO.Common.AppGlobal.CurrUserId = null;
        }

        /// <summary>Ends the SDK: signs out and closes the local database.</summary>
        public void Dispose()
        {
            Logout();
            SELMELIO.LocalDB.SQLiteHelper.Close();
        }

        /// <summary>The textbooks the server offers the user (school stage, subject, publisher, key word, page),
        /// as the server's JSON ({errno, errmsg, data: {total, page, list}}); empty when nobody is signed in or the server fails.</summary>
        public string GetTextbookList(string xd, string xk, string ly, string keyword, int pageNum, int pageSize, int type, string orderBy = "")
        {
            return PostSigned(TextbookListApi, new Dictionary<string, string>
            {
                { "xd", xd ?? "" },
                { "xk", xk ?? "" },
                { "ly", ly ?? "" },
                { "keyword", keyword ?? "" },
                { "page", pageNum.ToString() },
                { "size", pageSize.ToString() },
                { "type", type.ToString() },
                { "order_by", orderBy ?? "" }
            });
        }

        /// <summary>The signed-in user's textbooks on this computer (downloaded or being downloaded).</summary>
        public List<TransferTextbookModel> GetLocalMyTextbookList()
        {
            if (mUserId == null)
                return new List<TransferTextbookModel>();
            return mTransferTbDA.GetMyTextBooks().Where(t => t.UserID == mUserId).ToList();
        }

        /// <summary>Activates a textbook for the user with an activation code; msg holds the server's answer.</summary>
        public bool ActiveTextbook(string tbId, string code, out string msg)
        {
            msg = "";
            if (mToken == null)
            {
                msg = "激活失败：未登录";
                return false;
            }
            string json = PostSigned(ActiveTextbookApi, new Dictionary<string, string> { { "tb_id", tbId }, { "active_code", code } });
            if (string.IsNullOrEmpty(json))
            {
                msg = "激活失败：服务器无应答";
                return false;
            }
            try
            {
                JObject answer = JObject.Parse(json);
                msg = (string)answer["errmsg"] ?? "";
                return (string)answer["errno"] == "0";
            }
            catch (JsonException)
            {
                msg = "激活失败：服务器应答无法解析";
                return false;
            }
        }

        /// <summary>Removes the user's textbook from this computer (stops its download first); false when it is not there.</summary>
        public bool DeleteTextBook(string id)
        {
            TransferTextbookModel book = GetLocalMyTextbookList().FirstOrDefault(t => t.ID == id);
            if (book == null)
                return false;
            StopTransfer(book);
            mTransferTbDA.DelTB(book.TBId ?? id);
            mTransferTbDA.DelTextbook(book.TextBookId ?? id);
            mDelBookFinishCallBack?.Invoke(book);
            return true;
        }

        public void SetDelBookFinishCallBack(DelBookFinish callBack)
        {
            mDelBookFinishCallBack = callBack;
        }

        /// <summary>Posts to the SDK server with the client, user and token; raises WhenTokenInvalidHandler when the token is refused.</summary>
        private string PostSigned(string api, Dictionary<string, string> parameters)
        {
            if (mServer == null || mToken == null)
                return "";
            parameters["client_id"] = mClientId;
            parameters["user_id"] = mUserId;
            parameters["access_token"] = mToken.Token;
            string json = HttpHelper.HttpPost(mServer + api, parameters);
            if (json.Contains(TokenInvalidCode) && IsTokenInvalid(json))
            {
                mToken = null;
                WhenTokenInvalidHandler?.Invoke(this, EventArgs.Empty);
                return "";
            }
            return json;
        }

        private static bool IsTokenInvalid(string json)
        {
            try
            {
                JObject answer = JObject.Parse(json);
                return (string)answer["errno"] == TokenInvalidCode || (string)answer["statusCode"] == TokenInvalidCode;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>Stops every transfer of the user (SDKContext.Transfer.cs).</summary>
        partial void StopTransfers();

        /// <summary>Cancels the textbook's download (SDKContext.Transfer.cs).</summary>
        partial void StopTransfer(TransferTextbookModel book);
    }
}
