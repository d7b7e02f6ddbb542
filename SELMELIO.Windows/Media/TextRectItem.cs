namespace SELMELIO.Windows.Media
{
    /// <summary>PDF 页面上查找到的文本的一个矩形（文本搜索结果项）</summary>
    public class TextRectItem
    {
    }
}
