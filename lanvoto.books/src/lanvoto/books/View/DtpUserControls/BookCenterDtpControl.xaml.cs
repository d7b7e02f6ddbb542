/*
 * Hosts a book-browsing list that the user narrows with three combo boxes, a keyword box and a
 * paging control, and it can swap the list for a book detail view. While the control is loaded it
 * listens for two kinds of SDK messages: a refresh message reruns InitData, and a
 * download-finished message updates the matching list item. InitData creates the view model on
 * first use and fills the layer combo box. Selection changes and keyword searches hand the
 * filtering and searching to the view model. SearchBookData then merges the results and rebuilds
 * the page count. Whenever the code changes combo values in bulk, it unhooks the combo handlers
 * first and hooks them back up afterwards.
 */
using SELMELIO.Controls;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Model;
using lanvoto.books.ViewModel;
using lanvoto.models;
using lanvoto.models.Extension;
using lanvoto.reader.View.UserControls;
using lanvoto.utility;
using lanvoto.utility.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using drawing = System.Drawing;
using SELMELIO.Utilities;
using SELMELIO.CustomizeShell.Controls.View;
using lanvoto.books.BO;

namespace lanvoto.books.View.DtpUserControls
{
    /// <summary>
    /// 图书中心主界面
    /// </summary>
    public partial class BookCenterDtpControl : UserControl
    {
        #region 变量

        private readonly object objLock = new object();

        /// <summary>
        /// 图书中心视图模型
        /// </summary>
        private BookCenterDtpViewModel mBookCenterDtpVM = null;

        #endregion 变量

        #region 属性

        /// <summary>
        /// 是否显示授权信息
        /// </summary>
        public bool IsShowAuthorizeData
        {
            // Always reports true, and the setter does not store anything, so this wrapper never
            // reads IsShowAuthorizeDataProperty.
            get { return true; }
            set { }
        }

        /// <summary>
        /// 使用加入书架逻辑
        /// </summary>
        public bool UseJoinInLogic
        {
            // Like IsShowAuthorizeData, this always returns true and ignores any value passed to
            // the setter.
            get { return true; }
            set { }
        }

        #endregion 属性

        #region 构造

        /// <summary>
        /// 构造函数
        /// </summary>
        public BookCenterDtpControl()
        {
            this.InitializeComponent();

            // Message subscription is tied to Loaded and Unloaded, so messages reach this control
            // only while it is in the visual tree.
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(UserControl_Unloaded);
        }

        /// <summary>
        /// Registered without property metadata, so a bool default of false applies to the
        /// dependency property itself.
        /// </summary>
        public static readonly DependencyProperty IsShowAuthorizeDataProperty =
            DependencyProperty.Register(
                "IsShowAuthorizeData",
            typeof(bool),
             typeof(BookCenterDtpControl));

        public static readonly DependencyProperty UseJoinInLogicProperty =
            DependencyProperty.Register(
                "UseJoinInLogic",
            typeof(bool),
             typeof(BookCenterDtpControl));

        #endregion 构造

        #region 控件事件

        /// <summary>
        /// UserControl_Loaded事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void UserControl_Loaded(Object sender, RoutedEventArgs e)
        {
            //注册事件
            SdkMessageHelper.Instance.RegisterMessageDelegate("BookCenter",
                new SdkMessageCallback(this.HandleSdkMessage));
            // The second subscription is bound to a named SDK channel and only reacts to
            // download-finished commands.
            SdkMessageHelper.Instance.RegisterMessageDelegate(SdkName.SDK_BOOK_DOWNLOADFINISH,
           new SdkMessageCallback(this.HandleDownLoadFinishSdkMessage));
        }

        /// <summary>
        /// UserControl_Unloaded事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void UserControl_Unloaded(Object sender, RoutedEventArgs e)
        {
            //注销事件
            SdkMessageHelper.Instance.UnRegisterMessageDelegate("BookCenter",
                new SdkMessageCallback(this.HandleSdkMessage));
            // Unsubscribes with a newly built delegate for the same method and instance, which
            // delegate equality treats as the one registered in UserControl_Loaded.
            SdkMessageHelper.Instance.UnRegisterMessageDelegate(SdkName.SDK_BOOK_DOWNLOADFINISH,
                new SdkMessageCallback(this.HandleDownLoadFinishSdkMessage));
        }

        #endregion 控件事件

        #region 方法

        #region SdkMessage通知处理事件

        /// <summary>
        /// 获取SDK发过来的信号
        /// </summary>
        /// <param name="message">消息</param>
        private void HandleSdkMessage(lanvoto.utility.SdkMessage message)
        {
            // Only REFRESHUI is handled here; any other command on the "BookCenter" channel is
            // ignored.
            switch ((SdkCommand)message.Command)
            {
                case SdkCommand.REFRESHUI:
                    {
                        // Reruns the whole initialization, which reuses the existing view model
                        // and keeps the current stage's book type as the preferred layer.
                        this.InitData();
                    }
                    break;
            }
        }

        private void HandleDownLoadFinishSdkMessage(lanvoto.utility.SdkMessage messaage)
        {
            if (messaage.Command == (int)SdkCommand.DOWNLOAD_EBOOK_FINISH)
            {
                if (messaage.Params != null)
                {
                    // The message is dropped if Params is null, if the BOOKID key is missing, or
                    // if the value is not a non-blank string.
                    if (messaage.Params.ContainsKey(EBookGlobalConstantKey.BOOKID))
                    {
                        var strBookid = messaage.Params[EBookGlobalConstantKey.BOOKID] as string;
                        if (!string.IsNullOrWhiteSpace(strBookid))
                        {
                            this.SetDonwnloadFinishState(strBookid);
                        }
                    }
                }
            }
        }

        private void SetDonwnloadFinishState(string bookid)
        {
            if (string.IsNullOrWhiteSpace(bookid))
            {
                return;
            }

            // The lookup and the item update both run inside ThreadHelper.Invoke, and any
            // exception thrown there is logged rather than propagated.
            ThreadHelper.Invoke(() =>
            {
                try
                {
                    // Only the first item with a matching BookID is updated, so a duplicate
                    // further down the list keeps its old state.
                    var picItem = this.lstbBookCenter.Items.Cast<BookCenterDtpModel>()
                        .Where(a => a.BookID == bookid)
                        .FirstOrDefault();

                    if (picItem != null)
                    {
                        // For items whose BookType is true, the handler marks them downloaded and
                        // increments their download count. Other items get a state-code change in
                        // FaceBasedOrBook instead.
                        if (picItem.BookType)
                        {
                            picItem.IsAlreadyDownload = 1;
                            picItem.DownLoadCount += 1;
                        }
                        else
                        {
                            // 7 becomes 6 and 4 becomes 5. Since 6 is never 4, an item moves at
                            // most one step per message.
                            if (picItem.FaceBasedOrBook == 7)
                            {
                                picItem.FaceBasedOrBook = 6;
                            }

                            if (picItem.FaceBasedOrBook == 4)
                            {
                                picItem.FaceBasedOrBook = 5;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.WriteError(ex);
                }
            });
        }

        #endregion SdkMessage通知处理事件

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // Stays 0 on the first call, so the first pass selects the layer item whose metaValue
            // is 0.
            var nBookType = 0;

            // The first call creates the view model and makes it the DataContext. It also loads
            // the current user, fills that user's VipList and makes the first entry the default
            // stage type when the list is not empty.
            if (this.mBookCenterDtpVM == null)
            {
                this.mBookCenterDtpVM = new BookCenterDtpViewModel();
                this.DataContext = this.mBookCenterDtpVM;
                this.mBookCenterDtpVM.User = SdkUserConfigHelper.Instance.GetCurrentUser();

                this.mBookCenterDtpVM.User.VipList = this.mBookCenterDtpVM.GetAllBookUserAuthData();
                if (this.mBookCenterDtpVM.User.VipList.Count > 0)
                    this.mBookCenterDtpVM.User.VipDefStageType = this.mBookCenterDtpVM.User.VipList[0];
            }
            else if (this.mBookCenterDtpVM.CurStageInfo != null)
            {
                // On later calls, the current stage's parent book type is kept so that a refresh
                // reselects the same layer.
                nBookType = this.mBookCenterDtpVM.CurStageInfo.ParentInfo.BookType;
            }

            var lstData = this.mBookCenterDtpVM.InitXDData(this.mBookCenterDtpVM.User.VipDefStageType);
            if (lstData != null && lstData.Count > 0)
            {
                #region 处理下拉框

                this.comBoxLY.ItemsSource = lstData;
                // A layer item matches if its metaValue equals nBookType, or if nBookType is -1
                // and the item's metaType is ET_LAYEROFUI. For example, with nBookType 3 the first
                // item whose metaValue is 3 is chosen, and when nothing matches, index 0 is used.
                var model = lstData.FirstOrDefault<MetaModel>(item => (item.metaType == MetaModel.ET_LAYEROFUI && nBookType == -1) || (int)item.metaValue == nBookType);
                if (model != null)
                {
                    this.comBoxLY.SelectedValue = model.id;
                }
                else
                {
                    this.comBoxLY.SelectedIndex = 0;
                }

                // Resets the stage and subject combos to the -1 value before the layer search
                // runs.
                this.comBoxXD.SelectedValue = -1;
                this.comBoxXK.SelectedValue = -1;

                // Handlers are detached while SearchDataLY runs, so combo changes made during it
                // do not start extra searches. Detaching a handler that is not attached is a
                // no-op, so this pair leaves exactly one subscription each time.
                this.RemoveComboxEvent();
                // Receives the matched item, which can be null when the fallback to index 0 was
                // used.
                this.mBookCenterDtpVM.SearchDataLY(model);
                this.AddComboxEvent();
                #endregion 处理下拉框
            }
        }

        #region 控件事件

        /// <summary>
        /// 返回按钮事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void BtnBack_Click(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 选择图书封面事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void ImageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var datagrid = sender as ListBox;
            if (datagrid != null)
            {
                // Clearing the selection keeps no item highlighted. The SelectionChanged event
                // raised by this reset finds nothing selected, so it settles after one more pass.
                datagrid.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// 图书封面的鼠标左击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void TBImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var picElement = sender as System.Windows.Controls.Image;
            if (picElement != null)
            {
                ThreadHelper.Invoke(delegate()
                {
                    // The clicked cover is matched against the list by FaceImgUrl equal to the
                    // image's DataContext string. The first match wins, and null is passed on when
                    // nothing matches.
                    var item = this.lstbBookCenter.Items.Cast<BookCenterDtpModel>()
                        .Where(a => a.FaceImgUrl == picElement.DataContext.ToString())
                        .FirstOrDefault();
                    this.OpenDetail(item);
                });
            }
        }

        /// <summary>
        /// 图书名称的鼠标左击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 添加到最近阅读
            var curTB = (Rectangle)sender;
            if (curTB != null)
            {
                ThreadHelper.Invoke(delegate()
                {
                    // Matches by BookName against the rectangle's DataContext string, so two books
                    // with the same name always open the first one.
                    var bookData = this.lstbBookCenter.Items.Cast<BookCenterDtpModel>().Where(a => a.BookName == curTB.DataContext.ToString()).FirstOrDefault();
                    this.OpenDetail(bookData);
                });
            }
        }

        /// <summary>
        /// 打开详情界面
        /// </summary>
        /// <param name="data">模型数据</param>
        private void OpenDetail(BookCenterDtpModel data)
        {
            // The selected book model is set before ucBookDetail.InitData runs, so it is in place
            // when the detail control initializes. The list is then collapsed, and SearchBookData
            // makes it visible again.
            this.mBookCenterDtpVM.SelectBookModelDtp = this.mBookCenterDtpVM.GetBookInfo(data);
            this.ucBookDetail.InitData();
            this.lstbBookCenter.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 图书下载按钮事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btnDownload_Click(Object sender, RoutedEventArgs e)
        {
            this.mBookCenterDtpVM.DownLoading();
        }

        /// <summary>
        /// 图书选择章节事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btnSelectChapters_Click(Object sender, RoutedEventArgs e)
        {
            this.mBookCenterDtpVM.DownloadBook();
        }

        /// <summary>
        /// 图书加入书架事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btnJoinInMybook_Click(Object sender, RoutedEventArgs e)
        {
            // Marks the selected book as joined before the view model saves it to the bookcase. If
            // nothing is selected, the save is still requested.
            if (this.mBookCenterDtpVM.SelectBookModelDtp != null)
            {
                this.mBookCenterDtpVM.SelectBookModelDtp.IsAlreadyJoinedInMyBook = 1;
            }

            this.mBookCenterDtpVM.JoinBookInBookCase();
        }

        /// <summary>
        /// 换页事件
        /// </summary>
        /// <param name="nPagNum">页号</param>
        private void ChangePage(int nPagNum)
        {
            // This is the callback that SetPageControlInfo hands to the paging control. It runs
            // the view model's search, not this control's SearchBookData, so the page count is not
            // recalculated.
            this.mBookCenterDtpVM.PageNum = nPagNum;
            this.mBookCenterDtpVM.SearchBookData();
        }

        /// <summary>
        /// 关键字检索框按下回车进行查询事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void TxtKeyWord_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 中文输入时 此事件触发两次
            // 当按下回回车键 IME状态为inactive时 才可认为查询word
            if (e.Key == Key.Enter && InputMethod.Current.ImeState == InputMethodState.Off)
            {
                // Trims the keyword before its first use. The paging control is reset to page 1
                // using the view model's previous TotalPage, before the new search runs.
                this.mBookCenterDtpVM.KeyWord = this.mBookCenterDtpVM.KeyWord.Trim();
                this.mBookCenterDtpVM.BtnSearchClear = Visibility.Visible;

                // KEY改变
                SetPageControlInfo(this.mBookCenterDtpVM.TotalPage, 1); // 分页控件的显示处理
                this.mBookCenterDtpVM.IsBackToMainList = false;

                this.mBookCenterDtpVM.KeyWord = this.mBookCenterDtpVM.KeyWord.Trim();

                // The keyword search may change combo selections, so the combo handlers are
                // detached around it.
                this.RemoveComboxEvent();
                this.mBookCenterDtpVM.SearchByKeyword(this.mBookCenterDtpVM.KeyWord);
                this.AddComboxEvent();
            }
        }

        /// <summary>
        /// 选择章节事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void BtnSelectChapters_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 年段复选框触发选项改变事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void ComBoxXD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any stage or subject change leaves the main list mode before the view model filters.
            this.mBookCenterDtpVM.IsBackToMainList = false;

            this.mBookCenterDtpVM.SearchDataXD();
        }

        /// <summary>
        /// 学科复选框触发选项改变事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void ComBoxXK_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.mBookCenterDtpVM.IsBackToMainList = false;

            this.mBookCenterDtpVM.SearchDataXK();
        }

        /// <summary>
        /// 用书层级复选框触发选项改变事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void ComBoxLY_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A subject value of "-1" means no subject is chosen yet. In that case the subject
            // list is rebuilt for the newly selected layer.
            var strXK = this.comBoxXK.SelectedValue.ToString();
            if ("-1" == strXK)
            {
                // lstData keeps ET_LAYEROFUI items whose value is -1, plus items whose parent
                // metaObject value equals the selected layer's metaValue. For example, selecting a
                // layer with value 2 keeps the -1 entries and the subjects whose parent has value
                // 2.
                MetaModel metaModel = this.comBoxLY.SelectedItem as MetaModel;

                // 过滤掉用书层级中不与学科符合的项
                List<MetaModel> lstData =
                    this.mBookCenterDtpVM.LYList.FindAll(
                        item =>
                            (item.metaType == MetaModel.ET_LAYEROFUI && (int)item.metaValue == -1)
                            || (item.metaObject != null && (int)item.metaObject.metaValue == (int)metaModel.metaValue));

                this.comBoxXK.ItemsSource = lstData;

                // Selecting the first filtered subject can raise the subject SelectionChanged
                // handler, if it is attached at that moment.
                if(lstData.Count != 0 )
                    this.comBoxXK.SelectedValue = lstData[0].id;
            }

            // 缺省查询
            if (null != this.mBookCenterDtpVM.AllSetOfBook)
            {
                // Clearing AllSetOfBook here matters because SearchBookData appends to it whenever
                // new books are counted.
                this.mBookCenterDtpVM.AllSetOfBook.Clear();
            }

            if (null != this.comBoxLY.SelectedItem)
            {
                var model = (MetaModel)this.comBoxLY.SelectedItem;
                // Only layer-type items update the current stage's book type group.
                if (model.metaType == MetaModel.ET_LAYEROFUI)
                {
                    this.mBookCenterDtpVM.CurStageInfo.CurBookTypeGroup = (int)model.metaValue;
                }
            }
            // Paging restarts at page 1 before both searches, so a new layer never opens on a
            // stale page number.
            this.mBookCenterDtpVM.IsBackToMainList = true;
            this.mBookCenterDtpVM.PageNum = 1;
            // 搜索两个月轮播中的新书
            this.mBookCenterDtpVM.GetBookCenterDataWithNewing();

            // 搜索缺省数据
            this.mBookCenterDtpVM.SearchBookData();
        }

        /// <summary>
        /// 移除下拉列表事件监听器
        /// </summary>
        private void RemoveComboxEvent()
        {
            this.comBoxXD.SelectionChanged -= ComBoxXD_SelectionChanged;
            this.comBoxXK.SelectionChanged -= ComBoxXK_SelectionChanged;
            this.comBoxLY.SelectionChanged -= ComBoxLY_SelectionChanged;
        }

        /// <summary>
        /// 添加下拉列表事件监听器
        /// </summary>
        private void AddComboxEvent()
        {
            this.comBoxXD.SelectionChanged += ComBoxXD_SelectionChanged;
            this.comBoxXK.SelectionChanged += ComBoxXK_SelectionChanged;
            this.comBoxLY.SelectionChanged += ComBoxLY_SelectionChanged;
        }

        /// <summary>
        /// 书搜索数据
        /// </summary>
        public void SearchBookData()
        {
            int nNewingCount;
            // The fixed-data call returns the count of fixed books and reports, through
            // nNewingCount, how many new books are in rotation.
            int nFixCount = this.mBookCenterDtpVM.GetBookCenterDataFix(out nNewingCount);
            var nAllDatas = this.mBookCenterDtpVM.SearchBookData();

            if (nNewingCount > 0)
            {
                if (this.mBookCenterDtpVM.AllSetOfBook == null)
                {
                    this.mBookCenterDtpVM.AllSetOfBook = new List<BookCenterDtpModel>();
                }

                // When there are new books, the first nNewingCount results are appended to the
                // existing set. The returned list must hold at least that many items, or GetRange
                // throws.
                this.mBookCenterDtpVM.AllSetOfBook.AddRange(nAllDatas.GetRange(0, nNewingCount));
            }
            else
            {
                // With no new books, the search results replace the set outright.
                this.mBookCenterDtpVM.AllSetOfBook = nAllDatas;
            }

            // The page count covers new and fixed books together, rounded up. For example, 3 new
            // plus 17 fixed with PageSize 10 gives 20 / 10 = 2 pages, while 21 books give 3.
            int nTotalPage = (int)Math.Ceiling((nNewingCount + nFixCount) / (double)this.mBookCenterDtpVM.PageSize);
            // 建立分页信息
            this.SetPageControlInfo(nTotalPage, this.mBookCenterDtpVM.PageNum);

            btnBack.IsEnabled = true;

            // The list reappears here after OpenDetail collapsed it, but only when a result set
            // exists.
            if (null != this.mBookCenterDtpVM.AllSetOfBook)
            {
                this.lstbBookCenter.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 建立分页信息
        /// </summary>
        /// <param name="totalPage">总页数</param>
        /// <param name="curPageNum">当前页号</param>
        private void SetPageControlInfo(int totalPage, int curPageNum)
        {
            // 分页显示处理
            if (totalPage == 1)
            {
                // Only an exact count of 1 hides the pager. Any other value shows it with "/" plus
                // the total and the given current page.
                this.ucPagingControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.ucPagingControl.Visibility = Visibility.Visible;
                this.ucPagingControl.TbTotalPage.Text = "/" + totalPage;
                this.ucPagingControl.TotalNumberOfPages = totalPage;
                this.ucPagingControl.CurrentPage = curPageNum;
                // Page changes are routed back to ChangePage.
                this.ucPagingControl.PageIndexsChanged = this.ChangePage;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion 控件事件

        #endregion 方法
    }
}
