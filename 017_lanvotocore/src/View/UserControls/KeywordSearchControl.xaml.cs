/*
 * Code-behind for a search bar: a watermark text box next to a search button.
 */
using System.Windows.Controls;

namespace lanvoto.core.View.UserControls
{
    /// <summary>
    /// KeywordSearchControl.xaml 的交互逻辑
    /// </summary>
    public partial class KeywordSearchControl : UserControl
    {
        public KeywordSearchControl()
        {
            // Loads the markup, creating txtKeyWord and btnSearch.
            InitializeComponent();
        }
    }
}
