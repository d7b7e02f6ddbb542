/*
 * A WPF window whose code-behind only loads its XAML layout; it declares a textbook reader field
 * and an embedded browser field.
 */
using lanvoto.core.View.TextBookReader;
using System.Windows;
using Xilium.CefGlue.WindowsForms;


namespace IxneRix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow1 : Window
    {
        TextBookReader mTextBookReader;
        CefWebBrowser cefBrowser;
        public MainWindow1()
        {
            InitializeComponent();
        }
    }
}
