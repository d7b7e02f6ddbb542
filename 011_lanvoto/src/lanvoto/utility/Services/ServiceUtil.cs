using System;
using Newtonsoft.Json;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Common;

namespace lanvoto.utility.Services
{
    /// <summary>Body of a request to the textbook services: {"data": ...}.</summary>
    public class PostWrap<T>
    {
        public T data { get; set; }
    }

    public class TbIdWrap
    {
        public string tbid { get; set; }
    }

    /// <summary>Asks for the content tree of a textbook below a node (pid), deepLevel -1 for all levels.</summary>
    public class RootWrap
    {
        public string tbid { get; set; }
        public string pid { get; set; }
        public string deepLevel { get; set; }
        public string type { get; set; }
    }

    /// <summary>Answer of the textbook services: status "200" and the data, or another status and a message.</summary>
    public class ServiceResult<T>
    {
        public string status { get; set; } = string.Empty;
        public string msg { get; set; }
        public T data { get; set; }

        public static implicit operator T(ServiceResult<T> result)
        {
            return result.data;
        }
    }

    /// <summary>Addresses of the textbook services, below the server address setting (ConfigHelper.WebServerUrl).</summary>
    public static class ServiceFactory
    {
        public static string TextbookUrl
        {
            get { return ConfigHelper.WebServerUrl + "textbook/info"; }
        }

        public static string FindChaptersTreeUrl
        {
            get { return ConfigHelper.WebServerUrl + "textbook/chapters"; }
        }

        public static string FindContentTreeUrl
        {
            get { return ConfigHelper.WebServerUrl + "textbook/contents"; }
        }

        /// <summary>The resources of one chapter (RootWrap.pid).</summary>
        public static string FindResourcesUrl
        {
            get { return ConfigHelper.WebServerUrl + "textbook/resources"; }
        }
    }

    /// <summary>The shared local database connection, as the services see it.</summary>
    public class ServiceSqliteHelper
    {
        public void CloseConnection()
        {
            SQLiteHelper.Close();
        }
    }

    public static class ServiceUtil
    {
        public static LogHelper Log
        {
            get { return LogHelper.Instance; }
        }

        public static ServiceSqliteHelper SqliteHelper { get; } = new ServiceSqliteHelper();

        /// <summary>Posts the body as JSON and reads the answer; a failed call or unreadable answer gives an empty status.</summary>
        public static ServiceResult<T> Post<T, TBody>(string url, TBody body)
        {
            string answer = HttpHelper.HttpPostAsyncJsonData(url, JsonConvert.SerializeObject(body)).GetAwaiter().GetResult();
            try
            {
                return JsonConvert.DeserializeObject<ServiceResult<T>>(answer ?? string.Empty) ?? new ServiceResult<T>();
            }
            catch (JsonException ex)
            {
                Log.Error(url + ": " + ex.Message);
                return new ServiceResult<T>();
            }
        }
    }
}
