/*
 * Drives a PDF reader control for textbook viewing: single and double page layout, stepped zoom,
 * page turns, annotation visibility and highlighting, and FDF import and export. Two dictionaries
 * given to the constructor translate between zero-based PDF page indices and printed page numbers;
 * jumps by number and the current-page queries go through them. Several actions also report an
 * analytics event tagged with the textbook id and this class's path. The first and last PDF pages
 * are treated specially, being clamped inward or blocked when the current page is computed or
 * turned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader.View.UserControls;
using SELMELIO.Threading;
using SELMELIO.Utilities;

namespace lanvoto.reader.TextbookUtils
{
    public sealed partial class TextbookHelper : IDisposable
    {
        private bool mIsOnAction;

        private string mTextbookId;
        /// <summary>
        /// Path prefix used as FromPos in analytics events; each event appends its method name.
        /// </summary>
        private readonly static string mClassPath = TrackerUtils.GetClassOrMethodFullPath("lantevan", "sdk", "reader", "TextbookUtils", "TextbookHelper");


        /// <summary>
        /// PDF真实文件中的索引
        /// </summary>
        public Dictionary<int, int> DicIndexByPageNum { get; private set; }

        /// <summary>
        /// Maps a printed page number to its zero-based PDF index and is read by GotoPageByPageNum
        /// and GetPageIndex; DicIndexByPageNum holds the reverse, index to page number.
        /// </summary>
        public Dictionary<int, int> DicPageNumByIndex { get; private set; }

        private JsonHelper mJsHelper = new JsonHelper();


        private TextbookHelper()
        {

        }

        /// <summary>
        ///构造函数
        /// </summary>
        public TextbookHelper(string bookId, Reader reader, Dictionary<int, int> actualPageMap,
            Dictionary<int, int> bookPageMap)
        {
            mJsHelper = new JsonHelper();
            this.mTextbookId = bookId;
            ucReader = reader;
            // The caller's dictionaries are stored by reference, so the caller's later changes to
            // them are seen here.
            DicIndexByPageNum = actualPageMap;
            DicPageNumByIndex = bookPageMap;
        }

        /// <summary>
        /// Toggles between single and double page view and returns the new layout. If any step
        /// throws, the error is logged and the initial value Double is returned.
        /// </summary>
        public TextbookPageLayout ChangePageLayout()
        {
            var textbookPageState = TextbookPageLayout.Double;

            //重绘页面,双页模式切换单页模式需要往前翻一页
            try
            {
                var isDoubleSheet = ucReader.IsDoubleSheet();

                ucReader.SetHandTool();

                if (isDoubleSheet)
                {
                    //单页
                    ucReader.SetSingeSheet();

                    var curPageIndex = ucReader.CurLeftPage;
                    var pageCount = ucReader.GetPDFPageCount();
                    // Leaving double mode at an end of the PDF moves one page inward; for example,
                    // with 10 pages, left index 0 goes to 1 and left index 9 goes to 8, while
                    // other indices stay.
                    if (curPageIndex == 0)
                    {
                        ucReader.GoToPage(1);
                    }
                    else if (curPageIndex == pageCount - 1)
                    {
                        ucReader.GoToPage(pageCount - 2);
                    }

                    TrackerManager.Tracker.OnEvent(new EventActivity()
                    {
                        ActionId = "jx200049",
                        Passive = mTextbookId,
                        FromPos = mClassPath + ".ChangePageLayout",
                    });

                    textbookPageState = TextbookPageLayout.Single;
                }
                else
                {
                    //双页
                    ucReader.SetDoubleSheet();
                    TrackerManager.Tracker.OnEvent(new EventActivity()
                    {
                        ActionId = "jx200050",
                        Passive = mTextbookId,
                        FromPos = mClassPath + ".ChangePageLayout",
                    });

                    textbookPageState = TextbookPageLayout.Double;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"单双页切换处理失败[imgBtnDoublePage_Click]！{ex.ToString()}");
            }

            return textbookPageState;
        }

        /// <summary>
        /// Raises the zoom by initZoomLevel × factor, capped at three times initZoomLevel, and
        /// returns the level set. For example, with init 100 the step is 25 and the cap 300; from
        /// 290 the next level would be 315, so 300 is set. A return at the cap sends no analytics
        /// event.
        /// </summary>
        public int ZoomIn(int initZoomLevel, double factor = 0.25)
        {
            var maxZommIn = initZoomLevel * 3;

            var current = ucReader.GetZoomLevel();
            // A level already above the cap is pulled back down to it.
            if (current > maxZommIn)
            {
                //最大3倍
                ucReader.SetZoom(maxZommIn);
                return maxZommIn;
            }

            var nextZoomIn = current + (int)(initZoomLevel * factor);
            if (nextZoomIn > maxZommIn)
            {
                //最大3倍
                ucReader.SetZoom(maxZommIn);
                return maxZommIn;
            }

            ucReader.SetZoom(nextZoomIn);

            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200047",
                Passive = mTextbookId,
                FromPos = mClassPath + ".ZoomIn",
            });
            return nextZoomIn;
        }

        /// <summary>
        /// Lowers the zoom by the same step but never below initZoomLevel. At or below that level
        /// nothing changes and the current level is returned. For example, with init 100 from 110
        /// the next level is 85, so 100 is set and returned without an event.
        /// </summary>
        public int ZoomOut(int initZoomLevel, double factor = 0.25)
        {
            var current = ucReader.GetZoomLevel();
            if (current <= initZoomLevel)
            {
                return current;
            }

            var nextZoomOut = current - (int)(initZoomLevel * factor);

            if (nextZoomOut < initZoomLevel)
            {
                //放回默认
                ucReader.SetZoom(initZoomLevel);
                return initZoomLevel;
            }

            ucReader.SetZoom(nextZoomOut);
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200048",
                Passive = mTextbookId,
                FromPos = mClassPath + ".ZoomOut",
            });


            return nextZoomOut;
        }

        /// <summary>
        /// Forward moves are blocked when the left index is one of the last two; for example, with
        /// 10 pages, indices 8 and 9 return false.
        /// </summary>
        public bool CanGotoNextPage()
        {
            var curPageIndex = ucReader.CurLeftPage;
            var pageCount = ucReader.GetPDFPageCount();
            if (curPageIndex == pageCount - 2 || curPageIndex == pageCount - 1)
            {
                return false;
            }

            return true;
        }

        public bool GotoNextPage()
        {
            if (!CanGotoNextPage())
            {
                return false;
            }

            // The page number is read before and after the turn so the event records both.
            var curPageNum = GetCurPageNum();
            ucReader.GoToNextPage();

            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200055",
                Passive = mTextbookId,
                FromPos = mClassPath + ".GotoNextPage",
                Params = $"当前教材页码:{curPageNum},翻页之后页码:{GetCurPageNum()}"
            });

            return true;
        }

        /// <summary>
        /// Backward moves are blocked at left index 0 or 1, matching the end check in
        /// CanGotoNextPage.
        /// </summary>
        public bool CanGotoPrePage()
        {
            var curPageIndex = ucReader.CurLeftPage;
            if (curPageIndex == 1 || curPageIndex == 0)
            {
                return false;
            }

            return true;
        }

        public bool GotoPrePage()
        {
            if (!CanGotoPrePage())
            {
                return false;
            }

            var curPageNum = GetCurPageNum();
            ucReader.GoToPrevPage();
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200056",
                Passive = mTextbookId,
                FromPos = mClassPath + ".GotoPrePage",
                Params = $"当前教材页码:{curPageNum},翻页之后页码:{GetCurPageNum()}"
            });

            return true;
        }
        /// <summary>
        /// Jumps by printed page number. It rejects numbers that are not in the map and indices
        /// outside 0 to pageCount - 1. An exception, including a null map, is logged and returns
        /// false; no analytics event is sent.
        /// </summary>
        public bool GotoPageByPageNum(int pageNum)
        {
            try
            {
                if (!DicPageNumByIndex.ContainsKey(pageNum))
                {
                    return false;
                }


                var pageIndex = DicPageNumByIndex[pageNum];
                var pageCount = ucReader.GetPDFPageCount();
                if (pageIndex >= pageCount || pageIndex < 0)
                {
                    return false;
                }

                ucReader.GoToPage(pageIndex);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"根据页码跳转失败！[GotoPageByPageNum]{ex.ToString()}");
            }

            return false;
        }

        /// <summary>
        /// 设置当前视图的热区开关
        /// </summary>
        public void SetCurViewHotZoneSwitch(bool isOpen)
        {
            // In single-page mode GetDoubleRightPageIndex returns -1, so only the left page is
            // updated.
            var curPageIndex = GetCurPageIndex();
            if (curPageIndex != -1)
            {
                SetHotZoneSwitch(curPageIndex, isOpen);
            }

            var rightPageIndex = GetDoubleRightPageIndex();
            if (rightPageIndex != -1)
            {
                SetHotZoneSwitch(rightPageIndex, isOpen);
            }
        }

        /// <summary>
        /// Updates the annotations of one page, touching only Image annotations whose contents
        /// parse as AnnotContentModel.
        /// </summary>
        public void SetHotZoneSwitch(int pageIndex, bool isOpen)
        {
            try
            {
                ucReader.SetPDFFocus();
                var annots = ucReader.GetPageAnnots(pageIndex);
                if (annots == null)
                {
                    return;
                }

                var nAnnotCount = annots.GetAnnotsCount();
                // This work is started and not awaited, so the method returns before the
                // annotations are updated. The outer catch covers only the fetch of the
                // annotations.
                Task.Factory.StartNew(() =>
                {
                    // Parallelism is capped at the processor count, and annotations are updated in
                    // no fixed order.
                    Parallel.For(0, nAnnotCount, parallelOptions: new ParallelOptions
                    {
                        MaxDegreeOfParallelism = Environment.ProcessorCount
                    },
                        (int nIndex, ParallelLoopState ParallelLoopState) =>
                        {
                            try
                            {
                                // When the customer-project branch has an invalid token, each
                                // iteration returns without any change.
                                if (SdkConstants.PROJECT_BRANCH_TYPE ==
                                    SELMELIO.Enums.ProjectBranchEnum.CustomerProject &&
                                    SdkConstants.IsTokenInvalid)
                                {
                                    return;
                                }
                                var annot = annots.GetAnnot(nIndex);

                                AnnotContentModel content = null;

                                // Contents are parsed only for the Image subtype. A parse failure
                                // is swallowed and leaves content null, so that annotation is
                                // skipped.
                                if (annot?.GetSubType()?.ToLower() == "image")
                                {
                                    try
                                    {
                                        var jsonStr = annot?.GetContents();
                                        content = mJsHelper.JsonsDeserialize<AnnotContentModel>(jsonStr);
                                    }
                                    catch
                                    {
                                    }
                                }

                                // ResType 2, 7 and 9 get a border of 1 when isOpen is set and 0
                                // otherwise; this is the only step that depends on isOpen.
                                if (content != null)
                                {
                                    //关联知识点
                                    if (content.ResType == 2 || content.ResType == 7 || content.ResType == 9)
                                    {
                                        if (isOpen)
                                        {
                                            annot.Thickness = 1;
                                        }
                                        else
                                        {
                                            annot.Thickness = 0;
                                        }
                                    }
                                }

                                // Visibility of Image annotations other than ResType 5 and 6 does
                                // not depend on isOpen. When ResourceDownload == 1, teachers, an
                                // empty Yhlx or a Yhlx of "a07" show the annotation and end the
                                // iteration. Otherwise the annotation is shown only when Yhlx
                                // contains the user role case-insensitively, and hidden when the
                                // role is empty. When ResourceDownload is not 1, every such
                                // annotation is hidden.
                                if (content != null && content.ResType != 6 && content.ResType != 5 &&
                                    annot.GetSubType().ToLower() == "image")
                                {
                                    if (CommonParamter.Instance.IsTeacher ||
                                        string.IsNullOrEmpty(content.Yhlx) ||
                                        content.Yhlx.ToLower() == "a07")
                                    {
                                        if (CommonParamter.Instance.ResourceDownload == 1)
                                        {
                                            annot.Opacity = 100;
                                            annot.Hidden = false;
                                            return;
                                        }
                                    }

                                    if (CommonParamter.Instance.ResourceDownload == 1)
                                    {
                                        if (string.IsNullOrEmpty(CommonParamter.Instance.UserRole))
                                        {
                                            annot.Opacity = 0;
                                            annot.Hidden = true;
                                        }
                                        else
                                        {
                                            // Yhlx is non-empty here, because an empty Yhlx with
                                            // ResourceDownload == 1 has already returned above.
                                            if (content.Yhlx.ToLower().Contains(CommonParamter.Instance.UserRole
                                                    .ToLower()))
                                            {
                                                annot.Opacity = 100;
                                                annot.Hidden = false;
                                            }
                                            else
                                            {
                                                annot.Opacity = 0;
                                                annot.Hidden = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        annot.Opacity = 0;
                                        annot.Hidden = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Instance.Error("设置热区开关SetHotZnoeSwitch并发处理失败！" + ex.ToString());
                            }
                        });
                });

            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("设置热区开关SetHotZnoeSwitch失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// Turns annotation drawing on or off; each direction records one analytics event before
        /// the change and one after it.
        /// </summary>
        public void ShowOrHideAnnots(bool isShow)
        {
            //当前视图热区默认显示资源内容
            //切换到Hand工具，以免点击切换按钮时触发批注框
            ucReader.SetHandTool();

            if (isShow)
            {
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200022",
                    Passive = mTextbookId,
                    FromPos = mClassPath + ".ShowOrHideAnnots",
                });

                ucReader.SetBDrawAnnot(true);

                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200023",
                    Passive = mTextbookId,
                    FromPos = mClassPath + ".ShowOrHideAnnots",
                });
            }
            else
            {
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200024",
                    Passive = mTextbookId,
                    FromPos = mClassPath + ".ShowOrHideAnnots",
                });

                ucReader.SetBDrawAnnot(false);

                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200025",
                    Passive = mTextbookId,
                    FromPos = mClassPath + ".ShowOrHideAnnots",
                });
            }

            // The refresh follows the flag change so the page redraws with or without annotations.
            ucReader.Refresh();
        }

        /// <summary>
        /// Finds the first Image annotation whose parsed Id equals resid, sets or clears its border
        /// and returns true. It returns false when the page has no annotations or none matches. It
        /// runs synchronously, and the subtype is compared case-sensitively with "Image".
        /// </summary>
        public bool SetAnnotHighlight(int pageIndex, string resid, bool highlightFlg)
        {
            ucReader.SetPDFFocus();

            var annots = ucReader.GetPageAnnots(pageIndex);
            if (annots == null)
            {
                return false;
            }

            var nAnnotCount = annots.GetAnnotsCount();

            for (int i = 0; i < nAnnotCount; i++)
            {
                var annot = annots.GetAnnot(i);

                AnnotContentModel content = null;

                try
                {
                    if (annot != null && annot.GetSubType() == "Image")
                    {
                        var jsonStr = annot?.GetContents();
                        content = mJsHelper.JsonsDeserialize<AnnotContentModel>(jsonStr);
                    }
                }
                catch
                {
                }

                if (content != null && content.Id == resid)
                {
                    if (highlightFlg)
                    {
                        annot.Thickness = 1;
                        // The color is set only when highlighting; clearing sets the thickness to
                        // 0 and leaves the color as it is.
                        annot.Color = 0xFF;
                    }
                    else
                    {
                        annot.Thickness = 0;
                    }


                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes one page's annotations to an FDF file; an exception is logged and returns false.
        /// </summary>
        public bool ExportFdf(int pageIndex, string filePath)
        {
            try
            {
                return ucReader.ExportAnnotsToFDFFileEx(pageIndex, filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出单页fdf信息失败，[ExportFDFbyIndex]。" + ex.ToString());

                return false;
            }
        }

        /// <summary>
        /// Reads a page's annotations back from an FDF file, with the same error handling as
        /// ExportFdf.
        /// </summary>
        public bool ImportFdf(int pageIndex, string filePath)
        {
            try
            {
                return ucReader.ImportAnnotsFromFDFFileEx(pageIndex, filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导入单页fdf信息失败，[ImportFDFbyIndex]。" + ex.ToString());

                return false;
            }
        }

        /// <summary>
        /// 当前页码
        /// </summary>
        /// <returns>-1失败</returns>
        public int GetCurPageNum()
        {
            // Returns the printed page number of the current left page, or -1 when the map is
            // empty or the index has no entry. For example, if index 4 maps to page 3, a left
            // index of 4 gives 3.
            if (DicIndexByPageNum == null || DicIndexByPageNum.Count == 0)
            {
                return -1;
            }

            var curPageIndex = GetCurPageIndex();
            if (!DicIndexByPageNum.ContainsKey(curPageIndex))
            {
                return -1;
            }


            return DicIndexByPageNum[curPageIndex];
        }

        /// <summary>
        /// Returns the left page index with the PDF ends clamped inward: index 0 reads as 1 and the
        /// last index as pageCount - 2.
        /// </summary>
        public int GetCurPageIndex()
        {
            var pageCount = ucReader.GetPDFPageCount();
            var curLeftPageIndex = ucReader.CurLeftPage;
            if (curLeftPageIndex == 0)
            {
                curLeftPageIndex++;
            }
            else if (curLeftPageIndex == pageCount - 1)
            {
                curLeftPageIndex--;
            }

            return curLeftPageIndex;
        }

        /// <summary>
        /// Returns the right page index in double mode and -1 in single mode. Index 0 becomes 1,
        /// the last index becomes pageCount - 2, and any other index becomes left + 1. For example,
        /// with 10 pages, left 0 gives 1, left 9 gives 8 and left 4 gives 5; at the ends the result
        /// equals GetCurPageIndex.
        /// </summary>
        public int GetDoubleRightPageIndex()
        {
            if (!ucReader.IsDoubleSheet())
            {
                return -1;
            }

            var pageCount = ucReader.GetPDFPageCount();
            var curLeftPageIndex = ucReader.CurLeftPage;
            if (curLeftPageIndex == 0)
            {
                curLeftPageIndex++;
            }
            else if (curLeftPageIndex == pageCount - 1)
            {
                curLeftPageIndex--;
            }
            else
            {
                curLeftPageIndex++;
            }

            return curLeftPageIndex;
        }

        /// <summary>
        /// Also returns -1 in single mode, for an empty map, or for an unmapped right index.
        /// </summary>
        public int GetDoubleRightPageNum()
        {
            if (DicIndexByPageNum == null || DicIndexByPageNum.Count == 0 || !ucReader.IsDoubleSheet())
            {
                return -1;
            }

            var curPageIndex = GetDoubleRightPageIndex();
            if (!DicIndexByPageNum.ContainsKey(curPageIndex))
            {
                return -1;
            }


            return DicIndexByPageNum[curPageIndex];
        }

        /// <summary>
        /// 根据教材页码获取pageIndex
        /// </summary>
        public int GetPageIndex(int pageNum)
        {
            // Looks up through DicPageNumByIndex and returns -1 when the map is null or lacks
            // pageNum.
            if (DicPageNumByIndex == null || !DicPageNumByIndex.ContainsKey(pageNum))
            {
                return -1;
            }

            return DicPageNumByIndex[pageNum];
        }

        /// <summary>
        /// Returns -1 for an unmapped index; after Dispose the map is empty, so every lookup yields
        /// -1.
        /// </summary>
        public int GetPageNum(int pageIndex)
        {
            if (!DicIndexByPageNum.ContainsKey(pageIndex))
            {
                return -1;
            }


            return DicIndexByPageNum[pageIndex];
        }


        /// <summary>
        /// The maps are replaced with new empty dictionaries rather than null, so the page-number
        /// lookups return -1 afterwards. The reader reference is cleared, so methods that call
        /// ucReader cannot be used after this.
        /// </summary>
        public void Dispose()
        {
            mTextbookId = string.Empty;
            ucReader = null;
            DicIndexByPageNum = new Dictionary<int, int>();
            DicPageNumByIndex = new Dictionary<int, int>();
        }

        private void EnsureDataInited()
        {
            if (string.IsNullOrWhiteSpace(mTextbookId) || ucReader == null)
            {
                throw new Exception($"数据没有初始化。{GetType()}");
            }
        }
    }
}
