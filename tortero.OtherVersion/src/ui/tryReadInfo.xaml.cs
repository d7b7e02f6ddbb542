/*
 * Empty window that opens centred on screen and stays above other windows.
 */
using System.Windows;

namespace IxneRix.ui
{
    /// <summary>
    /// tryReadInfo.xaml 的交互逻辑
    /// </summary>
    public partial class TryReadInfo : Window
    {
        public TryReadInfo()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;
        }
    }
}
