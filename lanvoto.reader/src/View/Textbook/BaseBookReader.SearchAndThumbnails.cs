/*
 * Handles the reader window's text search, audit resource window, page overlay layout, zoom
 * thumbnail navigator and toolbar toggles for resources, hot zones, import and export. A search
 * runs on the thread pool: the finder walks the matches and queues each result onto the UI
 * dispatcher, and picking a result jumps the reader to it. The thumbnail navigator opens only
 * above a zoom threshold and refreshes through a serial ActionBlock queue that exports the current
 * view to a PNG. Each reader draw turns the visible region into page fractions for the thumbnail
 * rectangle, and dragging that rectangle moves the reader back. InitToolBar must run before the
 * hot zone and import handlers, because they use the BackgroundWorkers it creates. The shared
 * flags CommonParamter.Instance.ResSwitch and HotZoneSwitch link the resource and hot zone
 * toggles.
 */
using FoxitPDFSDKProLib;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.SelvaRa.View;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.Reader.Wrapper;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using ZenlaNix;
using lanvoto.models;
using lanvoto.reader.ViewModel;
using lanvoto.utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using lanvoto.reader.TextbookUtils;
using System.Xml.Serialization;
using SELMELIO.ZaldeNix;
using Point = System.Drawing.Point;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        #region 顶边覆盖条事件处理方法
        protected void TextbookOverlay_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Pointer movement over the overlay only stamps the current time as the latest user
            // interaction.
            mLastInteractiveTime = DateTime.Now;
        }
        #endregion

        #region 检索响应
        private void TextbookOverlay_OnTextSearch(object sender, System.EventArgs e)
        {
            // A book opened with limits ignores the search command, and no window is shown.
            if (OpenBookWithLimit)
            {
                return;
            }

            // SearchWindow is one shared instance, so each search request reconfigures the same
            // window.
            SearchWindow.SingleInstance().Owner = this;

            // Removing the handler before adding it keeps exactly one Closing subscription,
            // however many times search is opened.
            SearchWindow.SingleInstance().Closing -= BaseBookReader_Closing;
            SearchWindow.SingleInstance().Closing += BaseBookReader_Closing;

            // Docks the window on the right half of the reader: full height, half width, left edge
            // at half width. For example, a 1600×900 reader gives an 800×900 window at Left 800,
            // Top 0.
            SearchWindow.SingleInstance().Height = this.ActualHeight;
            SearchWindow.SingleInstance().Width = this.ActualWidth / 2;

            SearchWindow.SingleInstance().Left = this.ActualWidth / 2;
            SearchWindow.SingleInstance().Top = 0;

            SearchWindow.SingleInstance().Show();
            // Puts the cursor in the keyword box so the user can type at once.
            SearchWindow.SingleInstance().tb_keyword.Focus();
        }

        private void BaseBookReader_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive, so it can be reused. The overlay's
            // search window is collapsed instead of destroyed.
            e.Cancel = true;
            if (mTextbookOverlay.mSearchWindow.Visibility == Visibility.Visible)
            {
                mTextbookOverlay.mSearchWindow.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        private void BtnTextSearch_Navigate(PDFTextSearchResult vm)
        {
            try
            {
                if (OpenBookWithLimit)
                {
                    return;
                }

                // Saves the left page before the jump, so InternalOnPageIndexChanged runs only
                // when the jump turns the page. A match on the current spread skips it.
                int oldLeftPage = ucReader.CurLeftPage;
                ucReader.GoToSearchResult(vm.SearchResult);
                if (ucReader.CurLeftPage != oldLeftPage)
                {
                    InternalOnPageIndexChanged(true);
                }
            }
            catch (System.Exception ex)
            {
                // A failed jump is logged and not rethrown, so the search window stays usable.
                LogHelper.Instance.Error("PDF检索结果跳转页码失败。" + ex);
            }
        }

        private async void BtnTextSearch_ExecuteSearch(TextSearchViewModel vm)
        {
            // Runs the search on the thread pool with an empty path. ConfigureAwait(true) brings
            // control back to the UI context afterwards.
            await Task.Run(() =>
            {
                Internal_ExecuteSearch(vm , string.Empty);
            }).ConfigureAwait(true);
        }

        private void Internal_ExecuteSearch(TextSearchViewModel vm, string pdfPath)
        {
            // Runs off the UI thread, so every change to the view model's collections goes through
            // the Dispatcher.
            try
            {
                // Invoke is synchronous, so the list is cleared before any later BeginInvoke adds
                // are queued. HandledTextInput records the term these results belong to.
                Dispatcher.Invoke(new Action(() =>
                {
                    vm.SearchResultList.Clear();
                    vm.HandledTextInput = vm.TextInput;
                }));
                var locTextInput = vm.TextInput;

                // The book password comes from TextbookID and goes to the finder with the keyword.
                // Both boolean options are passed as false.
                EncryptorHelper encHelper = new EncryptorHelper();
                string strBookPwd = encHelper.GetTextBookPwd(this.TextbookID);
                var finder = ucReader.FindFileFirstEx(pdfPath, strBookPwd, locTextInput, false, false);
                // FindFileFirstEx returns the first match or null, and FindFileNext moves on until
                // it returns null. Each finder object is stored on its result, so navigation can
                // use it later.
                while (finder != null)
                {
                    var findStr = finder.GetFindString();
                    var pageIndex = finder.GetFindPageNum();
                    var searchresult = new PDFTextSearchResult();
                    // If no entry has this page index, FirstOrDefault gives the default pair. Its
                    // Value is then zero, which is below 1000 and so is shown as "0".
                    var dataResult = mDicIndexByPageNnum.Where(t => t.Key == pageIndex).FirstOrDefault();
                    searchresult.SearchResult = finder;
                    searchresult.Text = findStr;
                    searchresult.TextPageIndex = pageIndex;
                    // Values under 1000 are shown as numbers and 1000 or more as "-". For example,
                    // 57 gives "57" and 1003 gives "-".
                    if (dataResult.Value < 1000)
                    {
                        searchresult.TextPage = dataResult.Value.ToString();
                    }
                    else
                    {
                        searchresult.TextPage = "-";
                    }
                    // BeginInvoke queues the add without blocking the search. The dispatcher runs
                    // these calls in order, so ResultCount always matches the list as it grows.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        vm.SearchResultList.Add(searchresult);
                        vm.ResultCount = vm.SearchResultList.Count;
                    }));
                    finder = ucReader.FindFileNext();
                }
                // Queued after every add, so paging resets to page 1 only once all results are in
                // the list.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    vm.CurPageNum = 1;
                    vm.RefreshDisplayUserRes();
                }));
            }
            catch (Exception ex)
            {
                // On an exception the search stops and the error is logged. Results already queued
                // stay in the list.
                LogHelper.Instance.Error(ex);
            }
        }

        #region 工具栏
        /// <summary>
        /// 退出按钮处理
        /// </summary>
        protected virtual void TextbookOverlay_OnExit(object sender, System.EventArgs e)
        {
            // Event jx200016 is sent before closing, and jx200017 is sent in the finally block.
            // The second event goes out whether CloseBook succeeds or throws.
            try
            {
                //离开资源页
                SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
                {
                    ActionId = "jx200016",
                    Passive = this.TextbookID,
                    FromPos = mClassPath + ".TextbookOverlay_OnExit"
                });

                try
                {
                    CloseBook(true);
                }
                catch (Exception ex)
                {
                    // The rethrown exception reaches the outer catch and is logged, so no
                    // exception leaves this handler.
                    throw ex;
                }
                finally {
                    //离开资源页
                    SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
                    {
                        ActionId = "jx200017",
                        Passive = this.TextbookID,
                        FromPos = mClassPath + ".TextbookOverlay_OnExit"
                    });
                    
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("退出阅读页失败[imgBtnGoBack_Click]！" + ex);
            }
        }


        /// <summary>
        /// Toggles the audit window. It creates and shows the window when there is none or it was
        /// closed, shows it again when hidden, and otherwise animates it out and hides it.
        /// </summary>
        private void OpenAuditList()
        {
            // issingle holds the result of IsDoubleSheet(). When it is true, secondPage is looked
            // up for the page after the left one; otherwise secondPage is 0.
            bool issingle = ucReader.IsDoubleSheet();
            int baseLeftPage = ucReader.CurLeftPage;
            // A left page of 0 maps to 0 without a dictionary lookup.
            int firstPage = (baseLeftPage == 0) ? 0 : DicIndexByPageNum[baseLeftPage];
            int secondPage = (issingle) ? DicIndexByPageNum[baseLeftPage + 1] : 0;

            int borderPageRightPos_X = 0;
            int borderPageRightPos_Y = 0;
            // Converts the page origin (0,0) of the current left page to client coordinates, then
            // to a screen point.
            ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(0, 0), ref borderPageRightPos_X, ref borderPageRightPos_Y);
            Point readerwinPos;

            var matrix = VisualHelper.GetTransformToDevice(this);
            readerwinPos = ucReader.PointToScreen(new Point(borderPageRightPos_X, borderPageRightPos_Y));
            // M11 is the horizontal device scale, so dividing by it turns pixels into
            // device-independent units. For example, ActualWidth 1920, screen X 1200 and M11 1.5
            // give 1920 − 800 − 66.7 = 1253.3.
            double auditWindowLeft = this.ActualWidth - readerwinPos.X / matrix.M11 - 100 / matrix.M11;

            // A closed WPF window cannot be shown again, so a closed window is replaced by a new
            // one.
            if (this.mAuditResourcesWindow == null || this.mAuditResourcesWindow.IsClosed)
            {
                this.mAuditResourcesWindow = new AuditResourcesWindow(this.TextbookID, firstPage, secondPage, issingle);
                // Clicks in the audit window call AuditGotoPage with a page number and resource.
                this.mAuditResourcesWindow.GotoPagePos = new Action<int, NgRes>(AuditGotoPage);
                if (!this.mAuditResourcesWindow.IsVisible)
                {
                    this.mAuditResourcesWindow.Visibility = Visibility.Visible;
                }
                this.mAuditResourcesWindow.Owner = this;
                mAuditResourcesWindow?.AutoSetAuditWindowPos(this.TextbookID, firstPage, secondPage, issingle, auditWindowLeft, this.ActualHeight, this.ActualWidth);
                this.mAuditResourcesWindow.Show();
                // Setting WindowState to Normal after Show restores the window if it was
                // minimized.
                this.mAuditResourcesWindow.WindowState = WindowState.Normal;
            }
            else
            {
                // Hidden but still alive. Owner and the callback are set again because the hide
                // path below clears Owner.
                if (this.mAuditResourcesWindow.Visibility != Visibility.Visible)
                {
                    this.mAuditResourcesWindow.Visibility = Visibility.Visible;
                    this.mAuditResourcesWindow.Owner = this;
                    this.mAuditResourcesWindow.GotoPagePos = new Action<int, NgRes>(AuditGotoPage);
                    mAuditResourcesWindow?.AutoSetAuditWindowPos(this.TextbookID, firstPage, secondPage, issingle, auditWindowLeft, this.ActualHeight, this.ActualWidth);
                    this.mAuditResourcesWindow.Show();
                    this.mAuditResourcesWindow.WindowState = WindowState.Normal;
                }
                else
                {
                    // Deferred to the dispatcher, so the state is checked again when it runs. A
                    // window that is gone or already invisible only has its field cleared.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (this.mAuditResourcesWindow == null || !this.mAuditResourcesWindow.IsVisible)
                        {
                            this.mAuditResourcesWindow = null;
                            return;
                        }
                        // HideStoryStart begins the hide animation. The real Hide follows 500 ms
                        // later on the UI thread, and any exception from it is swallowed.
                        this.mAuditResourcesWindow?.HideStoryStart();
                        TaskEx.Run(() =>
                        {
                            System.Threading.Thread.Sleep(500);
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (this.mAuditResourcesWindow == null) return;
                                try
                                {
                                    // Owner is cleared before hiding; the show path above sets it
                                    // again.
                                    this.mAuditResourcesWindow.Owner = null;
                                    this.mAuditResourcesWindow.Hide();
                                }
                                catch { }
                            }));
                        });

                    }));
                }
            }
        }
        #endregion

        private void AuditGotoPage(int pageNum, NgRes ngRes)
        {
            // The temporary annotation is removed, and the page and resource pair is stored before
            // navigation, so both are in place when GotoPageByPageNum runs.
            DeleteTempAnnot();
            auditNGResInfo = new Tuple<int, NgRes>(pageNum, ngRes);
            GotoPageByPageNum(pageNum);
        }

        /// <summary>
        /// 重置显示控件
        /// </summary>
        internal void ResetPageControl()
        {
            // A zero default scale skips the layout, which also keeps the scale division below
            // from dividing by zero.
            if (defaultSacle == 0) return;

            // The layout is queued on the dispatcher, so it runs on the UI thread after the
            // current draw.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //将数据上下文绑定教材阅读视图和资源控制视图
                this.mTextbookOverlay.root.DataContext = this.mTextBookReaderVM;

                #region Overlay控件排布处理
                int singlesheet_tb_x = 0;
                int singlesheet_tb_y = 0;
                int singlesheet_br_x = 0;
                int singlesheet_br_y = 0;
                // The left edge of the left page is sampled at page y = SinglePageHeight and at y
                // = 0. Each point is converted to client coordinates and then to a screen point.
                ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(0, ucReader.SinglePageHeight), ref singlesheet_tb_x, ref singlesheet_tb_y);
                Point pt_singlesheet_tb = ucReader.PointToScreen(new Point(singlesheet_tb_x, singlesheet_tb_y));

                ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(0, 0), ref singlesheet_br_x, ref singlesheet_br_y);
                Point pt_singlesheet_br = ucReader.PointToScreen(new Point(singlesheet_br_x, singlesheet_br_y));

                int doublesheet_rightpage_tb_x = 0;
                int doublesheet_rightpage_tb_y = 0;
                int doublesheet_rightpage_br_x = 0;
                int doublesheet_rightpage_br_y = 0;

                bool is_double_sheet = ucReader.IsDoubleSheet();
                mTextBookReaderVM.IsDoubleSheet = is_double_sheet;
                int leftpage_num = ucReader.CurLeftPage;
                mTextBookReaderVM.LeftPageIndex = leftpage_num;
                // TotalCount is the number of entries in DicIndexByPageNum.
                mTextBookReaderVM.TotalCount = this.DicIndexByPageNum.Count;
                Point pt_rightpage_tb;
                Point pt_rightpage_br;
                // For a double sheet the right edge lies at x = SinglePageWidth × 2, across both
                // pages, and the right index is left + 1. For a single sheet it lies at x =
                // SinglePageWidth and the right index is 0.
                if (is_double_sheet)
                {
                    mTextBookReaderVM.RightPageIndex = leftpage_num + 1;
                    ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(ucReader.SinglePageWidth * 2, ucReader.SinglePageHeight), ref doublesheet_rightpage_tb_x, ref doublesheet_rightpage_tb_y);
                    pt_rightpage_tb = ucReader.PointToScreen(new Point(doublesheet_rightpage_tb_x, doublesheet_rightpage_tb_y));
                    ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(ucReader.SinglePageWidth * 2, 0), ref doublesheet_rightpage_br_x, ref doublesheet_rightpage_br_y);
                    pt_rightpage_br = ucReader.PointToScreen(new Point(doublesheet_rightpage_br_x, doublesheet_rightpage_br_y));
                }
                else
                {
                    mTextBookReaderVM.RightPageIndex = 0;
                    ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(ucReader.SinglePageWidth, ucReader.SinglePageHeight), ref doublesheet_rightpage_tb_x, ref doublesheet_rightpage_tb_y);
                    pt_rightpage_tb = ucReader.PointToScreen(new Point(doublesheet_rightpage_tb_x, doublesheet_rightpage_tb_y));
                    ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new Point(ucReader.SinglePageWidth, 0), ref doublesheet_rightpage_br_x, ref doublesheet_rightpage_br_y);
                    pt_rightpage_br = ucReader.PointToScreen(new Point(doublesheet_rightpage_br_x, doublesheet_rightpage_br_y));
                }

                // Scale is the ratio of the current scale to the default one; for example, 200 and
                // 100 give 2.
                double scale = this.currentSacle / defaultSacle;
                this.mTextbookOverlay.ResetPageControl(
                    new System.Windows.Point(pt_singlesheet_tb.X, pt_singlesheet_tb.Y),
                    new System.Windows.Point(pt_singlesheet_br.X, pt_singlesheet_br.Y),
                    new System.Windows.Point(pt_rightpage_tb.X, pt_rightpage_tb.Y),
                    new System.Windows.Point(pt_rightpage_br.X, pt_rightpage_br.Y), scale,
                    is_double_sheet);
                #endregion
            }));
        }


        protected virtual void PdfSDK_OnReaderDraw(object sender, FoxitDrawEventArgs e)
        {
            // Every reader draw first redoes the overlay layout. The rest only runs while the
            // thumbnail window exists.
            ResetPageControl();
            if (this.mBookThumbWin == null)
            {
                return;
            }
            int PageHeight = e.ActualPageHeight;
            int PageWidth = e.ActualPageWidth;
            // Clamps the visible region to the page: Left and Bottom at least 0, Right at most the
            // width, Top at most the height.
            if (e.Left < 0)
            {
                e.Left = 0;
            }
            if (e.Bottom < 0)
            {
                e.Bottom = 0;
            }

            if (e.Right > PageWidth)
            {
                e.Right = PageWidth;
            }
            if (e.Top > PageHeight)
            {
                e.Top = PageHeight;
            }
            RectangleF thumbRect = new RectangleF();
            thumbRect.X = e.Left;
            // Page y grows upward, so the thumbnail's top is PageHeight − Top. Dividing by the
            // page size gives fractions. For example, in a 1000×800 page, L=200, R=700, B=100,
            // T=500 give X 0.2, Y 0.375, W 0.5, H 0.5.
            thumbRect.Y = PageHeight - e.Top;
            thumbRect.Width = e.Right - e.Left;
            thumbRect.Height = e.Top - e.Bottom;
            thumbRect.X /= PageWidth;
            thumbRect.Y /= PageHeight;
            thumbRect.Width /= PageWidth;
            thumbRect.Height /= PageHeight;
            // MoveRect is posted to the thumbnail window's own dispatcher.
            this.mBookThumbWin.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.mBookThumbWin.MoveRect(thumbRect);
            }));
        }

        #region 小窗口控制
        private void OpenBookThumbWin()
        {
            int ZoomLevel = ucReader.GetZoomLevel();
            // The navigator shows only when zoom is more than 10 above InitZoomLevel. For example,
            // with InitZoomLevel 100, zoom 110 closes it and 111 opens it.
            if (ZoomLevel <= InitZoomLevel + 10)
            {
                CloseBookThumbWin();
                return;
            }
            // An existing window is kept as it is; only the first call above the threshold creates
            // one.
            if (this.mBookThumbWin != null)
            {
                return;
            }
            this.mBookThumbWin = new TextbookThumb();
            this.mBookThumbWin.PlacementTarget = mTextbookOverlay.ThumbWinPlaceTarget;
            this.AttatchBookThumbWinEvent();
            mBookThumbWin.Show();
            this.mBookThumbWin.Owner = this;
            // With default options, ActionBlock runs one message at a time, so thumbnail exports
            // never overlap. The first refresh is queued right away.
            mUpdateBookThumbQueue = new ActionBlock<object>(new Action<object>(ConsumeUpdateBookThumbQueue));
            UpdateBookThumbWinAsync();
        }

        private void CloseBookThumbWin()
        {
            // Closing the window raises Closing, whose handler detaches the events and clears the
            // field.
            this.mBookThumbWin?.Close();
        }

        private void UpdateBookThumbWin()
        {
            if (this.mBookThumbWin == null)
            {
                return;
            }
            // If the export fails, tmpfilepath stays empty. The File.Exists check then returns
            // early.
            String tmpfilepath = string.Empty;
            try
            {
                string root = LantevanPathHelper.GetTempFolderPath();
                if (!System.IO.Directory.Exists(root))
                {
                    System.IO.Directory.CreateDirectory(root);
                }
                // Exports the current view at 0.5 scale into the temp folder, creating the folder
                // first if it does not exist.
                tmpfilepath = ucReader.ExportCurViewToPng(root, 0.5f);
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance.Error(string.Format("图片导出失败.[Reason:{0}]", ex));
            }
            try
            {
                if (!System.IO.File.Exists(tmpfilepath))
                {
                    return;
                }
                // Invoke is synchronous, so the thumbnail has loaded the image before the file is
                // deleted below.
                this.mBookThumbWin?.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        this.mBookThumbWin?.UpdateThumbImg(tmpfilepath);
                    }
                    catch { }
                }));
                System.IO.File.Delete(tmpfilepath);
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance.Error(string.Format("小窗口中的图片更新失败.[Reason:{0}]", ex));
                // A failure here returns before the draw request, so the rectangle is not
                // refreshed.
                return;
            }
            // Requests a reader draw, so the thumbnail rectangle is positioned again for the new
            // image.
            ucReader.PerfReaderDraw();
        }

        private void ConsumeUpdateBookThumbQueue(object o)
        {
            // The message content is ignored; each posted item causes one full refresh.
            UpdateBookThumbWin();
        }

        protected void UpdateBookThumbWinAsync()
        {
            // Before OpenBookThumbWin creates the queue this does nothing. The posted value is
            // only a signal.
            mUpdateBookThumbQueue?.Post("");
        }

        private void MBookThumbWin_Closing(object sender, CancelEventArgs e)
        {
            // Detaches the handlers and clears the field, so a later OpenBookThumbWin builds a
            // fresh window.
            this.DeAttatchBookThumbWinEvent();
            this.mBookThumbWin = null;
        }

        private void AttatchBookThumbWinEvent()
        {
            if (this.mBookThumbWin == null)
            {
                return;
            }
            // Detaching first keeps each handler attached once, even if this is called twice.
            this.DeAttatchBookThumbWinEvent();
            this.mBookThumbWin.Closing += MBookThumbWin_Closing;
            this.mBookThumbWin.OnRectMoveStart += MBookThumbWin_OnRectMoveStart;
            this.mBookThumbWin.OnRectMoving += MBookThumbWin_OnRectMoving;
            this.mBookThumbWin.OnRectMoveEnd += MBookThumbWin_OnRectMoveEnd;
            this.mBookThumbWin.OnRestoreClick += MBookThumbWin_OnRestoreClick;
        }

        private void DeAttatchBookThumbWinEvent()
        {
            if (this.mBookThumbWin == null)
            {
                return;
            }
            this.mBookThumbWin.Closing -= MBookThumbWin_Closing;
            this.mBookThumbWin.OnRectMoveStart -= MBookThumbWin_OnRectMoveStart;
            this.mBookThumbWin.OnRectMoving -= MBookThumbWin_OnRectMoving;
            this.mBookThumbWin.OnRectMoveEnd -= MBookThumbWin_OnRectMoveEnd;
            this.mBookThumbWin.OnRestoreClick -= MBookThumbWin_OnRestoreClick;
        }

        private void MBookThumbWin_OnRectMoveStart(object sender, RectMoveEventArgs e)
        {
            // Stops reacting to reader draws while the user drags, so draws caused by GoToPagePos
            // do not call MoveRect on the rectangle being dragged.
            ucReader.OnReaderDraw -= PdfSDK_OnReaderDraw;
        }

        private void MBookThumbWin_OnRectMoving(object sender, RectMoveEventArgs e)
        {
            try
            {
                int leftpage_num = ucReader.CurLeftPage;
                int eachpageheight = ucReader.SinglePageHeight;
                int eachpagewidth = ucReader.SinglePageWidth;
                int showpageindex = 0;
                // The fraction is turned into a page position: y is the Top fraction times the
                // page height.
                float y = e.ThumbRect.Top * eachpageheight;
                float x = 0;
                if (ucReader.IsDoubleSheet())
                {
                    // In double-sheet view the thumbnail spans two pages. X above 0.5 maps to the
                    // right page. For example, with width 600, X=0.75 gives the right page at
                    // x=300, and X=0.25 gives the left page at x=300.
                    if (e.ThumbRect.X > 0.5f)
                    {
                        x = (e.ThumbRect.X - 0.5f) * eachpagewidth * 2;
                        showpageindex = leftpage_num + 1;
                    }
                    else
                    {
                        x = (e.ThumbRect.X) * eachpagewidth * 2;
                        showpageindex = leftpage_num;
                    }
                }
                else
                {
                    x = (e.ThumbRect.X) * eachpagewidth;
                    showpageindex = leftpage_num;
                }
                ucReader.GoToPagePos(showpageindex, x, y);
            }
            catch { }
        }

        private void MBookThumbWin_OnRectMoveEnd(object sender, RectMoveEventArgs e)
        {
            // Remove then add restores exactly one draw subscription. The forced draw then syncs
            // the rectangle to the final view.
            ucReader.OnReaderDraw -= PdfSDK_OnReaderDraw;
            ucReader.OnReaderDraw += PdfSDK_OnReaderDraw;
            ucReader.PerfReaderDraw();
        }

        private void MBookThumbWin_OnRestoreClick(object sender, System.EventArgs e)
        {
            // After the automatic zoom, that zoom becomes InitZoomLevel, which moves the threshold
            // OpenBookThumbWin checks.
            ucReader.ZoomAuto();
            InitZoomLevel = ucReader.GetZoomLevel();
        }

        public void SetRectSelection(double new_x, double new_y, double new_width, double new_height)
        {
            // Does nothing when no thumbnail window is open.
            this.mBookThumbWin?.SetRectSelection(new_x, new_y, new_width, new_height);
        }
        #endregion

        #region 工具栏事件
        private void InitToolBar()
        {
            // Creates the workers used by the hot zone toggle, book sync and import handlers;
            // those handlers need them to exist. Only the import worker supports cancellation.
            mHotZoneSwitch = new BackgroundWorker();
            mHotZoneSwitch.DoWork += MHotZoneSwitch_DoWork;
            mHotZoneSwitch.RunWorkerCompleted += MHotZoneSwitch_RunWorkerCompleted;

            mSysncBookWorker = new BackgroundWorker();
            mSysncBookWorker.DoWork += MSysncBookWorker_DoWork;
            mSysncBookWorker.RunWorkerCompleted += MSysncBookWorker_RunWorkerCompleted;
            mImportResWorker = new BackgroundWorker();
            mImportResWorker.WorkerSupportsCancellation = true;
            mImportResWorker.DoWork += MImportResWorker_DoWork;
            mImportResWorker.RunWorkerCompleted += MImportResWorker_RunWorkerCompleted;
        }

        protected virtual void Textbook_OnShowOrHideAnnots()
        {
            try
            {
                // Switches to the hand tool, flips the shared resource flag and applies the new
                // state.
                ucReader.SetHandTool();
                CommonParamter.Instance.ResSwitch = !CommonParamter.Instance.ResSwitch;
                mTextbookHelper.ShowOrHideAnnots(CommonParamter.Instance.ResSwitch);
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance.Error("阅读页资源开关处理失败[Textbook_OnShowOrHideAnnots]！" + ex);
            }
        }

        protected void Textbook_OnShowOrHideHotZone(object sender, EventArgs e)
        {
            try
            {
                // RunWorkerAsync throws while the worker is busy, so a second toggle is refused
                // with a toast.
                if (mHotZoneSwitch.IsBusy)
                {
                    ShowToastInfo(new ToastInfo
                    {
                        Content = "热区开关处理中，请稍后再试！",
                        IconType = ToastMessageIconType.Caution
                    });
                    return;
                }
               
                //设置为手型工具
                ucReader.SetHandTool();
                // Hot zones can only be toggled while the resource switch is on.
                if (!CommonParamter.Instance.ResSwitch)
                {
                    ShowToastInfo(new ToastInfo
                    {
                        Content = "请先打开资源开关，再尝试操作！",
                        IconType = ToastMessageIconType.Caution
                    });
                    return;
                }
                // The flag flips now, and event jx200018 or jx200020 records the request. The
                // worker later applies it and sends jx200019 or jx200021.
                CommonParamter.Instance.HotZoneSwitch = !CommonParamter.Instance.HotZoneSwitch;
                string strActionId = string.Empty;
                if (CommonParamter.Instance.HotZoneSwitch)
                {
                    //打开热区
                    strActionId = "jx200018";
                }
                else
                {
                    //关闭热区
                    strActionId = "jx200020";
                }
                SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
                {
                    ActionId = strActionId,
                    Passive = this.TextbookID,
                    FromPos = mClassPath + ".Textbook_OnShowOrHideHotZone"
                });
                this.mHotZoneSwitch.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("阅读内页热区开关处理失败[Textbook_OnShowOrHideHotZone]！" + ex);
            }
        }

        void MHotZoneSwitch_DoWork(object sender, DoWorkEventArgs e)
        {
            // On the Lantevan branch with an invalid token, the flag is flipped back, undoing the
            // toggle, and nothing is applied.
            if (SELMELIO.ZaldeNix.SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.Lantevan)
            {
                if (SELMELIO.ZaldeNix.SdkConstants.IsTokenInvalid)
                {
                    ShowToastInfo(new ToastInfo
                    {
                        Content = "登录已过期或在其它设备登录，请重新登录。",
                        IconType = ToastMessageIconType.Caution
                    });
                    CommonParamter.Instance.HotZoneSwitch = !CommonParamter.Instance.HotZoneSwitch;
                    return;
                }
            }
            mTextbookHelper.SetCurViewHotZoneSwitch(CommonParamter.Instance.HotZoneSwitch);
            string strActionId = string.Empty;
            if (CommonParamter.Instance.HotZoneSwitch)
            {
                //打开热区
                strActionId = "jx200019";
            }
            else
            {
                //关闭热区
                strActionId = "jx200021";
            }
            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
            {
                ActionId = strActionId,
                Passive = this.TextbookID,
                FromPos = mClassPath + ".MHotZoneSwitch_DoWork"
            });
        }

        void MHotZoneSwitch_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives here as e.Error and is only logged.
            if (e.Error != null)
            {
                LogHelper.Instance.Error("资源开关处理失败！" + e.Error);
            }
        }
        protected void Textbook_OnExportBookRes()
        {
            try
            {
                // Without a textbook ID there is nothing to export. The finally block still resets
                // the exchange type.
                if (string.IsNullOrEmpty(this.TextbookID))
                {
                    return;
                }
                ExportChapterUserReses window = new ExportChapterUserReses()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ExportFDFByIndexCallBack = new ExportFDFByIndex(mTextbookHelper.ExportFdf),
                    DownnloadUserResCallBack = new DownnloadUserRes(UserResourceDownload),
                    IsOnLine = this.IsOnline,
                    Owner = this
                };
                window.GetTextBookInfo(TextbookID, DicPageNumByIndex);
                // The dialog is modal. After it closes, mouse capture correction is queued on the
                // dispatcher.
                window.ShowDialog();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    VisualHelper.CorrectMouseCapture(this);
                }));
                return;
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance.Error("资源导出失败！[TextBookToolBar_OnExportBookRes]" + ex);
            }
            finally
            {
                // Resets DataExChangeType to (ExChangeEnum)(-1) on every exit, including the early
                // return.
                CommonParamter.Instance.DataExChangeType = (ExChangeEnum)(-1);
            }
        }

        protected void Textbook_OnImportBookRes()
        {
            try
            {
                // A busy worker would throw on RunWorkerAsync, so the user is told an import is
                // already running.
                if (mImportResWorker.IsBusy)
                {
                    CustomMessageBox.Info("正在导入备授课数据", "确定", string.Empty, this, WindowStartupLocation.CenterOwner);
                    return;
                }
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Filter = "备课数据包|*.dzip";
                dialog.Multiselect = false;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // The worker starts before the progress dialog opens. ShowDialog blocks until the
                // dialog closes, and the import reports progress through SetImportProgressValue.
                mImportResWorker.RunWorkerAsync(dialog.FileName);
                mPrgBox = new ProgressBox { Owner = this };
                mPrgBox.CancelEvent += CancelExport;
                mPrgBox.Title = "正在导入：" + dialog.SafeFileName;
                mPrgBox.ShowDialog();
                return;
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance.Error("资源导入失败！[ImgBtnInput_Click]" + ex);
            }
            finally
            {
                // Runs after the progress dialog closes, resetting the exchange type as the export
                // does.
                CommonParamter.Instance.DataExChangeType = (ExChangeEnum)(-1);
            }
        }

        void MImportResWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string zipFilePath = e.Argument as string;
            // A missing file sets a failure message as the worker's Result and skips the import.
            if (!File.Exists(zipFilePath))
            {
                e.Result = "导入备课数据失败！";
                return;
            }
            // Event jx200039 is sent before the import starts.
            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
            {
                ActionId = "jx200039",
                Passive = this.TextbookID,
                FromPos = mClassPath + ".MImportResWorker_DoWork"
            });
            // The manager gets this worker's event args and callbacks for progress, FDF import,
            // questions and adding user resources. ImportBookUserRes then runs on this background
            // thread.
            mPortBookOper = new ImportUserResesManager();
            mPortBookOper.DoWorkerArg = e;
            mPortBookOper.SetProcessValueCallBack = SetImportProgressValue;
            mPortBookOper.ImportFDFCallBack = mTextbookHelper.ImportFdf;
            mPortBookOper.ShowQuestionMessgaeCallBack = ShowQuestionMessage;
            mPortBookOper.AddUserResCallBack = AddUserResAnnot;
            mPortBookOper.SetUserResLocalInfoCallBack = SetUserResLocalInfo;
            mPortBookOper.ImportBookUserRes(zipFilePath, TextbookID, CommonParamter.Instance.LoginUserId);
        }
        #endregion
    }
}
