/*
 * Hosts the reader layout. On load it hides pdfPagingControl and, for the LANTEVAN_WEBAPP branch,
 * collapses the toolbar row. It also lets callers place a title controller whose height sizes the
 * title row.
 */
using SELMELIO.Controls;
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader.View.UserControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace lanvoto.reader.View.UserControls
{
    public partial class TextbookCore : UserControl
    {
        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public TextbookCore()
        {
            InitializeComponent();
            this.Loaded += TextbookCore_Loaded;
        }
        #endregion

        #region 初始化

        private void TextbookCore_Loaded(object sender, RoutedEventArgs e)
        {
            this.pdfPagingControl.Visibility = Visibility.Hidden;
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.LANTEVAN_WEBAPP)
            {
                // Setting MinHeight and MaxHeight to 0 as well as Height pins the row at zero, so
                // neither bound can keep it open.
                rowToolBar.MinHeight = 0;
                rowToolBar.MaxHeight = 0;
                rowToolBar.Height = new GridLength(0);
               
            }

        }
        #endregion

        #region 右键菜单

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridBar_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the context menu from opening over the bar.
            e.Handled = true;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 设置顶部标题工具条
        /// </summary>
        /// <param name="control"></param>
        public void SetReaderTitleController(ContentControl control)
        {
            // A null control clears the hosted content but leaves the title row at its previous
            // height.
            if (control != null)
            {
                this.rowTitle.Height = new GridLength(control.Height);
            }
            this.controller.Content = control;
        }
        #endregion
    }
}
