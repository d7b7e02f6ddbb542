using System.Windows;
using System.Windows.Input;
using SELMELIO.Windows;
using Xilium.CefGlue.WindowsForms;

namespace SELMELIO.Player
{
    /// <summary>播放在线资源的窗口：在给定地址打开的浏览器，Esc 关闭</summary>
    public class WebResPreviewWin : Window
    {
        public CefWebBrowser cefBrowser;

        public WebResPreviewWin(string url)
        {
            Width = 960;
            Height = 640;
            ShowInTaskbar = false;
            cefBrowser = new CefWebBrowser { StartUrl = url };
            Content = new CefWindowsFormsHost { Child = cefBrowser };
            KeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            };
            Closed += (s, e) => cefBrowser.Dispose();
        }

        /// <summary>浏览器控件（窗口关闭时释放）</summary>
        public CefWebBrowser CefBrowser
        {
            get { return cefBrowser; }
        }
    }
}
