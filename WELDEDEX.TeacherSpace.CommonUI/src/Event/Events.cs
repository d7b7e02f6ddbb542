using Prism.Events;

namespace WELDEDEX.TeacherSpace.CommonUI.Event
{
    /// <summary>
    /// 幻灯片放映上一个动画
    /// </summary>
    public class PreAniEvent : PubSubEvent
    {
    }

    /// <summary>
    /// 幻灯片放映下一个动画
    /// </summary>
    public class NextAniEvent : PubSubEvent
    {
    }

    /// <summary>
    /// 网页缩放级别
    /// </summary>
    public class ZoomSetEvent : PubSubEvent<double>
    {
    }

    /// <summary>
    /// 要打开的课件文件路径
    /// </summary>
    public class OpenCourseFileEvent : PubSubEvent<string>
    {
    }

    /// <summary>
    /// 在主窗口新标签页中打开页面
    /// </summary>
    public class OpenWindowEvent : PubSubEvent<OpenWindowEventArgs>
    {
    }

    public class OpenWindowEventArgs
    {
        public string Title { get; set; }

        public object Tag { get; set; }

        public string Id { get; set; }

        public bool IsWebView { get; set; }

        public bool IsSelfTitle { get; set; }

        /// <summary>标签页中现成的视图；为 null 时在浏览器中打开 Tag 中的地址</summary>
        public System.Windows.UIElement ChildView { get; set; }
    }
}
