// Stand-in for CefSharp (not served here): only the members this suite calls.
// The browser, its frame and host as the code sees them; CefSharp.Wpf.ChromiumWebBrowser implements them and runs no page.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser : IDisposable
    {
        string Address { get; }

        bool IsBrowserInitialized { get; }

        bool CanExecuteJavascriptInMainFrame { get; }

        IRequestHandler RequestHandler { get; set; }

        ILifeSpanHandler LifeSpanHandler { get; set; }

        IDownloadHandler DownloadHandler { get; set; }

        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        void Load(string url);

        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }

        IBrowserHost GetHost();

        void Reload(bool ignoreCache);
    }

    public interface IBrowserHost
    {
        int WindowlessFrameRate { get; set; }
    }

    public interface IFrame
    {
        string Url { get; }

        bool IsMain { get; }

        void ExecuteJavaScriptAsync(string code);

        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public class JavascriptResponse
    {
        public object Result { get; set; }
    }

    public static class WebBrowserExtensions
    {
        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return browser.GetBrowser().MainFrame;
        }

        public static IBrowserHost GetBrowserHost(this IWebBrowser browser)
        {
            return browser.GetBrowser().GetHost();
        }

        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            browser.GetMainFrame().ExecuteJavaScriptAsync(script);
        }

        public static void Reload(this IWebBrowser browser, bool ignoreCache = false)
        {
            browser.GetBrowser().Reload(ignoreCache);
        }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IWebBrowser browser, IFrame frame)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
        }

        public IWebBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IWebBrowser browser, IFrame frame)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
        }

        public IWebBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IWebBrowser browser, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        public IWebBrowser Browser { get; }

        public bool IsLoading { get; }
    }
}
