/*
 * Zoom, page-layout, chapter, sync, capture, copy and close handlers for the textbook reader
 * window, with most of the work passed to ucReader, mTextbookHelper, mTextbookOverlay and the
 * shared DownloadResourcesWindow. Most user-facing handlers wrap their work in try/catch, log
 * failures through LogHelper and send a tracking event only after the action succeeds. Handlers
 * that touch UI from other threads either block with Dispatcher.Invoke or queue with
 * Dispatcher.BeginInvoke. Page-number lookups go through mDicPageNumByIndex, and the limited-open
 * mode caps which pages trigger the audit refresh.
 */
using FoxitPDFSDKProLib;
using SELMELIO.Controls;
using SELMELIO.Controls.Enums;
using SELMELIO.CaptureLib;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.HttpProxy;
using SELMELIO.LocalDB;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.SelvaRa.View;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader;
using SELMELIO.Threading;
using SELMELIO.Enums;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using SELMELIO.SpotLightLib.SpotLight;
using SELMELIO.SpotLightLib.SpotLight.View;
using SELMELIO.WinAPI;
using SELMELIO.WmTouchDevice;
using SELMELIO.WpfConverters;
using nVLC.WpfControl;
using lanvoto.reader.Common;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.ViewModel;
using lanvoto.utility.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using lanvoto.models;
using lanvoto.utility;
using System.Runtime.CompilerServices;
using PdfAnnot = FoxitPDFSDKProLib.PDFAnnot;
using Application = System.Windows.Application;
using Timer = System.Threading.Timer;
using Window = System.Windows.Window;
using Point = System.Drawing.Point;

namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    ///     基础阅读界面视图
    /// </summary>
    public partial class BaseBookReader : Window
    {
        /// <summary>
        ///     埋点事件上下文
        /// </summary>
        private static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath(
            "lantevan", "sdk", "reader", "View", "Textbook", "BaseBookReader");

        /// <summary>
        /// Static, so a single lock object is shared by every reader window instance rather than
        /// one per window.
        /// </summary>
        private static object closeBookObject = new object();

        #region Protected

        /// <summary>
        ///     返回当前页面的左上
        /// </summary>
        /// <param name="pageNum"></param>
        protected string GetOriTreePos(int pageNum)
        {
            // Stays empty when the page is unknown, GetAnnotPosition reports failure, or an
            // exception occurs, so callers can test for an empty string.
            var strUserResPosition = string.Empty;
            try
            {
                // Here the page number is the lookup key and the stored value is the reader's page
                // index.
                if (!mDicPageNumByIndex.ContainsKey(pageNum))
                    return strUserResPosition;
                var index = mDicPageNumByIndex[pageNum];
                // A fixed 20 x 20 box is anchored at the top-left corner of the page.
                const float viewWidth = 20f;
                const float viewHeight = 20f;
                float pageHeight;
                float top;
                float left = 0, right = 0;

                // The CropBox is used when present, so the corner follows the visible crop rather
                // than the raw page size.
                var boxRectangle = ucReader.GetPageBoxRectangle(index, "CropBox");
                if (boxRectangle == null)
                {
                    pageHeight = ucReader.GetPageHeight(index);
                    // The box spans from the page height down by 20, e.g. height 792 gives 792 to
                    // 772.
                    top = pageHeight - viewHeight;
                    left = 0;
                    right = left + viewWidth;
                }
                else
                {
                    // With a CropBox, its Bottom value serves as the page height and its Left as
                    // the left edge.
                    pageHeight = boxRectangle.Bottom;
                    top = pageHeight - viewHeight;
                    left = boxRectangle.Left;
                    right = left + viewWidth;
                }

                var realPoint = GetAnnotPosition(left, pageHeight, right, top, index);
                if (realPoint.Item1)
                {
                    // Produces "a,<page>,left,top,right,bottom", with the page padded to three
                    // digits: page 7 gives "a,007,..." and page 1234 stays "1234".
                    strUserResPosition = string.Concat("a,", pageNum.ToString("000"), ",", realPoint.Item2.Left, ",",
                        realPoint.Item2.Top, ",", realPoint.Item2.Right, ",", realPoint.Item2.Bottom);
                }
            }
            catch (Exception ex)
            {
                strUserResPosition = string.Empty;
                LogHelper.Instance.Error(ex.Message);
            }

            return strUserResPosition;
        }

        /// <summary>
        /// The annotation is added first, and Refresh then redraws so the new resource shows
        /// immediately.
        /// </summary>
        protected void CreatNewRes_CreatedUserResourceEvent(UserResourceModel newUserResMdl)
        {
            AddUserResAnnot(newUserResMdl, false);
            ucReader.Refresh();
        }
        #endregion

        #region 电子教材阅读功能
        /// <summary>
        /// 缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Textbook_OnZoomOut(object sender, EventArgs e)
        {
            try
            {
                // Steps down by 0.25 relative to InitZoomLevel; if the helper throws, the tracking
                // event below is skipped and only the error is logged.
                mTextbookHelper.ZoomOut(InitZoomLevel, 0.25);

                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200048",
                    Passive = TextbookID,
                    FromPos = mClassPath + ".Textbook_OnZoomOut",
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("教材缩放处理失败[imgBtnZoomout_Click]！" + ex);
            }
        }

        /// <summary>
        /// 放大
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Textbook_OnZoomIn(object sender, EventArgs e)
        {
            try
            {
                // Steps up by 0.25 relative to InitZoomLevel; as with zoom out, tracking runs only
                // after a successful zoom.
                mTextbookHelper.ZoomIn(InitZoomLevel, 0.25);

                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200047",
                    Passive = TextbookID,
                    FromPos = mClassPath + ".Textbook_OnZoomIn",
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("教材缩放处理失败[imgBtnZoomin_Click]！" + ex.ToString());
            }
        }

        /// <summary>
        /// 切换单双页显示状态
        /// </summary>
        protected TextbookPageLayout Textbook_OnChangePageLayout()
        {
            // Returned as-is if an exception is thrown before ChangePageLayout assigns the real
            // layout.
            var textbookPageLayout = TextbookPageLayout.Double;
            try
            {
                // Page controls are reset and the hand tool selected before the toggle, so no
                // in-progress tool state carries into the new layout.
                ResetPageControl();

                ucReader.SetHandTool();

                textbookPageLayout = mTextbookHelper.ChangePageLayout();

                UpdateBookThumbWinAsync();

                // In double-sheet mode this page number is used as-is for the limit check below.
                var curPageNum = GetCurPageNum();
                if (OpenBookWithLimit)
                {
                    if (!ucReader.IsDoubleSheet())
                    {
                        // With no page map, the method returns early and skips GetAuditInfo.
                        if (mDicPageNumByIndex == null || mDicPageNumByIndex.Count == 0)
                            return textbookPageLayout;
                        var nCount = ucReader.GetPDFPageCount();
                        var curLeftPage = ucReader.CurLeftPage;
                        // The left page is kept off the first and last index, e.g. with 10 pages,
                        // index 0 becomes 1 and index 9 becomes 8.
                        if (curLeftPage == 0) curLeftPage++;
                        else if (curLeftPage == nCount - 1)
                        {
                            curLeftPage--;
                        }

                        if (!mDicPageNumByIndex.ContainsKey(curLeftPage))
                            return textbookPageLayout;
                        curPageNum = mDicPageNumByIndex[curLeftPage];
                        // Page numbers of 1000 or more send the view back to mInitPageNum.
                        if (curPageNum >= 1000)
                            GotoPageByPageNum(mInitPageNum);

                    }

                    // Pages at or past the limit, or numbered 1000 or more, return before
                    // GetAuditInfo, so audit info refreshes only for pages inside the allowed
                    // range.
                    if (curPageNum >= mLimitMaxPageNum || curPageNum >= 1000)
                        return textbookPageLayout;
                }
                GetAuditInfo();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("单双页切换处理失败[imgBtnDoublePage_Click]！" + ex);
            }

            return textbookPageLayout;
        }

        /// <summary>
        /// 显示待办
        /// </summary>
        protected void Textbook_OnShowSyncList(object sender, EventArgs e)
        {
            try
            {
                // The window is shown before the result tab is checked, so it opens on the result
                // list.
                DownloadResourcesWindow.GetInstance().ShowTranslateWindow(this);
                DownloadResourcesWindow.GetInstance().resultrbtn.IsChecked = true;
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200221",
                    Passive = "客户端",
                    FromPos = mClassPath + ".Textbook_OnShowSyncList",
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("显示同步窗口时发生错误.[Reason:{0}]", ex));
            }
        }

        /// <summary>
        /// 显示目录
        /// </summary>
        protected void Textbook_OnShowChapterList(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // Tablet support is turned off once; clearing win7Helper makes later openings
                    // skip this step.
                    if (win7Helper != null)
                    {
                        win7Helper.SetEnableWPFTabletSupportOrNo(false);
                        win7Helper = null;
                    }
                }
                catch (Exception ex)
                {
                    // This inner catch lets the chapter popup still open when the tablet change
                    // fails.
                    LogHelper.Instance.Error(ex.ToString());
                }

                //获取切图的宽高
                double SinglePageWidth = 0;

                // Width is a 3.5th of the work area, capped at 550: a 1920-wide area gives about
                // 548.6, a 2560-wide one gives 550.
                double tWidth = (SystemParameters.WorkArea.Width / 3.5) > 550 ? 550 : (SystemParameters.WorkArea.Width / 3.5);

                double tHeight = tWidth / SinglePageWidth;
                // A height taller than the work area falls back to the work-area height minus 200.
                if (tHeight > SystemParameters.WorkArea.Height)
                    tHeight = SystemParameters.WorkArea.Height - 200;

                //设置内容控件的大小
                mTextbookOverlay.ucChapter.Width = tWidth;
                mTextbookOverlay.ucChapter.Height = tHeight;
                // Offsets the popup by half its width.
                mTextbookOverlay.popChapter.HorizontalOffset = tWidth / 2;

                //显示隐藏目录
                mTextbookOverlay.popChapter.IsOpen = !mTextbookOverlay.popChapter.IsOpen;

                // The event is logged on both open and close, since the popup state is toggled
                // above.
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200053",
                    Passive = TextbookID,
                    FromPos = mClassPath + ".Textbook_OnShowChapterList",
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("目录打开失败!" + ex);
            }
        }

        #endregion

        /// <summary>
        ///     退出阅读时一次性同步
        /// </summary>
        public virtual void SyncUserData(Tuple<bool, List<UserResourceModel>, List<UserResourceModel>, FDFInfoTransferModel,
            BookmarkTransferModel> syncResult)
        {
            try
            {
                // Item2 holds resources to upload and Item3 resources to download; Item1 is not
                // read here, and a null list throws and is logged by the catch.
                if (syncResult.Item2.Count + syncResult.Item3.Count > 0)
                {
                    // Invoke blocks until the window is shown on the UI thread, so the sync calls
                    // below run only after it appears.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Uploads take precedence: the upload tab is checked whenever any exist,
                        // and the download tab only when uploads are empty.
                        if (syncResult.Item2.Count > 0)
                            
                            DownloadResourcesWindow.GetInstance().uploadrbtn.IsChecked = true;
                        else if (syncResult.Item3.Count > 0)
                        
                            DownloadResourcesWindow.GetInstance().downloadrbtn.IsChecked = true;
                        DownloadResourcesWindow.GetInstance().ShowTranslateWindow(Application.Current.MainWindow);
                    }));

                    SyncUploadUserReses(syncResult.Item2);
                    SyncDownloadUserReses(syncResult.Item3, false);
                }

                // Handout and bookmark data are synced independently of the resource lists and
                // skipped when null.
                if (syncResult.Item4 != null)
                    SysFDFData(syncResult.Item4, false);

                if (syncResult.Item5 != null)
                    SysBookmarkData(syncResult.Item5);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("返回退出阅读页同步失败！" + ex);
            }
        }

        /// <summary>
        ///     讲义同步
        /// </summary>
        public virtual void SyncFDFBookmarkData(string bookid)
        {
            var dataAccess = new TransferListDataAccess();
            // Slashes are trimmed from the org path and user id so the joined path has single
            // separators, e.g. "/org/" becomes "org".
            var path = $"/my_cloud/{CommonParamter.Instance.OrgsPath.Trim('/')}/{CommonParamter.Instance.LoginUserId.Trim('/')}/sys/annot/{bookid}";
            // No try/catch here, so failures from the data access or sync calls reach the caller.
            var fdfModel = dataAccess.GetSyncFDFData(path, bookid, CommonParamter.Instance.LoginUserId);
            if (fdfModel != null) SysFDFData(fdfModel, false);

            var bookmarkModel = dataAccess.GetSyncBookmarkData(path, bookid, CommonParamter.Instance.LoginUserId);
            if (bookmarkModel != null) SysBookmarkData(bookmarkModel);
        }

        /// <summary>
        ///     同步添加用户资源
        /// </summary>
        private void UploadFDFAnnots(KeyValuePair<int, List<UserResourceModel>> keyValue)
        {
            // Only the list is used; the page key is ignored.
            var lstUserRes = keyValue.Value;
            foreach (var t in lstUserRes) AddUserResAnnot(t, false);
        }

        private void ScreenCopyDone()
        {
            ucReader.SetPDFFocus();
        }

        /// <summary>
        ///     开始截图
        /// </summary>
        private void ScreenCaputStart()
        {
            // Queued rather than run inline, so the caller returns before the capture dialog
            // opens.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var captureImageTool = new CaptureImageTool(0)
                {
                    GetCaptureImageCallBack = ScreenCaputred,
                    Owner = this
                };
                captureImageTool.Closed += Capture_Closed;
                // ShowDialog blocks until the capture tool closes, so the cleanup below runs
                // afterwards.
                captureImageTool.ShowDialog();
                // Clearing the callback drops the tool's reference back to this window.
                captureImageTool.GetCaptureImageCallBack = null;
                VisualHelper.CorrectMouseCapture(this);
                mTextbookOverlay.Activate();
                // The overlay is activated first and this window last, leaving this window in
                // front.
                Activate();
                // A full collection, a wait for finalizers, then a second collection so objects
                // freed by finalizers are also reclaimed after the capture.
                GC.Collect(GC.MaxGeneration);
                GC.WaitForPendingFinalizers();
                GC.Collect(GC.MaxGeneration);
            }));
        }

        private void MaskWindowFullScreenWithSpotlight(object s, FullScreenEventArgs e)
        {
            UserFullScreenWithSpotlight(maskWindow, e);
        }

        private void TurnToNextPage()
        {
            // Reuses the overlay's next-page handler, passing null for sender and event args.
            TextbookOverlay_OnGotoNextPage(null, null);
        }

        private void TurnToPrePage()
        {
            // Reuses the overlay's previous-page handler, passing null for sender and event args.
            TextbookOverlay_OnGotoPrePage(null, null);
        }

        private void mTextbookOverlay_OnCopy()
        {
            try
            {
                var i = 0;
                // Clipboard writes are tried at most twice; if both fail, no toast is shown and
                // the failure is swallowed.
                while (i < 2)
                    try
                    {
                        // Clipboard.SetText throws when the text is null or empty or the clipboard
                        // is busy, which counts as a failed attempt.
                        System.Windows.Forms.Clipboard.SetText(ucReader.GetSelectedText());
                        ShowToastInfo(new ToastInfo { Content = "所选内容已复制到粘贴板", IconType = ToastMessageIconType.Success });
                        break;
                    }
                    catch (Exception)
                    {
                        i++;
                    }
            }
            catch
            {
            }

            // The hand tool is restored whether or not the copy succeeded.
            ucReader.SetCurTool("Hand Tool");
        }

        private void TextbookOverlay_OnDownload()
        {
            DownloadResourcesWindow.GetInstance().ShowTranslateWindow(this);
            // The download tab is checked after the window is shown.
            DownloadResourcesWindow.GetInstance().downloadrbtn.IsChecked = true;
        }

        private void TextbookOverlay_OnSwitchView()
        {
            ucReader.SetPDFFocus();
        }

        private void TextbookOverlay_PreviewMouseUp()
        {
            // A mouse-up on the overlay makes a hidden reader visible again.
            if (ucReader.Visibility != Visibility.Visible) ucReader.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     退出审核资源窗口
        /// </summary>
        private void CloseAuditResourcesWindow()
        {
            // A missing or already hidden window only clears the field; the field is not cleared
            // on the animated path below.
            if (mAuditResourcesWindow == null || !mAuditResourcesWindow.IsVisible)
            {
                mAuditResourcesWindow = null;
                return;
            }
            // The hide animation starts at once, and the actual Hide waits 500 ms on a background
            // task so the animation can play.
            mAuditResourcesWindow.HideStoryStart();
            TaskEx.Run(() =>
            {
                Thread.Sleep(500);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The field may have been cleared by another call during the delay.
                    if (mAuditResourcesWindow == null)
                    {
                        return;
                    }

                    try
                    {
                        // Owner is detached before hiding.
                        mAuditResourcesWindow.Owner = null;
                        mAuditResourcesWindow.Hide();
                        /* 多次触发隐藏，为避免未捕捉异常，捕获异常退出*/
                    }
                    catch
                    { }
                }));
            });
        }

        /// <summary>
        ///     清除已经导入的文件夹
        /// </summary>
        private void DeleteImportUnfinishedFiles()
        {
            // Does nothing when no import operation object exists.
            mPortBookOper?.DeleteImportFiles();
        }
    }
}
