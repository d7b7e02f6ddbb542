using System;
using System.Configuration;
using System.IO;
using System.Net;
using SELMELIO.Logs;

namespace SELMELIO.HttpProxy
{
    /// <summary>
    /// Fetches the state file of a textbook package that ships without one. Its address is the appSettings key
    /// "PackStateServer" (the code names no such address, so by default there is none and such packages are refused);
    /// the file of book {id} is {address}/{id} (Utility.SwitchApiUrl).
    /// </summary>
    public class HttpProxyObject
    {
        private static readonly HttpProxyObject instance = new HttpProxyObject();

        /// <summary>True when the last download failed.</summary>
        public static bool IsFailHtppWeb { get; private set; }

        public static HttpProxyObject GetInstance()
        {
            return instance;
        }

        public string GetBaseUrl()
        {
            return ConfigurationManager.AppSettings["PackStateServer"];
        }

        /// <summary>The state files need no login token here: nothing to set.</summary>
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
