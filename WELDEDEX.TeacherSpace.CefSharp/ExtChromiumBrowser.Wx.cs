using System;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.CefSharp
{
    public partial class ExtChromiumBrowser
    {
        /// <summary>The WeChat QR login came back (LoginRequestHandler): the user, or null and the server's message.</summary>
        public event Action<UserInfo, string> WxLoginEvent;

        internal void OnWxLogin(UserInfo userInfo, string message)
        {
            WxLoginEvent?.Invoke(userInfo, message);
        }
    }
}
