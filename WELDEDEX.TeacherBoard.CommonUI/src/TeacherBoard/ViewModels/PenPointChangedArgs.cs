/*
 * Carries a pen status string and the pen's integer X and Y coordinates.
 */
namespace TeacherBoard.ViewModels
{
    /// <summary>
    /// 电子笔移动参数
    /// </summary>
    public class PenPointChangedArgs
    {
        public string Status { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
}
