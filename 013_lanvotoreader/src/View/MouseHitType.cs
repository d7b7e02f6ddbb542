namespace lanvoto.reader.View
{
    /// <summary>
    /// Where the mouse is on the thumbnail's selection rectangle (TextbookThumb).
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
