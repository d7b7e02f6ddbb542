/*
 * Code-behind for the keyword search control, a watermark text box and a search button laid out in
 * its XAML.
 */
using lanvoto.core.View.CustomControl;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.core.View.InnerReaderControl
{
    /// <summary>
    /// KeyworldSearchUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class KeyworldSearchUserControl : UserControl
    {
        public KeyworldSearchUserControl()
        {
            InitializeComponent();
        }
    }
}
