namespace SELMELIO.SelvaRa.View
{
    /// <summary>
    /// 运行环境：是否在课堂（上课）模式下运行
    /// </summary>
    internal static class Environment
    {
        public static bool IsClassRoom { get; set; }
    }
}
