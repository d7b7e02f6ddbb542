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
    /// <summary>Where the textbook contents are asked for: the server address setting, or the ECS host (appSettings "EcsHostname") in the USA region.</summary>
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
        /// <summary>The session of the signed-in user (the access token).</summary>
        public static string GetSessionId()
        {
            return HttpHelper.AccessToken ?? string.Empty;
        }

        /// <summary>Page number of a scanned page resource (its order in the book).</summary>
        public static int GetResourcesPageNumber(ResourcesModel res)
        {
            return res.IORDER;
        }

        /// <summary>The number at the end of a page type such as "p12"; 0 when there is none.</summary>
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
        /// <summary>Resource type of a scanned page.</summary>
        public const string TRESSCAN = "TRESSCAN";
    }
}

namespace lanvoto.transfer
{
    /// <summary>
    /// Asks the server for a textbook's information, chapters or resources:
    /// GET &lt;host&gt;textbook/xml/{info|chapters|resources}?tbid=..&amp;session_id=..; the answer is XML (see TransUtils).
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
    /// <summary>Code and message of a server answer.</summary>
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
            /// Reads &lt;result code=".." msg=".."&gt;Base64 of the JSON of a TextBookDownloadResult&lt;/result&gt;;
            /// an empty result when the answer is empty or code is not 0.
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
