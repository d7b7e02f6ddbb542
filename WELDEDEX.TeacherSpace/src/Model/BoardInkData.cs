using System.Windows.Ink;

namespace WELDEDEX.TeacherSpace.Model
{
    /// <summary>
    /// 所放映课程中一页的白板笔迹，教师回到该页时恢复
    /// </summary>
    public class BoardInkData
    {
        public StrokeCollection Strokes { get; set; }
    }
}
