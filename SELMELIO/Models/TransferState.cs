namespace SELMELIO.Models
{
    /// <summary>
    /// 传输（教材、章节或文件）的状态。各部分对同一状态各有叫法，这里合为一组；本地数据库中以int保存
    /// </summary>
    public enum TransferState
    {
        NoStart = 0,
        Wait,
        Waiting,
        Waitting,
        WaitDownload,
        WaitTransfer,
        Pending,
        WAIT,
        Start,
        Find,
        Download,
        Downloading,
        DownLoading,
        Uploading,
        Transfer,
        Transfers,
        Transfering,
        Transferring,
        Transing,
        TRANSING,
        Trans_Ing,
        OPENING,
        Pause,
        Paused,
        PAUSE,
        Suspend,
        Suspended,
        RESUME,
        Restore,
        Update,
        Cancel,
        Canceled,
        Abort,
        ABORT,
        Complete,
        Completed,
        CompleteSuccess,
        Success,
        Finish,
        Finished,
        Downloaded,
        Transfered,
        Transferred,
        Trans_Ok,
        eTsCompleted,
        Flag,
        Error,
        Failed,
        Faied,
        FAILED,
        CompleteError,
        CopyError,
        Trans_ErrToMax,
        STATE_CONFIRM_DOWNLOAD,
        STATE_DOWNLOADING,
        STATE_DOWNLOADING_TEXTBOOK,
        STATE_DOWNLOADING_PAUSE,
        STATE_PAUSED_TEXTBOOK,
        STATE_DOWNLOADED,
        STATE_DOWNLOAD_FINISHED
    }

    /// <summary>
    /// 传输方向
    /// </summary>
    public enum TransferType
    {
        Download = 0,
        Upload = 1,
        UpLoad = Upload,
        UPLOAD = Upload,
        Read = 2
    }

    /// <summary>
    /// 文件地址所属的服务器或存储
    /// </summary>
    public enum DeviceFlags
    {
        PC = 0,
        Win,
        User,
        SERVER,
        CLOUD,
        EPEP,
        ResourceNetFile,
        CentralMaterialSrv,
        CentralResourcesSrv,
        CentralUserResourcesSrv,
        CentralImageSrv,
        ResourceUploaderSrv
    }
}
