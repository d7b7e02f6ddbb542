namespace SELMELIO.Configuration
{
    /// <summary>Id of the signed-in account, used in log lines.</summary>
    public static class LoginContext
    {
        public static string LoginId { get; set; }
    }
}
