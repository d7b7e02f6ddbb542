// Stand-in for CefSharp.Wpf (not served here): only the members this suite calls.
// It runs no page. On the dispatcher turn after it is made the browser counts as initialised; each new Address,
// Load or Reload then asks the RequestHandler (true cancels) and raises, on the dispatcher,
// LoadingStateChanged(true), FrameLoadStart, FrameLoadEnd and LoadingStateChanged(false).
// Scripts are dropped and evaluate to null; a page's title, pop-ups and downloads never come.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, OnAddressChanged));

        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register(
            nameof(IsBrowserInitialized), typeof(bool), typeof(ChromiumWebBrowser),
            new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
            nameof(ZoomLevel), typeof(double), typeof(ChromiumWebBrowser), new PropertyMetadata(0.0));

        private readonly StandInBrowser browser;
        private bool disposed;

        public ChromiumWebBrowser()
        {
            browser = new StandInBrowser(this);
            Dispatcher.BeginInvoke(new Action(() => IsBrowserInitialized = !disposed));
        }

        public event DependencyPropertyChangedEventHandler AddressChanged;

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        /// <summary>Never raised: no page gives a title.</summary>
        public event DependencyPropertyChangedEventHandler TitleChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool IsBrowserInitialized
        {
            get { return (bool)GetValue(IsBrowserInitializedProperty); }
            private set { SetValue(IsBrowserInitializedProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public bool CanExecuteJavascriptInMainFrame { get; private set; }

        public IRequestHandler RequestHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public BrowserSettings BrowserSettings { get; set; } = new BrowserSettings();

        public void Load(string url)
        {
            if (Address == url)
            {
                BeginNavigate(url);
            }
            else
            {
                Address = url;
            }
        }

        public IBrowser GetBrowser()
        {
            return browser;
        }

        public void Dispose()
        {
            disposed = true;
        }

        private static void OnAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var web = (ChromiumWebBrowser)d;
            web.AddressChanged?.Invoke(web, e);
            web.BeginNavigate((string)e.NewValue);
        }

        // Queued behind the initialisation that the constructor queued, so an early Address loads once, after it.
        private void BeginNavigate(string url)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsBrowserInitialized)
                {
                    Navigate(url ?? Address);
                }
            }));
        }

        private void Navigate(string url)
        {
            if (disposed || string.IsNullOrEmpty(url))
            {
                return;
            }
            var frame = browser.Frame;
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, browser, frame, new StandInRequest(url)))
            {
                return;
            }
            frame.Url = url;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(this, true));
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(this, frame));
            CanExecuteJavascriptInMainFrame = true;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(this, frame));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(this, false));
        }

        private class StandInBrowser : IBrowser, IBrowserHost
        {
            private readonly ChromiumWebBrowser owner;

            public StandInBrowser(ChromiumWebBrowser owner)
            {
                this.owner = owner;
            }

            public StandInFrame Frame { get; } = new StandInFrame();

            public IFrame MainFrame
            {
                get { return Frame; }
            }

            public int WindowlessFrameRate { get; set; }

            public IBrowserHost GetHost()
            {
                return this;
            }

            public void Reload(bool ignoreCache)
            {
                owner.BeginNavigate(null);
            }
        }

        private class StandInFrame : IFrame
        {
            public string Url { get; set; }

            public bool IsMain
            {
                get { return true; }
            }

            public void ExecuteJavaScriptAsync(string code)
            {
            }

            public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null)
            {
                return Task.FromResult(new JavascriptResponse());
            }
        }

        private class StandInRequest : IRequest
        {
            public StandInRequest(string url)
            {
                Url = url;
            }

            public string Url { get; }
        }
    }
}
