/*
 * Lists one user's notes for a textbook and lets the user open or delete them. On load it creates
 * a TextbookNoteViewModel, binds it as DataContext and calls InitNote with the textbook ID, user
 * ID and PageRange. Clicking a note title closes the window, then asks the host through
 * GotoPageCallBack and OpenNoteCallback to turn to the note's page and open the note at a position
 * parsed from OriTreePos. Deleting asks for confirmation, tells the host through DelNoteCallback
 * when the note has a position, and then removes the note from the view model.
 */
using SELMELIO.Controls;
using SELMELIO.Logs;
using SELMELIO.Windows;
using lanvoto.reader.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.Utilities;

namespace lanvoto.reader.View
{
    /// <summary>
    /// TextbookNotes.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookNotes : lanvoto.utility.View.SDKBaseWindow
    {
        public GotoPage GotoPageCallBack { get; set; }

        public DelNote DelNoteCallback { get; set; }
        public OpenNote OpenNoteCallback { get; set; }

        /// <summary>
        /// Read only in Window_Loaded, so the caller must set it before the window is shown.
        /// </summary>
        public int[] PageRange { get; set; }
        private TextbookNoteViewModel mNoteVM;
        private string mTbid;
        private string mUserID = string.Empty;

        public TextbookNotes(string strTbid, string userID)
        {
            InitializeComponent();
            mTbid = strTbid;
            mUserID = userID;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                mNoteVM = new TextbookNoteViewModel();
                this.DataContext = mNoteVM;
                mNoteVM.InitNote(mTbid, mUserID, PageRange);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        #region 跳转到页面并打开笔记
        /// <summary>
        /// The page callback runs first, so the page is turned before the note is opened. strPos is
        /// split on commas and needs at least five fields, with fields 2 and 3 parsing as floats
        /// for x and y. For example, "a,b,12.5,40,c" gives x 12.5 and y 40. With fewer fields or
        /// non-numeric values, only the page is turned.
        /// </summary>
        private void GotoPageAndOpenNote(string id, int pageNum, string strPos)
        {
            if (GotoPageCallBack != null)
            {
                GotoPageCallBack(pageNum);
            }
            if (!string.IsNullOrEmpty(strPos))
            {
                var ss = strPos.Split(',');
                float x, y;
                if (ss.Length > 4 && float.TryParse(ss[2], out x) && float.TryParse(ss[3], out y))
                {
                    if (OpenNoteCallback != null)
                    {
                        OpenNoteCallback(id, pageNum, x, y);
                    }
                }
            }
        }
        #endregion

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mNoteVM.SelectNote == null || !mNoteVM.LstNotes.Contains(mNoteVM.SelectNote))
                {
                    return;
                }
                if (!CustomMessageBox.Question("确定删除笔记吗?", "确定", "取消", this, WindowStartupLocation.CenterOwner))
                {
                    return;
                }
                // Only a note with a non-empty OriTreePos is passed to DelNoteCallback, by page
                // number and ID; the view model deletion runs in either case.
                if (!String.IsNullOrEmpty(mNoteVM.SelectNote.OriTreePos))
                {
                    if (DelNoteCallback != null)
                    {
                        DelNoteCallback(mNoteVM.SelectNote.PageNum, mNoteVM.SelectNote.ID);
                    }
                }
                mNoteVM.DelNote();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void lblNoteTitle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marked handled first so later handlers on the route do not process this
                // mouse-up.
                e.Handled = true;
                var dataGridCell = (VisualHelper.VisualUpwardSearch<DataGridCell>(e.OriginalSource as DependencyObject) as DataGridCell);
                var noteInfo = dataGridCell.DataContext as SELMELIO.Models.UserResourceModel;
                if (noteInfo == null)
                {
                    return;
                }
                // The note's values are copied before Close, and the window is closed before the
                // callbacks run.
                string idStr = noteInfo.ID;
                int pageNum = noteInfo.PageNum;
                string posStr = noteInfo.OriTreePos;
                this.Close();
                GotoPageAndOpenNote(idStr, pageNum, posStr);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        #region 快捷键
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btnClose_Click(sender, null);
            }
        }
        #endregion
    }
}
