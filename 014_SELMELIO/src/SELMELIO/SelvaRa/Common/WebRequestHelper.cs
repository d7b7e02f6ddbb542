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
            return true;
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
            return null;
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
            return null;
        }
    }
}
