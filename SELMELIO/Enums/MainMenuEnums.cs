namespace SELMELIO.Enums
{
    /// <summary>阅读器左侧菜单的页面；0（None）为含六类资源的"我的资源"页</summary>
    public enum MainMenuEnums
    {
        None = 0,
        ReadBook,
        LinkRes,
        StudentOrNot,
        FullbackTest,
        ArrangeWork
    }
}
