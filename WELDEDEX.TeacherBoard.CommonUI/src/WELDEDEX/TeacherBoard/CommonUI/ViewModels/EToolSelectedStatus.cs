/*
 * Names six tool selection states, numbered 0 to 5 in declared order, so Arrow is the default
 * value.
 */
namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public enum EToolSelectedStatus
    {
        Arrow,
        Pen,
        Eraser,
        Timer,
        Phone,
        Clear,
    }
}
