using System;
using CefSharp;
using CefSharp.Wpf;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    /// <summary>
    /// The browser of the suite: a page's pop-up is not opened but handed on as StartNewWindow (the shell opens a tab),
    /// a download is saved where the user chooses and reported by StartDownload/DownloadFinish, on the UI thread.
    /// </summary>
    public partial class ExtChromiumBrowser : ChromiumWebBrowser, ILifeSpanHandler, IDownloadHandler
    {
        public ExtChromiumBrowser()
        {
            LifeSpanHandler = this;
            DownloadHandler = this;
        }

        public event EventHandler<NewWindowEventArgs> StartNewWindow;

        public event Action<IWebBrowser, DownloadItem> StartDownload;

        public event Action<IWebBrowser, DownloadItem> DownloadFinish;

        bool ILifeSpanHandler.OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl)
        {
            Dispatcher.BeginInvoke(new Action(() => StartNewWindow?.Invoke(this, new NewWindowEventArgs(targetUrl))));
            return true;
        }

        void IDownloadHandler.OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            Dispatcher.BeginInvoke(new Action(() => StartDownload?.Invoke(this, downloadItem)));
            callback.Continue(downloadItem.SuggestedFileName, true);
        }

        void IDownloadHandler.OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem)
        {
            if (downloadItem.IsComplete)
            {
                Dispatcher.BeginInvoke(new Action(() => DownloadFinish?.Invoke(this, downloadItem)));
            }
        }
    }
}
