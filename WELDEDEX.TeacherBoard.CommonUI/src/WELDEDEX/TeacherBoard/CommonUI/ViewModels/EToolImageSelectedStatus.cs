namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public enum EToolImageSelectedStatus
    {
        Arrow,
        Pen,
        Eraser,
        ZoomOut,
        ZoomIn,
        Rotate,
        Undo,
        Redo,
        Clear,
        Move,
        MoveEnd,
    }
}
