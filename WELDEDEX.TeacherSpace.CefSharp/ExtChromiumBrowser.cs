using System;
using CefSharp;
using CefSharp.Wpf;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    /// <summary>
    /// 套件的浏览器：页面弹出的窗口不直接打开，而以 StartNewWindow 交出（由外壳打开标签页）；
    /// 下载保存到用户选择的位置，并在 UI 线程上以 StartDownload/DownloadFinish 报告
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
