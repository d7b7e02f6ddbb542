using SELMELIO.SelvaRa.Common;

namespace lanvoto.utility
{
    /// <summary>
    /// Web API 路径 (相对于 ConfigHelper.WebServerUrl; 审核服务地址取 Config.xml 的 AuditHost, 缺省为 WebServerUrl)
    /// </summary>
    public static class WebApiConstants
    {
        /// <summary>
        /// 访问协议 (http:// 或 https://), 由启动程序按配置设置
        /// </summary>
        public static string HTTPMODE = "http://";

        public static string AuditHost
        {
            get { return ConfigHelper.GetConfigKeyValue("AuditHost") ?? ConfigHelper.WebServerUrl; }
        }

        public static string CHINESE_CHAR_CARD_URL
        {
            get { return ConfigHelper.WebServerUrl + "tools/charcard/index.html"; }
        }

        public const string UPLOAD_FILE_URL = "file/upload.json";
        public const string LOGIN_URL = "auth/login.json";
        public const string SAVE_RESOURCE_URL = "resource/user/save.json";
        public const string LIST_RESOURCE_URL = "resource/user/list.json";
        public const string DELETE_RESOURCE_URL = "resource/user/delete.json";
        public const string COPY_RESOURCE_URL = "resource/user/copy.json";
        public const string SubAuditResult = "review/page/result.json";
        public const string SubQuestionUrl = "review/page/question.json";
        public const string REVIEW_LOG_LIST = "review/log/list.json";
        public const string REVIEW_ALL_PAGE_PASS = "review/page/passAll.json";
        public const string REVIEW_TEXTBOOK_INFO = "review/textbook/info.json";
        public const string GET_TEXTBOOK_SIDEBAR_AUDIT_STATE = "review/textbook/sidebarState.json";
        public const string AUDIT_TEXTBOOK_OVERVIEW = "review/textbook/overview.json";
        public const string GET_CONSTANT_URL = "constant/list.json";
        public const string GET_DEVICE_LIST_URL = "device/list.json";
        public const string CLEAR_ONLINE_CONFIG_URL = "device/clearConfig.json";
    }
}
