/*
 * Opens, tracks and closes the windows that play textbook resources: H5 players with their overlay
 * windows, image previews, video and audio players, the GGB tool, a PDF viewer, office players and
 * an online preview browser. It also unpacks or decrypts resource files into working folders.
 * Every window gets the given owner, or else the host window passed to the constructor. The
 * current player windows are kept in fields, so each open call replaces the previous reference and
 * CloseResWindow closes whatever is tracked. Most windows route their Closed event to
 * ResWin_Closed, which refocuses the reader, sends a tracking event when analytics data is
 * attached, and then runs CloseExMehtod; OpenResExMehtod is called after a window is opened.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using SELMELIO.Player;
using SELMELIO.HttpProxy.Files;
using SELMELIO.Logs;
using lanvoto.reader.View;
using lanvoto.reader.View.Textbook;
using lanvoto.utility;
using SELMELIO.Enums;
using System.Windows.Forms;
using System.Threading;
using System.Windows.Controls;
using SELMELIO.DataAnalytics.Bootstrap;
using System.Runtime.CompilerServices;

namespace lanvoto.reader.TextbookUtils
{
    public sealed class BookResHelper : IDisposable
    {
        #region 资源播放响应方法
        /// <summary>
        /// 关闭时的回调方法
        /// </summary>
        public Action CloseExMehtod {
            get;
            set;
        }

        /// <summary>
        /// 打开时回调方法
        /// </summary>
        public Action<Window, BaseModel> OpenResExMehtod
        {
            get;
            set;
        }

        /// <summary>
        /// 按资源ID打开普元资源
        /// </summary>
        public OpenPyUserResById OpenPyUserResByIdCallBack {
            get;
            set;
        }

        /// <summary>
        /// 打开工程项目
        /// </summary>
        public Action<int, Window, string, bool> OpenToolProjectCallBack {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// ShowWindow command value that restores a minimized window; OpenLocalFile uses it before
        /// bringing a launched application to the foreground.
        /// </summary>
        private const Int32 SW_RESTORE = 9;

        /// <summary>
        /// Private, so every instance is built with a host window; that window is the default owner
        /// and the size reference for PDF and online preview windows.
        /// </summary>
        private BookResHelper() { }
        public BookResHelper(Window hostWin)
        {
            // Later code reads mHostWin without null checks (OpenPDF, ResizeWinNotOutOfScreen), so
            // a null host is rejected here.
            if (hostWin == null)
            {
                throw new ArgumentNullException("hostWin");
            }
            this.mHostWin = hostWin;
        }

        /// <summary>
        /// Each player is closed in its own try block, so a failing Close does not stop the others;
        /// all failures are gathered into one log entry. Passing false keeps the image preview
        /// windows open. Each field is set to null after closing, so a second call skips it.
        /// </summary>
        public void CloseResWindow(bool isClosePicView= true)
        {
            var closeError = new StringBuilder(2048);

            try
            {
                if (mH5ViewPalyer != null)
                {
                    mH5ViewPalyer.Close();
                    mH5ViewPalyer = null;
                }
            }
            catch (Exception ex1)
            {
                closeError.AppendLine(ex1.ToString());
            }
            try
            {
                if (mH5ViewClose != null)
                {
                    mH5ViewClose.Close();
                    mH5ViewClose = null;
                }
            }
            catch (Exception ex2)
            {
                closeError.AppendLine(ex2.ToString());
            }
            try
            {
                if (this.mAudioPlayer != null)
                {
                    // Playback is stopped before the window closes.
                    mAudioPlayer.StopPlayMedia();
                    mAudioPlayer.Close();
                    mAudioPlayer = null;
                }
            }
            catch (Exception ex3)
            {
                closeError.AppendLine(ex3.ToString());
            }
            try
            {
                if (this.mVideoPlayer != null)
                {
                    mVideoPlayer.Close();
                    mVideoPlayer = null;
                }
            }
            catch (Exception ex4)
            {
                closeError.AppendLine(ex4.ToString());
            }
            try
            {
                if (isClosePicView)
                {
                    // The enumerator of a ConcurrentDictionary tolerates removals made during
                    // iteration, such as removals through CloseCurPic while previews close. Clear
                    // then empties whatever is left.
                    foreach (var win in dicPicWin)
                    {
                        win.Value?.Close();
                    }
                    dicPicWin.Clear();
                }
            }
            catch (Exception ex5)
            {
                closeError.AppendLine(ex5.ToString());
            }
            try
            {
                if (this.pdfViewer != null)
                {
                    pdfViewer.Close();
                    pdfViewer = null;
                }
            }
            catch (Exception ex6)
            {
                closeError.AppendLine(ex6.ToString());
            }
            try
            {
                if (this.mOtherProcess != null && mOtherProcess.HasExited)
                {
                    mOtherProcess.Kill();
                    mOtherProcess = null;
                }
            }
            catch (Exception ec)
            {
                closeError.AppendLine(ec.ToString());
            }

            // Writes a single error entry, and only when at least one close step failed.
            if (closeError.Length > 0)
            {
                LogHelper.Instance.Error(closeError.ToString());
            }
        }

        /// <summary>
        /// 打开指定的文件
        /// </summary>
        /// <param name="filePath">文件名称（完全路径）</param>
        public void OpenLocalFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return;
            }
            ThreadEx.Run(() =>
            {
                try
                {
                    Process pResult = System.Diagnostics.Process.Start(filePath);
                    if (pResult != null && !pResult.HasExited)
                    {
                        var begin = DateTime.Now;
                        IntPtr mHwnd;
                        TimeSpan ts;
                        // Refresh is needed because Process caches MainWindowHandle. The loop
                        // sleeps 100 ms per pass for at most about 3 seconds; a window that
                        // appears after 1.2 s is found on roughly the 12th or 13th pass.
                        do
                        {
                            pResult.Refresh();
                            System.Threading.Thread.Sleep(100);
                            ts = (DateTime.Now - begin);
                        } while (ts.TotalSeconds <= 3 && pResult.MainWindowHandle == IntPtr.Zero);
                        // If no main window appeared before the timeout, the method gives up
                        // without an error.
                        if (pResult.MainWindowHandle == IntPtr.Zero)
                        {
                            return;
                        }
                        mHwnd = pResult.MainWindowHandle;
                        // A minimized window is restored first; SetForegroundWindow alone would
                        // not un-minimize it.
                        if (IsIconic(mHwnd))
                        {
                            ShowWindow(mHwnd, SW_RESTORE);
                        }
                        SetForegroundWindow(mHwnd);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("调用本地播放器打开失败！" + ex.ToString());
                }
            });
        }
        /// <summary>
        /// Win32 user32 entry points used by OpenLocalFile to restore a launched application's
        /// window and activate it.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr handle);
        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        private static extern Boolean ShowWindow(IntPtr handle, Int32 nCmdShow);

        [DllImport("user32.dll", EntryPoint = "FindWindowEx", SetLastError = true)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("User32.dll", EntryPoint = "IsIconic")]
        private static extern Boolean IsIconic(IntPtr handle);

        /// <summary>
        /// 打开几何画板文件
        /// </summary>
        /// <param name="strIndexPath">index.html文件的路径</param>
        /// <param name="strGGBFile">几何画板文件路径</param>
        /// <param name="isDelGGBFile">是否删除几何画板文件文件</param>
        /// <param name="isShowSave">是否展示保存按钮</param>
        /// <param name="SaveGGBRes">保存几何画板</param>
        /// <param name="resId">资源ID</param>
        /// <param name="owmer"></param>
        public void OpenGGB(string strIndexPath, string strGGBFile, bool isDelGGBFile, bool isShowSave, SaveGGBRes SaveGGBRes, BookResAnalyticsData ad,
            string resId = "", Window owmer = null,
            BaseModel resource = null)
        {
            try
            {
                if (string.IsNullOrEmpty(strIndexPath) || !File.Exists(strIndexPath))
                {
                    LogHelper.Instance.Error("GGB工具文件不存在!");
                    return;
                }
                string strDir = Path.GetDirectoryName(strIndexPath);
                string fileName = Path.GetFileName(strIndexPath);
                // The new name is the current time, formatted with
                // SdkConstants.DATE_TIME_FORMATE1, followed by the original file name, e.g.
                // "<stamp>index.html".
                string destFileName = DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1) + fileName;
                UtilityHelper.CopyFile(strIndexPath, strDir, destFileName, true);
                string strNewIndexFilePath = Path.Combine(strDir, destFileName);
                // An empty result (the GGB file is missing) leaves the copied page as it was; with
                // isDelGGBFile the source file is deleted once it has been read.
                string getStr = GetBase64String(strGGBFile, isDelGGBFile);
                if (!string.IsNullOrEmpty(getStr))
                {
                    ReplaceBase64(strNewIndexFilePath, getStr);
                }

                // For a 1920x1080 primary screen with saving shown, the address ends in
                // "<stamp>index.html?show=1&sWidth=1920&sHeight=1080".
                string strAddress = string.Empty;
                if (isShowSave)
                {
                    strAddress = strNewIndexFilePath + "?show=1";
                }
                else
                {
                    strAddress = strNewIndexFilePath + "?show=0";
                }

                // These bounds come from the primary monitor, whichever monitor the owner is on.
                int iWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                int iHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                strAddress += string.Format("&sWidth={0}&sHeight={1}", iWidth, iHeight);

                GGBToolWindow window = new GGBToolWindow(strAddress, strNewIndexFilePath, resId, strGGBFile);
                window.SaveGGBResCallBack = SaveGGBRes;
                BookResProperty.SetAnalyticsData(window, ad);
                window.Closed += new EventHandler(ResWin_Closed);
                window.Owner = owmer == null ? mHostWin : owmer;
                // Invoked before ShowDialog, because ShowDialog does not return until the tool
                // window is closed.
                OpenResExMehtod?.Invoke(window, resource);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("GGB打失败！" + ex.ToString());
                CustomMessageBox.Info("GGB打开失败!", "确定", "", owmer == null ? mHostWin : owmer, WindowStartupLocation.CenterOwner);
            }
        }

        /// <summary>
        /// 获取几何画板文件内容
        /// </summary>
        /// <param name="strGGBFile"></param>
        /// <returns></returns>
        public string GetBase64String(string strGGBFile, bool delGGBFile)
        {
            if (string.IsNullOrEmpty(strGGBFile) || !File.Exists(strGGBFile))
            {
                return string.Empty;
            }

            string base64Str = string.Empty;
            using (FileStream fs = new FileStream(strGGBFile, FileMode.Open))
            {
                byte[] datFile = new byte[fs.Length];
                fs.Read(datFile, 0, datFile.Length);
                base64Str = Convert.ToBase64String(datFile);
                fs.Close();
            }

            if (delGGBFile)
            {
                UtilityHelper.DelFile(strGGBFile);
            }

            return base64Str;
        }

        /// <summary>
        /// Reads the file with the encoding that EncodingTypeHelper detects and writes it back with
        /// the same encoding. The first line containing "ggbBase64": at an index above zero (after
        /// at least one leading character) is replaced in full by "ggbBase64":"&lt;data&gt;", so
        /// anything else on that line is dropped.
        /// </summary>
        public void ReplaceBase64(string strFile, string strBase64Str)
        {
            if (!File.Exists(strFile))
            {
                return;
            }
            System.Text.Encoding fileEncode = EncodingTypeHelper.GetType(strFile);

            string[] strLines = File.ReadAllLines(strFile, fileEncode);
            for (int i = 0; i < strLines.Length; i++)
            {
                if (strLines[i].IndexOf("\"ggbBase64\":") > 0)
                {
                    string strGGBResults = "\"ggbBase64\":\"" + strBase64Str + "\"";
                    strLines[i] = strGGBResults;
                    // Only the first matching line is replaced.
                    break;
                }
            }
            // The file is rewritten even when no line matched.
            File.WriteAllLines(strFile, strLines, fileEncode);
        }

        /// <summary>
        /// 打开电子书中含有的图片，如果有多个则打开后可滚动图片
        /// </summary>
        /// <param name="lstFilePath"></param>
        /// <param name="owmer"></param>
        /// <param name="encryptorFlg">是否加密</param>
        public void OpenImageResource(List<string> lstFilePath, bool encryptorFlg, BookResAnalyticsData ad, int resType = 0, Window owmer = null, BaseModel resource = null)
        {
            try
            {
                string picKey = ad?.ResId ?? string.Empty;
                if (lstFilePath == null || lstFilePath.Count == 0 || dicPicWin.ContainsKey(picKey))
                {
                    return;
                }
                PicturePreview pic = new PicturePreview();
                pic.ResId = picKey;
                pic.Owner = owmer == null ? mHostWin : owmer;
                // When the preview closes, this callback removes its entry, so the same resource
                // can be opened again.
                pic.NotifyClosingCallBack = CloseCurPic;
                bool isLoadOk = false;
                if (resType == 7)
                {
                    pic.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    isLoadOk = pic.InitData(lstFilePath, encryptorFlg, true, false);
                }
                else if (resType == 8)
                {
                    pic.StartPoint = MouseMonitorHelper.GetMousePoint();
                    isLoadOk = pic.InitData(lstFilePath, encryptorFlg, false, false);
                }
                else
                {
                    isLoadOk = pic.InitData(lstFilePath, encryptorFlg, true, true);
                    pic.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                // On load failure the user sees a message, and the window is neither shown nor
                // registered.
                if (!isLoadOk)
                {
                    CustomMessageBox.Info("图片初始失败!", "确定", "", owmer == null ? mHostWin : owmer, WindowStartupLocation.CenterOwner);
                    return;
                }
                BookResProperty.SetAnalyticsData(pic, ad);
                pic.Closed += new EventHandler(ResWin_Closed);
                pic.Show();
                // Checked after Show, when the final position is known: a window whose top edge is
                // above the screen (negative Top) is moved down to 10.
                pic.Top = pic.Top < 0 ? 10 : pic.Top;

                // Registered only after a successful Show; OpenResExMehtod runs last.
                dicPicWin.TryAdd(picKey, pic);
                OpenResExMehtod?.Invoke(pic, resource);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("[OpenImageResource]出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// 打开图片资源
        /// </summary>
        /// <param name="h5Path"></param>
        /// <param name="filePaths"></param>
        /// <param name="owner"></param>
        /// <param name="ad"></param>
        /// <param name="resource"></param>
        public void OpenH5Resource3(string h5Path, Dictionary<string, string> filePaths, Window owner = null, BookResAnalyticsData ad = null, BaseModel resource = null)
        {
            if (filePaths == null || filePaths.Count == 0)
            {
                return;
            }

            mH5ViewPalyer = new H5ViewPalyer(h5Path, "");
            BookResProperty.SetAnalyticsData(mH5ViewPalyer, ad);
            // Reads the mH5ViewClose field when the event fires, so it hides the wait control of
            // the current overlay; the null check covers a load that finishes before the overlay
            // exists.
            mH5ViewPalyer.WhenContentLoadedHandler += (object o, EventArgs e) =>
            {
                mH5ViewClose?.HideWaitControl();
            };
            mH5ViewPalyer.Owner = owner == null ? mHostWin : owner;
            mH5ViewPalyer.ImagesFullPaths = filePaths;
            mH5ViewPalyer.ESCCloseHandler += (object sender, EventArgs e) =>
            {
                // Passes the overlay that is current when ESC is pressed.
                H5ViewClose(mH5ViewClose);
            };
            mH5ViewPalyer.Show();
            mH5ViewPalyer.Activate();
            mH5ViewPalyer.Closed += new EventHandler(ResWin_Closed);

            // The overlay's constructor flag is true when there is more than one image; its
            // TurnImage handler forwards page turns to the player.
            mH5ViewClose = new H5ViewOverlay(filePaths.Count > 1);
            BookResProperty.SetAnalyticsData(mH5ViewClose, ad);
            mH5ViewClose.Owner = this.mH5ViewPalyer;
            mH5ViewClose.ExcuteMethodOnClosed = () =>
            {
                H5ViewClose(mH5ViewClose);
            };
            mH5ViewClose.TurnImageEventArgsHandler += TurnImage;
            mH5ViewClose.Show();
            OpenResExMehtod?.Invoke(mH5ViewClose, resource);
        }
        /// <summary>
        /// The parameter hides the field of the same name, so the field is cleared through this.
        /// Focus goes back to the host when it is visible, otherwise to the reader singleton.
        /// </summary>
        private void H5ViewClose(H5ViewOverlay mH5ViewClose)
        {
            try
            {
                if (mH5ViewClose != null)
                {
                    // The callback is cleared before closing, in case the overlay runs
                    // ExcuteMethodOnClosed as it closes and would call back into this method.
                    mH5ViewClose.ExcuteMethodOnClosed = null;
                    mH5ViewClose.Close();
                    this.mH5ViewClose = null;
                }
                if (mH5ViewPalyer != null)
                {
                    mH5ViewPalyer.Close();
                    mH5ViewPalyer = null;
                }
                if (mHostWin != null && mHostWin.Visibility == Visibility.Visible)
                {
                    mHostWin.Activate();
                }
                else
                {
                    BaseBookReader.Instance.Activate();
                }
               
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("关闭H5播放器失败。" + ex);
            }
        }

        /// <summary>
        /// 图片窗口关闭时移除记录
        /// </summary>
        /// <param name="id">资源ID</param>
        private void CloseCurPic(string id)
        {
            PicturePreview pic = null;
            dicPicWin.TryRemove(id, out pic);
        }

        /// <summary>
        /// 打开H5播放器
        /// </summary>
        /// <param name="filePath">H5实体文件路径（zip类型）</param>
        /// <param name="caption">H5标题</param>
        /// <param name="owmer">H5的父窗口</param>
        /// <param name="dataDir">H5解压包的路径</param>
        /// <param name="delFiles">h5附加文件（人音js文件）</param>
        /// <param name="resource"></param>
        public void OpenH5Resource(string filePath, string caption, string dataDir, BookResAnalyticsData ad, Dictionary<string, List<string>> delFiles = null,
            Window owmer = null,
            BaseModel resource = null)
        {
            if (delFiles == null && !File.Exists(filePath))
            {
                return;
            }

            mH5ViewPalyer = new H5ViewPalyer(filePath, caption);

            BookResProperty.SetAnalyticsData(mH5ViewPalyer, ad);
            mH5ViewPalyer.WhenContentLoadedHandler += ContentLoaded;
            mH5ViewPalyer.Owner = owmer == null ? mHostWin : owmer;
            mH5ViewPalyer.DataFolderPath = dataDir;
            mH5ViewPalyer.CharactersFilePath = delFiles;
            mH5ViewPalyer.ESCCloseHandler += escClosePlayer;
            mH5ViewPalyer.Show();

            mH5ViewPalyer.Activate();
            mH5ViewPalyer.Closed += new EventHandler(ResWin_Closed);

            mH5ViewClose = new H5ViewOverlay();
            mH5ViewClose.IsH5Resource = true;
            mH5ViewClose.Owner = this.mH5ViewPalyer;
            mH5ViewClose.ExcuteMethodOnClosed += mH5ViewClose_H5ViewClose;
            mH5ViewClose.Show();
            OpenResExMehtod?.Invoke(mH5ViewClose, resource);
        }

        /// <summary>
        /// 打开H5播放器
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isAudio"></param>
        /// <param name="owmer"></param>
        /// <param name="dicTurnPage"></param>
        /// <param name="changePage"></param>
        /// <param name="isH5Res">是否为H5格式课件</param>
        public void OpenH5Resource(string filePath, bool isAudio = false, Window owmer = null, SortedDictionary<int, int> dicTurnPage = null,
            TurnPage changePage = null, bool isH5Res = false, BaseModel resource = null)
        {
            mH5ViewPalyer = new H5ViewPalyer(filePath, "", isAudio);
            mH5ViewPalyer.WhenContentLoadedHandler += ContentLoaded;
            mH5ViewPalyer.Owner = owmer == null ? mHostWin : owmer;
            mH5ViewPalyer.ESCCloseHandler += escClosePlayer;
            mH5ViewPalyer.Show();

            if (isAudio)
            {
                mH5ViewPalyer.TurnPageIndex = dicTurnPage;
                mH5ViewPalyer.TurnPageCallBack = changePage;

                // The state is forced to Normal before the size is set, so Width and Height take
                // effect.
                mH5ViewPalyer.WindowState = WindowState.Normal;
                mH5ViewPalyer.Height = 55;
                mH5ViewPalyer.Width = 680;

                var parentWin = owmer == null ? mHostWin : owmer;

                // For a maximized parent, the origin of the monitor's bounds replaces the parent's
                // Left/Top in the same formula.
                if (parentWin.WindowState == WindowState.Maximized)
                {
                    Screen s = Screen.FromHandle(new WindowInteropHelper(parentWin).Handle);
                    mH5ViewPalyer.Left = s.Bounds.X + (parentWin.ActualWidth / 2) - (mH5ViewPalyer.Width / 2);
                    mH5ViewPalyer.Top = s.Bounds.Y + parentWin.ActualHeight - 70 - mH5ViewPalyer.Height;
                }
                else
                {
                    mH5ViewPalyer.Left = parentWin.Left + (parentWin.ActualWidth / 2) - (mH5ViewPalyer.Width / 2);
                    mH5ViewPalyer.Top = parentWin.Top + parentWin.ActualHeight - 70 - mH5ViewPalyer.Height;
                }
            }
            mH5ViewPalyer.Activate();
            mH5ViewPalyer.Closed += new EventHandler(ResWin_Closed);

            mH5ViewClose = new H5ViewOverlay();
            mH5ViewClose.IsH5Resource = isH5Res;
            mH5ViewClose.Owner = this.mH5ViewPalyer;
            mH5ViewClose.ExcuteMethodOnClosed += mH5ViewClose_H5ViewClose;
            mH5ViewClose.Show();
            OpenResExMehtod?.Invoke(mH5ViewClose, resource);
        }

        /// <summary>
        /// 打开H5课件
        /// </summary>
        /// <param name="h5Path"></param>
        /// <param name="filePaths"></param>
        /// <param name="owmer"></param>
        /// <param name="resource"></param>
        public void OpenH5Resource(string h5Path, Dictionary<string, string> filePaths, Window owmer = null, BaseModel resource = null)
        {
            if (filePaths == null || filePaths.Count == 0)
            {
                return;
            }

            mH5ViewPalyer = new H5ViewPalyer(h5Path, "");
            mH5ViewPalyer.WhenContentLoadedHandler += ContentLoaded;
            mH5ViewPalyer.Owner = owmer == null ? mHostWin : owmer;
            mH5ViewPalyer.ImagesFullPaths = filePaths;
            mH5ViewPalyer.ESCCloseHandler += escClosePlayer;
            mH5ViewPalyer.Show();
            mH5ViewPalyer.Activate();
            mH5ViewPalyer.Closed += new EventHandler(ResWin_Closed);

            mH5ViewClose = new H5ViewOverlay(filePaths.Count > 1);
            mH5ViewClose.Owner = this.mH5ViewPalyer;
            mH5ViewClose.ExcuteMethodOnClosed += mH5ViewClose_H5ViewClose;
            mH5ViewClose.TurnImageEventArgsHandler += TurnImage;
            mH5ViewClose.Show();
            OpenResExMehtod?.Invoke(mH5ViewClose, resource);
        }

        /// <summary>
        /// Forwards the overlay's page-turn direction to the player; a turn that arrives after the
        /// player is gone is ignored.
        /// </summary>
        private void TurnImage(object sender, TurnImageEventArgs e)
        {
            if (mH5ViewPalyer == null)
            {
                return;
            }
            mH5ViewPalyer.TurnImage(e.TurnLeft);
        }
        /// <summary>
        /// Shared load handler: once the player's content has loaded, the current overlay hides its
        /// wait control.
        /// </summary>
        private void ContentLoaded(object o, EventArgs e)
        {
            mH5ViewClose?.HideWaitControl();
        }

        /// <summary>
        /// 打开在线H5播放器
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="caption"></param>
        public void OpenOnlineH5Resource(string filePath, string caption, BaseModel resource = null)
        {
            mH5ViewPalyer = new H5ViewPalyer(filePath, caption);
            BookResProperty.SetAnalyticsData(mH5ViewPalyer, null);
            mH5ViewPalyer.ESCCloseHandler += escClosePlayer;
            mH5ViewPalyer.WhenContentLoadedHandler += ContentLoaded;
            mH5ViewPalyer.Owner = mHostWin;
            mH5ViewPalyer.DataFolderPath = String.Empty;
            mH5ViewPalyer.CharactersFilePath = null;
            mH5ViewPalyer.Show();
            mH5ViewPalyer.Activate();
            mH5ViewPalyer.Closed += new EventHandler(ResWin_Closed);

            mH5ViewClose = new H5ViewOverlay();
            mH5ViewClose.Owner = this.mH5ViewPalyer;
            mH5ViewClose.ExcuteMethodOnClosed += mH5ViewClose_H5ViewClose;
            mH5ViewClose.Show();
            OpenResExMehtod?.Invoke(mH5ViewClose, resource);
        }
        private void escClosePlayer(object sender, EventArgs e)
        {
            this.mH5ViewClose_H5ViewClose();
        }
        /// <summary>
        /// Unsubscribes before closing the overlay, so this handler does not run again for the same
        /// overlay. It then closes the player and returns focus to the host, or to the reader
        /// singleton when the host is not visible. An exception is logged and stops the remaining
        /// steps.
        /// </summary>
        private void mH5ViewClose_H5ViewClose()
        {
            try
            {
                mH5ViewClose.ExcuteMethodOnClosed -= mH5ViewClose_H5ViewClose;
                mH5ViewClose.Close();
                mH5ViewClose = null;
                if (mH5ViewPalyer != null)
                {
                    mH5ViewPalyer.Close();
                    mH5ViewPalyer = null;
                }
                if (mHostWin != null && mHostWin.Visibility == Visibility.Visible)
                {
                    mHostWin.Activate();
                }
                else
                {
                    BaseBookReader.Instance.Activate();
                }

               

            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("关闭H5播放器失败。" + ex);
            }
        }

        /// <summary>
        /// 打开视频资源
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="caption"></param>
        /// <param name="owmer"></param>
        public void OpenVideoResource(string filePath, string caption, string dataDir, BookResAnalyticsData ad, Window owmer = null, BaseModel resource = null)
        {
            mVideoPlayer = new VideoPlayer(filePath, caption);
            BookResProperty.SetAnalyticsData(mVideoPlayer, ad);
            mVideoPlayer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mVideoPlayer.Owner = owmer == null ? mHostWin : owmer;
            mVideoPlayer.Closed += new EventHandler(ResWin_Closed);
            mVideoPlayer.Show();
            mVideoPlayer.Activate();
            OpenResExMehtod?.Invoke(mVideoPlayer, resource);
        }

        /// <summary>
        /// When visible, the player is centered horizontally on its parent, 60 px above the
        /// parent's bottom, with its own Width and Height, and kept topmost. Example: parent Left
        /// 100 and ActualWidth 1200 with a 400-wide player gives Left = 100 + 600 - 200 = 500.
        /// </summary>
        public void OpenAudioResource(string filePath, string caption, string dataDir, SortedDictionary<int, int> dicTurnPage, bool bVisible,
            TurnPage changePage, BookResAnalyticsData ad, Window owmer = null, BaseModel resource = null)
        {
            mAudioPlayer = new AudioPlayer(filePath, caption, dicTurnPage);
            BookResProperty.SetAnalyticsData(mAudioPlayer, ad);
            mAudioPlayer.TurnPageCallBack = changePage;
            mAudioPlayer.DataFolderPath = dataDir;
            mAudioPlayer.Closed += new EventHandler(ResWin_Closed);
            if (bVisible)
            {
                var parentWin = owmer == null ? mHostWin : owmer;
                if (parentWin.WindowState == WindowState.Maximized)
                {
                    Screen s = Screen.FromHandle(new WindowInteropHelper(parentWin).Handle);
                    mAudioPlayer.Left = s.Bounds.X + (parentWin.ActualWidth / 2) - (mAudioPlayer.Width / 2);
                    mAudioPlayer.Top = s.Bounds.Y + parentWin.ActualHeight - 60 - mAudioPlayer.Height;
                }
                else
                {
                    mAudioPlayer.Left = parentWin.Left + (parentWin.ActualWidth / 2) - (mAudioPlayer.Width / 2);
                    mAudioPlayer.Top = parentWin.Top + parentWin.ActualHeight - 60 - mAudioPlayer.Height;
                }
                mAudioPlayer.Owner = parentWin;
                mAudioPlayer.Activate();
                mAudioPlayer.Topmost = true;
                mAudioPlayer.Show();
            }
            else
            {
                // When not visible, the player is shrunk to 1x1 at (-10,-10), then shown and
                // hidden, so the window is created once while nothing stays on screen.
                mAudioPlayer.Width = 1;
                mAudioPlayer.Height = 1;
                mAudioPlayer.Left = -10;
                mAudioPlayer.Top = -10;
                mAudioPlayer.Show();
                mAudioPlayer.Hide();
            }
            OpenResExMehtod?.Invoke(mAudioPlayer, resource);
        }

        #region 资源预览

        /// <summary>
        /// 资源在线预览
        /// </summary>
        /// <param name="strUrl">不含域名的路径</param>
        public void OpenOnlineRes(string strUrl, string strParamter1, FrameworkElement refElement, Window owmer = null)
        {
            //解析相关参数
            Tuple<string, double, string, bool> tupParamter = AnalysisParamter(strParamter1);
            //普元资源
            if (string.Compare(tupParamter.Item3, "py") == 0 && this.OpenPyUserResByIdCallBack != null)
            {
                this.OpenPyUserResByIdCallBack?.Invoke(tupParamter.Item1);
                return;
            }
            //打开大我小我练唱工具
            if (this.OpenToolProjectCallBack != null)
            {
                if (string.Compare(tupParamter.Item3, "py") == 0)
                {
                    this.OpenToolProjectCallBack?.Invoke(100, owmer ?? this.mHostWin, tupParamter.Item1, tupParamter.Item4);
                    return;
                }
                if (string.Compare(tupParamter.Item3, "txh", true) == 0)
                {
                    this.OpenToolProjectCallBack?.Invoke(101, owmer ?? this.mHostWin, tupParamter.Item1, tupParamter.Item4);
                    return;
                }
            }
            // logUri never contains the token, so the tracking events do not carry it. Example:
            // "id=12&format=doc" gives "<server>/<strUrl>?id=12&format=doc&<TOKEN_KEY>=<token>"
            // when a token exists.
            string uri = Path.Combine(ConfigHelper.WebServerUrl, strUrl);
            string logUri = uri + "?" + strParamter1;
            if (CommonParamter.Instance.IsTokenExist)
            {
                uri = uri + "?" + strParamter1 + "&" + SdkConstants.TOKEN_KEY + "=" + CommonParamter.Instance.AccToken.Token;
            }
            else
            {
                uri = uri + "?" + strParamter1;
            }
            if (this.mResPreviewWebBrowser != null)
            {
                try
                {
                    // A failure while disposing the embedded browser is ignored, so the old window
                    // is still closed.
                    mResPreviewWebBrowser.CefBrowser.Dispose();
                }
                catch
                {

                }
                mResPreviewWebBrowser.Close();
                mResPreviewWebBrowser = null;
            }
            //德育资源打开播放
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200057",
                Passive = tupParamter.Item1,
                FromPos = mClassPath + ".OpenOnlineRes",
                Params = "预览的Url:" + logUri
            });
            mResPreviewWebBrowser = new WebResPreviewWin(uri);
            mResPreviewWebBrowser.Closed += MResPreviewWebBrowser_Closed;
            // The owner and size are set between BeginInit and EndInit. Because ShowDialog is
            // modal, the second tracking event is sent only after the preview closes.
            mResPreviewWebBrowser.BeginInit();
            mResPreviewWebBrowser.Owner = owmer == null ? mHostWin : owmer;
            // Item2 is the height chosen from the format: 900 for doc/docx, 600 otherwise.
            ResizeWinNotOutOfScreen(mResPreviewWebBrowser, refElement, tupParamter.Item2);
            mResPreviewWebBrowser.cefBrowser.Refresh();
            mResPreviewWebBrowser.EndInit();
            mResPreviewWebBrowser.ShowDialog();
            //德育资源打开播放
            TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200058",
                Passive = tupParamter.Item1,
                FromPos = mClassPath + ".OpenOnlineRes",
                Params = "预览的Url:" + logUri
            });
        }

        /// <summary>
        /// 解析参数
        /// </summary>
        /// <param name="paramter"></param>
        /// <returns></returns>
        private Tuple<string, double, string, bool> AnalysisParamter(string paramter)
        {
            string[] arrParamter = paramter?.Split('&');
            if (arrParamter == null || arrParamter.Length == 0)
            {
                return Tuple.Create(string.Empty, 0.0, string.Empty, false);
            }
            string strId = string.Empty;
            string strExtension = string.Empty;
            bool bFinalResult = false;
            double dHeigth = 0d;
            foreach (var tmpParas in arrParamter)
            {
                string[] Key_Value = tmpParas?.Split('=');
                // Parts without '=' are skipped; text after a second '=' in a part is ignored,
                // since only index 1 is read.
                if (Key_Value != null && Key_Value.Length >= 2)
                {
                    if ("id".Equals(Key_Value[0]?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        strId = Key_Value[1]?.Trim();
                        continue;
                    }
                    if ("format".Equals(Key_Value[0]?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        strExtension = Key_Value[1]?.Trim();
                        continue;
                    }
                    if ("res_type".Equals(Key_Value[0]?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        // The res_type value must match RJ_CLOUD_RES_TYPE exactly, including case.
                        if (Key_Value[1]?.Trim() == SdkConstants.RJ_CLOUD_RES_TYPE)
                        {
                            bFinalResult = true;
                        }
                        continue;
                    }
                }
            }
            strExtension = strExtension.ToLower();
            if (string.Compare(strExtension, "doc", ignoreCase: true) == 0 || string.Compare(strExtension, "docx", ignoreCase: true) == 0)
            {
                dHeigth = 900d;
            }
            else
            {
                dHeigth = 600d;
            }
            return Tuple.Create(strId, dHeigth, strExtension, bFinalResult);
        }

        /// <summary>
        /// Clearing the field keeps the next OpenOnlineRes from closing a window that is already
        /// closed.
        /// </summary>
        private void MResPreviewWebBrowser_Closed(object sender, EventArgs e)
        {
            mResPreviewWebBrowser = null;
        }

        /// <summary>
        /// 播放器的窗体 在显示的时候 不会查处备课机的区域
        /// </summary>
        /// <param name="win"></param>
        /// <param name="winHeight">窗体的高度,如果给定值，就使用该值，否则使用refElement的值</param>
        private void ResizeWinNotOutOfScreen(Window win, FrameworkElement refElement, double winHeight = 0d)
        {
            if (win == null)
            {
                return;
            }
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.Overseas)
            {//海外教育的代码只有在选择预习课才会弹出教学专家的相关窗体，因此备课机讨论的场景一般不会出现
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                return;
            }
            FrameworkElement element = refElement;
            var transform = VisualHelper.GetTransformFromDevice(element);
            Point currPosition = element.PointToScreen(new Point(0, 0));
            currPosition = transform.Transform(currPosition);
            // Only the Y of this point is used, i.e. the element's top edge.
            Point currTopRightPoint = new Point(currPosition.X + element.ActualWidth, currPosition.Y);
            if (winHeight > 0 && winHeight < element.ActualHeight - 20)
            {
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Height = winHeight;
            }
            else
            {
                win.WindowStartupLocation = WindowStartupLocation.Manual;
                win.Height = element.ActualHeight - 20;
                win.Left = currPosition.X + element.ActualWidth / 2 - win.Width / 2;
                win.Top = currTopRightPoint.Y + 5;
            }
            // Width is 700, or the host width minus 12 when the host is narrower than 700: a
            // 650-wide host gives 638.
            win.Width = (this.mHostWin.ActualWidth < 700) ? this.mHostWin.ActualWidth - 12 : 700;
        }
        /// <summary>
        /// 普通课件解密或者获取文件的路径
        /// </summary>
        /// <param name="relativeResPath"></param>
        /// <param name="srcDir"></param>
        /// <param name="destDir"></param>
        /// <returns></returns>
        public string DecryptNormalRes(string relativeResPath, string srcDir, string destDir)
        {
            string extension = Path.GetExtension(relativeResPath);
            string destRes = Path.Combine(destDir, relativeResPath);
            string srcRes = Path.Combine(srcDir, relativeResPath);
            if (FileFormat.lstFormateImage.Contains(extension.ToLower()))
            {
                return srcRes;
            }
            if (File.Exists(srcRes))
            {
                mEncryptorHelper.FileDecrypt(srcRes, destRes);
            }
            return destRes;
        }

        /// <summary>
        /// 解密图片目录
        /// </summary>
        /// <param name="relativeResPath"></param>
        /// <param name="srcDir"></param>
        /// <param name="destDir"></param>
        /// <returns></returns>
        public string DecryptGalleryRes(string relativeResPath, string srcDir, string destDir)
        {
            string fileName = Path.GetFileNameWithoutExtension(relativeResPath);
            int iIndex = fileName.IndexOf(SdkConstants.FILE_NAME_SPLITE);
            if (iIndex > 0)
            {
                fileName = fileName.Substring(0, iIndex);
            }
            string destPath = Path.Combine(destDir, fileName);
            if (!Directory.Exists(destPath) && File.Exists(Path.Combine(srcDir, relativeResPath)))
            {
                mZipHelper.UnZipFile(Path.Combine(srcDir, relativeResPath), destDir);
            }
            return destPath;
        }

        /// <summary>
        /// 解密html资源
        /// </summary>
        /// <param name="relativeResPath"></param>
        /// <param name="srcDir"></param>
        /// <param name="destDir"></param>
        /// <param name="decryptFlg">是否需要解密，默认为true（需要解密）</param>
        /// <returns></returns>
        public string DecryptH5Res(string relativeResPath, string srcDir, string destDir, bool decryptFlg = true, string newH5Dir = "")
        {
            string h5Dir = Path.GetDirectoryName(relativeResPath);
            int iIndex = h5Dir.IndexOf(SdkConstants.FILE_NAME_SPLITE);
            if (iIndex > 0)
            {
                h5Dir = h5Dir.Substring(0, iIndex);
            }
            string file = Path.GetFileName(relativeResPath);
            string convertPath = PathHelper.GetConvertPath(relativeResPath);
            string source = Path.Combine(srcDir, convertPath);
            if (!File.Exists(source))
            {
                return String.Empty;
            }
            // Without a given folder, a new GUID in "N" format (32 hex digits, no hyphens) gives
            // each call its own folder.
            newH5Dir = string.IsNullOrEmpty(newH5Dir) ? Guid.NewGuid().ToString("N") : newH5Dir;
            string html = Path.Combine(destDir, newH5Dir, file);
            if (decryptFlg)
            {
                //使用解密流去进行解压缩目录
                using (FileDecryptedStream fs = new FileDecryptedStream(File.OpenRead(source)))
                {
                    // The pattern matches entry paths that start with an optional separator, then
                    // h5Dir, then one separator; it is passed with the prefix newH5Dir + "/".
                    // Example: "abc/index.html" gives the pattern ^[\\/]?abc[\\/]{1}.
                    DotZipHelper.Decompression(fs, destDir,
                        "^[\\\\/]?" + h5Dir + "[\\\\/]{1}",
                        newH5Dir + "/");
                }
            }
            else
            {
                //直接解压缩目录
                using (FileStream fs = File.OpenRead(source))
                {
                    DotZipHelper.Decompression(fs, destDir,
                        "^[\\\\/]?" + h5Dir + "[\\\\/]{1}",
                        newH5Dir + "/");
                }
            }
            return html;
        }

        /// <summary>
        /// 解密PPT、doc课件资源
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="srcDir"></param>
        /// <param name="destDir"></param>
        /// <returns></returns>
        public string DecryptOfficeRes(string fileName, string srcDir, string destDir)
        {
            string fileNameTemp = Path.GetFileNameWithoutExtension(fileName);
            string indexPath = Path.Combine(destDir, fileNameTemp, "index.json");
            string source = Path.Combine(srcDir, fileName);
            if (!File.Exists(source))
            {
                return String.Empty;
            }
            using (FileDecryptedStream fs = new FileDecryptedStream(File.OpenRead(source)))
            {
                DotZipHelper.Decompression(fs, destDir, false, null, "");
            }

            return indexPath;
        }

        /// <summary>
        /// 打开本地pdf资源文件
        /// </summary>
        /// <param name="path">pdf文件的路径（绝对路径，包含文件名及扩展名）</param>
        /// <param name="onwer"></param>
        public void OpenPDF(string path, Window onwer = null, BaseModel resource = null)
        {
            if (onwer == null)
            {
                onwer = mHostWin;
            }
            pdfViewer = new lanvoto.reader.View.PDFViewer() { Owner = onwer };
            pdfViewer.PDFPath = path;
            pdfViewer.InitReaderSdk();
            pdfViewer.Width = mHostWin.ActualWidth;
            pdfViewer.Height = mHostWin.ActualHeight;
            pdfViewer.Closed += PdfViewer_Closed;
            pdfViewer.WindowState = WindowState.Maximized;
            pdfViewer.Show();
            OpenResExMehtod?.Invoke(pdfViewer, resource);
        }

        /// <summary>
        /// Deletes the local PDF once the viewer closes, unless the path starts with "http". Errors
        /// are swallowed, and CloseExMehtod always runs.
        /// </summary>
        private void PdfViewer_Closed(object sender, EventArgs e)
        {
            try
            {
                if (pdfViewer == null)
                {
                    return;
                }
                if (pdfViewer.PDFPath.StartsWith("http"))
                {
                    return;
                }
                File.Delete(pdfViewer.PDFPath);
            }
            catch
            {

            }
            finally
            {
                CloseExMehtod?.Invoke();
            }
        }
        /// <summary>
        /// 打开word\ppt\excel\pdf文件
        /// </summary>
        /// <param name="indexUrl"></param>
        /// <param name="pageNum"></param>
        /// <param name="resid"></param>
        /// <param name="strExtension"></param>
        /// <param name="owner"></param>
        public void OpenOfficeRes(string indexUrl, int pageNum, string resid, string strExtension, BookResAnalyticsData ad, Window owner = null, BaseModel resource = null)
        {
            string lowerExtension = strExtension.ToLower();
            switch (lowerExtension)
            {
                case ".doc":
                case ".docx":
                    this.officeResId = resid;
                    this.OpenWordRes(indexUrl, pageNum, resid, ad, owner, resource);
                    break;
                case ".ppt":
                case ".pptx":
                    this.officeResId = resid;
                    this.OpenpptRes(indexUrl, pageNum, resid, ad, owner, resource);
                    break;
                case ".xls":
                case ".xlsx":
                    this.officeResId = resid;
                    this.OpenExcelRes(indexUrl, resid, ad, owner, resource);
                    break;
                case ".pdf":
                    this.officeResId = resid;
                    this.OpenPdfRes(indexUrl, pageNum, resid, ad, owner, resource);
                    break;
            }
        }

        private void ClearOfficeFile()
        {
        }
        /// <summary>
        /// 打开word资源文件
        /// </summary>
        /// <param name="indexUrl"></param>
        /// <param name="resid"></param>
        /// <param name="ad"></param>
        /// <param name="owner"></param>
        /// <param name="resource"></param>
        public void OpenWordRes(string indexUrl, int pageNum, string resid, BookResAnalyticsData ad, Window owner = null, BaseModel resource = null)
        {
            var winPlayers = System.Windows.Application.Current.Windows.OfType<WordPlayerWindow>();
            foreach (var window in winPlayers)
            {
                var info = window.GetResInfoData();
                if (info != null && info.ResId == resid)
                {
                    window.WindowState = WindowState.Maximized;
                    window.Show();
                    window.Activate();
                    return;
                }
            }
            WordPlayerWindow wordPlayer = new WordPlayerWindow(indexUrl, pageNum);
            BookResProperty.SetAnalyticsData(wordPlayer, ad);
            wordPlayer.SetResInfoData(new PlayerResDataModel()
            {
                ResId = resid
            });
            wordPlayer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wordPlayer.Owner = owner == null ? mHostWin : owner;
            wordPlayer.Closed += new EventHandler(this.ResWin_Closed);
            wordPlayer.Show();
            wordPlayer.Activate();
            OpenResExMehtod?.Invoke(wordPlayer, resource);
        }

        /// <summary>
        /// 打开ppt资源文件
        /// </summary>
        /// <param name="indexUrl"></param>
        /// <param name="resid"></param>
        /// <param name="ad"></param>
        /// <param name="owner"></param>
        /// <param name="resource"></param>
        public void OpenpptRes(string indexUrl, int pageNum, string resid, BookResAnalyticsData ad, Window owner = null, BaseModel resource = null)
        {
            var winPlayers = System.Windows.Application.Current.Windows.OfType<PPTPlayerWindow>();
            foreach (var window in winPlayers)
            {
                var info = window.GetResInfoData();
                if (info != null && info.ResId == resid)
                {
                    window.WindowState = WindowState.Maximized;
                    window.Show();
                    window.Activate();
                    return;
                }
            }
            PPTPlayerWindow wordPlayer = new PPTPlayerWindow(indexUrl, pageNum, string.Empty);
            BookResProperty.SetAnalyticsData(wordPlayer, ad);
            wordPlayer.SetResInfoData(new PlayerResDataModel()
            {
                ResId = resid
            });
            wordPlayer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wordPlayer.Owner = owner == null ? mHostWin : owner;
            wordPlayer.Closed += new EventHandler(this.ResWin_Closed);
            wordPlayer.Show();
            wordPlayer.Activate();
            OpenResExMehtod?.Invoke(wordPlayer, resource);
        }

        /// <summary>
        /// 打开excel资源文件
        /// </summary>
        /// <param name="indexUrl"></param>
        /// <param name="resid"></param>
        /// <param name="ad"></param>
        /// <param name="owner"></param>
        /// <param name="resource"></param>
        public void OpenExcelRes(string indexUrl, string resid, BookResAnalyticsData ad, Window owner = null, BaseModel resource = null)
        {
            var winPlayers = System.Windows.Application.Current.Windows.OfType<ExcelPlayerWindow>();
            foreach (var window in winPlayers)
            {
                var info = window.GetResInfoData();
                if (info != null && info.ResId == resid)
                {
                    window.WindowState = WindowState.Maximized;
                    window.Show();
                    window.Activate();
                    return;
                }
            }
            ExcelPlayerWindow wordPlayer = new ExcelPlayerWindow(indexUrl);
            BookResProperty.SetAnalyticsData(wordPlayer, ad);
            wordPlayer.SetResInfoData(new PlayerResDataModel()
            {
                ResId = resid
            });
            wordPlayer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wordPlayer.Owner = owner == null ? mHostWin : owner;
            wordPlayer.Closed += new EventHandler(this.ResWin_Closed);
            wordPlayer.Show();
            wordPlayer.Activate();
            OpenResExMehtod?.Invoke(wordPlayer, resource);
        }

        /// <summary>
        /// 打开Pdf资源文件
        /// </summary>
        /// <param name="indexUrl"></param>
        /// <param name="pageNum"></param>
        /// <param name="resid"></param>
        /// <param name="ad"></param>
        /// <param name="owner"></param>
        /// <param name="resource"></param>
        public void OpenPdfRes(string indexUrl, int pageNum, string resid, BookResAnalyticsData ad, Window owner = null, BaseModel resource = null)
        {
            var winPlayers = System.Windows.Application.Current.Windows.OfType<PdfPlayerWindow>();
            foreach (var window in winPlayers)
            {
                var info = window.GetResInfoData();
                if (info != null && info.ResId == resid)
                {
                    window.WindowState = WindowState.Maximized;
                    window.Show();
                    window.Activate();
                    return;
                }
            }
            PdfPlayerWindow wordPlayer = new PdfPlayerWindow(indexUrl, pageNum);
            BookResProperty.SetAnalyticsData(wordPlayer, ad);
            wordPlayer.SetResInfoData(new PlayerResDataModel()
            {
                ResId = resid
            });
            wordPlayer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wordPlayer.Owner = owner == null ? mHostWin : owner;
            wordPlayer.Closed += new EventHandler(this.ResWin_Closed);
            wordPlayer.Show();
            wordPlayer.Activate();
            OpenResExMehtod?.Invoke(wordPlayer, resource);
        }

        /// <summary>
        /// office窗口关闭响应事件，主要为清空临时文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ResWin_Closed(object sender, EventArgs e)
        {
            try
            {
                var win = sender as Window;
                if (win != null)
                {
                    win.Closed -= ResWin_Closed;
                }
                BaseBookReader.Instance.Focus();
                VisualHelper.CorrectMouseCapture(BaseBookReader.Instance);
                var localData = BookResProperty.GetAnalyticsData(win);
                if (localData == null)
                {
                    return;
                }

                string actionId = string.Empty;
                if (localData.IsEmbeddedRes)
                {//嵌入式资源
                    actionId = "jx200306";
                }
                else
                {
                    actionId = "jx200308";
                }
                TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = actionId,
                    Passive = localData.ResId,
                    FromPos = mClassPath + ".ResWin_Closed",
                    Params = "教材id:" + localData.BookId
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("资源窗体关闭失败！" + ex.ToString());
            }
            finally
            {
                this.CloseExMehtod?.Invoke();
                ClearOfficeFile();
            }
        }

        /// <summary>
        /// 是否为支持的文件格式
        /// </summary>
        /// <param name="fileFormat"></param>
        /// <returns></returns>
        public static bool IsSupportFormat(string fileFormat)
        {
            bool isSupport = false;
            if (string.IsNullOrEmpty(fileFormat))
            {
                return isSupport;
            }
            var lstFormat = new List<string>() { "doc", "docx", "pdf", "ppt", "pptx", "xls", "xlsx", "mp3", "mp4", "jpeg", "jpg", "png" };
            foreach (var format in lstFormat)
            {
                if (fileFormat.ToLower().Contains(format.ToLower()))
                {
                    isSupport = true;
                    break;
                }
            }
            return isSupport;
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Releases only the host window reference; the tracked players are closed through
        /// CloseResWindow, not here.
        /// </summary>
        public void Dispose()
        {
            mHostWin = null;
        }
        #endregion

        #region MyRegion
        /// <summary>
        /// Helpers used by DecryptNormalRes for file decryption and by DecryptGalleryRes for
        /// unzipping.
        /// </summary>
        private SELMELIO.Utilities.EncryptorHelper mEncryptorHelper = new SELMELIO.Utilities.EncryptorHelper();
        private SELMELIO.Utilities.ZipHelper mZipHelper = new SELMELIO.Utilities.ZipHelper();
        /// <summary>
        /// Current H5 player; each H5 open method replaces it, and the close handlers and
        /// CloseResWindow set it back to null.
        /// </summary>
        public H5ViewPalyer mH5ViewPalyer;
        /// <summary>
        /// Overlay owned by the current H5 player; it is created after the player and closed before
        /// it.
        /// </summary>
        private H5ViewOverlay mH5ViewClose;
        private VideoPlayer mVideoPlayer;
        private AudioPlayer mAudioPlayer;
        private Process mOtherProcess;
        private string officeResId = string.Empty;
        WebResPreviewWin mResPreviewWebBrowser = null;//资源在线预览播放器
        private Window mHostWin;
        /// <summary>
        /// 课件图片窗口对象模型，主要为控制课件内图片窗口的显示和关闭
        /// </summary>
        ConcurrentDictionary<string, PicturePreview> dicPicWin = new ConcurrentDictionary<string, PicturePreview>();
        /// <summary>
        /// Path prefix used as the FromPos value of the tracking events sent from this class.
        /// </summary>
        private static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath(new string[] { "lantevan", "sdk", "reader", "TextbookUtils", "BookResHelper" });
        /// <summary>
        /// The viewer opened by OpenPDF; CloseResWindow closes it and sets it to null.
        /// </summary>
        private PDFViewer pdfViewer;
        #endregion


    }
}
