namespace lanvoto.transfer
{
    /// <summary>
    /// 下载消息通知（教材ID，消息，消息类型）
    /// </summary>
    public delegate void NotifyDownloadMessage(string tbId, string msg, DownloadMsgEnum msgType);
}
