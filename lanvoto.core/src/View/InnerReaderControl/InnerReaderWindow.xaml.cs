/*
 * Runs the textbook reading window. On load it points the embedded CefGlue browser at the course
 * left-menu page, and later sends it to reading, homework, study-guide or unit-test pages whose
 * query strings carry hashed signatures. Chapter resources are fetched per chapter and sorted into
 * voice, video, cover text, link and handbook lists. The resource pane in myresregion is paged by
 * copying row texts into backup text blocks and rebuilding bordered rows. Nearly every input comes
 * from the shared SDKRuntime.Instance, so the book, unit, chapter and user values must be set
 * before these methods run.
 */
using JX.CORE.LoggerTracer;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Reader;
using SELMELIO.Windows;
using lanvoto.core.Config;
using lanvoto.core.ConstVar;
using lanvoto.core.HttpModel.Response;
using lanvoto.core.Service;
using lanvoto.core.Service.BLL;
using lanvoto.core.StringExtens;
using lanvoto.core.View.UserControls;
using lanvoto.core.ViewModel;
using lanvoto.utility;
using lanvoto.utility.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SELMELIO.Enums;
using LantevanLogRecords = SELMELIO.SelvaRa.Models.LantevanLogRecords;
using LantevanLogTypes = SELMELIO.SelvaRa.Enums.LantevanLogTypes;
using Size = System.Windows.Size;

namespace lanvoto.core.View.InnerReaderControl
{
    /// <summary>
    /// InnerReaderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InnerReaderWindow : SDKBaseWindow
    {
        /// <summary>
        /// 当前界面
        /// </summary>
        private string _activeView;

        /// <summary>
        /// 上次章节目录Id
        /// </summary>
        private String _latestChapterID;

        /// <summary>
        /// 课本ID
        /// </summary>
        public string TextBookID
        {
            // Writes straight into _latestChapterID; the property has no storage of its own.
            set
            {
                _latestChapterID = value;
            }
            // Reads back whatever was last stored in _latestChapterID, so it is null until
            // something is assigned.
            get { return _latestChapterID; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public InnerReaderWindow()
        {
            // The visual tree must exist before LoadCurLesson runs, and innerReaderUC and the
            // menus are only reachable after InitializeComponent.
            InitializeComponent();
            // Runs during construction, before the window is shown and before the Loaded work in
            // InnerReaderWindow_Loaded.
            LoadCurLesson();
            this.Loaded += InnerReaderWindow_Loaded;
            this.Closing += InnerReaderWindow_Closing;

        }

        private void OnClosingMethod()
        {
            try
            {
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Clears the shared click log when the window closes. It then detaches itself so a second
        /// close request does not clear the list again.
        /// </summary>
        private void InnerReaderWindow_Closing(object sender, CancelEventArgs e)
        {
            // ClickLogList is static state on JRCPUtils, so it would otherwise carry over into the
            // next reader window.
            JRCPUtils.ClickLogList.Clear();
            this.Closing -= InnerReaderWindow_Closing;
        }

        /// <summary>
        /// 窗口已经加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InnerReaderWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // Marks the book page as the active view. MenuNavigateTo sets the same value after
            // each navigation.
            this._activeView = "书本UI";
            // NeedVisible becomes an empty string when SubjectInfo.visible is null, or the enum's
            // integer as text otherwise (for example "1"). It is set here because MenuNavigateTo
            // later hashes it into both signatures.
            SDKRuntime.Instance.NeedVisible = SDKRuntime.Instance.SubjectInfo.visible == null ? "" : ((int)SDKRuntime.Instance.SubjectInfo.visible.Value).ToString();
        // The first page is the left-menu page with no query string; MenuNavigateTo adds book,
        // unit, chapter and user parameters later.
        string URL = System.IO.Path.Combine(GlobalConfig.ApiPath, "lantevan_hlwedu_course_3_0_0_0/client/tchLeftMenu.html");

      // The query handler is attached before navigation starts, so it is already in place for
      // queries from the first page.
      innerReaderUC.CefGlueWebBrowser.QueryDispatch += CefGlueWebBrowser_QueryDispatch;
            innerReaderUC.CefGlueWebBrowser.NavigateToUrl(URL);

            // The catalog loads while the browser navigates. The load-finished handler is attached
            // only after navigation has been requested.
            LoadCatalog();
            innerReaderUC.CefGlueWebBrowser.LoadFinishedHandler += CefGlueWebBrowser_LoadFinished;

        }

       

        /// <summary>
        /// 窗口消息显示处理
        /// </summary>
        /// <param name="toastInfo"></param>
        private void ShowInfo(ToastInfo toastInfo)
        {
            // BeginInvoke queues the assignment on the window's UI thread, so callers on any
            // thread can use this method. It returns before the toast is updated.
            this.Dispatcher.BeginInvoke((Action) delegate
                               {
                                   toast.ToastProperties = toastInfo;
                               });
        }

        /// <summary>
        /// 相关资源按钮点击响应
        /// </summary>
        private void ShowMyResources()
        {
            // Fetches the chapter's resources first. The paging below then uses the current
            // heights of the myresregion lists.
            LoadMyResData();

            //资源
            if (this.myresregion == null) return;
            // Index of the page to show, from item count per page divided by the menu list height.
            // Because heightTextblockNum is an int, 10 / 320.0 gives 0, so the first page is
            // shown.
            int numPage = (int)(this.myresregion.heightTextblockNum / this.myresregion.lsbMyMenu.Height);
            // Each row is taken as 32 units tall. With lsbMyResMenu.Height 640 and 10 rows per
            // page, allPage = (int)(640 / 320) = 2.
            int allPage = (int)(this.myresregion.lsbMyResMenu.Height / (this.myresregion.heightTextblockNum * 32));


            // midPage is the number of whole menu heights in the full list, for example 640 / 320
            // = 2. If it is 0, both arrows are hidden at the end.
            this.myresregion.midPage = (int)(this.myresregion.lsbMyResMenu.Height / this.myresregion.lsbMyMenu.Height);
            // Same ratio as allPage but not truncated, kept on myresregion for its own arrow
            // handling. It is 0 only when the list height is 0.
            this.myresregion.heightPage = this.myresregion.lsbMyResMenu.Height / (this.myresregion.heightTextblockNum * 32);

            // A zero-height list has nothing to page through, so both arrows are hidden.
            if (this.myresregion.heightPage == 0)
            {
                this.myresregion.btn_down.Visibility = Visibility.Hidden;
                this.myresregion.btn_up.Visibility = Visibility.Hidden;
            }
            else
            {
                // Paging always starts at the first page, so there is never an up arrow here.
                this.myresregion.btn_up.Visibility = Visibility.Hidden;
                if (allPage == 0)
                {
                    this.myresregion.btn_down.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.myresregion.btn_down.Visibility = Visibility.Visible;

                    // emFlag is set to 1 on myresregion before its rows are rebuilt.
                    this.myresregion.emFlag = 1;
                    // The current row texts are copied into ListChapterNameBoxBak before the list
                    // is cleared. Without this step the texts would be lost.
                    for (int i = 0; i < this.myresregion.lsbMyMenu.Items.Count; i++)//将那一页中的章节名称对应到中部窗格中
                    {
                        object menuItem = this.myresregion.lsbMyMenu.Items[i];
                        this.myresregion.ListChapterNameBoxBak[i].Text = (menuItem is Border ? (TextBlock)((Border)menuItem).Child : (TextBlock)menuItem).Text;
                    }
                    // Leftover backup slots are blanked, because the paging loop stops at the
                    // first empty text.
                    for (int i = this.myresregion.lsbMyMenu.Items.Count;
                         i < this.myresregion.ListChapterNameBoxBak.Count; i++)
                    {
                        this.myresregion.ListChapterNameBoxBak[i].Text = "";
                    }
                    this.myresregion.lsbMyMenu.Items.Clear();
                   
                    // Every rebuilt row takes its size from the first chapter name box, so all
                    // rows come out the same size.
                    Size siz = this.myresregion.ListChapterNameBox[0].DesiredSize;
                    // Takes backup slots from heightTextblockNum * numPage up to the next page
                    // boundary. It stops early at the end of the backup list or at the first blank
                    // text. With 10 rows and numPage 0, that is slots 0 to 9.
                    for (int i = this.myresregion.heightTextblockNum * numPage;
                         i < this.myresregion.heightTextblockNum * (numPage + 1) &&
                         i < this.myresregion.ListChapterNameBoxBak.Count && this.myresregion.ListChapterNameBoxBak[i].Text != ""; i++)//分页操作
                    {
                        TextBlock box = new TextBlock();
                        box.Height = siz.Height;
                        box.Width = siz.Width;
                        box.TextWrapping = TextWrapping.Wrap;
                        box.Cursor = Cursors.Hand;
                        box.Background = Brushes.White;
                        box.MaxHeight = siz.Height;
                        box.FontSize = 13;
                        box.Text = this.myresregion.ListChapterNameBoxBak[i].Text;

                        // Only the top, left and right edges get a border, so in a stack of rows
                        // each row's top edge is the line between it and the row above.
                        Thickness borderThickness = new Thickness();
                        borderThickness.Top = 1;
                        borderThickness.Left = 1;
                        borderThickness.Right = 1;

                        Border bor = new Border();
                        bor.BorderThickness = borderThickness;
                        bor.BorderBrush = Brushes.LightGray;
                        bor.Height = siz.Height + 2;
                        bor.Width = siz.Width;
                        bor.Cursor = Cursors.Hand;
                       
                        bor.Child = box;
                        // The tag comes from lsbMyResMenu at the same index and becomes the key
                        // that lsbMyResMenu_PreviewMouseDown looks up in myResourceDic. This
                        // requires that list to hold TextBlocks at least as far as i.
                        bor.Tag = (this.myresregion.lsbMyResMenu.Items[i] as TextBlock).Tag;
                        // The brush was set to LightGray just above, so every rebuilt row gets the
                        // click, hover and leave handlers.
                        if (bor.BorderBrush == Brushes.LightGray)
                        {
                            bor.PreviewMouseDown += this.lsbMyResMenu_PreviewMouseDown;
                            bor.MouseEnter += this.myresregion.lsbMyResMenu_PreviewMouseEnter;
                            bor.MouseLeave += this.myresregion.lsbMyResMenu_MouseLeave;
                        }
                        this.myresregion.lsbMyMenu.Items.Add(bor);
             
                    }
                }
                // When the whole list is shorter than one menu height, both arrows are hidden,
                // overriding the visibility chosen above.
                if (this.myresregion.midPage == 0)
                {
                    this.myresregion.btn_up.Visibility = Visibility.Hidden;
                    this.myresregion.btn_down.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Asks CasBLL for the chapter's V3 resource info for LocalChapterID and sorts the response
        /// 各列表整理为新的myResorce，保存在DataServer.Lit.myResource中；要求应答、其data及各列表
        /// non-null. Empty lists are skipped.
        /// </summary>
        public void LoadMyResData()
        {
            var chapterInfoV3Param = new ChapterInfoV3Param();
            chapterInfoV3Param.chapter_id = SDKRuntime.Instance.LocalChapterID;
            // get_classs and get_phase are both sent as 1 on every request.
            chapterInfoV3Param.get_classs = 1;
            chapterInfoV3Param.get_phase = 1;

            var res = CasBLL.GetChapterInfoResourceV3(chapterInfoV3Param);
            var myResource = new myResorce();

            myResource.BookType = res.data.bookType.ToString();

            if (res.data.voice.Count > 0)
            {
                foreach (var item in res.data.voice)
                {
                    myResource.myReadArray.Add(item);
                }
            }
            if (res.data.video.Count > 0)
            {
                foreach (var item in res.data.video)
                {
                    myResource.VideoArray.Add(item);
                }
            }
            // Cover-text items are sorted into AudioArray.
            if (res.data.covertext.Count > 0)
            {
                foreach (var item in res.data.covertext)
                {
                    myResource.AudioArray.Add(item);
                }
            }
            if (res.data.link.Count > 0)
            {
                foreach (var item in res.data.link)
                {
                    myResource.LinkArray.Add(item);

                }

            }
            // Items in the gene list are sorted into HandBookArray.
            if (res.data.gene.Count > 0)
            {
                foreach (var item in res.data.gene)
                {
                    myResource.HandBookArray.Add(item);

                }
            }
            // 作为当前资源集保存(MenuNavigateTo读取其mySourceNum)并列入菜单
            DataServer.DataServer.Lit.myResource = myResource;
            FillMyResMenu(myResource);
        }

        /// <summary>
        /// 重新加载当前的播放列表信息
        /// </summary>
        public void ReLoadCurData()
        {
            //获取课本知识结构返回数据格式
            MyChapterRefresh mychapterRefresh = new MyChapterRefresh();
            // Asks for the left-menu data of ChapterID, passing "0" for the last two arguments. If
            // returnChapters stays null, an empty chapter list is still stored below.
            mychapterRefresh.LoadMyChapterRefresh("jqueryLeftMenu.getBookLeft", SDKRuntime.Instance.ChapterID,
                                          "0", "0");
            // Book knowledge is looked up by the current user and LocalChapterID, not ChapterID.
            // Its data supplies only the book name.
            SELMELIO.SDKParamter.DataText.GetBookKnowLedge params1InfoAbstract = GlobalConfig.DataText.GetGetBookKnowLedge(DataText.DataTextLocal, SDKRuntime.Instance.UserInfo.user_id,
                                                                                    SDKRuntime.Instance.LocalChapterID);
            List<ChapterInfoModel> arrayMessage = new List<ChapterInfoModel>();
            if (mychapterRefresh.returnChapters != null)
            {
                for (int m = 0; m < mychapterRefresh.returnChapters.ChapterMessageArray.Count; m++)
                {
                    // Each entry is cast to MyChapterMsg before it is added, so an entry of
                    // another type throws InvalidCastException.
                    MyChapterMsg chapterMessage = (MyChapterMsg)mychapterRefresh.returnChapters.ChapterMessageArray[m];
                    arrayMessage.Add(chapterMessage);
                }
            }
           
            {
                string BookName = "";
                // With no data, BookName is an empty string instead of null.
                if (params1InfoAbstract.data != null)
                {
                    BookName = params1InfoAbstract.data.book_name;
                }
                // Replaces the lesson list with exactly one entry, the chapter list built above.
                SDKRuntime.Instance.UserInfo.LessonMessageList.Clear();
                SDKRuntime.Instance.UserInfo.LessonMessageList.Add(arrayMessage);
                SDKRuntime.Instance.BookName = BookName;
                
                
            }
            




        }

        /// <summary>
        /// 左侧菜单选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lsbMyMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element is used only when the click started on a Border; any other
            // source makes x null.
            Border x = e.OriginalSource as Border;
            myResorce myResource = new myResorce();
            // Walks the resource kinds, from 0 up to mySourceNum of a new myResorce. Every index
            // except the selected menu index has its notice marker collapsed.
            for (int i = 0; i < myResource.mySourceNum; i++)
            {
                if (lsbMenu.SelectedIndex == i)
                {
                    x.Background = Brushes.White;
                }
                else
                {
                    x.Background = Brushes.White;
                    // Indexes 0 to 6 map to the read, video, link and resource 3 to 6 notice
                    // markers. Indexes above 6 change nothing.
                    switch (i)
                    {
                        case 0:
                            SDKRuntime.Instance.myResMenu.ReadListNotice.Visibility = Visibility.Collapsed;
                            break;
                        case 1:
                            SDKRuntime.Instance.myResMenu.VideoListNotice.Visibility = Visibility.Collapsed;
                            break;
                        case 2:
                            SDKRuntime.Instance.myResMenu.LinkListNotice.Visibility = Visibility.Collapsed;
                            break;
                        case 3:
                            SDKRuntime.Instance.myResMenu.Resource3ListNotice.Visibility = Visibility.Collapsed;
                            break;
                        case 4:
                            SDKRuntime.Instance.myResMenu.Resource4ListNotice.Visibility = Visibility.Collapsed;
                            break;
                        case 5:
                            SDKRuntime.Instance.myResMenu.Resource5ListNotice.Visibility = Visibility.Collapsed;
                            break;
                        case 6:
                            SDKRuntime.Instance.myResMenu.Resource6ListNotice.Visibility = Visibility.Collapsed;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 资源点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lsbMyResMenu_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be one of the Borders built in ShowMyResources; its Tag is the key
            // into myResourceDic. A missing key throws KeyNotFoundException.
            Border bor = sender as Border;
            CourseResource MyRes = SDKRuntime.Instance.myResourceDic[bor.Tag.ToString()] as CourseResource;
            openMyResource(MyRes);


            // Rows built in ShowMyResources always have the LightGray brush, so any resource click
            // hides all seven notice markers.
            if (bor.BorderBrush == Brushes.LightGray)
            {
                SDKRuntime.Instance.myResMenu.ReadListNotice.Visibility = Visibility.Collapsed;
                SDKRuntime.Instance.myResMenu.VideoListNotice.Visibility = Visibility.Collapsed;
                SDKRuntime.Instance.myResMenu.LinkListNotice.Visibility = Visibility.Collapsed;
                SDKRuntime.Instance.myResMenu.Resource3ListNotice.Visibility = Visibility.Collapsed;
                SDKRuntime.Instance.myResMenu.Resource4ListNotice.Visibility = Visibility.Collapsed;
                SDKRuntime.Instance.myResMenu.Resource5ListNotice.Visibility = Visibility.Collapsed;
                SDKRuntime.Instance.myResMenu.Resource6ListNotice.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 菜单跳转
        /// </summary>
        /// <param name="menuIndex">菜单枚举</param>
        private void MenuNavigateTo(MainMenuEnums menuIndex)
        {

            // Value 0 of the menu enum selects 6 resource kinds; every other value selects 5. This
            // is set even if the browser check below returns early.
            if (menuIndex == 0)
            {
                DataServer.DataServer.Lit.myResource.mySourceNum = 6;
            }
            else
            {
                DataServer.DataServer.Lit.myResource.mySourceNum = 5;
            }
            // Without a browser the request is logged as an error and nothing is navigated.
            if (innerReaderUC.CefGlueWebBrowser == null)
            {
                LoggerTracker.GetLogger().Write(new LantevanLogRecords { Type = LantevanLogTypes.LantevanInnerReader, Content = "innerReaderUC.refGlueWebBrowser is null", Level = LogLevels.Error });
                return;
            }
            // data hashes the book, local chapter, user and NeedVisible values joined with no
            // separators. It signs the left-menu URLs.
            string data = MD5Helper.MD5Encrypt(SDKRuntime.Instance.BookingID + SDKRuntime.Instance.LocalChapterID + SDKRuntime.Instance.UserInfo.user_id + SDKRuntime.Instance.NeedVisible);
            string sign = "";
            // sign hashes the workspace query string with GlobalConfig.DataTextKey appended as
            // key. It signs only the homework URL.
            sign = MD5Helper.MD5Encrypt("book_id=" + SDKRuntime.Instance.BookingID
                                                           + "&chapter_id=" + SDKRuntime.Instance.ChapterID
                                                           +"&unit_id="+SDKRuntime.Instance.UnitID
                                                           + "&userId=" + SDKRuntime.Instance.UserInfo.user_id
                                                           + "&visible=" + SDKRuntime.Instance.NeedVisible
                                                           + "&key=" + GlobalConfig.DataTextKey);
            // Default target, used as is by any enum value without its own case below.
            string URL = System.IO.Path.Combine(GlobalConfig.ApiPath, "lantevan_hlwedu_course_3_0_0_0/client/tchLeftMenu.html?bookId=" + SDKRuntime.Instance.BookingID + "&unitId=" + SDKRuntime.Instance.UnitID + "&chapterId=" + SDKRuntime.Instance.ChapterID + "&pageId=" + SDKRuntime.Instance.LocalChapterID + "&userId=" + SDKRuntime.Instance.UserInfo.user_id + "&type=0&sign=" + data);

            bool isRes = false;
            switch (menuIndex)
            {
                // Reading, study-guide and assignment-check all load the same left-menu URL, with
                // type=0 and the data signature.
                case MainMenuEnums.ReadBook://重点章节

                    URL = System.IO.Path.Combine(GlobalConfig.ApiPath, "lantevan_hlwedu_course_3_0_0_0/client/tchLeftMenu.html?bookId=" + SDKRuntime.Instance.BookingID + "&unitId=" + SDKRuntime.Instance.UnitID + "&chapterId=" + SDKRuntime.Instance.ChapterID + "&pageId=" + SDKRuntime.Instance.LocalChapterID + "&userId=" + SDKRuntime.Instance.UserInfo.user_id + "&type=0&sign=" + data);
                    break;

                // The homework workspace page takes book, chapter, unit, user and visibility
                // parameters, signed with sign.
                case MainMenuEnums.LinkRes://作业点
                    URL = System.IO.Path.Combine(GlobalConfig.ApiPath, "lantevan_hlwedu_course_3_0_0_0/client/workspace.html?book_id=" + SDKRuntime.Instance.BookingID
                                                                         + "&chapter_id=" + SDKRuntime.Instance.ChapterID
                                                                         + "&unit_id=" + SDKRuntime.Instance.UnitID
                                                                         + "&userId=" + SDKRuntime.Instance.UserInfo.user_id
                                                                         + "&visible=" + SDKRuntime.Instance.NeedVisible
                                                                         + "&sign=" + sign);
                    break;

                case MainMenuEnums.StudentOrNot://学案
                    URL = System.IO.Path.Combine(GlobalConfig.ApiPath, "lantevan_hlwedu_course_3_0_0_0/client/tchLeftMenu.html?bookId=" + SDKRuntime.Instance.BookingID + "&unitId=" + SDKRuntime.Instance.UnitID + "&chapterId=" + SDKRuntime.Instance.ChapterID + "&pageId=" + SDKRuntime.Instance.LocalChapterID + "&userId=" + SDKRuntime.Instance.UserInfo.user_id + "&type=0&sign=" + data);
                    break;

                // The unit-test list comes from the resource workspace host, not ApiPath, and is
                // flagged for a Referer header.
                case MainMenuEnums.FullbackTest://单元过关
                    isRes = true;
                    URL = ViewVar.ResBaseWorkspaceURL + "listManager.html?bookId=" + SDKRuntime.Instance.BookingID;
                    break;

                case MainMenuEnums.ArrangeWork://检测布置作业
                    URL = System.IO.Path.Combine(GlobalConfig.ApiPath, "lantevan_hlwedu_course_3_0_0_0/client/tchLeftMenu.html?bookId=" + SDKRuntime.Instance.BookingID + "&unitId=" + SDKRuntime.Instance.UnitID + "&chapterId=" + SDKRuntime.Instance.ChapterID + "&pageId=" + SDKRuntime.Instance.LocalChapterID + "&userId=" + SDKRuntime.Instance.UserInfo.user_id + "&type=0&sign=" + data);
                    break;
            }

            if (isRes)
            {
                // Sends ResSerBaseURL as the Referer header for the unit-test page.
                innerReaderUC.CefGlueWebBrowser.NavigateToUrl(URL, new Dictionary<string, string> { { "Referer", ViewVar.ResSerBaseURL } });
            }
            else
            {
                innerReaderUC.CefGlueWebBrowser.NavigateToUrl(URL);
            }

            _activeView = "书本UI";


            // Holds the selection from before this call. That item keeps its border and all other
            // bordered items turn grey.
            int curIndex = lsbMenu.SelectedIndex;
            for (int i = 0; i < lsbMenu.Items.Count; i++)
            {
                if (i == curIndex) continue;
                Border menu = lsbMenu.Items[i] as Border;
                if (menu == null) continue;
                menu.BorderBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#808080"));
            }

            // Maps the enum to a list position. Values below 5 are used as is; 5 and above shift
            // up by one, so value 5 selects item 6 and list item 5 is never chosen here.
            lsbMenu.SelectedIndex = (int)menuIndex >= 5 ? (int)menuIndex + 1 : (int)menuIndex;

        }

        /// <summary>
        /// 获取资源参数
        /// </summary>
        /// <returns></returns>
        private MyResourceParamter GetMyResParamter()
        {
            // Fills the resource request from the shared runtime: book, local chapter and user.
            // bookType is the textbook flag as text.
            var res = new MyResourceParamter();
            res.bookId = SDKRuntime.Instance.BookingID;
            res.bookType = BaseAppInfo.GlobalVars.LantevanTextBookFlag.ToString();
            res.chapterId = SDKRuntime.Instance.LocalChapterID;
            res.userId = SDKRuntime.Instance.UserInfo.user_id;
            return res;
        }


        /// <summary>
        /// 获取章节目录
        /// </summary>
        /// <param name="BookName"></param>
        /// <returns></returns>
        private List<ChapterInfoModel> GetChapterInfo(ref string BookName)
        {
            // Returns the book's root node as the only element, with its chapter_name passed out
            // as the book name.
            ChapterInfoWithTree res = CasBLL.GetChapterInfoTree();
            // BookName is reset first, so callers get an empty name when the tree call returns
            // null.
            BookName = "";
            List<ChapterInfoModel> lstChapter = new List<ChapterInfoModel>();

            // A null response gives an empty list. A response with a null book gives a one-element
            // list holding null, and BookName stays empty.
            if (res != null)
            {
                lstChapter.Add(res.data.book);
                if (lstChapter[0] != null)
                {
                    BookName = res.data.book.chapter_name;
                }

            }


            return lstChapter;
        }
    }
}
