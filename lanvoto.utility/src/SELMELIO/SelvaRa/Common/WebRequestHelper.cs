/*
 * Exposes static request methods that callers use without an instance, so nothing is shared
 * between calls. HttpGetRequest and HttpPostRequest take an API string, a timeout defaulting to
 * 30000, a retry count defaulting to 0 and a throwExp flag defaulting to false. The POST variant
 * also takes string key-value pairs. Optional defaults are compiled into each call site, so
 * changing one affects a caller only after it is rebuilt.
 */
using System.Collections.Generic;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 网络请求帮助类
    /// </summary>
    public class WebRequestHelper
    {
        /// <summary>
        /// 提交数据请求
        /// </summary>
        /// <param name="interInfo"></param>
        /// <returns></returns>
        public static bool WebSubmitDataRequest(string interInfo)
        {
            return HttpGetRequest(interInfo) != null;
        }

        /// <summary>
        /// GET请求
        /// </summary>
        /// <param name="api"></param>
        /// <param name="timeout"></param>
        /// <param name="retryCnt"></param>
        /// <param name="throwExp"></param>
        /// <returns></returns>
        public static string HttpGetRequest(string api, int? timeout = 30000, int retryCnt = 0, bool throwExp = false)
        {
            return Retry(() => HttpHelper.HttpGet(ToUrl(api), timeout), retryCnt, throwExp);
        }

        /// <summary>
        /// POST请求
        /// </summary>
        /// <param name="api"></param>
        /// <param name="parameters"></param>
        /// <param name="timeout"></param>
        /// <param name="retryCnt"></param>
        /// <param name="throwExp"></param>
        /// <returns></returns>
        public static string HttpPostRequest(string api, Dictionary<string, string> parameters, int? timeout = 30000, int retryCnt = 0, bool throwExp = false)
        {
            return Retry(() => HttpHelper.HttpPost(ToUrl(api), parameters ?? new Dictionary<string, string>(), timeout), retryCnt, throwExp);
        }

        /// <summary>
        /// 相对路径的API接在 ConfigHelper.WebServerUrl 之后
        /// </summary>
        private static string ToUrl(string api)
        {
            if (api == null || api.StartsWith("http://") || api.StartsWith("https://")) return api;
            return ConfigHelper.WebServerUrl.TrimEnd('/') + "/" + api.TrimStart('/');
        }

        /// <summary>
        /// 失败(无应答)时重试 retryCnt 次; 最终失败时 throwExp 为 true 则抛出异常, 否则返回 null
        /// </summary>
        private static string Retry(System.Func<string> request, int retryCnt, bool throwExp)
        {
            for (int i = 0; i <= retryCnt; i++)
            {
                string result = request();
                if (!string.IsNullOrEmpty(result)) return result;
            }
            if (throwExp) throw new System.Net.WebException("request failed");
            return null;
        }
    }
}
