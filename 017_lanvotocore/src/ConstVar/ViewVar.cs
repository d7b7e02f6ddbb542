using System.Configuration;

namespace lanvoto.core.ConstVar
{
    /// <summary>Server addresses of the reader's pages and services (appSettings, default http://127.0.0.1/).</summary>
    public static class ViewVar
    {
        /// <summary>Resource server (appSettings "lanvoto.ResSerBaseURL"); sent as Referer to its pages.</summary>
        public static string ResSerBaseURL { get; set; } = ConfigurationManager.AppSettings["lanvoto.ResSerBaseURL"] ?? "http://127.0.0.1/";

        /// <summary>Workspace pages of the resource server.</summary>
        public static string ResBaseWorkspaceURL
        {
            get { return ResSerBaseURL.TrimEnd('/') + "/workspace/"; }
        }

        /// <summary>Chapter info service (appSettings "lanvoto.CasBaseURL").</summary>
        public static string CasBaseURL { get; set; } = ConfigurationManager.AppSettings["lanvoto.CasBaseURL"] ?? "http://127.0.0.1/";
    }
}
