namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 运行环境常量
    /// </summary>
    public static class AppEnvironment
    {
        public const char PATH_SPLIT = '\\';
    }
}
