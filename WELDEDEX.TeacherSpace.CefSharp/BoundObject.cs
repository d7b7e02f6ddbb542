using Prism.Events;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    /// <summary>
    /// 页面经 JS 绑定（CefSharpView.RegisterObj）访问的对象的基类
    /// </summary>
    public class BoundObject
    {
        /// <summary>应用的事件聚合器，容器创建时由 CefSharpView 设置</summary>
        public static IEventAggregator _ea;
    }

    /// <summary>
    /// 页面对其所在窗口的请求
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
