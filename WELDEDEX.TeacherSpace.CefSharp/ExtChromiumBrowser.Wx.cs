using System;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    public partial class ExtChromiumBrowser
    {
        /// <summary>微信扫码登录返回（LoginRequestHandler）：用户，或 null 及服务器的消息</summary>
        public event Action<UserInfo, string> WxLoginEvent;

        internal void OnWxLogin(UserInfo userInfo, string message)
        {
            WxLoginEvent?.Invoke(userInfo, message);
        }
    }
}
