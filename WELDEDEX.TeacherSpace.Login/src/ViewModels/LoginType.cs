namespace WELDEDEX.TeacherSpace.Login.ViewModels
{
    /// <summary>
    /// 帐户登录分为：账户登录、手机快捷登录、区域教育网登录和微信登录
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// 账户登录
        /// </summary>
        Account,
        /// <summary>
        /// 手机快捷登录
        /// </summary>
        Phone,
        /// <summary>
        /// 区域教育网登录
        /// </summary>
        Area,
        /// <summary>
        /// 微信登录
        /// </summary>
        Weixin
    }
}
