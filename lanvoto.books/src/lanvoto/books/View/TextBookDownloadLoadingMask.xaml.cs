/*
 * A user control used as a loading overlay during bulk book downloads; its only logic is becoming
 * visible.
 */
using System.Windows;
using System.Windows.Controls;
using SELMELIO.Logs;
using SELMELIO.Utilities;

namespace lanvoto.books.View
{
    /// <summary>
    /// 图书批量下载loading蒙版
    /// </summary>
    public partial class TextBookDownloadLoadingMask : UserControl
    {
        public TextBookDownloadLoadingMask()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示蒙版，直到加载完成时由宿主隐藏
        /// </summary>
        public void Init()
        {
            // Calling Init again while already visible has no further effect.
            Visibility = Visibility.Visible;
        }
    }
}
