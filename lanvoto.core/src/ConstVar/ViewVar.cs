using System.Configuration;

namespace lanvoto.core.ConstVar
{
    /// <summary>阅读器页面与服务的服务器地址(appSettings，默认http://127.0.0.1/)</summary>
    public static class ViewVar
    {
        /// <summary>资源服务器(appSettings "lanvoto.ResSerBaseURL")，作为Referer发给其页面</summary>
        public static string ResSerBaseURL { get; set; } = ConfigurationManager.AppSettings["lanvoto.ResSerBaseURL"] ?? "http://127.0.0.1/";

        /// <summary>资源服务器的工作区页面</summary>
        public static string ResBaseWorkspaceURL
        {
            get { return ResSerBaseURL.TrimEnd('/') + "/workspace/"; }
        }

        /// <summary>章节信息服务(appSettings "lanvoto.CasBaseURL")</summary>
        public static string CasBaseURL { get; set; } = ConfigurationManager.AppSettings["lanvoto.CasBaseURL"] ?? "http://127.0.0.1/";
    }
}
