/*
 * Code-behind for a search bar: a watermark text box next to a search button.
 */
using lanvoto.core.Global;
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

        /// <summary>
        /// 搜索方式（默认按名称）
        /// </summary>
        public string SearchType { get; set; } = SysConstant.SearchCommand.DefaultSearch;

        public string GetCurrentKeyWord()
        {
            return txtKeyWord.Text.Trim();
        }

        public string GetCurrentSearchType()
        {
            return SearchType;
        }
    }
}
