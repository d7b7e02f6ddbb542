using Prism.Events;

namespace WELDEDEX.TeacherSpace.CommonUI.Event
{
    /// <summary>
    /// Previous animation step of the slide show.
    /// </summary>
    public class PreAniEvent : PubSubEvent
    {
    }

    /// <summary>
    /// Next animation step of the slide show.
    /// </summary>
    public class NextAniEvent : PubSubEvent
    {
    }

    /// <summary>
    /// Zoom level of the web pages.
    /// </summary>
    public class ZoomSetEvent : PubSubEvent<double>
    {
    }

    /// <summary>
    /// Path of a course file to open.
    /// </summary>
    public class OpenCourseFileEvent : PubSubEvent<string>
    {
    }

    /// <summary>
    /// Opens a page in a new tab of the main window.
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

        /// <summary>A ready view for the tab; null opens the address in Tag in a browser.</summary>
        public System.Windows.UIElement ChildView { get; set; }
    }
}
