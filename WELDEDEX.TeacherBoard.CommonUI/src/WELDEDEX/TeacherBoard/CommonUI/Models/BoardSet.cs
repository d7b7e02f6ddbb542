using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Models
{
    /// <summary>
    /// 批注笔设置：颜色 "#RRGGBB"、笔宽高、橡皮宽度和画板编辑模式
    /// </summary>
    public class BoardSet
    {
        public string Color { get; set; } = "#FF5428";
        public double PenWidth { get; set; } = 4;
        public double PenHeight { get; set; } = 4;
        public double EraserWidth { get; set; } = 120;
        public InkCanvasEditingMode InkModel { get; set; } = InkCanvasEditingMode.None;
    }
}
