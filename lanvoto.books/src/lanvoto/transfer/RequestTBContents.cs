using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Models;
using lanvoto.models;
using lanvoto.urlManager;

namespace lanvoto.urlManager
{
    /// <summary>请求教材内容的地址：服务器地址设置，美国区为ECS主机(appSettings "EcsHostname")</summary>
    public static class DownloadUrlManager
    {
        public enum Region
        {
            China,
            USA
        }

        public static Region SupportedRegion { get; set; } = Region.China;

        public static string EcsHostname { get; set; } = ConfigurationManager.AppSettings["EcsHostname"];
    }

    public class ManagerURLData
    {
        public string Hostname { get; set; }

        public string Session_id { get; set; }
    }

    public static class DownMethodUtil
    {
        /// <summary>登录用户的会话(访问令牌)</summary>
        public static string GetSessionId()
        {
            return HttpHelper.AccessToken ?? string.Empty;
        }

        /// <summary>扫描页资源的页码(在书中的顺序)</summary>
        public static int GetResourcesPageNumber(ResourcesModel res)
        {
            return res.IORDER;
        }

        /// <summary>页类型(如"p12")末尾的数字，没有时为0</summary>
        public static int GetResourcesPageType(string pageType)
        {
            string digits = new string((pageType ?? string.Empty).Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            int value;
            return int.TryParse(digits, out value) ? value : 0;
        }
    }
}

namespace lanvoto.models
{
    public static class ResourcesTypeCategory
    {
        /// <summary>扫描页的资源类型</summary>
        public const string TRESSCAN = "TRESSCAN";
    }
}

namespace lanvoto.transfer
{
    /// <summary>
    /// 向服务器请求教材的信息、章节或资源：
    /// GET &lt;host&gt;textbook/xml/{info|chapters|resources}?tbid=..&amp;session_id=..，返回XML(见TransUtils)
    /// </summary>
    public static class RequestTBContents
    {
        public static string GetTextbookXMLResult(object owner, string key, ManagerURLData urlData, string tbId)
        {
            return Get("info", urlData, tbId);
        }

        public static string GetTextbookChapterXMLResult(object owner, string key, ManagerURLData urlData, string tbId)
        {
            return Get("chapters", urlData, tbId);
        }

        public static string GetTextbookResourceXMLResult(object owner, string key, ManagerURLData urlData, string tbId)
        {
            return Get("resources", urlData, tbId);
        }

        private static string Get(string kind, ManagerURLData urlData, string tbId)
        {
            string host = string.IsNullOrEmpty(urlData.Hostname) ? ConfigHelper.WebServerUrl : urlData.Hostname.TrimEnd('/') + "/";
            return HttpHelper.HttpGet(host + "textbook/xml/" + kind + "?tbid=" + Uri.EscapeDataString(tbId ?? "")
                + "&session_id=" + Uri.EscapeDataString(urlData.Session_id ?? ""));
        }
    }
}

namespace SELMELIO.SelvaRa.Transfer
{
    /// <summary>服务器应答的代码与消息</summary>
    public class DialogResultInfo
    {
        public string Code { get; set; }

        public string Message { get; set; }
    }

    public static class TransUtils
    {
        public static class DeserializeXMLBase64
        {
            /// <summary>
            /// 读取&lt;result code=".." msg=".."&gt;TextBookDownloadResult的JSON的Base64&lt;/result&gt;；
            /// 应答为空或code不为0时返回空结果
            /// </summary>
            public static TextBookDownloadResult DeserializeTextbookDownloadInfoFromResult(string content, out DialogResultInfo info)
            {
                info = new DialogResultInfo();
                var result = new TextBookDownloadResult();
                if (string.IsNullOrWhiteSpace(content))
                {
                    return result;
                }
                var root = XElement.Parse(content);
                info.Code = (string)root.Attribute("code");
                info.Message = (string)root.Attribute("msg");
                if (info.Code != "0" || string.IsNullOrWhiteSpace(root.Value))
                {
                    return result;
                }
                return JsonConvert.DeserializeObject<TextBookDownloadResult>(Encoding.UTF8.GetString(Convert.FromBase64String(root.Value.Trim()))) ?? result;
            }
        }
    }
}
