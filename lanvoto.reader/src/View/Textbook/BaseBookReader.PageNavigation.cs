/*
 * Opens a textbook in the reader control, lays out its pages, and moves between them with
 * page-number limits applied. OpenPDF decrypts or opens the file and OpenPDFByBookID builds the
 * page maps. The background open's completion handler then sets zoom, shows the overlay and jumps
 * to a start page. All navigation resolves the reader's left page to a printed page number through
 * DicIndexByPageNum (physical index to page number) and DicPageNumByIndex (page number to index).
 * Every page change ends in InternalOnPageIndexChanged, which clears temporary state and refreshes
 * the thumbnails, hot zones and audit info.
 */
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using System;
using lanvoto.reader.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    ///     教材显示类
    /// 20210416 SDK 优化：减少从网络获取hash值，增加SDK缓存。 教材重构
    /// </summary>
    public partial class BaseBookReader : Window
    {
        /// <summary>
        /// 打开教材成功或失败后回调的处理
        /// </summary>
        private void mOpenTextBook_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Every exit goes through the finally block, including the early return on failure, so
            // IsBookOpening is always reset and the loading lock is always hidden.
            try
            {
                EventActivity evt = new EventActivity
                {
                    ActionId = "jx200002",
                    Passive = this.TextbookID,
                    FromPos = $"{mClassPath}.{nameof(this.mOpenTextBook_RunWorkerCompleted)}"
                };

                // The worker's result is read as an integer status, where 0 means success. A
                // missing or non-numeric result stays 0 and counts as success unless e.Error is
                // set.
                int iSDKResult = 0;
                if (e.Result != null)
                {
                    int.TryParse(e.Result.ToString(), out iSDKResult);
                }

                // Any positive status counts as a failure. For example, a status of 4 shows the
                // page-number message with mInitPageNum, and any other positive value shows the
                // generic load failure.
                if (e.Error != null || 0 < iSDKResult) // 打开失败
                {
                    if (e.Error != null)
                    {
                        LogHelper.Instance.Error($"打开教材线程失败！[]{e.Error?.ToString()}");
                    }

                    if (iSDKResult == 4) //打开教材超出页码限制范围，打开指定页码
                    {
                        var info = $"页码不正确![页码：{mInitPageNum}]";
                        NotifyOpenBookReusltCallBack?.Invoke(false, this.TextbookID, info);
                        CustomMessageBox.Info(info, "确定", "", this, WindowStartupLocation.CenterOwner);
                    }
                    else
                    {
                        NotifyOpenBookReusltCallBack?.Invoke(false, this.TextbookID, "教材加载失败");
                        CustomMessageBox.Info("教材加载失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                    }

                    evt.Request = "False";
                    TrackerManager.Tracker.OnEvent(evt);

                    // On failure the window is hidden and the rest of the setup (overlay, timer,
                    // SDK events) never runs.
                    this.HideBookWin();
                    return;
                }
                else
                {
                    GetAuditInfo();

                    evt.Request = "True";
                    TrackerManager.Tracker.OnEvent(evt);
                    TrackerManager.Tracker.NotifySync();
                }

                // The default zoom is captured only once, on the first successful open while it is
                // still 0. Later opens update only currentSacle.
                if (this.defaultSacle == 0)
                {
                    this.defaultSacle = ucReader.GetZoomLevel();
                }

                this.currentSacle = ucReader.GetZoomLevel();

                ResetPageControl();

                // mTextbookOverlay is created in InitTextbookOverlay. Here it is pinned to the
                // top-left corner and owned by this window, so it stays with the reader.
                mTextbookOverlay.Top = 0;
                mTextbookOverlay.Left = 0;
                mTextbookOverlay.Owner = this;
                mTextbookOverlay.Show();

                // Making the reader visible is queued at Send priority instead of being done
                // inline. The check avoids setting Visibility again when it is already visible.
                this.Dispatcher.BeginInvoke(
                    DispatcherPriority.Send,
                    new Action(
                        delegate
                        {
                            if (this.ucReader.Visibility != Visibility.Visible)
                            {
                                ucReader.Visibility = Visibility.Visible;
                            }
                        }));

                mTextbookOverlay.ucChapter.InitData(this.TextbookID);

                SortMyTextBookCallBack?.Invoke();

                // mShowErrInfo produces the network toast at most once per open, because it is
                // cleared straight after.
                if (mShowErrInfo)
                {
                    ShowToastInfo(new ToastInfo { Content = "网络不稳定，云端资源锚点获取失败", IconType = ToastMessageIconType.Error });
                }

                mShowErrInfo = false;


                // Both flags lead to the same jump to mInitPageNum. OpenBookPage is then cleared
                // so a later open does not reuse it, while OpenBookWithLimit stays set and keeps
                // the range checks in the navigation methods active.
                if (this.OpenBookWithLimit)
                {
                    GotoPageByPageNum(mInitPageNum); // 打开指定页码
                }
                else if (this.OpenBookPage)
                {
                    //打开书籍历史记录，打开指定页码
                    GotoPageByPageNum(mInitPageNum);
                }

                this.OpenBookPage = false;

                // Any pending import or export of book data runs only after the book is open and
                // on its start page. Other exchange types do nothing here.
                switch (CommonParamter.Instance.DataExChangeType)
                {
                    case ExChangeEnum.数据导入:
                        {
                            Textbook_OnImportBookRes();
                            break;
                        }
                    case ExChangeEnum.数据导出:
                        {
                            Textbook_OnExportBookRes();
                            break;
                        }
                }

                // The timer is created once and reused across opens. It ticks every 5 seconds, but
                // MHideToolBarTask_Elapsed only hides the toolbar after 20 seconds without
                // interaction.
                if (mHideToolBarTask == null)
                {
                    mHideToolBarTask = new Timer();
                    mHideToolBarTask.Interval = TimeSpan.FromSeconds(5).TotalMilliseconds;
                    mHideToolBarTask.Elapsed += this.MHideToolBarTask_Elapsed;
                }

                mHideToolBarTask.Start();

                NotifyOpenBookReusltCallBack?.Invoke(true, this.TextbookID, "教材打开成功");

                InitPdfSDKEvent();

                this.Activate();
                this.Focus();
                isBookOpened = true;
            }
            catch (Exception exc)
            {
                LogHelper.Instance.Error(exc.ToString());
            }
            finally
            {
                // Runs on success, failure and exception, so the loading state cannot stay on.
                IsBookOpening = false;
                // 显示操作按钮
                this.mTextbookCore.ucLock.Visibility = Visibility.Hidden;
                mTextbookCore.ucLock.LoadingEnd();

                // For the teacher branch, an invalid token closes the book right after it loads,
                // through the same exit path as the overlay's exit button.
                if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.教师智能备课)
                {
                    if (SdkConstants.IsTokenInvalid)
                    {
                        ShowToastInfo(new ToastInfo
                        {
                            Content = "登录已过期或在其它设备登录，请重新登录。",
                            IconType = ToastMessageIconType.Warning
                        });
                        this.TextbookOverlay_OnExit(null, null);
                    }
                }
            }
            return;

        }


        /// <summary>
        /// 判断是否资源已存在
        /// </summary>
        /// <param name="paramter">电子教材相关参数</param>
        /// <param name="lstNQRes">牛模式资源信息集合</param>
        /// <param name="lstUserRes">模拟如果有拓展资源</param>
        /// 20210416 SDK 优化：减少从网络获取hash值，增加SDK缓存。 教材重构
        private Tuple<bool, Dictionary<int, int>, Dictionary<int, int>, List<int>> OpenPDFByBookID(OpenPDFFileParamter paramter, List<ResourcesModel> lstNQRes,
            List<UserResourceModel> lstUserRes)
        {
            // The default result (false plus empty maps) is what callers get on every early
            // return: bad parameters, open failure or no page information.
            var result = Tuple.Create(false, new Dictionary<int, int>(), new Dictionary<int, int>(), new List<int>());

            if (paramter == null || string.IsNullOrEmpty(paramter.TextBookID) || string.IsNullOrEmpty(paramter.UserID))
            {
                return result;
            }

            // OpenPDF also records failures in the log, so this method only returns the default
            // result.
            if (!OpenPDF(paramter.PDFFilePath, paramter.TextBookID, paramter.EncrpytionType))
            {
                return result;
            }

            ucReader.ZoomAuto();
            ucReader.SetDoubleSheet();
            Tuple<List<int>, Dictionary<int, int>, Dictionary<int, int>, List<int>> tuplePageInfo = null;
            // Page information is computed from the page count before any blank pages are
            // inserted. For the non-"00" branch this means the maps are based on the original
            // count, even though the document then gains two pages.
            if (paramter.EncrpytionType == "00")
            {
                tuplePageInfo = TextbookPageInfo.GetTextBookPageInfoHaveBlankPage(paramter.BookPageIndexS, paramter.BookPageIndexE, paramter.BookFirstPageNum, ucReader.GetPDFPageCount());
            }
            else
            {
                tuplePageInfo = TextbookPageInfo.GetTextBookPageInfo(paramter.BookPageIndexS, paramter.BookPageIndexE, paramter.BookFirstPageNum, ucReader.GetPDFPageCount());

                // 以空白页的形式，对加密教材非正文页（封面、封底）、翻译页进行补白处理
                if (tuplePageInfo != null && tuplePageInfo.Item1.Count > 0)
                {
                    // Both blank pages copy the size of the first page. The second insert uses a
                    // fresh page count, so it lands after the first blank: a 100-page file gets
                    // blanks at index 0 and index 101 and ends with 102 pages.
                    int pageWidth = (int)ucReader.GetPageWidth(0);
                    int pageHeight = (int)ucReader.GetPageHeight(0);
                    ucReader.InsertNewPage(0, pageWidth, pageHeight);
                    int pageCount = ucReader.GetPDFPageCount();
                    ucReader.InsertNewPage(pageCount, pageWidth, pageHeight);
                }
            }

            // An empty first item means no page mapping could be built. The book is then reported
            // as not opened, even though the PDF is already loaded in the reader.
            if (tuplePageInfo == null || tuplePageInfo.Item1.Count == 0)
            {
                return result;
            }

            // Annotations are imported only when an FDF path is given and the file is on disk.
            // Otherwise the book opens without them.
            if (!string.IsNullOrEmpty(paramter.FDFFilePath) && File.Exists(paramter.FDFFilePath))
            {
                ucReader.ImportAnnotsFromFDFFile(paramter.FDFFilePath);
            }

            // 资源信息不为空时，异步保存资源数据
            if ((lstNQRes != null && lstNQRes.Count > 0) || (lstUserRes != null && lstUserRes.Count > 0))
            {
                Task.Factory.StartNew(() =>
                {
                });
            }

            // Only items 2 to 4 of the page information are returned. Item 1 is used above only to
            // decide success.
            result = Tuple.Create(true, tuplePageInfo.Item2, tuplePageInfo.Item3, tuplePageInfo.Item4);
            return result;
        }

        private bool OpenPDF(string strPDFFile, string strBookID, string encrpytionType)
        {
            // A missing file fails before any decryption is tried, whatever the encryption type.
            if (!File.Exists(strPDFFile))
            {
                LogHelper.Instance.Error($"下载的教材文件不存在，教材路径：{strPDFFile}");
                return false;
            }

            EncryptorHelper encrpytioner = new EncryptorHelper();
            switch (encrpytionType)
            {
                // The password comes from EncryptorHelper for this book ID, and the result of
                // OpenFile is returned directly.
                case "00": // 非加密教材
                    {
                        var pwd = encrpytioner.GetTextBookPwd(strBookID);
                        return ucReader.OpenFile(strPDFFile, pwd);
                    }

                case "01": // 加密教材
                    {
                        bool isOpenSuccess = false;
                        byte[] ArrayFilter = null;
                        try
                        {
                            // The first attempt decrypts the whole file into memory and opens it
                            // from the buffer, so no decrypted copy is written to disk on this
                            // path.
                            ArrayFilter = encrpytioner.FileDecrypt(strPDFFile);
                            isOpenSuccess = ucReader.OpenBuffer(ArrayFilter, ArrayFilter.Length, "");
                            if (!isOpenSuccess)
                            {
                                LogHelper.Instance.Error($"教材解密到内存数组成功，调用mSDK.OpenBuffer()返回false，打开教材失败!");
                            }

                            return isOpenSuccess;
                        }
                        catch (Exception exc)
                        {
                            // The fallback writes a decrypted copy into the data folder for this
                            // book and opens that file instead.
                            LogHelper.Instance.Error($"教材解密到内存数组失败！{exc.ToString()}");

                            string strFilePath = SELMELIO.ZaldeNix.LantevanPathHelper.GetDataFolderPath("01", strBookID);
                            string strFile = Path.Combine(strFilePath, strBookID);
                            if (!Directory.Exists(strFilePath))
                            {
                                Directory.CreateDirectory(strFilePath);
                            }

                            // The old copy must be deleted because FileMode.CreateNew below throws
                            // if the file already exists.
                            if (File.Exists(strFile))
                            {
                                File.Delete(strFile);
                            }

                            // A non-null buffer means decryption worked and only OpenBuffer threw,
                            // so the bytes are reused. Otherwise decryption is retried straight
                            // into the file.
                            if (ArrayFilter != null)
                            {
                                using (FileStream fs = new FileStream(strFile, FileMode.CreateNew))
                                {
                                    fs.Write(ArrayFilter, 0, ArrayFilter.Length);
                                }
                            }
                            else
                            {
                                encrpytioner.FileDecrypt(strPDFFile, strFile);
                            }

                            isOpenSuccess = ucReader.OpenFile(strFile, "");
                            if (!isOpenSuccess)
                            {
                                LogHelper.Instance.Error($"教材打开失败，mSDK.OpenFile(strFile, \"\")返回false。教材路径：{strFile}。");
                            }
                            else
                            {
                                // After the plain copy opens, a password made from a fixed prefix
                                // and the current time is set and saved. The file is then reopened
                                // with it. If setting the password fails, the copy stays open
                                // without one and the open still counts as successful.
                                string strPassword = "lantevan" + DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1);
                                if (ucReader.SetUserPassword(strPassword))
                                {
                                    ucReader.Save();
                                    isOpenSuccess = ucReader.OpenFile(strFile, strPassword);
                                }

                            }

                            // The paging control is given the reader only on this fallback path,
                            // not after a successful buffer open or on the "00" path.
                            mTextbookCore.pdfPagingControl.PageReader = this.ucReader;
                            return isOpenSuccess;
                        }
                    }

                // Any encryption type other than "00" and "01" is rejected without touching the
                // reader.
                default:
                    return false;
            }
        }


        /// <summary>
        /// 导入批注文件
        /// </summary>
        /// <param name="strfdf">批注文件路径</param>
        private void ImportAnnotInfo(string strfdf)
        {
            if (!File.Exists(strfdf))
            {
                return;
            }

            // Code page 1252 is used for both reading and writing, so bytes that are not UTF-8
            // survive the rewrite unchanged.
            var encoding = System.Text.Encoding.GetEncoding(1252);
            var lines = File.ReadLines(strfdf, encoding);
            List<string> lstRes = new List<string>();

            //根据页码去查页码
            foreach (var line in lines)
            {
                // A match at index 0 is skipped because the test is index > 0, so only lines where
                // "Page" comes after other text are renumbered.
                int index = line.IndexOf("Page");
                string strTip = line;
                if (index > 0)
                {
                    // Up to four characters after "Page" are parsed after trailing '>' are
                    // trimmed. For "/Page 12>>" this takes " 12>", trims it to " 12" and parses
                    // 12. The line is then rewritten as "/Page 13>>".
                    if (int.TryParse(line.Substring(index + 4, Math.Min(4, line.Length - index - 4)).TrimEnd(new char[] { '>' }), out int iPageNum))
                    {
                        int iNewPageNum = iPageNum + 1; //+1页的原因是，在获取页码的时候时减一的，
                        strTip = line.Replace($"Page {iPageNum}", $"Page {iNewPageNum}");
                    }
                }

                lstRes.Add(strTip);
            }

            //strfdf 地址生成新的文件
            string strTagetfdf = Path.Combine(Path.GetDirectoryName(strfdf), Path.GetFileNameWithoutExtension(strfdf) + "_temp.fdf");
            UtilityHelper.DelFile(strTagetfdf);

            File.WriteAllLines(strTagetfdf, lstRes.ToArray(), encoding);
            ucReader.ImportAnnotsFromFDFFile(strTagetfdf);

            UtilityHelper.DelFile(strTagetfdf);
        }

        protected virtual void SetUserOperationHistory(string bookId, string userId)
        {
            OpenBookHistoryDataAccess access = new OpenBookHistoryDataAccess();
            var model = access.GetSettingHistoryInfo(userId);
            // Double-page layout is the default when the user has no saved settings. Only a saved
            // SheetLayout of "2" keeps it, and any other saved value switches to single pages.
            bool isDouble = true;
            if (model != null)
            {
                if ("2".Equals(model.SheetLayout))
                {
                    ucReader.SetDoubleSheet();
                }
                else
                {
                    ucReader.SetSingeSheet();
                    isDouble = false;
                }
            }

            // ResSwitch is set to true here and flipped at the end of the method. On every call it
            // therefore reaches Textbook_OnShowOrHideAnnots as false.
            CommonParamter.Instance.ResSwitch = true;
            // SDK默认教材用途：内部使用（非教师版）、热区开关开
            // 用户默认教材用途：外部使用（教师版）、热区开关关
            CommonParamter.Instance.HotZoneSwitch = CommonParamter.Instance.IsInternalUse ? true : false;

            // 获取打开教材历史记录，若历史记录存在，跳转历史页码

            var openModel = access.GetOpenBookHistoryInfo(bookId, userId);

            // The history page is used only when no explicit start page was asked for and the
            // saved page number is positive. An explicit start page is applied later by the
            // open-completed handler.
            if (!OpenBookWithLimit && !this.OpenBookPage)
            {
                // 课后拓展要求无论显示隐藏资源操作，都需要定位到历史页面
                if (openModel != null && openModel.PageNum > 0)
                {
                    GotoPageByPageNum(openModel.PageNum);
                }
            }


            // The layout is applied again after the history jump, and the shared IsDoubleSheet
            // flag is updated to match.
            CommonParamter.Instance.IsDoubleSheet = isDouble;

            if (isDouble)
            {
                ucReader.SetDoubleSheet();
            }
            else
            {
                ucReader.SetSingeSheet();
            }

            CommonParamter.Instance.ResSwitch = !CommonParamter.Instance.ResSwitch;

            Textbook_OnShowOrHideAnnots();
        }

        /// <summary>
        /// 定时器，检查隐藏工具条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MHideToolBarTask_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread under System.Timers, so hiding the toolbar is
            // posted to the dispatcher. mLastInteractiveTime is refreshed on overlay mouse-down,
            // so any click restarts the 20-second idle window.
            if (DateTime.Now.Subtract(mLastInteractiveTime).TotalSeconds > 20)
            {
                this.Dispatcher.BeginInvoke(new Action(HideReaderTool));
            }
        }

        /// <summary>
        /// 隐藏工具条
        /// </summary>
        protected void HideReaderTool()
        {

        }

        /// <summary>
        /// 显示工具条
        /// </summary>
        protected virtual void ShowReaderTool()
        {

        }

        /// <summary>
        /// 更新书架书籍条目回调
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="bookId"></param>
        protected virtual void UpdateOpenTime(string userId, string bookId)
        {
            // 保存打开时间
            TransferTextBookDataAccess transAccess = new TransferTextBookDataAccess();
            // The same time string is stored in the database and passed to the shelf callback, so
            // both show an identical open time.
            string dateStr = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            transAccess.UpdateOpenTimeByID(userId, bookId, dateStr);
            UpdateMyTextBookOpenTimeCallBack?.Invoke(bookId, dateStr);
        }


        private void SendServerOpenBookInfo()
        {
            // Both steps only queue work through ThreadEx.Run and return at once. Neither waits
            // for the other.
            DealOperateRecord();

            UploadOpenBookInfoSync();
        }
        private void UploadOpenBookInfoSync()
        {
            SELMELIO.Threading.ThreadEx.Run(() =>
            {
                try
                {
                    // Journals and a null DataStatistic are skipped. The open time is set just
                    // before OpenBook reports the book.
                    if (!IsJournal && DataStatistic != null)
                    {
                        DataStatistic.OpenBooktime = DateTime.Now;
                        DataStatistic.OpenBook(this.TextbookID);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are caught inside the queued work and logged, so they never reach the
                    // caller.
                    LogHelper.Instance.Error("打开教材上报详细信息出错。" + ex?.ToString());
                }
            });

        }


        /// <summary>
        /// The operation record is sent when the network state says online and saved locally
        /// otherwise. The same book, user and code are used either way.
        /// </summary>
        private void DealOperateRecord()
        {
            SELMELIO.Threading.ThreadEx.Run(() =>
            {
                try
                {
                    if (CommonParamter.Instance.GetInternetState)
                    {
                        // 有网络
                        mRecordOper.SendDbRecordToWeb(TextbookID, CommonParamter.Instance.LoginUserId, "1220");
                    }
                    else
                    {
                        // 无网络
                        mRecordOper.SaveRecord(TextbookID, CommonParamter.Instance.LoginUserId, "1220");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("DealTBOperateRecord出错：" + ex?.ToString());
                }

            });
        }


        /// <summary>
        /// 获取书本热点 出版热点参照以前文件逻辑
        /// </summary>
        /// <param name="bookid"></param>
        protected virtual void GetHotePoint(string bookid)
        {
            try
            {
                // The map is cleared first, so a book with no resources ends up with no hot points
                // instead of the previous book's points.
                mDicPageHotPoint.Clear();
                ResourcesDataAccess dataAccess = new ResourcesDataAccess();
                ResourcesModelList lstRes = dataAccess.GetResourcesInfoByTbid(bookid);
                if (lstRes == null || lstRes.Count == 0)
                {
                    return;
                }

                foreach (ResourcesModel res in lstRes)
                {
                    // Only resources with LinkType 3 or Gallery 4 or 6 give hot points. All other
                    // resources are ignored.
                    if (res.LinkType == 3 || res.Gallery == 4 || res.Gallery == 6)
                    {
                        // OriTreePos must hold at least six comma-separated fields: field 1 is the
                        // page number and fields 2 to 5 are left, top, right and bottom. Field 0
                        // is not read. For "x,12,10.5,20,30,40" a rectangle is added to page 12.
                        // Any field that fails to parse drops that resource silently.
                        string[] arrPos = res.OriTreePos?.Split(new char[] { ',' });
                        if (arrPos != null && arrPos.Length >= 6
                            && int.TryParse(arrPos[1], out int pageNo)
                            && float.TryParse(arrPos[2], out float left)
                            && float.TryParse(arrPos[3], out float top)
                            && float.TryParse(arrPos[4], out float right)
                            && float.TryParse(arrPos[5], out float bottom))
                        {
                            PdfAnnotPoint position = new PdfAnnotPoint
                            {
                                Left = left,
                                Top = top,
                                Right = right,
                                Bottom = bottom,
                            };

                            // Points for the same page are added to one list, so a page with three
                            // qualifying resources maps to a three-item list.
                            List<PdfAnnotPoint> lstPoint = null;
                            if (!mDicPageHotPoint.TryGetValue(pageNo, out lstPoint))
                            {
                                lstPoint = new List<PdfAnnotPoint>();
                                lstPoint.Add(position);
                                mDicPageHotPoint.TryAdd(pageNo, lstPoint);
                            }
                            else
                            {
                                lstPoint.Add(position);
                                mDicPageHotPoint[pageNo] = lstPoint;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LogHelper.Instance.Error($"获取当前页码热区坐标失败。{exc?.ToString()}");
            }
        }

        /// <summary>
        /// Creates the overlay and connects its navigation, search, minimize, exit and audit events
        /// to this window. The chapter list's page jumps use the same GotoPageByPageNum as page
        /// input, so the same limits apply.
        /// </summary>
        private void InitTextbookOverlay()
        {
            mTextbookOverlay = new TextbookOverlay();
            mTextbookOverlay.SetTextbookController(CreateTextbookController());
            mTextbookOverlay.PlacementTarget = mTextbookCore;
            mTextbookOverlay.AuditActionHandler = this.AuditBookPage;
            mTextbookOverlay.SetAllPageAuditedHandler = this.SetAllPageChecked;
            mTextbookOverlay.PreviewMouseDown += TextbookOverlay_PreviewMouseDown;
            mTextbookOverlay.PreviewMouseMove += TextbookOverlay_PreviewMouseMove;
            mTextbookOverlay.OnGotoNextPage += TextbookOverlay_OnGotoNextPage;
            mTextbookOverlay.OnGotoPrePage += TextbookOverlay_OnGotoPrePage;
            mTextbookOverlay.OnMinimize += TextbookOverlay_OnMinimize;
            mTextbookOverlay.OnTextSearch += TextbookOverlay_OnTextSearch;
            mTextbookOverlay.mSearchWindow.ExecuteSearch += BtnTextSearch_ExecuteSearch;
            mTextbookOverlay.mSearchWindow.Navigate += BtnTextSearch_Navigate;
            mTextbookOverlay.OnExit += TextbookOverlay_OnExit;
            mTextbookOverlay.ucChapter.GotoPageCallBack = GotoPageByPageNum;
        }


        /// <summary>
        /// 创建TextbookController
        /// </summary>
        /// <returns></returns>
        protected virtual System.Windows.Controls.ContentControl CreateTextbookController()
        {
            // Returns null here, so the overlay is given no controller unless a derived class
            // overrides this.
            return null;
        }

        protected void TextbookOverlay_OnGotoPrePage(object sender, EventArgs e)
        {
            try
            {
                // With limits on, the current page number is checked against the minimum and
                // against 1000. The left page minus one must also have an entry in
                // DicIndexByPageNum, or the turn is ignored.
                int curPageNum = GetCurPageNum();

                if (this.OpenBookWithLimit)
                {
                    int physicalPageNum = this.ucReader.CurLeftPage - 1;
                    if (!DicIndexByPageNum.ContainsKey(physicalPageNum))
                    {
                        return;
                    }

                    // A target page number of 1000 or more also blocks the turn.
                    int physicalIndex = DicIndexByPageNum[physicalPageNum];

                    if (curPageNum <= this.mLimitMinPageNum || physicalIndex >= 1000 || curPageNum >= 1000)
                    {
                        return;
                    }
                }

                // If the helper does not move, InternalOnPageIndexChanged is skipped, so no
                // refresh happens.
                if (!mTextbookHelper.GotoPrePage())
                {
                    return;
                }

                this.InternalOnPageIndexChanged();
            }
            catch (Exception exc)
            {
                LogHelper.Instance.Error(" 上一页翻页处理失败[imgBtnPrePage_Click]" + exc?.ToString());
            }

        }

        protected void TextbookOverlay_OnGotoNextPage(object sender, EventArgs e)
        {
            try
            {
                int curPageNum = GetCurPageNum();

                if (this.OpenBookWithLimit)
                {
                    // In double-page mode the limit is checked against the right-hand page. That
                    // is the left page plus one, pulled back by one when it equals the last index.
                    // For 12 pages with the left page at 10, the right index 11 becomes 10.
                    if (ucReader.IsDoubleSheet())
                    {
                        if (this.DicIndexByPageNum == null || this.DicIndexByPageNum.Count == 0)
                        {
                            return;
                        }

                        int iPageCount = ucReader.GetPDFPageCount();
                        int nRigthPageNum = ucReader.CurLeftPage + 1;
                        if (nRigthPageNum == 0)
                        {
                            nRigthPageNum++;
                        }
                        else if (nRigthPageNum == iPageCount - 1)
                        {
                            nRigthPageNum--;
                        }

                        if (!DicIndexByPageNum.ContainsKey(nRigthPageNum))
                        {
                            return;
                        }

                        curPageNum = DicIndexByPageNum[nRigthPageNum];
                    }


                    // In single-page mode the current page number itself is checked. A page at or
                    // above mLimitMaxPageNum, or at or above 1000, stops the turn.
                    if (curPageNum >= this.mLimitMaxPageNum || curPageNum >= 1000)
                    {
                        return;
                    }
                }

                if (!mTextbookHelper.GotoNextPage())
                {
                    return;
                }

                this.InternalOnPageIndexChanged();

            }
            catch (Exception exc)
            {
                LogHelper.Instance.Error("下一页翻页处理失败[imgBtnNextPage_Click]" + exc?.ToString());
            }
        }

        /// <summary>
        /// 获取当前页码
        /// </summary>
        /// <returns></returns>
        public int GetCurPageNum()
        {
            // -1 means the book has no page map yet or the left page has no printed number.
            // Callers have to handle it.
            if (DicIndexByPageNum == null || DicIndexByPageNum.Count == 0)
            {
                return -1;
            }

            int nIndex = this.GetCurPageIndex();

            if (!DicIndexByPageNum.ContainsKey(nIndex))
            {
                return -1; 
            }

            return DicIndexByPageNum[nIndex];
        }

        public int GetCurPageIndex()
        {
            // The left index is moved off the first and last indexes: for 10 pages, 0 becomes 1
            // and 9 becomes 8, and any other index stays as it is.
            int iPageCount = ucReader.GetPDFPageCount();
            int nLeftIndex = ucReader.CurLeftPage;
            if (nLeftIndex == 0)
            {
                nLeftIndex++;
            }
            else if (nLeftIndex == iPageCount - 1)
            {
                nLeftIndex--;
            }

            return nLeftIndex;
        }

        private int GetDoubleRightPageIndex()
        {
            // Returns -1 in single-page mode. Otherwise the right page is the left index plus one,
            // except at the ends: 0 becomes 1 and the last index becomes the one before it.
            if (!ucReader.IsDoubleSheet())
            {
                return -1;
            }

            int iPageCount = ucReader.GetPDFPageCount();
            int nLeftIndex = ucReader.CurLeftPage;
            if (nLeftIndex == 0)
            {
                nLeftIndex++;
            }
            else if (nLeftIndex == iPageCount - 1)
            {
                nLeftIndex--;
            }
            else
            {
                nLeftIndex += 1;
            }

            return nLeftIndex;
        }

        public int GetDoubleRightPageNum()
        {
            // Returns -1 when there is no page map, the view shows single pages, or the right
            // index has no printed number.
            if (DicIndexByPageNum == null || DicIndexByPageNum.Count == 0 || !ucReader.IsDoubleSheet())
            {
                return -1;
            }

            int nIndex = this.GetDoubleRightPageIndex();

            if (!DicIndexByPageNum.ContainsKey(nIndex))
            {
                return -1;
            }


            return DicIndexByPageNum[nIndex];
        }

        /// <summary>
        /// 根据页码获取索引
        /// </summary>
        /// <param name="nPageNum"></param>
        /// <returns></returns>
        private int GetPageIndex(int nPageNum)
        {
            // Looks up the physical index for a printed page number and returns -1 when it is
            // unknown or the map is missing.
            if (DicPageNumByIndex == null || !DicPageNumByIndex.ContainsKey(nPageNum))
            {
                return -1;
            }

            return DicPageNumByIndex[nPageNum];
        }

        /// <summary>
        /// 根据索引获取页码
        /// </summary>
        private int GetPageNum(int pageIndex)
        {
            // Unlike GetPageIndex, this does not check for a null map.
            if (!DicIndexByPageNum.ContainsKey(pageIndex))
            {
                return -1;
            }

            return DicIndexByPageNum[pageIndex];
        }

        public void GotoPageByPageNum(int nPageNum)
        {
            try
            {
                // Temporary annotations are removed before any checks, so they are cleared even
                // when the jump is refused.
                this.DeleteTempAnnot();

                if (this.OpenBookWithLimit)
                {
                    // With limits on, a page of 1000 or more, or one outside mLimitMinPageNum to
                    // mLimitMaxPageNum, shows a toast and stops. An in-range page goes on to the
                    // helper.
                    if (nPageNum >= 1000)
                    {
                        this.ShowToastInfo(new ToastInfo { Content = "已超过允许的页面范围", IconType = ToastMessageIconType.Error });
                        return;
                    }

                    if (nPageNum > this.mLimitMaxPageNum || nPageNum < this.mLimitMinPageNum)
                    {
                        this.ShowToastInfo(new ToastInfo { Content = "已超过允许的页面范围", IconType = ToastMessageIconType.Error });
                        return;
                    }
                }


                // A page the helper cannot reach shows a dialog instead of a toast, and the
                // chapter popup is left open.
                if (!mTextbookHelper.GotoPageByPageNum(nPageNum))
                {
                    CustomMessageBox.Info("请输入有效的页面范围", "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }

                this.mTextbookOverlay.popChapter.IsOpen = false;

                this.InternalOnPageIndexChanged();


            }
            catch (Exception exc)
            {
                LogHelper.Instance.Error("根据页码跳转失败！[GotoPageByPageNum]" + exc.ToString());
            }
        }

        /// <summary>
        /// Every successful page change ends here. It clears temporary annotations, optionally
        /// closes the resource window, refreshes thumbnails and hot zones, and reloads audit info.
        /// </summary>
        protected virtual void InternalOnPageIndexChanged(bool closeRes = true)
        {
            this.DeleteTempAnnot();

            if (closeRes)
            {
                mBookResHelper.CloseResWindow(true);
            }

            // 若提示显示，则先隐藏
            HideAnnotTooltip();

            // 更新目录
            this.UpdateBookThumbWinAsync();

            //当前页面设置热区生效
            mTextbookHelper.SetCurViewHotZoneSwitch(CommonParamter.Instance.HotZoneSwitch);

            // A pending audited resource is added once, for internal use only, and then cleared,
            // so it does not come back on later page changes.
            if (CommonParamter.Instance.IsInternalUse && this.auditNGResInfo != null)
            {
                int iPageIndex = this.auditNGResInfo.Item1;
                int iPageNum = this.DicPageNumByIndex[iPageIndex];
                if (this.auditNGResInfo.Item2 != null)
                {
                    string pos = this.auditNGResInfo.Item2.Position;
                    this.AddTempResInfo(this.auditNGResInfo.Item2.ResId, iPageNum, pos, false);
                }

                this.auditNGResInfo = null;
            }

            // The audit window is closed after fresh audit info is loaded, so a jump never leaves
            // it showing an earlier page's state.
            GetAuditInfo();

            // 跳转需要隐藏
            CloseAuditWindow();
        }


        #region 教材

        #region TextbookOverlay

        public void TextbookOverlay_OnMinimize(object sender, EventArgs e)
        {
            // The callback is posted through the dispatcher, so it runs after this handler returns
            // and the state change has been applied.
            if (this.WindowState != WindowState.Minimized)
            {
                this.WindowState = WindowState.Minimized;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                OnMinimizeClick?.Invoke(sender, e);
            }));

        }

        public void TextbookOverlay_OnMaxmize()
        {
            if (this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }

            // Activating after maximizing brings the window to the front even when it was already
            // maximized.
            this.Activate();
        }

        protected virtual void TextbookOverlay_PreviewMouseDown(
            object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each overlay mouse-down resets the idle clock checked by MHideToolBarTask_Elapsed,
            // and an open note is hidden.
            mLastInteractiveTime = DateTime.Now;
            noteWin?.HideNote();
        }
        #endregion
        #endregion
    }
}
