/*
 * Code-behind for a panel that shows one line of text, txtInfo.
 */
using System.Windows.Controls;

namespace lanvoto.core.View.UserControls
{
    /// <summary>
    /// CreatNewResWaiting.xaml 的交互逻辑
    /// </summary>
    public partial class CreatNewResWaiting : UserControl
    {
        public CreatNewResWaiting()
        {
            // Loads the markup, so txtInfo exists only after this call.
            InitializeComponent();
        }
    }
}
