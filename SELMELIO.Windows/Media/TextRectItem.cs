namespace SELMELIO.Windows.Media
{
    /// <summary>One rectangle of found text on a PDF page (a text search result item).</summary>
    public class TextRectItem
    {
    }
}
