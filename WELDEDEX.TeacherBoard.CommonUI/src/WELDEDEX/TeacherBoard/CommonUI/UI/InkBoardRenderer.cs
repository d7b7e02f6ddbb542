using System;
using System.Windows.Input.StylusPlugIns;

namespace WELDEDEX.TeacherBoard.CommonUI.UI
{
    /// <summary>
    /// 笔迹实时渲染器，渲染照常，另把笔的按下/移动/抬起原始输入作为事件抛出（在笔输入线程上）
    /// </summary>
    public class InkBoardRenderer : DynamicRenderer
    {
        public event Action<RawStylusInput> StylusDownEvent;
        public event Action<RawStylusInput> StylusMoveEvent;
        public event Action<RawStylusInput> StylusUpEvent;

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            base.OnStylusDown(rawStylusInput);
            StylusDownEvent?.Invoke(rawStylusInput);
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            base.OnStylusMove(rawStylusInput);
            StylusMoveEvent?.Invoke(rawStylusInput);
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            base.OnStylusUp(rawStylusInput);
            StylusUpEvent?.Invoke(rawStylusInput);
        }
    }
}
