// Stand-in for Xilium.CefGlue (not served here): only the members this suite calls.
// The browser, frame and host that Xilium.CefGlue.WindowsForms.CefWebBrowser hands out; no page is run.
using System;

namespace Xilium.CefGlue
{
    public sealed class CefBrowser
    {
        private readonly CefFrame mainFrame;
        private readonly CefBrowserHost host = new CefBrowserHost();

        internal CefBrowser(Action<string> loadUrl)
        {
            mainFrame = new CefFrame(loadUrl);
        }

        public CefFrame GetMainFrame()
        {
            return mainFrame;
        }

        public CefBrowserHost GetHost()
        {
            return host;
        }
    }

    public sealed class CefFrame
    {
        private readonly Action<string> loadUrl;

        internal CefFrame(Action<string> loadUrl)
        {
            this.loadUrl = loadUrl;
        }

        /// <summary>Navigates the control that owns this frame.</summary>
        public void LoadUrl(string url)
        {
            loadUrl(url);
        }
    }

    /// <summary>Focus and move notices go to the native browser window, which the stand-in does not have.</summary>
    public sealed class CefBrowserHost
    {
        public void SetFocus(bool focus)
        {
        }

        public void NotifyMoveOrResizeStarted()
        {
        }
    }

    public sealed class CefKeyEvent
    {
        public int WindowsKeyCode { get; }
    }
}
