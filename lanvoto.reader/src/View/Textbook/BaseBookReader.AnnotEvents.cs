/*
 * Handles mouse, touch-free keyboard and annotation events from the Foxit PDF reader control for
 * the textbook window, and keeps a per-page cache of annotation tooltip data used for hit testing.
 * InitPdfSDKEvent wires the handlers. Clicks and key presses hide the note window. A left press on
 * an image resource anchor either starts a drag by switching to the Image Tool or opens the
 * resource. The release or modification that follows clamps and saves the new position, refreshes
 * the tooltip cache and returns to the Hand Tool. Drag state lives in mOnAnnotLBtnDownDragResId,
 * offsetX/offsetY and the overlay line. The button-up and modified handlers each detach the other
 * while they run and re-attach it in finally.
 */
using SELMELIO.Controls.Enums;
using SELMELIO.DataAnalytics;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Reader.View.UserControls;
using SELMELIO.Reader.Wrapper;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using ZenlaNix;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using lanvoto.utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using AxFoxitPDFSDKProLib;
using FoxitPDFSDKProLib;
using System.Drawing;
using System.Xml.Linq;
using System.Collections.Concurrent;
using SELMELIO.HttpProxy;
using System.Windows.Forms;
using SELMELIO.WinAPI;
using SELMELIO.Reader;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        private void HideAnnotTooltip()
        {
            if (mTextbookCore.annotTooltipPop.IsOpen)
            {
                // Only closes the popup when it is open; calling this when it is already closed
                // does nothing.
                mTextbookCore.annotTooltipPop.IsOpen = false;
            }
        }

        private void ClearAnnotTooltipList()
        {
            // Clears every page's bucket at once, so no tooltip survives from any page.
            mInnerAnnotTooltipList.Clear();
        }
        private void AddAnnotTooltip(AnnotTooltipModel annot)
        {
            // A null model is ignored. Entries are keyed first by PageIndex and then by Id, so
            // adding the same Id on the same page replaces the earlier model.
            if (annot == null) { return; }
            // The add factory creates a new page bucket seeded with this model. The update
            // delegate writes into the existing bucket in place and returns that same instance.
            mInnerAnnotTooltipList.AddOrUpdate(annot.PageIndex, (key) =>
            {
                return new ConcurrentDictionary<string, AnnotTooltipModel>() { [annot.Id] = annot };
            }, (key, value) =>
            {
                value[annot.Id] = annot;
                return value;
            });
        }
        protected AnnotTooltipModel DeleteAnnotTooltip(int pageIndex, string annotId)
        {
            // Removes by page and Id and returns the removed model, or null when the page or the
            // Id is absent.
            if (!mInnerAnnotTooltipList.TryGetValue(pageIndex, out var tooltips))
            {
                return (null);
            }

            tooltips.TryRemove(annotId, out var tooltip);
            // Drops the page bucket once it becomes empty, so page keys only exist while they hold
            // at least one tooltip.
            if (tooltips.Count == 0)
            {
                mInnerAnnotTooltipList.TryRemove(pageIndex, out tooltips);
            }

            return tooltip;
        }
        private AnnotTooltipModel DeleteAnnotTooltip(string annotId)
        {
            // Page-agnostic removal scans every page bucket and stops at the first one that
            // actually removes the Id.
            AnnotTooltipModel result = null;
            ConcurrentDictionary<string, AnnotTooltipModel> innerCache = null;
            foreach (var cache in mInnerAnnotTooltipList.Values)
            {
                if (!cache.ContainsKey(annotId)) { continue; }
                if (cache.TryRemove(annotId, out result))
                {
                    innerCache = cache;
                    break;
                }
            }
            // The emptied bucket is pruned through the removed model's PageIndex. This only
            // matches its key while PageIndex is unchanged after AddAnnotTooltip filed it under
            // that index.
            if (result != null && innerCache?.Count == 0)
            {
                mInnerAnnotTooltipList.TryRemove(result.PageIndex, out innerCache);
            }
            return result;
        }
        private AnnotTooltipModel GetAnnotTooltipById(int pageIndex, string annotId)
        {
            // A null or empty Id returns null before the cache is touched.
            if (string.IsNullOrEmpty(annotId))
            {
                return null;
            }

            if (!mInnerAnnotTooltipList.TryGetValue(pageIndex, out var tooltips))
            {
                return (null);
            }

            if (!tooltips.TryGetValue(annotId, out var tooltip))
            {
                return (null);
            }

            return tooltip;
        }
        private AnnotTooltipModel GetAnnotTooltipByPos(int pageIndex, PointF pos)
        {
            // PointF.Empty, i.e. (0,0), is treated as "no position", as is a negative page.
            if (pageIndex < 0 || pos == PointF.Empty)
            {
                return (null);
            }

            if (!mInnerAnnotTooltipList.TryGetValue(pageIndex, out var tooltips))
            {
                return (null);
            }

            // The bounds are strict and the vertical test uses Bottom < Y < Top, so Y grows upward
            // as in PDF page space. Example: Left 10, Right 30, Bottom 50, Top 70; (20,60)
            // matches, (10,60) on the edge does not. When several entries match, the last one
            // enumerated wins, and ConcurrentDictionary does not define that order.
            return tooltips.Values.LastOrDefault((item) =>
            {
                return pos.X > item.Left && pos.X < item.Right && pos.Y > item.Bottom && pos.Y < item.Top;
            });
        }

        public GetThumbRect GetThumbRectCallBack { get; set; }

        protected virtual void InitPdfSDKEvent()
        {
            // Each handler is removed before it is added. Calling this method again therefore
            // leaves one subscription per event instead of stacking duplicates, because removing a
            // handler that is not attached is a no-op.
            ucReader.OnDbClick -= PdfSDK_OnDbClick;
            ucReader.OnClick -= UcReader_OnClick;
            ucReader.OnAnnotLButtonDown -= PdfSDK_OnAnnotLButtonDown;
            ucReader.OnAnnotLButtonUp -= PdfSDK_OnAnnotLButtonUp;
            ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
            ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
            ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;
            ucReader.OnAnnotRButtonDown -= PdfSDK_OnAnnotRButtonDown;
            ucReader.OnAnnotLButtonDbClick -= PdfSDK_OnAnnotLButtonDbClick;
            ucReader.SDKPreviewKeyDown -= PdfSDK_SDKPreviewKeyDown;
            ucReader.OnErrorOccured -= PdfSDK_OnErrorOccured;
            ucReader.OnReaderMouseMove -= PdfSDK_OnReaderMouseMove;
            ucReader.OnReaderMouseDown -= PdfSDK_OnReaderMouseDown;
            ucReader.OnReaderDraw -= PdfSDK_OnReaderDraw;
            ucReader.OnReaderTouchDown -= PdfSDK_OnReaderTouchDown;
            ucReader.OnReaderTouchUp -= PdfSDK_OnReaderTouchUp;
            ucReader.OnReaderTouchMove -= PdfSDK_OnReaderTouchMove;
            ucReader.OnTextHyperLink -= PdfSDK_OnTextHyperLink;
            ucReader.OnZoomChanged -= PdfSDK_OnZoomChanged;

            ucReader.OnDbClick += PdfSDK_OnDbClick;
            ucReader.OnClick += UcReader_OnClick;
            ucReader.OnAnnotLButtonDown += PdfSDK_OnAnnotLButtonDown;
            ucReader.OnAnnotLButtonUp += PdfSDK_OnAnnotLButtonUp;
            ucReader.OnAnnotModified += PdfSDK_OnAnnotModified;
            ucReader.OnAnnotCreated += PdfSDK_OnAnnotCreated;
            ucReader.OnAnnotDeleted += PdfSDK_OnAnnotDeleted;
            ucReader.OnAnnotRButtonDown += PdfSDK_OnAnnotRButtonDown;
            ucReader.OnAnnotLButtonDbClick += PdfSDK_OnAnnotLButtonDbClick;
            ucReader.SDKPreviewKeyDown += PdfSDK_SDKPreviewKeyDown;
            ucReader.OnErrorOccured += PdfSDK_OnErrorOccured;
            ucReader.OnReaderMouseMove += PdfSDK_OnReaderMouseMove;
            ucReader.OnReaderMouseDown += PdfSDK_OnReaderMouseDown;
            ucReader.OnReaderDraw += PdfSDK_OnReaderDraw;
            ucReader.OnReaderTouchDown += PdfSDK_OnReaderTouchDown;
            ucReader.OnReaderTouchUp += PdfSDK_OnReaderTouchUp;
            ucReader.OnReaderTouchMove += PdfSDK_OnReaderTouchMove;
            ucReader.OnTextHyperLink += PdfSDK_OnTextHyperLink;
            ucReader.OnZoomChanged += PdfSDK_OnZoomChanged;

        }

        protected virtual void PdfSDK_SDKPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // A key press counts as interaction: it records the time, shows the reader toolbar and
            // runs the shared click behaviour.
            mLastInteractiveTime = DateTime.Now;
            ShowReaderTool();
            PDFOnClick();
        }
        protected virtual void PdfSDK_OnDbClick(object sender, _DFoxitPDFSDKEvents_OnDbClickEvent e)
        {
            // Exceptions are logged here rather than thrown back into the control's event
            // dispatch.
            try
            {
                PDFOnClick();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("PdfSDK_OnDbClick出错：" + ex);
            }
        }
        protected virtual void UcReader_OnClick(object sender, _DFoxitPDFSDKEvents_OnClickEvent e)
        {
            PDFOnClick();
        }
        protected virtual void PdfSDK_OnAnnotLButtonDbClick(object sender, _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEvent e)
        {
            try
            {
                // For any non-null annotation, clearing bDefault suppresses the control's built-in
                // double-click action. A null annotation keeps the default.
                if (null == e.annot)
                {
                    return;
                }
                e.bDefault = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("资源锚点双击失败[PdfSDK_OnAnnotLButtonDbClick]！" + ex.ToString());
            }
        }


        protected virtual void PDFOnClick()
        {
            // This is the shared click behaviour for clicks, double clicks, key presses and
            // annotation creation. It only hides the note window when one exists.
            noteWin?.HideNote();

        }
        protected virtual void PdfSDK_OnAnnotLButtonDown(object sender, _DFoxitPDFSDKEvents_OnAnnotLButtonDownEvent e)
        {
            // The press is handled inside OnAction. The handler exits early when the resource
            // switch is off or the annotation is hidden. Outside my-book mode, the default action
            // is suppressed for every visible annotation. Then come the rubber erase, the drag
            // start and finally opening the resource.
            IsLeftMouseDown = false;
            OnAction(() =>
            {

                try
                {
                    var annot = e.annot;
                    if (!CommonParamter.Instance.ResSwitch) { return; }
                    if (annot == null || annot.Hidden) { return; }
                    string subType = annot.GetSubType();
                    string ctool = ucReader.GetCurTool();

                    if (!CommonParamter.Instance.IsSeeMyBook)
                    {
                        e.bDefault = false;
                    }

                    #region 接力：橡皮擦功能
                    // When the rubber tool applies, erasing replaces all other press behaviour,
                    // including opening the resource.
                    if (IsRubberToolClear(ctool, subType, e.x, e.y)) { return; }
                    #endregion 接力：橡皮擦功能

                    // The annotation's contents hold JSON describing the resource. A null result
                    // means this is not a resource anchor, and the handler stops just below.
                    AnnotContentModel anctt = mJsHelper.JsonsDeserialize<AnnotContentModel>(annot.GetContents());
                    //2.10需求：预置与用户资源被悬浮，单击后不直接打开,而是先弹出资源菜单，选择打开，所以如果是这个资源，那么就要在弹出菜单的时候干掉。
                    //理论上切换图书的时候会有规避，暂时没发现切换图书后会走OnAnnotDoubleClickEvent。
                    //但是防护下的话，任何临时批注都不会是非导入状态，因为PdfSDK_OnAnnotModified之前执行完了
                    if (anctt != null && auditTempAnnotInfo != null && auditTempAnnotInfo.Item3 != null && anctt.Id == auditTempAnnotInfo.Item3.Name)
                    {
                        DeleteTempAnnot();
                    }
                    if (anctt == null) { return; }
                    #region 图片拖拽
                    // The drag path is taken only for image anchors under the Hand Tool with
                    // ResType 5 or 6 in my-book mode. All other cases fall through to opening the
                    // resource on press.
                    if (ctool == "Hand Tool" && subType == "Image")
                    {
                        if (anctt.ResType == 5 || anctt.ResType == 6)
                        {
                            if (CommonParamter.Instance.IsSeeMyBook)
                            {
                                // The pointer must sit at least 2 units inside the anchor's
                                // rectangle. Presses on the rim skip dragging and open the
                                // resource instead.
                                if (IsAnnotDraggable(annot))
                                {
                                    // The pressed Id is remembered so that PdfSDK_OnAnnotLButtonUp
                                    // opens the resource on release only when the same anchor is
                                    // released.
                                    mOnAnnotLBtnDownDragResId = anctt.Id;
                                    // While the Image Tool is active, the control moves the image.
                                    // PdfSDK_OnAnnotModified checks for this tool to recognise a
                                    // finished drag.
                                    ucReader.SetImageTool();
                                    var mouseScreenPos = MouseMonitorHelper.GetMousePoint();
                                    PointF pagePoint = PointF.Empty;
                                    int pageIndex = 0;
                                    // If the page position cannot be read, the Image Tool stays
                                    // selected. The finally blocks of the button-up and modified
                                    // handlers switch back to the Hand Tool.
                                    if (!ucReader.GetPageMousePoint(ref pagePoint, ref pageIndex))
                                    {
                                        return;
                                    }
                                    int clientX = 0;
                                    int clientY = 0;
                                    // The event's page coordinates are converted to client and
                                    // then screen pixels. The offsets store the gap between the
                                    // mouse and that point until a release or modification resets
                                    // them to zero.
                                    bool flag = ucReader.ConvertPageCoordToClientCoord(pageIndex, new System.Drawing.Point((int)e.x, (int)e.y), ref clientX, ref clientY);
                                    if (flag)
                                    {
                                        System.Drawing.Point clientPoint = ucReader.PointToScreen(new System.Drawing.Point(clientX, clientY));
                                        offsetX = mouseScreenPos.X - clientPoint.X;
                                        offsetY = mouseScreenPos.Y - clientPoint.Y;
                                        // The overlay line is shown at the converted screen point,
                                        // nudged by fixed pixel amounts.
                                        mTextbookOverlay.SetLinePos(clientPoint.X + 4, clientPoint.Y + 3);
                                        mTextbookOverlay.ShowLine();
                                    }
                                    // The drag path always returns here, so a draggable anchor is
                                    // never opened on press.
                                    return;
                                }
                            }
                        }
                    }
                    #endregion
                    ctool = ucReader.GetCurTool();
                    //判断是不是资源锚点之一
                    if (CommonParamter.Instance.ResSwitch && ctool == "Hand Tool" && (subType == "Image"))//判断是否开启功能
                    {
                        // This branch covers non-draggable image anchors, other ResType values and
                        // every image anchor outside my-book mode. The resource opens at once and
                        // the control's default handling is cancelled.
                        OpenAnnotRes(anctt);
                        e.bDefault = false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("锚点鼠标按下事件失败[mSDK_OnAnnotLButtonDown]！" + ex.ToString());
                    // On any failure, the control's default handling is also suppressed.
                    e.bDefault = false;
                }
            });
        }

        private bool IsRubberToolClear(string strCurTool, string strAnnoteSubType, float fx, float fy)
        {
            // Applies only with the resource switch on, in my-book mode and with the "Rubber
            // Tool". It returns true whenever those hold, even if the page point is unavailable or
            // the subtype matches neither branch, so the caller always stops.
            if (CommonParamter.Instance.ResSwitch && CommonParamter.Instance.IsSeeMyBook && strCurTool == "Rubber Tool")
            {

                PointF pagePoint = PointF.Empty;

                int pageIndex = 0;
                if (ucReader.GetPageMousePoint(ref pagePoint, ref pageIndex))
                {
                    if (strAnnoteSubType == "Line" || strAnnoteSubType == "Squiggly")
                    {
                        // For Line and Squiggly, the annotation at the event's coordinates is
                        // deleted.
                        ucReader.DelAnnotByPoint(pageIndex, fx, fy);
                    }

                    if (strAnnoteSubType == "Image")
                    {
                        List<string> annotSubtypeList = new List<string>()
                                {
                                    "Line",
                                    "Pencil",
                                    "Highlight",
                                    "Squiggly"
                                };
                        // For an Image subtype, only drawn annotations of the four listed subtypes
                        // that contain the current mouse page point are deleted. Image anchors are
                        // not in the list.
                        ucReader.DelAnnotByContainPoint(annotSubtypeList, pageIndex, pagePoint.X, pagePoint.Y);
                    }
                }


                return true;
            }
            return false;
        }

        private bool IsAnnotDraggable(PDFAnnot annot)
        {
            // Returns true only when the current mouse page point lies inside the annotation's
            // rectangle shrunk by 2 units on every side. Example: left 100, right 120, bottom 200,
            // top 220 accepts X in [102,118] and Y in [202,218].
            if (annot == null)
            {
                return false;
            }
            int pageIndex = 0;
            PointF point = PointF.Empty;
            if (!ucReader.GetPageMousePoint(ref point, ref pageIndex))
            {
                return false;
            }

            float left = float.MinValue;
            float top = float.MinValue;
            float right = float.MinValue;
            float bottom = float.MinValue;
            var res = annot.GetRect(ref left, ref top, ref right, ref bottom);
            // A non-zero result from GetRect is treated as failure, giving false.
            if (res != 0)
            {
                return false;
            }

            if (left + 2 <= point.X && point.X <= right - 2 && bottom + 2 <= point.Y && point.Y <= top - 2)
            {
                return true;
            }
            return false;
        }

        protected virtual void PdfSDK_OnAnnotLButtonUp(object sender, _DFoxitPDFSDKEvents_OnAnnotLButtonUpEvent e)
        {
            try
            {
                // Drag state is cleared first: the mouse flag, the overlay line and the offsets
                // are reset whatever path the release takes.
                IsLeftMouseDown = false;
                mTextbookOverlay.HideLine();
                offsetX = 0;
                offsetY = 0;
                OnAction(() =>
                {
                    // Modification events are not handled while the release is processed. The
                    // finally block re-attaches this handler.
                    ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;

                    var annot = e.annot;
                    if (!CommonParamter.Instance.ResSwitch) { return; }
                    if (annot == null || annot.Hidden) { return; }
                    string subType = e.annot.GetSubType();
                    var anctt = mJsHelper.JsonsDeserialize<AnnotContentModel>(e.annot.GetContents());
                    if (anctt == null) { return; }
                    // When the warning rectangle is showing, the release only hides it and clears
                    // isHotWaring, skipping drag completion.
                    if (isHotWaring)
                    {
                        mTextbookOverlay.HideWaringRect();
                        isHotWaring = false;
                        return;
                    }
                    var ctool = ucReader.GetCurTool();
                    #region 图片拖拽
                    // The Image Tool here means a drag started on press. The Hand Tool is
                    // restored. The resource opens only when the released anchor is the one
                    // pressed, and the Id is cleared so a later release cannot match again.
                    if (CommonParamter.Instance.ResSwitch && ctool == "Image Tool" && subType == "Image")
                    {
                        ucReader.SetHandTool();
                        if (mOnAnnotLBtnDownDragResId == anctt.Id)
                        {
                            mOnAnnotLBtnDownDragResId = string.Empty;
                            OpenAnnotRes(anctt);
                        }

                    }
                    #endregion 图片拖拽
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("锚点鼠标松开事件失败[MSDK_OnAnnotLButtonUp]！" + ex.ToString());
            }
            finally
            {
                // Ensures the Image Tool never stays active after a release, even after an early
                // return or an exception.
                if (ucReader.GetCurTool() == "Image Tool")
                {
                    ucReader.SetHandTool();
                }
                ucReader.OnAnnotModified += PdfSDK_OnAnnotModified;
            }

        }

        protected virtual void PdfSDK_OnAnnotCreated(object sender, _DFoxitPDFSDKEvents_OnAnnotCreatedEvent e)
        {
            try
            {
                // The note window is hidden and focus goes back to the PDF view before the new
                // annotation is inspected.
                PDFOnClick();
                ucReader.SetPDFFocus();
                var pPDFAnnot = ucReader.GetPageAnnots(e.pageIndex).GetAnnot(e.annotIndex);
                if (pPDFAnnot == null)
                {
                    return;
                }
                string strSubType = pPDFAnnot.GetSubType();
                // Only the five drawing subtypes listed continue. Any other created annotation is
                // left untouched.
                if (strSubType != "Pencil" && strSubType != "Highlight" && strSubType != "Line" && strSubType != "Note" && strSubType != "Squiggly")
                {
                    return;
                }

                FdfEditFlg = true; //此处是UserMarkingBookReader 的 作用是生成原件

                // With no selection mode, a new Line takes the current brush thickness and colour.
                // In Highlight mode, a new Squiggly takes only the colour.
                if (mPaintBrushInfo.SelectType == SelectType.None && strSubType == "Line")
                {
                    pPDFAnnot.Thickness = GetBrushes(mPaintBrushInfo.BrushesType);
                    pPDFAnnot.Color = GetStrokeColor(mPaintBrushInfo.PencilColorType);
                }
                if (mPaintBrushInfo.SelectType == SelectType.Highlight && strSubType == "Squiggly")
                {
                    pPDFAnnot.Color = GetStrokeColor(mPaintBrushInfo.PencilColorType);
                }

                // Every accepted annotation is locked after styling.
                pPDFAnnot.Locked = true;

            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("创建注释失败[mSDK_OnAnnotCreated]。" + ex.ToString());
            }

        }

        protected virtual void PdfSDK_OnAnnotDeleted(object sender, _DFoxitPDFSDKEvents_OnAnnotDeletedEvent e)
        {

        }

        protected virtual void PdfSDK_OnAnnotModified(object sender, _DFoxitPDFSDKEvents_OnAnnotModifiedEvent e)
        {
            // Like the button-up handler, this resets the overlay line and the offsets. The
            // button-up handler is detached during processing and re-attached in finally.
            mTextbookOverlay.HideLine();
            offsetX = 0;
            offsetY = 0;
            string ctool = ucReader.GetCurTool();
            PDFPageAnnots pPDFPageAnnots = null;
            PDFAnnot pPDFAnnot = null; ;
            try
            {
                ucReader.OnAnnotLButtonUp -= PdfSDK_OnAnnotLButtonUp;
                ucReader.SetPDFFocus();
                pPDFPageAnnots = ucReader.GetPageAnnots(e.pageIndex);
                // The annotation comes from GetLTAnnot and must be handed back through
                // ReleaseLTAnnot. The finally block does this on every exit once both objects
                // exist.
                pPDFAnnot = pPDFPageAnnots.GetLTAnnot(e.annotIndex);
                if (pPDFAnnot == null) { return; }
                #region 图片拖拽
                // Only modifications under the Image Tool, i.e. a finished drag, are processed.
                // Other tools go straight to finally.
                if (ctool == "Image Tool")
                {
                    var m_AnctanctCt = pPDFAnnot.GetContents();
                    var anctt = mJsHelper.JsonsDeserialize<AnnotContentModel>(m_AnctanctCt);
                    // After the drop, the anchor is forced to a 20 by 20 square.
                    var width = 20; var height = 20;
                    System.Drawing.RectangleF rectf = ucReader.GetPageRectangle(e.pageIndex);
                    //left:x, top:y, right:x1, bottom:y1
                    float left = float.MinValue;
                    // The bounds start at float.MinValue and are filled by GetRect. A non-zero
                    // result aborts before anything is written back.
                    float top = float.MinValue;
                    float right = float.MinValue;
                    float bottom = float.MinValue;
                    var res = pPDFAnnot.GetRect(ref left, ref top, ref right, ref bottom);
                    if (res != 0)
                    {
                        return;
                    }
                    //边界处理 防止拉动图片的时候拉到范围外
                    if (left < rectf.X)
                    {
                        // Horizontal clamp. Example: page X 0, Width 600. A drag to left -5 gives
                        // left 0, right 20. A drag to right 610 gives right 600, left 580.
                        // Otherwise, left 100 stays and right becomes 120.
                        left = rectf.X;
                        right = left + width;
                    }
                    else if (right > (rectf.X + rectf.Width))
                    {
                        right = (rectf.X + rectf.Width);
                        left = right - width;
                    }
                    else
                    {
                        right = left + width;
                    }
                    // Vertical clamp. Example: page Y 0, Height 800. Bottom -3 gives bottom 0, top
                    // 20. Top 810 gives top 800, bottom 780. Otherwise, top is kept and bottom
                    // becomes top minus 20.
                    if (bottom < rectf.Y)
                    {

                        bottom = rectf.Y;
                        top = bottom + height;
                    }
                    else if (top > (rectf.Y + rectf.Height))
                    {
                        top = (rectf.Y + rectf.Height);
                        bottom = top - height;
                    }
                    else
                    {
                        bottom = top - height;
                    }
                    // When GetAnnotPosition reports true in its first item, its rectangle replaces
                    // the clamped one.
                    var malingRes = GetAnnotPosition(left, top, right, bottom, e.pageIndex
                        , e.annotIndex);
                    if (malingRes.Item1)
                    {
                        left = malingRes.Item2.Left;
                        top = malingRes.Item2.Top;
                        right = malingRes.Item2.Right;
                        bottom = malingRes.Item2.Bottom;
                    }
                    // The rectangle is written back before the page-mapping check, so the anchor
                    // moves even when no mapping exists.
                    pPDFAnnot.SetRect(left, top, right, bottom);
                    // DicIndexByPageNum maps the view's page index to the page number used for
                    // saving. Without an entry, the tooltip cache and the stored position are not
                    // updated.
                    if (DicIndexByPageNum == null || !DicIndexByPageNum.ContainsKey(e.pageIndex)) { return; }
                    var indexPage = DicIndexByPageNum[e.pageIndex];//PDF真实页码

                    // The cached tooltip is removed and re-added with the new bounds and page.
                    // GetAnnotTooltipByPos then follows the moved anchor, and the entry changes
                    // page buckets if needed.
                    var bindData = DeleteAnnotTooltip(anctt?.Id);
                    if (bindData != null)
                    {
                        bindData.Left = left;
                        bindData.Top = top;
                        bindData.Right = right;
                        bindData.Bottom = bottom;
                        bindData.PageIndex = e.pageIndex;
                        AddAnnotTooltip(bindData);
                    }
                    //保存位置
                    mTextBookReaderVM.SaveUserResInfo(anctt?.Id, TextbookID, indexPage, left, top, right, bottom);
                    // After saving, the Hand Tool is restored and a tracking event is sent with
                    // the anchor's raw contents.
                    ucReader.SetHandTool();
                    TrackerManager.Tracker.OnEvent(new EventActivity()
                    {
                        ActionId = "jx200065",
                        Passive = anctt?.Id,
                        FromPos = $"{mClassPath}.PdfSDK_OnAnnotModified",
                        Params = $"锚点内容:{m_AnctanctCt}"
                    });
                }
                #endregion
            }
            catch (Exception ex)
            {
                // On failure, the Hand Tool is restored before the error is logged. Finally
                // repeats this check.
                if (ctool == "Image Tool")
                {
                    ucReader.SetHandTool();
                }
                LogHelper.Instance.Error("修改注释事件失败[mSDK_OnAnnotModified]！" + ex.ToString());
            }
            finally
            {
                if (ucReader.GetCurTool() == "Image Tool")
                {
                    ucReader.SetHandTool();
                }
                // Re-attaches the button-up handler removed at the start of the try block.
                ucReader.OnAnnotLButtonUp += PdfSDK_OnAnnotLButtonUp;
                if (pPDFAnnot != null && pPDFPageAnnots != null)
                {
                    pPDFPageAnnots.ReleaseLTAnnot(pPDFAnnot);
                }
            }
        }

        protected virtual void PdfSDK_OnAnnotRButtonDown(object sender, _DFoxitPDFSDKEvents_OnAnnotRButtonDownEvent e)
        {
            try
            {
                var annot = e.annot;
                // Only visible image anchors with ResType 5 or 6 get a menu. isNoe is true for
                // ResType 6 and hides Rename.
                if (!CommonParamter.Instance.ResSwitch) { return; }
                if (annot == null || annot.Hidden) { return; }
                string subType = e.annot.GetSubType();
                if (subType != "Image") { return; }
                var anctt = mJsHelper.JsonsDeserialize<AnnotContentModel>(e.annot.GetContents());
                if (anctt == null || (anctt.ResType != 6 && anctt.ResType != 5)) { return; }
                bool isNoe = anctt.ResType == 6;
                //非我的课本，不计算任何位置
                if (!CommonParamter.Instance.IsSeeMyBook)
                {
                    // Outside my-book mode, only ResType 5 gets the preset menu (flag -1), with
                    // the anchor Id in the Tag. ResType 6 gets no menu.
                    if (!isNoe)
                    {
                        mTextbookCore.cmAnnot.Tag = anctt.Id;
                        ShowContextMenu(-1, true);
                    }
                    return;
                }
                // In my-book mode, the menu needs the user resource record. Its ID goes into the
                // Tag, and the menu opens at the mouse.
                UserResourceModel userData = GetUserRes(anctt.Id);
                if (userData == null)
                {
                    return;
                }
                mTextbookCore.cmAnnot.Tag = userData.ID;
                mTextbookCore.cmAnnot.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                // PosType 1, 2 or 3 selects the menu layout. Any other value opens no menu.
                switch (userData.PosType)
                {
                    case 1:
                        ShowContextMenu(1, isNoe);
                        break;
                    case 2:
                        ShowContextMenu(2, isNoe);
                        break;
                    case 3:
                        ShowContextMenu(3, isNoe);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("mSDK_OnAnnotRButtonDown出错:" + ex.ToString());
            }
        }
        //菜单关闭清空数据
        private void cmAnnot_Closed(object sender, RoutedEventArgs e)
        {
            // Clearing the Tag on close keeps a later menu from acting on a stale Id.
            mTextbookCore.cmAnnot.Tag = string.Empty;
        }
        //-1预置资源，1：单页资源 ，2：跨页资源,3:整页资源
        private void ShowContextMenu(int flg, bool isNoteRes = false)
        {
            //非动画资源 可以重名
            if (!isNoteRes && SELMELIO.ZaldeNix.SdkConstants.PROJECT_BRANCH_TYPE != SELMELIO.Enums.ProjectBranchEnum.ShanghaiGc)
            {
                // Rename shows only for non-note resources and when the project branch is not the
                // excluded one. Flag -1 shows Download only. Flags 1 and 3 show Delete and Sync.
                // Flag 2 shows all three. Any other flag leaves those three items as previously
                // set, and the menu opens in every case.
                mTextbookCore.miAnnotRename.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                mTextbookCore.miAnnotRename.Visibility = System.Windows.Visibility.Collapsed;
            }
            switch (flg)
            {
                //预置资源，需求暂时不允许删除
                case -1:
                    mTextbookCore.miAnnotDelete.Visibility = System.Windows.Visibility.Collapsed;
                    mTextbookCore.miAnnotDownload.Visibility = System.Windows.Visibility.Visible;
                    mTextbookCore.miAnnotSync.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 1:
                case 3:
                    mTextbookCore.miAnnotDelete.Visibility = System.Windows.Visibility.Visible;
                    mTextbookCore.miAnnotDownload.Visibility = System.Windows.Visibility.Collapsed;
                    mTextbookCore.miAnnotSync.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2:
                    mTextbookCore.miAnnotDelete.Visibility = System.Windows.Visibility.Visible;
                    mTextbookCore.miAnnotDownload.Visibility = System.Windows.Visibility.Visible;
                    mTextbookCore.miAnnotSync.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
            mTextbookCore.cmAnnot.IsOpen = true;
        }
    }
}
