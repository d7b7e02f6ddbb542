/*
 * Small message window, centred on screen, whose label text callers set through setText after
 * construction.
 */
using System.Windows;

namespace IxneRix.ui
{
    /// <summary>
    /// Test.xaml 的交互逻辑
    /// </summary>
    public partial class Test : Window
    {
        public Test()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        
        public void setText(string msg)
        {
            this.content.Content = msg;
        }
    }
}
