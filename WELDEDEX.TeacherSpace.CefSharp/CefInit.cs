using CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.RequestHandler;
using WELDEDEX.TeacherSpace.Core;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    public static class CefInit
    {
        private const string TempHostName = "weldedex-temp";

        /// <summary>
        /// 在第一个浏览器之前初始化 CEF（只一次，由应用启动调用）：缓存在 LocalData\CefCache，
        /// http://weldedex-webdata/ 由 webdata 文件夹提供，http://weldedex-temp/ 由 temp 文件夹提供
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
