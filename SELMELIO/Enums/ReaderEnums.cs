namespace SELMELIO.Enums
{
    /// <summary>Entries of the reader's tool menu.</summary>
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
    /// Kind of a resource annotation on a page (AnnotContentModel.ResType): 1 hot zone, 4 screenshot
    /// of a hot zone, 5 user resource, 6 note.
    /// </summary>
    public enum ResTypeEnums
    {
        NQ = 1,
        NQScreenShoot = 4,
        UserRes = 5,
        NoteRes = 6
    }

    /// <summary>How a hot-zone resource is shown (ResourcesModel.LinkType): picture, text or rectangle.</summary>
    public enum ResLinkTypeEnums
    {
        PicRes = 1,
        TextRes = 2,
        RectangleRes = 3
    }
}
