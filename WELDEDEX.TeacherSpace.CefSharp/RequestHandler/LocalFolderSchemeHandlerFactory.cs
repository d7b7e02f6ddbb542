using System;
using System.IO;
using System.Web;
using CefSharp;

namespace WELDEDEX.TeacherSpace.CefSharp.RequestHandler
{
    /// <summary>
    /// Answers http://&lt;domain&gt;/&lt;path&gt; with the file &lt;folder&gt;\&lt;path&gt; (CefInit registers one per domain);
    /// a missing file is left to the browser (not found).
    /// </summary>
    public class LocalFolderSchemeHandlerFactory : ISchemeHandlerFactory
    {
        private readonly string _folder;

        public LocalFolderSchemeHandlerFactory(string folder)
        {
            _folder = folder;
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            var path = Uri.UnescapeDataString(new Uri(request.Url).AbsolutePath).TrimStart('/');
            var file = Path.Combine(_folder, path.Replace('/', Path.DirectorySeparatorChar));
            return File.Exists(file) ? ResourceHandler.FromFilePath(file, MimeMapping.GetMimeMapping(file)) : null;
        }
    }
}
