namespace lanvoto.utility.Paramter
{
    /// <summary>
    /// 数据安全相关
    /// </summary>
    class SecurityConst
    {
        /// <summary>
        ///安全密钥
        /// </summary>
        internal static readonly string SecurityKey = "<security-key>";
    }
}
