// Stand-in for Xilium.CefGlue (not served here): only the members this suite calls.
// Downloads start only from a page, so the stand-in never calls a download handler.
using System;

namespace Xilium.CefGlue
{
    public abstract class CefDownloadHandler
    {
        protected virtual void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
        }

        protected virtual void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
        }
    }

    public sealed class CefDownloadItem
    {
        public string Url { get; }

        public string OriginalUrl { get; }

        public long TotalBytes { get; }

        public int PercentComplete { get; }

        public long CurrentSpeed { get; }
    }

    public sealed class CefBeforeDownloadCallback : IDisposable
    {
        public void Continue(string downloadPath, bool showDialog)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class CefDownloadItemCallback
    {
    }
}
