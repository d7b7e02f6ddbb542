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
    /// 监视微信扫码页：微信带扫码 code 跳转到门户的 toWxLogin 地址时停止导航，用 code 换取用户
    /// （toWxPadLogin 给出一次性 code，wxLogin 给出用户），浏览器以 WxLoginEvent 报告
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

        // LoginService 自行记录失败日志，并在 message 中返回
        private UserInfo Login(string appId, string code, out string message)
        {
            message = "";
            var loginService = new LoginService(_log);
            var oneCode = loginService.toWxPCLogin(appId, code, ref message);
            return string.IsNullOrEmpty(oneCode) ? null : loginService.wxLogin(oneCode, SubSystemId, ref message);
        }
    }
}
