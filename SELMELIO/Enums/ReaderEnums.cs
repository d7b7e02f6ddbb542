namespace SELMELIO.Enums
{
    /// <summary>阅读器工具菜单的各项</summary>
    public enum OperatorMenueType
    {
        Logo,
        StartClass,
        Courseware,
        NoteInput,
        NoteList,
        BookMark,
        Screenshot,
        Spotlight,
        Timer,
        Tool,
        Blackboard
    }

    /// <summary>
    /// 页面上资源标注的类型（AnnotContentModel.ResType）：1 热区，4 热区截图，5 用户资源，6 笔记
    /// </summary>
    public enum ResTypeEnums
    {
        NQ = 1,
        NQScreenShoot = 4,
        UserRes = 5,
        NoteRes = 6
    }

    /// <summary>热区资源的显示方式（ResourcesModel.LinkType）：图片、文字或矩形</summary>
    public enum ResLinkTypeEnums
    {
        PicRes = 1,
        TextRes = 2,
        RectangleRes = 3
    }
}
