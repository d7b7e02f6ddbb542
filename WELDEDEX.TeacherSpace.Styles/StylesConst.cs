namespace WELDEDEX.TeacherSpace.Styles
{
    public static class StylesConst
    {
        public const string ImageFolder = "/WELDEDEX.TeacherSpace.Styles;component/Images/";

        /// <summary>
        /// Pack path of an image of this assembly, e.g. "ppt.png" or "leftSide/menu_home.svg"; "" for no image.
        /// </summary>
        public static string GetImage(string name)
        {
            return string.IsNullOrEmpty(name) ? "" : ImageFolder + name;
        }
    }
}
