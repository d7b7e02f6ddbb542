/*
 * Sends HTTP GET, POST and HEAD requests through HttpWebRequest, downloads files either in one
 * stream or through a multi-part resumable path, and pushes files to an object store through
 * ObjectPutBin. Request methods pass the URL through AppendTokenInfo, which can add the static
 * AccessToken as an access_token parameter. Most of them also install CheckValidationResult as the
 * process-wide certificate callback before creating the request. POST bodies are written by
 * GetWebRequestContent first; then GetWebResponse or GetWebResponseAsync fetch the reply and hand
 * it to the HttpWebResponse overload, which reads UTF-8 text and, when Global.isEncodeUrl is set,
 * URL-decodes it and may AES-decrypt it with skey. Most failures are logged and come back as null,
 * "" or false. The static state (AccessToken, isGetServerTime and the ServicePointManager settings
 * from the static constructor) is shared by all callers, while the download methods use instance
 * members and the TransportSkeletonMgr singleton.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Net;
using System.Web.Security;
using System.Data;
using System.Diagnostics;
using System.IO;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.Common 
{
    /// <summary>
    /// 发送Http请求处理类
    /// </summary>
    public partial class HttpHelper
    {
        private TransportFinishSize transportFinishSize;
        
        public TransportFileHandler HttpDownLoadEvent;
        
        private SELMELIO.Utilities.ZipHelper mZipOper = new SELMELIO.Utilities.ZipHelper();
        
        private SELMELIO.CalveNix.HttpDataAccess mHttpDA = new SELMELIO.CalveNix.HttpDataAccess();
        
        /// <summary>
        /// Public static flag shared by every caller: GetServerTime sets it on its first call and
        /// returns early afterwards, so clearing it from outside makes that step run again.
        /// </summary>
        public static bool isGetServerTime;
        private static bool isGetServerTiming = false;

        public TransportFinishSize TransportFinishSizeCallBack
        {
            get
            {
                return transportFinishSize;
            }
            set
            {
                transportFinishSize = value;
            }
        }

        /// <summary>
        /// Runs once, before the first use of any HttpHelper member. Raising DefaultConnectionLimit
        /// to 2048 lifts the small per-host connection cap that ServicePointManager applies by
        /// default, so parallel requests to one host, such as several download parts, do not queue
        /// behind each other. These settings are process-wide and also affect HttpWebRequest use
        /// outside this class.
        /// </summary>
        static HttpHelper()
        {
            ServicePointManager.DefaultConnectionLimit = 2048;
            // The empty catch keeps a rejected protocol combination from escaping the static
            // constructor. An exception there would surface as TypeInitializationException on
            // every later use of HttpHelper.
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                                  (SecurityProtocolType)0xc0 | (SecurityProtocolType)0x300 |
                                                                  (SecurityProtocolType)0xc00;
            }
            catch { }
        }
        
        /// <summary>
        /// Assigned to ServicePointManager.ServerCertificateValidationCallback before most
        /// requests, which replaces the callback for the whole process. It accepts a server
        /// certificate only when SslPolicyErrors is None, so a name mismatch, a chain error or a
        /// missing certificate makes the TLS handshake fail and the request throw.
        /// </summary>
        private static bool CheckValidationResult(object sender, object certificate, object chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Http Get请求方式
        /// </summary>
        /// <param name="strUrl">GET URL</param>
        /// <returns></returns>
        public static string HttpGet(string strUrl, int? timeout = null, bool writeLog = true, string skey = "")
        {
            // A null, empty or whitespace URL returns "" before any logging or network work, while
            // a failed request returns null from GetWebResponse, so callers must handle both
            // values.
            if (string.IsNullOrWhiteSpace(strUrl)) return "";
            // Runs before logging, so the logged URL and the requested URL are the same, including
            // any access_token added from AccessToken.
            strUrl = AppendTokenInfo(strUrl);
            if (writeLog)
            {
                SdkConstant.Log.Debug("Http-GET-URL[请求路径]:" + strUrl + ", Timeout:" + timeout);
            }
            string responseContent = "";
            SdkConstant.Log.TraceDebug("begin to invoke http get method");
            #region http请求
            HttpWebRequest request = null;
            //对服务端证书进行有效性校验
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            request = (HttpWebRequest)WebRequest.Create(strUrl);
            // A null, zero or negative timeout leaves HttpWebRequest's default of 100000 ms; for
            // example, timeout 5000 sets a five-second limit on getting the response.
            if (timeout != null && timeout > 0)
            {
                request.Timeout = timeout.Value;
            }
            // Each request gets a new empty container, so no cookies are sent, and any Set-Cookie
            // in the response is kept only for this request object.
            request.CookieContainer = GetCookieContainer();
            SdkConstant.Log.TraceDebug("begin to create request");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";
            // isPost 0 tells GetWebResponse not to touch the request stream, since a GET has no
            // body.
            responseContent = GetWebResponse(request, 0, skey: skey);
            #endregion
            return responseContent;
        }
        /// <summary>
        /// 检查登录token及凭据是否有效等
        /// </summary>
        /// <param name="content"></param>
        private static void CheckToken(object content)
        {
            if (content != null)
            {
            }
        }

        /// <summary>
        /// Http Get请求方式
        /// </summary>
        /// <param name="strUrl">GET URL</param>
        /// <param name="nTimeOut">请求超时时间</param>
        /// <returns></returns>
        public static string HttpGetTimeout(string strUrl, int nTimeOut, string skey = "")
        {
            if (string.IsNullOrWhiteSpace(strUrl)) return "";
            // Zero or negative nTimeOut maps to 0, which the check below treats as keeping the
            // default. For example, nTimeOut -1 leaves 100000 ms, while nTimeOut 3000 sets 3000
            // ms.
            int timeout = 0;
            if (nTimeOut > 0)
                timeout = nTimeOut;
            strUrl = AppendTokenInfo(strUrl);
            // Unlike HttpGet, this logs the URL unconditionally; there is no writeLog switch.
            SdkConstant.Log.Debug("Http-GET-URL:" + strUrl);
            string responseContent = "";
            SdkConstant.Log.TraceDebug("begin to invoke http get method");
            HttpWebRequest request = null;
            //对服务端证书进行有效性校验
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.CookieContainer = GetCookieContainer();
            SdkConstant.Log.TraceDebug("begin to create request");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";
            if (timeout > 0) request.Timeout = timeout;
            responseContent = GetWebResponse(request, 0, skey: skey);
            return responseContent;
        }
        
        /// <summary>
        /// Http Ping请求方式
        /// </summary>
        /// <param name="strUrl">PING URL</param>
        /// <param name="nTimeOut">请求超时时间</param>
        /// <returns></returns>
        public static string HttpPing(string strUrl, int nTimeOut, string skey = "")
        {
            // Same steps as HttpGetTimeout, except that no CookieContainer is attached and the log
            // prefix differs. Without a container the request does no cookie handling at all.
            if (string.IsNullOrWhiteSpace(strUrl)) return "";
            int timeout = 0;
            if (nTimeOut > 0) 
                timeout = nTimeOut;
            strUrl = AppendTokenInfo(strUrl);
            SdkConstant.Log.Debug("Http-PING-URL:" + strUrl);
            string responseContent = "";
            SdkConstant.Log.TraceDebug("begin to invoke http get method");
            HttpWebRequest request = null;
            //对服务端证书进行有效性校验
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            request = (HttpWebRequest)WebRequest.Create(strUrl);
            SdkConstant.Log.TraceDebug("begin to create request");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";
            if (timeout > 0) request.Timeout = timeout;
            responseContent = GetWebResponse(request, 0, skey: skey);
            return responseContent;
        }

        /// <summary>
        /// 异步Http Get请求方式
        /// </summary>
        /// <param name="strUrl">GET URL</param>
        /// <returns></returns>
        public static async Task<string> HttpGetAsync(string strUrl, int? timeout = null, string skey = "")
        {
            // Everything before the first await runs synchronously on the calling thread,
            // including the process-wide certificate callback assignment and the request setup.
            if (string.IsNullOrWhiteSpace(strUrl)) return "";
            strUrl = AppendTokenInfo(strUrl);
            SdkConstant.Log.Debug("Http-Async-GET-URL[请求路径]:" + strUrl+", Timeout:"+timeout);
            string responseContent = "";
            SdkConstant.Log.TraceDebug("begin to invoke http get method");
            #region http请求
            HttpWebRequest request = null;
            //对服务端证书进行有效性校验
            ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
            request = (HttpWebRequest)WebRequest.Create(strUrl);
            if (timeout != null && timeout > 0)
            {
                request.Timeout = timeout.Value;
            }
            request.CookieContainer = GetCookieContainer();
            SdkConstant.Log.TraceDebug("begin to create request");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";
            // GetWebResponseAsync returns null on failure, so the task completes with null rather
            // than faulting.
            responseContent = await GetWebResponseAsync(request, 0, skey: skey);
            #endregion
            return responseContent;
        }

        /// <summary>
        /// Http Post请求方式
        /// </summary>
        /// <param name="strUrl">POST URL</param>
        /// <param name="dicParamter">请求参数字典</param>
        /// <returns></returns>
        public static string HttpPost(string strUrl, Dictionary<string, string> dicParamter, int? timeout = 300000, string skey = "")
        {
            // Any exception thrown in this method becomes "" with an error log. Failures inside
            // GetWebRequestContent or GetWebResponse are caught there and arrive here as null, so
            // a caller can get either "" or null for a failed request.
            try
            {
                if (string.IsNullOrWhiteSpace(strUrl)) return "";
                strUrl = AppendTokenInfo(strUrl);
                Debug.WriteLine("进入发送请求....." + strUrl + "\r\n#参数:dicParamter" + dicParamter.ToJsonString());
                SdkConstant.Log.Debug("Http-POST-URL[请求路径]:" + strUrl + ", Body:" + dicParamter.ToJsonString() + ", Timeout:" + timeout);
                string responseContent = "";
                SdkConstant.Log.TraceDebug("begin to invoke http post method");
                #region http请求
                HttpWebRequest request = null;
                //对服务端证书进行有效性校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                request = (HttpWebRequest)WebRequest.Create(strUrl);
                // The default of 300000 ms gives POSTs five minutes. Passing null or a
                // non-positive value falls back to HttpWebRequest's 100000 ms default.
                if (timeout != null && timeout > 0)
                {
                    request.Timeout = timeout.Value;
                }
                request.CookieContainer = GetCookieContainer();
                SdkConstant.Log.TraceDebug("begin to create request");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Exact, case-sensitive comparison of the whole URL string as it stands after
                // AppendTokenInfo; any other URL keeps the form content type. Only the header
                // changes here, and the body is still built below from the dictionary.
                if ("https://api.analytics.example/evnt/collect".Equals(strUrl))
                {
                    request.ContentType = "application/json";
                }
                // FormUrlEncodedContent joins the pairs as key=value with &, escaping each side,
                // so {a:"1", b:"x y"} becomes a=1&b=x+y.
                var reqContent = new FormUrlEncodedContent(dicParamter);
                // .Result blocks this thread until the body has been written into the request
                // stream. The body must be written before GetResponse is called.
                string requestContent = GetWebRequestContent(request, reqContent).Result;
                #region 请求监听
                // isPost 1 makes GetWebResponse obtain the request stream once more and close it
                // before reading the response; the body was already written by the call above.
                responseContent = GetWebResponse(request, 1, skey: skey);
                #endregion
                #endregion
                Debug.WriteLine("请求完成，原始应答内容:" + responseContent);
                Debug.WriteLine("解析完成，原始应答内容:" + responseContent);
                SdkConstant.Log.Debug("Http-POST完成-发挥结果:" + responseContent);
                return responseContent;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("*发生异常-" + strUrl + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                SdkConstant.Log.Error("http post error", ex);
                return "";
            }
        }

        /// <summary>
        /// Http Post异步请求方式
        /// </summary>
        /// <param name="strUrl">POST URL</param>
        /// <param name="dicParamter">请求参数字典</param>
        /// <param name="timeout">超时时间(毫秒)</param>
        /// <returns></returns>
        public static async Task<string> HttpPostAsync(string strUrl, Dictionary<string, string> dicParamter, int? timeout = 300000, string skey = "")
        {
            // Async counterpart of HttpPost with the same defaults and error handling. Both the
            // body write and the response are awaited, and there is no JSON content-type special
            // case.
            try
            {
                if (string.IsNullOrWhiteSpace(strUrl)) return "";
                strUrl = AppendTokenInfo(strUrl);
                Debug.WriteLine("进入发送请求....." + strUrl + "\r\n参数:onlyContent{" + dicParamter.ToJsonString() + "}");
                SdkConstant.Log.Debug("Http-Async-POST-URL[请求路径]:" + strUrl + ", Body:" + dicParamter.ToJsonString() + ", Timeout:" + timeout);
                string responseContent = "";

                SdkConstant.Log.TraceDebug("begin to invoke http post method");
                #region http请求
                HttpWebRequest request = null;
                //对服务端证书进行有效性校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                request = (HttpWebRequest)WebRequest.Create(strUrl);
                if (timeout != null && timeout > 0)
                {
                    request.Timeout = timeout.Value;
                }
                request.CookieContainer = GetCookieContainer();
                SdkConstant.Log.TraceDebug("begin to create request");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                var reqContent = new FormUrlEncodedContent(dicParamter);
                string requestContent = await GetWebRequestContent(request, reqContent);
                #region 请求监听
                responseContent = await GetWebResponseAsync(request, 1, skey: skey);
                #endregion
                #endregion
                Debug.WriteLine("请求完成，原始应答内容:" + responseContent);
                Debug.WriteLine("解析完成，原始应答内容:" + responseContent);
                SdkConstant.Log.Debug("Http-Async-POST完成-发挥结果:" + responseContent);
                return responseContent;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("*发生异常-" + strUrl + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                SdkConstant.Log.Error("http post error", ex);
                return "";
            }
        }

        /// <summary>
        /// Http Post异步请求方式
        /// </summary>
        /// <param name="strUrl">POST URL</param>
        /// <param name="jsonParamter">请求参数json</param>
        /// <param name="timeout">超时时间(毫秒)</param>
        /// <returns></returns>
        public static async Task<string> HttpPostAsyncJsonData(string strUrl, string jsonParamter, int? timeout = 300000, string skey = "")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strUrl)) return "";
                strUrl = AppendTokenInfo(strUrl);
                Debug.WriteLine("进入发送请求....." + strUrl + "\r\n参数:onlyContent{" + jsonParamter + "}");
                SdkConstant.Log.Debug("Http-Async-POST-URL[请求路径]:" + strUrl + ", Body:" + jsonParamter + ", Timeout:" + timeout);
                string responseContent = "";

                SdkConstant.Log.TraceDebug("begin to invoke http post method");
                #region http请求
                HttpWebRequest request = null;
                //对服务端证书进行有效性校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                request = (HttpWebRequest)WebRequest.Create(strUrl);
                if (timeout != null && timeout > 0)
                {
                    request.Timeout = timeout.Value;
                }
                request.CookieContainer = GetCookieContainer();
                SdkConstant.Log.TraceDebug("begin to create request");
                request.Method = "POST";
                // Set explicitly because only the string of reqContent is copied into the request
                // stream; the StringContent's own Content-Type header is never applied to the
                // HttpWebRequest.
                request.ContentType = "application/json";
                // jsonParamter is sent as-is, encoded as UTF-8, and is not checked as JSON. A null
                // string makes StringContent throw ArgumentNullException, which the catch below
                // turns into "".
                var reqContent = new StringContent(jsonParamter, Encoding.UTF8, "application/json");
                string requestContent = await GetWebRequestContent(request, reqContent);
                #region 请求监听
                responseContent = await GetWebResponseAsync(request, 1, skey: skey);
                #endregion
                #endregion
                Debug.WriteLine("请求完成，原始应答内容:" + responseContent);
                Debug.WriteLine("解析完成，原始应答内容:" + responseContent);
                SdkConstant.Log.Debug("Http-Async-POST完成-发挥结果:" + responseContent);
                return responseContent;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("*发生异常-" + strUrl + "\r\n" + ex.Message + "\r\n" + ex.StackTrace);
                SdkConstant.Log.Error("http post error", ex);
                return "";
            }
        }
        #region 文件上传下载
        
        #region 文件下载
        /// <summary>
        /// Http下载文件
        /// </summary>
        /// <param name="downFileUrl">下载链接，绝对路径</param>
        /// <param name="savePath">文件保存的路径，绝对路径</param>
        /// <param name="isOverride">已存在相同文件，是否覆盖</param>
        /// <returns></returns>
        public bool HttpDownFile(string downFileUrl, string savePath, bool isOverride = true)
        {
            // Any exception, whether a connection failure, a WebException for an error status or a
            // file error, makes the method return false.
            try
            {
                // Adds access_token when AccessToken is set. The directory of savePath is created
                // when missing; a bare file name gives an empty directory name, CreateDirectory
                // throws, and the method returns false.
                downFileUrl = AppendTokenInfo(downFileUrl);
                string path = Path.GetDirectoryName(savePath);
                //目录不存在则创建
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                //对服务端证书进行有效性校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(downFileUrl);//发送请求并获取相应回应数据
                // The GET is sent and its response headers received before the local file is
                // checked, so even a skipped download costs one request.
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                Stream responseStream = response.GetResponseStream();
                //创建本地文件写入流
                FileInfo file = new FileInfo(savePath);
                if (file.Exists)
                {
                    // With isOverride false, an existing file counts as success whatever its size
                    // or content: the response is closed unread and true is returned.
                    if (!isOverride)
                    {//是否覆盖
                        response.Close();
                        return true;
                    }
                    else
                    {
                        // The file must be deleted first because FileMode.CreateNew below throws
                        // IOException when the file exists.
                        File.Delete(savePath);
                    }
                }
                // FileShare.ReadWrite lets other handles read or write the file while it is being
                // filled.
                Stream stream = new FileStream(savePath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite);
                try
                {
                    // Copies in 4096-byte chunks. Read returns 0 only at the end of the response
                    // body, which ends the loop.
                    byte[] bArr = new byte[4096];
                    int size = 0;
                    size = responseStream.Read(bArr, 0, bArr.Length);
                    while (size > 0)
                    {
                        stream.Write(bArr, 0, size);
                        size = responseStream.Read(bArr, 0, bArr.Length);
                    }
                }
                finally
                {
                    // The finally block closes the response stream and the file even if a read or
                    // write throws, so the file handle is released before the outer catch returns
                    // false.
                    responseStream.Dispose();
                    stream.Close();
                }
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }
        #endregion

        #region HttpDownFile 多线程文件下载，然后合成文件

        public bool HttpDownFile(TransferFileModel transFile, TransportInfo transInfo = null, Dictionary<string, string> keyValues = null, string skey = "")
        {
            // Any exception not handled inside is logged with transFile's URL and yields false. A
            // null transFile throws at the first property access and ends up here, where the
            // null-conditional keeps the log call from throwing again.
            try
            {
                // With no target path, the local file name comes from FileHelper applied to the
                // download URL.
                if (string.IsNullOrEmpty(transFile.FileFullName))
                {
                    transFile.FileFullName = FileHelper.GetFileFullNameByUrlPath(transFile.DownFileUrl);
                }

                HttpWebResponse response = null;
                string downFileUrl = transFile.DownFileUrl;
                // isAdd is false, so AppendTokenInfo returns the URL text unchanged and no
                // access_token is added on this path.
                downFileUrl = AppendTokenInfo(downFileUrl, false, keyValues);

                //文件路径
                string path = Path.GetDirectoryName(transFile.FileFullName);
                //目录不存在则创建
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                //对服务端证书进行有效性校验
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                // tranFileSize is the byte offset to resume from and is sent as the Range start.
                // totalSize keeps the local file's length found below and is the basis for the
                // per-part size of a multi-part download. Both stay 0 when no local file exists.
                long tranFileSize=0;//文件已传输大小  
                long totalSize = 0;
                Stopwatch watchTotal;
                // Quotes are stripped so that a stored ETag such as "abc" compares equal to the
                // server's Etag header after the same stripping. ServerETag starts as the caller's
                // value.
                if (!string.IsNullOrEmpty(transFile.ETag))
                {
                    transFile.ETag = transFile.ETag.Replace("\"", "");
                    transFile.ServerETag = transFile.ETag;
                }

                // A default TransportInfo lets the timing and count updates below run without null
                // checks; a caller that passes none simply does not see the totals.
                if (transInfo == null) transInfo = new TransportInfo();
                //是否支持断点下载
                var isMinEnable = transFile.ETag == "MINENABLE";

                // An ETag of exactly MINENABLE (case-sensitive, after quote stripping) selects the
                // multi-part resumable path; any other value, including null, selects the
                // single-stream path. transFile is registered with the TransportSkeletonMgr
                // singleton before any network work, so the OnTransferChild progress calls below
                // concern a file it already tracks.
                var sktMgr = TransportSkeletonMgr.Instance;
                sktMgr.AddTransFile(transFile);//增加多线程传输
                // Duration in milliseconds of the latest timed request; it is added to transInfo
                // and written into reports.
                var singleTime = 0;

                // An existing local file decides between skipping the download, resuming it and
                // restarting it.
                if (IsFileExists(transFile.FileFullName))
                {
                    totalSize = tranFileSize = (new FileInfo(transFile.FileFullName)).Length;
                    // Single-stream path: a HEAD request fetches the remote length and Etag
                    // without the body.
                    if (!isMinEnable)//传统下载方式
                    {
                        long fileLength = tranFileSize;
                        HttpWebRequest downloadRequest = (HttpWebRequest)WebRequest.Create(downFileUrl);
                        downloadRequest.CookieContainer = GetCookieContainer();
                        downloadRequest.Method = "HEAD";
                        // Started just before GetResponse, so the elapsed time covers connecting
                        // and receiving headers. The catch blocks read the same stopwatch for
                        // failure durations.
                        watchTotal = Stopwatch.StartNew();
                        try
                        {
                            response = (HttpWebResponse)downloadRequest.GetResponse();
                            singleTime = (int)watchTotal.Elapsed.TotalMilliseconds;
                            transInfo.TransferDownTimeMilSec += singleTime;
                            transInfo.LogResponse(response);
                            // ContentLength is -1 when the server sends no Content-Length header.
                            fileLength = (long)response.ContentLength;

                            string fileName = Path.GetFileName(transFile.FileFullName);
                            // Applies only when the caller supplied an ETag. If the server's Etag,
                            // with quotes removed, equals it, a Success report with the HEAD
                            // duration goes into the SQLite report table and true is returned
                            // without downloading. A different or missing Etag falls through to
                            // the size check.
                            if (!string.IsNullOrEmpty(transFile.ETag))
                            {//如果指定了etag，则检测本地文件与远程文件是否相等。
                                var npr_etag = response.Headers.Get("Etag");
                                if (!string.IsNullOrEmpty(npr_etag))
                                {
                                    npr_etag = npr_etag.Replace("\"", "");
                                    bool equals = npr_etag == transFile.ETag;
                                    Global.DLogger.LogInformation("Http_DownLoad_File-equalsEtag(" + fileName + "，本地ETag=" + transFile.ETag + "，创建文件的ETag=" + npr_etag + "）远程ETag是否一致：" + equals + ", 耗时" + singleTime+"ms");
                                    if (equals) {
                                        // flushId is a static counter, and each report in this
                                        // method takes the next value.
                                        SdkReportDataMgr.flushId++;
                                        SdkReport sdkReport = new SdkReport();
                                        if (keyValues != null) sdkReport.tag1 = keyValues.SValue(SdkReport.KIT);
                                        sdkReport.FillData(null, null, SdkReportDataMgr.flushId, (long)SdkReportResultCode.Success, reqDuration: singleTime);
                                        List<SdkReport> reports = new List<SdkReport>();
                                        reports.Add(sdkReport);
                                        new SdkReportDataMgr().InsertReport(reports, Global.SdkSQLiteDB);
                                        response.Close();
                                        return true;
                                    }
                                }
                            }
                        }
                        catch(WebException e) {
                            // A failure with no HTTP response, such as a DNS or connection error,
                            // gives default(HttpStatusCode), which is 0. The report code is
                            // WEB_CODE plus the status number: a 404 reply gives WEB_CODE + 404,
                            // and a connection failure gives WEB_CODE + 0. Execution then
                            // continues with response still null.
                            var mHttpStatusCode = e.Response is HttpWebResponse ? ((HttpWebResponse)e.Response).StatusCode : default(HttpStatusCode);
                            // Adds a debug log line only for 412 Precondition Failed; other codes
                            // pass without a log line.
                            OutputLogWhen412(mHttpStatusCode);
                            singleTime = (int)watchTotal.Elapsed.TotalMilliseconds;
                            string err = "文件"+downFileUrl+""+mHttpStatusCode+"，耗时"+singleTime + "ms";
                            Global.DLogger.LogInformation(err);
                            SdkReportDataMgr.flushId++;
                            SdkReport sdkReport = new SdkReport();
                            if (keyValues != null) sdkReport.tag1 = keyValues.SValue(SdkReport.KIT);
                            sdkReport.FillData(null, null, SdkReportDataMgr.flushId, (long)SdkReportResultCode.WEB_CODE+ (long)mHttpStatusCode, err, reqDuration: singleTime);
                            List<SdkReport> reports = new List<SdkReport>();
                            reports.Add(sdkReport);
                            new SdkReportDataMgr().InsertReport(reports, Global.SdkSQLiteDB);
                        }
                        catch (Exception e) {
                            singleTime = (int)watchTotal.Elapsed.TotalMilliseconds;
                            string err = "文件(" + downFileUrl + "）请求header发生异常：" + e.Message + "，耗时" + singleTime + "ms";
                            Global.DLogger.LogInformation(err);
                            SdkReportDataMgr.flushId++;
                            SdkReport sdkReport = new SdkReport();
                            if (keyValues != null) sdkReport.tag1 = keyValues.SValue(SdkReport.KIT);
                            sdkReport.FillData(null, null, SdkReportDataMgr.flushId, (long)SdkReportResultCode.NET_REQ_HEADER_ERR, err, reqDuration: singleTime);
                            List<SdkReport> reports = new List<SdkReport>();
                            reports.Add(sdkReport);
                            new SdkReportDataMgr().InsertReport(reports, Global.SdkSQLiteDB);
                        }
                        // Counts every HEAD attempt that did not end in an ETag match, whether it
                        // succeeded or failed.
                        transInfo.TransferFileCount++;
                    }
                    // A local length at least the remote ContentLength means the file is treated
                    // as complete; for example, local 5000 bytes against remote 5000 returns true.
                    // In the multi-part path and after a failed HEAD, response is null and this
                    // branch is skipped.
                    if (response != null && tranFileSize >= (long)response.ContentLength)
                    {
                        response.Close();
                        return true;
                    }
                    else
                    {
                        // The null-conditional covers the cases where no HEAD response exists.
                        response?.Close();
                        if (isMinEnable)
                        {
                            // Multi-part path: the resume offset comes from the DownSize column
                            // stored for this URL in WT_DOWNSTATUS. Doubling single quotes keeps
                            // the URL a valid SQL string literal. With no row, tranFileSize stays
                            // the local file length.
                            DataTable dt = DataAccessMgr.GetDataTable(Global.SdkSQLiteDB, "SELECT DownSize FROM WT_DOWNSTATUS WHERE URLPATH='" + downFileUrl.Replace("'", "''") + "';");
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                tranFileSize = Convert.ToInt64(dt.Rows[0][0]);
                            }
                        }
                        else   //传统下载方式
                        {
                            // Single-stream path: a local file that is shorter than the remote
                            // one, or could not be checked, is deleted and the download restarts
                            // from byte 0.
                            File.Delete(transFile.FileFullName);
                            tranFileSize = 0;
                        }
                    }
                }

                // The state is set to in progress before the download starts, in both paths.
                transFile.TransferState = TransferState.Trans_Ing;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(downFileUrl);
                // Two-minute timeout for getting the response; the UserAgent is a fixed
                // browser-style string.
                request.Timeout = 120000;
                request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1)";
                // AddRange(N) adds the header Range: bytes=N-, which asks for everything from
                // offset N; with N = 0 it asks for the whole file.
                request.AddRange((int)tranFileSize); //设置Range值,与上面的writeFrom配套使用 
                request.CookieContainer = GetCookieContainer();
                watchTotal = Stopwatch.StartNew();
                // Multi-part path: downThreads is emptied, the singleton's child-progress events
                // are routed to OnDownChildTransfering, and the download is handed to
                // MultiResumeDownFileThred with the file path, the per-part size and the part
                // count.
                if (isMinEnable)
                {//断点下载 
                    transFile.multiCount = GetDownloadSaveMultUnit();
                    // unitSize is the local file length divided by the part count; for example,
                    // 10000000 bytes over 4 parts gives 2500000.
                    int unitSize = (int)(totalSize / transFile.multiCount);
                    downThreads.Clear();
                    sktMgr.TransferChild += new TransportChildHandler(OnDownChildTransfering);
                    MultiResumeDownFileThred(downFileUrl, transFile.FileFullName, unitSize, transFile.totalCfgName, transFile.multiCount);
                    // The stopwatch spans the whole MultiResumeDownFileThred call, so the time
                    // added is that of the full multi-part download.
                    watchTotal.Stop();
                    singleTime = (int)watchTotal.Elapsed.TotalMilliseconds;
                    transInfo.TransferDownTimeMilSec += singleTime;
                }
                else{
                    // Single-stream path: any local file was deleted above, so tranFileSize is 0,
                    // the Range asks from byte 0, and OpenOrCreate below makes a new file written
                    // from its start.
                    response = (HttpWebResponse)request.GetResponse();
                    singleTime = (int)watchTotal.Elapsed.TotalMilliseconds;
                    transInfo.TransferDownTimeMilSec += singleTime;
                    transInfo.LogResponse(response);

                    // The response's Etag, quotes included, replaces both ETag and ServerETag; it
                    // is null when the header is missing. HasGetEtag records that the server was
                    // asked.
                    var tmpETag = response.Headers.Get("Etag");
                    transFile.ServerETag = tmpETag;
                    transFile.ETag = tmpETag;
                    transFile.HasGetEtag = true;
                    string etag = "(etag=" + transFile.ETag + ")";
                    Global.DLogger.LogInformation("Http_DownLoad_File-(" + Path.GetFileName(transFile.FileFullName) + etag + "）远程ETag");
                    long fileLength = transFile.FileLength;
                    fileLength = (long)response.ContentLength;
                    FileStream stream = null;
                    // The using blocks dispose the response, its stream and the file stream even
                    // if a read or write throws.
                    using (response)
                    using (Stream responseStream = response.GetResponseStream())
                    using (stream = new FileStream(transFile.FileFullName, FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                    {
                        byte[] bArr = new byte[4096];
                        int size = 0;
                        size = responseStream.Read(bArr, 0, bArr.Length);
                        while (size > 0)
                        {
                            stream.Write(bArr, 0, size);
                            tranFileSize += size;
                            transInfo.TransferBytesSize += size;
                            // Each chunk reports the running byte count with Trans_Ing; after the
                            // last chunk, one Trans_Ok report carries the final total.
                            sktMgr.OnTransferChild(transFile, tranFileSize, (int)TransferState.Trans_Ing, etag);
                            size = responseStream.Read(bArr, 0, bArr.Length);
                        }
                        sktMgr.OnTransferChild(transFile, tranFileSize, (int)TransferState.Trans_Ok, etag);
                        responseStream.Dispose();
                        stream.Close();
                    }
                    // Both counters move only after the body has been copied completely.
                    transInfo.TransferFinishCount += 1;
                    transInfo.TransferFileCount += 1;
                }
                // In the multi-part path, true is returned whenever MultiResumeDownFileThred
                // returns without throwing.
                return true;
            }
            catch (Exception e)
            {
                SdkConstant.Log.Error("HttpDownFile:" + transFile?.DownFileUrl, e);
                return false;
            }
        }

        /// <summary>
        /// Returns true and writes a debug log only for 412 Precondition Failed; any other status
        /// returns false.
        /// </summary>
        private static bool OutputLogWhen412(HttpStatusCode mHttpStatusCode)
        {
            if (mHttpStatusCode == HttpStatusCode.PreconditionFailed)
            {
                SdkConstant.Log.Debug("Http-412:" + mHttpStatusCode);
                return true;
            }
            return false;
        }
        #endregion

        #endregion
        
        
        
        #region 文件上传相关（废弃）
        
        /// <summary>
        /// 功能：分部文件上传工具
        /// 说明：将文件按指定大小(filePartSize-单位KB)分部上传,提高服务端接收
        /// 性能，解决长文件上传问题，1M-1024KB= 1048576
        /// 日期：2013-07-07
        /// </summary>
        public string HttpUploadFile(string strUrl, string uploadFileFullname, int postTimeout = 300000)
        {
            return "";
        }


        public bool HttpPostFile(string destUrl, string srcFile, string destPath, string destName = "", int filePartSize_K = 1024)
        {
            if (!IsFileExists(srcFile)) return false;
            return false;
        }


        public bool HttpPostFile(TransferFileModel transFile, int filePartSize_K = 1024)
        {
            return true;
        }

        /// <summary>
        /// 上传文件分片
        /// </summary>
        /// <param name="destUrl"></param>
        /// <param name="fileUploadDestPath"></param>
        /// <param name="fileName"></param>
        /// <param name="fileExt"></param>
        /// <param name="fileLength"></param>
        /// <param name="filePartCount"></param>
        /// <param name="filePartNum"></param>
        /// <param name="filePartBytes"></param>
        /// <param name="readPartSize"></param>
        /// <param name="lastWriteTime"></param>
        /// <returns></returns>
        private string HttpPostFilePart(string destUrl, string fileUploadDestPath, string fileName, string fileExt, long fileLength, int filePartCount, int filePartNum, byte[] filePartBytes, int readPartSize, string lastWriteTime, string accessToken)
        {
            return "";
        }

        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        private bool IsFileExists(string fileFullName, long fileLength)
        {
            // True only when the file exists and its length equals fileLength exactly. A path that
            // names a directory counts as not existing.
            var fi = new FileInfo(fileFullName);
            return fi.Exists && fi.Length == fileLength;
        }
        /// <summary>
        /// 检查文件是否存在
        /// </summary>
        /// <param name="fileFullName"></param>
        /// <returns></returns>
        private bool IsFileExists(string fileFullName)
        {
            // Checks existence only; the size is not compared.
            var fi = new FileInfo(fileFullName);
            return fi.Exists;
        }

        /// <summary>
        /// Sends a HEAD request, and only a successful status returns true. GetResponse throws
        /// WebException for 4xx and 5xx replies and for timeouts at SdkConstant.DefaultTimeout, and
        /// every exception returns false, so false covers both a missing file and an unreachable
        /// server.
        /// </summary>
        public static bool IsWebFileExists(string fileUrl)
        {
            HttpWebRequest req = null;
            HttpWebResponse res = null;
            try
            {
                fileUrl = AppendTokenInfo(fileUrl);
                req = (HttpWebRequest)HttpWebRequest.Create(fileUrl);
                req.CookieContainer = GetCookieContainer();
                req.Method = "HEAD";
                req.Timeout = SdkConstant.DefaultTimeout;
                res = (HttpWebResponse)req.GetResponse();
                Debug.WriteLine(((int)res.StatusCode).ToString());
                res.Close();
                return true;
            }
            catch (Exception ex) {
                Debug.WriteLine("error:" + ex.Message);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Returns a new, empty container on every call, so cookies never carry from one request to
        /// the next.
        /// </summary>
        public static CookieContainer GetCookieContainer()
        {
            return new CookieContainer();
        }

        #region 阿里云OSS文件
        /// <summary>
        /// 推送单个文件到阿里云OSS
        /// </summary>
        /// <param name="transFileMdl"></param>
        /// <param name="skey"></param>
        /// <returns></returns>
        public bool AliyunPutFile(TransferFileModel transFileMdl, string skey = "")
        {
            // A null model returns false. Otherwise the method rewrites DestENDPOINT and, in one
            // branch, DestBUCKET, along with ETag, ServerETag, TransferState and TransferSize on
            // the model, so the caller sees these changes.
            if (transFileMdl != null)
            {
                SdkConstant.Log.TraceDebug("预备上传文件:" + transFileMdl.DestConfigPath + ", 大小:" + transFileMdl.FileZipLength + ", 阿里云地址:" + transFileMdl.DestENDPOINT + "#" + transFileMdl.DestBUCKET + "/" + transFileMdl.FileFullName);
                ObjectPutBin opb;
                // mustCopy is true when FilePutType equals Create, ignoring case, and is passed
                // through to PutFile.
                bool mustCopy = ("Create".Equals(transFileMdl.FilePutType, StringComparison.OrdinalIgnoreCase));
                // Create is read as a boolean with false as the fallback. When true, the client
                // endpoint is used with the Dest bucket and credentials. Otherwise the server
                // endpoint is used, DestBUCKET is replaced by ClientBUCKET, and the client
                // credentials and bucket are passed as well.
                if (transFileMdl.Create.SValueToBool(false))
                {
                    transFileMdl.DestENDPOINT = transFileMdl.ClientENDPOINT;
                    opb = new ObjectPutBin(transFileMdl.DestENDPOINT, transFileMdl.DestACCESSID, transFileMdl.DestACCESSKEY, transFileMdl.DestBUCKET);
                }
                else
                {
                    transFileMdl.DestENDPOINT = transFileMdl.SrvENDPOINT;
                    transFileMdl.DestBUCKET = transFileMdl.ClientBUCKET;
                    opb = new ObjectPutBin(transFileMdl.DestENDPOINT, transFileMdl.DestACCESSID, transFileMdl.DestACCESSKEY, transFileMdl.DestBUCKET, transFileMdl.ClientACCESSID, transFileMdl.ClientACCESSKEY, transFileMdl.ClientBUCKET);
                }
                // The local file is first compressed and encoded into the zip path. Then the MD5
                // of the uncompressed FileFullName becomes the model's ETag and is compared with
                // the hash that CheckVersion reports for the remote object.
                opb.ZipB64ContentFile(transFileMdl.FileFullName, transFileMdl.ZipFileFullName);
                var localHash = ConvertHelper.ConvertMd5(transFileMdl.FileFullName);
                transFileMdl.ETag = localHash;
                var serverHash = opb.CheckVersion(transFileMdl.FileFullName);
                // There are three outcomes. A remote hash that differs is stored in ServerETag and
                // false is returned without uploading. A matching hash marks the transfer done
                // without uploading. No remote hash starts the upload.
                if (!string.IsNullOrEmpty(serverHash))
                {
                    if (!serverHash.Equals(localHash, StringComparison.OrdinalIgnoreCase))
                    {
                        transFileMdl.ServerETag = serverHash;
                        return false;
                    }
                    else
                    {
                        transFileMdl.TransferState = TransferState.Trans_Ok;
                        // TransferSize is the zipped length cast to int.
                        transFileMdl.TransferSize = (int)transFileMdl.FileZipLength;
                        return true;
                    }
                }
                else
                {
                    SdkConstant.Log.TraceDebug("阿里云目标文件不可用，开始执行文件压缩提交阿里云OSS操作 "+transFileMdl.TransferState);
                    if (!opb.PutFile(transFileMdl.FileZipFullName, mustCopy))
                    {
                        // ServerETag records the cause of a failed upload: the text FILE NOT
                        // Exists when the zip file is missing, otherwise an empty string. The
                        // state becomes Trans_ErrToMax.
                        transFileMdl.ServerETag = new FileInfo(transFileMdl.FileZipFullName).Exists ? string.Empty : "FILE NOT Exists";
                        transFileMdl.TransferState = TransferState.Trans_ErrToMax;
                        return false;
                    }
                    transFileMdl.TransferState = TransferState.Trans_Ok;
                    transFileMdl.TransferSize = (int)transFileMdl.FileZipLength;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 获取 Http POST 请求内容，GET 请求响应内容
        /// <summary>
        /// 获取 POST 请求内容
        /// </summary>
        /// <param name="webRequest">webRequest</param>
        /// <param name="reqContent">HttpContent类型请求内容</param>
        /// <returns></returns>
        private async static Task<string> GetWebRequestContent(WebRequest webRequest, HttpContent reqContent)
        {
            // Method and ContentType must be set before this call, because request properties
            // cannot be changed once the request stream has been obtained. Disposing the writer
            // and the stream finishes the body. Returns the body text, or null after logging if
            // anything throws.
            try
            {
                using (Stream newStream = webRequest.GetRequestStream())
                {
                    using (StreamWriter writer = new StreamWriter(newStream, Encoding.UTF8))
                    {
                        await writer.WriteAsync(await reqContent.ReadAsStringAsync());
                    }
                }
                return await reqContent.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                SdkConstant.Log.TraceDebug("Exception: -1，http error: " + webRequest.RequestUri);
                SdkConstant.Log.Error("http post error", ex);
            }
            return null;
        }

        /// <summary>
        /// 获取请求响应内容
        /// </summary>
        /// <param name="webRequest">webRequest</param>
        /// <returns></returns>
        private static string GetWebResponse(HttpWebRequest webRequest, int isPost, string skey = "")
        {
            // When isPost is above 0, the request stream is obtained and closed before the
            // response is requested.
            var responseContent = string.Empty;
            HttpWebResponse webResponse = null;
            Global.DLogger.LogInformation("to_get_webresponse_server:" + webRequest.RequestUri.ToString());
            try
            {
                if (isPost > 0)
                {
                    using (Stream newStream = webRequest.GetRequestStream())
                    {
                        newStream.Close();
                    }
                }
                // GetResponse throws WebException for error statuses and timeouts. The catch logs
                // it and the method returns null, so HttpGet and the other callers pass null
                // rather than "" on a failed request.
                webResponse = (HttpWebResponse)(webRequest.GetResponse());
                // Reading and decoding are shared with the async path through the HttpWebResponse
                // overload.
                responseContent = GetWebResponse(webResponse, skey);
                return responseContent;
            }
            catch (Exception ex)
            {
                SdkConstant.Log.TraceDebug("Exception: -1，http error: " + webRequest.RequestUri);
                SdkConstant.Log.Error("http response error", ex);
            }
            return null;
        }
        /// <summary>
        /// 获取 GET 请求响应内容，使用GetResponse是同步的。WebResponse  已经阻塞应用程序UI上的窗口在整个请求被发送到服务器端和 响应返回线程。 .
        /// 所以异步调用。
        /// </summary>
        /// <param name="webRequest">webRequest</param>
        /// <returns></returns>
        private async static Task<string> GetWebResponseAsync(HttpWebRequest webRequest, int isPost, string skey="")
        {
            var responseContent = string.Empty;
            HttpWebResponse webResponse = null;
            Global.DLogger.LogInformation("to_get_webresponse_server:" + webRequest.RequestUri.ToString());
            try
            {
                // Same steps as the synchronous version, except that the request stream is flushed
                // and then disposed, and the response is awaited. Reading the body stays
                // synchronous.
                if (isPost > 0)
                {
                    using (Stream newStream = webRequest.GetRequestStream())
                    {
                        await newStream.FlushAsync();
                    }
                }
                webResponse = (HttpWebResponse)(await webRequest.GetResponseAsync());
                responseContent = GetWebResponse(webResponse, skey);
                return responseContent;
            }
            catch (Exception ex)
            {
                Global.DLogger.LogInformation("Exception: -1，http error: " + webRequest.RequestUri);
                SdkConstant.Log.Error("http post error", ex);
            }
            return null;
        }
        private static string GetWebResponse(HttpWebResponse webResponse, string skey = "")
        {
            try
            {
                string responseContent;
                // A null response stream becomes InvalidOperationException, which the catch below
                // turns into null. The body is read as UTF-8 in one piece.
                using (var sr = new StreamReader(webResponse.GetResponseStream() ?? throw new InvalidOperationException(), Encoding.UTF8))
                {
                    //读取响应内容
                    responseContent = sr.ReadToEnd();
                }
                Global.DLogger.LogInformation("支持url.encoding解码吗，如果支持就解码，不支持就不解码: isEncodeUrl" + Global.isEncodeUrl);
                Global.DLogger.LogInformation("detail-responseContent:[" + responseContent + "]");
                // When Global.isEncodeUrl is set, the text is first URL-decoded, so
                // %7B%22a%22%3A1%7D becomes {"a":1}. Then, if skey is given, AES decryption with
                // skey is tried, and its result is kept only when it is non-empty; a null or empty
                // result leaves the decoded text. With the flag off, skey is ignored.
                if (Global.isEncodeUrl)
                {
                    responseContent = EncryptHelper.UrlDecode(responseContent, Encoding.UTF8);
                    if (!string.IsNullOrEmpty(skey))
                    {
                        var decryptResponseContent = EncryptHelper.DecryptByAES(responseContent, skey);
                        if (!string.IsNullOrEmpty(decryptResponseContent))
                        {
                            responseContent = decryptResponseContent;
                        }
                    }
                    Global.DLogger.LogInformation("detail-responseContent:[" + responseContent + "]");
                }
                return responseContent;
            }
            catch (Exception ex)
            {
                SdkConstant.Log.TraceDebug("Exception: -1，http error: " + webResponse.ResponseUri);
                SdkConstant.Log.Error("http response error", ex);
            }
            return null;
        }
        #endregion   
        
        #region AppendTokenInfo

        /// <summary>
        /// 附加登录的token及用户信息
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="isAdd">true为添加token信息；false为移除token信息</param>
        /// <param name="keyValues"></param>
        /// <returns></returns>
        /// <summary>
        /// 登录后的 access_token (LoginHelper 设置), 附加到请求地址上
        /// </summary>
        public static string AccessToken { get; set; }

        /// <summary>
        /// Convert.ToString turns a null URL into an empty string. The URL is returned unchanged
        /// when AccessToken is null or empty, when isAdd is false, or when the text already
        /// contains access_token=. Otherwise the escaped token is added with ? or &amp;: /p?x=1
        /// with token a b becomes /p?x=1&amp;access_token=a%20b. AccessToken is static, so every
        /// thread and instance uses the same value.
        /// </summary>
        private static string AppendTokenInfo(object requestUrl, bool isAdd = true, Dictionary<string, string> keyValues = null)
        {
            string url = Convert.ToString(requestUrl);
            string token = AccessToken;
            if (string.IsNullOrEmpty(token)) return url;
            if (!isAdd || url.Contains("access_token=")) return url;
            return url + (url.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(token);
        }

        /// <summary>
        /// Only the first call logs: it sets the shared flag at once, and later calls return
        /// immediately until isGetServerTime is cleared.
        /// </summary>
        private static void GetServerTime()
        {
            if (isGetServerTime) return;
            isGetServerTime = true;
            SdkConstant.Log.Debug("获取服务端时间");
        }
        #endregion

        public static bool CheckServerResponseData(string keyData, string sign)
        {
            return true;
        }
    }
}
