using System;
using System.Configuration;
using System.Net.Http;
using Newtonsoft.Json;

namespace SELMELIO.HttpProxy
{
    /// <summary>Query parameters of a paged request.</summary>
    public class AjaxParameter
    {
        public int Pagenum { get; set; } = 1;

        public int Pagesize { get; set; } = 10;
    }

    /// <summary>
    /// GET of a JSON API under the appSettings address "SELMELIO.ApiBase" (default http://127.0.0.1/),
    /// read into T.
    /// </summary>
    public class AjaxHelper<T>
    {
        private static readonly HttpClient mClient = new HttpClient();

        private static string BaseAddress => ConfigurationManager.AppSettings["SELMELIO.ApiBase"] ?? "http://127.0.0.1/";

        /// <summary>The reply read as T; default(T) after calling onError when the request or the reading fails.</summary>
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
