using System.Windows;
using CefSharp.Wpf;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// A browser window for a textbook address that no reader plug-in opens.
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
