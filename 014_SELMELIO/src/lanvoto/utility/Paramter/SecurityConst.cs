namespace lanvoto.utility.Paramter
{
    class SecurityConst
    {
        internal static readonly object SecurityKey = "SECURITY_KEY_PLACEHOLDER";
    }
}
