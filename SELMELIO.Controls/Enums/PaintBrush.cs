namespace SELMELIO.Controls.Enums
{
    /// <summary>Pen of the drawing tool.</summary>
    public enum PaintBrushType
    {
        画笔,
        荧光笔
    }

    /// <summary>What the drawing tool does: draw (None), line, wavy line, highlight, erase or clear.</summary>
    public enum SelectType
    {
        None,
        划线,
        波浪线,
        Highlight,
        橡皮,
        清空
    }

    /// <summary>Stroke thickness.</summary>
    public enum BrushesType
    {
        细,
        中,
        粗
    }

    public enum StrokeColorType
    {
        黑色,
        红色,
        绿色,
        蓝色,
        黄色
    }

    /// <summary>Settings chosen in the drawing tool menu.</summary>
    public class PaintBrushInfo
    {
        public PaintBrushType PaintBrushType { get; set; }

        public SelectType SelectType { get; set; }

        public BrushesType BrushesType { get; set; }

        public StrokeColorType PencilColorType { get; set; }

        public StrokeColorType HighlightColorType { get; set; }

        /// <summary>True when the menu closes editing without choosing a tool.</summary>
        public bool ExitEdite { get; set; }
    }
}
