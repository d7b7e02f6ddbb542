/*
 * Handles closing a textbook, the reader window's lifecycle and message hooks, placement of image
 * annotations, an automated resource test and the simulated page-flip control. CloseBook saves
 * annotations and history, resets shared CommonParamter state and closes owned windows through
 * CloseAllWin, and its finally block always hides the reader and raises OnCloseBook. Messages
 * reach the reader in two ways: through a WndProc hook added on load, and through WndProcHelper's
 * copy-data callback, which SwitchMessages dispatches by function name. GetAnnotPosition,
 * CheckIsOverlap and CheckPageRange search together for a free, in-page rectangle for an image
 * annotation. AutoTest runs a timed loop of page changes and resource openings scheduled through
 * DelayExecuteOnUI, while ShowFlipPageControl, ShowReader and WhenMouseOutofCorner share the
 * isProcessingFlipPage flag so only one flip runs at a time.
 */
using Newtonsoft.Json;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.DataAnalytics.Tracker;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.OsInfo;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Reader;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.View.UserControls;
using System;
using System.Threading;
using System.Timers;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using SELMELIO.WinAPI;
using System.Windows.Interop;
using lanvoto.utility;
using lanvoto.utility.Common;
using lanvoto.reader.Common;
using System.Linq;
using System.Windows.Automation;
using SELMELIO.Threading;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        #region 关闭教材
        /// <summary>
        /// Closes the current book under closeBookObject, so concurrent calls run one at a time;
        /// bCloseInnerWin is only recorded in the tracker event here. Even when no book is open,
        /// the early return still runs the finally block. In every case the reader is therefore
        /// hidden, the owner is made visible again and OnCloseBook fires. A failure in the main
        /// body is logged, and the same cleanup still happens.
        /// </summary>
        public virtual void CloseBook(bool bCloseInnerWin = true)
        {
            lock (closeBookObject)
            {
                try
                {
                    if (string.IsNullOrEmpty(TextbookID))
                    {
                        return;
                    }
                    // Cleared first so a flip in progress cannot leave the guard set;
                    // ShowFlipPageControl ignores requests while it is true.
                    isProcessingFlipPage = false;
                    mHideToolBarTask?.Stop();
                    mTextbookCore.pdfPagingControl.Visibility = Visibility.Collapsed;
                    // The search window is a shared singleton, so it is detached from its owner
                    // and hidden rather than closed.
                    SearchWindow.SingleInstance().Owner = null;
                    SearchWindow.SingleInstance().Visibility = Visibility.Hidden;
                    mTextbookOverlay.ClearSearchWindowData();
                    TrackerManager.Tracker.OnEvent(new EventActivity()
                    {
                        ActionId = "jx200184",
                        Passive = TextbookID,
                        FromPos = string.Concat(mClassPath, ".CloseBook"),
                        Params = string.Format($"是否关闭阅读内页窗体:{bCloseInnerWin}")
                    });
                    TrackerManager.Tracker.NotifySync();
                    mBookResHelper.CloseResWindow(true);
                    // Annotation export and history saving run before ClosePdfFile and before
                    // TextbookID is cleared, so they still have the open document and its id.
                    ExportAnnotInfo(CommonParamter.Instance.LoginUserId);
                    SaveUserOperationHistory();
                    mInitPageNum = -1;
                    ucReader.SetHandTool();
                    CommonParamter.Instance.CurrentUserId = CommonParamter.Instance.LoginUserId;
                    ucReader.ClosePdfFile();
                    // The id is copied to a local because TextbookID is cleared a few lines below,
                    // possibly before the background thread runs; the thread must report the book
                    // that was actually closed.
                    var bookid = TextbookID;
                    ThreadEx.Run(new ThreadStart(() =>
                    {
                        // Journals skip the statistics close call.
                        if (!IsJournal)
                        {
                            DataStatistic?.CloseBook(bookid);
                        }
                    }));
                    // Once TextbookID is empty, later CloseBook and Textbook_Closing calls treat
                    // the reader as having no book.
                    TextbookID = string.Empty;
                    TextbookName = string.Empty;
                    CommonParamter.Instance.IsSeeMyBook = true;
                    CommonParamter.Instance.HotZoneSwitch = false;
                    // Owned windows are closed only after the book state and shared flags above
                    // have been reset.
                    CloseAllWin();
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("关闭教材失败！[CloseBook]。" + ex);
                }
                finally
                {
                    isBookOpened = false;
                    CommonParamter.Instance.IsHiddenBookOperator = false;
                    if (ucReader.Visibility != Visibility.Collapsed)
                    {
                        ucReader.Visibility = Visibility.Collapsed;
                    }
                    // The owner window is shown again through the callback, if one is set.
                    SetOwnerVisibilityCallBack?.Invoke(Visibility.Visible);
                    HideBookWin();
                    OnCloseBook?.Invoke(null, null);
                }
            }
        }

        /// <summary>
        /// Closes child windows in three passes: first those owned by the mask window singleton,
        /// then those owned by the overlay, then any application window owned by this reader. The
        /// overlay and mask windows themselves are not closed here. Each window is handled in its
        /// own try block, so a failure is logged and the remaining windows are still closed.
        /// </summary>
        private void CloseAllWin()
        {
            //关闭资源窗口和答案窗口
            foreach (Window win in TextbookMaskWindow.SingleInstance().OwnedWindows)
            {
                try
                {
                    try
                    {
                        // Setting DialogResult closes a window shown with ShowDialog. For a window
                        // shown modelessly, WPF throws InvalidOperationException, which is ignored
                        // so that Close below handles it.
                        win.DialogResult = false;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    win?.Close();
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("关闭阅读内页所有窗口失败。" + ex);
                }

            }
            // Same handling as the first pass, applied to windows owned by the overlay.
            foreach (Window win in this.mTextbookOverlay.OwnedWindows)
            {
                try
                {
                    try
                    {
                        win.DialogResult = false;
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    win?.Close();
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("关闭阅读内页所有窗口失败。" + ex);
                }
            }

            //关掉所有拥有应用程序的窗口
            foreach (Window window in Application.Current.Windows)
            {
                // Only windows whose Owner is this reader are touched; other application windows
                // stay open.
                if (window != null && window.Owner == this)
                {
                    if (!(window is TextbookOverlay) && !(window is TextbookMaskWindow))
                    {
                        try
                        {
                            window?.Close();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.Error("关闭阅读内页所有窗口失败。" + ex);
                        }
                    }
                }

            }
        }
        #endregion

        #region  阅读内页核心操作
        /// <summary>
        /// Reports the book as open while it is loaded, and also while mOpenTextBook is still busy
        /// opening one, so callers treat a book that is being opened as open.
        /// </summary>
        public bool BookIsOpen()
        {
            if (isBookOpened)
            {
                return true;
            }
            else
            {
                if (mOpenTextBook.IsBusy)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the PDF SDK once per reader by resetting it and then calling InitPdfSDK(false).
        /// The flag is set only after both calls succeed, so a failed load is logged and retried on
        /// the next call.
        /// </summary>
        protected void EnsurePdfSDKLoaded()
        {
            try
            {
                if (mIsPdfSdkLoaded)
                {
                    return;
                }
                ucReader.ResetPdfSDK();
                ucReader.InitPdfSDK(false);
                mIsPdfSdkLoaded = true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("初始化阅读器失败！" + ex);
            }
        }

        public bool IsDoubleSheet()
        {
            return ucReader.IsDoubleSheet();
        }
        #endregion

        #region Window Oper
        /// <summary>
        /// Runs once the native handle exists. It adds WndProc as a message hook, registers the
        /// voice-test close message by name so WndProc can compare against the returned id, and
        /// creates the note window.
        /// </summary>
        protected virtual void Textbook_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);

            // RegisterWindowMessage returns the same id to every caller that registers the same
            // string, which lets a separate window or process send this message to the reader.
            mMsgVoiceTestCloseInt = WindowsMessageHelper.RegisterWindowMessage(mMsgVoiceTestClose);
            noteWin = new NoteNormalWindow();
            noteWin.InitNote();
            noteWin.IsVisibleChanged += NoteWin_IsVisibleChanged;
        }

        /// <summary>
        /// If a book is open, the close is cancelled; the reader instead leaves the book through
        /// TextbookOverlay_OnExit and PdfSDK_OnDbClick, and WPF tablet support is then turned off.
        /// With no book open, the return leaves the whole method: the window closes and the tablet
        /// step is skipped.
        /// </summary>
        protected virtual void Textbook_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //window关闭时触发，是最终关闭
            try
            {
                if (string.IsNullOrEmpty(TextbookID))
                {
                    return;
                }
                e.Cancel = true;
                TextbookOverlay_OnExit(null, null);
                PdfSDK_OnDbClick(null, null);

            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"教材关闭时，发生错误![Reason:{ex}]");
            }
            try
            {
                // win7Helper is normally created in Window_SourceInitialized; it is created here
                // if that step did not run or failed.
                if (win7Helper == null)
                {
                    win7Helper = new Win7Helper(this);
                }
                win7Helper.SetEnableWPFTabletSupportOrNo(false);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Enables WPF tablet support as soon as the native window exists. The handler is removed
        /// before it is added, so repeated initialization leaves exactly one subscription.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                win7Helper = new Win7Helper(this);
                win7Helper.SetEnableWPFTabletSupportOrNo(true);
                WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;
                WndProcHelper.Instance.OnMessageReceived += Instance_OnMessageReceived;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Marks message 0x14 as handled so WPF skips further processing of it, and clears voice
        /// resources when the registered voice-test close message arrives. Every other message
        /// passes through unhandled.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x14)
            {
                handled = true;
            }
            else if (msg == mMsgVoiceTestCloseInt)
            {
                ClearVoiceRes();
            }
            return hwnd;
        }

        /// <summary>
        /// Message 0x004A carries a CopyDataStruct pointed to by LParam; its lpData string is
        /// unpacked and dispatched as a command.
        /// </summary>
        private void Instance_OnMessageReceived(object sender, WinMessageArgs e)
        {
            if (e.Message.Msg == 0x004A)
            {
                var cds = (WinApi.CopyDataStruct)System.Runtime.InteropServices.Marshal.PtrToStructure(e.Message.LParam, typeof(WinApi.CopyDataStruct));
                string msg = cds.lpData;
                SwitchMessages(msg);
            }
        }

        /// <summary>
        /// Splits the command text on mSepFunc, and the first part is the function name. Only
        /// "OpenCharacter" is acted on; it takes the whole text after the first separator as the
        /// id. For example, "OpenCharacter" followed by mSepFunc and "abc" opens card "abc". Any
        /// other name is ignored.
        /// </summary>
        private void SwitchMessages(string msg)
        {
            string[] a = { mSepFunc };
            string[] b = { mSepParam };
            var strArr = msg.Split(a, StringSplitOptions.None);
            string funcName = strArr[0];
            if (strArr.Length > 1)
            {
                var paras = strArr[1].Split(b, StringSplitOptions.None);
            }
            if (funcName == "OpenCharacter")
            {
                string desID = strArr[1];
                Instance.OpenNQCharacterCard(desID);
            }
        }

        /// <summary>
        /// Finds a free spot on a page for an annotation rectangle in page coordinates, where Top
        /// is greater than Bottom. If the original box overlaps no image annotation, it is returned
        /// unchanged. Otherwise candidates next to the blocking box are tried in order (right, past
        /// its Top, left, past its Bottom); each is shifted one unit beyond the blocker and must
        /// fit the page and be free. annotIdnex excludes the annotation being moved from overlap
        /// checks.
        /// </summary>
        private Tuple<bool, PdfAnnotPoint> GetAnnotPosition(float left, float top, float right, float bottom, int nPageIndex, int annotIdnex = -1, List<PdfAnnotPoint> lstCurPageAllPoint = null)
        {
            PdfAnnotPoint curOldPoint = new PdfAnnotPoint() { Left = left, Top = top, Right = right, Bottom = bottom };
            float nWidth = right - left;
            float nHeight = top - bottom;
            // On the first call lstCurPageAllPoint is usually null. CheckIsOverlap fills it by
            // ref, so every later check here and in the recursion reuses the same list instead of
            // re-reading the page.
            var tupleReturn = CheckIsOverlap(nPageIndex, curOldPoint, annotIdnex, ref lstCurPageAllPoint);
            if (tupleReturn.Item1 == false)
            {
                return Tuple.Create(true, curOldPoint);
            }

            PdfAnnotPoint annotInEffectPos = tupleReturn.Item2;//获取影响当前点位的坐标范围
                                                               //原点位置被有覆盖，设置在原位置右边
            PdfAnnotPoint newPointRight = new PdfAnnotPoint() { Left = annotInEffectPos.Right + 1, Top = top, Right = annotInEffectPos.Right + 1 + nWidth, Bottom = bottom };
            bool blNewPositionEffective1 = false;
            bool blPageRange1 = CheckPageRange(newPointRight, nPageIndex);
            if (blPageRange1)
            {
                var temperory = CheckIsOverlap(nPageIndex, newPointRight, annotIdnex, ref lstCurPageAllPoint);
                if (temperory.Item1 == false)
                {
                    blNewPositionEffective1 = true;
                }
            }
            if (blNewPositionEffective1)
            {
                return Tuple.Create(true, newPointRight);
            }

            //原点位置有覆盖，设置在原位置下面
            PdfAnnotPoint newPointDown = new PdfAnnotPoint() { Left = left, Top = annotInEffectPos.Top + 1 + nHeight, Right = right, Bottom = annotInEffectPos.Top + 1 };
            bool blNewPositionEffective2 = false;
            bool blPageRange2 = CheckPageRange(newPointDown, nPageIndex);
            if (blPageRange2)
            {
                var temperory = CheckIsOverlap(nPageIndex, newPointDown, annotIdnex, ref lstCurPageAllPoint);
                if (temperory.Item1 == false)
                {
                    blNewPositionEffective2 = true;
                }
            }
            if (blNewPositionEffective2)
            {
                return Tuple.Create(true, newPointDown);
            }

            //原点位置被覆盖，设置在原位置左边
            PdfAnnotPoint newPointLeft = new PdfAnnotPoint() { Left = annotInEffectPos.Left - 1 - nWidth, Top = top, Right = annotInEffectPos.Left - 1, Bottom = bottom };
            bool blNewPositionEffective3 = false;
            bool blPageRange3 = CheckPageRange(newPointLeft, nPageIndex);
            if (blPageRange3)
            {
                var temperory = CheckIsOverlap(nPageIndex, newPointLeft, annotIdnex, ref lstCurPageAllPoint);
                if (temperory.Item1 == false)
                {
                    blNewPositionEffective3 = true;
                }
            }
            if (blNewPositionEffective3)
            {
                return Tuple.Create(true, newPointLeft);
            }


            //原点位置被覆盖，设置在原位置正下面
            PdfAnnotPoint newPointBottom = new PdfAnnotPoint() { Left = left, Top = annotInEffectPos.Bottom - 1, Right = right, Bottom = annotInEffectPos.Bottom - 1 - nHeight };
            bool blNewPositionEffective4 = false;
            bool blPageRange4 = CheckPageRange(newPointBottom, nPageIndex);
            if (blPageRange4)
            {
                var temperory = CheckIsOverlap(nPageIndex, newPointBottom, annotIdnex, ref lstCurPageAllPoint);
                if (temperory.Item1 == false)
                {
                    blNewPositionEffective4 = true;
                }
            }
            if (blNewPositionEffective4)
            {
                return Tuple.Create(true, newPointBottom);
            }

            //前四个位置都不行，才执行该段代码
            if (!blPageRange1 && !blPageRange2 && !blPageRange4 && !blPageRange3)
            {
                return Tuple.Create(false, (PdfAnnotPoint)null);
            }

            return GetAnnotPosition(newPointBottom.Left, newPointBottom.Top, newPointBottom.Right, newPointBottom.Bottom, nPageIndex, annotIdnex, lstCurPageAllPoint);
        }

        /// <summary>
        /// Reports whether curAnnotPoint overlaps any cached image box and, if so, returns a copy
        /// of the first one found. A null list is first built from the page's annotations, keeping
        /// only subtype "Image" and skipping index annotIdnex; each fetched annotation is released
        /// after reading. A null point, or a page with no annotation object, gives no overlap. In
        /// the latter case the list stays empty, so later checks also find none.
        /// </summary>
        private Tuple<bool, PdfAnnotPoint> CheckIsOverlap(int pageIndex, PdfAnnotPoint curAnnotPoint, int annotIdnex, ref List<PdfAnnotPoint> lstCurPageAllPoint)
        {
            PdfAnnotPoint overlapPoint = null;
            if (curAnnotPoint == null)
            {
                return Tuple.Create(false, overlapPoint);
            }
            //如果未传入点位信息，则此处进行获取
            if (lstCurPageAllPoint == null)
            {
                lstCurPageAllPoint = new List<PdfAnnotPoint>();
                var pdfPageAnnot = ucReader.GetPageAnnots(pageIndex);
                if (pdfPageAnnot == null)
                {
                    return Tuple.Create(false, overlapPoint);
                }
                for (int i = 0; i < pdfPageAnnot.GetAnnotsCount(); i++)
                {
                    if (annotIdnex == i)
                    {
                        continue;
                    }
                    var annotTemp = pdfPageAnnot.GetLTAnnot(i);
                    if (annotTemp == null)
                    {
                        continue;
                    }

                    string strsubType = annotTemp.GetSubType();
                    if (strsubType == "Image")
                    {
                        float left = 0;
                        float top = 0;
                        float right = 0;
                        float bottom = 0;
                        annotTemp.GetRect(ref left, ref top, ref right, ref bottom);
                        lstCurPageAllPoint.Add(new PdfAnnotPoint()
                        {
                            Left = left,
                            Top = top,
                            Right = right,
                            Bottom = bottom
                        });
                    }

                    pdfPageAnnot.ReleaseLTAnnot(annotTemp);
                }
            }
            bool blOverlap = false;
            foreach (var item in lstCurPageAllPoint)
            {
                // Two boxes are apart only if one lies wholly past the other on some side. The
                // comparisons are strict, so boxes that merely touch (Left equal to the other's
                // Right, say) count as overlapping.
                if ((curAnnotPoint.Left > item.Right) ||
                    (curAnnotPoint.Right < item.Left) ||
                    (curAnnotPoint.Top < item.Bottom) ||
                    (curAnnotPoint.Bottom > item.Top))
                {
                    //不重叠
                    continue;

                }
                else
                {
                    //重叠了 
                    blOverlap = true;
                    overlapPoint = new PdfAnnotPoint()
                    {
                        Left = item.Left,
                        Top = item.Top,
                        Right = item.Right,
                        Bottom = item.Bottom
                    };//返回重叠坐标
                    break;
                }
            }
            return Tuple.Create(blOverlap, overlapPoint);
        }

        /// <summary>
        /// A null rectangle counts as in range. When the page has a CropBox, the rectangle must fit
        /// inside it, with its Top compared against the box's Bottom and its Bottom against the
        /// box's Top, as written. Without a CropBox, it must lie within 0 to page width
        /// horizontally and 0 to page height vertically.
        /// </summary>
        private bool CheckPageRange(PdfAnnotPoint annotPos, int nPageIndex)
        {
            //检查坐标是否超过页面图片范围
            if (annotPos == null)
            {
                return true;
            }
            float pageHeight = ucReader.GetPageHeight((short)nPageIndex);
            float pageWidth = ucReader.GetPageWidth((short)nPageIndex);
            var boxCrop = ucReader.GetPageBoxRectangle(nPageIndex, "CropBox");
            if (boxCrop != null)//true为说明存在水印或者裁切，要对图片位置进一步修正
            {
                if (annotPos.Left >= boxCrop.Left && annotPos.Right <= boxCrop.Right && annotPos.Top <= boxCrop.Bottom && annotPos.Bottom >= boxCrop.Top)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (annotPos.Left >= 0 && annotPos.Right <= pageWidth && annotPos.Top <= pageHeight && annotPos.Bottom >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region IsAutoTest
        /// <summary>
        /// Raised by Test_ExitBook once the automated run finds no next page and exits the book.
        /// </summary>
        public event EventHandler Test_IsCompleted;

        /// <summary>
        /// Starts the automated resource test by restarting the monitor timer at a 2-second
        /// interval and opening the first test page. From there, Test_ChangePage and
        /// Test_OpenCurPageResource keep scheduling each other through DelayExecuteOnUI until no
        /// next page exists.
        /// </summary>
        public void AutoTest()
        {
            try
            {
                if (Test_MonitorError != null)
                {
                    Test_MonitorError.Stop();
                }
                Test_MonitorError = new System.Timers.Timer();
                Test_MonitorError.Interval = 2 * 1000;
                Test_MonitorError.Elapsed += Test_MonitorError_Elapsed;
                Test_MonitorError.Start();
                Test_ChangePage(true);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Elapsed fires on a timer thread, so the work is queued to this window's dispatcher at
        /// Background priority; WPF windows may only be accessed on their own thread.
        /// </summary>
        private void Test_MonitorError_Elapsed(object sender, ElapsedEventArgs e)
        {
            base.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    foreach (Window item in Application.Current.Windows)
                    {
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
            }));
        }

        /// <summary>
        /// The first call jumps to page 1001 through GotoPageByPageNum. Later calls move to the
        /// next page, or end the test through Test_ExitBook when there is none. A queue is then
        /// filled from the left page and from the right page if one exists, and opening starts one
        /// second later on the UI thread.
        /// </summary>
        private void Test_ChangePage(bool isFirstTime = false)
        {
            try
            {
                if (!isFirstTime)
                {
                    if (!mTextbookHelper.CanGotoNextPage())
                    {
                        Test_ExitBook();
                        return;
                    }
                    mTextbookHelper.GotoNextPage();
                }
                else
                {
                    GotoPageByPageNum(1001);
                }

                // A new queue replaces the previous page's queue, so resources still pending from
                // that page are dropped.
                Test_ResourceQueue = new ConcurrentQueue<AnnotContentModel>();
                var leftIndex = mTextbookHelper.GetCurPageIndex();
                if (leftIndex != -1)
                {
                    Test_GetCurPageResourceQueue(leftIndex);
                }

                // Either index may be -1, meaning no such page, in which case it is skipped.
                var rightIndex = mTextbookHelper.GetDoubleRightPageIndex();
                if (rightIndex != -1)
                {
                    Test_GetCurPageResourceQueue(rightIndex);
                }

                DelayExecuteOnUI(TimeSpan.FromSeconds(1), () =>
                {
                    Test_OpenCurPageResource();
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Parses each annotation's contents as JSON into AnnotContentModel and queues only
        /// resource types 8, 7, 2 and 1. Any entry whose FilePath ends in .html, in any letter
        /// case, is skipped. A failure on one annotation is logged, and the loop moves on to the
        /// next.
        /// </summary>
        private void Test_GetCurPageResourceQueue(int pageIndex)
        {
            try
            {
                var annotList = ucReader.GetPageAnnots(pageIndex);
                if (annotList == null)
                {
                    return;
                }
                var count = annotList.GetAnnotsCount();
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        var obj = annotList.GetAnnot(i)?.GetContents();
                        var curAnnot = mJsHelper.JsonsDeserialize<AnnotContentModel>(obj);
                        if (curAnnot != null)
                        {
                            if (curAnnot.ResType == 8 || curAnnot.ResType == 7 || curAnnot.ResType == 2 || curAnnot.ResType == 1)//测试默认先打开课件、flash和视频和热区
                            {
                                if (System.IO.Path.GetExtension(curAnnot.FilePath)?.ToLowerInvariant() == ".html")
                                {
                                    continue;
                                }
                                Test_ResourceQueue.Enqueue(curAnnot);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                }


            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Opens one queued resource per call. When the queue is empty, the next page is tried
        /// after 2 seconds. Otherwise the resource opens, its window is closed 4.5 seconds later,
        /// and the next resource is taken 4 seconds after that, about 8.5 seconds per resource. The
        /// finally block keeps the loop going even when opening throws.
        /// </summary>
        private void Test_OpenCurPageResource()
        {
            AnnotContentModel curAnnot = null;
            var rst = Test_ResourceQueue.TryDequeue(out curAnnot);
            if (!rst)
            {
                DelayExecuteOnUI(TimeSpan.FromSeconds(2), () =>
                {
                    Test_ChangePage();
                });
                return;
            }

            try
            {
                OpenNQRes(curAnnot, true);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
            finally
            {
                DelayExecuteOnUI(TimeSpan.FromMilliseconds(4500), () =>
                {
                    mBookResHelper.CloseResWindow(true);
                    DelayExecuteOnUI(TimeSpan.FromMilliseconds(4000), () =>
                    {
                        Test_OpenCurPageResource();
                    });
                });
            }
        }

        /// <summary>
        /// Waits for span on a background task, skipping the wait when span is zero, then queues
        /// action on this window's dispatcher at Background priority. The action is only queued, so
        /// it runs later on the UI thread rather than inside the task.
        /// </summary>
        private System.Threading.Tasks.Task DelayExecuteOnUI(TimeSpan span, Action action)
        {
            return TaskEx.Run(() =>
            {
                if (span != TimeSpan.Zero)
                {
                    ThreadEx.Delay(span);
                }
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
            });
        }

        /// <summary>
        /// For the test, the book counts as open when the reader window is visible and the lock
        /// overlay is not; any exception yields false.
        /// </summary>
        public bool Test_IsBookOpend()
        {
            try
            {
                return this.IsVisible && !mTextbookCore.ucLock.IsVisible;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Exits the book and raises Test_IsCompleted, then stops the monitor timer in a separate
        /// try block, so the timer is stopped even if the exit fails.
        /// </summary>
        private void Test_ExitBook()
        {
            try
            {
                this.TextbookOverlay_OnExit(null, null);
                Test_IsCompleted?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
            try
            {
                Test_MonitorError?.Stop();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }
        #endregion

        #region SimulateFlipPage
        /// <summary>
        /// Starts the simulated page-flip animation over the reader; isProcessingFlipPage makes
        /// later calls return early until ShowReader, WhenMouseOutofCorner or CloseBook clears it.
        /// The corners of the current left page are converted to client coordinates to size the
        /// control: twice one page wide, one page high, and placed horizontally within the work
        /// area. Once the control and its handlers are set up, ucReader is hidden so only the
        /// animation shows.
        /// </summary>
        private void ShowFlipPageControl(bool isFlipNext = true, bool isAutoFlipPage = false, SELMELIO.Controls.WpfFlipPageControl.CornerOrigin corner = SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.BottomLeft)
        {
            if (isProcessingFlipPage)
            {
                return;
            }
            isProcessingFlipPage = true;

            int xleft, ytop, xright, ybottom;
            xleft = ytop = xright = ybottom = 0;

            //获取转换后的屏幕坐标
            ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new System.Drawing.Point(0, 0), ref xleft, ref ytop);
            ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new System.Drawing.Point(ucReader.SinglePageWidth, ucReader.SinglePageHeight), ref xright, ref ybottom);
            // Scale factor from the system DPI; at 144 DPI it is 144 / 96 = 1.5, and at 1 the
            // measured sizes are used directly.
            var logical = getLogPiex() / 96;
            if (logical != 1)
            {
                this.PointToScreen(new Point(xleft, ytop));
                this.PointToScreen(new Point(xright, ybottom));
                // Client sizes are divided by the scale; pages spanning x 100 to 500 at a scale of
                // 1.5 give a width of 400 * 2 / 1.5, about 533.
                mTextbookCore.pdfPagingControl.Width = System.Math.Abs(xleft - xright) * 2 / logical;
                if (ucReader.IsDoubleSheet())
                {
                    mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-10, -5, 0, 0));
                    // In double-page view, the doubled width is centred in the work area scaled to
                    // pixels, and that screen point is converted into fcanvas coordinates.
                    var showPoint = mTextbookCore.fcanvas.PointFromScreen(new Point(((SystemParameters.WorkArea.Width * logical) - System.Math.Abs(xleft - xright) * 2) / 2, 0));
                    Canvas.SetLeft(mTextbookCore.pdfPagingControl, showPoint.X);
                }
                else
                {
                    // In single-page view, a flip from a left corner places the control at half
                    // the work area minus half a page plus 10. A right-corner flip instead shifts
                    // it left by one and a half page widths plus 10, so the control's right half
                    // covers the span from centre minus half a page to centre plus half a page.
                    if ((corner == SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.TopLeft || corner == SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.BottomLeft) && !ucReader.IsDoubleSheet())
                    {
                        //左翻页，需特殊处理
                        mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-20 * logical, 2 * logical, 0, 0));
                        Canvas.SetLeft(mTextbookCore.pdfPagingControl, ((SystemParameters.WorkArea.Width * logical) / 2) - System.Math.Abs(xleft - xright) / 2 + 10);
                    }
                    else
                    {
                        mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-20, 2, 0, 0));
                        Canvas.SetLeft(mTextbookCore.pdfPagingControl, (SystemParameters.WorkArea.Width * logical) / 2 - System.Math.Abs(xleft - xright) * 1.5 + 10);
                    }
                }
                mTextbookCore.pdfPagingControl.Height = System.Math.Abs(ytop - ybottom) / logical;
            }
            else
            {
                // At 96 DPI, pages from x 200 to 800 give a width of 1200; with a 1920-wide work
                // area, the double-page left is (1920 - 1200) / 2 = 360, a left-corner single flip
                // gives 960 - 300 + 10 = 670, and a right-corner flip gives 960 - 900 + 10 = 70.
                mTextbookCore.pdfPagingControl.Width = System.Math.Abs(xleft - xright) * 2;
                if (ucReader.IsDoubleSheet())
                {
                    mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-10, 2, 0, 0));
                    Canvas.SetLeft(mTextbookCore.pdfPagingControl, (SystemParameters.WorkArea.Width - System.Math.Abs(xleft - xright) * 2) / 2);
                }
                else
                {
                    if ((corner == SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.TopLeft || corner == SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.BottomLeft) && !ucReader.IsDoubleSheet())
                    {
                        //左翻页，需特殊处理
                        mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-20, 2, 0, 0));
                        Canvas.SetLeft(mTextbookCore.pdfPagingControl, ((SystemParameters.WorkArea.Width) / 2) - System.Math.Abs(xleft - xright) / 2 + 10);
                    }
                    else
                    {
                        mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-20, 2, 0, 0));
                        Canvas.SetLeft(mTextbookCore.pdfPagingControl, (SystemParameters.WorkArea.Width) / 2 - System.Math.Abs(xleft - xright) * 1.5 + 10);
                    }
                }

                mTextbookCore.pdfPagingControl.Height = System.Math.Abs(ytop - ybottom);
            }
            mTextbookCore.pdfPagingControl.IsSingleModel = !ucReader.IsDoubleSheet();
            mTextbookCore.pdfPagingControl.PageReader = this.ucReader;
            mTextbookCore.pdfPagingControl.Visibility = Visibility.Visible;
            mTextbookCore.pdfPagingControl.CurrentIndex = ucReader.CurLeftPage;
            mTextbookCore.pdfPagingControl.TotalPageCount = ucReader.GetPDFPageCount();
            // Each handler is removed before being added, so repeated flips keep one subscription
            // each; ShowReader also removes itself after a completed turn.
            mTextbookCore.pdfPagingControl.PageTurnedHandler -= ShowReader;
            mTextbookCore.pdfPagingControl.PageTurnedHandler += ShowReader;
            mTextbookCore.pdfPagingControl.WhenMouseOutofCornerHandler -= WhenMouseOutofCorner;
            mTextbookCore.pdfPagingControl.WhenMouseOutofCornerHandler += WhenMouseOutofCorner;
            mTextbookCore.pdfPagingControl.ShowFlipPage(TextbookID, isFlipNext, isAutoFlipPage, corner);

            ucReader.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reads the system DPI from the current user's registry: AppliedDPI under WindowMetrics
        /// when that key exists, otherwise LogPixels under Desktop. If the WindowMetrics key exists
        /// but lacks AppliedDPI, the Desktop key is not consulted. A missing value, or any error
        /// (including a value float.Parse rejects), leaves the default of 96.
        /// </summary>
        public static float getLogPiex()
        {
            float sLogPxx = 96;
            try
            {
                Microsoft.Win32.RegistryKey hkml = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey logpxx = hkml.OpenSubKey(@"Control Panel\Desktop\WindowMetrics");
                if (logpxx != null)
                {
                    object _object = logpxx.GetValue("AppliedDPI");
                    if (_object != null)
                    {
                        sLogPxx = float.Parse(_object.ToString());
                    }
                    logpxx.Close();
                }
                else
                {
                    logpxx = hkml.OpenSubKey(@"Control Panel\Desktop");
                    if (logpxx != null)
                    {
                        object _object = logpxx.GetValue("LogPixels");
                        if (_object != null)
                        {
                            sLogPxx = float.Parse(_object.ToString());
                        }
                        logpxx.Close();
                    }
                }
            }
            catch (Exception)
            {
                sLogPxx = 96;
            }
            return sLogPxx;
        }

        /// <summary>
        /// Prepares the flip control for the current page without showing it. It is sized like
        /// ShowFlipPageControl's 96 DPI case but positioned against FullPrimaryScreenWidth, with no
        /// DPI scaling, subscribed once to ShowReader, and left Hidden.
        /// </summary>
        private void IniFlipPageControl()
        {
            int xleft, ytop, xright, ybottom;
            xleft = ytop = xright = ybottom = 0;

            //获取转换后的屏幕坐标
            ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new System.Drawing.Point(0, 0), ref xleft, ref ytop);
            ucReader.ConvertPageCoordToClientCoord(ucReader.CurLeftPage, new System.Drawing.Point(ucReader.SinglePageWidth, ucReader.SinglePageHeight), ref xright, ref ybottom);

            mTextbookCore.pdfPagingControl.IsSingleModel = !ucReader.IsDoubleSheet();
            mTextbookCore.pdfPagingControl.PageReader = this.ucReader;
            mTextbookCore.pdfPagingControl.Visibility = Visibility.Visible;
            mTextbookCore.pdfPagingControl.CurrentIndex = ucReader.CurLeftPage;
            mTextbookCore.pdfPagingControl.Width = System.Math.Abs(xleft - xright) * 2;
            if (ucReader.IsDoubleSheet())
            {
                mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-10, 2, 0, 0));
                Canvas.SetLeft(mTextbookCore.pdfPagingControl, (SystemParameters.FullPrimaryScreenWidth - System.Math.Abs(xleft - xright) * 2) / 2);
            }
            else
            {
                mTextbookCore.pdfPagingControl.SetValue(MarginProperty, new Thickness(-20, 2, 0, 0));
                Canvas.SetLeft(mTextbookCore.pdfPagingControl, (SystemParameters.FullPrimaryScreenWidth) / 2 - System.Math.Abs(xleft - xright) / 2 + 10);
            }

            mTextbookCore.pdfPagingControl.Height = System.Math.Abs(ytop - ybottom);
            mTextbookCore.pdfPagingControl.PageTurnedHandler -= ShowReader;
            mTextbookCore.pdfPagingControl.PageTurnedHandler += ShowReader;
            mTextbookCore.pdfPagingControl.Visibility = Visibility.Hidden;
        }

        //翻页组件闭合后，重现阅读器
        private void WhenMouseOutofCorner(object sender, EventArgs e)
        {
            isProcessingFlipPage = false;
            ucReader.Visibility = Visibility.Visible;
            mTextbookCore.pdfPagingControl.Visibility = Visibility.Hidden;

        }
        #region 
        /// <summary>
        /// Runs when the flip control finishes a turn. A target index above CurLeftPage moves
        /// forward; anything else, including an equal index, moves back. If the move fails, the
        /// reader is shown again without calling InternalOnPageIndexChanged; on success,
        /// page-change handling runs before the reader reappears. The handler removes itself, so
        /// ShowFlipPageControl must subscribe it again for the next flip.
        /// </summary>
        private void ShowReader(object o, PageTurnedEventArgs e)
        {
            isProcessingFlipPage = false;

            mTextbookCore.pdfPagingControl.PageTurnedHandler -= ShowReader;
            if (e.PageIndex - ucReader.CurLeftPage > 0)
            {
                if (!mTextbookHelper.GotoNextPage())
                {
                    ucReader.Visibility = Visibility.Visible;
                    mTextbookCore.pdfPagingControl.Visibility = Visibility.Hidden;
                    return;
                }
            }
            else
            {
                if (!mTextbookHelper.GotoPrePage())
                {
                    ucReader.Visibility = Visibility.Visible;
                    mTextbookCore.pdfPagingControl.Visibility = Visibility.Hidden;
                    return;
                }
            }

            InternalOnPageIndexChanged(true);

            ucReader.Visibility = Visibility.Visible;
            mTextbookCore.pdfPagingControl.Visibility = Visibility.Hidden;
        }
        #endregion
        #endregion
    }

}
