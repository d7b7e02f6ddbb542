using System.Windows;
using CefSharp.Wpf;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// 打开没有阅读器插件处理的教材地址的浏览器窗口
    /// </summary>
    public partial class ProtocolView : Window
    {
        public ProtocolView()
        {
            InitializeComponent();
            Content = Browser;
        }

        public ChromiumWebBrowser Browser { get; } = new ChromiumWebBrowser();
    }
}
