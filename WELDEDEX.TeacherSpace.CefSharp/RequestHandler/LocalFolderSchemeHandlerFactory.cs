using System;
using System.IO;
using System.Web;
using CefSharp;

namespace WELDEDEX.TeacherSpace.CefSharp.RequestHandler
{
    /// <summary>
    /// 以文件 &lt;folder&gt;\&lt;path&gt; 应答 http://&lt;domain&gt;/&lt;path&gt;（CefInit 为每个域名注册一个）；
    /// 文件不存在时交给浏览器处理（未找到）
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
