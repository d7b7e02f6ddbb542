/*
 * Implements the tool actions of the textbook reader window: pen, highlighter, eraser and
 * clear-page annotation tools; the operator menu (notes, screenshot, bookmarks, spotlight,
 * whiteboard, timer, chapter lookup); and touch-down handling on the PDF view. Menu and brush
 * requests enter through Textbook_MenueOperatorClick and Textbook_SetPainBrushInfo. Both run their
 * work inside OnAction, which uses the shared mIsOnAction flag to drop nested calls, and first
 * switch ucReader back to the hand tool. Dialog tools share one pattern: show a mask window or set
 * this window as owner, open the dialog modally, then restore mouse capture. Screenshot and
 * whiteboard images both go through SaveMyRes, whose two flags decide whether the user sees
 * success, failure or nothing.
 */
using FoxitPDFSDKProLib;
using SELMELIO.CaptureLib;
using SELMELIO.Controls.Enums;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader.Wrapper;
using SELMELIO.SpotLightLib.SpotLight.View;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.reader.Helpers;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    /// 教材阅读器窗体基类
    /// 实现了动作，菜单事件
    /// </summary>
    public partial class BaseBookReader : Window
    {
        /// <summary>
        /// 删除翻页落地文件
        /// </summary>
        /// <param name="index">页面下标</param>
        private void DeleteFlipTempImageFile(int index)
        {
            //情况PDFControlHelper中的图片缓存文件
            Task.Factory.StartNew(() =>
            {
                // The delete runs as a fire-and-forget task so the caller never waits on disk I/O.
                // The path is BaseDirectory\data\turnpage\<TextbookID>\<index>.png, for example
                // index 7 gives ...\turnpage\<TextbookID>\7.png. File.Delete does not throw when
                // only the file is missing, but it does throw when the folder is missing; that
                // exception is logged here and not rethrown.
                try
                {
                    File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data\\turnpage", TextbookID, string.Concat(index, ".png")));
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
            });
        }

        #region 打开资源连接定位功能

        /// <summary>
        /// 当前章信息，当前章id、幼师doc链接、资源id
        /// </summary>
        public Tuple<string, string, string> CurrentChapterInfo { get; set; }

        /// <summary>
        /// 上册和下册章节名称、和教师用书下载资源链接信息
        /// </summary>
        public List<ChapterInfoModel> CurrentChaptersInfo { get; set; }

        #endregion

        #region 画笔工具实现

        /// <summary>
        /// 画笔信息设置
        /// </summary>
        /// <param name="paintBrushInfo">画笔信息实体类</param>
        protected virtual void Textbook_SetPainBrushInfo(PaintBrushInfo paintBrushInfo)
        {
            // This try only catches failures that escape OnAction, such as exceptions thrown by
            // the tool switches inside the action.
            try
            {
                OnAction(() =>
                {
                    //设置为手形状态
                    ucReader.SetHandTool();
                    // The brush info is stored before the ExitEdite check, so an exit request
                    // still records the latest settings, and the hand tool set above stays active.
                    mPaintBrushInfo = paintBrushInfo;
                    if (paintBrushInfo.ExitEdite)
                        return;
                    // Eraser and clear have their own handlers. Every other SelectType value (pen,
                    // line, squiggly) falls through to SetPaintBrush, which picks the concrete
                    // tool from PaintBrushType and SelectType.
                    switch (paintBrushInfo.SelectType)
                    {
                        case SelectType.橡皮:
                            SetRubber();
                            break;
                        case SelectType.清空:
                            PaintBrushClear();
                            break;
                        default: //画笔和划线
                            SetPaintBrush(paintBrushInfo);
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("画笔信息设置出错。" + ex.ToString());
            }
        }

        /// <summary>
        /// 设置橡皮状态
        /// </summary>
        private void SetRubber()
        {
            // FdfEditFlg is raised as soon as the eraser is chosen, before anything is erased, so
            // the edited state is marked even if no stroke is removed.
            ucReader.SetRubberTool();
            FdfEditFlg = true;
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200003",
                Passive = TextbookID,
                FromPos = mClassPath + ".SetRubber",
            });
        }

        /// <summary>
        /// 点击清空按钮，删除当前页所有笔画
        /// </summary>
        private void PaintBrushClear()
        {
            // Cancelling the confirmation returns before the tracking event below, so only
            // confirmed clears are recorded.
            if (!CustomMessageBox.Question("确定清空编辑内容吗?", "确定", "取消", this,
                 WindowStartupLocation.CenterOwner)) return;
            try
            {
                // The edit flag is set before the deletion is queued; it marks the document as
                // edited even though the deletions finish later on background threads.
                FdfEditFlg = true;
                // These annotation subtype names are matched exactly against each annotation's
                // subtype by DeleteAnnotsByType. Any subtype not in this list (for example
                // resource anchors) survives a clear.
                List<string> lstAnnotType = new List<string>();
                lstAnnotType.Add("Pencil");
                lstAnnotType.Add("Highlight"); //高亮
                lstAnnotType.Add("Line"); //直线
                lstAnnotType.Add("Note"); //批注
                lstAnnotType.Add("Squiggly");

                // Focus is moved to the PDF control before the background deletions start.
                ucReader.SetPDFFocus();
                ClearCurPageAnnote(lstAnnotType);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("点击清空内容失败[PaintBrushClear]!" + ex.ToString());
            }
            // This event is sent after the try/catch, so it is recorded even when queuing the
            // clear failed and was only logged.
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200004",
                Passive = TextbookID,
                FromPos = mClassPath + ".PaintBrushClear",
            });
        }

        /// <summary>
        /// 清空当前页指定的注记
        /// </summary>
        /// <param name="lstAnnotType">要清空的类型</param>
        private void ClearCurPageAnnote(List<string> lstAnnotType)
        {
            // In two-page view both visible pages are cleared. Annotations are stored per single
            // page, so the right-hand page is CurLeftPage + 1.
            bool isDouble = this.ucReader.IsDoubleSheet();

            // The page index is captured once here, so the background work below still targets the
            // pages that were visible when clear was confirmed, even if the view turns the page
            // meanwhile.
            int nCurPageIndex = ucReader.CurLeftPage;//注记是单页存的
            if (isDouble)
            {
                // Each page is cleared on its own background thread. Only the fetch of the
                // annotation collection is inside PDFPageAnnotsLock; the deletions themselves run
                // outside the lock.
                ThreadEx.Run(() =>
                {
                    try
                    {
                        FoxitPDFSDKProLib.PDFPageAnnots annots = LANVOTOHelper.PDFPageAnnotsLock.LockedWork(() =>
                        {
                            return ucReader.GetPageAnnots(nCurPageIndex);
                        });

                        DeleteAnnotsByType(lstAnnotType, nCurPageIndex, annots);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                });
                // Second page of the double sheet. Its errors are caught and logged separately, so
                // a failure on one page does not stop the other.
                ThreadEx.Run(() =>
                {
                    try
                    {
                        FoxitPDFSDKProLib.PDFPageAnnots annots = LANVOTOHelper.PDFPageAnnotsLock.LockedWork(() =>
                        {
                            return ucReader.GetPageAnnots(nCurPageIndex + 1);
                        });

                        DeleteAnnotsByType(lstAnnotType, nCurPageIndex + 1, annots);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                });
            }
            else
            {
                // Single-page view clears only CurLeftPage, using the same locked fetch and delete
                // as the double-sheet branches.
                ThreadEx.Run(() =>
                {
                    try
                    {
                        FoxitPDFSDKProLib.PDFPageAnnots annots = LANVOTOHelper.PDFPageAnnotsLock.LockedWork(() =>
                        {
                            return ucReader.GetPageAnnots(nCurPageIndex);
                        });

                        DeleteAnnotsByType(lstAnnotType, nCurPageIndex, annots);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                });
            }
        }

        /// <summary>
        /// 删除页上指定类型的注记
        /// </summary>
        /// <param name="lstAnnotType">要删除的类型</param>
        /// <param name="nPageIndex">页索引</param>
        /// <param name="annots">该页的注记</param>
        private void DeleteAnnotsByType(List<string> lstAnnotType, int nPageIndex, FoxitPDFSDKProLib.PDFPageAnnots annots)
        {
            // A page with no annotation collection is skipped silently.
            if (annots == null) return;
            // The loop walks from the last index down to 0. If deleting an annotation shifts the
            // indices after it, the entries not yet visited keep their positions.
            for (int i = annots.GetAnnotsCount() - 1; i >= 0; i--)
            {
                var annot = annots.GetAnnot(i);
                // Null entries are skipped. The subtype must equal one of the listed names
                // exactly, using List.Contains with default string comparison.
                if (annot != null && lstAnnotType.Contains(annot.GetSubType()))
                    ucReader.DelAnnot(nPageIndex, annot);
            }
        }

        /// <summary>
        /// 设置画笔
        /// </summary>
        /// <param name="paintBrushInfo">画笔信息</param>
        private void SetPaintBrush(PaintBrushInfo paintBrushInfo)
        {
            // Both values stay empty only if no branch assigns them. Every path below sets
            // eventId, and param records the thickness and/or color for tracking.
            string eventId = "";
            string param = "";
            switch (paintBrushInfo.PaintBrushType)
            {
                // The highlighter draws as an ink annotation with fixed thickness 10 and opacity
                // 40, using HighlightColorType. PencilColorType and BrushesType are ignored on
                // this path.
                case PaintBrushType.荧光笔:
                    ucReader.ChangePencilToolCursor(LantevanPathHelper.GetHighlightCursor());
                    uint highLightColor = GetStrokeColor(paintBrushInfo.HighlightColorType);
                    // The color is formatted as a decimal number. For example, red (0xFF0000)
                    // becomes "Color=16711680", so the string reads
                    // "Type=Ink,Thickness=10,Color=16711680,Opacity=40,Author=Administrator".
                    string highlightDefautProperties = string.Format("Type=Ink,Thickness={0},Color={1},Opacity={2},Author=Administrator",
                        (int)10, highLightColor, (int)40);
                    ucReader.SetAnnotDefaultProperties(highlightDefautProperties);
                    ucReader.SetPencilTool();
                    eventId = "jx200007";
                    param = "color:" + highLightColor;
                    break;
                // Pencil, line and squiggly all share one default property string with opacity
                // 100. For example, BrushesType.粗 with red gives
                // "Thickness=3,Color=16711680,Opacity=100".
                default:
                    ucReader.ChangePencilToolCursor(LantevanPathHelper.GetPencilCursor());
                    short strokeWeight = GetBrushes(paintBrushInfo.BrushesType);
                    uint pencilColor = GetStrokeColor(paintBrushInfo.PencilColorType);
                    string pencilDefautProperties = string.Format("Type=Ink,Thickness={0},Color={1},Opacity={2},Author=Administrator",
                        strokeWeight, pencilColor, (int)100);
                    ucReader.SetAnnotDefaultProperties(pencilDefautProperties);
                    // Only the tool mode differs between line, squiggly and free pencil; the ink
                    // properties were already set above. Squiggly and pencil report the same event
                    // id.
                    if (paintBrushInfo.SelectType == SelectType.划线)
                    {
                        eventId = "jx200006";
                        ucReader.SetLineTool();
                    }
                    else if (paintBrushInfo.SelectType == SelectType.波浪线)
                    {
                        eventId = "jx200005";
                        //Squiggly
                        ucReader.SetSquigglyTool();
                    }
                    else
                    {
                        eventId = "jx200005";
                        ucReader.SetPencilTool();
                    }
                    // Example: thickness 2 with blue produces "thickness:2,color:255".
                    param = "thickness:" + strokeWeight + ",color:" + pencilColor;
                    break;
            }
            // One tracking event is sent per brush change, carrying the id and parameters chosen
            // in the switch.
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = eventId,
                Passive = TextbookID,
                FromPos = mClassPath + ".SetPaintBrush",
                Params = param
            });
        }

        #region 根据枚举获取具体参数

        /// <summary>
        /// 获得画笔粗细
        /// </summary>
        /// <param name="brushesType">画笔类型</param>
        /// <returns>画笔宽度</returns>
        protected short GetBrushes(BrushesType brushesType)
        {
            // Maps the thickness choice to the ink Thickness value: 1, 2 or 3. Unlisted values
            // fall back to 2, the same as 中.
            switch (brushesType)
            {
                case BrushesType.细:
                    return 1;

                case BrushesType.中:
                    return 2;

                case BrushesType.粗:
                    return 3;

                default:
                    return 2;
            }
        }

        /// <summary>
        /// 获得颜色值
        /// </summary>
        /// <param name="strokeColorType">配置文件中的颜色枚举类型</param>
        /// <returns>将枚举转化成颜色代码</returns>
        protected uint GetStrokeColor(StrokeColorType strokeColorType)
        {
            // Returns a 0xRRGGBB-style value that SetPaintBrush and SpotPencilHandler write in
            // decimal into the annotation property string. Unlisted enum values get the same value
            // as 蓝色.
            switch (strokeColorType)
            {
                case StrokeColorType.黑色:

                    return 0x000000u;

                case StrokeColorType.红色:

                    return 0xFF0000u;

                case StrokeColorType.绿色:
                    return 0x00FF00u;

                case StrokeColorType.蓝色:
                    return 0x0000FFu;

                case StrokeColorType.黄色:
                    return 0x00FFFFu;

                default:
                    return 0x0000FFu;
            }
        }

        #endregion 根据枚举获取具体参数

        #endregion 画笔工具实现

        #region 工具菜单处理

        /// <summary>
        /// 操作菜单按钮点击事件实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void Textbook_MenueOperatorClick(object sender, OperatorMenueType e)
        {
            // Every menu action runs through OnAction. A click that arrives while another OnAction
            // body is still running is ignored rather than queued.
            try
            {
                OnAction(() =>
                {
                    //设置为手形状态
                    ucReader.SetHandTool();
                    // Menu types not listed here do nothing beyond the hand-tool switch above.
                    switch (e)
                    {
                        case OperatorMenueType.NoteInput:
                            SetNoteInput();
                            break;
                        case OperatorMenueType.NoteList:
                            ShowNoteList();
                            break;
                        case OperatorMenueType.Screenshot:
                            Screenshot();
                            break;
                        case OperatorMenueType.BookMark:
                            CreateBookmark();
                            break;
                        case OperatorMenueType.Spotlight:
                            Spotlight();
                            break;

                        case OperatorMenueType.Tool:
                            //启动工具箱
                            ToolClicked();
                            break;

                        case OperatorMenueType.Blackboard:
                            WhiteBoard();
                            break;

                        case OperatorMenueType.Timer:
                            OpenTimer();
                            break;

                        case OperatorMenueType.StartClass:
                            StartClass();
                            break;

                        // No window opens here. The current chapter tuple and the volume chapter
                        // list are only cached on the public properties. A page number of 0 or
                        // less leaves CurrentChapterInfo null.
                        case OperatorMenueType.Courseware:
                            //预获取当前章信息
                            int pageNum = mTextbookHelper.GetCurPageNum();
                            CurrentChapterInfo = pageNum > 0 ? mTextBookReaderVM.GetChapterInfo(TextbookID, pageNum) : null;
                            CurrentChaptersInfo = ChapterInfoHelpers.GetChapterInfo(TextbookID);
                            break;

                        case OperatorMenueType.Logo:
                            QuiteEdit();
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("点击工具菜单失败。" + ex);
            }
        }

        /// <summary>
        /// 设置knote录入生效
        /// </summary>
        private void SetNoteInput()
        {
            // Any open resource window is closed first, whether or not note input is then enabled.
            mBookResHelper.CloseResWindow(true);

            //版权版校验是否在其它设备登录
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.LANTEVAN && SdkConstants.IsTokenInvalid == true)
            {
                // When the login token is reported invalid on that branch type, the user only gets
                // a warning toast; mCreatNote stays unchanged and nothing is tracked.
                MessageBus.Default.Send(new ToastInfo() { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Warning }, SdkConstants.MESSAGEBUS_TOKEN_INNERBOOK);
            }
            else
            {
                // Only the flag is set here; no note is created in this method.
                mCreatNote = true;
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200011",
                    Passive = TextbookID,
                    FromPos = mClassPath + ".SetNoteInput",
                });
            }
        }

        /// <summary>
        /// 显示笔记列表
        /// </summary>
        private void ShowNoteList()
        {
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200013",
                Passive = TextbookID,
                FromPos = mClassPath + ".ShowNoteList",
            });
            // The notes dialog is built for the current user and textbook. In limited-open mode
            // the dialog is given the allowed page range as a two-element [min, max] array.
            var user = CommonParamter.Instance.LoginUserId;
            var txtbkNote = new TextbookNotes(TextbookID, user);
            if (OpenBookWithLimit)
                txtbkNote.PageRange = new[] { mLimitMinPageNum, mLimitMaxPageNum };
            // Deleting a note in the list also removes its anchor from the PDF, through
            // DelNoteFromPDF.
            txtbkNote.DelNoteCallback = DelNoteFromPDF;
            // After jumping to a note's page, mouse capture is corrected again at a later
            // dispatcher turn, once the page change has been processed.
            txtbkNote.GotoPageCallBack = pageNum =>
            {
                GotoPageByPageNum(pageNum);
                Dispatcher.BeginInvoke(() =>
                {
                    VisualHelper.CorrectMouseCapture(this);
                });
            };
            txtbkNote.OpenNoteCallback = OpenNotebyPoint;
            // The dialog is owned by the shared mask window, which covers this reader while the
            // modal dialog is open. The mask is closed only after ShowDialog returns.
            TextbookMaskWindow.SingleInstance().ShowTextBookMask(this);
            txtbkNote.Owner = TextbookMaskWindow.SingleInstance();
            txtbkNote.ShowDialog();
            TextbookMaskWindow.SingleInstance().CloseTextBookMask();
            VisualHelper.CorrectMouseCapture(this);
        }

        /// <summary>
        /// 删除PDF上的笔记注记锚点
        /// </summary>
        /// <param name="nPageNum"></param>
        /// <param name="strid"></param>
        private void DelNoteFromPDF(int nPageNum, string strid)
        {
            try
            {
                // The note list uses page numbers, while the PDF anchors are removed by page
                // index. A page number missing from DicPageNumByIndex (or a null map) makes this a
                // no-op.
                if (DicPageNumByIndex == null || !DicPageNumByIndex.ContainsKey(nPageNum)) return;
                var index = -1;
                if (DicPageNumByIndex.ContainsKey(nPageNum)) index = DicPageNumByIndex[nPageNum];
                // RemoveUserResByID receives the mapped page index and the note id.
                RemoveUserResByID(index, strid);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("笔记列表中删除笔记时删除PDF上锚点失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// 截屏功能
        /// </summary>
        protected void Screenshot()
        {
            // The hand tool is set before the pause below, so no drawing tool stays active under
            // the capture overlay.
            ucReader.SetHandTool();
            //解决截图时添加知识点出现问题Begin
            Thread.Sleep(300);
            //解决截图时添加知识点出现问题End
            ThreadEx.Run(() =>
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // The capture window is modal. Captured images arrive through ScreenCaputred,
                    // and closing the window fires Capture_Closed.
                    CaptureImageTool win = new CaptureImageTool(0);
                    win.GetCaptureImageCallBack = ScreenCaputred;
                    win.Owner = this;
                    win.Closed += Capture_Closed;
                    win.ShowDialog();

                    // The callback is cleared after the modal returns, so the closed window no
                    // longer refers to this reader's handler.
                    win.GetCaptureImageCallBack = null;
                    VisualHelper.CorrectMouseCapture(this);
                    // The overlay is activated before this window, so this window ends up active.
                    mTextbookOverlay.Activate();
                    Activate();
                    // A full collect, wait for finalizers, then collect again is run after each
                    // capture session to reclaim memory held by the capture window and its images.
                    GC.Collect(GC.MaxGeneration);
                    GC.WaitForPendingFinalizers();
                    GC.Collect(GC.MaxGeneration);
                });
            });
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200008",
                Passive = TextbookID,
                FromPos = mClassPath + ".Screenshot",
            });
        }

        /// <summary>
        /// Runs when the capture window closes and sends its own tracking event, separate from the
        /// one sent when the screenshot menu is clicked.
        /// </summary>
        private void Capture_Closed(object sender, EventArgs e)
        {
            GC.Collect();
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200009",
                Passive = TextbookID,
                FromPos = mClassPath + ".ScreenCaputred",
            });
        }

        /// <summary>
        /// Work is posted to the UI dispatcher because SaveMyRes shows a modal title dialog and the
        /// result is shown with message boxes.
        /// </summary>
        protected virtual void ScreenCaputred(Image curImage)
        {
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    // This is only the default title shown in the title dialog; the user may
                    // change it. The saved file name is built separately in SaveMyRes.
                    string title = "用户截图" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    var result = SaveMyRes(curImage, title);
                    // Item1 means saved. Item2 without Item1 means a real failure. (false, false)
                    // is a user cancel and shows nothing.
                    if (result.Item1)
                    {
                        ShowToastInfo(new ToastInfo
                        {
                            Content = "截图已保存,请到我的资源中查看",
                            IconType = ToastMessageIconType.Correct
                        });
                    }
                    else if (result.Item2)
                    {
                        CustomMessageBox.Info("截图保存失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                    }
                    Activate();
                }
                catch (Exception ex)
                {
                    CustomMessageBox.Info("截图保存失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                    LogHelper.Instance.Error("截图保存失败[ScreenCaputred]！" + ex);
                }
                finally
                {
                    // The image is disposed on every path once the queued work runs, so callers
                    // must not use it after passing it here.
                    curImage.Dispose();
                }
            });
        }

        /// <summary>
        /// 保存截图资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="title"></param>
        private Tuple<bool, bool> SaveMyRes<T>(T data, string title)
        {
            // Returns (saved, shouldReportError). The user first confirms or edits the title in a
            // modal dialog; a null or false dialog result means cancel and yields (false, false).
            TextbookCaptureTitle tct = new TextbookCaptureTitle();
            tct.TitleName = title;
            tct.Owner = this;
            bool? result = tct.ShowDialog();
            tct.Close();
            if (result == null || !result.Value)
            {
                //取消保存
                return Tuple.Create(false, false);
            }
            else
            {
                // The title typed by the user is read back from the dialog after it closes.
                string capTitle = tct.TitleName;
                string textID = TextbookID;
                int pageNum = mTextbookHelper.GetCurPageNum();
                var chapterInfo = mTextBookReaderVM.GetChapterInfo(textID, pageNum);
                string chapter = chapterInfo?.Item1;
                string targetID = chapterInfo?.Item2;
                // Without a chapter id from the current page number the resource cannot be filed,
                // so the method returns (false, true) before any file is written.
                if (string.IsNullOrEmpty(chapter))
                {
                    LogHelper.Instance.Error($"保存失败，页码:{pageNum}，没有获取到章节id信息");
                    return Tuple.Create(false, true);
                }

                // The file name is the chapter id plus a timestamp in
                // SdkConstants.DATE_TIME_FORMATE1 plus ".jpg". Two saves with the same formatted
                // timestamp in one chapter would produce the same path.
                string capResName = chapter + DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1) + ".jpg";
                // The per-user resource folder is created on demand before the image is written.
                string userResFolderPath = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.LoginUserId);
                if (!Directory.Exists(userResFolderPath))
                    Directory.CreateDirectory(userResFolderPath);
                string saveFilePath = System.IO.Path.Combine(userResFolderPath, capResName);

                // T is resolved at run time. System.Drawing images save directly as JPEG; WPF
                // BitmapSource goes through ImageHelper and reports failure as (false, true). Any
                // other type is logged and also returns (false, true).
                if (data is Image)
                {
                    (data as Image).Save(saveFilePath, ImageFormat.Jpeg);
                }
                else if (data is BitmapSource)
                {
                    if (!ImageHelper.SaveBitmapToFile(data as BitmapSource, saveFilePath, ImageFormat.Jpeg))
                    {
                        return Tuple.Create(false, true);
                    }
                }
                else
                {
                    LogHelper.Instance.Error($"SaveMyRes<T>传入数据类型不正确。");
                    return Tuple.Create(false, true);
                }
                // These are default codes passed to SaveCapture; the two branch checks below may
                // replace them.
                string param = "";
                string induSpace = "02";
                string resUse = "08";

                // On this branch type the default resource-use id is kept only if the metadata
                // list contains it. Otherwise the first entry's id is used. A null or empty list
                // keeps the default.
                if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.LANTEVAN)
                {
                    MetaList folders = CommonHandle.GetConstDataReal(1020, "资源内容类型");
                    if (folders != null && folders.Count > 0)
                    {
                        bool isTrue = false;
                        for (int i = 0; i < folders.Count; i++)
                        {
                            if (folders[i].Id == resUse)
                            {
                                isTrue = true;
                                break;
                            }
                        }
                        if (!isTrue)
                        {
                            resUse = folders[0].Id;
                        }

                    }
                }
                // This branch type replaces both codes regardless of the metadata check above.
                if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.Folens_US)//佛伦斯是资源类型
                {
                    induSpace = "103";
                    resUse = "106";
                }
                // SaveCapture receives the local file path along with the title, page, chapter and
                // target ids. A success result is returned once this call returns without
                // throwing.
                mTextBookReaderVM.SaveCapture(textID, capTitle, pageNum, chapter, targetID, saveFilePath, induSpace, resUse, param);
                return Tuple.Create(true, true);
            }
        }

        /// <summary>
        ///  退出编辑
        /// </summary>
        protected void QuiteEdit()
        {
            // Leaving edit mode only switches to the hand tool and records the event; annotations
            // are left untouched.
            ucReader.SetHandTool();
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200014",
                Passive = TextbookID,
                FromPos = mClassPath + ".QuiteEdit",
            });
        }

        /// <summary>
        /// 创建云书签
        /// </summary>
        protected void CreateBookmark()
        {
            try
            {
                ucReader.SetHandTool();
                //云书签事件采集
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200010",
                    Passive = TextbookID,
                    FromPos = mClassPath + ".CreateBookmark",
                });

                //由于deviceID标识已经够了，创建书签实际只要上传pageNum即可
                int pageNum = mTextbookHelper.GetCurPageNum();
                // The bookmark is keyed by the page number shown to the user. PdfFileName carries
                // the zero-based-or-not page index as text, exactly as mTextbookHelper reports it.
                var txtbkMarks = new TextbookMarks(new BookMarkParamter
                {
                    BookID = TextbookID,
                    PageNum = pageNum,
                    //pdfFileName为当前pdf页码
                    PdfFileName = mTextbookHelper.GetCurPageIndex().ToString(),
                    UserID = CommonParamter.Instance.LoginUserId,
                });
                //书签界面跳转页码
                txtbkMarks.GotoPagePageCallBack = GotoPageByPageNum;

                //显示蒙版
                TextbookMaskWindow.SingleInstance().ShowTextBookMask(this);
                // Same modal-under-mask pattern as the notes list: the mask is shown before the
                // dialog and closed after it returns.
                txtbkMarks.Owner = TextbookMaskWindow.SingleInstance();
                txtbkMarks.ShowDialog();
                TextbookMaskWindow.SingleInstance().CloseTextBookMask();
                VisualHelper.CorrectMouseCapture(this);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("书签列表启动失败！" + ex);
            }
        }

        /// <summary>
        /// 聚焦功能
        /// </summary>
        protected void Spotlight()
        {
            try
            {
                // Any previous spotlight mask is disposed and closed before a new one is created,
                // so at most one mask window is held in the field. The forced collection then
                // reclaims the old one.
                maskWindow?.Dispose();
                maskWindow?.Close();
                maskWindow = null;
                GC.Collect(1, GCCollectionMode.Forced);
                ucReader.SetHandTool();
                maskWindow = new MaskWindow();
                maskWindow.Owner = this;
                maskWindow.WhenUserClickNormalScreenHandler += UserNormalScreen;
                // The lambda reads the maskWindow field when the event fires rather than capturing
                // a local copy, so it always acts on the instance held at that time.
                maskWindow.WhenUserClickFullScreenHandler += (s, e) =>
                {
                    //聚焦之后的全屏
                    UserFullScreenWithSpotlight(maskWindow, e);
                };
                maskWindow.Closed += MaskWindow_Closed;
                maskWindow.SpotPencilHandler += SpotPencilHandler;
                // A reopen request recreates the whole mask through Spotlight, which disposes the
                // current instance first.
                maskWindow.ReOpenMaskWindowHandler += ReOpenMask;

                maskWindow.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"TextBookOperatorUC_SpotlightMenuClicked失败！{ex}");
            }
        }
        /// <summary>
        /// Posted at Send priority, so the rebuild runs ahead of normal queued work, after the
        /// current event handler returns.
        /// </summary>
        private void ReOpenMask(object sender, EventArgs e)
        {

            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                Spotlight();
            }));

        }


        /// <summary>
        ///     聚焦后的全文
        /// </summary>
        /// <param name="maskWindow"></param>
        /// <param name="e"></param>
        public static void UserFullScreenWithSpotlight(MaskWindow maskWindow, FullScreenEventArgs e)
        {
            // Scales the user's selected rectangle to fit the work area with its aspect ratio
            // kept, centered and clamped. Example: a 400x300 selection on a 1920x1040 work area
            // gives widthRatio 4.8 and heightRatio about 3.467. Ratio takes the smaller value, so
            // the box becomes about 1386.67x1040. The corners are (266.67, 0) and (1653.33, 1040),
            // and the flag passed is true.
            if (maskWindow == null) return;
            double curBorderWidth = Math.Abs((float)e.StartPoint.X - (float)e.EndPoint.X);
            double curBorderHeight = Math.Abs((float)e.StartPoint.Y - (float)e.EndPoint.Y);
            // The aspect ratio is taken before scaling, so width is rebuilt from the scaled height
            // and the shape is preserved.
            var curWidthProrotion = curBorderWidth / curBorderHeight;
            var widthRatio = SystemParameters.WorkArea.Width / curBorderWidth;
            var heightRatio = SystemParameters.WorkArea.Height / curBorderHeight;
            var ratio = widthRatio > heightRatio ? heightRatio : widthRatio;
            curBorderHeight *= ratio;
            curBorderWidth = curWidthProrotion * curBorderHeight;

            var workAreaCenterX = SystemParameters.WorkArea.Width / 2;
            var workAreaCenterY = SystemParameters.WorkArea.Height / 2;
            // Each corner is clamped to the work area bounds, so a fitted box can never extend
            // past an edge.
            var topleft = new Point(workAreaCenterX - curBorderWidth / 2 < 0
                ? 0
                : workAreaCenterX - curBorderWidth / 2,
                workAreaCenterY - curBorderHeight / 2 < 0
                    ? 0
                    : workAreaCenterY - curBorderHeight / 2);
            var bottomRight = new Point(
                workAreaCenterX + curBorderWidth / 2 > SystemParameters.WorkArea.Width
                    ? SystemParameters.WorkArea.Width
                    : workAreaCenterX + curBorderWidth / 2,
                workAreaCenterY + curBorderHeight / 2 > SystemParameters.WorkArea.Height
                    ? SystemParameters.WorkArea.Height
                    : workAreaCenterY + curBorderHeight / 2);

            maskWindow.SetFullScreen(topleft, bottomRight, widthRatio > heightRatio, ratio);
        }

        private void UserNormalScreen(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
            }));
        }

        /// <summary>
        /// Teardown is posted to the dispatcher so disposal happens after the Closed event
        /// finishes. Calling Close on an already closed window is part of this same sequence.
        /// </summary>
        private void MaskWindow_Closed(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                maskWindow?.Dispose();
                maskWindow?.Close();
                maskWindow = null;
                GC.Collect();
                Activate();
            }));
        }

        /// <summary>
        /// The spotlight pen uses the same ink settings as the highlighter in SetPaintBrush
        /// (thickness 10, opacity 40), always with the 黄色 color value, and no tracking event is
        /// sent.
        /// </summary>
        private void SpotPencilHandler(object sender, EventArgs e)
        {
            try
            {
                ucReader.ChangePencilToolCursor(LantevanPathHelper.GetHighlightCursor());
                uint highLightColor = GetStrokeColor(StrokeColorType.黄色);
                string highlightDefautProperties = string.Format("Type=Ink,Thickness={0},Color={1},Opacity={2},Author=Administrator",
                    (int)10, highLightColor, (int)40);
                ucReader.SetAnnotDefaultProperties(highlightDefautProperties);
                ucReader.SetPencilTool();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("SpotPencilHandler失败！" + ex);
            }
        }

        /// <summary>
        /// 打开定时器
        /// </summary>
        private void OpenTimer()
        {
            // The timer window is modal, so the reader is blocked until it closes.
            Window tw = new TimerWindow();
            tw.Owner = this;
            tw.ShowDialog();
        }

        /// <summary>
        /// 工具箱
        /// </summary>
        protected virtual void ToolClicked()
        {
        }

        /// <summary>
        ///     启动课堂
        /// </summary>
        protected virtual void StartClass()
        {
        }

        /// <summary>
        /// 黑板
        /// </summary>
        protected virtual void WhiteBoard()
        {
            // A new whiteboard window is created on each call. Removing the handler before adding
            // it guarantees exactly one subscription on the instance.
            mWhiteBoardWin = new WhiteBoardWin();
            mWhiteBoardWin.OnImageUpload -= MWhiteBoardWin_OnImageUpload;
            mWhiteBoardWin.OnImageUpload += MWhiteBoardWin_OnImageUpload;
            mWhiteBoardWin.Owner = this;
            mWhiteBoardWin.ShowDialog();
        }

        /// <summary>
        /// 保存黑版截图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void MWhiteBoardWin_OnImageUpload(object sender, BitmapSource e)
        {
            // Same result handling as screenshots: Item1 means saved, Item2 alone means a failure,
            // and (false, false) means the user cancelled the title dialog, which shows nothing.
            try
            {
                string title = "黑板截图" + DateTime.Now.ToString("yyyyMMddHHmmss");
                var result = SaveMyRes(e, title);
                if (result.Item1)
                {
                    ShowToastInfo(new SELMELIO.Windows.ToastInfo
                    {
                        Content = "已保存,请到我的资源中查看",
                        IconType = ToastMessageIconType.Correct
                    });
                }
                else if (result.Item2)
                {
                    ShowToastInfo(new SELMELIO.Windows.ToastInfo
                    {
                        Content = "黑板截图保存失败!",
                        IconType = ToastMessageIconType.Correct
                    });
                }
            }
            catch (Exception ex)
            {
                ShowToastInfo(new SELMELIO.Windows.ToastInfo
                {
                    Content = "黑板截图保存失败!",
                    IconType = ToastMessageIconType.Correct
                });
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        #endregion 工具菜单处理

        /// <summary>
        /// 资源未下载提示弹窗
        /// </summary>
        public Popup ResNotDownloadPop { get; private set; }

        /// <summary>
        /// 去下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void btnGotoDownload_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 钢笔和橡皮开始编辑时的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void PdfSDK_OnReaderTouchDown(object sender, FoxitTouchEventArgs e)
        {
            // In journal mode a second touch that arrives while EntryTouch is already set only
            // marks text selection and returns. The finally block still records the start point,
            // because the event stays unhandled.
            try
            {
                if (IsJournal)
                {
                    if (EntryTouch)
                    {
                        isSelectText = true;
                        return;
                    }
                    IsLeftMouseDown = true;
                    // Any earlier detection thread that is still running or sleeping is aborted
                    // before a new one starts, so only the latest press is evaluated.
                    if (null != th)
                    {
                        if (th.ThreadState == ThreadState.Running || th.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            th.Abort();
                        }
                    }
                    // After 150 ms, if the press is still down, text selection has not started,
                    // and the event reported two touches, the press is treated as a two-finger
                    // entry.
                    th = new Thread(new ThreadStart(delegate
                    {
                        Thread.Sleep(150);
                        if (IsLeftMouseDown && !isSelectText)
                        {
                            if (e.TouchCount == 2)
                            {
                                EntryTouch = true;
                            }
                        }
                    }));
                    th.Start();
                }

                // The touch-up counter is reset on every press that gets past the journal
                // text-selection return.
                mTouchUpFlg = 0;
                //避免开启资源功能，关闭时的删除之后，资源上又弹出删除界面
                ucReader.OnAnnotLButtonDown -= PdfSDK_OnAnnotLButtonDown;

                //移除后需要添加删除的
                //1、开启资源功能（在自己的资源注记上进行删除操作时需计数，关闭开启资源时，将其进行删除）
                //2、关联名师（先关联名师，再取消关联名师，会弹出删除注记的提示）
                //3、屏幕阅读器（扩大模式，会弹出添加注记的提示）
                if (!CommonParamter.Instance.IsSeeMyBook)
                    return;

                // A touch outside any page (negative index) ends processing here; the start point
                // is still recorded in finally.
                if (e.PageIndex < 0)
                {
                    return;
                }

                // The page rectangle and the annotation bounds are compared in the same
                // coordinates as e.PagePos. An empty rectangle skips the annotation scan.
                var pageRect = ucReader.GetPageRectangle(e.PageIndex);
                if (pageRect != RectangleF.Empty &&
                    e.PagePos.X >= pageRect.X &&
                    e.PagePos.X <= pageRect.X + pageRect.Width &&
                    e.PagePos.Y >= pageRect.Y &&
                    e.PagePos.Y <= pageRect.Y + pageRect.Height)
                {
                    var annots = ucReader.GetPageAnnots(e.PageIndex);

                    if (annots == null) return;

                    for (int nIndex = 0; nIndex < annots.GetAnnotsCount(); nIndex++)
                    {
                        var annot = annots.GetAnnot(nIndex);
                        if (annot != null)
                        {
                            // Annotation contents are parsed as JSON. Annotations whose contents
                            // do not yield a model, or whose ResType is not 5 or 6, are ignored.
                            var annotContent = mJsHelper.JsonsDeserialize<AnnotContentModel>(annot.GetContents());
                            if (annotContent != null)
                            {
                                if (annotContent.ResType == 6 || annotContent.ResType == 5)
                                {
                                    var left = annot.GetRectLeft();
                                    var top = annot.GetRectTop();
                                    var right = annot.GetRectRight();
                                    var bottom = annot.GetRectBottom();

                                    // Top is greater than bottom in these page coordinates, and
                                    // the hit box is widened by 3 on each side. Example: left 100,
                                    // right 150, bottom 200, top 220; a touch at (152, 198) falls
                                    // inside 97..153 by 197..223 and matches.
                                    if (e.PagePos.X >= left - 3f &&
                                        e.PagePos.X <= right + 3f &&
                                        e.PagePos.Y >= bottom - 3f &&
                                        e.PagePos.Y <= top + 3f)
                                    {
                                        //多线程删除
                                        ThreadEx.Run(() =>
                                        {
                                            // The annotation is made visible, and its rectangle is
                                            // shifted by the page origin so it becomes
                                            // page-relative before being passed to
                                            // DoAnnotActionPointerEnd together with the focused
                                            // annotation's page and index.
                                            if (annot == null) return;
                                            ucReader.Focus();
                                            var curPageRect = ucReader.GetPageRectangle(e.PageIndex);
                                            annot.EnsureVisible();
                                            System.Drawing.RectangleF rect = annot.GetRect();
                                            rect.Offset(-curPageRect.X, -curPageRect.Y);
                                            ucReader.DoAnnotActionPointerEnd(ucReader.GetFocusedAnnotPageIdx(), ucReader.GetFocusedAnnotIndex(), rect);
                                            //进行保存操作[该步骤在其它功能操作中进行]
                                            ucReader.Invalidate();
                                        });
                                        // Only the first matching annotation is handled. Marking
                                        // the event handled also stops the finally block from
                                        // recording a touch start point.
                                        e.IsHandled = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any error the drag-tracking fields are reset to their idle values (null
                // instances, -1 indexes), so a failed press does not leave a half-started drag.
                mAnnotDragInstance = null;
                mAnnotDragSPage = -1;
                mAnnotDragIndex = -1;
                mAnnotContentDragInstance = null;
                LogHelper.Instance.Error(@"PdfSDK_OnReaderTouchDown出错。" + ex);
            }
            finally
            {
                if (!e.IsHandled)
                {
                    mTouchStartPoint = e.PagePos;
                }
            }
        }

        /// <summary>
        /// Runs the action unless another OnAction body is already running; a call made during a
        /// running action returns without running it. The finally block clears the flag on every
        /// exit, including after that early return and after an exception, and the exception itself
        /// still propagates to the caller.
        /// </summary>
        protected void OnAction(Action action)
        {
            try
            {
                if (mIsOnAction) return;
                mIsOnAction = true;
                action();
            }
            finally
            {
                mIsOnAction = false;
            }
        }
    }
}
