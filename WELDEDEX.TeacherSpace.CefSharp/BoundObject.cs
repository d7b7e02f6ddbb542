using Prism.Events;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    /// <summary>
    /// Base of the objects a page reaches through the JS binding (CefSharpView.RegisterObj).
    /// </summary>
    public class BoundObject
    {
        /// <summary>The app's event aggregator; CefSharpView sets it when the container makes one.</summary>
        public static IEventAggregator _ea;
    }

    /// <summary>
    /// What a page asks of the window around it.
    /// </summary>
    public enum JsRequest
    {
        ScaleBig,
        FullScreen,
        WindowScreen,
        GoToFullWindow,
        full,
        exitFull
    }

    public class NewWindowEventArgs : System.EventArgs
    {
        public NewWindowEventArgs(string targetUrl)
        {
            TargetUrl = targetUrl;
        }

        public string TargetUrl { get; }
    }
}
