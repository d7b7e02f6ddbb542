namespace WELDEDEX.TeacherSpace.Core.Model
{
    public enum ELogLevel
    {
        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// 信息
        /// </summary>
        Info,
        /// <summary>
        /// 安装
        /// </summary>
        Install,
        /// <summary>
        /// 登录
        /// </summary>
        Login,
        /// <summary>
        /// 退出登录
        /// </summary>
        Logout,
        /// <summary>
        /// 提示
        /// </summary>
        Warn,
        /// <summary>
        /// 致命
        /// </summary>
        FATAL,
        /// <summary>
        /// 调试
        /// </summary>
        Debug,
    }
}
