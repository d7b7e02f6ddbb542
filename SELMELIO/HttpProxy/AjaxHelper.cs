using System;
using System.Configuration;
using System.Net.Http;
using Newtonsoft.Json;

namespace SELMELIO.HttpProxy
{
    /// <summary>分页请求的查询参数</summary>
    public class AjaxParameter
    {
        public int Pagenum { get; set; } = 1;

        public int Pagesize { get; set; } = 10;
    }

    /// <summary>
    /// GET请求appSettings地址"SELMELIO.ApiBase"（默认http://127.0.0.1/）下的JSON接口，读为T
    /// </summary>
    public class AjaxHelper<T>
    {
        private static readonly HttpClient mClient = new HttpClient();

        private static string BaseAddress => ConfigurationManager.AppSettings["SELMELIO.ApiBase"] ?? "http://127.0.0.1/";

        /// <summary>读为T的应答；请求或读取失败时调用onError并返回default(T)</summary>
        public T Get(string path, Action<AjaxParameter> setParameters = null, Action<Exception> onError = null)
        {
            var parameters = new AjaxParameter();
            setParameters?.Invoke(parameters);
            string url = BaseAddress.TrimEnd('/') + "/" + path.TrimStart('/')
                + (path.Contains("?") ? "&" : "?") + "pagenum=" + parameters.Pagenum + "&pagesize=" + parameters.Pagesize;
            try
            {
                string json = mClient.GetStringAsync(url).GetAwaiter().GetResult();
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                Logs.LogHelper.Instance.Error("GET " + url + " failed: " + ex);
                onError?.Invoke(ex);
                return default(T);
            }
        }
    }
}
