namespace WELDEDEX.TeacherSpace.Styles
{
    public static class StylesConst
    {
        public const string ImageFolder = "/WELDEDEX.TeacherSpace.Styles;component/Images/";

        /// <summary>
        /// 本程序集中图片的 pack 路径，如 "ppt.png" 或 "leftSide/menu_home.svg"；无图片时为 ""
        /// </summary>
        public static string GetImage(string name)
        {
            return string.IsNullOrEmpty(name) ? "" : ImageFolder + name;
        }
    }
}
