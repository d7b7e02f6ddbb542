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
    /// 插件使用的教材 SDK：保存 SDK 服务器、客户端和登录用户，在 SDK 服务器上登录和查询教材（lanvoto.utility HttpHelper），
    /// 从本地数据库读取用户书架，并转交下载、导出导入（SDKContext.Transfer.cs）和阅读器（SDKContext.Reader.cs）
    /// </summary>
    public partial class SDKContext
    {
        // SDK 服务器接口，相对于 Init 传入的服务器（如 {host}jxw-sdk-web/saas）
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

        /// <summary>SDK 服务器应答访问令牌失效时触发（用户已退出登录）</summary>
        public event EventHandler WhenTokenInvalidHandler;

        /// <summary>设置 SDK 服务器和客户端；缺少任一项时返回 false</summary>
        /// <param name="isLessThanWin10">系统是否低于 Windows 10（阅读器窗口自行判断）</param>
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

        /// <summary>更换客户端；原客户端的登录用户退出登录</summary>
        public void ReInit(string clientId)
        {
            Logout();
            mClientId = clientId;
        }

        /// <summary>用客户端服务器为用户签发的授权码登录：0 成功，-1 未调用 Init 或缺少参数，
        /// 1 服务器无应答，2 服务器拒绝</summary>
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

        /// <summary>退出登录：停止传输，丢弃令牌</summary>
        public void Logout()
        {
            StopTransfers();
            mToken = null;
            mUserId = null;
            SELMELIO.Common.AppGlobal.CurrUserId = null;
        }

        /// <summary>结束 SDK：退出登录并关闭本地数据库</summary>
        public void Dispose()
        {
            Logout();
            SELMELIO.LocalDB.SQLiteHelper.Close();
        }

        /// <summary>服务器为用户提供的教材（学段、学科、出版社、关键字、分页），即服务器的 JSON
        /// （{errno, errmsg, data: {total, page, list}}）；未登录或服务器出错时为空</summary>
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

        /// <summary>当前用户在本机的教材（已下载或正在下载）</summary>
        public List<TransferTextbookModel> GetLocalMyTextbookList()
        {
            if (mUserId == null)
                return new List<TransferTextbookModel>();
            return mTransferTbDA.GetMyTextBooks().Where(t => t.UserID == mUserId).ToList();
        }

        /// <summary>用激活码为用户激活教材；msg 为服务器的应答</summary>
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

        /// <summary>从本机删除用户的教材（先停止其下载）；教材不存在时返回 false</summary>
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

        /// <summary>带客户端、用户和令牌向 SDK 服务器发送 POST；令牌被拒时触发 WhenTokenInvalidHandler</summary>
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

        /// <summary>停止用户的所有传输（SDKContext.Transfer.cs）</summary>
        partial void StopTransfers();

        /// <summary>取消教材的下载（SDKContext.Transfer.cs）</summary>
        partial void StopTransfer(TransferTextbookModel book);
    }
}
