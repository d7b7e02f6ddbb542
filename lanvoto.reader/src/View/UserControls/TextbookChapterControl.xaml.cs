/*
 * Shows a chapter tree for the id passed to InitData and turns either a chapter click or a typed
 * page number into a call to GotoPageCallBack. InitData stores the id for tracking events and
 * hands it to the view model that the constructor makes the DataContext. Chapter clicks forward
 * the page parsed from StartIndex; typed input must parse as a positive int before it is
 * forwarded.
 */
using System;
using SELMELIO.Logs;
using lanvoto.reader.ViewModel;
using SELMELIO.Utilities;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Windows;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// TextbookChapterControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookChapterControl : UserControl
    {
        /// <summary>
        /// Built once and used as the prefix of FromPos in tracking events.
        /// </summary>
        private static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath("lantevan", "sdk", "reader", "View",
            "UserControls", "TextbookChapterControl");
        /// <summary>
        /// Stays null until InitData runs; it is sent as Passive in the chapter-click event.
        /// </summary>
        private string mTbid;
        private TextbookChapterViewModel mTextBookChapterVM;
        public TextbookChapterViewModel TextBookChapterVM { get { return mTextBookChapterVM; } }

        /// <summary>
        /// When null, pages are not forwarded, but the click is still marked handled and the text
        /// box is still cleared.
        /// </summary>
        public GotoPage GotoPageCallBack { get; set; }
        public TextbookChapterControl()
        {
            InitializeComponent();
            mTextBookChapterVM = new TextbookChapterViewModel();
            this.DataContext = mTextBookChapterVM;
        }

        private void TreeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Walks up the visual tree from the clicked element, so clicks on parts of an
                // item's template still find the item; clicks outside any item return here.
                TreeViewItem selectedItem = VisualHelper.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
                if (selectedItem == null) return;
                SELMELIO.Models.ChaptersModel chapterModel = selectedItem.DataContext as SELMELIO.Models.ChaptersModel;
                int page;
                // A StartIndex of "12" jumps to page 12; a missing or non-numeric value leaves the
                // press unhandled.
                if (chapterModel == null || !Int32.TryParse(chapterModel.StartIndex, out page))
                    return;
                if (GotoPageCallBack != null)
                    GotoPageCallBack(page);
                // Stops the tree item from also processing this press.
                e.Handled = true;
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200054",
                    Passive = mTbid,
                    FromPos = mClassPath + ".TreeViewItem_PreviewMouseLeftButtonDown",
                    Params = string.Format("跳转页码:{0}", page)
                });
            }
            catch (Exception ex)
            {
                // Logs and swallows errors from the callback or the tracker, so a click cannot
                // escape the handler.
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        public void InitData(string strTbid)
        {
            this.mTbid = strTbid;
            mTextBookChapterVM.InitData(strTbid);
        }

        private void tb_gotoPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int page = 0;
            // Rejects text such as "abc" or "99999999999", which is beyond int range.
            if (String.IsNullOrEmpty(tb_page.Text) || !Int32.TryParse(tb_page.Text, out page))
            {
                CustomMessageBox.Info("请输入有效的页码!", "确定", "", System.Windows.Window.GetWindow(this), WindowStartupLocation.CenterOwner);
                // Brings the hosting window back to the front after the message box.
                Window.GetWindow(this).Activate();
                tb_page.Text = "";
                return;
            }
            // "0" or "-3" parse but are rejected; no upper bound is checked here.
            if (page <= 0)
            {
                CustomMessageBox.Info("请输入有效的页码!", "确定", "", System.Windows.Window.GetWindow(this), WindowStartupLocation.CenterOwner);
                Window.GetWindow(this).Activate();
                tb_page.Text = "";
                return;
            }
            if (GotoPageCallBack != null)
                GotoPageCallBack(page);
            tb_page.Text = "";
        }

        private void tb_gotoPage_Click(object sender, RoutedEventArgs e)
        {
            int page = 0;
            // Same validation as the mouse-down handler above.
            if (String.IsNullOrEmpty(tb_page.Text) || !Int32.TryParse(tb_page.Text, out page))
            {
                CustomMessageBox.Info("请输入有效的页码!", "确定", "", System.Windows.Window.GetWindow(this), WindowStartupLocation.CenterOwner);
                Window.GetWindow(this).Activate();
                tb_page.Text = "";
                return;
            }
            if (page <= 0)
            {
                CustomMessageBox.Info("请输入有效的页码!", "确定", "", System.Windows.Window.GetWindow(this), WindowStartupLocation.CenterOwner);
                Window.GetWindow(this).Activate();
                tb_page.Text = "";
                return;
            }
            if (GotoPageCallBack != null)
                GotoPageCallBack(page);
            tb_page.Text = "";
        }
    }
}
