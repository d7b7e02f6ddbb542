namespace lanvoto.core.View
{
    /// <summary>
    /// 确认退出时的处理（ExitTip.ExitHandleCallBack）
    /// </summary>
    public delegate void ExitHandle();
}
