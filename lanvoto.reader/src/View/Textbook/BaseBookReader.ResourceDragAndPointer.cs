/*
 * Handles dragging resources onto textbook pages and moving or placing annotation anchors with
 * touch and mouse. An external drag opens a topmost ResMarkWindow. Its drag-over events draw a
 * guide line and a hot-area warning through SetHotInfo. Its drop event converts the cursor
 * position with MousePointConvertPDFPagePoint, fills the resource model with textbook, chapter,
 * page and anchor-rectangle data, and then saves it to the server, the local database or both,
 * depending on posType. DumpRes copies a resource through the server and adds the returned copy as
 * an anchor. The touch handlers share the mAnnotDrag* fields: touch-move moves or re-creates the
 * dragged annotation, and touch-up persists its rectangle and always clears that state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FoxitPDFSDKProLib;
using SELMELIO.DataAnalytics;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.SelvaRa.View;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader;
using SELMELIO.Reader.View.UserControls;
using SELMELIO.Reader.Wrapper;
using SELMELIO.Threading;
using SELMELIO.Windows;
using SELMELIO.Utilities;
using lanvoto.utility;
using lanvoto.utility.Paramter;
using lanvoto.models;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader
    {
        #region 获取PDF视图资源

        /// <summary>
        /// 外部拖拽资源到鼠标
        /// </summary>
        /// <param name="resId">资源ID</param>
        /// <param name="posType">资源编辑模式</param>
        /// <param name="resType">资源类型</param>
        /// <param name="isMyRes">是否是我的资源/B端资源</param>
        public void ResourceListDrag(string resId, string posType, string resType, bool isMyRes)
        {
            // Only one mark window exists at a time. A previous window is closed before a new one
            // is created and wired to the drop, drag-over, drag-enter and close handlers.
            mResMarkViewer?.Close();
            mResMarkViewer = new ResMarkWindow();
            mResMarkViewer.ResourceDraged += new ResMarkWindow.ResourceDragedHandle(ResMarkViewer_ResourceDraged);
            ((UIElement)mResMarkViewer).DragOver += new DragEventHandler(ResMarkViewer_DragOver);
            ((UIElement)mResMarkViewer).DragEnter += new DragEventHandler(ResMarkViewer_DragEnter);
            mResMarkViewer.Closed += new EventHandler(ResMarkViewer_Closed);
            mResMarkViewer.ResId = resId;
            mResMarkViewer.PosType = posType;
            mResMarkViewer.ResType = resType;
            mResMarkViewer.IsMyResFlg = isMyRes;
            // The window is shown non-modally and kept topmost. The drop arrives later through
            // ResourceDraged, not as a result of this call.
            mResMarkViewer.Topmost = true;
            mResMarkViewer.Show();
        }

        protected virtual void ResMarkViewer_DragEnter(object sender, DragEventArgs e)
        {

        }

        /// <summary>
        /// Clears the hot-area flag so the next SetHotInfo call starts without a warning marked as
        /// shown.
        /// </summary>
        protected virtual void ResMarkViewer_Closed(object sender, EventArgs e)
        {
            if (isHotWaring)
            {
                isHotWaring = false;
            }
        }

        /// <summary>
        /// Runs repeatedly while a resource is dragged over the mark window. It moves the guide
        /// line to the cursor and asks SetHotInfo to draw any hot-area warning on the mark window
        /// instead of the overlay.
        /// </summary>
        protected virtual void ResMarkViewer_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // This is the WinForms cursor position in screen pixels, not the WPF position
                // carried by the DragEventArgs.
                System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
                mResMarkViewer.SetLinePos(point.X, point.Y);
                int pageIndex = 0;
                PointF pagePoint = PointF.Empty;
                // When the cursor is not over a page, the method returns after moving the line,
                // and any warning already drawn stays as it was.
                if (!ucReader.GetPageMousePoint(ref pagePoint, ref pageIndex))
                {
                    return;
                }
                SetHotInfo(pageIndex, pagePoint.X, pagePoint.Y, point.X, point.Y, true);
            }
            catch (Exception ex)
            {
                // Drag-over errors are only logged, so a failed frame does not stop the drag.
                LogHelper.Instance.Error(ex);
            }

        }

        /// <summary>
        /// 响应拖动资源事件
        /// </summary>
        /// <param name="resId">资源ID</param>
        /// <param name="posType">编辑模式</param>
        /// <param name="resType">资源类型</param>
        /// <param name="isMyRes">是否为我的资源</param>
        /// <param name="dropPoint">拖拽资源在PDf上的位置</param>
        /// <param name="e">拖拽事件参数</param>
        protected virtual void ResMarkViewer_ResourceDraged(string resId, string posType, string resType, bool isMyRes, System.Windows.Point dropPoint, System.Windows.DragEventArgs e)
        {
            // The mark window is closed before any validation. The drop ends the drag overlay even
            // when the method returns early below.
            mResMarkViewer.Close();

            try
            {
                // The position is read again from the current mouse point. dropPoint is not used.
                // The drop continues only when Item1 is true, which MousePointConvertPDFPagePoint
                // returns only after GetAnnotPosition accepted an anchor position.
                Tuple<bool, int, float, float, float, float> mousePagePointInfo = MousePointConvertPDFPagePoint();
                if (!mousePagePointInfo.Item1)
                {
                    return;
                }
                int pageIndex = mousePagePointInfo.Item2;
                // The page index is the position in the displayed document. GetPageNum maps it to
                // the textbook page number, and a result below 1 means the drop is ignored.
                int pageNum = mTextbookHelper.GetPageNum(pageIndex);
                if (pageNum < 1)
                {
                    return;
                }

                float rectLeft = mousePagePointInfo.Item4;
                float rectButtom = mousePagePointInfo.Item6;
                float rectRight = mousePagePointInfo.Item3;
                float rectTop = mousePagePointInfo.Item5;

                // The dragged data must carry a UserResourceModel. Any other drag payload ends the
                // method without changes.
                if (!e.Data.GetDataPresent(typeof(UserResourceModel)))
                {
                    return;
                }
                UserResourceModel userResMdl = e.Data.GetData(typeof(UserResourceModel)) as UserResourceModel;
                if (userResMdl == null)
                {
                    return;
                }
                bool isOriginal = false;//是否之前添加过资源 true:之前添加过资源　false:没有添加过
                // A non-empty OriTreePos means the resource already has an anchor somewhere. This
                // decides between copying or duplicating the resource and placing it for the first
                // time.
                if (!string.IsNullOrEmpty(userResMdl.OriTreePos))
                {
                    isOriginal = true;
                }
                bool isTbChangeFlg = false;//教材名称是否变更，用于判断是否弹出另存为提示
                // The model is moved to the current textbook. The flag records whether the
                // textbook differed, and together with the page flag it decides whether the title
                // dialog is shown.
                if (userResMdl.Tbid != TextbookID)
                {
                    isTbChangeFlg = true;
                    userResMdl.Tbid = TextbookID;
                }
                userResMdl.TbName = TextbookName;
                // Chapter data for the page is required. Item1, Item2 and Item3 become the chapter
                // code, chapter name and keywords, and without them nothing is saved.
                Tuple<string, string, string> chapterCodeAndTitle = mTextBookReaderVM.GetChapterInfo(TextbookID, pageNum);
                if (chapterCodeAndTitle == null)
                {
                    LogHelper.Instance.Error(string.Format("获取章节信息没有取到。教材id：{0},页码：{1}", TextbookID, pageNum));
                    return;
                }
                userResMdl.OriTreeCode = chapterCodeAndTitle.Item1;
                userResMdl.OriTreeName = chapterCodeAndTitle.Item2;
                userResMdl.Keywords = chapterCodeAndTitle.Item3;
                bool isPageChangeFlg = false;//页码未变标志 true:同一页码　false:切换了页码
                // Despite the name, isPageChangeFlg is true when the drop stays on the model's
                // existing page. It is false, with PageNum updated, when the page differs.
                if (userResMdl.PageNum == pageNum)
                {
                    isPageChangeFlg = true;
                }
                else
                {
                    userResMdl.PageNum = pageNum;
                }
                // Builds the anchor string from "a", the page number padded to three digits, and
                // tuple items 3, 4, 5 and 6 in that order. For example, page 7 becomes "007".
                // InvariantCulture writes 12.5 as "12.5" on any system locale, so the stored
                // string parses the same everywhere.
                string oriTreePos = "a" + "," + pageNum.ToString("000") + "," + rectRight.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                                    rectLeft.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + rectTop.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + rectButtom.ToString(System.Globalization.CultureInfo.InvariantCulture);
                userResMdl.OriTreePos = oriTreePos;
                // Only "1", "2" and "3" are handled. For any other value the model fields set
                // above are changed, but nothing is saved or drawn.
                switch (posType)
                {
                    //本地资源
                    case "2":
                        try
                        {
                            userResMdl.PosType = 2;
                            // Resources of the user that are not of the cloud type either go
                            // through DumpRes or are saved to the server for the first time. All
                            // other resources in this mode always go through DumpRes.
                            if (isMyRes && resType != SELMELIO.ZaldeNix.SdkConstants.RJ_CLOUD_RES_TYPE)
                            {
                                //已经添加过资源,例如demoA.对图片资源添加锚点，复制该文件形成demoB，拖动锚点到不同位置
                                if (isOriginal)
                                {
                                    // The title dialog appears only when both the textbook and the
                                    // page are unchanged, that is, when another anchor for the
                                    // same resource would sit on the same page.
                                    if (!isTbChangeFlg && isPageChangeFlg)
                                    {
                                        string title = mUserResOper.GetDragLocalUserResourceTitle(userResMdl.Creator, userResMdl.Tbid, userResMdl.Title);
                                        var captureWin = new TextbookCaptureTitle();
                                        captureWin.lblInfo.Text = "该资源在教材页面上已经存在锚点，将复制一份相同资源";
                                        captureWin.TitleName = title;
                                        captureWin.Owner = this;
                                        var dialogRes = captureWin.ShowDialog();
                                        // A cancelled or closed dialog aborts the drop and gives
                                        // focus back to the reader window.
                                        if (dialogRes == null || dialogRes == false)
                                        {
                                            Instance.Activate();
                                            return;
                                        }

                                        userResMdl.Title = captureWin.TitleName;//截图资源名称，以前的资源:无后缀，新增的资源:无后缀
                                    }
                                    // An already anchored resource is copied by the server. It is
                                    // never re-saved under its own ID here.
                                    DumpRes(userResMdl, pageNum, resType);
                                }
                                else //没有添加过资源，从资源库拖入
                                {
                                    List<UserResourceModel> resList = new List<UserResourceModel>();
                                    resList.Add(userResMdl);
                                    string resJson = mJsHelper.ListToJson<UserResourceModel>(resList);
                                    Dictionary<string, string> postData = new Dictionary<string, string>();
                                    postData.Add("resList", resJson);
                                    // A first placement posts the one-item list to the save
                                    // endpoint with a 30 second timeout.
                                    string ret = WebRequestHelper.HttpPostRequest(WebApiConstants.SAVE_RESOURCE_URL, postData, 30000);

                                    ReturnJsonUserResourcesModel resourceModel = mJsHelper.JsonsDeserialize<ReturnJsonUserResourcesModel>(ret);
                                    // This code treats the result code "110" as success. The
                                    // anchor is drawn and the local database is written only then,
                                    // so a failed upload leaves no local record.
                                    if (resourceModel != null && resourceModel.Result == "110")
                                    {
                                        AddUserResAnnot(userResMdl);
                                        ucReader.Refresh();
                                        //操作成功后保存到本地数据库
                                        mUserResourceDA.SaveUserRes(userResMdl);
                                    }
                                    else
                                    {
                                        CustomMessageBox.Info("更新云端失败，请重试！", "确定", "", this);
                                        LogHelper.Instance.Error(String.Format("更新云端资源失败，云端资源id:{0}", userResMdl.ID));
                                    }

                                    //数据打点：拖拽资源
                                    TrackerManager.Tracker.OnEvent(new EventActivity
                                    {
                                        ActionId = "jx200076",
                                        Passive = userResMdl.ID,
                                        FromPos = mClassPath + ".ResMarkViewer_ResourceDraged",
                                        Params = $"拖拽资源信息:{resJson}",
                                        Request = System.IO.Path.Combine(ConfigHelper.WebServerUrl, WebApiConstants.SAVE_RESOURCE_URL),
                                        RetCode = resourceModel?.Result
                                    });
                                }
                            }
                            else
                            {
                                DumpRes(userResMdl, pageNum, resType);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors in this branch are reported to the user. Errors elsewhere in
                            // the method are only logged by the outer catch.
                            LogHelper.Instance.Error(ex);
                            CustomMessageBox.Info("数据取得失败，请重试！", "确定", "", this);
                        }
                        break;
                    //本地云端共同资源
                    case "1":
                    case "3":
                        //已经添加过资源
                        if (isOriginal)
                        {
                            // This is the same duplicate-anchor title dialog as in the local
                            // branch, with the same cancel behaviour.
                            if (!isTbChangeFlg && isPageChangeFlg)
                            {
                                string title = mUserResOper.GetDragLocalUserResourceTitle(userResMdl.Creator, userResMdl.Tbid, userResMdl.Title);
                                var captureWin = new TextbookCaptureTitle();
                                captureWin.lblInfo.Text = "该资源在教材页面上已经存在锚点，将复制一份相同资源";
                                captureWin.TitleName = title;
                                captureWin.Owner = this;
                                var dialogRes = captureWin.ShowDialog();
                                if (dialogRes == null || dialogRes == false)
                                {
                                    Instance.Activate();
                                    return;
                                }
                                userResMdl.Title = captureWin.TitleName;//截图资源名称，以前的资源:无后缀，新增的资源:无后缀
                            }
                            //生成新的资源ID,若不生成，本地服务端云端之间的数据更新可能会存在问题
                            userResMdl.ID = userResMdl.OriTreeCode + SELMELIO.ZaldeNix.SdkConstants.ConvertDateTimeToInt(DateTime.Now).ToString();
                            //需要另存为新文件
                            ThreadEx.Run(() =>
                            {
                                mUserResOper.SaveNewUserRes(userResMdl, true, false, false);
                                UtilityHelper.CopyFileToReference(userResMdl);
                            });
                        }
                        else
                        {
                            // A first placement updates the existing local record with a fresh
                            // modify time.
                            userResMdl.ModifyTime = DateTime.Now.ToString(SELMELIO.ZaldeNix.SdkConstants.DATE_TIME_FORMATE);
                            mUserResDAOper.UpdateUserRes(userResMdl);
                            //上传至服务端
                            if (posType == "3")
                            {
                                List<UserResourceModel> resList = new List<UserResourceModel>() { userResMdl };
                                string resJson = mJsHelper.ListToJson<UserResourceModel>(resList);
                                Dictionary<string, string> postData = new Dictionary<string, string>();
                                postData.Add("resList", resJson);
                                // Only mode "3" also uploads to the server, with a 5 second
                                // timeout. A failure there is only logged, and the anchor is still
                                // drawn below.
                                string ret = WebRequestHelper.HttpPostRequest(WebApiConstants.SAVE_RESOURCE_URL, postData, 5000);

                                ReturnJsonUserResourcesModel resourceModel = mJsHelper.JsonsDeserialize<ReturnJsonUserResourcesModel>(ret);
                                if (resourceModel?.Result != "110")
                                {
                                    LogHelper.Instance.Error("阅读内页拖拽两端资源时,上传云端数据失败,返回Code:[" + resourceModel?.Result + "]。");
                                }
                            }
                        }
                        // Both sub-branches of modes "1" and "3" reach this point, so the anchor
                        // is drawn for a new copy as well as for a first placement.
                        AddUserResAnnot(userResMdl);
                        ucReader.Refresh();
                        //数据打点：拖拽资源
                        TrackerManager.Tracker.OnEvent(new EventActivity
                        {
                            ActionId = "jx200076",
                            Passive = userResMdl.ID,
                            FromPos = mClassPath + ".ResMarkViewer_ResourceDraged",
                            Params = $"拖拽资源信息:{mJsHelper.ScriptSerialize(userResMdl)}",
                        });
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("响应拖动资源事件(mResMarkViewer_ResourceDraged)出错：" + ex);
            }
        }


        /// <summary>
        /// 坐标转换
        /// </summary>
        protected Tuple<bool, int, float, float, float, float> MousePointConvertPDFPagePoint()
        {
            // Converts the current mouse position into a 20 by 20 anchor rectangle on the page
            // below it. Item1 is true only when GetAnnotPosition returned a position. In that case
            // items 3 to 6 hold that position's Left, Top, Right and Bottom.
            System.Drawing.Point ptCursor = MouseMonitorHelper.GetMousePoint();
            int pageIndex = 0;
            PointF pagePoint = ucReader.ScreenPointToPagePoint(ptCursor.X, ptCursor.Y, ref pageIndex);

            // An empty point means the screen position did not map to any page.
            if (pagePoint == System.Drawing.PointF.Empty)
            {
                return Tuple.Create(false, pageIndex, 0f, 0f, 0f, 0f);
            }
            RectangleF rect = ucReader.GetPageRectangle(pageIndex);
            if (rect == RectangleF.Empty)
            {
                return Tuple.Create(false, pageIndex, 0f, 0f, 0f, 0f);
            }
            // The horizontal shift depends on whether the page index is odd (10) or even (2). It
            // is applied before the inside-page test and before the anchor is placed.
            if (pageIndex % 2 != 0)
            {
                pagePoint.X -= 10;
            }
            else
            {
                pagePoint.X -= 2;
            }
            //判断鼠标在Page内部
            if (pagePoint.X > rect.X && pagePoint.Y > rect.Y && pagePoint.X < rect.Width + rect.X && pagePoint.Y < rect.Height + rect.Y)
            {
                float width = 20;//默认锚点大小
                float height = 20;

                //锚点始终在page内
                float top, left = 0;
                if (pagePoint.Y < rect.Y)
                {
                    top = rect.Y;
                }
                else if (pagePoint.Y + height > rect.Y + rect.Height)
                {
                    top = rect.Y + rect.Height - height - 20;
                }
                else
                {
                    // Otherwise the anchor's top sits 20 units above the point. For example, a
                    // point at Y 300 gives top 280 and bottom 300.
                    top = pagePoint.Y - height;
                }

                float bottom = top + height;

                if (pagePoint.X < rect.X)
                {
                    left = rect.X;
                }
                else if (pagePoint.X + width > rect.X + rect.Width)
                {
                    left = rect.X + rect.Width - width;
                }
                else
                {
                    left = pagePoint.X;
                }

                float right = left + width;

                //矫正有批注的坐标
                Tuple<bool, PdfAnnotPoint> annotPoint = GetAnnotPosition(left, bottom, right, top, pageIndex);
                if (annotPoint.Item1)
                {
                    return Tuple.Create(true, pageIndex, annotPoint.Item2.Left, annotPoint.Item2.Top, annotPoint.Item2.Right, annotPoint.Item2.Bottom);
                }

                // When no adjusted position is available, the raw rectangle is still returned with
                // Item1 false, in the order left, bottom, right, top.
                return Tuple.Create(false, pageIndex, left, bottom, right, top);
            }

            return Tuple.Create(false, pageIndex, 0f, 0f, 0f, 0f);
        }

        /// <summary>
        /// Asks the server to copy a resource to the current user with the new chapter and anchor
        /// data. It then draws the returned copy as an anchor on pageNum and records it locally.
        /// </summary>
        protected void DumpRes(UserResourceModel userResMdl, int pageNum, string resType)
        {
            try
            {
                if (userResMdl == null)
                {
                    return;
                }

                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData["id"] = userResMdl.ID;
                postData["userId"] = CommonParamter.Instance.LoginUserId;
                postData["chapterId"] = userResMdl.OriTreeCode;
                postData["chapterName"] = userResMdl.OriTreeName;
                postData["oriTreePos"] = userResMdl.OriTreePos;
                postData["keywords"] = userResMdl.Keywords;
                postData["title"] = userResMdl.Title;
                postData["res_type"] = resType;
                // The access token is added only when one exists. The failure log below leaves out
                // this key.
                if (CommonParamter.Instance.IsTokenExist)
                {
                    postData[SELMELIO.ZaldeNix.SdkConstants.TOKEN_KEY] = CommonParamter.Instance.AccToken.Token;
                }

                var url = ConfigHelper.WebServerUrl + WebApiConstants.COPY_RESOURCE_URL;
                var ret = HttpHelper.HttpPost(url, postData, skey: SecurityConst.SecurityKey);
                // An empty response ends the method silently, with no message, no anchor and no
                // tracking event.
                if (string.IsNullOrEmpty(ret))
                {
                    return;
                }
                else
                {
                    var transferResModel = Newtonsoft.Json.JsonConvert.DeserializeObject<SharedResResultModel>(ret);
                    // The copy is accepted only for code "110". The returned model is then stamped
                    // with position mode 2, the current textbook and the target page before it is
                    // drawn and inserted locally.
                    if (transferResModel != null && transferResModel.Code == "110")
                    {
                        transferResModel.UserResourceModel.PosType = 2;
                        transferResModel.UserResourceModel.Tbid = TextbookID;
                        transferResModel.UserResourceModel.TbName = TextbookName;
                        transferResModel.UserResourceModel.PageNum = pageNum;
                        AddUserResAnnot(transferResModel.UserResourceModel);
                        ucReader.Refresh();
                        //操作成功后保存到本地数据库
                        mUserResDAOper.InsertUserResurce(transferResModel.UserResourceModel);
                        // The statistics upload runs on a background thread, so it does not delay
                        // the UI thread after the anchor is drawn.
                        ThreadEx.Run(() =>
                        {
                            //数据统计：创建资源，锚点类
                            DataStatistic?.UploadCreateResData(transferResModel.UserResourceModel.ID, transferResModel.UserResourceModel.ExZynrlID);
                        });
                    }
                    else
                    {
                        LogHelper.Instance.Error("转存资源接口调用失败,参数：" +
                                                 string.Join(",", postData.Where(kv => kv.Key != SELMELIO.ZaldeNix.SdkConstants.TOKEN_KEY)));
                        CustomMessageBox.Info("操作失败，请稍候重试。", "确定", "", this);
                    }

                    //数据打点：拖拽资源
                    TrackerManager.Tracker.OnEvent(new EventActivity
                    {
                        ActionId = "jx200076",
                        Passive = transferResModel?.UserResourceModel?.ID,
                        FromPos = mClassPath + ".DumpRes",
                        Params = $"转存资源id:{userResMdl.ID},转存后新生成资源信息:{ret}",
                        Request = url,
                        RetCode = transferResModel?.Code
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a response that fails to deserialize, shows a
                // network-related message to the user.
                CustomMessageBox.Info("资源拖拽失败！请查看网络是否正常", "确定", "", this);
                LogHelper.Instance.Error("资源转存处理失败！" + ex);
            }

        }

        /// <summary>
        /// Moves the dragged annotation while a finger or pen moves. It also detects horizontal
        /// swipes for turning pages in hand-tool mode.
        /// </summary>
        protected virtual void PdfSDK_OnReaderTouchMove(object sender, FoxitTouchEventArgs e)
        {
            try
            {
                // The annotation events are detached while this method deletes, adds or resizes
                // annotations, so those changes do not reach the modified, created and deleted
                // handlers. The finally block attaches them again.
                ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;

                // A drag is active only when an annotation instance, its content model and a start
                // page are all set. Touch-up and the catch block here reset all three.
                if (mAnnotDragInstance == null || mAnnotContentDragInstance == null || mAnnotDragSPage == -1)
                {
                    return;
                }
                if (e.PagePos == System.Drawing.PointF.Empty || e.PageIndex == -1)
                {
                    return;
                }

                mTextbookOverlay.SetLinePos(e.ScreenPos.X, e.ScreenPos.Y);
                SetHotInfo(e.PageIndex, e.PagePos.X, e.PagePos.Y, e.ScreenPos.X, e.ScreenPos.Y);

                // Marking the event handled keeps the SDK from starting a box selection, and it
                // also blocks the swipe check in finally.
                e.IsHandled = true;//不响应框选

                // The visible pages are the current left page, plus the next one in double-page
                // view. A move onto any other page is ignored.
                int[] pageIndexList = new int[2];
                pageIndexList[0] = ucReader.CurLeftPage;
                if (ucReader.IsDoubleSheet())
                {
                    pageIndexList[1] = pageIndexList[0] + 1;
                }
                else
                {
                    pageIndexList[1] = pageIndexList[0];
                }

                if (e.PageIndex < pageIndexList[0] || e.PageIndex > pageIndexList[1])
                {
                    return;
                }
                // Content of resource type 6 is treated as a note and gets the note image instead
                // of a resource image when re-created.
                bool isNote = mAnnotContentDragInstance.ResType == 6;

                int width = 20;//批注图片默认大小
                int height = 20;

                //批注始终在page内
                float pdfPagePosX = e.PagePos.X + width <= e.PageWidth ? e.PagePos.X : e.PageWidth - width;
                float pdfPagePoxY = e.PagePos.Y - height >= 0 ? e.PagePos.Y : height;
                float bottom = pdfPagePosX + width;
                float top = pdfPagePoxY - height;

                // The adjusted position from GetAnnotPosition is required, and without it the
                // annotation stays where it was. Its Left, Top, Right and Bottom fill the four
                // variables in that order.
                Tuple<bool, PdfAnnotPoint> annotPoint = GetAnnotPosition(pdfPagePosX, pdfPagePoxY, bottom, top, e.PageIndex, mAnnotDragSPage);
                if (!annotPoint.Item1)
                {
                    return;
                }
                pdfPagePosX = annotPoint.Item2.Left;
                pdfPagePoxY = annotPoint.Item2.Top;
                bottom = annotPoint.Item2.Right;
                top = annotPoint.Item2.Bottom;
                if (mAnnotDragSPage == e.PageIndex)
                {
                    // On the same page the existing annotation is only resized. Crossing to
                    // another page deletes it and creates an equal one on the new page.
                    mAnnotDragInstance.SetRect(pdfPagePosX, pdfPagePoxY, bottom, top);
                }
                else
                {
                    //编辑的页号发生变化
                    ucReader.DelAnnot(mAnnotDragSPage, mAnnotDragInstance);

                    bool isLocalReso = true;
                    // Cloud resources take their image from a different path than local ones. The
                    // file extension comes from the content's file path.
                    if (mTextBookReaderVM.IsCloudRes(mAnnotContentDragInstance.Id))
                    {
                        isLocalReso = false;
                    }
                    string filePath = LantevanPathHelper.GetImagePath(System.IO.Path.GetExtension(mAnnotContentDragInstance.FilePath), localResourcePath: isLocalReso);
                    if (isNote)
                    {
                        filePath = LantevanPathHelper.GetNoteImagePath();
                    }

                    string contentStr = mJsHelper.SerializeString<AnnotContentModel>(mAnnotContentDragInstance);
                    PDFAnnot instance = ucReader.AddImageAnnot(filePath, pdfPagePosX, pdfPagePoxY, bottom, top, contentStr, e.PageIndex, "");
                    mAnnotDragInstance = instance;
                    // The new annotation is taken to be the last one on its page, so its index is
                    // the page's annotation count minus one.
                    mAnnotDragIndex = ucReader.GetPageAnnots(e.PageIndex).GetAnnotsCount() - 1;
                    mAnnotDragSPage = e.PageIndex;
                }
            }
            catch (Exception ex)
            {
                // Any failure drops the drag state completely, so later move events return at the
                // first check.
                mAnnotDragInstance = null;
                mAnnotDragSPage = -1;
                mAnnotDragIndex = -1;
                mAnnotContentDragInstance = null;
                LogHelper.Instance.Error("PdfSDK_OnReaderTouchMove失败。" + ex);
            }
            finally
            {
                // Removing before adding keeps one subscription per event, even if the handlers
                // were already attached when the method started.
                ucReader.OnAnnotModified -= PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated -= PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted -= PdfSDK_OnAnnotDeleted;

                ucReader.OnAnnotModified += PdfSDK_OnAnnotModified;
                ucReader.OnAnnotCreated += PdfSDK_OnAnnotCreated;
                ucReader.OnAnnotDeleted += PdfSDK_OnAnnotDeleted;

                //翻页判断(手指触控时)
                if (!e.IsHandled && mTouchStartPoint != PointF.Empty && ucReader.GetCurTool() == "Hand Tool" && !EntryTouch)
                {
                    // A positive distance means the finger moved left. For example, a start at X
                    // 300 and a current X of 200 give 100, which turns to the next page. The start
                    // point is cleared once the distance passes 80 in either direction, so one
                    // swipe turns one page.
                    var xDistance = mTouchStartPoint.X - e.PagePos.X;
                    if (Math.Abs(xDistance) > 80)
                    {
                        mTouchStartPoint = PointF.Empty;
                    }
                    if (xDistance > 80)
                    {
                        // Page turns are queued on the dispatcher instead of running inside the
                        // SDK touch callback.
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TextbookOverlay_OnGotoNextPage(null, null);
                        }));
                    }
                    if (xDistance < -80)
                    {
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TextbookOverlay_OnGotoPrePage(null, null);
                        }));
                    }
                }
            }

        }

        protected virtual void PdfSDK_OnReaderTouchUp(object sender, FoxitTouchEventArgs e)
        {
            try
            {
                // This block applies only to journals outside FDF editing. A touch-up without
                // EntryTouch clears the selection flags and returns, but the finally block still
                // resets the drag state.
                if (IsJournal && !FdfEditFlg)
                {
                    //非手指触控操作，直接返回
                    if (!EntryTouch)
                    {
                        EntryTouch = false;
                        isSelectText = false;
                        IsLeftMouseDown = false;
                        return;
                    }
                    //手指进入划选操作，结束之后将选择的文字内容复制到粘贴板
                    if (isSelectText)
                    {
                        EntryTouch = false;
                        isSelectText = false;
                        IsLeftMouseDown = false;

                        // The selected text is copied later on the dispatcher. Clipboard.SetText
                        // can throw while another process holds the clipboard, so one failed
                        // attempt is retried before giving up silently.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                for (int i = 0; i < 2; ++i)
                                {
                                    try
                                    {
                                        System.Windows.Forms.Clipboard.SetText(ucReader.GetSelectedText());
                                        ShowToastInfo(new ToastInfo { Content = "所选内容已复制到粘贴板", IconType = ToastMessageIconType.Success });
                                        break;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }

                            }
                            catch
                            {
                                // ignored
                            }

                            ucReader.SetCurTool("Hand Tool");
                        }));

                    }
                }

                mTouchUpFlg = 1;
                // The left-button-up handler is detached here and attached again in finally, which
                // leaves exactly one subscription after each touch-up.
                ucReader.OnAnnotLButtonUp -= PdfSDK_OnAnnotLButtonUp;

                mTextbookOverlay.HideLine();
                // Without an active annotation drag, only the guide line is hidden. The finally
                // block still clears the state.
                if (mAnnotDragInstance == null || mAnnotContentDragInstance == null)
                {
                    return;
                }
                e.IsHandled = true;
                if (DicIndexByPageNum == null)
                {
                    return;
                }
                if (!DicIndexByPageNum.ContainsKey(e.PageIndex))
                {
                    return;
                }
                // The rectangle is saved against the original file's page number. A page index
                // with no mapping skips saving.
                int oriPageNum = DicIndexByPageNum[e.PageIndex];//原文件页码
                float left = mAnnotDragInstance.GetRectLeft();
                float top = mAnnotDragInstance.GetRectTop();
                float bottom = mAnnotDragInstance.GetRectBottom();
                float right = mAnnotDragInstance.GetRectRight();

                // The tooltip for this resource is removed and added again with the new rectangle
                // and page, so hover lookups match the moved anchor.
                AnnotTooltipModel tooltip = DeleteAnnotTooltip(mAnnotContentDragInstance.Id);
                if (tooltip != null)
                {
                    tooltip.Left = left;
                    tooltip.Top = top;
                    tooltip.Right = right;
                    tooltip.Bottom = bottom;
                    tooltip.PageIndex = e.PageIndex;
                    AddAnnotTooltip(tooltip);
                }

                // This call persists the final rectangle that the touch-move steps left on the
                // annotation.
                mTextBookReaderVM.SaveUserResInfo(mAnnotContentDragInstance.Id, TextbookID, oriPageNum, left, top, right, bottom);
                //数据打点:拖拽资源
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200065",
                    Passive = mAnnotContentDragInstance?.Id,
                    FromPos = mClassPath + ".PdfSDK_OnReaderTouchUp",
                    Params = $"锚点内容:{mJsHelper.SerializeString<AnnotContentModel>(mAnnotContentDragInstance)}"
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("PdfSDK_OnReaderTouchUp失败！" + ex);
            }
            finally
            {
                // Clearing the drag fields here ends every drag on touch-up, whether it succeeded
                // or failed. An image tool left active by the drag is switched back to the hand
                // tool.
                mTouchStartPoint = PointF.Empty;
                mAnnotDragInstance = null;
                mAnnotDragIndex = -1;
                mAnnotDragSPage = -1;
                mAnnotContentDragInstance = null;
                if (ucReader.GetCurTool() == "Image Tool")
                {
                    ucReader.SetHandTool();
                }

                ucReader.OnAnnotLButtonUp -= PdfSDK_OnAnnotLButtonUp;
                ucReader.OnAnnotLButtonUp += PdfSDK_OnAnnotLButtonUp;

                ucReader.OnAnnotLButtonDown -= PdfSDK_OnAnnotLButtonDown;
                ucReader.OnAnnotLButtonDown += PdfSDK_OnAnnotLButtonDown;
            }
        }
        /// <summary>
        /// Any mouse move counts as interaction and shows the reader tools. Positions outside the
        /// single-page bounds are then ignored.
        /// </summary>
        protected virtual void PdfSDK_OnReaderMouseMove(object sender, FoxitMouseEventArgs e)
        {
            mLastInteractiveTime = DateTime.Now;
            ShowReaderTool();
            if (e.PagePos.X < 0)
            {
                return;
            }
            if (e.PagePos.Y < 0 || e.PagePos.Y > ucReader.SinglePageHeight || e.PagePos.X > ucReader.SinglePageWidth)
            {
                return;
            }
            // In image-tool mode the guide line and hot-area warning follow the mouse. In other
            // modes a resource tooltip is shown on hover, only while the resource switch is on.
            if (ucReader.GetCurTool() == "Image Tool")
            {
                int left = 0;
                int top = 0;
                // Converts the page origin to client coordinates. The event is swallowed while the
                // screen Y is at or below 20 pixels above that origin.
                ucReader.ConvertPageCoordToClientCoord(e.PageIndex, new System.Drawing.Point(0, 0), ref left, ref top);
                if (e.ScreenPos.Y - (top - 20) >= 0)
                {
                    e.IsHandled = true;
                    return;
                }
                mTextbookOverlay.SetLinePos(e.ScreenPos.X - offsetX + 4, e.ScreenPos.Y - offsetY + 3);
                SetHotInfo(e.PageIndex, e.PagePos.X, e.PagePos.Y, e.ScreenPos.X, e.ScreenPos.Y);
            }
            else
            {
                if (!CommonParamter.Instance.ResSwitch)
                {
                    return;
                }
                // Hovering an area with no tooltip hides any tooltip that is shown.
                AnnotTooltipModel tooltip = GetAnnotTooltipByPos(e.PageIndex, e.PagePos);
                if (tooltip == null)
                {
                    HideAnnotTooltip();
                    return;
                }
                ShowAnnotTooltip(tooltip.Title);
            }
        }


        /// <summary>
        /// Shows a warning rectangle when the given page point falls near a hot point of the
        /// original page. bResMarkWin decides whether it is drawn on the drag mark window or on the
        /// textbook overlay.
        /// </summary>
        private void SetHotInfo(int pageIndex, float pageX, float pageY, int screenX, int screenY, bool bResMarkWin = false)
        {
            // Both lookups must succeed: page index to original page number, then that page to its
            // list of hot points.
            if (!mDicIndexByPageNnum.ContainsKey(pageIndex))
            {
                return;
            }

            int oriPageNum = mDicIndexByPageNnum[pageIndex];
            List<PdfAnnotPoint> points = null;
            if (!mDicPageHotPoint.TryGetValue(oriPageNum, out points))
            {
                return;
            }
            foreach (var item in points)
            {
                // Each hot point is widened by 10 units on the left, right and bottom, and by 15
                // on the top. For example, a point with Left 110 and Right 130 matches X values
                // from 100 to 140. The point must also lie within the single page width.
                if (pageX >= item.Left - 10 && pageX <= (item.Right + 10) && pageY >= item.Bottom - 10 &&
                    pageY <= item.Top + 15 && pageX <= ucReader.SinglePageWidth)
                {
                    int left = 0;
                    int top = 0;
                    int right = 0;
                    int bottom = 0;
                    // The two opposite corners are converted to client coordinates, and the
                    // warning rectangle's width and height are taken from their absolute
                    // differences.
                    ucReader.ConvertPageCoordToClientCoord(pageIndex, new System.Drawing.Point((int)item.Left, (int)item.Top), ref left, ref top);
                    ucReader.ConvertPageCoordToClientCoord(pageIndex, new System.Drawing.Point((int)item.Right, (int)item.Bottom), ref right, ref bottom);
                    if (bResMarkWin)
                    {
                        mResMarkViewer?.SetHotWaringTextRect(screenX - offsetX + 4, screenY - offsetY + 3);
                        mResMarkViewer?.SetHotWaringRect(left - offsetX + 3, top - offsetY + 10, Math.Abs(right - left), Math.Abs(top - bottom));
                    }
                    else
                    {
                        mTextbookOverlay.SetHotWaringTextRect(screenX - offsetX + 4, screenY - offsetY + 3);
                        mTextbookOverlay.SetHotWaringRect(left - offsetX + 3, top - offsetY + 10, Math.Abs(right - left), Math.Abs(top - bottom));
                    }
                    isHotWaring = true;
                    // The first matching hot point wins. Once a match is found, no later point is
                    // checked.
                    return;
                }
                else
                {
                    // A non-matching point hides a warning still shown from an earlier call. A
                    // later matching point in the same loop shows it again.
                    if (isHotWaring)
                    {
                        if (bResMarkWin)
                        {
                            mResMarkViewer?.HideWaringRect();
                        }
                        else
                        {
                            mTextbookOverlay.HideWaringRect();
                        }
                        isHotWaring = false;
                    }
                }
            }
        }

        /// <summary>
        /// Double clicks are swallowed. Every press also counts as interaction, hides the hover
        /// tooltip and hides a visible search window.
        /// </summary>
        protected virtual void PdfSDK_OnReaderMouseDown(object sender, FoxitMouseEventArgs e)
        {
            if (e.Clicks > 1)
            {
                e.IsHandled = true;
            }
            mLastInteractiveTime = DateTime.Now;
            ShowReaderTool();
            HideAnnotTooltip();
            if (mTextbookOverlay.mSearchWindow.Visibility == Visibility.Visible)
            {
                mTextbookOverlay.mSearchWindow.Visibility = Visibility.Hidden;
            }

            if (mCreatNote)
            {
                ucReader.SetPDFFocus();
                // In note-creation mode a 20 by 20 box is centered on the click. For example, a
                // click at (100, 200) gives left 90, right 110, top 190 and bottom 210.
                float left = e.PagePos.X - 10;
                float right = left + 20;
                float top = e.PagePos.Y - 10;
                float bottom = top + 20;
                Tuple<bool, PdfAnnotPoint> annotPoint = GetAnnotPosition(left, bottom, right, top, e.PageIndex);
                if (annotPoint.Item1)
                {
                    CreateNewNote(e.PageIndex, annotPoint.Item2.Left, annotPoint.Item2.Top, annotPoint.Item2.Right,
                        annotPoint.Item2.Bottom);
                    // Note mode ends only after a note is created. If GetAnnotPosition gives no
                    // position, the next click tries again, and the click is still marked handled.
                    mCreatNote = false;
                }
                e.IsHandled = true;
            }
        }

        private void ShowAnnotTooltip(string tooltip)
        {
            // The text is set only when the popup is closed, so an open tooltip keeps its first
            // text until it is hidden.
            if (!mTextbookCore.annotTooltipPop.IsOpen)
            {
                mTextbookCore.annotTooltipText.Text = tooltip;
                mTextbookCore.annotTooltipPop.IsOpen = true;
            }
        }

        #endregion

    }
}
