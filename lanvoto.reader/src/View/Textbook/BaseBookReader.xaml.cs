/*
 * Runs the textbook reader window. It shows and hides the window and reacts to SDK messages. It
 * also turns resource records into image annotations on the PDF control, and removes or reloads
 * them. It saves user markup to an FDF file and loads it back. Each anchor's position comes from a
 * comma-separated OriTreePos string: field 1 is the printed page number, and fields 2 to 5 are
 * left, top, right and bottom. DicPageNumByIndex maps that page number to a PDF page index. Each
 * annotation's contents hold a serialized AnnotContentModel, and removal and lookup later
 * deserialize it to match annotations by Id and ResType. Bulk reloads detach the annotation
 * created, modified and deleted handlers, then reattach them in a finally block, so the handlers
 * do not receive the programmatic changes.
 */
using FoxitPDFSDKProLib;
using SELMELIO.Data;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader.View.UserControls;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using SELMELIO.WpfConverters;
using lanvoto.reader.Common;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        /// <summary>
        /// 处理Sdk的消息
        /// </summary>
        /// <remarks>
        /// 1.相同用户登录，退出教材，此处处理异地登录的问题<see cref="SdkCommand.DataWillBeChange"/>
        /// 2.4.0校本教材的审核数据的更新<see cref="SdkCommand.FinalReviewData"/>
        /// </remarks>
        /// <param name="message">消息</param>
        private void HandleSdkMessage(SdkMessage message)
        {
            // Messages are handled only in the DANGDAI project branch; every other branch, and a
            // null message, returns at once.
            if (SdkConstants.PROJECT_BRANCH_TYPE != ProjectBranchEnum.DANGDAI) return;
            if (null == message) return;
            switch (message.Command)
            {
                // Runs on a worker thread so that waiting for an open in progress does not block
                // the caller. The thread polls IsBookOpening every 500 ms. Once that is false, it
                // acts only if the book actually opened.
                case SdkCommand.DataWillBeChange: //数据会被改变
                    ThreadEx.Run(new ThreadStart(() =>
                    {
                        while (IsBookOpening)
                        {
                            Thread.Sleep(500);
                        }
                        if (!isBookOpened) return;
                        // The message box and the exit must run on the UI thread.
                        // TextbookOverlay_OnExit is called with null sender and args, so it must
                        // not rely on them.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            CustomMessageBox.Info("登录已过期或在其它电脑登录，请重新登录。", "确定", "", Application.Current.MainWindow, WindowStartupLocation.CenterOwner);
                            TextbookOverlay_OnExit(null, null);
                        }));
                    }));
                    break;
                case SdkCommand.FinalReviewData://数据审核后广播过来的信息
                    // Only internal-use sessions rebind the audit wiring. Each handler is removed
                    // before it is added, so repeated messages leave exactly one subscription. The
                    // two delegate fields are assigned, which replaces any earlier value. A new
                    // AuditResourcesWindow replaces the previous instance on each message.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (CommonParamter.Instance.IsInternalUse)
                        {
                            //1.删除以前的教材资源
                            mBookResHelper.OpenResExMehtod -= OpenResMethod;
                            //添加新的打开资源的功能
                            mBookResHelper.OpenResExMehtod += OpenResMethod;
                            //审核结果
                            AuditingHelper.AuditingResultEvnetHandler -= AuditingResult; AuditingHelper.AuditingResultEvnetHandler += AuditingResult;
                            mAuditResourcesWindow = new AuditResourcesWindow();
                            AuditingHelper.AuditingAllPagePassResultEvnetHandler = GetAllPageResult;
                            mTextBookReaderVM.WhenDataBackErrorHandler = ShowGetBookStateDataError;
                        }
                    }));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 重新加载用户资源
        /// </summary>
        private void ReloadUserRes()
        {
            try
            {
                // Detached before the bulk removal and re-add, so the annotation handlers do not
                // see these programmatic changes. The finally block restores them.
                ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;
                    int nPageCount = ucReader.GetPDFPageCount();
                    // Only "Image" annotations whose content ResType is UserRes or NoteRes are
                    // cleared. Other image anchors and all markup stay on the page.
                    List<string> lstType = new List<string> { "Image" };
                    List<int> lstUserResType = new List<int> { (int)ResTypeEnums.UserRes, (int)ResTypeEnums.NoteRes };
                    // Pages are cleared in parallel, one RemoveUserAnnotByIndex call per page
                    // index from 0 to nPageCount - 1.
                    System.Threading.Tasks.Parallel.For(0, nPageCount, (nPageIndex, ParallelLoopState) =>
                    {
                        RemoveUserAnnotByIndex(nPageIndex, lstType, lstUserResType);    //清空用户资源
                    });

                    //加载用户资源
                    string userId = CommonParamter.Instance.CurrentUserId;
                    // The early returns below happen after the old anchors were removed, so a
                    // missing book id, user id or page map leaves the pages with no user anchors.
                    // The finally block still reattaches the handlers.
                    if (string.IsNullOrEmpty(TextbookID) || string.IsNullOrEmpty(userId) || DicPageNumByIndex == null) return;
                    UserResourceModelList lstUserRes = new UserResourceDataAccess().GetAllUserResourcesByTbIdAndUserID(TextbookID, userId);
                    if (lstUserRes == null || lstUserRes.Count == 0) //用户当前教材无资源
                    {
                        return;
                    }
                    // Groups the resources by PDF page index so that each page's list can be added
                    // by one parallel worker. For example, two resources with PageNum 12, where 12
                    // maps to index 14, both go under key 14.
                    Dictionary<int, List<UserResourceModel>> dicResources = new Dictionary<int, List<UserResourceModel>>();
                    //先筛选出有用的数据 用字典维护，key为lstIndex
                    foreach (UserResourceModel userResourceModel in lstUserRes)
                    {
                        // Resources with no position string, or whose PageNum is not in the page
                        // map, are dropped here.
                        if (string.IsNullOrEmpty(userResourceModel.OriTreePos)) continue;
                        var pageNum = userResourceModel.PageNum;
                        if (!DicPageNumByIndex.ContainsKey(pageNum)) continue;
                        var index = DicPageNumByIndex[pageNum];
                        if (!dicResources.ContainsKey(index))
                        {
                            List<UserResourceModel> urList = new List<UserResourceModel>();
                            urList.Add(userResourceModel);
                            dicResources.Add(index, urList);
                        }
                        else
                        {
                            dicResources[index].Add(userResourceModel);
                        }
                    }
                    if (dicResources.Count == 0) return;
                    //再遍历用户资源,批量添加用户资源
                    Parallel.ForEach(dicResources, keyValue =>
                    {
                        // AddUserResAnnot works out the page index again from OriTreePos field 1.
                        // The grouping key only divides the work between workers.
                        foreach (var userResourceModel in keyValue.Value)
                        {
                            AddUserResAnnot(userResourceModel, false);
                        }
                    });
                    // Refresh is called once after all pages are added, not once per anchor.
                    ucReader.Refresh();
                    //记录用户数据试用情况
                    TrackerManager.Tracker.OnEvent(new EventActivity { ActionId = "jx200186", Passive = string.Join(",", lstUserRes.ToList().Select(a => a.ID)), FromPos = mClassPath + ".ReloadUserRes" });
            }
            catch(Exception e)
            {
                LogHelper.Instance.Error("重新加载用户资源失败[ReloadUserRes]！"+e.ToString());
            }
            finally
            {
                // Removing each handler before adding it guarantees a single subscription. This
                // holds whether or not the handlers were attached when the method started.
                ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;
                ucReader.OnAnnotModified += PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated += PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted += PdfSDK_OnAnnotDeleted;
            }
        }

        #region 对外的函数
        /// <summary>
        /// 初始化PdfSdk
        /// </summary>
        public void InitPdfSdkOnStartup()
        {
            // The window setup is posted back to the dispatcher because window members must be
            // touched on the UI thread.
            Task.Factory.StartNew(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The window is shown once as a 1×1 window at -100,-100, off screen and
                        // out of the taskbar, so that it gets a real window. It is then hidden
                        // before the SDK is loaded.
                        this.WindowStartupLocation = WindowStartupLocation.Manual;
                        this.Height = 1;
                        this.Width = 1;
                        this.Left = -100; // hide main window
                        this.Top = -100;
                        this.ShowInTaskbar = false;  // hide main window
                        this.Show();
                        
                        HideBookWin();
                        // Showing the window can make it the application's main window. Clearing
                        // that keeps Application.Current.MainWindow from pointing at the hidden
                        // reader.
                        if (Application.Current.MainWindow == this)
                            Application.Current.MainWindow = null;
                        EnsurePdfSDKLoaded();
                    }
                    catch (Exception e)
                    {
                        // A failure here is only logged. ShowBookWin calls EnsurePdfSDKLoaded
                        // again and checks mIsPdfSdkLoaded before it opens anything.
                        LogHelper.Instance.Error(string.Format("初始化ReaderSdk的时候发生错误.[Reason:{0}]", e));
                    }
                }));
            });
        }

        /// <summary>
        /// 显示阅读器窗口
        /// </summary>
        public virtual void ShowBookWinLimit(List<UserResourceModel> userResList = null,bool isLimit=false,bool isOpenBookPage=false)
        {
            // Both flags are stored before the window opens. Either one being set makes
            // SaveUserOperationHistory skip saving the reading history.
            OpenBookWithLimit = isLimit;
            OpenBookPage = isOpenBookPage;
            ShowBookWin(userResList);
        }

        /// <summary>
        /// 显示阅读器窗口
        /// </summary>
        public virtual void ShowBookWin(List<UserResourceModel> userResList = null)
        {
            try
            {
                // Loading is attempted again on every show. If it still fails, the failure is
                // reported through the open-result callback and a message box, and nothing is
                // opened.
                EnsurePdfSDKLoaded();
                if (mIsPdfSdkLoaded == false)
                {
                    NotifyOpenBookReusltCallBack?.Invoke(false, TextbookID, "阅读器初始化失败");
                    CustomMessageBox.Info("阅读器初始化失败!", "确定", "", this.Owner, WindowStartupLocation.CenterOwner);
                    return;
                }
                // Stays true while the open is in progress. The DataWillBeChange handler in
                // HandleSdkMessage waits on this flag.
                IsBookOpening = true;
                ShowInTaskbar = true;
                //避免SDK能够盖过Owner窗口的现象
                this.WindowState = WindowState.Maximized;
                // The open is queued at Send priority rather than called inline. The owner-hiding
                // step below is queued later at the same priority, so it runs after the open.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                () =>
                {
                    InternalOpenTextbook(userResList);
                }));
                Show();
                Activate();             
                //确保最大化后才取消拥有者
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                () =>
                {
                    // Hides the owner window through the callback. HideBookWin makes it visible
                    // again.
                    SetOwnerVisibilityCallBack?.Invoke(Visibility.Hidden);
                }));
            }
            catch (Exception ex)
            {
                // Any exception during show is reported as a failed open through the callback and
                // logged. The window may already be partly shown at that point.
                NotifyOpenBookReusltCallBack?.Invoke(false, TextbookID, "显示阅读器窗口的时候发生错误");
                LogHelper.Instance.Error(string.Format("显示阅读器窗口的时候发生错误.[Reason:{0}]", ex));
            }
        }
        /// <summary>
        /// 打开阅读器
        /// </summary>
        /// <param name="chaptersModel">章节model(明白诗情画意教材的一个功能点)</param>
        public virtual void ShowBookWin(ChaptersModel chaptersModel)
        {
            try
            {
                // This chapter overload always opens in limited mode and sets the page range
                // directly from the chapter. Unlike the list overload, it does not set
                // IsBookOpening, does not call the open-result callback, and does not hide the
                // owner.
                OpenBookWithLimit = true;
                EnsurePdfSDKLoaded();
                if (mIsPdfSdkLoaded == false)
                {
                    CustomMessageBox.Info("阅读器初始化失败!", "确定", "", this.Owner, WindowStartupLocation.CenterOwner);
                    return;
                }
                ShowInTaskbar = true;
                //避免SDK能够盖过Owner窗口的现象
                WindowState = WindowState.Maximized;
                //获取章节初始页的页范围
                mLimitMinPageNum = int.Parse(chaptersModel.StartIndex);
                // int.Parse throws on a non-numeric StartIndex or EndIndex. The catch below then
                // logs the error, and the window is not shown.
                mLimitMaxPageNum = int.Parse(chaptersModel.EndIndex);
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(
                () =>
                {
                    InternalOpenTextbook(null);
                }));
                Show();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("显示阅读器窗口的时候发生错误.[Reason:{0}]", ex));
            }
        }
        /// <summary>
        /// 限制最大页和最小页
        /// </summary>
        public virtual void LimitPageRange()
        {
            // Allows MaxLimitNum pages on each side of mInitPageNum, with the lower bound clamped
            // to 1. For example, with start page 3 and limit 5, the range is 1 to 8 rather than -2
            // to 8.
            mLimitMaxPageNum = mInitPageNum + MaxLimitNum;
            mLimitMinPageNum = mInitPageNum - MaxLimitNum <= 0 ? 1 : mInitPageNum - MaxLimitNum;
        }
        #endregion

        #region 保护函数
        /// <summary>
        /// 隐藏
        /// </summary>
        protected virtual void HideBookWin()
        {
            try
            {
                // The owner is made visible again first, so some window is still on screen when
                // the reader hides. This undoes the Hidden state set in ShowBookWin.
                SetOwnerVisibilityCallBack?.Invoke(Visibility.Visible);
                mTextbookOverlay?.Hide();
                // The overlay's owner is detached as well as the reader's own owner, so neither
                // window stays tied to the previous owner.
                if (mTextbookOverlay != null)
                    mTextbookOverlay.Owner = null;
                Hide();
                Owner = null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("隐藏阅读器窗口的时候发生错误.[Reason:{0}]", ex));
            }
        }

        /// <summary>
        /// 初始化Textbook
        /// </summary>
        private void InitBookContent()
        {
            // Builds the content control and caches its reader control and the not-downloaded
            // popup in fields. This must run before any method that uses ucReader.
            mTextbookCore = new lanvoto.reader.View.UserControls.TextbookCore();
            // The title bar comes from the virtual factory below. The base version returns null,
            // so a subclass supplies the real control.
            mTextbookCore.SetReaderTitleController(CreateReaderTitleController());
            this.Content = mTextbookCore;
            this.ucReader = mTextbookCore.ucReader;
            this.ResNotDownloadPop = mTextbookCore.resourceNotDownloadPop;
        }

        /// <summary>
        /// 创建标题栏主控件
        /// </summary>
        /// <returns></returns>
        protected virtual ContentControl CreateReaderTitleController()
        {
            return null;
        }
        /// <summary>
        /// 初始化textbook事件
        /// </summary>
        private void InitBookContentEvent()
        {
            // Requires InitBookContent to have created mTextbookCore. Each call adds another
            // subscription to these events.
            mTextbookCore.btnGotoDownload.Click += btnGotoDownload_Click;
            mTextbookCore.btnCancel.Click += btnCancel_Click;
            mTextbookCore.cmAnnot.Closed += cmAnnot_Closed;
            mTextbookCore.miAnnotDelete.Click += AnnotDelete_Click;
            mTextbookCore.miAnnotDownload.Click += AnnotDownload_Click;
            mTextbookCore.miAnnotRename.Click += AnnotRename_Click;//用户资源重命名
            mTextbookCore.miAnnotSync.Click += AnnotSync_Click;
        }

        protected void ShowToastInfo(ToastInfo info)
        {
            // Shows the toast directly on the UI thread. From any other thread, it posts a call to
            // itself, which then passes this check.
            if (this.Dispatcher.CheckAccess())
            {
                ToastWin.GetToaster(mTextbookCore.gridTarget, true).ShowInfo(info);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => 
                {
                    ShowToastInfo(info);
                }));
            }
        }

        /// <summary>
        /// 资源锚点添加
        /// </summary>
        /// <param name="lstRes">资源</param>
        /// <param name="strBookID">教材ID</param>
        /// <param name="nPageNum">页码</param>
        /// <param name="nPageIndex">实际的页码</param>
        private void AddNQResList(List<ResourcesModel> lstRes, string strBookID, int nPageNum, int nPageIndex)
        {
            // Adds publisher (NQ) resource anchors to one page. Entries that are null, have no
            // position, have fewer than six fields, or have non-numeric coordinates are skipped.
            if (lstRes == null || lstRes.Count == 0) return;
            foreach (var item in lstRes)
            {
                if (item == null || string.IsNullOrEmpty(item.OriTreePos))
                {
                    continue;
                }
                var tempArry = item.OriTreePos.Split(',');
                if (tempArry.Length < 6 ||
                    !MathConverter.TryObjectToFloat(tempArry[2], out float left) ||
                    !MathConverter.TryObjectToFloat(tempArry[3], out float top) ||
                    !MathConverter.TryObjectToFloat(tempArry[4], out float right) ||
                    !MathConverter.TryObjectToFloat(tempArry[5], out float bottom))
                {
                    continue;
                }
                var strImage = string.Empty;
                ResTypeEnums resType = ResTypeEnums.NQ;
                // The link type picks the anchor image. Rectangle links are also stored as
                // NQScreenShoot. Any other link type keeps type NQ with an empty image path.
                switch (item.LinkType)
                {
                    case (int)ResLinkTypeEnums.PicRes:
                        strImage = LantevanPathHelper.GetImagePath(item.FileFormat, true, true);
                        break;
                    case (int)ResLinkTypeEnums.TextRes:
                        strImage = LantevanPathHelper.GetTxtImagePath(item.LinkColor);
                        break;
                    case (int)ResLinkTypeEnums.RectangleRes:
                        strImage = LantevanPathHelper.GetRectangleImagePath();
                        resType = ResTypeEnums.NQScreenShoot;
                        break;
                    default:
                        break;
                }
                // HTML resources keep their parent folder in the stored path. For example,
                // x\lesson\index.html becomes lesson\index.html. Every other format keeps only the
                // file name.
                var filePath = item.FileFormat.EndsWith("html", StringComparison.CurrentCultureIgnoreCase) ? (Path.GetFileName(Path.GetDirectoryName(item.FilePath))) + @"\" + Path.GetFileName(item.FilePath) : Path.GetFileName(item.FilePath);
                var annotContentModel = new AnnotContentModel()
                {
                    Id = item.ResID,
                    ResType = (int)resType,
                    FilePath = filePath,
                    Title = item.Title,
                    TurnPageInfo = item.TurnPage,
                    GotoPageIndex = -1,
                    PageNum=item.PageNum
                };
                // This JSON becomes the annotation's contents and is what later lookups
                // deserialize to find the anchor by Id or ResType.
                string strContent = mJsHelper.SerializeString(annotContentModel);
                //标注资源  
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ucReader.AddImageAnnot(strImage, left, top, right, bottom, strContent, nPageIndex);
                }));
            }
        }
        /// <summary>
        /// 用户资源锚点添加
        /// </summary>
        /// <param name="lstUserRes">用户资源</param>
        /// <param name="strBookID">教材ID</param>
        /// <param name="nPageNum">页码</param>
        /// <param name="nPageIndex">实际页码</param>
        private void AddUserResList(List<UserResourceModel> lstUserRes, string strBookID, int nPageNum, int nPageIndex)
        {
            if (lstUserRes == null || lstUserRes.Count == 0) return;
            foreach (var item in lstUserRes)
            {
                // Each resource goes through AddUserRes with the same page index. The strBookID
                // and nPageNum arguments are not used in this method.
                AddUserRes(nPageIndex, item);
            }
        }
        /// <summary>
        /// 添加的用户资源
        /// </summary>
        /// <param name="nPageIndex"></param>
        /// <param name="userResMdl"></param>
        private void AddUserRes(int nPageIndex, UserResourceModel userResMdl)
        {
            try
            {
                // A missing position string, fewer than six fields, or a non-numeric coordinate
                // makes the method return without adding anything.
                if (userResMdl == null || string.IsNullOrEmpty(userResMdl.OriTreePos))
                    return;//地图资源该地址为空
                var tempArry = userResMdl.OriTreePos.Split(',');
                if (tempArry.Length < 6
                    || !MathConverter.TryObjectToFloat(tempArry[2], out float left)
                    || !MathConverter.TryObjectToFloat(tempArry[3], out float top)
                    || !MathConverter.TryObjectToFloat(tempArry[4], out float right)
                    || !MathConverter.TryObjectToFloat(tempArry[5], out float bottom))
                    return;
                var strSubType = userResMdl.FileFormat;
                bool isTooltip = true;
                // PosType 2 marks a screen capture and selects the image variant without the
                // tooltip marker.
                if (userResMdl.PosType == 2)//屏幕截取
                {
                    isTooltip = false;
                }
                var strImage = LantevanPathHelper.GetImagePath(strSubType, false, isTooltip);
                ResTypeEnums resType = ResTypeEnums.UserRes;
                // PvtbizType "1" turns the resource into a note anchor with the note image. Only
                // UserRes anchors get a tooltip entry below.
                if (userResMdl.PvtbizType == "1")//笔记类型的用户资源
                {
                    resType = ResTypeEnums.NoteRes;
                    strImage = LantevanPathHelper.GetNoteImagePath();
                }
                var annotContentModel = new AnnotContentModel()
                {
                    Id = userResMdl.ID,
                    ResType = (int)resType,
                    FilePath = Path.GetFileName(userResMdl.FilePath) ?? "",
                    Title = userResMdl.Title,
                    PageNum = userResMdl.PageNum,
                    TurnPageInfo = "",
                    GotoPageIndex = -1
                };
                //用户资源标注锚点描述
                if (resType == ResTypeEnums.UserRes)
                    AddAnnotTooltip(new AnnotTooltipModel()
                    {
                        Id = userResMdl.ID,
                        Title = userResMdl.Title,
                        PageIndex = nPageIndex,
                        Left = left,
                        Bottom = bottom,
                        Right = right,
                        Top = top
                    });
                var strContent = mJsHelper.SerializeString(annotContentModel);
                //标注资源  
                ucReader.AddImageAnnot(strImage, left, top, right, bottom, strContent, nPageIndex);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("添加用户资源出错【AddUserRes】：" + ex.ToString());
            }
        }
        /// <summary>
        /// 根据pageIndex 删除用户锚点
        /// </summary>
        /// <param name="nPageIndex">索引页码</param>
        /// <param name="lstType">要删除的资源类型</param>
        /// <returns></returns>
        private bool RemoveUserAnnotByIndex(int nPageIndex, List<string> lstType, List<int> lstResType = null)
        {
            try
            {
                // Tries the whole page up to three times. A failure on the first or second attempt
                // starts the page over. A failure on the third is rethrown to the outer catch,
                // which logs it and returns false.
                for (int cnt = 0; cnt < 3; cnt++)
                {
                    try
                    {
                        ucReader.SetPDFFocus();
                        PDFPageAnnots pageAnnots = ucReader.GetPageAnnots(nPageIndex);
                        if (pageAnnots == null)
                        {
                            return false;
                        }
                        int nAnnotCount = pageAnnots.GetAnnotsCount();
                        // Walks backwards, so removing annotation i does not shift the indexes of
                        // annotations not yet visited.
                        for (int i = nAnnotCount - 1; i >= 0; i--)
                        {
                            PDFAnnot annot = pageAnnots.GetAnnot(i);
                            if (annot == null)
                                continue;
                            // A null or empty filter list means "any". For example, lstType
                            // ["Image"] with lstResType null removes every image annotation,
                            // whatever its contents.
                            if (lstType != null && lstType.Count > 0)
                            {
                                if (!lstType.Contains(annot.GetSubType()))//锚点类型
                                {
                                    continue;
                                }
                            }
                            // With a ResType filter, contents that are not valid JSON, or whose
                            // ResType is not in the list, are left in place. Tooltips are deleted
                            // only on this path.
                            if (lstResType != null && lstResType.Count > 0)
                            {
                                AnnotContentModel annotContent = null;
                                try
                                {
                                    annotContent = mJsHelper.JsonsDeserialize<AnnotContentModel>(annot.GetContents());
                                }
                                catch
                                {
                                    continue;//json格式不正确 
                                }
                                if (!(annotContent != null && lstResType.Contains(annotContent.ResType)))//资源类型不匹配
                                {
                                    continue;
                                }
                                //删除锚点tooltip
                                DeleteAnnotTooltip(nPageIndex, annotContent.Id);
                            }
                            // The annotation is unlocked first so that removing it is allowed.
                            annot.Locked = false;
                            pageAnnots.RemoveAnnot(annot);
                        }
                        return true;
                    }
                    catch (Exception)
                    {
                        if (cnt == 2)
                        {
                            throw;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("删除锚点错误！【RemoveUserAnnotByIndex(int nPageIndex,List<string> lstType,string strValue)】。" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 在退出的时候 导出批注信息
        /// </summary>
        /// <param name="strUserID">用户id</param>
        private void ExportAnnotInfo(string strUserID)
        {
            // Exports only when pages are mapped and the edit flag shows unsaved markup changes.
            if (DicIndexByPageNum == null || !FdfEditFlg) return;
            string strBookID = this.TextbookID;
            if (string.IsNullOrEmpty(strBookID)) return;
            strBookID += ".fdf";
            string strAnnotFolderPath = LantevanPathHelper.GetAnnotFolderPath(strUserID, TextbookID);
            if (!Directory.Exists(strAnnotFolderPath))
            {
                Directory.CreateDirectory(strAnnotFolderPath);
            }
            string strFile = Path.Combine(strAnnotFolderPath, strBookID);
            // For a book id of "T1", the export goes to "~T1.fdf" and then replaces "T1.fdf". If
            // the export or the move fails, the old file stays in place.
            string strTempFile = Path.Combine(strAnnotFolderPath, "~" + strBookID);
            UtilityHelper.DelFile(strTempFile);
            try
            {
                ucReader.ExportAnnotsToFDFFile(strTempFile);
                UtilityHelper.DelFile(strFile);
                System.IO.File.Move(strTempFile, strFile);
                // The flag is cleared only after a successful move, so a failed export is
                // attempted again on the next exit.
                FdfEditFlg = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出fdf失败[ExportAnnotInfo]！" + ex.ToString());
            }
        }
        /// <summary>
        /// 用户资源锚点自定义添加
        /// </summary>
        /// <param name="userRes">资源mode</param>
        /// <param name="checkIsExist">是否先查找已有的锚点</param>
        public void AddUserResAnnot(UserResourceModel userRes, bool checkIsExist = false)
        {
            try
            {
                if (userRes == null)
                    return;
                if (string.IsNullOrEmpty(userRes.OriTreePos))
                    return;
                var tempArry = userRes.OriTreePos.Split(',');

                // Unlike AddUserRes, the page comes from OriTreePos field 1, not from PageNum. The
                // method returns without adding anything if that page is not mapped to an index.
                if (tempArry.Length < 6
                    || !float.TryParse(tempArry[2], out var left)
                    || !float.TryParse(tempArry[3], out var top)
                    || !float.TryParse(tempArry[4], out var right)
                    || !float.TryParse(tempArry[5], out var bottom)
                    || !int.TryParse(tempArry[1], out var pageNum)
                    || DicPageNumByIndex == null
                    || !DicPageNumByIndex.ContainsKey(pageNum))
                {
                    return;
                }
                int nPageIndex = DicPageNumByIndex[pageNum];

                // With checkIsExist set, an existing anchor whose content Id matches is moved to
                // the new rectangle, and no second anchor is added. The focus request is posted
                // asynchronously, and the lookup below does not wait for it.
                if (checkIsExist)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ucReader.SetPDFFocus();
                    }));
                    PDFPageAnnots pageAnnots = ucReader.GetPageAnnots(nPageIndex);
                    if (pageAnnots != null)
                    {
                        int nAnnotCount = pageAnnots.GetAnnotsCount();
                        for (int i = 0; i < nAnnotCount; i++)
                        {
                            PDFAnnot annot = pageAnnots.GetAnnot(i);
                            AnnotContentModel annotContent = null;
                            try
                            {
                                annotContent = mJsHelper.JsonsDeserialize<AnnotContentModel>(annot?.GetContents());
                            }
                            catch
                            {
                                continue;//json格式不正确 
                            }
                            if (annot != null && annotContent != null && annotContent.Id == userRes.ID)
                            {
                                annot.SetRect(left, top, right, bottom);
                                return;
                            }
                        }
                    }
                }

                // Reached when no lookup was requested or no matching anchor exists. AddUserRes
                // then creates the anchor and its tooltip.
                AddUserRes(nPageIndex, userRes);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("添加用户资源锚点失败！[AddUserResAnnot]" + ex.ToString());
            }
        }

        /// <summary>
        /// 根据用户资源model删除锚点
        /// </summary>
        /// <param name="userResModel"></param>
        public void RemoveUserAnnotByModel(UserResourceModel userResModel)
        {
            try
            {
                if (userResModel == null || string.IsNullOrEmpty(userResModel.OriTreePos))
                    return;
                var resPos = userResModel.OriTreePos.Split(',');
                // Needs at least four fields. The page number and the left and top values must
                // parse, otherwise nothing is removed. A null DicPageNumByIndex throws here and is
                // logged.
                if (resPos == null || resPos.Length < 4)
                    return;
                if (!int.TryParse(resPos[1], out var pageNum) || !DicPageNumByIndex.ContainsKey(pageNum))
                    return;
                int nPageIndex = DicPageNumByIndex[pageNum];
                if (!float.TryParse(resPos[2], out var left) || !float.TryParse(resPos[3], out var top))
                    return;
                RemoveUserResByID(nPageIndex, userResModel.ID);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("根据用户资源model删除锚点失败[RemoveUserAnnotByModel]！" + ex.ToString());
            }
        }

        /// <summary> 
        /// 根据id，删除批注
        /// </summary>
        /// <param name="nPageIndex">pdf页码</param>
        /// <param name="strid">用户资源ID</param>
        public bool RemoveUserResByID(int nPageIndex,string strid)
        {
            // The tooltip is deleted whether or not the control found an image annotation with
            // that ID. The return value reports only the control's deletion.
            var returnValue = ucReader.DelImageAnnotByID(nPageIndex, strid);
            DeleteAnnotTooltip(nPageIndex, strid);
            return returnValue;
        }

        /// <summary>
        /// 重新加载fdf文件
        /// </summary>
        /// <param name="strUserID">用户ID</param>
        /// <param name="strTextBookID">教材ID</param>
        private void ReloadFDFData(string strUserID, string strTextBookID)
        {          
            int nPageCount = ucReader.GetPDFPageCount();
            if (nPageCount < 1)
                return;
            // Only these markup subtypes are cleared, so image anchors for resources stay on the
            // page before the FDF is imported.
            List<string> lstType = new List<string>();
            lstType.Add("Pencil");//自由笔
            lstType.Add("Highlight");//高亮笔（标记）
            lstType.Add("Line");//直线
            lstType.Add("Note");//注释
            lstType.Add("Squiggly");//带波浪线
            try
            {             
                //清空当前已有的批注
                ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;
                // Pages are cleared one after another here, without a ResType filter, so no
                // tooltips are touched.
                for (int i = 0; i < nPageCount; i++)
                {
                    RemoveUserAnnotByIndex(i, lstType); //清空批注(除音视频)
                }
                
                // This return still runs the finally block. The markup has been cleared, and with
                // no user or book id nothing is imported.
                if (string.IsNullOrEmpty(strUserID) || string.IsNullOrEmpty(strTextBookID)) return;
                string strExportAnnotPath = Path.Combine(LantevanPathHelper.GetAnnotFolderPath(strUserID, strTextBookID), strTextBookID + ".fdf");
                //如果存在用户批注文件，就加载批注文件
                if (System.IO.File.Exists(strExportAnnotPath))
                {
                    // Imports the file that ExportAnnotInfo writes, at the same "<book id>.fdf"
                    // path in the user's annotation folder.
                    ucReader.ImportAnnotsFromFDFFile(strExportAnnotPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导入FDF信息失败！" + ex.ToString());
            }
            finally
            {
                ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;
                ucReader.OnAnnotModified += PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated += PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted += PdfSDK_OnAnnotDeleted;
            }
        }
        /// <summary>
        /// 设置用户资源的本地版本号和本地ico
        /// </summary>
        /// <param name="userResModel">用户资源model</param>
        /// <param name="isSetLocalIco">是否设置本地图标，true是，false只设置版本号</param>
        public void SetUserResLocalInfo(UserResourceModel userResModel, bool isSetLocalIco = true)
        {
            try
            {
                // Handles only resources that belong to the open textbook, have a position and a
                // file format, and are not notes.
                if (userResModel == null || string.IsNullOrEmpty(userResModel.OriTreePos) || string.IsNullOrEmpty(TextbookID) || userResModel.Tbid != TextbookID || string.IsNullOrEmpty(userResModel.FileFormat))
                    return;
                if (userResModel.PvtbizType == "1")//笔记类型的用户资源不处理
                    return;
                var resPos = userResModel.OriTreePos.Split(',');
                if (resPos.Length < 4) return;
                if (!int.TryParse(resPos[1], out var pageNum) || !DicPageNumByIndex.ContainsKey(pageNum))
                    return;
                var nPageIndex = DicPageNumByIndex[pageNum];
                // The focus request is posted asynchronously, and GetPageAnnots runs without
                // waiting for it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ucReader.SetPDFFocus();
                }));
                var annots = ucReader.GetPageAnnots(nPageIndex);
                if (annots == null) return;
                //异步设置用户资源本地版本号和本地logo
                Task.Factory.StartNew(() =>
                {
                    // The scan runs on a worker task. Only contents that look like a JSON object
                    // go through the UI-thread Invoke, which deserializes them and updates the
                    // icon.
                    int nAnnotCount = annots.GetAnnotsCount();
                    for (int i = 0; i < nAnnotCount; i++)
                    {
                        PDFAnnot annot = annots.GetAnnot(i);
                        string strContents = string.Empty;
                        if (annot != null)
                        {
                            strContents = annot.GetContents();
                        }
                        if (!string.IsNullOrEmpty(strContents) && strContents.StartsWith("{") && strContents.EndsWith("}"))
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                AnnotContentModel annotContentModel = null; //锚点content json转换成的对象
                                try
                                {
                                    annotContentModel = mJsHelper.JsonsDeserialize<AnnotContentModel>(strContents);
                                }
                                catch
                                {
                                }
                                // Matches the anchor by resource Id. PosType 2 selects the image
                                // without the tooltip marker, as in AddUserRes. With isSetLocalIco
                                // false, a matching anchor is left unchanged.
                                if (annotContentModel != null && annotContentModel.Id == userResModel.ID)
                                {
                                    string strImage = LantevanPathHelper.GetImagePath(userResModel.FileFormat, false, isShowTooltip: userResModel.PosType != 2);
                                    if ((int)ResTypeEnums.NoteRes == annotContentModel.ResType)
                                    {
                                        strImage = LantevanPathHelper.GetNoteImagePath();
                                    }

                                    if (isSetLocalIco)
                                        annot.SetIcon(strImage);
                                }
                            }));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("更改资源锚点图标失败-Exception[SetUserResLocalInfo]!" + ex.ToString());
            }
        }


        /// <summary>
        /// 保存用户教材操作历史记录(0.6.0教材名片->最近学习)
        /// </summary>
        protected virtual void SaveUserOperationHistory()
        {
            // No history is saved for limited-range or page-opened sessions, or when the page map
            // or the helper is missing.
            if (OpenBookWithLimit || OpenBookPage)
                return;
            if (DicIndexByPageNum == null) return;
            if (mTextbookHelper == null) return;
            int nPageNum = mTextbookHelper.GetCurPageNum();//点击X按钮的时候，取页码
            if (nPageNum <= 0)
            {
                LogHelper.Instance.Error("不能获取用户当前打开的教材页码");
                return;
            }

            OpenBookHistoryDataAccess openBookHistoryDA = new OpenBookHistoryDataAccess();
            OpenBookHistoryModel historyModel = new OpenBookHistoryModel();
            historyModel.TbID = this.TextbookID;
            historyModel.PageNum = nPageNum;
            // Stores "2" for the double-page layout and "1" for single-page.
            historyModel.SheetLayout = ucReader.IsDoubleSheet() ? "2" : "1";//是否是双版显示
            historyModel.UsreID = CommonParamter.Instance.CurrentUserId;
            historyModel.ResSwitch = CommonParamter.Instance.ResSwitch;
            historyModel.LastTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            var fileNamePage = nPageNum;
            // Page numbers below 1000 are padded to three digits and given a leading 2. For
            // example, page 7 becomes 2007 and page 45 becomes 2045. Page 1000 and above are
            // stored unchanged.
            if (nPageNum < 1000) fileNamePage = int.Parse("2" + nPageNum.ToString().PadLeft(3, '0'));
            historyModel.FileName = fileNamePage.ToString();
            openBookHistoryDA.SaveOpenBookHistory(historyModel);
        }
        #endregion
    }
}
