/*
 * Plain data holder pairing a sender object with X and Y values.
 */
namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    public class MoveImageArgs
    {
        public object sender { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
