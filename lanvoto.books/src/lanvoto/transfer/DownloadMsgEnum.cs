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
        AuthorityError = 4, //授权错误
        TBUC_IS_CONFLICT = 5, //教材与用户冲突
        UserStateError = 6, //用户状态错误
        AccountStateException = 7, //账号状态异常
    }
}
