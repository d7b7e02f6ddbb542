using System.Windows.Ink;

namespace WELDEDEX.TeacherSpace.Model
{
    /// <summary>
    /// The whiteboard ink kept for one page of the course on show, restored when the teacher comes back to it.
    /// </summary>
    public class BoardInkData
    {
        public StrokeCollection Strokes { get; set; }
    }
}
