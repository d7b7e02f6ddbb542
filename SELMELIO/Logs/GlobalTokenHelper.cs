namespace SELMELIO.Logs
{
    /// <summary>文件传输时发送的访问令牌；登录后设置</summary>
    public static class GlobalTokenHelper
    {
        public static string FileAccessToken { get; set; }
    }
}
