/*
 * Keyword box plus a public search button whose click the host must handle, since no handler is
 * wired here.
 */
using System.Windows.Controls;
namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// KeywordSearchControl.xaml 的交互逻辑
    /// </summary>
    public partial class KeywordSearchControl : UserControl
    {
        public KeywordSearchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 框中输入的关键词
        /// </summary>
        public string Text
        {
            get { return txtKeyWord.Text; }
        }
    }
}
