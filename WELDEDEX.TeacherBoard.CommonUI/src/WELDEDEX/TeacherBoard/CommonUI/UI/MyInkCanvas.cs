using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.UI
{
    /// <summary>
    /// 画布：笔迹实时渲染器换成 InkBoardRender，以便把落笔、移动、抬笔的点转发出去（手机同步）
    /// </summary>
    public class MyInkCanvas : InkCanvas
    {
        public MyInkCanvas()
        {
            InkBoardRender = new InkBoardRenderer();
            DynamicRenderer = InkBoardRender;
        }

        public InkBoardRenderer InkBoardRender { get; }
    }
}
