/*
 * Handles the textbook reader window's operator-menu commands, touch gestures over the PDF view,
 * annotation press and release, loading resources onto pages, and full-text search. Touch and
 * annotation handlers share flags (IsLeftMouseDown, mTouchUpFlg) that a delayed background task
 * checks again later, so a release that arrives before the delay ends cancels the long-press
 * action. Annotation press and release work together through mOnAnnotLBtnDownDragResId and a
 * temporary switch to the image tool, so a draggable image resource opens on release only when
 * that same annotation was pressed. Resource lists arrive through ResInfo_PushCollection and are
 * split per page. AddNQResList or AddUserResList then update each page's counts and register its
 * annotations inside one database transaction per page. Search runs off the UI thread and sends
 * each page's results back through the Dispatcher.
 */
using FoxitPDFSDKProLib;
using SELMELIO.Enums;
using SELMELIO.SelvaRa.Object;
using SELMELIO.Models;
using SELMELIO.ZaldeNix;
using SELMELIO.Player;
using SELMELIO.Reader.OLControl;
using SELMELIO.Reader.Wrapper;
using SELMELIO.Utilities;
using lanvoto.models;
using lanvoto.reader.Common;
using lanvoto.reader.Helpers;
using SELMELIO.Reader.Model;
using lanvoto.reader.Object;
using lanvoto.reader.View.Windows;
using lanvoto.reader.ViewModel;
using lanvoto.utility.Models;
using lanvoto.utility.WindowsHelper;
using lanvoto.utility.WinOnline;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using SELMELIO.Controls.LedDigital;
using SELMELIO.DataAccess.AuditingResource;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.ExtendDevelop.Audit;
using SELMELIO.SelvaRa.ExtendDevelop.Main;
using SELMELIO.SelvaRa.ExtendDevelop.Utility;
using SELMELIO.Reader.BLL;
using SELMELIO.Reader.View.Car;
using SELMELIO.Reader.View.Textbook.LeftMenue;
using SELMELIO.Reader.View.UserControls;
using SELMELIO.Windows;
using lanvoto.models.AnnotModels;
using lanvoto.reader.Enums;
using lanvoto.reader.Interface;
using lanvoto.reader.ViewModel.AnnotPanel;
using lanvoto.utility.Enums;
using lanvoto.utility.Paramter;
using SELMELIO.SelvaRa.Paramter;
using System.Threading;
using lanvoto.dao;
using SELMELIO.Reader.BLL.Apps;
using SELMELIO.Reader.BLL.Webs;
using lanvoto.reader.Localization.Resources;
using lanvoto.utility;
using SELMELIO.Windows.Converters;
using lanvoto.reader.Enums.RightCentent;
using SELMELIO.Reader.WrapperModel;
using lanvoto.reader.View.Widgets.UCPasswordPlugin;
using SELMELIO.Reader.View.UserControls.Audio;
using SELMELIO.SelvaRa.ExtendDevelop.Note;
using SELMELIO.Threading;
using SELMELIO.Data;
using lanvoto.reader.View.Widgets.UCSpotLightPlugin;
using lanvoto.utility.Helpers;
using lanvoto.dao.Textbook;
using lanvoto.dao.User;
using SELMELIO.SelvaRa.Common;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        /// <summary>
        /// Backing field for TargetRowType; starts at the first operation row.
        /// </summary>
        private OperRowType TargetOperRowType = OperRowType.OperRow1;
        public OperRowType TargetRowType
        {
            get
            {
                return TargetOperRowType;
            }
            set
            {
                // Setting the row also pushes it to the overlay and the ribbon so all three stay
                // in step; writing the field directly would leave them on the old row.
                TargetOperRowType = value;
                this.mTextbookOverlay.TargetRowType = TargetOperRowType;
                ucRibbon3.TargetRowType = TargetOperRowType;
            }
        }

        private void TextbookOverlay_OnOperatorMenueClicked(OperatorMenueType e)
        {
            // The menu actions run on a background task, so this handler returns at once and the
            // actions below run off the UI thread.
            Task.Factory.StartNew(() =>
            {
                // Every menu choice, including ones that hit the default case, first resets the
                // reader to the hand tool.
                ucReader.SetHandTool();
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

                    case OperatorMenueType.Courseware:
                        {
                            // A page number of 0 or less gives no current chapter (null), while
                            // the textbook's full chapter list is loaded in either case.
                            int curPage = mTextbookHelper.GetCurPageNum();
                            CurrentChapterInfo = curPage > 0 ? mTextBookReaderVM.GetChapterInfo(TextbookID, curPage) : null;
                            CurrentChaptersInfo = lanvoto.reader.Helpers.ChapterInfoHelpers.GetChapterInfo(TextbookID);
                        }
                        break;

                    case OperatorMenueType.Logo:

                        //退出编辑模式
                        QuiteEdit();
                        break;

                    default:
                        break;
                }

            });
        }

        #region 手势点击事件
        /// <summary>
        ///  按住1.5秒后，手形工具切换为文本选择工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FoxitPDFReader_FoxitTouchDown(object sender, FoxitTouchEventArgs e)
        {
            // A second touch-down while one is still pending is ignored, so only one long-press
            // timer runs at a time.
            if (IsLeftMouseDown)
            {
                return;
            }

            IsLeftMouseDown = true;
            Task.Factory.StartNew(() =>
            {
                // Waits 1.5 s off the UI thread; if FoxitPDFReader_FoxitTouchUp cleared
                // IsLeftMouseDown in the meantime, nothing happens.
                Thread.Sleep(1500);
                if (IsLeftMouseDown)
                {
                    Dispatcher.BeginInvoke((Action)delegate()
                    {
                        // Only the hand tool is switched to text selection, with EntryTouch
                        // recording the switch; with any other tool the flag is cleared so the
                        // next touch-down is not ignored.
                        if (ucReader.GetCurTool() == "Hand Tool")
                        {
                            EntryTouch = true;
                            ucReader.SetCurTool("Select Text Tool");
                            VisualHelper.CorrectMouseCapture(ucReader);
                            
                        }
                        else
                        {//笔
                            IsLeftMouseDown = false;
                        }
                    });
                }
            });  
        }

        /// <summary>
        /// 为什么要把下面的绘制线放到ring的消息中，主要是为了白板书写的时候盘面和白板笔画不统一
        /// 现在模拟触屏，touchmove消息和mousemove消息不同时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FoxitPDFReader_FoxitTouchMove(object sender, SELMELIO.Reader.Wrapper.FoxitTouchEventArgs e)
        {
            // The guide line follows the finger only between touch-down and touch-up, and not
            // while the spotlight is shown.
            if (!IsLeftMouseDown)
            {
                return;
            }
            if (mIsSpotlightShow)
            {
                return;
            }

            mTextbookOverlay.SetLinePos((float)(e.ScreenPos.X), (float)(e.ScreenPos.Y));
            mTextbookOverlay.ShowLine();
        }

        private void FoxitPDFReader_FoxitTouchUp(object sender, FoxitTouchEventArgs e)
        {
            // Ends the gesture: hiding the line and clearing the flag also cancels a long-press
            // switch that is still waiting.
            mTextbookOverlay.HideLine();
            IsLeftMouseDown = false;
        }
        #endregion

        #region 下面这个区域是对书本操作的解决方案【ucReader，mSDK事件】

        /// <summary>
        /// Set to 0 on annotation touch-down and to 1 on touch-up; the delayed check in
        /// FoxitPDFReader_IAnnotTouchDown reads it to tell a hold from a tap.
        /// </summary>
        public int mTouchUpFlg;
        /// <summary>
        /// These fields hold the annotation, its page index, its parsed content and its index when
        /// a touch is held past 350 ms. They are reset to null and -1 when the touch is released
        /// sooner.
        /// </summary>
        FoxitPDFSDKProLib.PDFAnnot mAnnotDragInstance;
        int mAnnotDragSPage;
        AnnotContentModel mAnnotContentDragInstance;
        private int mAnnotDragIndex;

        private void FoxitPDFReader_IAnnotTouchDown(object sender, AnnotTouchEventArgs e, int nIndex)
        {
            mTouchUpFlg = 0;
            Task.Factory.StartNew(() =>
            {
                // If no touch-up arrives within 350 ms, the press counts as a hold: the
                // annotation's details are stored and the line is shown at the touch point through
                // the Dispatcher.
                Thread.Sleep(350);
                if (mTouchUpFlg == 0)
                {
                    mAnnotDragInstance = e.annot;
                    mAnnotDragSPage = e.PageIndex;
                    mAnnotContentDragInstance = e.annotContent;
                    mAnnotDragIndex = nIndex;

                    Dispatcher.BeginInvoke((Action)delegate()
                    {
                        mTextbookOverlay.SetLinePos((float)(e.ScreenPos.X), (float)(e.ScreenPos.Y));
                        mTextbookOverlay.ShowLine();
                    });
                }
                else
                {
                    // Released before 350 ms: the captured annotation data is cleared.
                    mAnnotDragInstance = null;
                    mAnnotDragIndex = -1;
                    mAnnotDragSPage = -1;
                    mAnnotContentDragInstance = null;
                }
            });
        }

        private void FoxitPDFReader_IAnnotTouchUp(object sender, AnnotTouchEventArgs e)
        {
            mTouchUpFlg = 1;
            mTextbookOverlay.HideLine();
        }

        /// <summary>
        /// 锚点鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PdfSDK_OnAnnotLButtonDown(object sender, AnnotTouchEventArgs e)
        {
            try
            {
                PDFAnnot annot = e.annot;
                // Does nothing when resources are switched off or the annotation is missing or
                // hidden.
                if (!CommonParamter.Instance.ResSwitch || annot == null || annot.Hidden)
                {
                    return;
                }
                String sSubType = annot.GetSubType();
                String curTool = ucReader.GetCurTool();

                // Outside IsSeeMyBook mode, e.bDefault is cleared for every press that gets this
                // far.
                if (!CommonParamter.Instance.IsSeeMyBook)
                {
                    e.bDefault = false;
                }

                // A hit with the eraser tool is handled entirely by IsRubberToolClear and ends
                // processing here.
                if (IsRubberToolClear(curTool, sSubType, e.x, e.y))
                {
                    return;
                }

                // The annotation's contents are read as JSON. When this yields null, processing
                // stops right after the temporary-annotation check below.
                var annotContent = mJsHelper.JsonsDeserialize<AnnotContentModel>(annot.GetContents());

                // Pressing the temporary audit annotation, whose Item3 name equals the content Id,
                // removes it.
                if (auditTempAnnotInfo != null)
                {
                    if (auditTempAnnotInfo.Item3 !=null && annotContent != null && annotContent.Id == auditTempAnnotInfo.Item3.Name)
                    {
                        DeleteTempAnnot();
                    }
                }

                if (annotContent == null) return;
                if (curTool == "Hand Tool" && sSubType == "Image")
                {
                    // Resource types 5 and 6 on a draggable image in IsSeeMyBook mode start a drag
                    // here instead of opening.
                    if (annotContent.ResType == 5 || annotContent.ResType == 6)
                    {
                        if (CommonParamter.Instance.IsSeeMyBook && IsAnnotDraggable(annot))
                        {
                            // Records which resource was pressed and switches to the image tool.
                            // PdfSDK_OnAnnotLButtonUp later sees the image tool plus a matching id
                            // and then opens the resource.
                            mOnAnnotLBtnDownDragResId = annotContent.Id;
                            ucReader.SetImageTool();
                            System.Drawing.Point point = MouseMonitorHelper.GetMousePoint();
                            PointF from = default(PointF);
                            int nPageIndex = 0;
                            // Returns without setting an offset when the mouse is not over a page.
                            if (!ucReader.GetPageMousePoint(ref from, ref nPageIndex))
                            {
                                return;
                            }
                            int iPageX = 0;
                            int iPageY = 0;
                            // Converts the annotation's page coordinates to client and then screen
                            // coordinates. offsetX and offsetY hold how far the mouse sits from
                            // that point: mouse at (500, 300) and annotation at (480, 290) give
                            // (20, 10).
                            if (ucReader.ConvertPageCoordToClientCoord(nPageIndex, new System.Drawing.Point((int)e.x, (int)e.y), ref iPageX, ref iPageY))
                            {
                                System.Drawing.Point pointOnWindow = ucReader.PointToScreen(new System.Drawing.Point(iPageX, iPageY));
                                this.offsetX = point.X - pointOnWindow.X;
                                this.offsetY = point.Y - pointOnWindow.Y;
                                // The guide line is placed 4 px to the right of and 3 px below the
                                // annotation's screen point.
                                mTextbookOverlay.SetLinePos((float)(pointOnWindow.X + 4), (float)(pointOnWindow.Y + 3));
                                mTextbookOverlay.ShowLine();
                            }
                            return;
                        }
                    }
                }

                //手形手抬起时判断锚点类型是否为资源标记
                var curTool1 = ucReader.GetCurTool();
                // Image annotations that did not start a drag open their resource on press under
                // the hand tool, and e.bDefault is cleared.
                if (CommonParamter.Instance.ResSwitch && curTool1 == "Hand Tool" && sSubType == "Image")
                {
                    OpenAnnotRes(annotContent);
                    e.bDefault = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and e.bDefault is cleared for that press.
                SELMELIO.Logs.LogHelper.Instance.Error("锚点鼠标按下事件失败[mSDK_OnAnnotLButtonDown]！" + ex);
                e.bDefault = false;
            }
        }

   

        /// <summary>
        /// Click events from the reader control go through the same release logic as a mouse-up.
        /// </summary>
        private void ucReader_OnAnnotClicked(object sender, AnnotEventArgs e)
        {
            PdfSDK_OnAnnotLButtonUp(sender, e.tAnnotWarp);
        }

        /// <summary>
        /// 锚点鼠标抬起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PdfSDK_OnAnnotLButtonUp(object sender, AnnotTouchEventArgs e)
        {
            //只有生成新锚点需要删除，打开已有的锚点资源时，不应该删除
            ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
            // The unsubscribe above runs before any early return, so every release removes the
            // PdfSDK_OnAnnotModified handler.
            PDFAnnot annot = e.annot; 
            if (!CommonParamter.Instance.ResSwitch || annot == null || annot.Hidden)
            {
                return;
            }
            var sSubType = e.annot.GetSubType() as string;
            var annotContent = mJsHelper.JsonsDeserialize<AnnotContentModel>(e.annot.GetContents());
            if (annotContent == null)
            {
                return;
            }

            // A pending hot warning uses up this release: the warning rectangle is hidden and no
            // resource is opened.
            if (isHotWaring)
            {
                mTextbookOverlay.HideWaringRect();
                isHotWaring = false;
                return;
            }
            //手形手抬起时判断锚点类型是否为资源标记
            var curTool = ucReader.GetCurTool();
            // The image tool is what PdfSDK_OnAnnotLButtonDown selects for a draggable resource.
            // The hand tool is restored whether or not the ids match.
            if (CommonParamter.Instance.ResSwitch && curTool == "Image Tool" && sSubType == "Image")
            {
                ucReader.SetHandTool();

                // Opens only when the released annotation is the one pressed; the id is cleared
                // first, so another release opens nothing until a new press records an id.
                if (mOnAnnotLBtnDownDragResId == annotContent.Id)
                {
                    mOnAnnotLBtnDownDragResId = string.Empty;
                    OpenAnnotRes(annotContent);
                }
            }
        }
        #endregion

        #region   如果是个人版，上报错误日志和资源访问量

        private void SetUserOperationHistory(String strBookid, string strUserid)
        {
        }

        private void SaveReportFail()
        {
            #region
            try
            {
                if (mApiNoResponsedInfos != null && mApiNoResponsedInfos.Count > 0)
                {
                    mApiNoResponsedInfos.Clear();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("将错误日志上报失败[SaveReportFail]！" + ex);
            }
            #endregion
        }


        #endregion

        #region 笔记资源添加通知事件
        /// <summary>
        /// 新添加的锚点通知事件
        /// </summary>
        /// <param name="noteRes"></param>
        /// <param name="resid">资源id</param>
        public virtual void NoteRes_PushNoteCollection(object noteRes,long resid)
        {
            // Only a non-empty List<NotelisModel> is processed; any other object, or an empty
            // list, is ignored.
            var annots = noteRes as List<NotelisModel>;
            if (annots == null || annots.Count == 0)
            {
                return;
            }

            // With mNoteSelectType 0 the first note must be a highlight, otherwise an underline.
            // Only annots[0] decides whether the whole list is added.
            if (mNoteSelectType == 0 ? annots[0].style == (int)AnnotType.Highlight : annots[0].style == (int)AnnotType.Underline)
            {
                AddMarksAmoutToNoteList(annots, resid);
            }
        }


        #endregion

        #region 资源添加通知事件

        /// <summary>
        /// 左侧菜单资源加载，非锚点加载
        /// </summary>
        /// <param name="obj"></param>
        public virtual void AddNQResList(object obj, String textBookId, int curPageNum, int pageCount)
        {
            // The work runs on a background task and the method returns before it finishes.
            // Because the lambda is async, the task that is started completes at its first await,
            // not when the list has been processed.
            Task.Factory.StartNew(async () =>
            {

                // A null argument, or one that is not a List<ResourcesModel>, ends the task.
                var lst = obj as List<ResourcesModel>;
                if (lst == null)
                {
                    return;
                }

                var item = mAnnotLocationDao.GetResourcesByPageNum(curPageNum, textBookId);
                // Stays -1 when the page has no stored row, so the count minus newNum passed below
                // is Count + 1; for example, 4 resources give 5.
                int newNum = -1;
                if (item != null)
                {
                    newNum = item.NewNum;
                }

                int noteCount = 0;

                //查询当前页码笔记数量
                noteCount = int.Parse(await ContentAnalyzerHelper.GetResultAsync(() =>
                {
                    // The page's note count comes from annotDao through ContentAnalyzerHelper,
                    // returned as text and parsed back to an int.
                    return this.annotDao.GetQueryNoteResCount((new NotelistModel()
                    {
                        CurPagenum = curPageNum,
                        Tbid = textBookId

                    })).ToString();

                }));

                // The list panel's Paragraph1 resource receives the page number, the resource
                // total, the total minus newNum, and the note count.
                var paragraph = (IParagraph)annotlistUc.Resources["Paragraph1"];
                paragraph.SetHasTotal(curPageNum, lst.Count, lst.Count - newNum, noteCount);

                // All annotations for this page are registered inside one SQLite transaction,
                // which is committed after the loop.
                using (SQLiteDataAccess dataAccess = CommonDataAccess.Instance.getDataAccess())
                {
                    dataAccess.BeginTransaction();
                    lst.ForEach(m =>
                    {
                        if (CommonParamter.Instance.IsSeeMyBook)
                        {
                            // In IsSeeMyBook mode each resource is reported with an empty
                            // callback; ResId must be numeric text, or int.Parse throws.
                            AnalyzeUtility.PostInfo(int.Parse(m.ResId), (s) => { }, m.ResTypeEnum, m.TbId);
                        }

                        PdfAnnotationEntity annot = AddToManageAnnots(m);

                        // When GetDlgCtrlID is above 0, curPageNum is used as the page index
                        // unchanged; otherwise it is reduced by one, so page 5 becomes 5 or 4.
                        int curPageIndex = ucReader.GetDlgCtrlID() > 0 ? curPageNum : curPageNum - 1;
                        AnnotHelper.ProcessAnnot(annot, curPageIndex, textBookId);
                    });
                    dataAccess.Commit();
                }
            });
        }

        /// <summary>
        /// Works like AddNQResList for user resources, but also collects (Id, ExZynrlID) pairs to
        /// upload after the transaction commits.
        /// </summary>
        public virtual void AddUserResList(object obj, String textBookId, int curPageNum, int pageCount)
        {
            Task.Factory.StartNew(async () =>
            {
               
                List<UserResourceModel> UserResourceModelList = obj as List<UserResourceModel>;
                if (UserResourceModelList == null)
                {
                    return;
                }


                var item = mAnnotLocationDao.GetResourcesByPageNum(curPageNum, textBookId);
                int newNum = -1;
                if (item != null)
                {
                    newNum = item.NewNum;
                }


                int noteCount = 0;

                noteCount = int.Parse(await ContentAnalyzerHelper.GetResultAsync(() =>
                {
                    var result = this.annotDao.GetQueryNoteResCount((new NotelistModel()
                    {
                        CurPagenum = curPageNum,
                        Tbid = textBookId

                    }));

                    return result.ToString();

                }));
                var paragraph = (IParagraph)annotlistUc.Resources["Paragraph1"];
                paragraph.SetHasTotal(curPageNum, UserResourceModelList.Count, UserResourceModelList.Count - newNum, noteCount);

                List<Tuple<string, string>> lstUserResCreateDataResult = new List<Tuple<string, string>>();

                using (SQLiteDataAccess dataAccess = CommonDataAccess.Instance.getDataAccess())
                {
                    dataAccess.BeginTransaction();
                    UserResourceModelList.ForEach(m =>
                    {
                        PdfAnnotationEntity annot = AddToManageAnnots(m);

                        if (CommonParamter.Instance.IsSeeMyBook)
                        {
                            // Fragments are reported under their display type name, and all other
                            // resources under their own type name.
                            string txt_id = m.ResTypeEnum == ResTypeEnum.Fragment ? m.DisplayResTypeEnum.ToString() : m.ResTypeEnum.ToString();

                            AnalyzeUtility2.Instance.PostInfo(m.ExZynrlID, (s) => { }, txt_id, m.Tbid);
                            lstUserResCreateDataResult.Add(new Tuple<string, string>(m.Id, m.ExZynrlID));
                        }


                        // Same page-index rule as in AddNQResList: curPageNum, or curPageNum - 1
                        // when GetDlgCtrlID is not above 0.
                        int curPageIndex = ucReader.GetDlgCtrlID() > 0 ? curPageNum : curPageNum - 1;
                        AnnotHelper.ProcessAnnot(annot, curPageIndex, textBookId);
                    });
                    dataAccess.Commit();



                    // Uploads run only after Commit, and are skipped entirely when DataStatistic
                    // is null.
                    lstUserResCreateDataResult.ForEach(m => DataStatistic?.UploadCreateResData(m.Item1, m.Item2));
                }
            });
        }

        /// <summary>
        /// 资源添加通知事件
        /// </summary>
        /// <param name="resres"></param>
        /// <param name="textBookId"></param>
        public virtual void ResInfo_PushCollection(object resres, String textBookId)
        {
            // Item1 lists the page numbers that have resources, and its count drives the per-page
            // loop.
            var tuplePageInfo = mAnnotLocationDao.GetResourcePageList(textBookId);
            int pageCount = tuplePageInfo.Item1.Count;
            if (pageCount == 0)
            {
                // With no pages the paging callback runs, and the loop below does nothing.
                SetPagingControlCallBack();
            }

            // resres is one of two list types. The cast that does not match yields null, so only
            // one of the two branches runs for each page.
            var lstNQRes = resres as List<ResourcesModel>;//非询题资源-
            var lstUserRes = resres as List<UserResourceModel>;
            // Resources are matched against the TextBookID of the PDF currently opened, taken from
            // OpenPDFFileParamter.
            var paramter = OpenPDFFileParamter.CurrentPDFParamter;
            Task.Factory.StartNew(() =>
            {
                // Pages are processed in parallel, and each call starts its own background task,
                // so pages can finish in any order. The 1-based position nIndex + 1 is passed as
                // pageCount.
                Parallel.For(0, pageCount, (nIndex, ParallelLoopState) =>
                {
                    var nPageNum = tuplePageInfo.Item1[nIndex];
                    if (lstNQRes != null && lstNQRes.Count > 0)
                    {
                        var newLstNQRes = lstNQRes.Where(resModel => resModel.PageNum == nPageNum && resModel.TbId == paramter.TextBookID);
                        AddNQResList(newLstNQRes != null ? newLstNQRes.ToList() : null, paramter.TextBookID, nPageNum, nIndex + 1);
                    }

                    if (lstUserRes != null && lstUserRes.Count > 0)
                    {
                        var newLstUserRes = lstUserRes.Where(userModel => userModel.PageNum == nPageNum && userModel.Tbid == paramter.TextBookID);
                        AddUserResList(newLstUserRes != null ? newLstUserRes.ToList() : null, paramter.TextBookID, nPageNum, nIndex + 1);
                    }
                });
            });
        }
        #endregion

        #region PDF文本搜索相关

        private async void BtnTextSearch_ExecuteSearch(object sender, TextSearchViewModel data)
        {
            try
            {
                // No search runs when the book is opened with a limit; blank input shows a prompt
                // instead.
                if (OpenBookWithLimit) return;
                if (string.IsNullOrWhiteSpace(data.TextInput))
                {
                    CustomMessageBox.Info("请输入有效的内容", "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }

                String pdfPath = this.ucReader.GetFilePath();
                if (string.IsNullOrWhiteSpace(pdfPath)) return;

                // Detaching the handler stops repeated search clicks from starting a second search
                // while this one runs. The finally block removes it again before re-adding it, so
                // exactly one subscription remains, including after the early returns above.
                mTextbookOverlay.mSearchWindow.ExecuteSearch -= this.BtnTextSearch_ExecuteSearch;
                // The search itself runs off the UI thread.
                await SELMELIO.Threading.TaskEx.Run(() =>
                {
                    this.Internal_ExecuteSearch(data, pdfPath);
                });
            }
            finally
            {
                this.mTextbookOverlay.mSearchWindow.ExecuteSearch -= this.BtnTextSearch_ExecuteSearch;
                this.mTextbookOverlay.mSearchWindow.ExecuteSearch += this.BtnTextSearch_ExecuteSearch;
            }
        }

        private void Internal_ExecuteSearch(TextSearchViewModel data, String pdfPath)
        {
            // Clears earlier results and records the searched text on the UI thread, waiting for
            // this to finish before searching.
            Dispatcher.Invoke((Action)(() =>
            {
                data.SearchResultList.Clear();
                data.HandledTextInput = data.TextInput;
            }));

            // The input passes through ReplaceHighlightCharacter before matching, and hits in this
            // textbook's user resources are merged into the same page-keyed results.
            var searchResultItems = PDFSearchHelper.GetSearchResult(data.MatchWholeWord, data.MatchCase, data.ReplaceHighlightCharacter(data.TextInput), pdfPath);
            PDFSearchHelper.AddUserResult(searchResultItems, data.ReplaceHighlightCharacter(data.TextInput), data.MatchWholeWord, data.MatchCase, this.TextbookID);
            data.searchResultItems = searchResultItems;
            foreach (var pageResultItem in searchResultItems)
            {
                int pageIndex = pageResultItem.Key;
                PageLink pageLink = this.ucReader.GetPageinksFast(pageIndex);
                // Each page's hits become text rectangles using that page's links and the factor
                // 0.375.
                SELMELIO.Windows.Media.TextRectItem[] textRects = GetTextRects(pageResultItem.Value, 0.375f, pageLink);

                // PageIndex is 0-based and PageNo is one higher, so index 0 is page 1.
                PDFTextSearchResult searchresult = new PDFTextSearchResult()
                {
                    PageIndex = pageIndex,
                    PageNo = pageIndex + 1,
                    ResultItems = textRects
                };

                // Each page's result is added and the count updated on the UI thread as soon as
                // that page is done.
                Dispatcher.Invoke((Action)(() =>
                {
                    data.SearchResultList.Add(searchresult);

                    //更新查询结果数量
                    data.ResultCount = data.SearchResultList.Count;
                }));

                //增加UI的响应时间,没必要等所有页都计算完成后再更新UI
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// 文本搜索定位到指定页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void BtnTextSearch_LocateToPage(object sender, PDFTextSearchResult data)
        {
            // A result on the current page only refreshes its highlight position; for any other
            // page the view scrolls to it.
            if (data.PageIndex == CurrentPageIndex)
            {
                RefreshDisplayPdfSearchResultLocation(data);
                return;
            }

            ScrollToPage(data.PageIndex);
        }

        /// <summary>
        /// 文本搜索清空结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void BtnTextSearch_ClearResult(object sender, TextSearchViewModel data)
        {
            // Loops over a copy so that removing entries inside the loop does not change the
            // collection being iterated. Highlights are cleared only while ucReader exists, but
            // entries are removed in either case.
            foreach (var result in PdfSearchResultList.ToList())
            {
                var pageNo = result.PageNo;

                if (ucReader != null)
                {
                    ucReader.ClearDisplayPdfSearchResult(pageNo);
                }

                PdfSearchResultList.Remove(result);
            }
        }
        #endregion

        //搜索需要高亮
        #region  搜索词下一个显示高亮

        private async void TextbookOverlay_OnSearchNext(TextSearchViewModel textSearchViewModel)
        {
            // Runs the full search again and keeps only the page the view model is on; CurPageNum
            // is 1-based, so page 3 looks up key 2.
            var pdfPath = this.ucReader.GetFilePath();
            if (string.IsNullOrWhiteSpace(pdfPath))
            {
                return;
            }
            var searchResultItems = PDFSearchHelper.GetSearchResult(textSearchViewModel.MatchWholeWord,
                textSearchViewModel.MatchCase,
                textSearchViewModel.ReplaceHighlightCharacter(textSearchViewModel.TextInput), pdfPath);
            PDFSearchHelper.AddUserResult(searchResultItems,
                textSearchViewModel.ReplaceHighlightCharacter(textSearchViewModel.TextInput),
                textSearchViewModel.MatchWholeWord, textSearchViewModel.MatchCase, this.TextbookID);

            var pageResultItem = searchResultItems.FirstOrDefault(t => t.Key == textSearchViewModel.CurPageNum - 1);

            // FirstOrDefault gives key 0 and a null value when no page matches; a real hit on page
            // index 0 has a value, so it is not taken for a missing match.
            if (pageResultItem.Key == default(int) && pageResultItem.Value == null)
            {
                return;
            }

            int pageIndex = pageResultItem.Key;
            PageLink pageLink = this.ucReader.GetPageinksFast(pageIndex);
            SELMELIO.Windows.Media.TextRectItem[] textRects = GetTextRects(pageResultItem.Value, 0.375f, pageLink);

            PDFTextSearchResult searchresult = new PDFTextSearchResult()
            {
                PageIndex = pageIndex,
                PageNo = pageIndex + 1,
                ResultItems = textRects
            };

            // The result list is replaced by this one page's result.
            await ContentAnalyzerHelper.GetResultAsync(() =>
            {
                textSearchViewModel.SearchResultList.Clear();
                textSearchViewModel.HandledTextInput = textSearchViewModel.TextInput;
                textSearchViewModel.SearchResultList.Add(searchresult);
                //增加UI的响应时间,没必要等所有页都计算完成后再更新UI
                Thread.Sleep(300);
                return searchresult;
            });
        }

        private void TextbookOverlay_OnSearchPrev(TextSearchViewModel textSearchViewModel)
        {

        }

        private void TextbookOverlay_OnTextSearchClose(TextSearchViewModel textSearchViewModel)
        {
            // Closing resets the view model to page 1 and refreshes its display of user resources.
            textSearchViewModel.CurPageNum = 1;
            textSearchViewModel.RefreshDisplayUserRes();
        }

        #endregion
    }
}
