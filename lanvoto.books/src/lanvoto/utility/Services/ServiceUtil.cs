using System;
using Newtonsoft.Json;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Common;

namespace lanvoto.utility.Services
{
    /// <summary>教材服务的请求体：{"data": ...}</summary>
    public class PostWrap<T>
    {
        public T data { get; set; }
    }

    public class TbIdWrap
    {
        public string tbid { get; set; }
    }

    /// <summary>请求教材某节点(pid)下的内容树，deepLevel为-1时取全部层级</summary>
    public class RootWrap
    {
        public string tbid { get; set; }
        public string pid { get; set; }
        public string deepLevel { get; set; }
        public string type { get; set; }
    }

    /// <summary>教材服务的应答：status为"200"时带数据，否则为其他状态与消息</summary>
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

    /// <summary>教材服务的地址，位于服务器地址设置(ConfigHelper.WebServerUrl)之下</summary>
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

        /// <summary>一个章节(RootWrap.pid)的资源</summary>
        public static string FindResourcesUrl
        {
            get { return ConfigHelper.WebServerUrl + "textbook/resources"; }
        }
    }

    /// <summary>服务所见的共享本地数据库连接</summary>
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

        /// <summary>以JSON提交请求体并读取应答；调用失败或应答无法读取时返回空状态</summary>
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
