namespace SELMELIO.Logs
{
    /// <summary>Access token sent with file transfers; set after sign-in.</summary>
    public static class GlobalTokenHelper
    {
        public static string FileAccessToken { get; set; }
    }
}
