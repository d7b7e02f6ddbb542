using System.Windows;
using System.Windows.Input;
using SELMELIO.Windows;
using Xilium.CefGlue.WindowsForms;

namespace SELMELIO.Player
{
    /// <summary>Window that plays an online resource: a browser opened on the given address; Esc closes it.</summary>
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

        /// <summary>The browser control (disposed when the window closes).</summary>
        public CefWebBrowser CefBrowser
        {
            get { return cefBrowser; }
        }
    }
}
