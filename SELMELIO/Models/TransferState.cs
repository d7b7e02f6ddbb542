namespace SELMELIO.Models
{
    /// <summary>
    /// State of a transfer (a textbook, a chapter or a file). The parts grew their own names for the same
    /// states; they all live here as one set. Values are stored as int in the local database.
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
    /// Direction of a transfer.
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
    /// Which server or storage a file address belongs to.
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
