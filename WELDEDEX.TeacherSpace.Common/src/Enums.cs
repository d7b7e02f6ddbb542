namespace WELDEDEX.TeacherSpace.Common
{
    /// <summary>
    /// 接口返回码（ResponseResult.Code）
    /// </summary>
    public enum ResultCodeEnum
    {
        SUCCESS = 0
    }

    /// <summary>
    /// 提示框类型
    /// </summary>
    public enum EDialogType
    {
        None,
        Info,
        Warning,
        Error,
        Success
    }

    /// <summary>
    /// 打开或加载中
    /// </summary>
    public enum OpenOrLoadingType
    {
        Open,
        Loading
    }
}
