namespace SELMELIO.Controls.Enums
{
    /// <summary>画笔类型</summary>
    public enum PaintBrushType
    {
        画笔,
        荧光笔
    }

    /// <summary>画笔操作：绘制（None）、直线、波浪线、高亮、擦除或清空</summary>
    public enum SelectType
    {
        None,
        划线,
        波浪线,
        Highlight,
        橡皮,
        清空
    }

    /// <summary>笔迹粗细</summary>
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

    /// <summary>画笔菜单中选定的设置</summary>
    public class PaintBrushInfo
    {
        public PaintBrushType PaintBrushType { get; set; }

        public SelectType SelectType { get; set; }

        public BrushesType BrushesType { get; set; }

        public StrokeColorType PencilColorType { get; set; }

        public StrokeColorType HighlightColorType { get; set; }

        /// <summary>菜单未选工具而退出编辑时为 true</summary>
        public bool ExitEdite { get; set; }
    }
}
