/*
 * Opens a textbook's PDF on a background worker, then opens the user resources attached to it.
 * InternalOpenTextbook validates the request on the UI thread and shows the loading lock. It then
 * starts mOpenTextBook, whose DoWork resolves the book's page range, finds the PDF file, gathers
 * resource lists, calls OpenPDFByBookID and stores the page maps that the three properties expose.
 * Failures set e.Result to 1, 2 or 3; success leaves it unset. OpenUserRes routes a resource to a
 * callback, an online preview or OpenLocalUserRes, which decrypts when needed and picks a viewer
 * by extension. SaveGGBRes writes .ggb content back to disk, and TurnPage moves the reader.
 */
using Newtonsoft.Json.Linq;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.DataAnalytics.Tracker;
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.HttpProxy;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.WinAPI;
using System.Drawing;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using Point = System.Windows.Point;
using SELMELIO.WmTouchDevice;

namespace lanvoto.reader.View.Textbook
{
    /// <summary>
    /// 自由读本窗体
    /// </summary>
    public partial class BaseBookReader : Window
    {
        #region 当前PDF对象信息

        /// <summary>
        /// PDF页映射教材索引字典
        /// </summary>
        public Dictionary<int, int> DicIndexByPageNum
        {
            // Maps a PDF page to a textbook index. DoWork replaces the whole field on each
            // successful open rather than editing it, so a reference taken earlier still points at
            // the previous book's map.
            get { return mDicIndexByPageNnum; }
        }

        /// <summary>
        /// 教材索引映射PDF页字典
        /// </summary>
        public Dictionary<int, int> DicPageNumByIndex
        {
            // The reverse of DicIndexByPageNum. DoWork checks mInitPageNum against the keys of
            // this map when OpenBookPage is set.
            get { return mDicPageNumByIndex; }
        }

        /// <summary>
        /// PDF对应的页类表
        /// </summary>
        public List<int> LstPageNum
        {
            // Page list from the last successful open. DoWork falls back to its first entry for
            // the initial page, and FirstOrDefault gives 0 when the list is empty.
            get { return mlstPageNum; }
        }

        #endregion

        #region 异步打开Pdf

        /// <summary>
        /// 打开教材
        /// </summary>
        /// <param name="userResList">打开教材时，传教材的用户资源列表，用于重新获取</param>
        protected void InternalOpenTextbook(List<UserResourceModel> userResList = null)
        {
            try
            {
                // BackgroundWorker.RunWorkerAsync throws InvalidOperationException if the worker
                // is still running. This guard reports the busy state through the callback and a
                // message box instead.
                if (mOpenTextBook.IsBusy)
                {
                    NotifyOpenBookReusltCallBack?.Invoke(false, TextbookID, "教材正在打开");
                    LogHelper.Instance.Error("教材正在打开！");
                    CustomMessageBox.Info("教材正在打开!", "确定", "", this);
                    this.Activate();
                    return;
                }
                // TextbookID and UserId are read once here on the UI thread and passed to the
                // worker as a tuple, so the worker uses this snapshot even if the properties
                // change meanwhile.
                String strBookid = TextbookID;
                String strUserid = UserId;
                if (string.IsNullOrEmpty(strBookid) || string.IsNullOrEmpty(strUserid))
                {
                    string msg = string.Format("参数不正确。tbId={0},userId={1}", strBookid, strUserid);
                    NotifyOpenBookReusltCallBack?.Invoke(false, TextbookID, msg);
                    LogHelper.Instance.Error(msg);
                    CustomMessageBox.Info("打开教材的参数错误，请联系管理员!", "确定", "", this);
                    return;
                }
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200001",
                    Passive = strBookid,
                    FromPos = BaseBookReader.mClassPath + ".InternalOpenTextbook",
                    Params = string.Format("教材id:" + strBookid)
                });
                // The open event is queued and then flushed at once, before the slower PDF work
                // starts.
                TrackerManager.Tracker.NotifySync();

                // The hot-zone switch is reset from IsInternalUse on every open.
                CommonParamter.Instance.HotZoneSwitch = CommonParamter.Instance.IsInternalUse;

                // The lock overlay is made visible and its loading animation started before the
                // worker runs, so the user cannot act on the reader while the book loads.
                mTextbookCore.ucLock.Visibility = Visibility.Visible;

                mTextbookCore.ucLock.LoadingStart();

                var param = Tuple.Create(strUserid, strBookid, userResList);

                // Cleared so that only an error raised during this open, set in GetUserResList's
                // catch, is seen afterwards.
                mShowErrInfo = false;

                // DoWork receives this tuple as e.Argument; its third item may be null.
                mOpenTextBook.RunWorkerAsync(param);
            }
            catch (Exception ex)
            {
                // Only logs. No result callback is raised on this path, unlike the two guarded
                // exits above.
                LogHelper.Instance.Error("打开教材失败调用：[OpenBookFileByBookID}。" + ex);
            }
        }

        /// <summary>
        /// 初始化线程
        /// </summary>
        private void InitOpenTextbookThread()
        {
            // Must run before InternalOpenTextbook, which reads mOpenTextBook.IsBusy; without it
            // that read throws and the catch only logs the error.
            mOpenTextBook = new BackgroundWorker();
            mOpenTextBook.DoWork += mOpenTextBook_DoWork;
            mOpenTextBook.RunWorkerCompleted += mOpenTextBook_RunWorkerCompleted;
            //同步订阅云端教材用户资源
            mSyncUserResWorker = new BackgroundWorker();
            // The second worker gets its handlers here but is not started anywhere in this code.
            mSyncUserResWorker.DoWork += MSyncUserResWorker_DoWork;
            mSyncUserResWorker.RunWorkerCompleted += MSyncUserResWorker_RunWorkerCompleted;
            InitToolBar();
        }

        /// <summary>
        /// 异步打开教材
        /// </summary>
        /// <param name="sender">线程</param>
        /// <param name="e">传值</param>
        private void mOpenTextBook_DoWork(object sender, DoWorkEventArgs e)
        {
            // The as cast yields null for any other argument type. The method then returns without
            // setting e.Result, the same as the success path.
            var arg = e.Argument as Tuple<string, string, List<UserResourceModel>>;
            if (arg == null || string.IsNullOrEmpty(arg.Item1) || string.IsNullOrEmpty(arg.Item2))
            {
                return;
            }
            // The previous book's hot points are cleared before loading; GetHotePoint refills them
            // after a successful open.
            mDicPageHotPoint.Clear();
            string strUserid = arg.Item1;
            string strBookid = arg.Item2;
            //获取该书籍的封面页码等相关信息
            int pageIndexS, pageIndexE, firstPageNumber;
            var bookInfo = mTextBookReaderVM.GetBookModel(strBookid);

            // BookS, BookE and PageS must all parse as integers, and PageS must be at least 1. For
            // example, PageS "0" or "abc" ends the open with result 1.
            if (bookInfo == null
                || !int.TryParse(bookInfo.BookS, out pageIndexS)
                || !int.TryParse(bookInfo.BookE, out pageIndexE)
                || !int.TryParse(bookInfo.PageS, out firstPageNumber) || firstPageNumber < 1)
            {
                LogHelper.Instance.Info(string.Format("根据教材ID：{0}，取得的教材信息错误!", strBookid));
                e.Result = 1;
                return;
            }
            List<UserResourceModel> lstUserRes = arg.Item3;
            //是否订阅的教材
            bool isSubscribe = false;
            // When the requested user is not the logged-in user, the book counts as subscribed and
            // the caller's list is used as given. Otherwise the list is fetched again, and the
            // caller's list is ignored.
            if (strUserid != CommonParamter.Instance.LoginUserId)
            {
                isSubscribe = true;
            }
            else
            {
                lstUserRes = GetUserResList(strUserid, strBookid);
            }
            List<ResourcesModel> lstRes = null;
            string encrpytionType = "01";
            //教材PDF文件路径
            string filePath = Path.Combine(LantevanPathHelper.GetAesEncPath("51", strBookid), strBookid + SdkConstants.PDF_SUFFIX);
            if (!File.Exists(filePath))
            {
                filePath = Path.Combine(LantevanPathHelper.GetAesEncPath("01", strBookid), strBookid + SdkConstants.PDF_SUFFIX);
                if (!File.Exists(filePath))
                {
                    LogHelper.Instance.Info("教材文件不存在。教材路径：" + filePath);
                    e.Result = 2;
                    return;
                }
                //获取教材资源明细表，该表主要是课题目录、单元目录及页码对应表
                var bookResLst = mTextBookReaderVM.GetResourcesInfoByTbid(strBookid, "ORDER BY ex_linksort");
                if (bookResLst != null)
                {
                    lstRes = new List<ResourcesModel>(bookResLst);
                }
            }
            else
            {
                encrpytionType = "00";
            }
            //是否订阅，是否加载FDF文件
            string strFdfFile = string.Empty;
            // Only the user's own books get an annotation FDF path; subscribed books open with an
            // empty path.
            if (!isSubscribe)
            {
                strFdfFile = GetFdfFile(strUserid, strBookid);
            }
            //打开PDF的参数
            var openPDFParam = new OpenPDFFileParamter
            {
                TextBookID = strBookid,
                PDFFilePath = filePath,
                FDFFilePath = strFdfFile,
                IsSubscibe = isSubscribe,
                UserID = strUserid,
                EncrpytionType = encrpytionType,
                BookPageIndexS = pageIndexS,
                BookPageIndexE = pageIndexE,
                BookFirstPageNum = firstPageNumber
            };
            //打开PDF
            var result = OpenPDFByBookID(openPDFParam, lstRes, lstUserRes);
            if (result == null || !result.Item1)
            {
                e.Result = 3;
                return;
            }
            // The zoom level is read only after the PDF has opened, so it reflects the reader's
            // state for this book.
            InitZoomLevel = ucReader.GetZoomLevel();
            //打开成功，赋值
            TextbookID = strBookid;
            TextbookName = bookInfo?.Name;
            mDicIndexByPageNnum = result.Item2;
            mDicPageNumByIndex = result.Item3;
            mlstPageNum = result.Item4;
            //更新当前教材的热区点集合
            ThreadEx.Run(() => GetHotePoint(strBookid));

            // The two exchange types force OpenBookWithLimit to true. Nothing here sets it back to
            // false, so it stays true for later opens.
            if (CommonParamter.Instance.DataExChangeType == ExChangeEnum.ExChange_YY
                || CommonParamter.Instance.DataExChangeType == ExChangeEnum.ExChange_SE_YY)
            {
                OpenBookWithLimit = true;
            }
            if (OpenBookWithLimit)
            {
                // Example: with LstPageNum {5,6,7} and mInitPageNum 12, the initial page becomes
                // 5. If the list is empty, it becomes 0.
                if (!LstPageNum.Contains(mInitPageNum))
                {
                    mInitPageNum = LstPageNum.FirstOrDefault();
                }
            }
            if (OpenBookPage)
            {
                // A value of -1 skips this check. Any other value must be a key of
                // mDicPageNumByIndex, or it falls back to the first page in LstPageNum.
                if (mInitPageNum != -1 && !mDicPageNumByIndex.ContainsKey(mInitPageNum))
                {
                    mInitPageNum = LstPageNum.FirstOrDefault();
                }
            }
            // Runs after mInitPageNum has been settled by the two checks above.
            LimitPageRange();

            // A new helper is built over this book's fresh maps on each open; SaveGGBRes relies on
            // it for the current page.
            mTextbookHelper = new TextbookHelper(TextbookID, ucReader,
                DicIndexByPageNum, DicPageNumByIndex);

            SetOtherInfo(strBookid, isSubscribe);

            // BeginInvoke queues this call on the UI thread without waiting, so it can run after
            // UpdateOpenTime and SendServerOpenBookInfo, which run here on the worker thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetUserOperationHistory(strBookid, strUserid);
            }));
            UpdateOpenTime(strUserid, strBookid);
            SendServerOpenBookInfo();
        }

        /// <summary>
        /// Virtual, so a derived reader can place the annotation file elsewhere. By default it is
        /// &lt;bookId&gt;.fdf in the user's annotation folder for the book.
        /// </summary>
        protected virtual string GetFdfFile(string strUserid, string strBookid)
        {
            return Path.Combine(LantevanPathHelper.GetAnnotFolderPath(strUserid, strBookid), strBookid + ".fdf");
        }
        /// <summary>
        /// 设置其它信息
        /// </summary>
        /// <param name="bookId">教材Id</param>
        /// <param name="isSubscribe">是否订阅</param>
        protected virtual void SetOtherInfo(string bookId, bool isSubscribe = false)
        {

        }
        #endregion
        #region 异步操作

        /// <summary>
        /// Connectivity is checked only when CourseIsOnline is set; otherwise the manager is told
        /// it is online. Any exception sets mShowErrInfo and falls back to the local database list,
        /// so the book can still open.
        /// </summary>
        protected virtual List<UserResourceModel> GetUserResList(string userId, string bookId)
        {
            List<UserResourceModel> lstUserRes = null;
            try
            {
                var isOffLine = false;
                if (CommonParamter.Instance.CourseIsOnline)
                {
                    isOffLine = CommonHandle.GetInternetConnectedState() == ConnectedState.Offline;
                }
                lstUserRes = UserResourcesManager.Instance.GetUserResList(isOffLine, userId, bookId, true);
            }
            catch (Exception ex)
            {
                mShowErrInfo = true;
                LogHelper.Instance.Error("打开教材时获取云端资源出错。" + ex);
                //如果获取云端数据时怕财，则从本地数据库取本地数据，这样保证了能打开电子课本，可以阅读
                lstUserRes = mUserResourceDA.GetUserResourcesList(userId, bookId);
            }
            return lstUserRes;
        }

        #endregion

        /// <summary>
        /// Returns the path unchanged when it is blank or already exists. Otherwise it swaps the
        /// extension through FileFormat.ExtensionMap, whose keys include the dot because
        /// Path.GetExtension returns it. For example, if ".a" maps to ".b", "x.a" becomes "x.b",
        /// but only when x.b exists; otherwise the input comes back.
        /// </summary>
        public string GetRealMediaPath(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return filePath;
            }

            if (File.Exists(filePath))
            {
                return filePath;
            }

            var curExtension = Path.GetExtension(filePath);
            if (!FileFormat.ExtensionMap.ContainsKey(curExtension))
            {
                return filePath;
            }
            var result = Path.ChangeExtension(filePath, FileFormat.ExtensionMap[curExtension]);
            if (File.Exists(result))
            {
                return result;
            }

            return filePath;
        }

        #region Userdata文件夹软链接

        /// <summary>
        /// 创建userdata文件夹软链接
        /// </summary>
        private void CreateUserDataFolderLink()
        {
            // Double-checked locking: the flag is read without the lock for speed, then checked
            // again inside it so that only one thread creates the link.
            if (mIsUserDataFolderHandled)
            {
                return;
            }
            lock (mObjLock)
            {
                if (mIsUserDataFolderHandled)
                {
                    return;
                }
                try
                {
                    if (!Directory.Exists(LantevanPathHelper.GetUserDataFolder()))
                    {
                        Directory.CreateDirectory(LantevanPathHelper.GetUserDataFolder());
                    }
                    // Creates the link pointing at the userdata folder. The Exists check that
                    // follows decides whether GetLinkedFolderPath rewrites paths at all.
                    DiskJunctionHelper.Create(LantevanPathHelper.GetUserDataFolderLink(), LantevanPathHelper.GetUserDataFolder(), true);

                    ///第一次创建是否有错误
                    mIsUserDataLinkExist = DiskJunctionHelper.Exists(LantevanPathHelper.GetUserDataFolderLink());

                    // Hides the folder that contains the link.
                    Functions.HideFolderOrFile(Directory.GetParent(LantevanPathHelper.GetUserDataFolderLink()).FullName);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
                // Set even when an exception was caught, so after one attempt, successful or not,
                // later calls return at once.
                mIsUserDataFolderHandled = true;
            }
        }

        /// <summary>
        /// 获取软链接目录
        /// </summary>
        /// <param name="originPath"></param>
        /// <returns></returns>
        private string GetLinkedFolderPath(string originPath)
        {
            try
            {
                // Without a working link, or for a blank path, the original path is returned.
                if (string.IsNullOrWhiteSpace(originPath) || !mIsUserDataLinkExist)
                {
                    return originPath;
                }
                // Matching is done in lower case, and the whole returned path is lower case. For
                // example, if the folder is D:\Data and the link is D:\L, D:\Data\Sub\A.txt
                // becomes d:\l\sub\a.txt.
                return originPath.ToLowerInvariant().Replace(LantevanPathHelper.GetUserDataFolder().ToLowerInvariant(), LantevanPathHelper.GetUserDataFolderLink().ToLowerInvariant());
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                return originPath;
            }
        }
        #endregion

        #region pdf自由资源相关
        /// <summary>
        /// IsSeeMyBook decides the source: local records through GetUserRes, or cloud records
        /// through GetCloudUserRes.
        /// </summary>
        public virtual void OpenUserRes(string id, Window owner = null)
        {
            try
            {
                UserResourceModel userResource = null;
                if (SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.IsSeeMyBook)
                {
                    userResource = GetUserRes(id);
                }
                else
                {
                    userResource = GetCloudUserRes(id);
                }
                if (userResource == null)
                {
                    CustomMessageBox.Info("用户资源不存在!", "确定", "", owner == null ? (Window)this : owner);
                    return;
                }

                // This ".py" comparison is case-sensitive. When it does not match, or there is no
                // Python callback, the tool-project callback below still catches ".py" in any case
                // with code 100, and ".txh" with code 101.
                if (string.Compare(userResource.FileFormat, ".py") == 0 && OpenPyUserResCallBack != null)
                {
                    OpenPyUserResCallBack?.Invoke(userResource);
                    return;
                }

                if (OpenToolProjectUserResCallBack != null)
                {
                    if (string.Compare(userResource.FileFormat, ".py", true) == 0)
                    {
                        OpenToolProjectUserResCallBack(100, owner == null ? (Window)this : owner, userResource, true);
                        return;
                    }
                    else if (string.Compare(userResource.FileFormat, ".txh", true) == 0)
                    {
                        OpenToolProjectUserResCallBack(101, owner == null ? (Window)this : owner, userResource, true);
                        return;
                    }
                }

                var fullPath = userResource.FullPath;
                // && binds tighter than ||, so the online branch is taken when IsSeeMyBook is off,
                // or when PosType is 2 and the converted local file is missing.
                if (!CommonParamter.Instance.IsSeeMyBook || userResource.PosType == 2
                    && !File.Exists(PathHelper.GetConvertPath(userResource.FullPath)))
                {
                    // The classroom branch never previews online; the user is told to sync first.
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.classroom)
                    {
                        CustomMessageBox.Info("抱歉不支持该文件预览，请同步后查看", "确定", "", owner == null ? (Window)this : owner);
                        return;
                    }

                    if (!CommonParamter.Instance.GetInternetState)
                    {
                        CustomMessageBox.Info("当前网络不通，暂不能在线预览!", "确定", "", owner == null ? (Window)this : owner);
                        return;
                    }
                    if (!BookResHelper.IsSupportFormat(userResource.FileFormat))
                    {
                        CustomMessageBox.Info("抱歉不支持该文件预览，请同步后查看", "确定", "", owner == null ? (Window)this : owner);
                        return;
                    }
                    // Only non-local viewing adds resFlag=1. The format drops the leading dot, so
                    // ".mp4" becomes format=mp4.
                    var parameter = string.Empty;
                    if (!CommonParamter.Instance.IsSeeMyBook)
                    {
                        parameter = "id=" + userResource.ID + "&res_type=00&resFlag=1&format=" + userResource.FileFormat?.TrimStart('.');
                    }
                    else
                    {
                        parameter = "id=" + userResource.ID + "&res_type=00&format=" + userResource.FileFormat?.TrimStart('.');
                    }
                    mBookResHelper.OpenOnlineRes(ExplorerHelper.ResPreviewPath, parameter, ucReader, owner);
                    return;
                }

                //检查文件是否存在
                if (!System.IO.File.Exists(fullPath) && !string.IsNullOrEmpty(fullPath))
                {
                    // Keeps the last six path segments and rebases them under the application
                    // directory. For example, E:\old\root\a\b\c\d\e\f.mp4 becomes
                    // <base>\a\b\c\d\e\f.mp4. The stored record is updated only if that file
                    // exists, but the rebased path is used either way.
                    string[] tempArrFilePath = fullPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tempArrFilePath != null && tempArrFilePath.Length >= 6)
                    {
                        StringBuilder mTempSb = new StringBuilder(200);
                        for (int i = tempArrFilePath.Length - 6; i < tempArrFilePath.Length; i++)
                        {
                            mTempSb.Append(tempArrFilePath[i] + "\\");
                        }
                        if (mTempSb.Length > 0)
                        {
                            // Drops the trailing backslash added after the last segment.
                            mTempSb.Remove(mTempSb.Length - 1, 1);
                        }
                        //取上级路径
                        fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mTempSb.ToString());

                        if (System.IO.File.Exists(fullPath))
                        {
                            userResource.FullPath = fullPath;
                            mUserResourceDA.UpdateUserRes(userResource);
                        }
                    }
                }
                OpenLocalUserRes(id, fullPath, userResource.EcryType, owner);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("打开用户资源失败!" + ex);
            }
        }

        /// <summary>
        /// Closes any open resource window first. A non-empty strEcryType means the file is
        /// decrypted from the user's AES folder into the user folder, with the method chosen by
        /// extension. Unencrypted files keep their path, except .html, which still goes through
        /// DecryptH5Res with its flag set false.
        /// </summary>
        public void OpenLocalUserRes(string Id, string strFilePath, string strEcryType, Window owner = null)
        {
            string strExt = Path.GetExtension(strFilePath);
            string strNewFilePath = strFilePath;
            bool isEncy = false;

            mBookResHelper.CloseResWindow(false);
            BookResAnalyticsData analyticsData = new BookResAnalyticsData
            {
                IsEmbeddedRes = false,
                ResId = Id,
                BookId = TextbookID
            };
            if (!string.IsNullOrEmpty(strEcryType))
            {
                isEncy = true;
                var strUserResUserFolder = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.CurrentUserId);
                var strResUserAesEncFolder = LantevanPathHelper.GetResUserAesEncFolder(CommonParamter.Instance.CurrentUserId);
                var strName = PathHelper.GetRelativeFileName(strFilePath);
                strNewFilePath = string.Empty;

                switch (strExt)
                {
                    case ".images":
                        //从userID目录解密
                        strNewFilePath = mBookResHelper.DecryptGalleryRes(strName, strResUserAesEncFolder, strUserResUserFolder);
                        break;
                    case ".html":
                        //从userID目录解密
                        strNewFilePath = mBookResHelper.DecryptH5Res(strName, strResUserAesEncFolder, strUserResUserFolder, true, "");
                        break;
                    default:
                        strNewFilePath = mBookResHelper.DecryptNormalRes(strName, strResUserAesEncFolder, strUserResUserFolder);
                        break;
                }
            }
            else
            {
                var strUserResUserFolder = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.CurrentUserId);
                var strName = PathHelper.GetRelativeFileName(strFilePath);
                switch (strExt)
                {
                    case ".html":
                        strNewFilePath = mBookResHelper.DecryptH5Res(strName, strUserResUserFolder, strUserResUserFolder, false);
                        break;
                }
                // For unencrypted input a file or a directory is accepted here; the type-specific
                // checks below are stricter.
                if (!File.Exists(strNewFilePath) && !Directory.Exists(strNewFilePath))
                {
                    CustomMessageBox.Info("该播放资源不存在!", "确定", "", owner == null ? (Window)this : owner);
                    return;
                }
            }

            bool isImages = false;
            List<string> lstImages = new List<string>();
            // A gallery must decrypt to a directory. Its files are filtered by lower-cased
            // extension against the image list, and an empty folder still opens with an empty
            // list. strExt becomes ".jpg" so later checks treat it as an image.
            if (strExt.EndsWith("images", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!Directory.Exists(strNewFilePath))
                {
                    LogHelper.Instance.Info("用户晨星云画廊资源文件夹不存在。" + strNewFilePath);
                    CustomMessageBox.Info("该播放资源不存在!", "确定", "", owner == null ? (Window)this : owner);
                    return;
                }
                else
                {
                    strExt = ".jpg";
                    var strFiles = Directory.GetFiles(strNewFilePath);
                    foreach (var file in strFiles)
                    {
                        var curExt = Path.GetExtension(file);
                        if (FileFormat.lstFormateImage.Contains(curExt.ToLower()))
                        {
                            lstImages.Add(file);
                        }
                    }
                    isImages = true;
                }
            }
            else
            {
                if (!File.Exists(strNewFilePath))
                {
                    LogHelper.Instance.Info("用户资源文件不存在。" + strNewFilePath);
                    CustomMessageBox.Info("该播放资源不存在!", "确定", "", owner == null ? (Window)this : owner);
                    return;
                }
                else
                {
                    // A single file counts as an image resource when its lower-cased extension is
                    // in the image format list.
                    if (FileFormat.lstFormateImage.Contains(strExt.ToLower()))
                    {
                        lstImages.Add(strNewFilePath);
                        isImages = true;
                    }
                }
            }
            // Dispatch order is images, audio, video, .html, .ggb, .pdf, and then any other file.
            if (isImages)
            {
                //打开图片资源
                mBookResHelper.OpenImageResource(lstImages, isEncy, analyticsData, 0, owner);
            }
            else if (FileFormat.lstFormateSound.Contains(strExt.ToLower()))
            {
                //打开音频资源
                var curDir = strNewFilePath;
                // Encrypted audio gets its decrypted path as the directory argument; unencrypted
                // audio gets an empty one.
                if (!isEncy)
                {
                    curDir = "";//无法获取ADF包的目录，对后台音频素材js修改
                }
                mBookResHelper.OpenAudioResource(strNewFilePath, "", curDir, null, true, null, analyticsData, owner);
            }
            else if (FileFormat.lstFormateMV.Contains(strExt.ToLower()))
            {
                //打开视频资源
                var curDir = strNewFilePath;
                if (!isEncy)
                {
                    curDir = "";//无法获取ADF包的目录，对后台音频素材js修改
                }
                mBookResHelper.OpenVideoResource(strNewFilePath, "", curDir, analyticsData, owner);
            }
            else if (strExt.ToLower() == ".html")
            {
                // For H5 content the directory is the page's folder, again emptied when the file
                // was not encrypted.
                var curDir = Path.GetDirectoryName(strNewFilePath);
                if (!isEncy)
                {
                    curDir = "";//无法获取ADF包的目录，对后台H5素材js修改
                }
                mBookResHelper.OpenH5Resource(strNewFilePath, "", curDir, analyticsData, null, owner);
            }
            else if (strExt.ToLower() == ".ggb")
            {
                // .ggb files need ggb_index.html in the tool folder. SaveGGBRes is passed as the
                // save callback so edits are written back.
                var curDir = Path.Combine(LantevanPathHelper.GetAppToolPath(SdkConstants.GGB_APP_ID), "ggb_index.html");
                if (!File.Exists(curDir))
                {
                    CustomMessageBox.Info("该资源需要GGB插件支持，请到应用中心下载GGB插件使用", "确定", "", owner == null ? (Window)this : owner);
                    return;
                }
                mBookResHelper.OpenGGB(curDir, strNewFilePath, isEncy, true, SaveGGBRes, analyticsData, Id, owner);
            }
            else if (strExt.ToLower() == ".pdf")
            {
                if (SELMELIO.SelvaRa.Paramter.CommonParamter.Instance.IsYongZhongEnable)
                {
                    string curPdfUrl = LantevanPathHelper.GetPDFIndexFile();
                    // Strips the application base directory and turns backslashes into slashes.
                    // For example, base C:\App\ and file C:\App\res\a.pdf give
                    // <index>?file=/res/a.pdf.
                    var filePath = strNewFilePath.Replace(AppDomain.CurrentDomain.BaseDirectory, "").Replace(@"\", "/");
                    curPdfUrl += "?file=/" + filePath;
                    mBookResHelper.OpenPdfRes(curPdfUrl, 1, Id, analyticsData, this);
                }
                else
                {
                    mBookResHelper.OpenPDF(strNewFilePath, mTextbookOverlay);
                }
            }
            else
            {
                // Any other type opens with the system's file handling. For a decrypted file the
                // record's hash, size and path are refreshed first, and the path is then moved
                // onto the userdata link when one exists.
                if (isEncy)
                {
                    UpdateUserRes(Id, "", strNewFilePath);
                }
                CreateUserDataFolderLink();
                strNewFilePath = GetLinkedFolderPath(strNewFilePath);
                mBookResHelper.OpenLocalFile(strNewFilePath);
            }
            // Only reached when a viewer was opened; every early return above skips this event.
            TrackerManager.Tracker.OnEvent(new EventActivity
            {
                ActionId = "jx200307",
                Passive = Id,
                FromPos = mClassPath + ".OpenLocalUserRes",
                Params = "教材id:" + TextbookID
            });
        }

        /// <summary>
        /// 保存GGB资源
        /// </summary>
        /// <param name="strBase64">Base64字符串</param>
        /// <param name="caption">题注</param>
        /// <param name="resId">资源Id</param>
        /// <param name="savePath">保存地址</param>
        /// <returns>res:是否成功，resId:资源Id，path:资源路径</returns>
        public Tuple<bool, string, string> SaveGGBRes(string strBase64, string caption, string resId, string savePath)
        {
            try
            {
                if (string.IsNullOrEmpty(strBase64))
                {
                    LogHelper.Instance.Error("GGB资源保存Base64字符串为Null。");
                    return Tuple.Create(false, string.Empty, string.Empty);
                }
                byte[] bytes = Convert.FromBase64String(strBase64);
                if (!string.IsNullOrEmpty(resId) && !string.IsNullOrEmpty(savePath))
                {
                    string curResDir = Path.GetDirectoryName(savePath);
                    if (!Directory.Exists(curResDir))
                    {
                        Directory.CreateDirectory(curResDir);
                    }

                    using (FileStream fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write(bytes, 0, bytes.Length);
                        fileStream.Flush();
                    }

                    UpdateUserRes(resId, "", savePath);

                    return Tuple.Create(true, resId, savePath);
                }

                string bookId = TextbookID;
                // The chapter is looked up from the page currently shown, so with no chapter id
                // for that page nothing is written.
                int curPageNum = mTextbookHelper.GetCurPageNum();
                var curChapterTuple = mTextBookReaderVM.GetChapterInfo(bookId, curPageNum);
                var resSourceId = curChapterTuple?.Item1;
                var resChapterSourceId = curChapterTuple?.Item2;
                if (string.IsNullOrEmpty(resSourceId))
                {
                    LogHelper.Instance.Error(string.Format("GGB资源保存失败，页码:{0}，没有获取到章节id信息", curPageNum));
                    return Tuple.Create(false, string.Empty, string.Empty);
                }

                // The file name is the chapter id followed by the current time in
                // SdkConstants.DATE_TIME_FORMATE1, with a .ggb extension.
                string fileName = resSourceId + DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1) + ".ggb";
                var userResPath = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.LoginUserId);
                if (!Directory.Exists(userResPath))
                {
                    Directory.CreateDirectory(userResPath);
                }
                var saveResPath = Path.Combine(userResPath, fileName);

                using (FileStream fileStream = new FileStream(saveResPath, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(bytes, 0, bytes.Length);
                    fileStream.Flush();
                }

                //保存截图数据
                var model = mTextBookReaderVM.SaveCapture(bookId, caption, curPageNum, resSourceId, resChapterSourceId, saveResPath, "09", "08");

                // The flag is true once the file is written, even if SaveCapture returns null and
                // the ID is therefore null.
                return Tuple.Create(true, model?.ID, saveResPath);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("GGB资源保存失败!" + ex);
                return Tuple.Create(false, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Refreshes a record from the file on disk: the current time, the file's MD5, its size and
        /// its path. Both callers here pass an empty encryption type.
        /// </summary>
        private void UpdateUserRes(string Id, string strEcryType, string strFullPath)
        {
            string strLastModifyDate = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE);
            string strHash = new Md5Helper().GetFileMd5Value(strFullPath);
            long lUsedSpace = UtilityHelper.GetFileSize(strFullPath);
            mUserResourceDA.UpdateResAesInfo(Id, strEcryType, strLastModifyDate, strHash, lUsedSpace, strFullPath);
        }
        #endregion pdf自由资源相关

        #region pdf翻页
        /// <summary>
        /// 翻页至指定页
        /// </summary>
        /// <param name="pageIndex">文档页码</param>
        public void TurnPage(int pageIndex)
        {
            try
            {
                // Nothing happens when the target is already the left page or, in double-sheet
                // mode, the right page (left + 1). For example, with pages 4 and 5 showing,
                // TurnPage(5) does nothing and TurnPage(7) moves.
                var curPageIndex = ucReader.CurLeftPage;
                if (curPageIndex == pageIndex)
                {
                    return;
                }
                if (ucReader.IsDoubleSheet())
                {
                    curPageIndex += 1;
                    if (curPageIndex == pageIndex)
                    {
                        return;
                    }
                }
                ucReader.GoToPage(pageIndex);
                // Runs the page-change handling with false after GoToPage; errors from either call
                // are only logged.
                InternalOnPageIndexChanged(false);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        #endregion pdf翻页
    }
}
