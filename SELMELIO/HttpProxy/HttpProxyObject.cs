using System;
using System.Configuration;
using System.IO;
using System.Net;
using SELMELIO.Logs;

namespace SELMELIO.HttpProxy
{
    /// <summary>
    /// 为不带状态文件的教材包获取状态文件。地址取appSettings键"PackStateServer"（代码不含默认地址，
    /// 未配置时拒绝此类教材包）；教材{id}的文件为{address}/{id}（Utility.SwitchApiUrl）
    /// </summary>
    public class HttpProxyObject
    {
        private static readonly HttpProxyObject instance = new HttpProxyObject();

        /// <summary>上次下载失败时为true</summary>
        public static bool IsFailHtppWeb { get; private set; }

        public static HttpProxyObject GetInstance()
        {
            return instance;
        }

        public string GetBaseUrl()
        {
            return ConfigurationManager.AppSettings["PackStateServer"];
        }

        /// <summary>状态文件不需要登录令牌，无需设置</summary>
        public static void SetCookieToken()
        {
        }

        public static bool DownloadFile(string url, string savePath, bool overwrite)
        {
            try
            {
                if (File.Exists(savePath) && !overwrite)
                {
                    return true;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, savePath);
                }
                IsFailHtppWeb = false;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("DownloadFile " + url + ": " + ex.Message);
                IsFailHtppWeb = true;
                return false;
            }
        }
    }
}
