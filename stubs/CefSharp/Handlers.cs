// Stand-in for CefSharp (not served here): only the members this suite calls.
// Handler contracts a wrapper plugs into the browser; the stand-in browser asks the request handler before each load.
// Pop-ups and downloads come only from a page, so the stand-in never calls the life-span or download handler.
using System.Collections.Generic;
using System.IO;

namespace CefSharp
{
    public interface IRequestHandler
    {
        /// <summary>Return true to cancel the navigation.</summary>
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request);
    }

    public interface ILifeSpanHandler
    {
        /// <summary>Return true to cancel the pop-up window.</summary>
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem);
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public class DownloadItem
    {
        public string Url { get; set; }

        public string SuggestedFileName { get; set; }

        public string FullPath { get; set; }

        public bool IsComplete { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync = false);

        bool IsBound(string name);
    }

    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            objects[name] = objectToBind;
        }

        public bool IsBound(string name)
        {
            return objects.ContainsKey(name);
        }
    }

    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public interface IResourceHandler
    {
        string MimeType { get; }

        Stream GetStream();
    }

    /// <summary>Answers one request with a local file.</summary>
    public class ResourceHandler : IResourceHandler
    {
        private ResourceHandler(string filePath, string mimeType)
        {
            FilePath = filePath;
            MimeType = mimeType;
        }

        public string FilePath { get; }

        public string MimeType { get; }

        public static ResourceHandler FromFilePath(string fileName, string mimeType)
        {
            return new ResourceHandler(fileName, mimeType);
        }

        public Stream GetStream()
        {
            return File.OpenRead(FilePath);
        }
    }
}

namespace CefSharp.Handler
{
    /// <summary>Base for request handlers: lets every navigation go on unless a subclass says otherwise.</summary>
    public class RequestHandler : IRequestHandler
    {
        public virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return false;
        }
    }
}
