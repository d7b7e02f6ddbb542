/*
 * Keeps the app version strings and, as static state, the server address taken from the login
 * address (SetLoginUrl, called by the app start).
 * 设置之前 GetLoginUrl 以 BaseAddress 为准
 */
using System;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
     public class AppVersion
    {
        public static string VERSION_CODE = "1.4.0.1";
        public static string VERSION_CODE_NAME = "1.4.0.1";
        public static string BaseAddress { get; private set; } = "http://school.teachportal.example/";

        private static string LoginUrl { get; set; }
        private static bool IsFullUrl { get; set; }

        /// <summary>
        /// 服务器类型：0.通用/测试环境；1~3.按登录地址区分的服务器
        /// </summary>
        public static int ServerType { get; set; }
        public static string GetLoginUrl()
        {
            if (IsFullUrl)
                return LoginUrl;
            string end = "zjyzwebmain/#/login?from=pc";
            if ((LoginUrl ?? BaseAddress).ToLower().Contains("teachportal"))
                end = "#/login?from=pc";
            return BaseAddress + end;
        }

        public static string GetUpdateUrl()
        {
            return BaseAddress + "api/conf/api/v1/appVersion/portalpub/getAppVersion";
        }

        public static void SetLoginUrl(string loginUrl)
        {
            LoginUrl = loginUrl;
            var uri = new Uri(loginUrl);
            BaseAddress = uri.Scheme + "://" + uri.Authority + "/";
            IsFullUrl = loginUrl.Length > BaseAddress.Length;

            // The type is reset before the checks so a new address never keeps the old one, and
            // the first matching host wins.
            ServerType = 0;
            if (loginUrl.Contains("203.0.113.10"))
            {
                ServerType = 1;
            }
            else if (loginUrl.Contains("203.0.113.20"))
            {
                ServerType = 2;
            }
            else if (loginUrl.Contains("203.0.113.30"))
            {
                ServerType = 3;
            }
        }


        /// <summary>
        /// 兼容通用的输入方式
        /// </summary>
        /// <returns></returns>
        public static  string GetPageBaseUrl()
        {
            string url = string.Empty;

            if (BaseAddress.Contains("school.teachportal.example"))
            {
                url = BaseAddress;
            }
            else {
                url = $"{BaseAddress}zjyzwebmain/";
            }

            return url;


        }




    }
}
