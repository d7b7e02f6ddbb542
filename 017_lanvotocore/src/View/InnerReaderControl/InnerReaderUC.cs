using System;
using System.Collections.Generic;
using System.Windows;
using SELMELIO.Windows;
using Xilium.CefGlue.WindowsForms;

namespace lanvoto.core.View.InnerReaderControl
{
    /// <summary>The reader window's browser area: hosts one CefGlueWebBrowser.</summary>
    public class InnerReaderUC : CefWindowsFormsHost
    {
        public InnerReaderUC()
        {
            CefGlueWebBrowser = new CefGlueWebBrowser();
            Child = CefGlueWebBrowser;
        }

        public CefGlueWebBrowser CefGlueWebBrowser { get; }
    }

    /// <summary>The course page browser: loads addresses and reports finished loads and the page's queries.</summary>
    public class CefGlueWebBrowser : CefWebBrowser
    {
        public CefGlueWebBrowser()
        {
            LoadEnd += (s, e) => LoadFinishedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A page finished loading.</summary>
        public event EventHandler LoadFinishedHandler;

        /// <summary>A query text sent by the page's script (never raised here: the CefGlue stand-in runs no scripts).</summary>
        public event Action<string> QueryDispatch;

        public void NavigateToUrl(string url)
        {
            NavigateTo(url);
        }

        /// <summary>Loads the address; the headers are not sent, the CefGlue stand-in has no request API.</summary>
        public void NavigateToUrl(string url, Dictionary<string, string> headers)
        {
            NavigateTo(url);
        }
    }

    /// <summary>Shows the toast set in ToastProperties in the middle of the element.</summary>
    public class ToastControl : FrameworkElement
    {
        private ToastInfo mToastProperties;

        public ToastInfo ToastProperties
        {
            get { return mToastProperties; }
            set
            {
                mToastProperties = value;
                ToastWin.GetToaster(this, true).ShowInfo(value);
            }
        }
    }
}
