using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 对象存储 (OSS) 上一个文件的上传: 对象地址为 {endpoint}/{bucket}/{文件名}; 复制源为 client 一组参数
    /// </summary>
    public class ObjectPutBin
    {
        private readonly string mEndpoint;
        private readonly string mBucket;
        private readonly string mAccessId;
        private readonly string mAccessKey;
        private readonly string mSrcBucket;
        private string mObjectName;

        public ObjectPutBin(string endpoint, string accessId, string accessKey, string bucket, string srcAccessId = null, string srcAccessKey = null, string srcBucket = null)
        {
            mEndpoint = (endpoint ?? string.Empty).TrimEnd('/');
            mAccessId = accessId;
            mAccessKey = accessKey;
            mBucket = bucket;
            mSrcBucket = srcBucket;
        }

        /// <summary>
        /// 把文件压缩 (gzip) 到 zipFullName, 对象名取原文件名
        /// </summary>
        public void ZipB64ContentFile(string fileFullName, string zipFullName)
        {
            mObjectName = Path.GetFileName(fileFullName);
            using (var src = File.OpenRead(fileFullName))
            using (var gz = new GZipStream(File.Create(zipFullName), CompressionMode.Compress))
            {
                src.CopyTo(gz);
            }
        }

        /// <summary>
        /// 服务端对象的 ETag; 对象不存在或不可用时为 null
        /// </summary>
        public string CheckVersion(string fileFullName)
        {
            try
            {
                var request = CreateRequest(mBucket, Path.GetFileName(fileFullName), "HEAD");
                using (var response = request.GetResponse())
                {
                    return response.Headers.Get("ETag")?.Trim('"');
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// 上传; mustCopy 时先尝试从源 bucket 复制
        /// </summary>
        public bool PutFile(string zipFullName, bool mustCopy)
        {
            try
            {
                var request = CreateRequest(mBucket, mObjectName ?? Path.GetFileName(zipFullName), "PUT");
                if (mustCopy && !string.IsNullOrEmpty(mSrcBucket))
                {
                    request.Headers.Add("x-oss-copy-source", "/" + mSrcBucket + "/" + mObjectName);
                    request.ContentLength = 0;
                }
                else
                {
                    using (var src = File.OpenRead(zipFullName))
                    {
                        request.ContentLength = src.Length;
                        using (var rs = request.GetRequestStream())
                        {
                            src.CopyTo(rs);
                        }
                    }
                }
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                SdkConstant.Log.Error("PutFile:" + zipFullName, ex);
                return false;
            }
        }

        private HttpWebRequest CreateRequest(string bucket, string objectName, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(mEndpoint + "/" + bucket + "/" + Uri.EscapeDataString(objectName));
            request.Method = method;
            request.Headers.Add("x-oss-access-id", mAccessId ?? string.Empty);
            request.Timeout = SdkConstant.DefaultTimeout;
            return request;
        }
    }
}
