using System;
using System.Threading.Tasks;
using System.Web;
using CefSharp;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    /// <summary>
    /// Watches the WeChat QR page: when WeChat sends the browser on to the portal's toWxLogin address with the
    /// scan's code, the navigation is stopped and the code is traded for the user (toWxPadLogin gives a one-time
    /// code, wxLogin the user), which the browser reports by WxLoginEvent.
    /// </summary>
    public class LoginRequestHandler : global::CefSharp.Handler.RequestHandler
    {
        private const int SubSystemId = 2;
        private readonly ExtChromiumBrowser _browser;
        private readonly ILog _log;

        public LoginRequestHandler(ExtChromiumBrowser browser, ILog log)
        {
            _browser = browser;
            _log = log;
        }

        public override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            var uri = new Uri(request.Url);
            var query = HttpUtility.ParseQueryString(uri.Query);
            if (!uri.AbsolutePath.EndsWith("/weixin/toWxLogin", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(query["code"]))
            {
                return false;
            }
            Task.Run(() => _browser.OnWxLogin(Login(query["appid"], query["code"], out string message), message));
            return true;
        }

        // LoginService logs and reports its own failures in message.
        private UserInfo Login(string appId, string code, out string message)
        {
            message = "";
            var loginService = new LoginService(_log);
            var oneCode = loginService.toWxPCLogin(appId, code, ref message);
            return string.IsNullOrEmpty(oneCode) ? null : loginService.wxLogin(oneCode, SubSystemId, ref message);
        }
    }
}
