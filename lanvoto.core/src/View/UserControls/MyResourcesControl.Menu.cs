using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace lanvoto.core.View.UserControls
{
    /// <summary>
    /// 阅读器窗口的资源菜单：lsbMyMenu显示一页行(heightTextblockNum行，每行高32)，
    /// lsbMyResMenu含全部行(键在Tag中)，高度为所有行之和
    /// </summary>
    public partial class MyResourcesControl
    {
        /// <summary>菜单一页的行数</summary>
        public int heightTextblockNum = 10;

        /// <summary>完整列表中的整页数</summary>
        public int midPage;

        /// <summary>完整列表的页数，不截断(0：空列表)</summary>
        public double heightPage;

        /// <summary>行重建为带边框的行后为1</summary>
        public int emFlag;

        /// <summary>列出的行文本块(其大小即重建后一行的大小)</summary>
        public List<TextBlock> ListChapterNameBox = new List<TextBlock>();

        /// <summary>重建行期间保留的行文本副本</summary>
        public List<TextBlock> ListChapterNameBoxBak = new List<TextBlock>();

        public void lsbMyResMenu_PreviewMouseEnter(object sender, MouseEventArgs e)
        {
            SetRowBackground(sender, Brushes.AliceBlue);
        }

        public void lsbMyResMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            SetRowBackground(sender, Brushes.White);
        }

        private static void SetRowBackground(object row, Brush brush)
        {
            var box = (row as Border)?.Child as TextBlock;
            if (box != null)
            {
                box.Background = brush;
            }
        }
    }
}
