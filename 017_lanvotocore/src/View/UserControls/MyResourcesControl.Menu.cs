using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace lanvoto.core.View.UserControls
{
    /// <summary>
    /// The reader window's resource menu: lsbMyMenu shows one page of rows (heightTextblockNum rows of 32),
    /// lsbMyResMenu holds every row with its key in Tag and is as high as all rows together.
    /// </summary>
    public partial class MyResourcesControl
    {
        /// <summary>Rows on one page of the menu.</summary>
        public int heightTextblockNum = 10;

        /// <summary>Whole menu pages in the full list.</summary>
        public int midPage;

        /// <summary>Pages of the full list, not truncated (0: empty list).</summary>
        public double heightPage;

        /// <summary>1 once the rows have been rebuilt as bordered rows.</summary>
        public int emFlag;

        /// <summary>The row text blocks as listed (their size is the size of a rebuilt row).</summary>
        public List<TextBlock> ListChapterNameBox = new List<TextBlock>();

        /// <summary>Copies of the row texts kept while the rows are rebuilt.</summary>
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
