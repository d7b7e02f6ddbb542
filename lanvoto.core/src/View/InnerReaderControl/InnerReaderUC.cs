using System;
using System.Collections.Generic;
using System.Windows;
using SELMELIO.Windows;
using Xilium.CefGlue.WindowsForms;

namespace lanvoto.core.View.InnerReaderControl
{
    /// <summary>阅读器窗口的浏览器区域：承载一个CefGlueWebBrowser</summary>
    public class InnerReaderUC : CefWindowsFormsHost
    {
        public InnerReaderUC()
        {
            CefGlueWebBrowser = new CefGlueWebBrowser();
            Child = CefGlueWebBrowser;
        }

        public CefGlueWebBrowser CefGlueWebBrowser { get; }
    }

    /// <summary>课程页浏览器：加载地址，报告加载完成及页面的查询</summary>
    public class CefGlueWebBrowser : CefWebBrowser
    {
        public CefGlueWebBrowser()
        {
            LoadEnd += (s, e) => LoadFinishedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>页面加载完成</summary>
        public event EventHandler LoadFinishedHandler;

        /// <summary>页面脚本发来的查询文本(此处不会触发：CefGlue替代实现不运行脚本)</summary>
        public event Action<string> QueryDispatch;

        public void NavigateToUrl(string url)
        {
            NavigateTo(url);
        }

        /// <summary>加载地址；不发送headers，CefGlue替代实现没有请求API</summary>
        public void NavigateToUrl(string url, Dictionary<string, string> headers)
        {
            NavigateTo(url);
        }
    }

    /// <summary>在元素中央显示ToastProperties中设置的提示</summary>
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
