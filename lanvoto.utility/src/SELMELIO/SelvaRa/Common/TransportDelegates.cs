using SELMELIO.Models;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 已传输的字节数
    /// </summary>
    public delegate void TransportFinishSize(long finishSize);

    /// <summary>
    /// 文件传输进度 (已传输字节数, 传输状态)
    /// </summary>
    public delegate void TransportFileHandler(TransferFileModel transFile, long transSize, int transState);

    /// <summary>
    /// 子线程传输进度 (已传输字节数, 传输状态, 说明)
    /// </summary>
    public delegate void TransportChildHandler(TransferFileModel transFile, long transSize, int transState, string message);
}
