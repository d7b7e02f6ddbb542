namespace lanvoto.reader.View
{
    /// <summary>
    /// 鼠标在缩略图选择框上的位置(TextbookThumb)
    /// </summary>
    public enum MouseHitType
    {
        None,
        Body,
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
        Top,
        Bottom,
        Left,
        Right
    }
}
