/*
 * A WPF dialog lets the user pick a textbook and, optionally, a chapter, then returns the choice
 * through a callback delegate and an event. The constructor only stores the initial ids and flags
 * and queues Init on the dispatcher at ContextIdle, so the view model field stays null until that
 * queued call runs. Init builds and binds a TextbookSelectChapterViewModel and attaches the
 * selection handlers. Filter combo boxes refilter books and clear the chapter, a new book reloads
 * the chapter list, and the tree writes the chosen chapter into the view model. OK checks the
 * selection against the mode flags before it notifies and closes.
 */
using lanvoto.reader.ViewModel;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Windows;
using SELMELIO.SelvaRa.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELMELIO.ZaldeNix;
using SELMELIO.Enums;

namespace lanvoto.reader.View
{
    /// <summary>
    /// TextbookSelectChapter.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookSelectChapter : Window
    {
        public SetBookChapterInfo SetBookChapterInfoCallBack { get; set; }

        public event ChapterSelectedHandle ChaptersSelectedEvent;

        #region 是否展示当前有效册及以下的教材，而非显示全部教材，默认为 FALSE
        /// <summary>
        /// Read only when the queued Init runs, so a caller can still set this and ActivedBooksId
        /// right after construction and before the window becomes idle.
        /// </summary>
        public bool IsShowActivedBooks { get; set; } = false;
        #endregion

        #region 当前有效册ID
        public List<string> ActivedBooksId { get; set; } = new List<string>();
        #endregion

        #region 是否展示当前有效册及以下的教材选择（小学/初一/初二、必修/选修、人教/人文/经济），而非显示全部教材选择（城区、薄弱校、小学/初一/初二、必修/选修、人教/人文/经济、全部/必背课文/重难点等），默认为 FALSE
        /// <summary>
        /// Set to true in the constructor for three of the project branch types and passed both to
        /// the view model and to the filter refresh that runs when the first combo box changes.
        /// </summary>
        public bool IsShowActivedXdXkLy { get; private set; } = false;
        #endregion

        #region 必须选择教材,默认选中【必须选择教材】
        /// <summary>
        /// When false, OK with no book closes with a true result and skips the callback and event,
        /// and Reset also clears the selected book.
        /// </summary>
        public bool IsMustSelectBook { set; get; } = true;
        #endregion

        private TextbookSelectChapterViewModel mSelkectChapterVM;
        private string mInitTbid;
        private string mInitChapterid;
        /// <summary>
        /// When true, OK asks for confirmation before the selection is applied, and declining
        /// leaves the dialog open.
        /// </summary>
        private bool mIsChangedKeywords;
        /// <summary>
        /// 用于控制选中的文本是否为章节，false - 只选择教材；true -选择章节
        /// </summary>
        private bool mSelectChapterFlg = false;

        public TextbookSelectChapter(string strTbid, string strChapterid, bool bisChanged = false, bool selectChapterFlg = false)
        {
            InitializeComponent();
            mInitTbid = strTbid;
            mInitChapterid = strChapterid;
            mIsChangedKeywords = bisChanged;
            mSelectChapterFlg = selectChapterFlg;

            #region 项目分支配置
            //本地启动器 SDK_PROJECT_BRANCH_TYPE 配置
            //如果是专业版教材，则只显示指定册包含的教材
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.专业版
                || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.新题型
                || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.精华版)
                IsShowActivedXdXkLy = true;
            #endregion

            // Init is deferred until the dispatcher is idle. Any exception is only logged, so the
            // window can stay open with no DataContext and no handlers attached.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() =>
            {
                try
                {
                    Init();
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("章节选择失败！" + ex.ToString());
                }
            }));           
        }

        /// <summary>
        /// Chains with null ids, bisChanged false and selectChapterFlg false.
        /// </summary>
        public TextbookSelectChapter() : this(null, null)
        {
        }

        /// <summary>
        /// 无初始教材时打开: selectChapterFlg 同构造参数; 章节选择信息 (TMK/学段/地址) 已由调用方写入 SelectChapterHelper
        /// </summary>
        public void InitData(bool selectChapterFlg, Tuple<string, string, string, string, string> tupleInfo)
        {
            // Only the flag is applied here, and it overrides the value given to the constructor;
            // it must be called before OK is pressed to take effect.
            mSelectChapterFlg = selectChapterFlg;
        }

        private void Init()
        {
            mSelkectChapterVM = new TextbookSelectChapterViewModel();
            mSelkectChapterVM.InitData(mInitTbid, mInitChapterid, IsShowActivedXdXkLy, IsShowActivedBooks, ActivedBooksId);
            DataContext = mSelkectChapterVM;
            // The first combo box also narrows the second one's items, so it gets its own handler;
            // the other two share the plain refilter.
            comBoxXD.SelectionChanged += XDComboBox_SelectionChanged;
            comBoxXK.SelectionChanged += ComboBox_SelectionChanged;
            comBoxLY.SelectionChanged += ComboBox_SelectionChanged;
            lstSelectBook.SelectionChanged += lstSelectBook_SelectionChanged;
            // Brings the initially selected book into view in the list.
            lstSelectBook.ScrollIntoView(lstSelectBook.SelectedItem);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //刷新教材关键字
                mSelkectChapterVM.FilterTextBookData();
                //刷新章节关键字
                mSelkectChapterVM.ClearChapterInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void XDComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //刷新教材关键字
                mSelkectChapterVM.FilterTextBookData();
                mSelkectChapterVM.ClearChapterInfo();

                var xd = mSelkectChapterVM.SelectXD.Id;
                // Rebuilds the second combo box's items for the chosen first-level id, using the
                // same active-only flag as Init.
                mSelkectChapterVM.RefreshOnlyXKsByXD(xd, IsShowActivedXdXkLy);

                // If the previously chosen item is no longer in the rebuilt list, index 0 is
                // selected. That raises ComboBox_SelectionChanged, which refilters the books
                // again.
                if (!mSelkectChapterVM.XKLst.Any(a => a.Id == mSelkectChapterVM.SelectXK?.Id))
                    comBoxXK.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void lstSelectBook_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //刷新章节列表
                mSelkectChapterVM.SetChapterList("");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SetModalResult(false);
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            //未选中教材或章节，提示并返回
            if (mSelectChapterFlg)
            {
                // In chapter mode both a book and a chapter are required, and the dialog stays
                // open until both are chosen.
                if (mSelkectChapterVM.SelectBookInfo == null || mSelkectChapterVM.SelectChapterInfo == null)
                {
                    CustomMessageBox.Info("请选中章节", "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }
            }
            //未选中教材，提示并返回，如果是必须选择则提示
            else
            {
                if (mSelkectChapterVM.SelectBookInfo == null)
                {
                    if (!IsMustSelectBook)
                    {
                        // For a dialog shown modally, setting DialogResult closes the window.
                        // Returning here means neither the callback nor the event runs.
                        SetModalResult(true);
                    }
                    else
                    {

                        CustomMessageBox.Info("请选中教材或章节", "确定", "", this, WindowStartupLocation.CenterOwner);
                    }

                    return;
                }
            }

            if (mIsChangedKeywords)
            {
                if (!CustomMessageBox.Question("变更章节后，自己编辑的关键字会丢失是否继续?", "是", "否", this, WindowStartupLocation.CenterOwner))
                {
                    return;
                }
            }
            // Reactivates the dialog's window after the message boxes above, which may have taken
            // focus.
            Window.GetWindow(this).Activate();
            ChaptersModel chapterInfo = mSelkectChapterVM.SelectChapterInfo;

            if (SetBookChapterInfoCallBack != null)
            {
                // In book-only mode the chapter can be null, so its three fields fall back to
                // empty strings.
                string chapterId = mSelkectChapterVM.SelectChapterInfo == null ? string.Empty : mSelkectChapterVM.SelectChapterInfo.ID;
                string chapterName = mSelkectChapterVM.SelectChapterInfo == null ? string.Empty : mSelkectChapterVM.SelectChapterInfo.Name;
                string chapterKeyword = mSelkectChapterVM.SelectChapterInfo == null ? string.Empty : mSelkectChapterVM.SelectChapterInfo.Keywords;
                // Tuple order: book id, book name, chapter id, chapter name, chapter keywords.
                Tuple<String, String, String, String, String> selectedInfo = Tuple.Create(mSelkectChapterVM.SelectBookInfo.Id, mSelkectChapterVM.SelectBookInfo.Name, chapterId, chapterName, chapterKeyword);
                SetBookChapterInfoCallBack(selectedInfo);
            }
            if (ChaptersSelectedEvent != null)
            {
                // The event receives null ids when no chapter is chosen. Otherwise it receives the
                // ids of the chapter and its descendants as gathered by the view model.
                List<string> ids = null;
                if (chapterInfo != null)
                {
                    ids = mSelkectChapterVM.GetSelectedChapterAndChildIDs(chapterInfo);
                 
                }
                ChaptersSelectedEvent?.Invoke(mSelkectChapterVM.SelectBookInfo.Id, ids);
            }


            SetModalResult(true);

            this.Close();
        }

        private void treeSelectChapter_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The as-cast yields null when the new tree item is not a ChaptersModel, which clears
            // the chapter choice.
            mSelkectChapterVM.SelectChapterInfo = e.NewValue as ChaptersModel;
        }

       //设置展开时选中项可见
       private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;
            if (item != null)
            {
                item.BringIntoView();
                e.Handled = true;
            }
        }

        //设置惯性开关关闭，提供鼠标左滑右滑操作速度
        private void Window_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking boundary feedback handled stops WPF from shifting the whole window when a
            // touch pan reaches the end of a scrollable area.
            e.Handled = true;
        }
        private void comBoxXD_DropDownOpened(object sender, EventArgs e)
        {
            // Topmost is held only while the drop-down is open and dropped again on close.
            Topmost = true;
        }
        private void comBoxXD_DropDownClosed(object sender, EventArgs e)
        {
            //解决powerpoint全屏和投影仪模式Topmost失效的问题
            Topmost = false;
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restores the view model to the ids the dialog was opened with.
                mSelkectChapterVM.RestInfo(mInitTbid, mInitChapterid);
                //未设置必选时，重置时同时清空已选择的教材
                if (!IsMustSelectBook)
                {
                    mSelkectChapterVM.SelectBookInfo = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("章节选择重置失败！" + ex);

            }

        }

        //SDK调用逻辑：
        //1、检查Window是不是Modal模式；
        //2、如果是Modal模式则设置DialogResult属性，并最后使用Close方法关闭窗口；
        private void SetModalResult(bool result)
        {
            try
            {
                // DialogResult may only be set on a window shown with ShowDialog. The check avoids
                // the exception otherwise, and any other failure is swallowed so closing still
                // proceeds.
                if (IsModal())
                {
                    DialogResult = result;
                }
            }
            catch (Exception)
            {
            }
        }

        private bool IsModal()
        {
            // Reads WPF's private _showingAsDialog field by reflection. If the field cannot be
            // found, the result is false and no dialog result is set.
            var fi = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            return fi != null && (bool)fi.GetValue(this);
        }
    }
}
