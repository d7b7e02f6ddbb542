/*
 * Hosts an embedded CEF browser inside a WPF window and plays an H5 page from a URL or local file
 * path. Control messages from other processes arrive as WM_COPYDATA strings through the shared
 * WndProcHelper hook. Each string is split into a function name and parameters and dispatched to
 * page turning, closing the resource window, refocusing or opening a character card. When a load
 * ends, the registered callbacks fire and the window is activated and maximized. On closing, the
 * page is paused and the window unsubscribes from the hook. On closed, the browser is disposed
 * after a delay, and that disposal starts deletion of the window's local content files.
 */
using SELMELIO.Logs;
using SELMELIO.ZaldeNix;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.WinAPI;
using lanvoto.utility;
using lanvoto.utility.Common;
using lanvoto.utility.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Xilium.CefGlue.WindowsForms;
using SELMELIO.Windows;
using lanvoto.reader.View.Textbook;

namespace lanvoto.reader.View {
    /// <summary>
    /// H5ViewPalyer.xaml 的交互逻辑
    /// </summary>
    public partial class H5ViewPalyer : SDKBaseWindow {
        /// <summary>
        /// Raised on the UI thread with null sender and arguments when Escape is pressed inside the
        /// browser.
        /// </summary>
        public EventHandler ESCCloseHandler;
        /// <summary>
        /// Separates the function name from the parameter block in a WM_COPYDATA string.
        /// </summary>
        private const string mSepFunc = "??<*>()??";
        /// <summary>
        /// Separates the individual parameters inside the parameter block.
        /// </summary>
        private const string mSepParam = "&&<*>&&";
        /// <summary>
        /// Keys are matched against the numeric TurnPage parameter, and values are the page indexes
        /// handed to TurnPageCallBack. Being sorted, the dictionary iterates keys in ascending
        /// order, so a parameter of 0 always selects the smallest key.
        /// </summary>
        public SortedDictionary<int, int> TurnPageIndex { get; set; }
        public TurnPage TurnPageCallBack { get; set; }
        public H5ViewOverlay H5OverlayWin { get; set; }
        public Action<H5ViewOverlay> LoadedHandlerCallback { get; set; }
        /// <summary>
        /// When true, a finished load leaves the window state alone instead of maximizing it.
        /// </summary>
        private bool isAudioPlay=false;
        /// <summary>
        /// Raised for both a finished load and a load error, so listeners continue even when the
        /// page fails.
        /// </summary>
        public EventHandler WhenContentLoadedHandler;
        internal CefWebBrowser cefBrowser;
        /// <summary>
        /// Set on the first browser Disposed event so that the file cleanup task is scheduled at
        /// most once.
        /// </summary>
        private bool isDel;

        public H5ViewPalyer(string strUrl, string strTitle,bool isAudioPlay=false)
        {
            this.InitializeComponent();
            try
            {
                cefBrowser = new CefWebBrowser();
                host1.Child = cefBrowser;
                this.isAudioPlay = isAudioPlay;
                // WndProcHelper.Instance is shared by every window, so the handler is removed
                // before it is added to keep a single subscription per instance. ClosingMethod
                // removes it again.
                WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;
                WndProcHelper.Instance.OnMessageReceived += Instance_OnMessageReceived;
                // Must run after cefBrowser is created, because it assigns the browser's
                // MapTouchToMouse delegate.
                HoookTouchToMouse(strUrl);
                this.cefBrowser.LoadEnd-= CefBrowser_LoadEnd;
                this.cefBrowser.LoadError-= CefBrowser_LoadError;
                this.cefBrowser.LoadEnd+= CefBrowser_LoadEnd;
                this.cefBrowser.LoadError+= CefBrowser_LoadError;
                this.ExcuteMethodOnClosed += new Action(ClosedMethod);
                this.ExcuteMethodOnClosing += new Action(ClosingMethod);
                // OnBeforeBrowse later overwrites this field, and CefBrowser_Disposed reads it to
                // decide which local files to delete.
                this.mStarturl = strUrl;
                this.cefBrowser.IsAllowBrowerBackForworad = true;
                this.cefBrowser.StartUrl = this.mStarturl;
                this.mTitle = strTitle;
                this.cefBrowser.OnBeforeBrowseCallBack = new OnBeforeBrowseHandle(this.OnBeforeBrowse);
                this.cefBrowser.Disposed -= new EventHandler(this.CefBrowser_Disposed);
                this.cefBrowser.Disposed += new EventHandler(this.CefBrowser_Disposed);
                this.cefBrowser.CefKeyboardHandler -= cefBrowserKeyboardHandler;
                this.cefBrowser.CefKeyboardHandler += cefBrowserKeyboardHandler;
                // Deferred to Loaded priority so that activation and browser focus happen after
                // layout. The native browser may not exist yet, hence the null-conditional calls
                // and the swallowed exception.
                base.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    try
                    {
                        this.Activate();
                        this.cefBrowser.Browser?.GetHost()?.SetFocus(true);
                    }
                    catch
                    {

                    }
                }));
            }
            catch (Exception ex) {

            }
        }

        private void cefBrowserKeyboardHandler(object sender, CefKeyboradEvent e)
        {
            // 27 is the Windows virtual-key code for Escape. Invoke marshals the close request
            // synchronously to the UI thread, because CEF key events need not arrive on it.
            if (e.CefKeyEvent.WindowsKeyCode == 27)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.ESCCloseHandler?.Invoke(null, null);
                }));
            }
        }

        private void Instance_OnMessageReceived(object sender, SELMELIO.Utilities.WinMessageArgs e)
        {
            System.Windows.Interop.MSG msg = e.Message;
            // Only WM_COPYDATA is handled: its LParam points to a COPYDATASTRUCT whose lpData
            // carries the command string.
            if (msg.message == WmConstants.WM_COPYDATA)
            {
                WinApi.CopyDataStruct dataStruct = (WinApi.CopyDataStruct)Marshal.PtrToStructure(e.Message.LParam, typeof(WinApi.CopyDataStruct));
                string msgStr = dataStruct.lpData;
                SwitchMessages(msgStr);
            }
        }
        /// <summary>
        /// Expects "Func" + mSepFunc + "p1" + mSepParam + "p2". For example, "TurnPage" + mSepFunc
        /// + "12" yields func "TurnPage" and paras ["12"], while a bare "PlayCompleted" leaves
        /// paras null.
        /// </summary>
        private void SwitchMessages(string msg)
        {
            string[] strlistFunc = new string[1] { mSepFunc };
            string[] strlistParam = new string[1] { mSepParam };
            string[] msgArr = msg.Split(strlistFunc, StringSplitOptions.None);
            var func = msgArr[0];
            string[] paras = null;
            if (msgArr.Length > 1)
            {
                paras = msgArr[1].Split(strlistParam, StringSplitOptions.None);
            }
            switch (func) {
                case "TurnPage":
                    int time = 0;
                    Console.WriteLine("turnpage:" + time);
                    // If parsing fails, TryParse sets time to 0, which selects the previous-page
                    // behaviour.
                    int.TryParse(paras[0], out time);
                    if (TurnPageIndex.Count > 0 && this.TurnPageCallBack != null) {
                        foreach (KeyValuePair<int, int> kv in TurnPageIndex)
                        {
                            int key = kv.Key;
                            int nPageIndex = kv.Value;
                            // Only the first matching entry is used, because of the break. With
                            // TurnPageIndex {5:3, 12:8}, time 12 calls back with 8. Time 0 takes
                            // key 5, whose value 3 is decremented to 2 inside the queued delegate.
                            if (time == 0 || time == key)
                            {
                                base.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                                {
                                    if (time == 0)
                                    {
                                        nPageIndex--;
                                    }
                                    TurnPageCallBack.Invoke(nPageIndex);
                                }), null);
                                break;
                            }
                        }
                    }
                    break;
                case "PlayCompleted":
                    // Tells the book reader's resource helper to close the resource window,
                    // passing true.
                    BaseBookReader.Instance.mBookResHelper.CloseResWindow(true);
                    break;
                case "ReActiveWindow":
                        // Runs asynchronously and only while the browser is created, enabled and
                        // has a native instance. It then focuses the WPF window, the CEF host and
                        // the page's own window object in turn.
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (this.cefBrowser != null
                            && this.cefBrowser.Created
                            && this.cefBrowser.Enabled
                            && this.cefBrowser.Browser != null)
                            {
                                this.Activate();
                                this.Focus();
                                this.cefBrowser.Browser?.GetHost()?.SetFocus(true);
                                this.cefBrowser.ExecuteJavaScript("javascript:window.focus();", "");
                                Console.WriteLine("ReActiveWindow setfoucs");
                            }
                        }));
                    break;
                case "OpenCharacter":
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        if (this.ChineseCarSelf) {
                            // Uses the whole text after mSepFunc as the XML path, without
                            // splitting on mSepParam.
                            var xmlPath = msgArr[1];
                            var startUrl = System.IO.Path.Combine(LantevanPathHelper.GetAppToolPath(SdkConstants.CHINESE_CARD_APP_ID), "card.html");
                            // The XML path goes in the URL fragment after mode=1, for example
                            // "<toolpath>\card.html?mode=1#a.xml".
                            startUrl = string.Format("{0}?mode=1#{1}", startUrl, xmlPath);
                            this.cefBrowser.NavigateTo(startUrl);
                        }
                    }));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Position in ImagesFullPaths key order, wrapping at both ends.
        /// </summary>
        private int imageTurnIndex = 0;
        /// <summary>
        /// With three images, going left from index 0 wraps to 2 and going right from 2 wraps to 0.
        /// The selected key path is Base64-encoded so the JavaScript string literal contains only
        /// Base64 characters, whatever quotes or backslashes the path holds.
        /// </summary>
        public void TurnImage(bool isLeft = false) {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                string path = "";
                if (isLeft)
                {
                    imageTurnIndex--;
                    if (imageTurnIndex < 0)
                    {
                        imageTurnIndex = ImagesFullPaths.Count - 1;
                    }
                }
                else
                {
                    imageTurnIndex++;
                    if (imageTurnIndex > ImagesFullPaths.Count - 1)
                    {
                        imageTurnIndex = 0;
                    }
                }
                path = ImagesFullPaths.Keys.ToList()[imageTurnIndex];
                cefBrowser.ExecuteJavaScript($"showimg('{EncodeBase64UTF8(path)}');", this.cefBrowser.Address);
            }));
        }

        /// <summary>
        /// Returns the UTF-8 bytes of the input as Base64, or the raw input if the conversion
        /// throws.
        /// </summary>
        private static string EncodeBase64UTF8(string data)
        {
            string decode = "";
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            try
            {
                decode = Convert.ToBase64String(bytes);
            }
            catch
            {
                decode = data;
            }
            return decode;
        }

        public string DataFolderPath { get; set; }
        /// <summary>
        /// When non-null, disposal deletes these listed files instead of the start URL's folder.
        /// </summary>
        public Dictionary<string, List<string>> CharactersFilePath { get; set; }
        /// <summary>
        /// Only the keys are used, as image paths sent to the page by TurnImage.
        /// </summary>
        public Dictionary<string, string> ImagesFullPaths { get; set; }
        /// <summary>
        /// Gates the OpenCharacter command; when false, the message is ignored.
        /// </summary>
        public bool ChineseCarSelf { get; set; }

        #region 内部私有函数



        /// <summary>
        /// 转换鼠标事件是否生效
        /// </summary>
        /// <param name="strUrl"></param>
        private void HoookTouchToMouse(string strUrl)
        {
            try
            {
                strUrl = strUrl ?? string.Empty;
                bool touchToMouseFlg = false;
                // The flag is computed once, from the start URL. It becomes true only for a plain
                // local path whose folder contains both story.html and story.swf, and URLs with an
                // http, https or file scheme never set it.
                if (!strUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                    !strUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
                    !strUrl.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
                {
                    string pepstorypath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strUrl), "story.html");
                    string swfpath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strUrl), "story.swf");
                    if (File.Exists(pepstorypath) && System.IO.File.Exists(swfpath))
                    {
                        touchToMouseFlg = true;
                    }
                }
                // Called per URL: returns true for any URL ending in story.html or
                // story_html5.html, and for every URL once the start-path flag is set.
                this.cefBrowser.MapTouchToMouse = new MapTouchToMouse((string url) =>
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        if (url.EndsWith("story.html", StringComparison.OrdinalIgnoreCase) ||
                        url.EndsWith("story_html5.html", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                    if (touchToMouseFlg)
                    {
                        return true;
                    }
                    return false;
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("H5播放器触摸转换鼠标事件失败。" + ex);
            }
        }
        #endregion

        /// <summary>
        /// Fires the same callbacks as LoadEnd but runs on the thread that raised the event,
        /// without marshalling to the dispatcher.
        /// </summary>
        private void CefBrowser_LoadError(object sender, Xilium.CefGlue.WindowsForms.LoadErrorEventArgs e)
        {
            try {
                WhenContentLoadedHandler?.Invoke(this,null);

                LoadedHandlerCallback?.Invoke(this.H5OverlayWin);
            }
            catch(Exception ex) {
                LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        /// 浏览器页面加载结束【H5阅读器专用】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CefBrowser_LoadEnd(object sender, Xilium.CefGlue.WindowsForms.LoadEndEventArgs e)
        {
            try {
                // Marshalled synchronously to the UI thread. The callbacks run first, then the
                // window is activated and, unless audio-only, maximized, which also triggers
                // Window_StateChanged and InitSize.
                base.Dispatcher.Invoke(new Action(delegate()
                {
                    WhenContentLoadedHandler?.Invoke(this, null);

                    LoadedHandlerCallback?.Invoke(this.H5OverlayWin);

                    this.Activate();
                    if (!this.isAudioPlay) {
                        base.WindowState = WindowState.Maximized;
                    }
                    
                    if (this.cefBrowser != null
                    && this.cefBrowser.Created
                    && this.cefBrowser.Enabled
                    && this.cefBrowser.Browser != null)
                    {
                        // Lets the CEF host know its window changed size or position after
                        // maximizing, then returns keyboard focus to the browser.
                        this.cefBrowser.Browser.GetHost().NotifyMoveOrResizeStarted();
                        this.cefBrowser.Browser?.GetHost()?.SetFocus(true);
                        Console.WriteLine("setfoucs");
                    }
                }), null);
            }
            catch (Exception ex) {
                LogHelper.Instance.Error(ex);
            }
        }
        #region   重启浏览器

        internal void ReActiveBroswer() {

        }
        #endregion

        #region  删除文件

        private void CefBrowser_Disposed(object sender, EventArgs e)
        {
            if (this.isDel)
            {
                return;
            }
            this.isDel = true;
            // Runs on a background task after a 50 ms wait, so the Disposed handler returns
            // immediately.
            SELMELIO.Threading.TaskEx.Run(new Action(() =>
            {
                try
                {
                    //等待进程加载完成
                    Thread.Sleep(50);
                    // Without a character file list, the folder of the current mStarturl is
                    // emptied and removed, unless the URL uses a file, http or https scheme. After
                    // navigation, this is the folder of the last browsed URL, not the original
                    // one.
                    if (this.CharactersFilePath == null)
                    {
                        //删除图片
                        if (this.mStarturl.StartsWith("file:///", StringComparison.OrdinalIgnoreCase) ||
                            this.mStarturl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                            this.mStarturl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                        string strDir = System.IO.Path.GetDirectoryName(this.mStarturl);
                        if (System.IO.Directory.Exists(strDir))
                        {
                            UtilityHelper.DelDirFiles(strDir);
                            System.IO.Directory.Delete(strDir);
                        }
                    }
                    else
                    {
                        // One try block wraps the whole loop, so the first failing delete stops
                        // the remaining ones and is logged.
                        foreach (var item in this.CharactersFilePath)
                        {
                            foreach (var filepath in item.Value)
                            {
                                System.IO.File.Delete(filepath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex.ToString());
                }
            }));
        }
        #endregion

        /// <summary>
        /// Records every URL being browsed as the current start URL. It returns true only when the
        /// URL contains calvenix.html, and that value goes back to the browser's before-browse
        /// callback.
        /// </summary>
        private bool OnBeforeBrowse(string strUrl)
        {
            if (this.mStarturl != strUrl)
            {
                this.mStarturl = strUrl;
            }
            if (strUrl.Contains("calvenix.html"))   //富媒体h5阅读器
            {
                return true;
            }
            return false;
        }
        #region 窗口事件

        /// <summary>
        /// Any state change, including minimizing, resizes the window to the virtual screen.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            InitSize();
        }

       

        /// <summary>
        /// Covers the bounding rectangle of all monitors, for example 3840x1080 for two
        /// side-by-side 1920x1080 screens. Left and Top are set to 0 even if the virtual screen
        /// origin is elsewhere.
        /// </summary>
        private void InitSize()
        {
            var rect = System.Windows.Forms.SystemInformation.VirtualScreen;
            base.Width = rect.Width;
            base.Height = rect.Height;
            base.Left = 0;
            base.Top = 0;
        }
        #endregion

        public void NavigateTo(string url = "") {
            cefBrowser.NavigateTo(url);
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            ClosedMethod();
        }
        /// <summary>
        /// Static, so closing and closed scheduling is serialized across all player windows. The
        /// lock does not cover the delayed dispose itself.
        /// </summary>
        static object locker=new object();
        /// <summary>
        /// Waits 500 ms on a background task, then disposes the browser on the UI thread. That
        /// disposal raises CefBrowser_Disposed and its file cleanup.
        /// </summary>
        private void ClosedMethod() {
            lock (locker) {
                SELMELIO.Threading.TaskEx.Run(new Action(() => {
                    Thread.Sleep(500);
                    base.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            if (this.cefBrowser == null)
                            {
                                return;
                            }
                            this.cefBrowser?.Dispose();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Instance.Error(ex.ToString());
                        }
                    }));

                }));

            }
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ClosingMethod();
        }
        /// <summary>
        /// Pauses playback through a page function, hides the window, and detaches from the shared
        /// message hook so later WM_COPYDATA messages no longer reach this window.
        /// </summary>
        private void ClosingMethod() {
            lock (locker) {
                try
                {
                    this.cefBrowser.ExecuteJavaScript("javascript:lantevanPause();", this.cefBrowser.Address);
                    this.Hide();
                    //控制总线停止//控制总线停止
                    WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;
                    if (win7Helper != null)
                    {
                        //winadmi2.window增点缩放的动画
                        win7Helper.SetEnableWPFTabletSupportOrNo(false);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Created in Window_SourceInitialized, so it stays null if the window closes before its
        /// native source exists.
        /// </summary>
        private Win7Helper win7Helper;
        private string mStarturl;
        /// <summary>
        /// Tablet support is enabled once the window handle exists and is disabled again in
        /// ClosingMethod.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            win7Helper = new Win7Helper(this);
            //winadmi2.window增点缩放的动画
            win7Helper.SetEnableWPFTabletSupportOrNo(true);
        }

        private string mTitle = string.Empty;
        /// <summary>
        /// Close raises Window_Closing and then Window_Closed, which run the pause and dispose
        /// sequence.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
