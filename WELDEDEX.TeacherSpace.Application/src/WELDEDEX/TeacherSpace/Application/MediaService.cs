using RestSharp;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Application.RequestData;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
using EVDEVAN.TeacherSpace.Application;

namespace WELDEDEX.TeacherSpace.Application
{
    public class MediaService: RequestService, IMediaService
    {
        private ILog _log;
        public MediaService(ILog log)
        {
            _log = log;
        }
        /// <summary>
        /// 获取媒体信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ResponseResult<MediaFileInfo> GetMediaInfo(string id)
        {
            ResponseResult<MediaFileInfo > result = new ResponseResult<MediaFileInfo>();

            try
            {
                RestRequest request = new RestRequest($"/api/media/api/v1/media/getMediaInfo/{id}");
                result = restClient.Get<ResponseResult<MediaFileInfo>>(request).Data;
            }
            catch(Exception ex)
            {
                _log.Error(ex, $"{nameof(GetMediaInfo)}");
            }

            return result;
        }
        /// <summary>
        /// 获取上传签名
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResponseResult<MediaSignatureBody> GetSignatureUrl(MediaSignature data)
        {
            ResponseResult<MediaSignatureBody> result = new ResponseResult<MediaSignatureBody>();
            try
            {
                RestRequest request = new RestRequest("/api/media/api/v1/media/getSignatureUrl", Method.POST);

                request.AddJsonBody(data);

                var repos = restClient.Post<ResponseResult<MediaSignatureBody>>(request);
                if (repos.Data.Code != 0)
                {
                    throw new Exception(repos.Data.ToJson());
                }
                result = repos.Data;
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(GetSignatureUrl)}");
            }

            return result;

        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public async Task<bool> UploadFileToObs(string url, string filePath)
        {
            FileStream fileStream = null;
            try
            {
                var name = Path.GetFileName(filePath);

                fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                byte[] bytes = new byte[fileStream.Length];
                fileStream.Read(bytes, 0, bytes.Length);

                var content = new ByteArrayContent(bytes);
                content.Headers.TryAddWithoutValidation("Content-Type", "text/plain");

                (await EVDEVAN.TeacherSpace.Application.RequestService.httpClient.PutAsync(url, content)).EnsureSuccessStatusCode();

                fileStream.Close();
                fileStream.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(UploadFileToObs)}");
                return false;
            }
            finally
            {
                fileStream?.Dispose();
            }

            return true;
        }
        /// <summary>
        /// 回传媒体信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ResponseResult<CallBackMediaInfo> MediaCallback(string id)
        {
            ResponseResult<CallBackMediaInfo> result = new ResponseResult<CallBackMediaInfo>() ;
            try
            {
                RestRequest request = new RestRequest($"/api/media/api/v1/media/callback");
                request.AddParameter("id", id);
                request.AddParameter("getDate", DateTime.Now.ToTicks());
                result = restClient.Get<ResponseResult<CallBackMediaInfo>>(request).Data;
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(MediaCallback)}");
            }

            return result;
        }
    }
}
