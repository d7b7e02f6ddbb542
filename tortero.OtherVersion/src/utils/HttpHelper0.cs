/*
 * Sends HTTP requests with HttpWebRequest and returns the whole response body as a string.
 * postJson serializes a dictionary to JSON with Json.NET, and PostJson sends JSON text the caller
 * has already built. Both then take the same steps: encode as UTF-8, set ContentLength, write and
 * close the request stream, and read the reply as UTF-8. Get appends the dictionary as a query
 * string and reads the reply with the reader's default encoding.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace IxneRix.utils
{
    public class HttpHelper0
    {

        /// <summary>
        /// 普通Post请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="pairs"></param>
        /// <returns></returns>
        public static String postJson(string url, Dictionary<string, object> pairs)
        {
            //Post请求方式
            var postRequest = (HttpWebRequest)WebRequest.Create(url);
            postRequest.Method = "POST";
            //内容类型
            postRequest.ContentType = "application/json;charset=UTF-8";
            //将URL编码后的字符串转化为字节
            var paramsStr = JsonConvert.SerializeObject(pairs);
            // ContentLength must be the UTF-8 byte count, not the string length: {"a":"中"} is 10
            // characters but 12 bytes.
            byte[] postBytes = Encoding.UTF8.GetBytes(paramsStr);
            //设置请求的 ContentLength 
            int bl = postBytes.Length;
            postRequest.ContentLength = bl;
            //发送POST数据
            var requestStream = postRequest.GetRequestStream();
            requestStream.Write(postBytes, 0, bl);
            requestStream.Close();
            // GetResponse throws a WebException for error status codes, so callers get failures as
            // exceptions rather than as response text.
            using (var response = (HttpWebResponse)postRequest.GetResponse())
            using (var reader = new StreamReader(
                response.GetResponseStream(),
                Encoding.GetEncoding("utf-8")
            ))
            {
                string responseText = reader.ReadToEnd();

                return responseText.ToString();
            }
        }

        /// <summary>
        /// Same steps as postJson, but the caller's string is sent as is, with no serialization.
        /// </summary>
        public static String PostJson(string url, String pairs)
        {
            //Post请求方式
            var postRequest = (HttpWebRequest)WebRequest.Create(url);
            postRequest.Method = "POST";
            //内容类型
            postRequest.ContentType = "application/json;charset=UTF-8";
            //将URL编码后的字符串转化为字节
            byte[] postBytes = Encoding.UTF8.GetBytes(pairs);
            //设置请求的 ContentLength 
            int bl = postBytes.Length;
            postRequest.ContentLength = bl;
            //发送POST数据
            var requestStream = postRequest.GetRequestStream();
            requestStream.Write(postBytes, 0, bl);
            requestStream.Close();
            using (var response = (HttpWebResponse)postRequest.GetResponse())
            using (var reader = new StreamReader(
                response.GetResponseStream(),
                Encoding.GetEncoding("utf-8")
            ))
            {
                string responseText = reader.ReadToEnd();

                return responseText.ToString();
            }
        }

        /// <summary>
        /// Get请求
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static String Get(String url, Dictionary<String, String> dic)
        {
            string result = "";
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            // With an empty dictionary the URL is used unchanged. Otherwise keys and values are
            // URL-escaped and inserted, in enumeration order: url "/v" with {id=3, p=1} gives
            // "/v?id=3&p=1".
            if (dic.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (var item in dic)
                {
                    // i counts the pairs already written, so '&' goes before every pair except the
                    // first.
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", Uri.EscapeDataString(item.Key), Uri.EscapeDataString(item.Value ?? ""));
                    i++;
                }
            }
            var req = (HttpWebRequest)WebRequest.Create(builder.ToString());
            var resp = (HttpWebResponse)req.GetResponse();
            Stream s = resp.GetResponseStream();
            try
            {
                using (StreamReader streamReader = new StreamReader(s))
                {
                    result = streamReader.ReadToEnd();
                }

            }
            finally
            {
                s.Close();

            }
            return result;

        }
    }
}
