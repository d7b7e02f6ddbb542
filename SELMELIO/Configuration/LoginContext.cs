namespace SELMELIO.Configuration
{
    /// <summary>当前登录账号的id，写入日志行</summary>
    public static class LoginContext
    {
        public static string LoginId { get; set; }
    }
}
