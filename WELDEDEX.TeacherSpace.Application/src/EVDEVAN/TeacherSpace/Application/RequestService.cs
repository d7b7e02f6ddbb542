/*
 * Wraps the platform's HTTP access in static helpers that share one RestClient and one HttpClient.
 * The RestClient is rooted at RequestUrl.BaseAddress and both carry the token once UpdateToken has
 * run. Downloads stream the response body straight into a local FileStream through a response
 * writer. The download variants differ in whether they skip existing files, delete partial files
 * on failure, or report progress through FileHelper.CopyFileWithProgress. GetFile, GetObject and
 * GetContent are plain GET calls that return the body as text or as a deserialized object.
 * Requests that need authorization should run only after UpdateToken.
 */
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace EVDEVAN.TeacherSpace.Application
{
    /// <summary>
    /// Every working member is static, so all callers share the same clients and headers;
    /// GetRequest is the only instance method.
    /// </summary>
    public class RequestService
    {
        private static RestClient _restClient;
        /// <summary>
        /// Shared RestClient used by every download and GET helper except DownloadFileLocationUrl;
        /// UpdateToken manages its default token header.
        /// 随 RequestUrl.BaseAddress 变化（AppVersion.SetLoginUrl 可能在本类首次使用后修改该地址）
        /// </summary>
        public static RestClient restClient
        {
            get
            {
                var baseUrl = new Uri(RequestUrl.BaseAddress());
                if (_restClient.BaseUrl != baseUrl)
                    _restClient.BaseUrl = baseUrl;
                return _restClient;
            }
        }
        /// <summary>
        /// 供 DownloadFileLocationUrl 和 MediaService 的上传使用（均为完整 URL），自带一份令牌请求头
        /// </summary>
        public static HttpClient httpClient;

        static RequestService()
        {
            _restClient = new RestClient(RequestUrl.BaseAddress());
            httpClient = new HttpClient();
        }

        public RestRequest GetRequest(string url)
        {
            // Adds nothing to the request itself; the token arrives from restClient's default
            // headers when the request is executed on that client.
            return new RestRequest(url);
        }

        /// <summary>
        /// 增加添加请求头参数
        /// </summary>
        public static void UpdateToken(string token)
        {
            // If no token default exists yet, the header is added to both clients; otherwise the
            // existing value is replaced.
            var tokenHead = restClient.DefaultParameters.FirstOrDefault(p => p.Name == "token");
            if (tokenHead == null)
            {
                restClient.AddDefaultHeader("token", token);
                httpClient.DefaultRequestHeaders.Add("token", token);
            }
            else
            {
                // Changing the stored parameter's Value updates the header for later requests
                // without adding a second token parameter.
                tokenHead.Value = token;
                // HttpClient's Add appends another value to an existing header, so the old token
                // is removed first to keep a single value.
                httpClient.DefaultRequestHeaders.Remove("token");
                httpClient.DefaultRequestHeaders.Add("token", token);
            }
        }

        /// <summary>
        /// Downloads resource id into a .tmp file inside path and returns that file's path,
        /// creating the folder first if it is missing.
        /// </summary>
        public static string DownloadFile(string id, string fileName, string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            var restRequest = new RestRequest(RequestUrl.DOWNLOAD_RESOURCE);
            restRequest.AddParameter("id", id);
            restRequest.AddParameter("resourceName", fileName);
            // For example, fileName "a.pptx" and path "D:\res" give "D:\res\a.pptx.tmp".
            var filePath = System.IO.Path.Combine(path, fileName + ".tmp");
            var tempStream = System.IO.File.Create(filePath);
            // The writer receives the response body stream and copies it directly into the open
            // file.
            restRequest.ResponseWriter = resStream =>
            {
                using (resStream)
                {
                    resStream.CopyTo(tempStream);
                }
            };

            // DownloadData sends the request, and because a ResponseWriter is set, the body goes
            // to the file; the returned value is not used.
            var response = restClient.DownloadData(restRequest);
            // The stream is flushed and closed only after the request returns, and the path is
            // returned without checking the response.
            tempStream.Flush();
            tempStream.Dispose();
            return filePath;
        }

        /// <summary>
        /// If a file already exists at fileName, it returns fileName without sending any request.
        /// On failure it deletes the partial file and returns string.Empty, so callers can test the
        /// result for emptiness.
        /// </summary>
        public static string DownloadFileFromUrl(string url, string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                var downloadSucc = false;
                System.IO.FileStream tempStream = null;
                try
                {
                    var restRequest = new RestRequest(url);
                    tempStream = System.IO.File.OpenWrite(fileName);
                    restRequest.ResponseWriter = resStream =>
                    {
                        using (resStream)
                        {
                            resStream.CopyTo(tempStream);
                        }
                    };
                    // Passing true asks RestSharp to throw on a failed request, so downloadSucc
                    // becomes true only if this call returns normally.
                    var response = restClient.DownloadData(restRequest, true);
                    downloadSucc = true;
                }
                catch (Exception)
                {
                    //下载失败
                }
                // Closing is attempted even after a failure so the handle is released before the
                // delete below, and errors from closing are ignored.
                try
                {
                    tempStream.Flush();
                    tempStream.Dispose();
                }
                catch (Exception)
                {
                    //关闭失败
                }
                // For example, an error during the request leaves downloadSucc false, so the
                // partly written file is removed and string.Empty is returned.
                if (!downloadSucc)
                {
                    //如果下载失败则删除文件
                    try
                    {
                        System.IO.File.Delete(fileName);
                    }
                    catch (Exception)
                    {
                        //删除文件失败
                    }
                    return string.Empty;
                }
            }
            return fileName;
        }


        /// <summary>
        /// Calls progressCallBack with (totalSize, 0) before the request, then passes it to
        /// CopyFileWithProgress, which reports while the body is copied.
        /// </summary>
        public static string DownloadFileFromUrlWithProgress(string url, string fileName, long totalSize, Action<long, double> progressCallBack)
        {
            if (progressCallBack != null)
            {
                progressCallBack(totalSize, 0);
            }
            var restRequest = new RestRequest(url);
            var tempStream = System.IO.File.Create(fileName);
            restRequest.AdvancedResponseWriter = (resStream, httpRes) =>
            {
                using (resStream)
                {
                    // A caller size of zero or less falls back to the response's ContentLength;
                    // for example, totalSize 0 with a 1048576-byte body reports against 1048576.
                    if (totalSize <= 0)
                        totalSize = httpRes.ContentLength;
                    FileHelper.CopyFileWithProgress(resStream, tempStream, totalSize, progressCallBack);
                }
            };
            var response = restClient.DownloadData(restRequest);
            tempStream.Flush();
            tempStream.Dispose();
            return fileName;
        }

        /// <summary>
        /// 通过HttpClient将指定地址的文件下载到本地，下载失败时删除文件并返回空字符串
        /// </summary>
        /// <param name="url">文件地址</param>
        /// <param name="fileName">本地文件路径</param>
        /// <returns></returns>
        public static string DownloadFileLocationUrl(string url, string fileName)
        {
            // Same contract as DownloadFileFromUrl, but uses the shared HttpClient. Reading
            // task.Result blocks the calling thread until the response stream is available.
            if (!System.IO.File.Exists(fileName))
            {
                try
                {
                    using (System.IO.FileStream tempStream = System.IO.File.OpenWrite(fileName))
                    {
                        var task = httpClient.GetStreamAsync(url);
                        task.Result.CopyTo(tempStream);
                        tempStream.Flush();
                        task.Result.Close();
                    }

                }
                catch (Exception)
                {
                    // Any exception, including one surfaced through Result, deletes the file and
                    // returns string.Empty.
                    try
                    {
                        System.IO.File.Delete(fileName);
                    }
                    catch (Exception)
                    {
                        //删除文件失败
                    }
                    return string.Empty;
                }
            }
            return fileName;
        }

        /// <summary>
        /// Sends a GET to GET_FILE with id, type and getDate and returns the raw body text, without
        /// checking the status.
        /// </summary>
        public static string GetFile(string id,string type="school")
        {
            var restRequest = new RestRequest(RequestUrl.GET_FILE);
            restRequest.AddParameter("id", id);
            restRequest.AddParameter("type", type);
            restRequest.AddParameter("getDate", DateTime.Now.ToTicks());
            var response = restClient.Get(restRequest);
            return response.Content;
        }

        /// <summary>
        /// Sends a GET to url and returns whatever RestSharp deserialized into Data, with no status
        /// check.
        /// </summary>
        public static T GetObject<T>(string url)
        {
            var restRequest = new RestRequest(url);
            var response = restClient.Get<T>(restRequest);
            return response.Data;
        }

        /// <summary>
        /// Returns the raw body of a GET to url, whatever status code the server sent.
        /// </summary>
        public static string GetContent(string url)
        {
            var restRequest = new RestRequest(url);
            var response = restClient.Get(restRequest);
            return response.Content;
        }

    }
}
