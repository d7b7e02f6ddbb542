using Prism.Events;
using WELDEDEX.TeacherSpace.CefSharp;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    /// <summary>
    /// 上课窗体全屏/退出全屏
    /// </summary>
    public class WindowsSizeEvent : PubSubEvent<JsRequest> { }
}
