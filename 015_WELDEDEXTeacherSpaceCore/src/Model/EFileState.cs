using System;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    ///  文件状态
    /// </summary>
    [Serializable]
    public enum EFileState
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 开始
        /// </summary>
        Start,
        /// <summary>
        /// 下载
        /// </summary>
        Downloading,
        /// <summary>
        /// 上传
        /// </summary>
        Uploading,
        /// <summary>
        /// 完成
        /// </summary>
        Finish,
        CantDownload,
        Error,
        UploadError
    }
}
