/*
 * Sends blocking HTTP requests and returns the response body as a string. The two POST methods
 * differ only in where the JSON comes from: postJson serializes a dictionary with Json.NET, while
 * PostJson sends a string the caller has already built. Both write the body as UTF-8 bytes with an
 * exact Content-Length and read the reply as UTF-8. Get builds a query string from a dictionary
 * and reads the reply with StreamReader's default encoding. Each call creates its own request, so
 * the methods share no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class HttpHelper0
    {
        /// <summary>
        /// Serializes pairs into a JSON object, so a single key "a" with value 1 becomes {"a":1}.
        /// The body is then sent exactly as PostJson sends it.
        /// </summary>
        public static string postJson(string url, Dictionary<string, object> pairs)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            //设置http的相关信息
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";
            //传递json
            string jsonPair = JsonConvert.SerializeObject(pairs);
            byte[] data = Encoding.UTF8.GetBytes(jsonPair);
            //将数据写到http请求流中
            int length = data.Length;
            // Content-Length is the UTF-8 byte count, not the character count, so each common
            // Chinese character counts as three bytes.
            request.ContentLength = length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, length);
            // Closing the request stream finishes the body before GetResponse waits for the reply.
            // A non-success HTTP status makes GetResponse throw a WebException, and nothing here
            // catches it.
            requestStream.Close();
            //响应请求
            using (WebResponse response = request.GetResponse())
            {
                Stream responseStream = response.GetResponseStream();
                using (StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    string result = streamReader.ReadToEnd().ToString();
                    return result;
                }
            }
        }

        /// <summary>  
        /// HTTP POST方式请求数据  
        /// </summary>  
        /// <param name="url">URL.</param>  
        /// <param name="pairs">POST的数据</param>  
        /// <returns></returns>  
        public static string PostJson(string url, String pairs)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            //设置http的相关信息
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";
            //传递json
            string jsonPair = pairs;
            byte[] data = Encoding.UTF8.GetBytes(jsonPair);
            //将数据写到http请求流中
            int length = data.Length;
            request.ContentLength = length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, length);
            requestStream.Close();
            //响应请求
            using (WebResponse response = request.GetResponse())
            {
                Stream responseStream = response.GetResponseStream();
                using (StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8")))
                {
                    string result = streamReader.ReadToEnd().ToString();
                    return result;
                }
            }
        }

        /// <summary>
        /// GET 使用url,及参数进行http get 请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static string Get(string url, Dictionary<string, string> dic)
        {
            string result = "";
            StringBuilder builder = new StringBuilder();
            builder.Append(url);
            // An empty dictionary leaves the URL unchanged, with no '?'. A null dictionary throws
            // here on Count. Pairs follow the dictionary's enumeration order.
            if (dic.Count > 0)
            {
                builder.Append("?");
                int i = 0;
                foreach (var item in dic)
                {
                    // The counter puts '&' before every pair except the first.
                    if (i > 0)
                        builder.Append("&");
                    // Keys and values are percent-escaped, and a null value becomes empty, so
                    // {"q":"a b","p":null} appends q=a%20b&p= to the URL.
                    builder.AppendFormat("{0}={1}", Uri.EscapeDataString(item.Key), Uri.EscapeDataString(item.Value ?? ""));
                    i++;
                }
            }
            // No method is set, so HttpWebRequest uses its default, GET.
            var request = (HttpWebRequest)WebRequest.Create(builder.ToString());
            var stream = request.GetResponse().GetResponseStream();
            try
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                    return result;
                }
            }
            finally
            {
                // The finally block closes the response stream even if reading throws; disposing
                // the StreamReader also closes it on the normal path.
                stream.Close();
            }
        }
    }
}
