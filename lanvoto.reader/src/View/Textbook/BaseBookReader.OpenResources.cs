/*
 * Opens the resources that textbook annotations point to: note popups, user resources, embedded
 * media and documents, character cards, and an external voice tool. OpenAnnotRes sends each
 * annotation to an opener chosen by its ResType. OpenNQRes decrypts the file according to its
 * extension and passes the result to the matching image, audio, video, H5, GGB, PDF, Office or
 * generic viewer on mBookResHelper. The tool openers decrypt a packaged zip into a temp folder,
 * extract it into the tool folder and record every extracted path for later deletion. mNoteResId
 * is set before a note popup opens and is read and cleared when the note window hides.
 */
using Newtonsoft.Json;
using FoxitPDFSDKProLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using lanvoto.reader.TextbookUtils;
using SELMELIO.Logs;
using SELMELIO.Models;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using SELMELIO.ZaldeNix;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.Common;
using System.Diagnostics;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.utility;
using lanvoto.utility.Common;
using Xilium.CefGlue.WindowsForms;
using Mouse = System.Windows.Input.Mouse;

using SELMELIO.Enums;
using SELMELIO.SelvaRa.Paramter;
using System.Windows.Media.Animation;
using SELMELIO.HttpProxy;
using SELMELIO.Threading;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        /// <summary>
        /// Finds the annotation on page nPageNum whose JSON contents carry the given id, converts
        /// (left, top) from page to client coordinates, and opens the note popup there. If no
        /// annotation matches, the popup still opens with an empty id and path at position -1, -1.
        /// </summary>
        protected virtual void OpenNotebyPoint(string id, int nPageNum, float left, float top)
        {
            try
            {
                // DicPageNumByIndex maps the page number to the index that the PDF control's page
                // calls take. An unknown page number returns without opening anything.
                if (DicPageNumByIndex == null || !DicPageNumByIndex.ContainsKey(nPageNum))
                    return;
                int index = DicPageNumByIndex[nPageNum];
                double xx = -1;
                double yy = -1;
                string resid = string.Empty;

                string respath = string.Empty;

                // The focus request is queued with BeginInvoke, so it runs later on the dispatcher
                // and the annotation search does not wait for it.
                Dispatcher.BeginInvoke(new System.Action(() => { ucReader.SetPDFFocus(); }));
                FoxitPDFSDKProLib.PDFPageAnnots annots = ucReader.GetPageAnnots(index);
                if (annots == null)
                {
                    return;
                }
                // 遍历注释 
                for (int j = 0; j < annots.GetAnnotsCount(); j++)
                {
                    PDFAnnot annot = annots.GetAnnot(j);
                    // Each annotation's contents string is read as an AnnotContentModel. An
                    // annotation whose contents do not yield a model with the requested Id is
                    // passed over.
                    AnnotContentModel ac = mJsHelper.JsonsDeserialize<AnnotContentModel>(annot?.GetContents());
                    if (ac != null && ac.Id == id)
                    {
                        string dir = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.CurrentUserId);
                        // The float coordinates are truncated to whole numbers, so 120.7 becomes
                        // 120.
                        System.Drawing.Point page_cp = new System.Drawing.Point((int)left, (int)top);
                        int clientcoord_x = -1;
                        int clientcoord_y = -1;

                        // If the conversion fails, xx and yy keep -1 and that value is passed on
                        // as the popup position.
                        if (ucReader.ConvertPageCoordToClientCoord(index, page_cp, ref clientcoord_x, ref clientcoord_y))
                        {
                            xx = clientcoord_x;
                            yy = clientcoord_y;
                        }
                        resid = ac.Id;
                        // The stored FilePath is relative to the current user's resource folder.
                        respath = Path.Combine(dir, ac.FilePath);
                        // Only the first matching annotation is used.
                        break;
                    }
                }
                // NoteWin_IsVisibleChanged reads this id when the note window hides, to decide
                // which event to report.
                mNoteResId = resid;
                OpenNotePop(resid, respath, nPageNum,isNormalStyle: false, left: xx, top: yy);
            }
            catch (Exception e)
            {
                LogHelper.Instance.Error("打开笔记弹窗失败！[OpenNotebyPoint]" + e.ToString());
            }
        }

        /// <summary>
        /// 当笔记窗口状态发生变化时，记录资源开打统计
        /// </summary>
        private void NoteWin_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the change to Hidden is handled. Becoming Visible or Collapsed leaves the
                // stored id untouched.
                if (noteWin.Visibility != Visibility.Hidden)
                    return;
                // An empty id reports the note event with the textbook as passive. Otherwise the
                // note's resource id is passive and the textbook id goes into Params.
                if (string.IsNullOrEmpty(mNoteResId))
                {
                    TrackerManager.Tracker.OnEvent(new EventActivity
                    {
                        ActionId = "jx200012",
                        Passive = TextbookID,
                        FromPos = mClassPath + ".NoteWin_IsVisibleChanged"
                    });
                }
                else
                {
                    TrackerManager.Tracker.OnEvent(new EventActivity
                    {
                        ActionId = "jx200308",
                        Passive = mNoteResId,
                        FromPos = mClassPath + ".NoteWin_IsVisibleChanged",
                        Params = "教材id:" + TextbookID
                    });
                }
                // Clearing the id keeps the next hide from reporting this note again.
                mNoteResId = string.Empty;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }

        }

        public OpenPyUserRes OpenPyUserResCallBack { get; set; }
        public Action<int, Window, UserResourceModel, bool> OpenToolProjectUserResCallBack { get; set; }

        #region 打开锚点或资源

        /// <summary>
        /// 打开锚点或用户资源
        /// </summary>
        /// <param name="annotContent"></param>
        protected virtual void OpenAnnotRes(AnnotContentModel annotContent)
        {
            
            // On the branch checked by PROJECT_BRANCH_TYPE, an invalid token blocks every resource
            // type unless IsAllow2OpenResWindowWhenTokenInvalid is set. This check comes before
            // the null check, so the toast appears even for a null annotation.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.牧原 && SdkConstants.IsTokenInvalid &&
                !CommonParamter.Instance.IsAllow2OpenResWindowWhenTokenInvalid)
            {
                ShowToastInfo(new ToastInfo
                { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Warning });
                return;
            }

            if (annotContent == null)
                return;
            

            // The open statistic is sent through ThreadEx.Run, so it does not hold up opening the
            // resource. Nothing is recorded when the book is a journal.
            ThreadEx.Run(() =>
            {
                if (!IsJournal)
                    this.DataStatistic?.OpenAnnotRes(annotContent.Id, annotContent.ResType.ToString());
            });

            // ResType 6 opens the note popup, 5 a user resource, 1, 2, 7, 8 and 11 an embedded
            // file, 9 a character card and 10 the voice tool. Any other value does nothing after
            // the statistic call.
            switch (annotContent.ResType)
            {
                case 6:
                    string dir = LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.CurrentUserId);
                    mNoteResId = annotContent.Id;
                    // While IsSeeMyBook is set, the note opens in the non-normal style. Passing
                    // isClosePicView as false leaves an open picture viewer in place.
                    bool isNormalStyle = !CommonParamter.Instance.IsSeeMyBook;
                    OpenNotePop(annotContent.Id, Path.Combine(dir, annotContent.FilePath), annotContent.PageNum, isNormalStyle, isClosePicView: false);
                    break;
                case 5://用户资源
                    OpenUserRes(annotContent.Id);
                    break;
                case 1:
                case 2:
                case 7:
                case 8:
                case 11:
                    OpenNQRes(annotContent);
                    break;
                case 9:
                    OpenNQCharacterCard(annotContent);
                    break;
                case 10:
                    OpenVoiceTool(annotContent);
                    break;
            }
        }

        /// <summary>
        /// 设置资源开打统计数据
        /// </summary>
        /// <param name="resType">资源类型.</param>
        /// <param name="resId"></param>
        public virtual void SetOpenRestDataStatistcs(int resType, string resId)
        {

        }

        /// <summary>
        /// FilePath must contain at least two '|'-separated fields. For "A|B", data\B.zip in the
        /// tool data folder is decrypted to data\temp\B.zip, that file is extracted into the tool
        /// app folder and then deleted, and Voice.exe is started with both fields among its
        /// arguments.
        /// </summary>
        public void OpenVoiceTool(AnnotContentModel annotContent)
        {
            // Any open resource window is closed first, even when the tool turns out to be
            // updating.
            mBookResHelper.CloseResWindow();

            if (ToolsUpdateHelper.IsVoiceAppUpdate)
            {
                ShowToastInfo(new ToastInfo { Content = "语音评测工具正在更新，请稍候... ", IconType = ToastMessageIconType.Warning });
                return;
            }
    
            try
            {
                // RemoveEmptyEntries drops empty fields, so both "A||B" and "|A|B" give the two
                // fields A and B.
                string[] sarr = annotContent.FilePath.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (sarr == null || sarr.Length < 2)
                {
                    LogHelper.Instance.Error("OpenVoiceTool 锚点内数据格式不满足解析要求:" + annotContent.FilePath);
                    return;
                }
                string voicetestdir = Path.Combine(LantevanPathHelper.GetToolDataPath("1004"), sarr[1] + ".zip");
                if (!File.Exists(voicetestdir))
                {
                    ShowToastInfo(new ToastInfo { Content = "请先下载本书对应的语音评测数据包 ", IconType = ToastMessageIconType.Warning });
                    return;
                }
                // The temp folder is created on demand and receives the decrypted copy of the
                // package.
                string voicetestdecdir = Path.Combine(LantevanPathHelper.GetToolDataPath("1004"), "temp");
                if (!Directory.Exists(voicetestdecdir))
                {
                    Directory.CreateDirectory(voicetestdecdir);
                }
                string voicetestdecfile = Path.Combine(voicetestdecdir, sarr[1] + ".zip");
                EncryptorHelper encrypt = new EncryptorHelper();
                encrypt.FileDecrypt(voicetestdir, voicetestdecfile);
                // The decrypted zip and every extracted file are recorded in VoiceTestDelsFile, so
                // ClearVoiceRes can remove them after a failure.
                VoiceTestDelsFile.Add(voicetestdecfile);
                DotZipHelper.Decompression(voicetestdecfile, LantevanPathHelper.GetAppToolPath("1004"));
                // The entry list is read from the decrypted zip before that zip is deleted below.
                // Leading backslashes are trimmed because Path.Combine returns a rooted second
                // part unchanged instead of joining it to apptooldir.
                var filelist = new ZipHelper().GetZipFiles(voicetestdecfile);
                string apptooldir = LantevanPathHelper.GetAppToolPath("1004");
                foreach (string val in filelist)
                {
                    VoiceTestDelsFile.Add(Path.Combine(apptooldir, val.TrimStart(new char[] { '\\' })));
                }
                File.Delete(voicetestdecfile);
                string voiceExePath = Path.Combine(LantevanPathHelper.GetAppToolPath("1004"), "VoiceToolApp", "Voice.exe");
                var workdir = Path.GetDirectoryName(voiceExePath);
                var prosInfo = new ProcessStartInfo();
                prosInfo.FileName = voiceExePath;
                prosInfo.UseShellExecute = false;
                prosInfo.WorkingDirectory = workdir;
                prosInfo.CreateNoWindow = true;
                // The token argument is a single space when the user has no token, so the argument
                // slot is still filled.
                string accesstoken = " ";
                if (!string.IsNullOrEmpty(CommonParamter.Instance.AccToken?.Token))
                {
                    accesstoken = CommonParamter.Instance.AccToken.Token;
                }
                var tbid = this.TextbookID;
                // When the first field has 13 or more characters, its first 13 characters replace
                // TextbookID as the textbook argument. A shorter first field keeps the reader's
                // own textbook id.
                if (sarr != null && sarr.Length >= 1 && sarr[0].Length >= 13)
                {
                    tbid = sarr[0].Substring(0, 13);
                }
                // Each of the nine positional values is quoted separately: app id, login user id,
                // textbook id, both FilePath fields, server URL, key, token and 12.
                // OpenVoiceByTbid sends the same order with blank fields and 2 as the last value.
                string arg = string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8}", QuoteArgument("YOUR_VOICE_APP_ID"), QuoteArgument(CommonParamter.Instance.LoginUserId), QuoteArgument(tbid), QuoteArgument(sarr[0]), QuoteArgument(sarr[1]), QuoteArgument(ConfigHelper.WebServerUrl + SdkConstants.VOICE_TEST_SERVER_PATH), QuoteArgument(SdkConstants.VOICE_TEST_KEY), QuoteArgument(accesstoken), QuoteArgument(12));
                prosInfo.Arguments = arg;
                // The process is started without waiting, and the extracted files stay on disk
                // when the launch succeeds.
                System.Diagnostics.Process.Start(prosInfo);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("OpenVoiceTool出错了：" + ex.ToString());
                // On any exception the files recorded so far are deleted, including those from
                // earlier launches that are still listed.
                ClearVoiceRes();
            }
            
        }

        /// <summary>
        /// Starts the voice executable at startPath directly, without extracting any package. It
        /// needs an internet connection and passes blanks for both data fields and the token.
        /// </summary>
        public void OpenVoiceByTbid(string tbid, string startPath)
        {
            try
            {
                if (CommonHandle.GetInternetConnectedState() != ConnectedState.IntrenetConnected)
                {
                    ShowToastInfo(new ToastInfo { Content = "该资源需在联网状态下使用，请确保网络畅通", IconType = ToastMessageIconType.Warning });
                    return;
                }
                var workdir = Path.GetDirectoryName(startPath);
                var prosInfo = new ProcessStartInfo();
                prosInfo.FileName = startPath;
                prosInfo.UseShellExecute = false;
                prosInfo.WorkingDirectory = workdir;
                prosInfo.CreateNoWindow = true;
                string arg = string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8}", QuoteArgument("YOUR_VOICE_APP_ID"), QuoteArgument(CommonParamter.Instance.LoginUserId), QuoteArgument(tbid), QuoteArgument(" "), QuoteArgument(" "), QuoteArgument(ConfigHelper.WebServerUrl + SdkConstants.VOICE_TEST_SERVER_PATH), QuoteArgument(SdkConstants.VOICE_TEST_KEY), QuoteArgument(" "), QuoteArgument(2));

                prosInfo.Arguments = arg;
                System.Diagnostics.Process.Start(prosInfo);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("OpenVoiceByTbid出错了：" + ex.ToString());
            }
        }

        /// <summary>
        /// 将参数加引号并转义，作为单个命令行参数传递
        /// </summary>
        private static string QuoteArgument(object value)
        {
            // A null value becomes an empty string before quoting. Non-string values such as 12
            // are turned into text with ToString.
            return ProcessHelper.QuoteArgument(value?.ToString() ?? string.Empty);
        }

        /// <summary>
        /// Deletes each recorded path and then empties the list, so a second call has nothing left
        /// to delete.
        /// </summary>
        private void ClearVoiceRes()
        {
            foreach (string item in VoiceTestDelsFile)
            {
                ExplorerHelper.DeleteFile(item);
            }
            VoiceTestDelsFile.Clear();
        }

        /// <summary>
        /// 打开汉字卡片资源
        /// </summary>
        public void OpenNQCharacterCard(AnnotContentModel annotContent)
        {
            // The current resource window closes before the update and null checks, so even a
            // rejected request closes it.
            mBookResHelper.CloseResWindow();
            // The update block applies only on the branch checked by PROJECT_BRANCH_TYPE.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.牧原 && ToolsUpdateHelper.IsChararctAppUpdate)
            {
                ShowToastInfo(new ToastInfo { Content = "汉字卡片工具正在更新，请稍候... ", IconType = ToastMessageIconType.Warning });
                return;
            }

            if (annotContent == null)
                return;
           
            string indexHtml = Path.Combine(LantevanPathHelper.GetAppToolPath("1003"), "card.html");
            // The encrypted package sits in the tool data folder under the file-name part of
            // FilePath. Whether it exists decides between opening locally and opening online.
            string localDataDir = Path.Combine(LantevanPathHelper.GetToolDataPath("1003"), Path.GetFileName(annotContent.FilePath));
            if (File.Exists(localDataDir))
            {
                if (!File.Exists(indexHtml))
                {
                    ShowToastInfo(new ToastInfo { Content = "请先下载汉字卡片工具包 ", IconType = ToastMessageIconType.Warning });
                    return;
                }
                // mode=1 is sent in the query, and the annotation Title is sent as the URL
                // fragment.
                indexHtml = indexHtml + $"?mode=1#{annotContent.Title}";
                TrackerManager.Tracker.OnEvent(new EventActivity
                {
                    ActionId = "jx200305",
                    Passive = annotContent.Id,
                    FromPos = mClassPath + ".OpenNQCharacterCard",
                    Params = "教材id:" + TextbookID
                });

                // delsFile collects the decrypted zip and every extracted file. It is handed to
                // OpenH5Resource in a dictionary keyed by Title, and the zip is listed even though
                // it is deleted directly below.
                List<string> delsFile = new List<string>();
                string tempPath = Path.Combine(LantevanPathHelper.GetToolDataPath("1003"), "temp");
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string zipSourcePath = Path.Combine(tempPath, Path.GetFileName(annotContent.FilePath));

                EncryptorHelper encryptorHelper = new EncryptorHelper();
                encryptorHelper.FileDecrypt(localDataDir, zipSourcePath);
                delsFile.Add(zipSourcePath);

                DotZipHelper.Decompression(zipSourcePath, LantevanPathHelper.GetAppToolPath("1003"));
                var filelist = new ZipHelper().GetZipFiles(zipSourcePath);
                // The entry list must be read before the decrypted zip is deleted, because
                // GetZipFiles reads that zip.
                File.Delete(zipSourcePath);

                string apptooldir = LantevanPathHelper.GetAppToolPath("1003");
                foreach (string val in filelist)
                {
                    delsFile.Add(Path.Combine(apptooldir, val.TrimStart(new char[] { '\\' })));
                }
                // 增加删除文件路径 
                Dictionary<string, List<string>> delDic = new Dictionary<string, List<string>>();
                delDic.Add(annotContent.Title, delsFile);

                var ad = new BookResAnalyticsData() { IsEmbeddedRes = true, ResId = annotContent.Id, BookId = this.TextbookID };
                ResourcesModel resource = mResourcesDataAccess.GetResInfoByResId(annotContent.Id);
                mBookResHelper.OpenH5Resource(indexHtml, "", "", ad, delDic, null, resource);

            }
            else
            {
                // With no local package, the card opens through OpenNQResOnline when connected.
                // When offline, the user sees either the token-expired message on that branch or
                // the not-downloaded message.
                if (CommonHandle.GetInternetConnectedState() == ConnectedState.IntrenetConnected)
                    OpenNQResOnline(annotContent.Id, "", annotContent);
                else
                {
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.牧原 && SdkConstants.IsTokenInvalid)
                    {
                        ShowToastInfo(new ToastInfo { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Error });
                        return;
                    }
                    ShowToastInfo(new ToastInfo { Content = "当前资源未下载，请到我的教材页面继续下载", IconType = ToastMessageIconType.Warning });
                }
            }
        }

        /// <summary>
        /// 打开汉字卡片资源
        /// </summary>
        public void OpenNQCharacterCard(string character)
        {
            if (string.IsNullOrEmpty(character))
                return;
            isOpening = true;
            // The query and fragment are part of the string joined by Path.Combine, so the card
            // page receives mode=1 and the character as its fragment.
            string indexHtml = Path.Combine(LantevanPathHelper.GetAppToolPath("1003"), "card.html?mode=1" + "#" + character);
            string localDataName = UtilityHelper.GetUnicode(character) + ".zip";
            string localDataDir = Path.Combine(LantevanPathHelper.GetToolDataPath("1003"), localDataName);

            if (File.Exists(localDataDir))
            {
                bool isExist = false;
                // The player is checked through Dispatcher.Invoke because this method also runs on
                // the download worker thread. If the player already holds files for this
                // character, it only navigates and skips decryption.
                Dispatcher.Invoke(new System.Action(() =>
                {
                    if (mBookResHelper.mH5ViewPalyer != null && mBookResHelper.mH5ViewPalyer.CharactersFilePath.ContainsKey(character))
                    {
                        isExist = true;
                        mBookResHelper.mH5ViewPalyer.NavigateTo(indexHtml);
                    }
                }));
                if (isExist)
                    return;
                List<string> delsFile = new List<string>();
                string tempPath = Path.Combine(LantevanPathHelper.GetToolDataPath("1003"), "temp");
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                string zipSourcePath = Path.Combine(tempPath, localDataName);

                EncryptorHelper encryptorHelper = new EncryptorHelper();
                encryptorHelper.FileDecrypt(localDataDir, zipSourcePath);
                delsFile.Add(zipSourcePath);

                DotZipHelper.Decompression(zipSourcePath, LantevanPathHelper.GetAppToolPath("1003"));
                var filelist = new ZipHelper().GetZipFiles(zipSourcePath);
                File.Delete(zipSourcePath);

                string apptooldir = LantevanPathHelper.GetAppToolPath("1003");
                foreach (string val in filelist)
                {
                    delsFile.Add(Path.Combine(apptooldir, val.TrimStart(new char[] { '\\' })));
                }
                // The extracted paths are registered on the player under the character, and then
                // the player navigates. With no player, nothing is registered and no navigation
                // happens, although the files stay extracted.
                Dispatcher.Invoke(new System.Action(() =>
                {
                    if (mBookResHelper.mH5ViewPalyer != null)
                        mBookResHelper.mH5ViewPalyer.CharactersFilePath.Add(character, delsFile);
                    mBookResHelper.mH5ViewPalyer?.NavigateTo(indexHtml);
                }));

            }
            else
            {
                // When the package is missing but the device is online and the player's browser
                // control is not disposed, the web card is shown in mode 0 instead of downloading.
                if (CommonHandle.GetInternetConnectedState() == ConnectedState.IntrenetConnected
                    && mBookResHelper.mH5ViewPalyer != null && ((System.Windows.Forms.Control)mBookResHelper.mH5ViewPalyer.cefBrowser).IsDisposed == false)
                {
                    var charurl = string.Format("{0}?mode=0#{1}", WebApiConstants.CHINESE_CHAR_CARD_URL, character);
                    mBookResHelper.mH5ViewPalyer.NavigateTo(charurl);
                    return;
                }

                // The download question appears only while the reader window is visible. A hidden
                // reader downloads without asking.
                bool isDownload = true;
                if (this.Visibility == Visibility.Visible)
                {
                    isDownload = CustomMessageBox.Question("该字还未下载，是否下载该字的汉字卡片数据？", "是", "否", this, WindowStartupLocation.CenterOwner);
                }
                if (isDownload)
                {
                    // The lock covers only the starting of the task, not the download itself.
                    lock (downloadLocker)
                    {
                        Task.Factory.StartNew(new System.Action(() =>
                        {
                            try
                            {
                                TransferFileModel tfile = new TransferFileModel();
                                string destFolderPath = LantevanPathHelper.GetAesEncPath("21", TextbookID);
                                destFolderPath = LantevanPathHelper.GetToolDataPath("1003");
                                // The server file name comes from the same GetUnicode value as the
                                // local package, so the downloaded file is the one localDataDir
                                // looks for on the next call.
                                string urlPath = string.Format("/pub_cloud/110/1003/applyZip/{0}.zip", UtilityHelper.GetUnicode(character));
                                tfile.FileSize = 0;
                                tfile.UrlPathName = urlPath;
                                tfile.NewName = Path.GetFileName(urlPath);
                                tfile.DestPath = destFolderPath;
                                tfile.IsOverride = false;
                                tfile.DeviceFlag = DeviceFlags.PC;
                                tfile.TransType = TransferType.Download;
                                tfile.ShowSpeedFlg = false;
                                bool result = new TransFileCommonHelper().DownloadFile(tfile, null);
                                if (result)
                                {
                                    // After a successful download the method calls itself. The
                                    // package now exists, so the local branch runs on this worker
                                    // thread, which is why its player access goes through
                                    // Dispatcher.Invoke.
                                    OpenNQCharacterCard(character);
                                }
                                else
                                {
                                    LogHelper.Instance.Error("下载汉字[" + character + "]资源失败，详情请查看日志。");
                                }
                            }
                            catch (Exception e)
                            {
                                // Only exceptions show a toast. A download that returns false is
                                // just logged.
                                ShowToastInfo(new ToastInfo { Content = "当前资源未下载，后台正在下载，请稍候再试。", IconType = ToastMessageIconType.Warning });
                                LogHelper.Instance.Error("下载汉字[" + character + "]资源失败，详情：" + e.ToString());
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Opens an embedded textbook resource. It closes the current window, decrypts or resolves
        /// the file according to its extension, falls back to OpenNQResOnline when the file is
        /// missing, then opens the matching viewer and reports the open event.
        /// </summary>
        protected virtual void OpenNQRes(AnnotContentModel annotContent, bool isClosePicView = false)
        {
            if (annotContent == null)
                return;
            // The resource metadata may be null. It is passed through to the viewers, which also
            // read H5PageNum from it.
            ResourcesModel resources = mResourcesDataAccess.GetResInfoByResId(annotContent.Id);
            mBookResHelper.CloseResWindow(isClosePicView);
            // sourceParent is this textbook's encrypted folder and localParentPath is the folder
            // the decrypted output goes to.
            string localParentPath = LantevanPathHelper.GetDecryptDataFolderPath("21", TextbookID);
            string sourceParent = LantevanPathHelper.GetAesEncPath("21", TextbookID);
            // The extension is lowercased so the switch matches ".PDF" as ".pdf". A path without
            // an extension gives an empty string.
            string extesion = Path.GetExtension(annotContent.FilePath)?.ToLowerInvariant();
            bool isPic = false;
            List<string> lstPath = new List<string>();

            BookResAnalyticsData ad = new BookResAnalyticsData() { IsEmbeddedRes = true, ResId = annotContent.Id, BookId = TextbookID };
            string mediapath = string.Empty;
            // ".images" names a gallery folder and ".html" an H5 package. Office files under
            // IsYongZhongEnable are decrypted from Id plus ".zip" rather than FilePath. Audio and
            // video are not decrypted here; only their path is resolved by GetRealMediaPath.
            switch (extesion)
            {
                case ".images":
                    mediapath = mBookResHelper.DecryptGalleryRes(annotContent.FilePath, sourceParent, localParentPath);
                    break;
                case ".html":
                    mediapath = mBookResHelper.DecryptH5Res(annotContent.FilePath, sourceParent, localParentPath);
                    break;
                case ".doc":
                case ".docx":
                case ".ppt":
                case ".pptx":
                case ".xls":
                case ".xlsx":
                    if (CommonParamter.Instance.IsYongZhongEnable)//教学设备特殊解码
                        mediapath = mBookResHelper.DecryptOfficeRes(annotContent.Id + ".zip", sourceParent, localParentPath);
                    else 
                        mediapath = mBookResHelper.DecryptNormalRes(annotContent.FilePath, sourceParent, localParentPath);
                    break;
                default:
                    if (FileFormat.lstFormateSound.Contains(extesion) || FileFormat.lstFormateMV.Contains(extesion))//解码音视频
                    {
                        mediapath = Path.Combine(sourceParent, annotContent.FilePath);
                        mediapath = GetRealMediaPath(mediapath);
                    }
                    else
                    {
                        mediapath = mBookResHelper.DecryptNormalRes(annotContent.FilePath, sourceParent, localParentPath);
                    }

                    break;
            }
            // A gallery must resolve to an existing directory, and its files with image extensions
            // become the picture list.
            if (extesion.EndsWith("images", StringComparison.CurrentCultureIgnoreCase))
            {
                if (!Directory.Exists(mediapath))
                {
                    // The online attempt comes first. Only when it returns false does the user see
                    // the token or not-downloaded message.
                    if (OpenNQResOnline(annotContent.Id, extesion, annotContent))
                        return;
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.牧原 && SdkConstants.IsTokenInvalid)
                    {
                        ShowToastInfo(new ToastInfo { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Error });
                        return;
                    }
                    LogHelper.Instance.Info("画廊资源文件夹不存在。" + mediapath);
                    ShowToastInfo(new ToastInfo { Content = "当前资源未下载，请到我的教材页面继续下载", IconType = ToastMessageIconType.Warning });
                    return;
                }
                // The extension is switched to ".jpg" so a gallery counts as pictures. isPic is
                // set even when no file in the folder has an image extension, which leaves lstPath
                // empty.
                extesion = ".jpg";
                string[] files = Directory.GetFiles(mediapath);
                foreach (string item in files)
                {
                    string s = Path.GetExtension(item);
                    if (FileFormat.lstFormateImage.Contains(s.ToLower()))
                    {
                        lstPath.Add(item);
                    }
                }
                isPic = true;
            }
            else
            {
                if (!File.Exists(mediapath))
                {
                    if (OpenNQResOnline(annotContent.Id, extesion, annotContent))
                        return;
                    if (resources == null && OpenNQResOnline(annotContent.Id, extesion, annotContent))
                        return;
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.牧原 && SdkConstants.IsTokenInvalid)
                    {
                        ShowToastInfo(new ToastInfo { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Error });
                        return;
                    }
                    LogHelper.Instance.Info("资源文件不存在。" + mediapath);
                    ShowToastInfo(new ToastInfo { Content = "当前资源未下载，请到我的教材页面继续下载", IconType = ToastMessageIconType.Warning });
                    return;
                }
                // A single image file becomes a one-item list for the image viewer.
                if (FileFormat.lstFormateImage.Contains(extesion.ToLower()))
                {
                    lstPath.Add(mediapath);
                    isPic = true;
                }
            }

            if (isPic)
            {
                // ResType 7 and 8 pass their type on to the image viewer. All other types use its
                // defaults.
                if (annotContent.ResType == 7 || annotContent.ResType == 8)
                {
                    mBookResHelper.OpenImageResource(lstPath, true, ad, annotContent.ResType, null, resources);
                }
                else
                {
                    mBookResHelper.OpenImageResource(lstPath, true, ad, resource: resources);
                }
            }
            else if (FileFormat.lstFormateSound.Contains(extesion.ToLower()))
            {
                int pageNum = annotContent.PageNum;
                // TurnPageInfo lists seconds separated by commas, and each parsed second maps to
                // the page index after the previous one. With the anchor page at index 4,
                // "10,25,x,40" gives {10:5, 25:6, 40:7}: "x" is skipped without using an index,
                // and a repeated second keeps the later page.
                SortedDictionary<int, int> times = new SortedDictionary<int, int>();
                //音频时间轴锚点
                if (!string.IsNullOrEmpty(annotContent.TurnPageInfo) && DicPageNumByIndex.ContainsKey(pageNum))
                {
                    int iMp3PageIndex = DicPageNumByIndex[pageNum];
                    foreach (var item in annotContent.TurnPageInfo.Split(','))
                    {
                        if (int.TryParse(item, out int seconde))
                            times[seconde] = (iMp3PageIndex = iMp3PageIndex + 1);
                    }
                }

                var isPlayCtl = true;
                // ResType 2 opens the audio without playback controls.
                if (annotContent.ResType == 2)
                {
                    isPlayCtl = false;
                }

                // The path is turned into a decrypted playback URL, and the audio opens with the
                // page timeline and the TurnPage callback.
                mediapath = MediaPlayerHelper.GetDecryptedUrl(mediapath);
                //音频
                mBookResHelper.OpenAudioResource(mediapath, string.Empty, mediapath, times, isPlayCtl, new TurnPage(TurnPage), ad, null, resources);

            }
            else if (FileFormat.lstFormateMV.Contains(extesion.ToLower()))
            {
                //视频
                mediapath = MediaPlayerHelper.GetDecryptedUrl(mediapath);
                // Video gets the same decrypted-URL conversion, but has no page timeline.
                mBookResHelper.OpenVideoResource(mediapath, string.Empty, mediapath, ad, null, resources);
            } 
            else if (extesion.ToLower() == ".html")
            {
                // The H5 page opens with localParentPath as its base folder.
                mBookResHelper.OpenH5Resource(mediapath, "", localParentPath, ad, null, null, resources);
            }
            else if (extesion.ToLower() == ".ggb")
            {
                OpenNQGGBRes(mediapath, ad, this, resources);
            }
            else if (extesion.ToLower() == ".pdf")
            {
                // Under IsYongZhongEnable, the PDF opens in an HTML viewer whose file query is the
                // path relative to the app base directory, with forward slashes. For base C:\app\
                // and C:\app\d\a.pdf the URL ends with "?file=/d/a.pdf". Without the flag, OpenPDF
                // receives the local path and mTextbookOverlay.
                if (CommonParamter.Instance.IsYongZhongEnable)
                {
                    string file = LantevanPathHelper.GetPDFIndexFile();
                    string filepath = mediapath.Replace(AppDomain.CurrentDomain.BaseDirectory, "").Replace(@"\", "/");
                    file = file + "?file=/" + filepath;
                    mBookResHelper.OpenPdfRes(file, resources?.H5PageNum ?? 0, annotContent.Id,ad, this, resources);
                }
                else
                    mBookResHelper.OpenPDF(mediapath, mTextbookOverlay, resources);
            }
            //word，excel，ppt      教学设备特有解码功能
            else if (CommonParamter.Instance.IsYongZhongEnable)
            {
                // Word, PowerPoint and Excel files use the same relative-URL scheme as PDF. Under
                // this flag, any other extension opens nothing, but the event below is still
                // reported.
                if (extesion.ToLower() == ".doc" || extesion.ToLower() == ".docx")
                {
                    string openUrl = LantevanPathHelper.GetWordIndexFile();
                    string filepath = mediapath.Replace(AppDomain.CurrentDomain.BaseDirectory, "").Replace(@"\", "/");
                    openUrl = openUrl + "?file=/" + filepath;
                    mBookResHelper.OpenWordRes(openUrl, resources?.H5PageNum ?? 0, annotContent.Id,ad, this, resources);
                }
                else if (extesion.ToLower() == ".ppt" || extesion.ToLower() == ".pptx")
                {
                    string openUrl = LantevanPathHelper.GetPPTIndexFile();
                    string filepath = mediapath.Replace(AppDomain.CurrentDomain.BaseDirectory, "").Replace(@"\", "/");
                    openUrl = openUrl + "?file=/" + filepath;
                    mBookResHelper.OpenpptRes(openUrl, resources?.H5PageNum ?? 0, annotContent.Id,ad, this, resources);
                }
                else if (extesion.ToLower() == ".xls" || extesion.ToLower() == ".xlsx")
                {
                    string openUrl = LantevanPathHelper.GetExcelIndexFile();
                    string filepath = mediapath.Replace(AppDomain.CurrentDomain.BaseDirectory, "").Replace(@"\", "/");
                    openUrl = openUrl + "?file=/" + filepath;
                    mBookResHelper.OpenExcelRes(openUrl, annotContent.Id, ad, this, resources);
                }
            }
            else
            {
                // Without the flag, any extension not matched above goes to OpenLocalFile.
                mBookResHelper.OpenLocalFile(mediapath);
            }
            // The event is reported only after a viewer branch is reached. The early returns for
            // missing files skip it.
            TrackerManager.Tracker.OnEvent(new EventActivity
            {
                ActionId = "jx200305",
                Passive = annotContent.Id,
                FromPos = mClassPath + ".OpenNQRes",
                Params = "教材id:" + TextbookID
            });
        }

        /// <summary>
        /// 打开ggb资源
        /// </summary>
        /// <param name="resFullpath"></param>
        /// <param name="ad"></param>
        /// <param name="owner"></param>
        /// <param name="resource"></param>
        public void OpenNQGGBRes(string resFullpath, BookResAnalyticsData ad, Window owner, ResourcesModel resource = null)
        {
            // GGB files cannot be opened while the GGB tool is updating. When ggb_index.html is
            // missing from the tool folder, the user gets a message box rather than a toast.
            if (ToolsUpdateHelper.IsGGBUpdate)
            {
                ShowToastInfo(new ToastInfo { Content = "GGB工具正在更新，请稍候... ", IconType = ToastMessageIconType.Warning });
                return;
            }

            string indexHtml = Path.Combine(LantevanPathHelper.GetAppToolPath(SdkConstants.GGB_APP_ID), "ggb_index.html");
            if (!File.Exists(indexHtml))
            {
                CustomMessageBox.Info("该资源需要GGB插件支持，请到应用中心下载GGB插件使用", "确定", "", this, WindowStartupLocation.CenterOwner);
                return;
            }
            mBookResHelper.OpenGGB(indexHtml, resFullpath, true, false, null, ad, "", null, resource);
        }

        /// <summary>
        /// This base version always reports failure, so callers fall through to their
        /// not-downloaded messages. An override returns true when it has opened the resource
        /// online.
        /// </summary>
        protected virtual bool OpenNQResOnline(string resId, string strExtension, AnnotContentModel annotContent)
        {
            return false;
        }
        #endregion
        /// <summary>
        /// Returns the Base64 form of the UTF-8 bytes, so "ab" becomes "YWI=". A null argument
        /// throws from GetBytes before the try block is reached.
        /// </summary>
        protected static string EncodeBase64UTF8(string data)
        {
            string result = "";
            byte[] encbuff = Encoding.UTF8.GetBytes(data);
            try
            {
                result = Convert.ToBase64String(encbuff);
            }
            catch
            {
                result = data;
            }
            return result;
        }
    }
}
