/*
 * Holds an internal static key string for use inside this assembly.
 */
namespace lanvoto.utility.Paramter
{
    class SecurityConst
    {
        internal static readonly string SecurityKey = "SECURITY_KEY_PLACEHOLDER";
    }
}
