using CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.RequestHandler;
using WELDEDEX.TeacherSpace.Core;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    public static class CefInit
    {
        private const string TempHostName = "weldedex-temp";

        /// <summary>
        /// Starts CEF once, before the first browser (the app start calls it): cache in LocalData\CefCache,
        /// http://weldedex-webdata/ served from the webdata folder and http://weldedex-temp/ from the temp folder.
        /// </summary>
        public static void Initialize()
        {
            if (Cef.IsInitialized)
            {
                return;
            }
            var settings = new CefSettings { CachePath = TeacherSpaceCoreConst.CombineFolderAndCreate(@"LocalData\CefCache") };
            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = "http",
                DomainName = TeacherSpaceCoreConst.WebHostName,
                SchemeHandlerFactory = new LocalFolderSchemeHandlerFactory(TeacherSpaceCoreConst.GetWebRootFolder())
            });
            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = "http",
                DomainName = TempHostName,
                SchemeHandlerFactory = new LocalFolderSchemeHandlerFactory(TeacherSpaceCoreConst.GetTempFolder())
            });
            Cef.Initialize(settings);
        }
    }
}
