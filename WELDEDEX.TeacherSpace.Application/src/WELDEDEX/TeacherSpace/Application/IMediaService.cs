using WELDEDEX.TeacherSpace.Application.RequestData;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core.Model;
using System.Threading.Tasks;

namespace WELDEDEX.TeacherSpace.Application
{
    /// <summary>
    /// 媒体资源接口
    /// </summary>
    public interface IMediaService
    {
        /// <summary>
        /// 获取媒体资源详情
        /// </summary>
        /// <param name="id"></param>       
        ResponseResult<MediaFileInfo> GetMediaInfo(string id);
        /// <summary>
        /// 媒体资源回调
        /// </summary>
        /// <param name="id"></param>
        ResponseResult<CallBackMediaInfo> MediaCallback(string id);

        /// <summary>
        /// 获取签名地址
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        ResponseResult<MediaSignatureBody> GetSignatureUrl(MediaSignature data);

        /// <summary>
        /// 将文件上传到OBS
        /// </summary>
        /// <param name="url">上传后文件访问路径</param>
        /// <param name="filePath">指定地址格式：cloud/Resource/2022/03/25/uuid.mp4</param>
        /// <returns></returns>
        Task<bool> UploadFileToObs(string url, string filePath);
    }
}
