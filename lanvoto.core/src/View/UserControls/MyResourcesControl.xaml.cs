/*
 * Shows the user's bookshelf of resource records (selected textbook chapters and resources the
 * user created) as a paged list in datagridLst. InitData must run first: it creates the view
 * model, the data-access object and the textbook-name cache, and stores mResParamter and ownerWin,
 * which later handlers read. When online it loads the list on a BackgroundWorker; otherwise it
 * reads the local store directly. Handlers that add, edit, delete, filter, search or sort records
 * reread the store through mUserResourceDA and pass the new list to mMyResesVM.SetData, and
 * several of them then call ChangePage and SetPagingData to bind a page and rebuild the page
 * numbers. Uploads, downloads and file deletions go through the UserResDownloadHelper singleton:
 * each operation subscribes its finished handler just before it starts, and the upload and
 * download handlers unsubscribe themselves when they run.
 */
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Reader;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.books;
using lanvoto.core.Global;
using lanvoto.core.View.InnerReaderControl;
using lanvoto.core.View.Windows;
using lanvoto.core.ViewModel;
using lanvoto.reader.View;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lanvoto.core.View.UserControls
{
    /// <summary>
    /// 书架页面
    /// </summary>
    public partial class MyResourcesControl : UserControl
    {
        /// <summary>
        /// 章节选择窗口
        /// </summary>
        TextbookSelectChapter mSelectChapterWin = null;
        /// <summary>
        /// 获取书架列表VM
        /// </summary>
        MyResesViewModel mMyResesVM = null;
        /// <summary>
        /// 获取书架列表线程
        /// </summary>
        BackgroundWorker mGetLstworker = null;
        /// <summary>
        /// 书架数据交互
        /// </summary>
        UserResourceDataAccess mUserResourceDA = null;
        /// <summary>
        /// Json帮助类
        /// </summary>
        private JsonHelper mJsonOper = null;
        /// <summary>
        /// 参数
        /// </summary>
        MyResourceParamter mResParamter = null;
        /// <summary>
        /// Caches the textbook name for each bookId. Only the offline branch of InitData fills it,
        /// and the three header click handlers read it to set tbName. A bookId missing from the
        /// cache leaves that record's tbName as it was.
        /// </summary>
        ConcurrentDictionary<string, string> mDicTbName = null;

        /// <summary>
        /// The window hosting this control. InitData sets it, and it is then used as the owner when
        /// centring dialogs and as the target of warnings. It stays null until InitData has run.
        /// </summary>
        Window ownerWin = null;
        /// <summary>
        /// Only builds the XAML tree; the control holds no data until InitData is called.
        /// </summary>
        public MyResourcesControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing on the first load means the type buttons and the initial column state
            // are set up once. A second Loaded event, for example after the control is re-added to
            // a window, would otherwise add a duplicate set of radio buttons to lxPanel.
            this.Loaded -= UserControl_Loaded;
            InitZyLx();
            InitSort();
        }

        // 禁用鼠标左键单击（访问我的教材 ->文本）时打开PDF
        private void TextBlock_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling preview event as handled stops the mouse-up from reaching the
            // element's bubbling handlers, so the click causes no further action.
            e.Handled = true;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="isOnLine">是否联网</param>
        /// <param name="myResParamter"></param>
        public void InitData(bool isOnLine, MyResourceParamter myResParamter)
        {
            // Stored first because the worker, the dialogs and the record writes below all read
            // this field. A null parameter forces the offline branch even when isOnLine is true.
            mResParamter = myResParamter;

            // 获取启动当前窗口的窗口
            ownerWin = ControlHelper.GetCurrentDlgWin(this);
            // The view model, the data-access object and the name cache are created lazily.
            // Repeated InitData calls reuse them, so cached textbook names survive between calls.
            if (mMyResesVM == null)
            {
                mMyResesVM = new MyResesViewModel();
            }

            if (mUserResourceDA == null)
            {
                mUserResourceDA = new UserResourceDataAccess();
            }

            if (mDicTbName == null)
            {
                mDicTbName = new ConcurrentDictionary<string, string>();
            }

            // 联网时
            if (isOnLine && mResParamter != null)
            {
                #region 获取书架列表线程

                // Handlers are detached before the old worker is asked to cancel. Any earlier
                // worker that is still running may finish its work, but its result no longer
                // reaches the grid and cannot overwrite the list from the new worker.
                if (mGetLstworker != null)
                {
                    mGetLstworker.DoWork -= MGetLstworker_DoWork;
                    mGetLstworker.RunWorkerCompleted -= MGetLstworker_RunWorkerCompleted;
                    mGetLstworker.CancelAsync();
                }

                // A new worker is created on every online call. The parameter goes in as the
                // argument, so DoWork reads the value it was started with.
                mGetLstworker = new BackgroundWorker();
                mGetLstworker.WorkerSupportsCancellation = true;
                mGetLstworker.DoWork += MGetLstworker_DoWork;
                mGetLstworker.RunWorkerCompleted += MGetLstworker_RunWorkerCompleted;
                // RunWorkerAsync returns at once. The grid is filled later in
                // MGetLstworker_RunWorkerCompleted, which BackgroundWorker raises on the UI thread
                // that started it.
                mGetLstworker.RunWorkerAsync(mResParamter);

                #endregion
            }
            else
            {
                #region 获取离线书架列表

                // 获取本地章节信息
                List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources();
                // If the store returns null, the method returns early and the grid keeps whatever
                // it showed before.
                if (lstUserRes == null)
                {
                    return;
                }

                foreach (var item in lstUserRes)
                {
                    // Each distinct bookId is looked up once. For example, five chapters of the
                    // same book cause one name lookup, and later calls skip books already in the
                    // cache.
                    if (!mDicTbName.ContainsKey(item.bookId))
                    {
                        // 教材名称
                        TbAndChptsName tbName = mUserResourceDA.GetUserResourceRelativeName(item.bookId, "", "");
                        // TryAdd never overwrites an existing entry, so the first name stored for
                        // a bookId is kept.
                        mDicTbName.TryAdd(item.bookId, tbName.TbName);
                    }

                }

                // 分页
                mMyResesVM.SetData(lstUserRes);
                // Page 1 is bound before the paging control is rebuilt, so the grid and the page
                // numbers start from the same page.
                ChangePage(1);
                SetPagingData();

                #endregion
            }

        }

        #region 获取书架列表

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MGetLstworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads the parameter from the worker argument rather than the field. The local
            // variable shadows the field, so a later InitData call that replaces the field does
            // not change the request this worker is already running.
            MyResourceParamter mResParamter = e.Argument as MyResourceParamter;
            GetUserResVM getResVM = new GetUserResVM();
            // Runs on a thread-pool thread and shares mUserResourceDA with the UI thread. The list
            // it returns reaches the completed handler through e.Result.
            e.Result = getResVM.GetMyResList(mResParamter, mUserResourceDA);
        }
        /// <summary>
        /// 获取数据完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MGetLstworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //获取出错时按空列表显示
            List<UserResourceModel> lstUserRes = e.Error == null ? e.Result as List<UserResourceModel> : null;

            // 分页
            mMyResesVM.SetData(lstUserRes);
            // Always restarts at page 1, because the new list may have fewer pages than the one
            // shown before.
            ChangePage(1);
            SetPagingData();
        }
        #endregion

        /// <summary>
        /// 页码切换
        /// </summary>
        /// <param name="nPagNum"></param>
        private void ChangePage(int nPagNum)
        {
            // CurrIndex is assigned before PagedCollection is read, so the collection read next is
            // the one the view model pages for nPagNum.
            mMyResesVM.CurrIndex = nPagNum;     // 当前页码  
            ObservableCollection<UserResourceModel> lstRes = mMyResesVM.PagedCollection;       // 当前获取的数据  

            // A null page returns early, leaving the old rows and the old button states in place.
            if (lstRes == null)
            {
                return;
            }

            // 数据赋值绑定
            datagridLst.ItemsSource = lstRes;
            // 选择项置空: 解决切换页码后选择项保持项目
            btnEditResource.IsEnabled = false;
            // Edit and delete start disabled after each page change, because no row of the new
            // page is checked yet. btnDel_Click enables delete again when rows are checked.
            btnDeleteResource.IsEnabled = false;

        }

        #region 选择章节

        /// <summary>
        /// 设置分页VM
        /// </summary>
        private void SetPagingData()
        {
            // With no records, the paging control is not rebuilt and keeps its previous page
            // numbers.
            if (mMyResesVM != null && mMyResesVM.TotalCount > 0)
            {
                // Removing the handler before adding it leaves exactly one subscription. Without
                // the removal, each call would add another handler and one navigation would run
                // ChangePage several times. Removing a handler that is not attached does nothing.
                ucPagingControl._btnGo_Click -= ChangePage;     // 先取消事件注册.
                ucPagingControl._btnGo_Click += ChangePage;     //重新注册. 导航至页事件.

                // 生成面码
                ucPagingControl.CreatePageNumbers(mMyResesVM.TotalPages, mMyResesVM.TotalCount);
            }
        }

        /// <summary>
        /// 选择章节点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectChapter_Click(object sender, RoutedEventArgs e)
        {
            // A new window is created on each click. Keeping it in a field lets the selection
            // handler close it and the Closed handler release it.
            mSelectChapterWin = new TextbookSelectChapter();

            // The remove-then-add pattern keeps a single handler on each event.
            mSelectChapterWin.Closed -= mSelectChapterWin_Closed;
            mSelectChapterWin.Closed += mSelectChapterWin_Closed;

            mSelectChapterWin.ChaptersSelectedEvent -= MSelectChapterWin_ChaptersSelectedEvent;
            mSelectChapterWin.ChaptersSelectedEvent += MSelectChapterWin_ChaptersSelectedEvent;

            // 注入数据
            var tupleInfo = new Tuple<string, string, string, string, string>(mResParamter.TMK,
                                                                            mResParamter.XdId,
                                                                            mResParamter.skUrl,
                                                                            mResParamter.cloudUrl,
                                                                            mResParamter.CourseTea);

            // The static helper values are set before the window's InitData so they are in place
            // when the window starts, and both receive the same tuple. This requires InitData to
            // have set mResParamter; building the tuple from a null parameter throws.
            SetSelectChapterInfo(tupleInfo);         // 设置选择章节信息
            mSelectChapterWin.InitData(true, tupleInfo);

            ControlHelper.CenterWindowOnOwner(mSelectChapterWin, ownerWin);
            // ShowDialog blocks until the window closes. MSelectChapterWin_ChaptersSelectedEvent
            // runs while the window is still modal.
            mSelectChapterWin.ShowDialog();
        }
        /// <summary>
        /// 设置章节选择信息
        /// </summary>
        /// <param name="tupleInfo"></param>
        private void SetSelectChapterInfo(Tuple<string, string, string, string, string> tupleInfo)
        {
            // The tuple items are read in the order btnSelectChapter_Click builds them: TMK, XdId,
            // skUrl, cloudUrl, CourseTea.
            string strTMK = tupleInfo.Item1;
            string strXdId = tupleInfo.Item2;
            string strSkUrl = tupleInfo.Item3;
            string strCloudUrl = tupleInfo.Item4;
            string strCourseTea = tupleInfo.Item5;

            // These are static members of SelectChapterHelper, so each call replaces the values
            // left by the previous one for the whole process.
            SelectChapterHelper.StrTMK = strTMK;
            SelectChapterHelper.SelectedXdId = strXdId;
            SelectChapterHelper.StrUserPrimaryKey = ToolHelper.GetUserPrimaryKey(ReaderGlobalClass.CurrentUserInfo);
            SelectChapterHelper.SelectChapterModel.SkUrl = strSkUrl;
            SelectChapterHelper.SelectChapterModel.CloudUrl = strCloudUrl;
            SelectChapterHelper.SelectChapterModel.CourseTea = strCourseTea;
        }
        /// <summary>
        /// 章节选择完成
        /// </summary>
        /// <param name="strBookid"></param>
        /// <param name="chapterIDs"></param>
        private void MSelectChapterWin_ChaptersSelectedEvent(string strBookid, List<string> chapterIDs)
        {
            // 判空
            ToolHelper contentHelper = new ToolHelper(strBookid);
            // modle is always null at the check below. As a result, the book info is fetched once
            // per event and shared by every chapter in chapterIDs.
            ChapterContentModel modle = null;

            // 教材名称
            TbAndChptsName tbName = mUserResourceDA.GetUserResourceRelativeName(strBookid, "", "");

            if(modle == null)
            {
                modle = contentHelper.GetBookTypeInfo(strBookid);        // 远端获取
            }

            foreach(string chapterId in chapterIDs)
            {

                // One record is built and written for each selected chapter id. An empty
                // chapterIDs list writes nothing but still rereads the shelf.
                UserResourceModel model = new UserResourceModel();

                // 基础值
                model.cloudBookId = modle == null ? "" : modle.CloudBookId;
                model.cloudChapterId = modle == null ? "" : modle.CloudChapterId;
                model.orderId = modle == null ? 0 : (int)modle.OrderId;
                model.tmk = modle == null ? "" : modle.STMK;
                model.verify = modle == null ? "" : modle.Verify;

                model.bookId = strBookid;
                model.chapterId = chapterId;
                model.format = @"*.PDF";
                model.userOrg = ToolHelper.GetUserPrimaryKey(ReaderGlobalClass.CurrentUserInfo);
                // The file name is built from tmk and the chapter id. When the book info was
                // missing, tmk is the empty string here.
                model.fileName = UserResDownloadHelper.GetChapterFilePath(model.tmk, chapterId);
                // 页数
                string strChapterPath = UserResDownloadHelper.GetDownloadChapterPath(model);

                // If the chapter's download folder does not exist, pageSize is 0; otherwise the
                // page count is read from the PDF at folder plus fileName.
                if (!Directory.Exists(strChapterPath))
                {
                    model.pageSize = 0;
                }
                else
                {
                    model.pageSize = UserResDownloadHelper.GetChapterPdfPageSize(Path.Combine(strChapterPath, model.fileName));
                }

                model.iconLink = @"*.PNG";
                model.chStyle = @".(.(.)?)?(/.(.)?)?";  // 移除副标题其他部分字符串
                model.isbatch = 0;
                model.author = "文件";

                // 可以扩展统计页码< JSON 中 scount >
                model.scount = 0;    // 页数
                model.tbName = tbName.TbName;

                // state is 1 when IsDownLoad reports true for the chapter file path and the
                // section download path, and 0 otherwise.
                model.state = mUserResourceDA.IsDownLoad(UserResDownloadHelper.GetChapterFilePath(model.tmk, model.chapterId),
                                                         UserResDownloadHelper.GetSectionDownloadPath(model)) ? 1 : 0;

                #region 写入我的书架数据
                // 写入数据库
                int nSuccess = mUserResourceDA.WriteUserResInfo(model);
                #endregion
            }
           
            #region  重新读取数据

            // Copies the context fields from mResParamter into a new request object. Only SortType
            // is read later in this method: "byId" gives 0 to GetMyUserResources, and "byName"
            // would give 1.
            MyResourceParamter reqPara = new MyResourceParamter();
            // 源数据
            reqPara.SortType = "byId";       // 根据id排序
            reqPara.Page = 1;           // 第一页加载
            reqPara.TMK = mResParamter.TMK;
            reqPara.cloudUrl = mResParamter.cloudUrl;
            reqPara.skUrl = mResParamter.skUrl;
            reqPara.XdId = mResParamter.XdId;
            reqPara.CourseTea = mResParamter.CourseTea;

            // 获取本地章节信息
            List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources(strBookid, reqPara.SortType == "byName" ? 1 : 0, true);
            // A null result returns before the window-closing step at the end, so the chapter
            // window stays open for the user to close.
            if (lstUserRes == null)
            {
                return;
            }

            // 教材名称
            TbAndChptsName tbNames = mUserResourceDA.GetUserResourceRelativeName(strBookid, "", "");

            // Each reread record gets the same textbook name, because this list was requested for
            // strBookid only.
            foreach (var item in lstUserRes)
            {
                // 教材名称获取
                item.tbName = tbNames.TbName;
                // 查询文件是否存在，存在state=文件大小  不存在state=0
                string strChapterPath = UserResDownloadHelper.GetDownloadChapterPath(item);

                string strChapterRelativeName = item.fileName;

                //2021年11月25日修改过下载bug之前老数据兼容
                string strOldChapterRelativeName = UserResDownloadHelper.GetChapterFilePath(item.tmk, item.chapterId);


                string strChapterLocalPath = Path.Combine(strChapterPath, strChapterRelativeName);
                string strOldChapterLocalPath = Path.Combine(strChapterPath, strOldChapterRelativeName);

                // Only a file under the current fileName is checked with IsDownLoad. A file found
                // only under the older name built from tmk and chapterId counts as 0, as does no
                // file at all.
                if (File.Exists(strChapterLocalPath))
                {
                    item.state = mUserResourceDA.IsDownLoad(strChapterPath, UserResDownloadHelper.GetSectionDownloadPath(item)) ? 1 : 0;
                }
                else if (File.Exists(strOldChapterLocalPath))
                {
                    item.state = 0;
                }
                else
                {
                    item.state = 0;
                }
            }

            // 分页
            mMyResesVM.SetData(lstUserRes);

            #endregion

            // Closing the window raises Closed, which runs mSelectChapterWin_Closed and clears the
            // field. The IsVisible check avoids calling Close on a window that is no longer shown.
            if (mSelectChapterWin.IsVisible)
            {
                mSelectChapterWin.Close();
            }
        }
        /// <summary>
        /// 选择章节窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mSelectChapterWin_Closed(object sender, EventArgs e)
        {
            // The check makes the handler act only while the window is still referenced. Clearing
            // the field lets the next click build a fresh window.
            if (mSelectChapterWin != null)
            {
                mSelectChapterWin.ChaptersSelectedEvent -= MSelectChapterWin_ChaptersSelectedEvent;

                mSelectChapterWin.Closed -= mSelectChapterWin_Closed;
                mSelectChapterWin = null;
                // Returns keyboard focus to the bookshelf after the modal window goes away.
                this.Focus();
            }
        }
        #endregion

        #region 新建资源
        /// <summary>
        /// 新建资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNewResource_Click(object sender, RoutedEventArgs e)
        {
            CreateNewResource();
        }
        /// <summary>
        /// 创建新资源
        /// </summary>
        private void CreateNewResource()
        {
            #region 对话框
            // A new window is built for each creation. Its event delivers the finished model to
            // CreatNewRes_CreatedUserResourceEvent while the dialog is still modal.
            CreatNewResWindow newReswin = new CreatNewResWindow();
            newReswin.CreatedUserResourceEvent -= CreatNewRes_CreatedUserResourceEvent;
            newReswin.CreatedUserResourceEvent += CreatNewRes_CreatedUserResourceEvent;

            ControlHelper.CenterWindowOnOwner(newReswin, ownerWin);
            // Blocks until the dialog closes. Any record writing happens inside the event handler
            // during this call.
            newReswin.ShowDialog();
            #endregion
        }
        /// <summary>
        /// 创建新资源完成
        /// </summary>
        /// <param name="newUserResMdl"></param>
        private void CreatNewRes_CreatedUserResourceEvent(UserResourceModel newUserResMdl)
        {
            // 新建数据写 mUserResourceDA

            DateTime time = DateTime.Now;
            // uploadtime and op_time both come from the same DateTime.Now value, so they always
            // match.
            newUserResMdl.uploadtime = time.ToString("yyyy/MM/dd HH:mm:ss");    // 2019/09/18 查询接口规定的时间格式改为"yyyy/MM/dd HH:mm:ss"
            // operation "1" marks a live record. DelUserRes writes "2" for deleted records, and
            // the share, edit and delete filters keep only "1".
            newUserResMdl.operation = "1";
            // Requires mResParamter to be set. Its uid becomes the folder segment of all three
            // URLs below.
            newUserResMdl.uploadluid = mResParamter.uid;
            newUserResMdl.op_time = time.ToString("yyyy/MM/dd HH:mm:ss");

            string strServerPath = UserServiceAPI.GetServerPath();

            // Builds the URL as server path, "/static/image/", uploader id, "/", resource id and
            // ".jpg". For example, uploader u1 and resource r9 give
            // {server}/static/image/u1/r9.jpg. The json and file URLs below follow the same
            // pattern with their own folder and extension.
            newUserResMdl.sourceurl = strServerPath + @"/" +
                                     @"static/image/" + newUserResMdl.uploadluid + @"/" + newUserResMdl.resourceid + @".jpg";

            newUserResMdl.jsonurl = strServerPath + @"/" + @"static/jsons/" + newUserResMdl.uploadluid + @"/" +
                                    newUserResMdl.resourceid + @".jsons";

            newUserResMdl.fileurl = strServerPath + @"/" +
                                    @"static/files/" + newUserResMdl.uploadluid + @"/" + newUserResMdl.resourceid + @".pdf";

            // 新建数据写
            #region 写资源
            try
            {
                // A failed write is logged and swallowed, so the reload below still runs and shows
                // whatever the store holds.
                int nSuccess = mUserResourceDA.WriteUserResInfo(newUserResMdl);
            }
            catch (Exception exp)
            {
                string strLog = "资源数据库写入异常";

                // The log entry is filed under the JsonHelper type.
                LogHelper.WriteLog(typeof(JsonHelper), strLog, exp);
            }
            #endregion

            #region 重新读取数据
            // Rereads the whole shelf instead of inserting the one record, so the list matches the
            // store after the write.
            List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources();

            if (lstUserRes == null)
            {
                return;
            }

            foreach (var item in lstUserRes)
            {
                // Only the record whose resourceid matches the new one is changed, and only in
                // memory; nothing here writes these changes back to the store.
                if (item.resourceid == newUserResMdl.resourceid)
                {
                    item.state = 0;
                    item.bookId = string.IsNullOrEmpty(item.bookId) ? "" : item.bookId;
                    item.chapterId = string.IsNullOrEmpty(item.chapterId) ? "" : item.chapterId;

                    // Example: bookId "" gives tmk = ReaderConfigure.UserResDownTmk, while bookId
                    // "b1" gives tmk "b1".
                    item.tmk = !string.IsNullOrEmpty(item.bookId) ? item.bookId : ReaderConfigure.UserResDownTmk;
                }
            }
            // 分页
            mMyResesVM.SetData(lstUserRes);

            #endregion
        }

        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShareResource_Click(object sender, RoutedEventArgs e)
        {
            // The records to share come from the checked rows in mMyResesVM, not from this
            // argument.
            ShowShareResWindow(null);
        }

        #region 教师资源分享至校本

        /// <summary>
        /// 教师资源分享至校本
        /// </summary>
        /// <param name="userResMdl">资源model</param>
        private void ShowShareResWindow(UserResourceModel userResMdl)
        {
            // Without a parameter object there is no context for the share window, so nothing
            // happens.
            if (mResParamter == null)
            {
                return;
            }

            // The share permission is checked before the login state, so a user who lacks the
            // permission sees that warning first.
            if (!UserTools.APIService.GetUserCenterService().CheckOperate(ReaderGlobalClass.CurrentUserInfo, "share_self_res"))
            {
                string strError = "您无权限进行此操作！";

                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strError);

                return;
            };

            // A logged-out user gets a warning and no window.
            if (/* 未登录 */ReaderGlobalClass.CurrentUserInfo.IsLogined == false)
            {

                string strError = "需要先登录！";

                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strError);
                return;
            }

            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;
            // Keeps checked records that are live (operation "1") and not batch (isbatch 0). For
            // example, three checked rows with one of them deleted leave two. CheckedUserResources
            // must not be null here.
            lstUserRes = lstUserRes.FindAll(o => o.operation == "1" && o.isbatch == 0);
            if (lstUserRes.Count == 0)
            {
                return;
            }

            ShareResourcesWin shareResWin = null;

            if (mResParamter.IsEzApply.Equals("yes"))      // 走易校本
            {
                shareResWin = new ShareResourcesWin(mResParamter);
            }
            else
            {
                #region 暂定旧的分享方式
                shareResWin = new ShareResourcesWin(mResParamter);
                #endregion
            }

            if (shareResWin != null)
            {
                // Records with state -1 are left out of what the window receives. The list can be
                // empty even though the earlier count was not zero.
                var tempResList = new List<UserResourceModel>();
                if (lstUserRes!=null&& lstUserRes.Count>0)
                {
                    foreach(var res in lstUserRes)
                    {
                        if (res.state != -1)
                            tempResList.Add(res);
                    }
                }
                shareResWin.FlushResInfo(tempResList);
                // The window is owned by the application's main window but is centred on ownerWin.
                shareResWin.Owner = Application.Current.MainWindow;
                ControlHelper.CenterWindowOnOwner(shareResWin, ownerWin);

                shareResWin.Closed -= MShareResWin_Closed;
                shareResWin.Closed += MShareResWin_Closed;

                shareResWin.ShareResourceEvent -= ShareResWin_ShareResourceEvent;
                shareResWin.ShareResourceEvent += ShareResWin_ShareResourceEvent;
                // ShowDialog blocks, so the handlers are removed only after the window closes.
                // This stops that window instance from keeping this control referenced.
                shareResWin.ShowDialog();

                shareResWin.Closed -= MShareResWin_Closed;
                shareResWin.ShareResourceEvent -= ShareResWin_ShareResourceEvent;
            }
        }

        private void MShareResWin_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 资源同步步至校本
        /// </summary>
        /// <param name="sharedRst"></param>
        private void ShareResWin_ShareResourceEvent(string sharedRst)
        {
            // Only a case-insensitive "ok" triggers the reload command; null, empty or any other
            // text is ignored.
            if (!string.IsNullOrEmpty(sharedRst) && sharedRst.ToLower() == "ok")
            {
                // 刷新
                FunctionHelper.Imp_ExcuteCommand(DailyClassroomGlobalClass.EventNames.ReloadCurrentContent, null);
            }
        }
        #endregion
        #endregion

        #region 编辑资源
        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEditResource_Click(object sender, RoutedEventArgs e)
        {
            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;

            // Keeps checked records that are live and not batch (isbatch other than 1).
            lstUserRes = lstUserRes.FindAll(o => o.operation == "1" && o.isbatch != 1); // 筛选（没有被删除）

            // Editing needs exactly one record. Zero or two or more matches do nothing, with no
            // message.
            if (lstUserRes.Count != 1)
            {
                return;
            }

            UserResourceModel userResMdl = lstUserRes[0];

            EditUserResource(userResMdl);
        }
        /// <summary>
        /// 资源编辑
        /// </summary>
        /// <param name="userResMdl"></param>
        private void EditUserResource(UserResourceModel userResMdl)
        {
            // The window is built around the existing model. Its edit event reuses the create
            // handler, so an edit gets new timestamps, rebuilt URLs and operation "1" before
            // WriteUserResInfo stores it.
            CreatNewResWindow createResWin = new CreatNewResWindow(userResMdl);

            createResWin.EditNewUserResourceEvent -= CreatNewRes_CreatedUserResourceEvent;
            createResWin.EditNewUserResourceEvent += CreatNewRes_CreatedUserResourceEvent;

            ControlHelper.CenterWindowOnOwner(createResWin, ownerWin);
            createResWin.ShowDialog();
        }
        #endregion

        #region 同步资源
        /// <summary>
        /// 上传和下载---书架刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateResource_Click(object sender, RoutedEventArgs e)
        {
            // 无法连接
            if (ReaderGlobalClass.ApiServerState == APIServerState.InternetError)
            {
                // The checks run in order: network error, not logged in, no permission, limited
                // account. Only the first failing check shows its message, and no sync starts.
                string strError = "同步失败，服务器无法连接，请检查网络设置！";

                MediaWarnningHelper.Play(ownerWin, MediaState.NetError, strError);

                return;
            }

            // 未登录
            if (ReaderGlobalClass.ApiServerState == APIServerState.UserNotLogin)
            {
                string strError = "未登录，无法同步资源！";

                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strError);

                return;
            }

            // 未开通
            if (!UserTools.APIService.GetUserCenterService().HasPermission(ReaderGlobalClass.CurrentUserInfo, "self-res"))
            {
                string strerror = "该账户暂未开通此功能权限！";

                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strerror);
                return;
            }
            // 禁用
            if (!UserTools.APIService.GetUserCenterService().CheckOperate(ReaderGlobalClass.CurrentUserInfo, "self-res") && ReaderGlobalClass.UserStatus == "limit")
            {
                // An account counts as limited only when CheckOperate fails and UserStatus is
                // "limit". A failed CheckOperate alone passes this check.
                string strerror = string.Format("该用户已被限制，如有疑问请联系客服！");
                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strerror);
                return;
            }
           // The upload list comes from the checked rows; the download list is independent of the
           // selection.
           List<UserResourceModel> lstCheckedRes = mMyResesVM.CheckedUserResources;
            if (lstCheckedRes == null)
                return;

            // 上传
            List<UserResourceModel> lstDownloadUserRes = new List<UserResourceModel>();
            List<UserResourceModel> lstUploadUserRes = new List<UserResourceModel>();

            // Every checked record except those with state -1 is uploaded. CheckedResState decides
            // which records need downloading.
            lstUploadUserRes=lstCheckedRes.FindAll(o => o.state != -1);
            lstDownloadUserRes =mUserResourceDA.CheckedResState();

            // 同步资源
            if (lstDownloadUserRes != null && lstDownloadUserRes.Count > 0)
            {
                // Downloads start before uploads. Both use the same singleton, and each calls
                // Initialize with its own list and operation type.
                SyncDownloadUserReses(lstDownloadUserRes);
            }

            if (lstUploadUserRes != null && lstUploadUserRes.Count > 0)
            {
                SyncUploadUserReses(lstUploadUserRes);
            }

            //获取用户资源列表,并验证是否有未下载的资源
            if (ReaderGlobalClass.ApiServerState == APIServerState.None)
            {
                lstDownloadUserRes = mUserResourceDA.CheckedResState();
                if (lstDownloadUserRes != null && lstDownloadUserRes.Count > 0)
                    SyncDownloadUserReses(lstDownloadUserRes);
            }
        }
        #region 同步资源：下载与上传、信息上传

        /// <summary>
        /// 同步资源
        /// </summary>
        /// <param name="checkedUserReses"></param>
        private void SyncUserResources(List<UserResourceModel> checkedUserReses)
        {
        }
        #region 下载资源

        /// <summary>
        /// 同步下载
        /// </summary>
        /// <param name="lstDownloadUserRes"></param>
        private void SyncDownloadUserReses(List<UserResourceModel> lstDownloadUserRes)
        {
            // Initialize comes first so the helper holds the list and mode before the finished
            // handler is attached and the download starts.
            UserResDownloadHelper.GetInstance().Initialize(lstDownloadUserRes, SynchOperateType.Download);
            // Remove-then-add leaves one subscription. The handler removes itself the first time
            // it runs.
            UserResDownloadHelper.GetInstance().ResIsFinished -= ResDownloadIsFinished;
            UserResDownloadHelper.GetInstance().ResIsFinished += ResDownloadIsFinished;
            UserResDownloadHelper.GetInstance().DownloadResource(ownerWin);
        }
        /// <summary>
        /// 资源下载完成
        /// </summary>
        /// <param name="userMdl"></param>
        private void ResDownloadIsFinished(TransferFileModel userMdl)
        {
            // Unsubscribing first means only the first finished notification after this download
            // starts reaches this handler.
            UserResDownloadHelper.GetInstance().ResIsFinished -= ResDownloadIsFinished;

            // A notification without a model changes nothing.
            if (userMdl.model != null)
            {
                List<UserResourceModel> lstUserRes = new List<UserResourceModel>();
                lstUserRes.Add(userMdl.model);
                // SetUserResIcon takes a list, so the single finished record is wrapped in a
                // one-element list.
                SetUserResIcon(lstUserRes, false);

                // 判断是否进行刷新页面操作
                if (mMyResesVM != null)
                {
                    // The chapter is marked as downloaded in the store before the shelf is reread,
                    // so the reread list sees the new state.
                    mUserResourceDA.UpdateIsDownState(userMdl.model.chapterId, 1);
                    DelAfterRefreshData();
                }
            }
        }
        #endregion

        #region 上传资源
        /// <summary>
        /// 资源同步上传
        /// </summary>
        /// <param name="lstUploadUserRes"></param>
        /// <returns></returns>
        private void SyncUploadUserReses(List<UserResourceModel> lstUploadUserRes)
        {
            // Same pattern as the download path, but in Upload mode with its own finished handler.
            UserResDownloadHelper.GetInstance().Initialize(lstUploadUserRes, SynchOperateType.Upload);
            UserResDownloadHelper.GetInstance().ResIsFinished -= ResUploadIsFinished;
            UserResDownloadHelper.GetInstance().ResIsFinished += ResUploadIsFinished;
            UserResDownloadHelper.GetInstance().UploadResource(ownerWin);
        }


        /// <summary>
        /// 文件上传完成
        /// </summary>
        /// <param name="usermodel"></param>
        private void ResUploadIsFinished(TransferFileModel usermodel)
        {
            // Removes itself at once, so only the first finished notification after the upload
            // starts is handled.
            UserResDownloadHelper.GetInstance().ResIsFinished -= ResUploadIsFinished;

            if (usermodel.model != null)
            {
                // 数据库
                int nSuccess = mUserResourceDA.UpdateIsUpLoadState(usermodel.model.chapterId, 1);
            }
        }

        /// <summary>
        /// 页面信息上传 (同步方式)
        /// </summary>
        /// <param name="userResMdl"></param>
        /// <returns></returns>
        private bool SyncUploadUserResInfo(UserResourceModel userResMdl)
        {
            // Returns false only when there is no parameter object. The warning is shown only when
            // an owner window exists.
            if (mResParamter == null)
            {
                if (ownerWin != null)
                    MediaWarnningHelper.Play(ownerWin, MediaState.None, "获取用户信息错误！");
                return false;
            }

            // 是否选择上传的目标
            if (string.IsNullOrEmpty(mResParamter.XdId))
            {
                // With no upload target (XdId), the method reports success without writing
                // anything.
                return true;
            }

            // The target id is stamped on the record before the first write attempt.
            userResMdl.uploadxdid = mResParamter.XdId;
            // 根据json地址判断是否为新建的"资源"

            int nRst = mUserResourceDA.WriteUserResInfo(userResMdl);

            // A negative write result leads to a second write: a new record is built from the
            // original with the current user as uploader. The method returns true either way.
            if (nRst < 0)
            {
                #region 上传失败
                UserResourceModel newUserResModel = new UserResourceModel();
                newUserResModel.uploadname = mResParamter.realName;
                newUserResModel.uploadluid = mResParamter.uid;
                newUserResModel.bookId = userResMdl.bookId;
                newUserResModel.chapterId = userResMdl.chapterId;
                newUserResModel.tbName = userResMdl.tbName;
                newUserResModel.chapterName = userResMdl.chapterName;
                // These URLs are relative paths with no server prefix, unlike the ones
                // CreatNewRes_CreatedUserResourceEvent builds. They use the same folder and
                // extension pattern.
                newUserResModel.fileurl = @"static/files/" + mResParamter.uid + @"/" + userResMdl.resourceid + @".pdf";
                newUserResModel.jsonurl = @"static/jsons/" + mResParamter.uid + @"/" + userResMdl.resourceid + @".jsons";
                newUserResModel.sourceurl = @"static/image/" + mResParamter.uid + @"/" + userResMdl.resourceid + @".jpg";
                newUserResModel.fileSize = userResMdl.fileSize;
                newUserResModel.uploadxdid = mResParamter.XdId;
                newUserResModel.author = userResMdl.author;
                newUserResModel.pageSize = userResMdl.pageSize;
                newUserResModel.chStyle = userResMdl.chStyle;
                newUserResModel.fileName = userResMdl.fileName;
                newUserResModel.format = userResMdl.format;
                newUserResModel.scount = userResMdl.scount;
                newUserResModel.specialArtitle = userResMdl.specialArtitle;
                newUserResModel.state = userResMdl.state;
                newUserResModel.iconLink = userResMdl.iconLink;
                newUserResModel.resourceid = userResMdl.resourceid;
                //2019/09/18 查询接口规定的时间格式改为"yyyy/MM/dd HH:mm:ss"
                newUserResModel.uploadtime = userResMdl.addTime;
                newUserResModel.isbatch = 0;
                newUserResModel.operation = "1";
                newUserResModel.op_time = userResMdl.op_time;

                mUserResourceDA.WriteUserResInfo(newUserResModel);
                #endregion

                return true;
            }

            return true;
        }

        #endregion      

        #endregion

        #region 删除资源
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteResource_Click(object sender, RoutedEventArgs e)
        {
            // 未登录
            if (ReaderGlobalClass.ApiServerState == APIServerState.UserNotLogin)
            {
                // Delete checks login, permission and limited state in that order; unlike sync, it
                // has no network-error check.
                string strError = "尚未登录，删除资源需要先登录！";

                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strError);

                return;
            }

            // 未开通
            if (!UserTools.APIService.GetUserCenterService().HasPermission(ReaderGlobalClass.CurrentUserInfo, "self-res"))
            {
                string strerror = "该账户暂未开通此功能权限！";

                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strerror);
                return;
            }

            // 禁用
            if (!UserTools.APIService.GetUserCenterService().CheckOperate(ReaderGlobalClass.CurrentUserInfo, "self-res") && ReaderGlobalClass.UserStatus == "limit")
            {
                string strerror = string.Format("该用户已被限制，如有疑问请联系客服！");
                MediaWarnningHelper.Play(ownerWin, MediaState.SecondaryToolbar, strerror);
                return;
            }

            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;
            // Keeps only live records. Records already marked deleted (operation "2") are left
            // out, and an empty result does nothing.
            lstUserRes = lstUserRes.FindAll(o => o.operation == "1"); // 筛选（没有被删除）
            if (lstUserRes == null || lstUserRes.Count == 0)
            {
                return;
            }

            DelUserRes(lstUserRes);
        }
        /// <summary>
        /// 删除我的书架
        /// </summary>
        /// <param name="lstUserRes"></param>
        private void DelUserRes(List<UserResourceModel> lstUserRes)
        {
            //删除同步
            foreach (UserResourceModel item in lstUserRes)
            {

                // If any selected record has a pending upload or download, the whole delete stops
                // before the confirmation prompt, and nothing has changed yet.
                List<UserResourceModel> lstUserResdel = mUserResourceDA.GetUserResDownloadOperate(item.chapterId);
                if (lstUserResdel.Count > 0)
                {
                    DilogHelper.ShowDialogInformation(ownerWin, "当前资源正在上传或下载");
                    return;
                }
            }
            // Starts as Cancel. Only a Cancel result aborts; any other answer from the prompt goes
            // ahead with the delete.
            MessageBoxResult4 dlgResult = MessageBoxResult4.Cancel;
            if (lstUserRes.Count > 1)
                dlgResult = DilogHelper.ShowDialogQuestion(ownerWin, "<p>确认删除被选中的文本？<p>");
            else
            dlgResult = DilogHelper.ShowDialogQuestion(ownerWin, "<p>确认删除 [" + lstUserRes[0].chapterName + "]？<p>");
            if (dlgResult == MessageBoxResult4.Cancel)
            {
                return;
            }
            #region 经常数
            // 2 is the operation value for a deleted record. DelAfterRefreshData filters out
            // records whose operation is "2".
            int nDeleteConstant = 2;
            #endregion

            #region  数据库中删除标记记录
            List<UserResourceModel> lstResNeedDel = new List<UserResourceModel>();
            //数据请求应为   tmk + chapterId 同时删除
            foreach (UserResourceModel item in lstUserRes)
            {
                // This is a soft delete: the record stays in the store with operation "2" and a
                // fresh op_time.
                item.operation = nDeleteConstant.ToString();
                item.op_time = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                int nSuccess = mUserResourceDA.WriteUserResInfo(item);
                //删除队列信息,批量下载信息
                mUserResourceDA.DelUserResDownloadOperate(item.tmk, item.isbatch);
                mUserResourceDA.DelDownloadQueueInfo(item.bookId, item.chapterId);


                // lstResNeedDel ends up with the same records as lstUserRes; it is used below to
                // remove them from the visible page.
                lstResNeedDel.Add(item);
            }
            #endregion

            #region  删除文件（批量删除）
            // The files themselves are removed through the singleton in Delete mode, after the
            // store has been updated.
            UserResDownloadHelper.GetInstance().Initialize(lstUserRes, SynchOperateType.Delete);
            UserResDownloadHelper.GetInstance().ResDelIsFinished -= ResDelIsFinished;
            UserResDownloadHelper.GetInstance().ResDelIsFinished += ResDelIsFinished;
            UserResDownloadHelper.GetInstance().DeleteResource(ownerWin);

            #endregion

            // 同步已经删除文件
            DelPageUserResInfo(lstResNeedDel);
            //删除成功
            DilogHelper.ShowDialogInformation(ownerWin, "资源删除成功");
        }
        /// <summary>
        /// 批量删除后续
        /// </summary>
        private void DelAfterRefreshData()
        {
            #region  数据源数据集中“剔除运算为delete”的数据
            // Rereads the whole shelf and drops soft-deleted records before recomputing each
            // record's state.
            List<UserResourceModel> lstModel = mUserResourceDA.GetMyUserResources();

            lstModel = lstModel.FindAll(o => o.operation != "2");



            // 重新读取数据
            foreach (var item in lstModel)
            {
                // 查询文件是否存在，存在state=文件大小  不存在state=0
                string strChapterPath = UserResDownloadHelper.GetDownloadChapterPath(item);
                string strChapterRelativeName = item.fileName;

                string strChapterLoaclPath = Path.Combine(strChapterPath, strChapterRelativeName);
                // A file present under its current fileName is checked with IsDownLoad; a missing
                // file gives state 0.
                if (File.Exists(strChapterLoaclPath))
                {
                    item.state = mUserResourceDA.IsDownLoad(strChapterPath, UserResDownloadHelper.GetSectionDownloadPath(item)) ? 1 : 0;
                }
                else
                {
                    item.state = 0;
                }
            }
            // 分页
            mMyResesVM.SetData(lstModel);

            #endregion

        }

        #region 页面数据的删除
        /// <summary>
        /// 删除资源信息
        /// </summary>
        /// <param name="lstUserRes"></param>
        private void DelPageUserResInfo(List<UserResourceModel> lstUserRes)
        {
            // Works on a copy of the rows on the current page only; records on other pages are not
            // looked for.
            List<UserResourceModel> lstData = mMyResesVM.PagedCollection.ToList();
            foreach (UserResourceModel item in lstUserRes)
            {
                // Rows are matched by both bookId and chapterId, so a chapter id shared by two
                // books removes only the right row.
                UserResourceModel delmodel = lstData.Find(o => o.bookId == item.bookId && o.chapterId == item.chapterId);
                if (delmodel != null)
                {
                    lstData.Remove(delmodel);

                    // For each removed row, the current page index is kept, the page collection is
                    // replaced by the remaining rows, and GoToPage redraws the same page. For
                    // example, deleting two of ten rows leaves eight on the page.
                    int nPageNum = mMyResesVM.CurrIndex;
                    // 分页
                    mMyResesVM.CurrIndex = nPageNum;
                    mMyResesVM.PagedCollection = new ObservableCollection<UserResourceModel>(lstData);
                    ucPagingControl._btnGo_Click -= ChangePage;     // 先取消事件注册.
                    ucPagingControl._btnGo_Click += ChangePage;
                    // 重新设置当前页码
                    ucPagingControl.GoToPage(nPageNum);
                }
            }

        }
        #endregion

        /// <summary>
        /// 删除文件完成
        /// </summary>
        /// <param name="userResMdl"></param>
        private void ResDelIsFinished(TransferFileModel userResMdl)
        {
            if (userResMdl == null) return;
        }
        #endregion

        /// <summary>
        /// 设置资源图标
        /// </summary>
        /// <param name="lstUserRes"></param>
        private void SetUserResIcon(List<UserResourceModel> lstUserRes, bool isSetLocalIco)
        {
            // An empty or null list changes nothing.
            if (lstUserRes == null || lstUserRes.Count == 0)
            {
                return;
            }

            // The first record's tmk is used as the book id for every picture lookup in this call.
            string strBookId = lstUserRes[0].tmk;

            // Picks the first record whose iconLink ends in .PNG, compared in upper case. If no
            // record matches, nothing in the method runs.
            UserResourceModel model = lstUserRes.Find(o => o.iconLink.ToUpper().EndsWith(".PNG"));
            if (model != null)
            {
                // 远端图片名称
                string strBookPicName = Path.GetFileName(model.iconLink);
                // 本地缓存下载地址
                string strBookPicPath = UserResDownloadHelper.GetBookDownloadIconPath(model);             // 书籍封面本地存放路径
                // The local icon path is the book icon folder plus the file name taken from the
                // remote link.
                string strBookPicLocalPath = Path.Combine(strBookPicPath, strBookPicName);              // 书籍封面本地存放位置
                string strIdenty = strBookPicLocalPath;

                // An empty result from GetIconForImageElement falls back to the application's fail
                // image.
                string strShowSrc = PictureHelper.GetIconForImageElement(strIdenty, strBookId, ChapterImageIconType.Icon_Book,0, PictureHelper.DownloadBookIconCompletedEvent);      // 获取本地图片地址<图片下载到本地>
                if (string.IsNullOrEmpty(strShowSrc))
                {
                    strShowSrc = FunctionHelper.GetApplicationImageResourcePath(@"Images\Firstpage\imgload-fail.png");       // 本地异常情况
                }

                #region icon_link路径统一更正 2019/07/12 出现image+icon_link路径获取不到图片
                //文件资源的存储路径都是写死，用相对路径启动，避免路径存储不一致问题
                string strLocalDir = UserResDownloadHelper.GetDownloadChapterPath(model);
                // If the returned source is not on disk, the path falls back to a fail image under
                // the chapter folder. Otherwise iconLink is rewritten to a relative ".\" + file
                // name form.
                if (!File.Exists(strShowSrc))
                    strShowSrc = Path.Combine(strLocalDir, "Images", "Firstpage", "imgload-fail.png");
                else
                    model.iconLink = @".\" + Path.GetFileName(model.iconLink);
                #endregion

                // 提前获取文件大小（普通方式下载完毕后无法获取）
                long nFileSize = FileHelper.GetFileSize(strShowSrc);
                // fileSize is set to the size of the image file chosen above.
                if (model.fileSize != nFileSize)            // 文件不能被扭曲
                {
                    model.fileSize = nFileSize;
                }

                // 获取图片资源 失败则取小节资源 fileurl(filename)
                foreach (UserResourceModel item in lstUserRes)
                {
                    // 远端图片名称
                    string strLocBookPicName = Path.GetFileName(item.iconLink);
                    // 本地缓存下载地址
                    string strLocBookPicPath = UserResDownloadHelper.GetBookDownloadIconPath(item);             // 书籍封面本地存放路径
                    string strLocBookPicLocalPath = Path.Combine(strLocBookPicPath, strLocBookPicName);              // 书籍封面本地存放位置
                    string strLocIdenty = strLocBookPicLocalPath;

                    string strLocalShowSrc = PictureHelper.GetIconForImageElement(strLocIdenty, strBookId, ChapterImageIconType.Icon_Book,0, PictureHelper.DownloadBookIconCompletedEvent);      // 获取本地图片地址<图片下载到本地>
                    // When the helper returns the application's fail image, the method tries to
                    // render an icon from the chapter's PDF instead.
                    if (strLocalShowSrc == FunctionHelper.GetApplicationImageResourcePath(@"Images\Firstpage\imgload-fail.png"))
                    {
                        #region icon_link路径统一更正 2019/07/12 出现image+icon_link路径获取不到图片
                        string strDir = UserResDownloadHelper.GetDownloadChapterPath(item);
                        // A record without a fileName is skipped and keeps its current iconLink.
                        if (string.IsNullOrEmpty(item.fileName)) continue;
                        // A missing chapter folder shows a warning and leaves the whole method.
                        // Later records and the visible page are not updated.
                        if (!Directory.Exists(strDir))
                        {
                            MediaWarnningHelper.Play(ownerWin, MediaState.NetError, $"路径{item.fileName}下缺少文件");
                            return;
                        }
                        string fileName = item.fileName;
                        string strfileName = Path.Combine(strDir, fileName);

                        if (File.Exists(strfileName))
                        {
                            strLocalShowSrc = ControlHelper.GetPdftoImg(item, ChapterImageIconType.Icon_Book);
                            if (string.IsNullOrEmpty(strLocalShowSrc))
                            {
                                strLocalShowSrc = FunctionHelper.GetApplicationImageResourcePath(@"Images\Firstpage\imgload-fail.png"); ;
                            }

                        }

                        #endregion 
                    }

                    // If rendering still gives the fail image, the failure is logged and the loop
                    // stops. Records already processed keep their new icons, and the page update
                    // below still runs.
                    if (strLocalShowSrc == FunctionHelper.GetApplicationImageResourcePath(@"Images\Firstpage\imgload-fail.png"))
                    {
                        string strError = string.Format("{0} 无法生成图片!", strBookPicName);
                        LogHelper.WriteLog(typeof(UserResource), strError);
                        break;
                    }
                    else
                    {
                        long nLocFileSize = FileHelper.GetFileSize(strLocalShowSrc);

                        if (item.fileSize != nLocFileSize)
                        {
                            item.fileSize = nLocFileSize;
                        }

                        // 替换源 Icon信息
                        item.iconLink = strLocalShowSrc;
                    }
                }

                // 替换页面显示封面
                foreach (UserResourceModel item in mMyResesVM.PagedCollection)
                {
                    // Visible rows take the icon of the processed record with the same chapterId;
                    // rows with no match keep their old icon.
                    UserResourceModel itemModel = lstUserRes.Find(o => o.chapterId == item.chapterId);
                    if (itemModel != null)
                    {
                        item.iconLink = itemModel.iconLink;
                    }
                }

            }
        }
        #endregion

        #region 筛选
        /// <summary>
        /// 类型筛选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnType_Click(object sender, RoutedEventArgs e)
        {
            // 按学段筛选：按钮的 Tag 为学段值，"全部"没有 Tag
            List<UserResourceModel> lstUserRes = mUserResourceDA?.GetMyUserResources();
            // Without a store or a view model there is nothing to filter.
            if (lstUserRes == null || mMyResesVM == null)
            {
                return;
            }

            // bookIds stays null when the button has no Tag or no textbook list is loaded, and
            // FilterByBooks receives null in that case.
            string strZyType = (sender as FrameworkElement)?.Tag as string;
            HashSet<string> bookIds = null;
            if (!string.IsNullOrEmpty(strZyType) && ReaderGlobalClass.CurrentUserTextBookModels != null)
            {
                // The Tag was set in InitZyLx from a zyType.Id that matched zyType.ToString(). The
                // same string comparison here selects the book ids of textbooks in that group.
                bookIds = new HashSet<string>(ReaderGlobalClass.CurrentUserTextBookModels
                                              .Where(o => o.zyType.ToString() == strZyType).Select(o => o.bookId));
            }

            // Filtering starts from the full store each time, so switching buttons does not narrow
            // the previous result further.
            mMyResesVM.SetData(MyResesViewModel.FilterByBooks(lstUserRes, bookIds));
            ChangePage(1);
            SetPagingData();
        }

        /// <summary>
        /// 筛选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Search requires the parameter object, because it records the page, keyword and
            // search type on it.
            if (mResParamter == null)
            {
                return;
            }

            int nPageNum = 1;      // 当前页码

            if (mMyResesVM == null)
            {
                mMyResesVM = new MyResesViewModel();
            }

            // 查本地
            List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources();
            if (lstUserRes == null)
            {
                return;
            }
            // 默认搜索
            string strKeyWord = ucKeywordSearch.GetCurrentKeyWord();

            // KeyWord转搜索Type
            string strSearchType = ucKeywordSearch.GetCurrentSearchType();

            // 搜索不为空时
            if (!string.IsNullOrEmpty(strKeyWord))
            {
                // 全部搜索
                if (string.IsNullOrEmpty(strSearchType) || strSearchType == SysConstant.SearchCommand.DefaultSearch)
                {
                    // Matches a case-insensitive substring of chapterName. For example, keyword
                    // "unit" matches "UNIT 3".
                    lstUserRes = lstUserRes.FindAll(s => s.chapterName.ToUpper().Contains(strKeyWord.ToUpper()));
                }
                else if (strSearchType == SysConstant.SearchCommand.AndroidTextBookSearch)
                {
                    // 目录搜索
                    lstUserRes = lstUserRes.FindAll(s => s.catalogname.ToUpper().Contains(strKeyWord.ToUpper()));
                }
                else
                {
                    // An unknown search type returns without changing the grid or the stored
                    // search state.
                    return;
                }
            }

            // 页面置顶 
            mResParamter.Page = 1;
            // 搜索
            mResParamter.SearchKey = strKeyWord;

            // 搜索类型置顶
            mResParamter.SearchType = strSearchType;

            // 数据赋值绑定
            mMyResesVM.SetData(lstUserRes);

            // 翻页数不正确时
            if (mMyResesVM.TotalPages <= mResParamter.Page)
            {
                // Page is 1 here, so the page becomes TotalPages whenever the result has one page
                // or none. An empty result asks ChangePage for page TotalPages, which is 0.
                nPageNum = mMyResesVM.TotalPages;
            }

            ChangePage(nPageNum);

            // 设置页码
            SetPagingData();
        }

        /// <summary>
        /// 关键字搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtKeyWord_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                // Enter runs the same search as the button; the handler does not read its
                // arguments.
                BtnSearch_Click(null, null);
            }
        }

        /// <summary>
        /// 资源选择 == 分享按钮可用否
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            // The command is raised when nothing is checked or when every checked record has state
            // -1, which is the same condition that leaves the share window without any records.
            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;
            if (lstUserRes==null|| lstUserRes.Count==0|| lstUserRes.FindAll(s => s.state != -1).Count==0)
            {
                FunctionHelper.Imp_ExcuteCommand("InformationContentActivated", null);
            }
        }

        /// <summary>
        /// 资源选择 == 编辑按钮可用否
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdite_Click(object sender, RoutedEventArgs e)
        {
            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;
            if (lstUserRes != null)
            {
                // Raises the command when any checked record is a batch record; such records are
                // excluded from editing.
                if (lstUserRes.FindAll(s => s.isbatch == 1).Count > 0)
                {
                    FunctionHelper.Imp_ExcuteCommand("InformationContentActivated", null);
                }
            }
           
        }

        /// <summary>
        /// 资源同步选择 == 同步按钮可用否
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSynchro_Click(object sender, RoutedEventArgs e)
        {
            // The update button is enabled only when the checked list is null; otherwise this
            // handler leaves its state unchanged.
            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;
            if (lstUserRes == null)
            {
                btnUpdateResource.IsEnabled = true;
            }

        }

        /// <summary>
        /// 复选框 删除按钮可用否
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Any checked batch record disables delete and stops. Otherwise delete is enabled when
            // at least one record is checked, and an empty list leaves the button as it was.
            List<UserResourceModel> lstUserRes = mMyResesVM.CheckedUserResources;
            foreach (UserResourceModel item in lstUserRes)
            {
                if (item.isbatch == 1)
                {
                    btnDeleteResource.IsEnabled = false;
                    return;
                }
            }
            if (lstUserRes != null)
            {
                if (lstUserRes.Count > 0)
                {
                    btnDeleteResource.IsEnabled = true;
                }

            }
        }
        #endregion

        #region 自定义标题栏时间排序

        /// <summary>
        /// 教材名称排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridSortTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the position column that InitSort hides and sets the width of the column at
            // index 3 before reloading.
            int nPageNum = 1;      // 当前页码

                colPosition.Visibility = Visibility.Visible;
                datagridLst.Columns[3].Width = 654;

            // 查本地
            List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources();
            if (lstUserRes == null)
            {
                return;
            }

            // 页面置顶 
            mResParamter.Page = 1;
            // 搜索
            ucKeywordSearch.txtKeyWord.Text = "";
            // 搜索类型置顶
            string strName = ((FrameworkElement)sender).Name.Trim();

            //切换到搜索
        
            if (lstUserRes != null && lstUserRes.Count > 0)
            {

                // Filters by the clicked element's Name, as a case-insensitive substring of
                // chapterName.
                lstUserRes = lstUserRes.FindAll(s => s.chapterName.ToUpper().Contains(strName.ToUpper()));
            }
    

            // The first record whose file is missing is removed, a message is shown, the shortened
            // list is bound at page 1, and the method returns. Records after it are not checked,
            // so their tbName, pageSize and state are not refreshed.
            for (int i = 0; i < lstUserRes.Count; i++)
            {

                string strChapterPath = UserResDownloadHelper.GetDownloadChapterPath(lstUserRes[i]);
                string strChapterRelativeName = lstUserRes[i].fileName;
                string strChapterLoaclPath = Path.Combine(strChapterPath, strChapterRelativeName);
                if (File.Exists(strChapterLoaclPath))
                {
                    string strTbName;
                    if (mDicTbName.TryGetValue(lstUserRes[i].bookId, out strTbName))
                        lstUserRes[i].tbName = strTbName;
                    // The page count is read from the chapter's PDF on disk.
                    lstUserRes[i].pageSize = UserResDownloadHelper.GetChapterPdfPageSize(strChapterLoaclPath);

                    // state is computed from a path built with ReaderConfigure.UserResDownTmk
                    // rather than the record's own tmk.
                    lstUserRes[i].state = mUserResourceDA.IsDownLoad(UserResDownloadHelper.GetChapterFilePath(ReaderConfigure.UserResDownTmk, lstUserRes[i].chapterId),
                                                                     UserResDownloadHelper.GetSectionDownloadPath(lstUserRes[i])) ? 1 : 0;
                }
                else
                {
                    lstUserRes.Remove(lstUserRes[i]);
                    DilogHelper.ShowDialogInformation(ownerWin, "当前资源不存在，请重新从教材目录上传新资源");
                    ucKeywordSearch.txtKeyWord.Text = "";
                    mResParamter.Page = 1;
                    // 数据赋值绑定
                    mMyResesVM.SetData(lstUserRes);
                    ChangePage(nPageNum);

                    // 设置页码
                    SetPagingData();
                    return;

                }
            }


            // 数据赋值绑定
            mMyResesVM.SetData(lstUserRes);

            // 翻页数不正确时
            if (mMyResesVM.TotalPages <= mResParamter.Page)
            {
                nPageNum = mMyResesVM.TotalPages;
            }

            ChangePage(nPageNum);

            // 设置页码
            SetPagingData();
        }
        /// <summary>
        /// 添加顺序排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridPos_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int nPageNum = 1;      // 当前页码

            // 查本地
            List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources();
            if (lstUserRes == null)
            {
                return;
            }

            // 页面置顶 
            mResParamter.Page = 1;
            // 搜索
            ucKeywordSearch.txtKeyWord.Text = "";

            // 搜索类型置顶

            string strName = ((FrameworkElement)sender).Name.Trim();

            // 切换到搜索

            if (strName != "gridPos" && strName != "txbDelPos" && strName != "typePosition")
            {
                if (lstUserRes != null && lstUserRes.Count > 0)
                {
                    lstUserRes = lstUserRes.FindAll(s => s.chapterName.ToUpper().Contains(strName.ToUpper()));
                }
            }
            // Same check as in gridSortTitle_MouseLeftButtonDown: the first missing file removes
            // its record, binds the shortened list and stops.
            for (int i = 0; i < lstUserRes.Count; i++)
            {

                string strChapterPath = UserResDownloadHelper.GetDownloadChapterPath(lstUserRes[i]);
                string strChapterRelativeName = lstUserRes[i].fileName;
                string strChapterLoaclPath = Path.Combine(strChapterPath, strChapterRelativeName);
                if (File.Exists(strChapterLoaclPath))
                {
                    string strTbName;
                    if (mDicTbName.TryGetValue(lstUserRes[i].bookId, out strTbName))
                        lstUserRes[i].tbName = strTbName;
                    lstUserRes[i].pageSize = UserResDownloadHelper.GetChapterPdfPageSize(strChapterLoaclPath);

                    lstUserRes[i].state = mUserResourceDA.IsDownLoad(UserResDownloadHelper.GetChapterFilePath(ReaderConfigure.UserResDownTmk, lstUserRes[i].chapterId),
                                                                     UserResDownloadHelper.GetSectionDownloadPath(lstUserRes[i])) ? 1 : 0;
                }
                else
                {
                    lstUserRes.Remove(lstUserRes[i]);
                    DilogHelper.ShowDialogInformation(ownerWin, "当前资源不存在，请重新从教材目录上传新资源");
                    ucKeywordSearch.txtKeyWord.Text = "";
                    mResParamter.Page = 1;
                    // 数据赋值绑定
                    mMyResesVM.SetData(lstUserRes);
                    ChangePage(nPageNum);

                    // 设置页码
                    SetPagingData();
                    return;
                }
            }

            // 数据赋值绑定
            mMyResesVM.SetData(lstUserRes);

            // 翻页数不正确时
            if (mMyResesVM.TotalPages <= mResParamter.Page)
            {
                nPageNum = mMyResesVM.TotalPages;
            }

            ChangePage(nPageNum);

            // 设置页码
            SetPagingData();
        }
        /// <summary>
        /// 类型排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridSortSize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int nPageNum = 1;      // 当前页码

            // 查本地
            List<UserResourceModel> lstUserRes = mUserResourceDA.GetMyUserResources();
            if (lstUserRes == null)
            {
                return;
            }

            // 页面置顶 
            mResParamter.Page = 1;
            // 搜索
            ucKeywordSearch.txtKeyWord.Text = "";

            // 搜索类型置顶

            string strName = ((FrameworkElement)sender).Name.Trim();

            // An element with an empty name or one of the two listed names does nothing, not even
            // a reload.
            if (string.IsNullOrEmpty(strName)
                || strName == "rbtnLast"
                || strName == "rbtnFirst")
            {
                return;
            }

            // 切换到搜索

            if (strName == "三年级上册" || strName == "三年级下册" || strName == "四年级上册" || strName == "四年级下册"
                || strName == "五年级上册" || strName == "五年级下册" || strName == "六年级上册" || strName == "六年级下册"
                || strName == "七年级上册" || strName == "七年级下册" || strName == "八年级上册" || strName == "八年级下册"
                || strName == "九年级上册" || strName == "九年级下册")
            {

                if (lstUserRes != null && lstUserRes.Count > 0)
                {
                    lstUserRes = lstUserRes.FindAll(s => s.chapterName.ToUpper().Contains(strName.ToUpper()));
                }
            }
            else
            {
                if (lstUserRes != null && lstUserRes.Count > 0)
                {
                    lstUserRes = lstUserRes.FindAll(s => s.chapterName.ToUpper().Contains(strName.ToUpper()));
                }
            }
 

            // Same missing-file handling as the other header handlers: the first missing file
            // removes its record, shows a message and binds the shortened list at page 1.
            for (int i = 0; i < lstUserRes.Count; i++)
            {

                string strChapterPath = UserResDownloadHelper.GetDownloadChapterPath(lstUserRes[i]);
                string strChapterRelativeName = lstUserRes[i].fileName;
                string strChapterLoaclPath = Path.Combine(strChapterPath, strChapterRelativeName);
                if (File.Exists(strChapterLoaclPath))
                {
                    string strTbName;
                    if (mDicTbName.TryGetValue(lstUserRes[i].bookId, out strTbName))
                        lstUserRes[i].tbName = strTbName;
                    lstUserRes[i].pageSize = UserResDownloadHelper.GetChapterPdfPageSize(strChapterLoaclPath);

                    lstUserRes[i].state = mUserResourceDA.IsDownLoad(UserResDownloadHelper.GetChapterFilePath(ReaderConfigure.UserResDownTmk, lstUserRes[i].chapterId),
                                                                     UserResDownloadHelper.GetSectionDownloadPath(lstUserRes[i])) ? 1 : 0;
                }
                else
                {
                    lstUserRes.Remove(lstUserRes[i]);
                    DilogHelper.ShowDialogInformation(ownerWin, "当前资源不存在，请重新从教材目录上传新资源");
                    ucKeywordSearch.txtKeyWord.Text = "";
                    mResParamter.Page = 1;
                    // 数据赋值绑定
                    mMyResesVM.SetData(lstUserRes);
                    ChangePage(nPageNum);

                    // 设置页码
                    SetPagingData();
                    return;
                }
            }
            // 数据赋值绑定
            mMyResesVM.SetData(lstUserRes);

            // 翻页数不正确时
            if (mMyResesVM.TotalPages <= mResParamter.Page)
            {
                nPageNum = mMyResesVM.TotalPages;
            }

            ChangePage(nPageNum);

            // 设置页码
            SetPagingData();



        }

        /// <summary>
        /// 本单RadioButton选中事件  弃用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rabtnSort_Checked(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 初始排序
        /// </summary>
        private void InitSort()
        {
            // The position column starts hidden; gridSortTitle_MouseLeftButtonDown makes it
            // visible again.
            colPosition.Visibility = Visibility.Collapsed;
        }
        #endregion
        private void UserControl_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
        }

        #region 类型筛选
        /// <summary>
        /// 类型筛选
        /// </summary>
        private void InitZyLx()
        {
            // With no textbook list loaded, no type buttons are created and the panel stays empty.
            if (ReaderGlobalClass.CurrentUserTextBookModels == null)
            {
                return;
            }

            List<TextBookTypeModel> lstModel = ReaderGlobalClass.CurrentUserTextBookModels;
            // 第一种：分出来为年级，再次显示出来为学段
            var v = from q in lstModel
                    group q by q.zyType.ToString() into g
                    select g;
            // 学段--精简
            List<ZyTypeModel> lstZylx = new List<ZyTypeModel>();

            foreach (var item in v)
            {
                ZyTypeModel zyTypeModel = ConstProperty.Const_ZyLx.Find(o => o.Id == item.Key);
                if (zyTypeModel != null)
                {
                    // Keys that map to the same ShowText produce one button carrying the first
                    // matching Id. For example, two ids both shown under one label give a single
                    // button.
                    if (lstZylx.Find(o => o.ShowText == zyTypeModel.ShowText) == null)
                    {
                        lstZylx.Add(zyTypeModel);
                    }

                }
            }

            foreach (ZyTypeModel zyType in lstZylx)
            {
                // The Tag holds the Id, and rbtnType_Click compares it with zyType.ToString() to
                // pick the books.
                RadioButton rbtn = new RadioButton { Content = zyType.ShowText, Tag = zyType.Id };
                rbtn.Click += rbtnType_Click;
                lxPanel.Children.Add(rbtn);
            }

            if (lstZylx.Count > 0)
            {
                // Integer division: three buttons give 3338 / 3 = 1112 each, and the remainder is
                // dropped.
                int nWidth = 3338 / (lstZylx.Count);
                SetZyLxRadioBtnWidth(nWidth);
            }
        }

        /// <summary>
        /// 设置用户资源学段按钮宽度
        /// </summary>
        private void SetZyLxRadioBtnWidth(int nWidth)
        {
            // Only RadioButton children get the width; any other element in lxPanel keeps its own.
            foreach (UIElement element in lxPanel.Children)
            {
                RadioButton rbtn = element as RadioButton;
                if (rbtn != null)
                {
                    rbtn.Width = nWidth;
                }
            }
        }
        #endregion
        private void btnShare_Loaded(object sender, RoutedEventArgs e)
        {
        }


    }
}
