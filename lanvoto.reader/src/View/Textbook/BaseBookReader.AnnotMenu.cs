/*
 * Handles the context-menu actions for resource anchors on the PDF textbook page: delete, rename,
 * download and sync. It also handles several PDF SDK events and creates and saves text notes. Each
 * menu handler reads the selected resource id from mTextbookCore.cmAnnot.Tag. It resolves the
 * record through GetUserRes, which checks the local database first and falls back to the cloud,
 * then updates the server, the local database and the page anchor or its tooltip. Downloads and
 * syncs go through the shared UserResourcesManager transfer list and the DownloadResourcesWindow
 * singleton. A finished download comes back through UserResourceDownloadFinished, which saves the
 * record locally and, when IsSeeMyBook is set, places the anchor on the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.SelvaRa.View;
using SELMELIO.ZaldeNix;
using SELMELIO.LocalDB;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.Logs;
using System.Drawing;
using System.Windows.Threading;
using System.Text;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.OsInfo;
using SELMELIO.DataAnalytics;
using AxFoxitPDFSDKProLib;
using SELMELIO.Reader;
using SELMELIO.Threading;
using System.Runtime.CompilerServices;

namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    /// 教材阅读器的基类。
    /// </summary>
    public partial class BaseBookReader : Window
    {
        /// <summary>
        /// Deletes the right-clicked resource after the user confirms. The anchor is removed from
        /// the page first, and only if that succeeds are the server and local records changed. A
        /// cloud-sourced record (PosType 2) keeps its record but loses its position. A note
        /// (PvtbizType "1") is deleted outright on the server and locally. Any other record just
        /// has its page and position cleared locally.
        /// </summary>
        protected virtual void AnnotDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userResId = mTextbookCore.cmAnnot.Tag?.ToString();
                if (string.IsNullOrEmpty(userResId)) return;
                UserResourceModel userRes = GetUserRes(userResId);
                if (userRes == null) return;
                bool bResult = CustomMessageBox.Question("您确定要删除该资源吗？", "是", "否", Window.GetWindow(this));
                if (!bResult) return;

                //记录事件日志
                int pn = userRes.PageNum;
                // OriTreePos is a comma list shaped like "a,007,10.5,20,110.5,60", as built by
                // SetNoteResInfo. Index 1 is the page and indexes 2 and 3 are left and top, so at
                // least four parts are required.
                string[] arrpos = userRes.OriTreePos?.Split(',');
                float left, top;
                // Every precondition is checked before anything is tracked or removed. This
                // includes a page-number mapping for pn and parseable left and top values. If any
                // check fails, the method returns silently and nothing is deleted.
                if (DicPageNumByIndex == null || !DicPageNumByIndex.ContainsKey(pn) || arrpos == null || arrpos.Length < 4 || !float.TryParse(arrpos[2], out left) || !float.TryParse(arrpos[3], out top))
                {
                    return;
                }
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200059",
                    Passive = userRes.ID,
                    FromPos = mClassPath + ".AnnotDelete_Click",
                    Params = $"教材id:{TextbookID},教材页码:{pn}"
                });

                // DicPageNumByIndex converts the stored page number into the value that the anchor
                // and tooltip methods take as their page argument.
                int pagenum = DicPageNumByIndex[pn];
                //移除锚点
                bResult = RemoveUserResByID(pagenum, userResId);
                // When the anchor removal returns false, the database and server are left
                // untouched, so the record and the page stay consistent.
                if (bResult)
                {
                    DeleteAnnotTooltip(pagenum, userRes.ID);

                    string strMdfTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
                    if (userRes.PosType == 2)
                    {
                        //资源来源于云
                        List<UserResourceJsonPartModel> userReslist = new List<UserResourceJsonPartModel>();
                        // Only the ID, the new modify time and an empty OriTreePos are posted,
                        // which detaches the resource from its position on the server.
                        userReslist.Add(new UserResourceJsonPartModel
                        {
                            ID = userRes.ID,
                            ModifyTime = strMdfTime,
                            OriTreePos = string.Empty
                        });

                        string strUserRes = mJsHelper.ListToJson(userReslist);
                        Dictionary<string, string> dicParam = new Dictionary<string, string>();
                        dicParam.Add("resList", strUserRes);
                        string strResult = WebRequestHelper.HttpPostRequest(lanvoto.utility.WebApiConstants.SAVE_RESOURCE_URL, dicParam);
                        ReturnJsonUserResourcesModel uResModel = mJsHelper.JsonsDeserialize<ReturnJsonUserResourcesModel>(strResult);
                        // Any reply other than Result "110" counts as a failure. The failure is
                        // only logged, and the local position is still cleared below, so local and
                        // server can disagree afterwards.
                        if (uResModel == null || uResModel.Result != "110")
                        {
                            LogHelper.Instance.Error("miAnnotDelete_Click出错,删除云端资源提交数据失败。");
                        }

                        UserResourceModel model = new UserResourceModel
                        {
                            PageNum = 0,
                            OriTreePos = string.Empty,
                            ModifyTime = strMdfTime,
                            ID = userRes.ID
                        };
                        // Clears the page to 0 and the position to empty in the local database, so
                        // the record stays but no longer has an anchor.
                        mUserResourceDA.UpdateResourcePos(model, true);
                    }
                    else if (userRes.PvtbizType == "1")
                    {
                        //笔记，提交彻底删除教材的请求
                        try
                        {
                            // A failed server delete is logged and swallowed, so the local note is
                            // still removed permanently on the next line.
                            WebRequestHelper.WebSubmitDataRequest(string.Format(lanvoto.utility.WebApiConstants.DELETE_RESOURCE_URL + "?id={0}", userRes.ID));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.Error("删除云端笔记失败！" + ex);
                        }

                        mUserResourceDA.TrueDelUserResources(userRes.ID);
                    }
                    else
                    {
                        UserResourceModel model = new UserResourceModel
                        {
                            PageNum = 0,
                            OriTreePos = string.Empty,
                            ModifyTime = strMdfTime,
                            ID = userRes.ID
                        };
                        mUserResourceDA.UpdateResourcePos(model, true);
                    }

                    //记录事件日志
                    TrackerManager.Tracker.OnEvent(new EventActivity
                    {
                        ActionId = "jx200060",
                        Passive = userRes.ID,
                        FromPos = mClassPath + ".AnnotDelete_Click",
                        Params = $"教材id:{TextbookID},教材页码:{pn}"
                    });
                }
                else
                {
                    LogHelper.Instance.Error("资源锚点右键点击删除删除锚点时移除锚点返回False。");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("锚点右键删除锚点[miAnnotDelete_Click]出错:" + ex.ToString());
            }
        }

        /// <summary>
        /// Renames the right-clicked resource through a TextbookCaptureTitle dialog that is
        /// prefilled with the current title. Any dialog result other than true cancels the rename.
        /// </summary>
        protected virtual void AnnotRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userResId = mTextbookCore.cmAnnot.Tag?.ToString();
                if (string.IsNullOrEmpty(userResId)) return;
                UserResourceModel userRes = GetUserRes(userResId);
                if (userRes == null) return;

                TextbookCaptureTitle titleWindow = new TextbookCaptureTitle();
                titleWindow.TitleName = userRes.Title;
                titleWindow.Owner = this;
                bool? showResult = titleWindow.ShowDialog();
                if (showResult != true) return;
                //记录事件日志
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200063",
                    Passive = userRes.ID,
                    FromPos = mClassPath + ".AnnotRename_Click",
                    Params = "教材id:" + TextbookID
                });
                string strTitle = titleWindow.TitleName;
                string strMdfTime = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
                // For a cloud-sourced record the server is updated first. If the server does not
                // reply with "110", the method returns before touching the local database or the
                // tooltip, so a failed rename leaves everything unchanged.
                if (userRes.PosType == 2)
                {
                    //资源来源于云
                    List<UserResourceJsonPart2Model> userReslist = new List<UserResourceJsonPart2Model>();
                    userReslist.Add(new UserResourceJsonPart2Model
                    {
                        ID = userRes.ID,
                        ModifyTime = strMdfTime,
                        Title = strTitle
                    });

                    string strUserRes = mJsHelper.ListToJson(userReslist);
                    Dictionary<string, string> dicParam = new Dictionary<string, string>();
                    dicParam.Add("resList", strUserRes);
                    string strResult = WebRequestHelper.HttpPostRequest(lanvoto.utility.WebApiConstants.SAVE_RESOURCE_URL, dicParam);
                    ReturnJsonUserResourcesModel uResModel = mJsHelper.JsonsDeserialize<ReturnJsonUserResourcesModel>(strResult);
                    if (uResModel == null || uResModel.Result != "110")
                    {
                        LogHelper.Instance.Error("miAnnotReame_Click,重命名云端资源提交数据没有成功。");
                        return;
                    }
                }

                //本地更新
                mUserResourceDA.UpdateResTitle(userRes.ID, strTitle, strMdfTime, true);
                // After the local title update, the file is copied into the reference library, and
                // the tooltip on the page is retitled so the change shows at once.
                UtilityHelper.CopyFileToReference(userRes);

                // This lookup has no ContainsKey guard, unlike RefreshAnnotTip. An unmapped page
                // number therefore throws here and ends in the outer catch, after the database has
                // already been updated.
                int pagenum = DicPageNumByIndex[userRes.PageNum];
                AnnotTooltipModel opTip = GetAnnotTooltipById(pagenum, userRes.ID);
                if (opTip != null) opTip.Title = strTitle;

                //记录事件日志
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200064",
                    Passive = userRes.ID,
                    FromPos = mClassPath + ".AnnotRename_Click",
                    Params = "教材id:" + TextbookID
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("miAnnotReame_Click出错:" + ex.ToString());
            }
        }

        /// <summary>
        /// 重命名后刷新锚点提示
        /// </summary>
        /// <param name="userRes"></param>
        public void RefreshAnnotTip(UserResourceModel userRes)
        {
            // Returns quietly for a null record or a page number with no mapping, so callers may
            // pass any record.
            if (userRes == null || !DicPageNumByIndex.ContainsKey(userRes.PageNum))
            {
                return;
            }
            int pagenum = DicPageNumByIndex[userRes.PageNum];
            AnnotTooltipModel opTip = GetAnnotTooltipById(pagenum, userRes.ID);
            if (opTip != null)
            {
                opTip.Title = userRes.Title;
            }
        }

        /// <summary>
        /// Downloads the right-clicked resource's file. When IsSeeMyBook is false the record is
        /// read straight from the cloud. When it is true, the local-then-cloud lookup of GetUserRes
        /// is used.
        /// </summary>
        protected virtual void AnnotDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userResId = mTextbookCore.cmAnnot.Tag?.ToString();
                if (string.IsNullOrEmpty(userResId)) return;
                UserResourceModel userRes = null;
                if (!CommonParamter.Instance.IsSeeMyBook)
                {
                    //从云端获取用户资源信息
                    userRes = GetCloudUserRes(userResId);
                }
                else
                {
                    userRes = GetUserRes(userResId);
                }
                if (userRes == null) return;

                //记录事件日志
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200061",
                    Passive = userResId,
                    FromPos = mClassPath + ".AnnotDownload_Click",
                    Params = "教材id:" + TextbookID
                });

                UserResourceDownload(userRes);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("miAnnotDownload_Click下载资源失败。" + ex.ToString());
            }
        }

        /// <summary>
        /// Queries the platform by resource id and the logged-in user id, and returns only the
        /// first entry of the list. A reply other than "110", a missing list or an empty list is
        /// logged and gives null.
        /// </summary>
        private UserResourceModel GetCloudUserRes(string strid)
        {
            UserResourceModel model = null;
            string strResult = WebRequestHelper.HttpGetRequest(string.Format("resuser/list.json?resIds={0}&userId={1}", strid, CommonParamter.Instance.LoginUserId));
            JsonHelper jsonHelper = new JsonHelper();
            UserResourceJsonModel resourceModel = jsonHelper.JsonsDeserialize<UserResourceJsonModel>(strResult);
            if (resourceModel != null && resourceModel.Result == "110" && resourceModel.UserResourcesList != null && resourceModel.UserResourcesList.Count > 0)
            {
                model = resourceModel.UserResourcesList[0];
            }
            else
            {
                LogHelper.Instance.Error("从平台获取用户资源没有取到。资源id：" + strid);
            }
            return model;
        }

        /// <summary>
        /// 获取用户资源对象。教材反取得用户资源都通过这个接口取资源。
        /// </summary>
        /// <param name="strid"></param>
        /// <returns></returns>
        public UserResourceModel GetUserRes(string strid)
        {
            // Local records come back as stored. A record found only in the cloud is marked
            // PosType 2, and its page number is taken from OriTreePos index 1 when that parses.
            // For example, "a,012,..." gives page 12.
            try
            {
                UserResourceModel model = mUserResourceDA.GetUserResourcesById(strid);
                if (model == null)
                {
                    model = GetCloudUserRes(strid);
                    if (model != null)
                    {
                        model.PosType = 2;
                        int pn;
                        string[] strarr = model.OriTreePos?.Split(',');
                        // Requires more than two parts, while UserResourceDownloadFinished accepts
                        // two or more. A position like "a,5" sets no page here.
                        if (strarr != null && strarr.Length > 2 && int.TryParse(strarr[1], out pn))
                        {
                            model.PageNum = pn;
                        }
                    }
                }
                return model;
            }
            catch (Exception)
            {
                LogHelper.Instance.Error("获取用户资源失败！资源id：" + strid);
                return null;
            }
        }

        /// <summary>
        /// 下载用户资源
        /// </summary>
        /// <param name="userResMdl"></param>
        private void UserResourceDownload(UserResourceModel userResMdl)
        {
            // The tuple holds a success flag, the source path, the local save folder and the
            // device flags. A false flag ends the download with no window shown.
            Tuple<bool, string, string, DeviceFlags> resInfo = UserResourcesManager.Instance.GetUserResInfo(userResMdl, CommonParamter.Instance.LoginUserId);
            if (resInfo.Item1 == false)
            {
                return;
            }
            string strFilePath = resInfo.Item2;
            string strSavePath = resInfo.Item3;
            DeviceFlags dFlags = resInfo.Item4;

            // Invoke runs synchronously on the window's dispatcher. This lets the method be called
            // both from the menu click and from the sync background worker.
            Dispatcher.Invoke(new Action(() =>
            {
                DownloadResourcesWindow.GetInstance().ShowTranslateWindow(this);
                DownloadResourcesWindow.GetInstance().downloadrbtn.IsChecked = true;
            }));

            // If the target file (save folder plus converted file name) is already in transfer,
            // the existing transfer is restarted instead of starting a second one.
            if (CommonHandle.CheckIsDownloading(Path.Combine(strSavePath, Path.GetFileName(PathHelper.GetConvertPath(userResMdl.FilePath)))))
            {
                //重试下载
                DownloadResourcesWindow.GetInstance().ReStartDownload(userResMdl.ID);
                return;
            }
            //下载文件
            UserResourcesManager.Instance.CenterDownloadUserRes.TransferOperList.SingleIsFinishedCallBack = UserResourceDownloadFinished;
            UserResourcesManager.Instance.CenterDownloadUserRes.TransferOperList.AllIsFinishedCallBack = null;
            UserResourcesManager.Instance.CenterDownloadUserRes.DownLoadFile2Path(strFilePath, strSavePath, userResMdl, true, dFlags, DownloadResourcesWindow.GetInstance().NotifyChange);
        }

        /// <summary>
        /// 用户资源下载完成回调
        /// </summary>
        /// <param name="tranfilemodel"></param>
        private void UserResourceDownloadFinished(TransferFileModel tranfilemodel)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        DownloadResourcesWindow.GetInstance().NotifyDownloadIsFinished1(tranfilemodel);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error("用户右键点击锚点下载资源，下载界面从下载列表移动到完成列表失败" + ex);
                    }
                }));

                // The UI notification above is queued before this null check, so the window is
                // told even when the transfer carries no resource model.
                if (tranfilemodel == null || tranfilemodel.UserRm == null) return;

                string filePath = PathHelper.GetConvertPath(tranfilemodel.UserRm.FullPath);
                Md5Helper md5Helper = new Md5Helper();
                tranfilemodel.UserRm.FileMd5 = md5Helper.GetFileMd5Value(filePath);
                tranfilemodel.UserRm.TbName = TextBookInfoDataHelper.Instance.GetTextBookName(tranfilemodel.UserRm.Tbid);
                // Without IsSeeMyBook, the download is saved as a new, unplaced record of the
                // current user. It gets a fresh ID made of OriTreeCode plus the current time as an
                // integer, PosType 1, page 0, an empty position and the user as creator and
                // modifier. No anchor is added.
                if (!CommonParamter.Instance.IsSeeMyBook)
                {
                    //保存到资源DB.
                    string dt = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
                    tranfilemodel.UserRm.ID = tranfilemodel.UserRm.OriTreeCode + SdkConstants.ConvertDateTimeToInt(DateTime.Now).ToString();
                    tranfilemodel.UserRm.PosType = 1;
                    tranfilemodel.UserRm.OriTreePos = string.Empty;
                    tranfilemodel.UserRm.Creator = CommonParamter.Instance.LoginUserId;
                    tranfilemodel.UserRm.CreatorName = CommonParamter.Instance.UserShowName;
                    tranfilemodel.UserRm.CreateTime = dt;
                    tranfilemodel.UserRm.PageNum = 0;
                    tranfilemodel.UserRm.Modifier = CommonParamter.Instance.LoginUserId;
                    tranfilemodel.UserRm.ModifierName = CommonParamter.Instance.UserShowName;
                    tranfilemodel.UserRm.ModifyTime = dt;
                    mUserResourceDA.SaveUserRes(tranfilemodel.UserRm);
                }
                else
                {
                    //赋值页码
                    int pn;
                    string[] strarr = tranfilemodel.UserRm.OriTreePos?.Split(',');
                    // With IsSeeMyBook, the record keeps its position and takes its page from
                    // OriTreePos index 1. It is saved as PosType 3 and then passed to
                    // SetUserResLocalInfo so its anchor appears on the page.
                    if (strarr != null && strarr.Length >= 2 && int.TryParse(strarr[1], out pn))
                    {
                        tranfilemodel.UserRm.PageNum = pn;
                    }
                    tranfilemodel.UserRm.PosType = 3;
                    mUserResourceDA.SaveUserRes(tranfilemodel.UserRm);

                    //加载锚点到控件中
                    SetUserResLocalInfo(tranfilemodel.UserRm, true);
                }
                //配置库
                UtilityHelper.CopyFileToReference(tranfilemodel.UserRm);

                //记录事件日志
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200062",
                    Passive = tranfilemodel.UserRm.ID,
                    FromPos = mClassPath + ".UserResourceDownloadFinished",
                    Params = "教材id:" + TextbookID
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("用户右键点击锚点下载资源，下载完成时回调函数[UserResourceDownloadFinished]失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// Starts syncing the right-clicked resource on the background worker. The network and
        /// login states are checked first, and each failure is reported with a toast and no sync.
        /// </summary>
        protected virtual void AnnotSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string userResId = mTextbookCore.cmAnnot.Tag?.ToString();
                if (string.IsNullOrEmpty(userResId)) return;

                ConnectedState cstatus = CommonHandle.GetInternetConnectedState();
                if (cstatus == ConnectedState.DisNetwork)
                {
                    ShowToastInfo(new ToastInfo() { Content = "当前网络状态不可用！", IconType = ToastMessageIconType.Error });
                    return;
                }
                else if (cstatus == ConnectedState.DisLogin)
                {
                    ShowToastInfo(new ToastInfo() { Content = "您的登录已失效，请重新登录！", IconType = ToastMessageIconType.Error });
                    return;
                }

                // Only one sync runs at a time. A click while the worker is busy only shows a
                // toast, and the id is not queued.
                if (mSyncUserResWorker.IsBusy)
                {
                    ShowToastInfo(new ToastInfo { Content = "资源正在同步中，请稍后再试！", IconType = ToastMessageIconType.Error });
                }
                else
                {
                    mSyncUserResWorker.RunWorkerAsync(userResId);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("mmiAnnotSync_Click同步资源失败。" + ex);
                CustomMessageBox.Info("资源同步失败！", "确定", "", this);
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. An exception thrown in SyncSingleUserRes is not
        /// caught here, so it reaches MSyncUserResWorker_RunWorkerCompleted as e.Error.
        /// </summary>
        private void MSyncUserResWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string strResUserResId = e.Argument as string;
            if (string.IsNullOrEmpty(strResUserResId)) return;

            SyncSingleUserRes(strResUserResId);
        }

        /// <summary>
        /// 同步单条用户资源
        /// </summary>
        /// <param name="strUserResID"></param>
        private void SyncSingleUserRes(string strUserResID)
        {
            TransferListDataAccess tldata = new TransferListDataAccess();
            // GetUserResList returns three lists for this user, textbook and resource. Item1 holds
            // records to upload, Item2 records to download and Item3 records to remove.
            Tuple<List<UserResourceModel>, List<UserResourceModel>, List<UserResourceModel>> sysResult = tldata.GetUserResList(CommonParamter.Instance.LoginUserId, TextbookID, strUserResID);
            //删除
            if (sysResult.Item3 != null && sysResult.Item3.Count > 0)
            {
                // Removals run on yet another thread through ThreadEx.Run. This method does not
                // wait for them, so they can finish after the upload and download below have
                // started.
                ThreadEx.Run(() =>
                {
                    sysResult.Item3.ForEach(model => { Instance.RemoveUserAnnotByModel(model); });
                });
            }

            // Only uploads and downloads count here. When both lists are empty, the "already up to
            // date" message is shown even if Item3 held removals.
            if (sysResult.Item1.Count + sysResult.Item2.Count > 0)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    DownloadResourcesWindow.GetInstance().ShowTranslateWindow(this);
                    // The upload tab is preferred. The download tab is selected only when there is
                    // nothing to upload.
                    if (sysResult.Item1.Count > 0)
                    {
                        DownloadResourcesWindow.GetInstance().uploadrbtn.IsChecked = true;
                    }
                    else if (sysResult.Item2.Count > 0)
                    {
                        DownloadResourcesWindow.GetInstance().downloadrbtn.IsChecked = true;
                    }
                }));
                string strModelID = string.Empty;
                if (sysResult.Item1.Count > 0)
                {
                    SyncUploadUserReses(sysResult.Item1);
                    strModelID = sysResult.Item1[0].ID;
                }
                if (sysResult.Item2.Count > 0)
                {
                    // Only the first download entry is started. If both lists are non-empty, the
                    // tracked id ends up as the download's id, because it is assigned last.
                    UserResourceDownload(sysResult.Item2[0]);
                    strModelID = sysResult.Item2[0].ID;
                }
                //记录事件日志
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200187",
                    Passive = strModelID,
                    FromPos = mClassPath + ".SyncSingleUserRes",
                    Params = "教材id:" + TextbookID
                });
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    CustomMessageBox.Info("数据已为最新,无需同步", "确定", "", this);
                }));
            }
        }

        /// <summary>
        /// Surfaces any exception from the worker by logging it and showing a failure message box.
        /// A successful run shows nothing here.
        /// </summary>
        private void MSyncUserResWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LogHelper.Instance.Error("同步单个资源失败！[MSyncUserResWorker_RunWorkerCompleted]" + e.Error.ToString());
                CustomMessageBox.Info("资源同步失败！", "确定", "", this);
            }
        }

        private void PdfSDK_OnErrorOccured(object sender, _DFoxitPDFSDKEvents_OnErrorOccuredEvent e)
        {
            // The null-conditional accesses keep the handler from throwing on a null event
            // argument, which then logs empty code and message values.
            LogHelper.Instance.Error(string.Format("Pdf SDK发生错误.[Reason: Code:{0} Message:{1}]", e?.errorCode, e?.errMsg));
        }

        /// <summary>
        /// Reuses the double-click handler with null arguments to apply the auto-zoom behaviour,
        /// then auto-zooms the reader and marks the document as open.
        /// </summary>
        protected virtual void PdfSDK_OnDocumentOpen(object sender, string e)
        {
            //自动缩放
            PdfSDK_OnDbClick(null, null);
            ucReader.ZoomAuto();
            IsDocOpened = true;
        }

        /// <summary>
        /// Closes the thumbnail window and clears the cached anchor tooltips so nothing from the
        /// closed document remains, then clears the open flag.
        /// </summary>
        protected virtual void PdfSDK_OnDocumentClose(object sender, string e)
        {
            CloseBookThumbWin();
            ClearAnnotTooltipList();
            IsDocOpened = false;
        }

        protected virtual void PdfSDK_OnTextHyperLink(object sender, _DFoxitPDFSDKEvents_OnTextHyperLinkEvent e)
        {
            // Setting cancel stops the SDK from following text hyperlinks in the textbook PDF.
            e.cancel = true;
        }

        /// <summary>
        /// The first zoom event records the reader's zoom level in defaultSacle, and later events
        /// keep that value. Nothing else happens while InitZoomLevel is 0.
        /// </summary>
        private void PdfSDK_OnZoomChanged(object sender, EventArgs e)
        {
            if (defaultSacle == 0)
            {
                defaultSacle = ucReader.GetZoomLevel();
            }

            if (InitZoomLevel == 0)
            {
                return;
            }

            /*显示教材缩略图*/
            OpenBookThumbWin();

            //通知缩略图更新坐标
            try
            {
                // Reports the thumbnail size and the selection rectangle's canvas position and
                // size to the callback. The double values are cast to int, so they are truncated;
                // for example, a left of 12.7 becomes 12.
                if (GetThumbRectCallBack != null)
                {
                    if (mBookThumbWin == null) return;
                    Rectangle thumbRect = new Rectangle(0, 0, (int)mBookThumbWin.Width, (int)mBookThumbWin.Height);
                    int x = (int)Canvas.GetLeft(mBookThumbWin.rectSelection);
                    int y = (int)Canvas.GetTop(mBookThumbWin.rectSelection);
                    int width = (int)mBookThumbWin.rectSelection.Width;
                    int height = (int)mBookThumbWin.rectSelection.Height;
                    Rectangle selectionRect = new Rectangle(x, y, width, height);
                    GetThumbRectCallBack(thumbRect, selectionRect);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("获取地图坐标失败。" + ex);
            }
        }

        /// <summary>
        /// 創建新的筆記
        /// 参数为坐标
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        protected virtual void CreateNewNote(int pageIndex, float left, float top, float right, float bottom)
        {
            // Creates a note anchor at the given page-coordinate rectangle and opens the note
            // editor for it. mNoteResId is reset first. A page index with no mapping makes
            // SetNoteResInfo return null, and the method stops with no note created.
            mNoteResId = string.Empty;

            UserResourceModel mdl = SetNoteResInfo(pageIndex, left, top, right, bottom);
            if (mdl == null)
            {
                return;
            }

            int pageNum = 0;
            if (DicIndexByPageNum.ContainsKey(pageIndex))
            {
                pageNum = DicIndexByPageNum[pageIndex];
            }

            // ResType 6 and the file name are serialized to JSON and stored inside the image
            // annotation. This is how the anchor later identifies its note.
            AnnotContentModel annot = new AnnotContentModel
            {
                Id = mdl.ID,
                ResType = 6,
                FilePath = Path.GetFileName(mdl.FilePath) ?? "",
                Title = mdl.Title,
                PageNum = pageNum,
                TurnPageInfo = "",
                GotoPageIndex = -1
            };

            string strAnotJson = mJsHelper.ScriptSerialize(annot);
            var annotElement = ucReader.AddImageAnnot(LantevanPathHelper.GetNoteImagePath(), left, top, right, bottom, strAnotJson, pageIndex);
            // The database record is inserted only when the image annotation was actually created.
            // The editor below opens either way, in edit mode.
            if (annotElement != null)
            {
                mUserResourceDA.InsertUserResurce(mdl);
            }

            string strDir = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.CurrentUserId);
            OpenNotePop(annot.Id, Path.Combine(strDir, annot.FilePath), pageNum, false, -1, -1, true);
        }


        /// <summary>
        /// 设置笔记用户资源默认数据
        /// </summary>
        protected UserResourceModel SetNoteResInfo(int pageIndex, float left, float top, float right, float bottom)
        {
            // Builds the database record for a new note. It also creates its empty .txt file in
            // the user's resource folder and returns the filled model, or null when the page index
            // has no mapping.
            UserResourceModel model = new UserResourceModel();
            string strUserId = CommonParamter.Instance.LoginUserId;
            string strUserName = CommonParamter.Instance.UserShowName;
            string strDt = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);

            model.Tbid = TextbookID;
            model.TbName = TextbookName;

            if (DicIndexByPageNum.ContainsKey(pageIndex))
            {
                int pg = DicIndexByPageNum[pageIndex];
                var cpt = this.mTextBookReaderVM.GetChapterInfo(TextbookID, pg);
                model.OriTreeCode = cpt?.Item1;
                model.OriTreeName = cpt?.Item2;
                model.PageNum = pg;
                // The position string pads the page to three digits. For page 7 at (10.5, 20,
                // 110.5, 60) it gives "a,007,10.5,20,110.5,60". Index 1 is read back as the page
                // and indexes 2 and 3 as left and top.
                model.OriTreePos = string.Format("a,{0},{1},{2},{3},{4}", pg.ToString().PadLeft(3, '0'), left, top, right, bottom);
            }
            else
            {
                return null;
            }
            model.Title = "  ";
            string strDir = LantevanPathHelper.GetResUserFolder(strUserId);
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }

            // The file name is the chapter code plus the current time formatted with
            // DATE_TIME_FORMATE1, followed by ".txt". The same name is reused for the server path
            // and the local FullPath.
            string strTime = model.OriTreeCode + DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1) + ".txt";
            Path.Combine(strDir, strTime);

            model.FileFormat = ".txt";
            model.FilePath = string.Format("/my_cloud/{0}/{1}/sys/resuser/{2}", 
                CommonParamter.Instance.OrgsPath, strUserId, strTime);
            model.FileSize = 0;
            model.State = 100;
            model.RangeType = "0";
            // For a 13-character textbook id, fields are cut from fixed positions. Rkxd is the
            // character at index 1, Zxxkc is indexes 2 and 3, Nj is Rkxd plus the character at
            // index 7, and Fascicule is indexes 8 and 9. For other lengths these fields are left
            // unset.
            if (model.Tbid.Length == 13)
            {
                model.Rkxd = model.Tbid.Substring(1, 1);
                model.Zxxkc = model.Tbid.Substring(2, 2);
                model.Nj = model.Rkxd + model.Tbid.Substring(7, 1);
                model.Fascicule = model.Tbid.Substring(8, 2);
            }
            model.Creator = strUserId;
            model.CreatorName = strUserName;
            model.CreateTime = strDt;
            model.Modifier = strUserId;
            model.ModifierName = strUserName;
            model.ModifyTime = strDt;
            model.FullPath = Path.Combine(strDir, strTime);
            model.ID = model.OriTreeCode + SdkConstants.ConvertDateTimeToInt(DateTime.Now).ToString();
            model.PosType = 1;
            model.PvtbizType = "1";//笔记资源

            // FileMode.CreateNew throws an IOException if a file with this name already exists.
            // Nothing in this method catches it, so the exception goes to the caller. The empty
            // file's MD5 is recorded as the initial hash.
            using (FileStream fs = new FileStream(model.FullPath, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite))
            { }
            Md5Helper md5Helper = new Md5Helper();
            model.FileMd5 = md5Helper.GetFileMd5Value(PathHelper.GetConvertPath(model.FullPath));
            return model;
        }

        /// <summary>
        /// 保存筆記文件
        /// </summary>
        /// <param name="strNoteFile"></param>
        /// <param name="strContent"></param>
        protected virtual bool SaveNote(string resid, string strNoteFile, string strContent, string title)
        {
            // Used as the note window's save callback. It overwrites the note file with the
            // content as UTF-8 and creates the folder if needed. It then stores the title, modify
            // time, MD5 and file size, and returns false after logging any failure.
            try
            {
                string pardir = Path.GetDirectoryName(strNoteFile);
                if (!Directory.Exists(pardir))
                {
                    Directory.CreateDirectory(pardir);
                }
                using (StreamWriter sw = new StreamWriter(strNoteFile, false, Encoding.UTF8))
                {
                    sw.Write(strContent);
                }

                //更新标题和大小
                string strTitle = string.IsNullOrEmpty(title) ? string.Empty : title + "...";
                string strDt = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
                Md5Helper md5Helper = new Md5Helper();
                string strMd5 = md5Helper.GetFileMd5Value(strNoteFile);
                long filesize = UtilityHelper.GetFileSize(strNoteFile);
                mUserResourceDA.UpdateResNoteInfo(resid, strTitle, strDt, strMd5, filesize);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("笔记保存失败！[SaveNote]" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 指定坐标打开笔记
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <param name="ps"></param>
        protected virtual void OpenNotePop(string id, string strFilePath, int pageNum, bool isReagOnly = false, double x = -1, double y = -1, bool isEdit = false, bool isNormalStyle = true, double left = -1, double top = -1, bool isClosePicView = true)
        {
            // Wires the shared note window's save and delete callbacks before showing it. A
            // negative x or y falls back to left or top; for example, x = -1 with left = 200 shows
            // the note at 200.
            noteWin.Owner = this;
            noteWin.SaveNoteDataCallBack = SaveNote;
            noteWin.DelNoteCallback = DelNoteFromPDF;
            noteWin.ShowNote(id, strFilePath, pageNum, isReagOnly, x < 0 ? left : x, y < 0 ? top : y, isEdit);
        }
    }
}
