using Prism.Events;

namespace WELDEDEX.TeacherBoard.CommonUI.Event
{
    /// <summary>
    /// 确认结束倒计时
    /// </summary>
    public class QuitClockEvent : PubSubEvent
    {
    }
}
