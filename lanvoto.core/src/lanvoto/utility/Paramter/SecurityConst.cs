/*
 * Holds one assembly-internal key string, typed as object, in a region labelled for sensitive-data
 * encryption.
 */
using System.Windows;

namespace lanvoto.utility.Paramter
{
    /// <summary>
    /// 安全类常量
    /// </summary>
    internal class SecurityConst
    {
        #region 敏感信息加密用密钥

        internal static readonly object SecurityKey = "<SECURITY_KEY>";

        #endregion
    }
}
