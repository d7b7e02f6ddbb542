/*
 * Wraps a search request as a method name, a user name and a WjResParamterModel query, written
 * under the JSON keys method, username and content, with the query object nested under content.
 */
using SELMELIO.Models;
using Newtonsoft.Json;
namespace lanvoto.models
{
    public class WjSearchJsonModel
    {
        private string method;//search
        private string userName;
        /// <summary>
        /// Null until assigned, since nothing here creates it; under Newtonsoft.Json's default
        /// settings the content key is then written as null.
        /// </summary>
        private WjResParamterModel paramter;

        /// <summary>
        /// 方法
        /// </summary>
        [JsonProperty("method")]
        public string Method
        {
            get { return method; }
            set { method = value; }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("username")]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// 内容
        /// </summary>
        [JsonProperty("content")]
        public WjResParamterModel Paramter
        {
            get { return paramter; }
            set { paramter = value; }
        }
    }
}
