using System;
using SELMELIO.SelvaRa.Paramter;

namespace SELMELIO.SelvaRa.Common
{
    public partial class ExplorerHelper
    {
        /// <summary>
        /// 接口地址的协议头
        /// </summary>
        private static string GetHttpsOrHttp()
        {
            return SystemConfigModel.IsHttps ? "https://" : "http://";
        }

        /// <summary>
        /// 网页地址后附加的请求参数（当前用户）
        /// </summary>
        private static string GetRequestParameter(bool withUser)
        {
            return withUser ? "&userid=" + Uri.EscapeDataString(CommonParamter.Instance.CurrentUserId ?? string.Empty) : string.Empty;
        }
    }

    /// <summary>
    /// 接口服务地址设置（不含协议头）
    /// </summary>
    public static class SystemConfigModel
    {
        public static bool IsHttps { get; set; }

        public static string ApiUrl { get; set; } = "127.0.0.1";

        public static string TYSignUrl { get; set; } = "127.0.0.1";
    }

    /// <summary>
    /// 首页网址设置（以 // 开头，前面补 https:）
    /// </summary>
    public static class SysConfigModel
    {
        public static string IndexUrl { get; set; } = "//127.0.0.1/";
    }

    /// <summary>
    /// 阿里云上传地址请求的返回结果
    /// </summary>
    public class AliyunUrlResultModel
    {
        public string OssUrl { get; set; }

        public string OssUrlSecondary { get; set; }

        public string UrlInfo { get; set; }

        public string ErrorMessage { get; set; }
    }
}
