using Prism.Events;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;

namespace WELDEDEX.TeacherBoard.CommonUI.Event
{
    /// <summary>
    /// 画板要求工具栏切换工具（如自动回到箭头）
    /// </summary>
    public class ToolOperateEvent : PubSubEvent<EToolSelectedStatus>
    {
    }
}
