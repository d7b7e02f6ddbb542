/*
 * Holds one internal static key string for code in the same assembly.
 */
namespace lanvoto.utility.Paramter
{
    class SecurityConst
    {
        internal static readonly string SecurityKey = "YOUR_SECURITY_KEY";
    }
}
