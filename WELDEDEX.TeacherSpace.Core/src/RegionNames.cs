namespace WELDEDEX.TeacherSpace.Core
{
    /// <summary>
    /// 界面布局
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// 内容区布局
        /// </summary>
        public const string ContentRegion = "ViewARegion";
        public const string CefSharpRegion = "CefSharpViewRegion";
        /// <summary>
        /// 登录页布局
        /// </summary>
        public const string ContentLoginRegion = "ContentLoginRegion";
       
    }
}
