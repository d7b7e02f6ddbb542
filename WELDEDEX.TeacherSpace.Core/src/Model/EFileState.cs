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
        UploadError,
        // 课件打开/编辑（DataManager 退出时重置）
        Openning,
        Opened,
        Changing,
        Changed,
        PPTEditing,
        // 课件同步（首页）
        下载中,
        上传中,
        需要下载,
        需要上传,
        需要同步,
        已删除,
        编辑后被删除,
        留守客户端,
        // 上课时的资源下载
        start_dowload,
        local_exist,
        download_finish,
        fail_download,
        cancel
    }
}
