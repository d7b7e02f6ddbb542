namespace lanvoto.transfer
{
    /// <summary>
    /// 下载信息
    /// </summary>
    public enum DownloadMsgEnum
    {
        Info = 0,       //提示信息
        Error = 1,      //文件下载错误
        NetError = 2,   //网络连接
        NoPermission = 3, //无权限
    }
}
