// Stand-in for Xilium.CefGlue.WindowsForms and its customised fork (not served here): only the members this suite calls.
// It runs no page. Once the control's window handle exists the browser counts as created (Browser is set) and
// StartUrl is loaded. Each load (StartUrl, NavigateTo, Browser.GetMainFrame().LoadUrl) hands the url to
// OnBeforeBrowseCallBack, keeps it as Address and raises LoadEnd, posted to the control's thread.
// The callback's answer changes nothing here: what the fork did with it is not known from the callers.
// Scripts are dropped; load errors, pop-ups and key presses inside a page never come.
using System;
using System.Windows.Forms;

namespace Xilium.CefGlue.WindowsForms
{
    public delegate bool OnBeforeBrowseHandle(string url);

    public delegate bool MapTouchToMouse(string url);

    public class CefWebBrowser : Control
    {
        private CefBrowser browser;

        public event EventHandler<LoadEndEventArgs> LoadEnd;

        /// <summary>Never raised: no page is loaded that could fail.</summary>
        public event EventHandler<LoadErrorEventArgs> LoadError
        {
            add { }
            remove { }
        }

        /// <summary>Never raised: only a page opens pop-ups.</summary>
        public event EventHandler<BeforePopupEventArgs> BeforePopup
        {
            add { }
            remove { }
        }

        /// <summary>Never raised: only a page receives these keys.</summary>
        public event EventHandler<CefKeyboradEvent> CefKeyboardHandler
        {
            add { }
            remove { }
        }

        public string StartUrl { get; set; }

        public string Address { get; private set; }

        public CefBrowser Browser
        {
            get { return browser; }
        }

        public bool IsAllowBrowerBackForworad { get; set; }

        public OnBeforeBrowseHandle OnBeforeBrowseCallBack { get; set; }

        /// <summary>Kept only: the stand-in has no touch input to map.</summary>
        public MapTouchToMouse MapTouchToMouse { get; set; }

        public void NavigateTo(string url)
        {
            if (browser == null || !IsHandleCreated)
            {
                StartUrl = url;
            }
            else
            {
                BeginInvoke(new Action(() => Navigate(url)));
            }
        }

        public void ExecuteJavaScript(string code, string url, int line = 0)
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (browser == null)
            {
                BeginInvoke(new Action(() =>
                {
                    if (!IsDisposed && browser == null)
                    {
                        browser = new CefBrowser(NavigateTo);
                        Navigate(StartUrl);
                    }
                }));
            }
        }

        protected override void Dispose(bool disposing)
        {
            browser = null;
            base.Dispose(disposing);
        }

        private void Navigate(string url)
        {
            if (browser == null || string.IsNullOrEmpty(url))
            {
                return;
            }
            OnBeforeBrowseCallBack?.Invoke(url);
            Address = url;
            LoadEnd?.Invoke(this, new LoadEndEventArgs());
        }
    }

    public class LoadEndEventArgs : EventArgs
    {
    }

    public class LoadErrorEventArgs : EventArgs
    {
    }

    public class LoadingStateChangeEventArgs : EventArgs
    {
    }

    public class BeforePopupEventArgs : EventArgs
    {
        public string TargetUrl { get; }

        public bool Handled { get; set; }
    }

    public class CefKeyboradEvent : EventArgs
    {
        public CefKeyEvent CefKeyEvent { get; }
    }
}
