/*
 * Shows a note in a speech-bubble window that hosts a CEF browser running an HTML editor page, and
 * carries out the commands that page sends back. InitNote wires the events and creates the window
 * hidden. ShowNote copies the editor template with the note text injected, navigates to it and
 * places the bubble near a point; the window only appears when the page's LoadEnd fires while
 * isShow is set. The page talks back through WM_COPYDATA messages, which SwitchMessages splits
 * into a command name and parameters to save, delete, close, expand or track edit state. Closing
 * is cancelled and routed to HideNote, which may ask to save, then blanks the browser, hides the
 * window and deletes the per-show HTML copy.
 */
using System;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Drawing;

using SELMELIO.SelvaRa.Common;
using SELMELIO.WinAPI;
using SELMELIO.Data;
using SELMELIO.Utilities;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Windows;
using lanvoto.utility;
using lanvoto.utility.View;
using System.Threading;
using SELMELIO.ZaldeNix;
using SELMELIO.Threading;
using Xilium.CefGlue;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace lanvoto.reader.View
{
    /// <summary>
    /// NoteNormalWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NoteNormalWindow : SDKBaseWindow
    {
        #region 变量&属性

        /// <summary>
        /// Win32 message number of WM_COPYDATA; Instance_OnMessageReceived ignores every other
        /// message.
        /// </summary>
        private const int WM_COPYDATA = 74;
        /// <summary>
        /// Message layout is name, mSepFunc, then parameters joined by mSepParam, e.g.
        /// "SaveText??&lt;*&gt;()??a&amp;&amp;&lt;*&gt;&amp;&amp;b&amp;&amp;&lt;*&gt;&amp;&amp;true"
        /// gives name "SaveText" and parameters a, b, true.
        /// </summary>
        private const string mSepFunc = "??<*>()??";
        private const string mSepParam = "&&<*>&&";

        /// <summary>
        /// 笔记录音和视频文件的基路径
        /// </summary>
        private string mNoteFilePath = string.Empty;

        /// <summary>
        /// Raw text of the note file read by InitNoteContent and written into the editor page;
        /// reset to empty on every show.
        /// </summary>
        private string mInitContent = string.Empty;

        /// <summary>
        /// 笔记初期化的坐标点
        /// </summary>
        private double mStartPointX = -1;
        /// <summary>
        /// -1 marks an unset coordinate; SetBunnle then falls back to the current mouse position.
        /// </summary>
        private double mStartPointY = -1;
        /// <summary>
        /// Set by the page's "IsEdit" message; while true, HideNote asks whether to save before
        /// hiding.
        /// </summary>
        private bool isEdit = false;
        /// <summary>
        /// Records that a show was requested; cefBrowser_LoadEnd shows the window when true and
        /// hides it when false, since the about:blank navigation in HideNote also ends in LoadEnd.
        /// </summary>
        private bool isShow = false;
        /// <summary>
        /// Becomes true only once the page has loaded and the window is visible; HideNote returns
        /// at once while it is false.
        /// </summary>
        private bool isShowCompleted = false;
        /// <summary>
        /// Resource id passed to both callbacks and used for the server and local deletion.
        /// </summary>
        private string mResId = string.Empty;
        /// <summary>
        /// Path of the timestamped HTML copy built for the current show; HideNote deletes it.
        /// </summary>
        private string mCurNoteIndexPath;

        private string mEmptyNoteFilePath = AppDomain.CurrentDomain.BaseDirectory + @"edit\Empty.txt";

        /// <summary>
        /// Page number handed to DelNoteCallback after a deletion.
        /// </summary>
        private int mPageNum;

        /// <summary>
        /// 删除后的回调函数
        /// </summary>
        public DelNote DelNoteCallback { get; set; }

        /// <summary>
        /// Called with resId, note path and the first two SaveText parameters; its result picks the
        /// success or failure toast.
        /// </summary>
        public SaveNoteData SaveNoteDataCallBack { get; set; }
        /// <summary>
        /// Holds the bubble outline while the window is maximized so it can be put back on return
        /// to normal.
        /// </summary>
        private Geometry mPopData;
        private Thickness mPopThickness = new Thickness(14);
        #endregion

        #region 生命周期
        /// <summary>
        /// Only builds the XAML and tags the window type; event wiring waits for InitNote.
        /// </summary>
        public NoteNormalWindow()
        {
            InitializeComponent();

            SDKWindowType = lanvoto.utility.View.SDKWindowType.NoteNormalWindow;
        }

        /// <summary>
        /// Wires window and browser events, then shows and hides the window at zero size off-screen
        /// so its native window exists before the first ShowNote.
        /// </summary>
        public void InitNote()
        {
            // Close requests on this window end in HideNote instead of destroying the window.
            ExcuteMethodOnClosing = HideNote;

            StateChanged += NoteNormalWindow_StateChanged;
            KeyDown += NoteNormalWindow_KeyDown;

            cefBrowser.LoadEnd += cefBrowser_LoadEnd;
            cefBrowser.KeyDown += CefBrowser_KeyDown;

            // Second StateChanged handler, swapping the bubble outline on maximize and restore.
            StateChanged += NoteNormalWindow_StateChanged1;

            Width = 0;
            Height = 0;
            Left = -100;
            Top = -100;

            Show();
            Hide();
        }
        void CefBrowser_LostFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Escape inside the hosted browser control closes the note; the closing handlers turn that
        /// into HideNote.
        /// </summary>
        void CefBrowser_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The window is not shown here; it appears in cefBrowser_LoadEnd once the page loads. The
        /// query flags are inverted and direct: isReagOnly false and isEdit true give
        /// "...?isShow=1&amp;isEdit=1". The isEdit parameter only goes into the URL and does not
        /// change the isEdit field.
        /// </summary>
        public void ShowNote(string resId, string strNoteFilePath,int pageNum, bool isReagOnly, double x, double y, bool isEdit = false)
        {
            isShow = true;

            // Remove-then-add keeps exactly one subscription however many times the note is shown.
            WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;
            WndProcHelper.Instance.OnMessageReceived += Instance_OnMessageReceived;

            // Size is set before SetBunnle, which uses Width and Height to test whether the bubble
            // fits on screen.
            Width = 460;
            Height = 440;

            mNoteFilePath = strNoteFilePath;

            mCurNoteIndexPath = InitNoteContent(mNoteFilePath);
            int flg = (isReagOnly ? 0 : 1);
            int flg1 = (isEdit ? 1 : 0);
            string url = string.Format("{0}?isShow={1}&isEdit={2}", mCurNoteIndexPath, flg, flg1);

            cefBrowser.NavigateTo(url);

            mResId = resId;
            mStartPointX = x;
            mStartPointY = y;
            mPageNum = pageNum;
            // Runs after the start point is stored, because SetBunnle reads mStartPointX and
            // mStartPointY.
            SetBunnle();

            // Deferred to Loaded priority to give the browser keyboard focus; any exception is
            // swallowed.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                try
                {
                    this.Activate();
                    var host = cefBrowser.Browser?.GetHost();
                    host?.SetFocus(true);
                }
                catch
                {
                }

            }));
        }

        /// <summary>
        /// If the user chooses to save, SaveText(true) is sent to the page and the method returns
        /// without hiding. The page answers with a SaveText message whose third parameter is true,
        /// and SwitchMessages sets the flags and calls Close, reaching this method again with
        /// isEdit false.
        /// </summary>
        public void HideNote()
        {
            if (isShowCompleted == false)
            {
                return;
            }

            // Flags are cleared before the prompt, so a repeated close during the prompt returns
            // at the guard.
            isShow = false;
            this.isShowCompleted = false;
            if (isEdit)
            {
                bool bFlg = CustomMessageBox.Question("是否保存更改？", "是", "否", this, System.Windows.WindowStartupLocation.CenterOwner);
                if (bFlg)
                {
                    string code = "SaveText(true);";
                    cefBrowser.ExecuteJavaScript(code, "", 0);

                    isEdit = false;
                    return;
                }
            }

            isEdit = false;
            // Restores normal state so the next ShowNote positions a normal-sized bubble.
            WindowState = System.Windows.WindowState.Normal;

            // Stops handling page messages while hidden; ShowNote subscribes again.
            WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;

            Owner = null;
            // This navigation fires LoadEnd with isShow already false, which hides the window.
            cefBrowser.NavigateTo("about:blank");

            Width = 1;
            Height = 1;

            // Copied to a local so the background delete targets this show's file even if a new
            // ShowNote replaces the field.
            string indexPathToDelete = mCurNoteIndexPath;
            ThreadEx.Run(() =>
            {
                try
                {
                    UtilityHelper.DelFile(indexPathToDelete);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("删除笔记文件失败。" + ex);
                }


            }
            );

        }


        #region cef 记事本事件
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Remove-then-add avoids duplicate handlers if Loaded fires more than once.
                cefBrowser.CefKeyboardHandler -= CefKeyboradHandler;
                cefBrowser.CefKeyboardHandler += CefKeyboradHandler;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("笔记窗体初始化失败！" + ex.ToString());
            }

        }

        /// <summary>
        /// Escape from the CEF keyboard handler closes the note; Close is marshalled onto the
        /// window's dispatcher with Invoke.
        /// </summary>
        private void CefKeyboradHandler(object sender, Xilium.CefGlue.WindowsForms.CefKeyboradEvent e)
        {
            if (e.CefKeyEvent.WindowsKeyCode == (int)System.Windows.Forms.Keys.Escape)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    Close();
                }));
            }
        }

        /// <summary>
        /// CEF页面加载结束后触发此事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cefBrowser_LoadEnd(object sender, Xilium.CefGlue.WindowsForms.LoadEndEventArgs e)
        {
            // Fires after every navigation; isShow separates a real note load from the about:blank
            // load done in HideNote.
            Dispatcher.Invoke(new Action(() =>
            {
                if (isShow)
                {
                    this.Show();
                    this.isShowCompleted = true;
                    // Tells the browser host the window moved or resized so it lays out in the now
                    // visible window.
                    RePositionCefBrowser();
                    this.Activate();
                    var host = cefBrowser.Browser?.GetHost();
                    host?.SetFocus(true);
                }
                else
                {
                    this.Hide();
                }
            }));
        }

        private void RePositionCefBrowser()
        {
            try
            {
                // Only touches the host once the control is created, enabled and has a browser;
                // any failure is logged.
                if (cefBrowser != null && cefBrowser.Created && cefBrowser.Enabled && cefBrowser.Browser != null)
                {
                    cefBrowser.Browser.GetHost().NotifyMoveOrResizeStarted();
                    cefBrowser.Browser.GetHost().SetFocus(true);
                }
            }
            catch (Exception e)
            {
                LogHelper.Instance.Error(e);
            }
        }

        /// <summary>
        /// 接收来自笔记相关的编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Instance_OnMessageReceived(object sender, WinMessageArgs e)
        {
            if (e.Message.Msg == WM_COPYDATA)
            {
                // Reads the COPYDATASTRUCT that LParam points to; its lpData field carries the
                // command string.
                WinApi.CopyDataStruct st = (WinApi.CopyDataStruct)System.Runtime.InteropServices.Marshal.PtrToStructure(e.Message.LParam, typeof(WinApi.CopyDataStruct));
                string strmsg = st.lpData;
                SwitchMessages(strmsg);
            }
        }

        /// <summary>
        /// js +cs 统一使用 cs的方法
        /// </summary>
        /// <param name="msg"></param>
        private void SwitchMessages(string msg)
        {
            // Empty or null messages are ignored.
            if (string.IsNullOrEmpty(msg)) return;

            string[] separators = { mSepFunc };
            string[] paramSeparators = { mSepParam };

            // The name is the text before the first mSepFunc; only the second piece is split into
            // parameters, and funcParams stays null when there is no separator.
            string[] msgs = msg.Split(separators, StringSplitOptions.None);
            string func = msgs[0];
            string[] funcParams = null;
            if (msgs.Length > 1)
            {
                funcParams = msgs[1].Split(paramSeparators, StringSplitOptions.None);
            }

            switch (func)
            {
                // Needs at least three parameters: two data values for the save callback and a
                // flag saying whether to close afterwards.
                case "SaveText":
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (funcParams != null && funcParams.Length > 2)
                            {
                                bool isSaveSuccess = false;
                                if (SaveNoteDataCallBack != null)
                                {
                                    isSaveSuccess = SaveNoteDataCallBack(mResId, mNoteFilePath, funcParams[0], funcParams[1]);
                                }

                                this.isEdit = false;
                                bool bFlg = false;

                                // A flag that fails to parse counts as false, so the window stays
                                // open and shows a toast.
                                bool.TryParse(funcParams[2], out bFlg);
                                if (bFlg)
                                {
                                    // Forcing both flags lets HideNote pass its guard and hide the
                                    // window.
                                    this.isShowCompleted = true;
                                    this.isShow = true;
                                    this.Close();
                                    return;
                                }

                                string strshow = isSaveSuccess ? "保存成功" : "保存失败";
                                ToastWin.GetToaster(toastTarget, true).ShowInfo(new ToastInfo() { Content = strshow, IconType = ToastMessageIconType.correct });
                            }
                        }));
                    }
                    break;
                case "DeleteText":
                    {
                        // DelNote marshals its own UI work, so it is called directly from the
                        // message thread.
                        DelNote();
                    }
                    break;
                case "CloseText":
                    {
                        // Clearing isEdit skips the save prompt, and isShowCompleted is forced so
                        // HideNote's guard lets the close through.
                        this.isEdit = false;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.isShowCompleted = true;
                            this.Close();
                        }));

                    }
                    break;
                case "ExpandText":
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (funcParams != null && funcParams.Length > 0)
                            {
                                // The first parameter "1" maximizes; any other value restores
                                // normal size.
                                ExpandText(funcParams[0]);
                            }
                        }));


                    }
                    break;
                case "IsEdit":
                    if (funcParams != null && funcParams.Length > 0)
                    {
                        // Written directly on the receiving thread; an unparsable value sets
                        // isEdit to false.
                        bool.TryParse(funcParams[0], out isEdit);
                    }
                    break;
                case "EditText":
                    // Brings the window forward and gives the browser keyboard focus; failures are
                    // ignored.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            this.Activate();
                            var host = cefBrowser.Browser?.GetHost();
                            host?.SetFocus(true);
                        }
                        catch
                        {
                        }
                    }));
                    
                    break;
                case "OnTextClick":
                    // Same refocus as "EditText", triggered when the user clicks the text.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            this.Activate();
                            var host = cefBrowser.Browser?.GetHost();
                            host?.SetFocus(true);
                        }
                        catch
                        {
                        }
                    }));
                    break;
                default:
                    break;
            }
        }
        #endregion

        private void NoteNormalWindow_StateChanged(object sender, EventArgs e)
        {
            // A state change resizes the browser area, so the host is told to lay out again.
            RePositionCefBrowser();
        }

        private void NoteNormalWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }

        private void NoteNormalWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window instance is kept for reuse; closing only hides it through HideNote.
            e.Cancel = true;
            HideNote();
        }

        #endregion

        #region 快捷键
        /// <summary>
        /// 捕获关键词
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Escape on the WPF window also closes the note.
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("笔记窗体KeyDown事件失败。" + ex.ToString());
            }

        }

        private void NoteNormalWindow_StateChanged1(object sender, EventArgs e)
        {
            // Maximized, the bubble outline with its arrow is removed and kept in mPopData;
            // restoring puts it back.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                mPopData = bubblePath.Data;
                bubblePath.Data = null;
            }
            else
            {
                bubblePath.Data = mPopData;
            }
        }
        #endregion

        #region 触摸屏

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            // Touch handling is set up only on Windows 10 or later.
            if (SELMELIO.OsInfo.OsExtensions.IsLessThan(Environment.OSVersion, SELMELIO.OsInfo.OsVersion.Windows10)) return;

            Window OwenWindow = Window.GetWindow(this);
            if (OwenWindow != null)
            {
                #region 触摸屏处理

                // Registers the containing window's handle for touch input and hooks its message
                // loop so Hook can forward messages.
                WindowInteropHelper wih = new WindowInteropHelper(OwenWindow);
                IntPtr iptr = wih.Handle;

                SELMELIO.WmTouchDevice.MessageTouchDevice.RegisterTouchWindow(iptr);

                HwndSource source = HwndSource.FromHwnd(iptr);
                if (source != null)
                    source.AddHook(Hook);
                #endregion
            }


        }
        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Window OwenWindow = Window.GetWindow(this);
            if (OwenWindow != null)
            {
                // Forwards each window message to the touch device, which may set handled; the
                // hook itself always returns zero.
                SELMELIO.WmTouchDevice.MessageTouchDevice.WndProc(OwenWindow, msg, wParam, lParam, ref handled);
            }
            return IntPtr.Zero;
        }

        #endregion
        #region 笔记菜单

        /// <summary>
        /// 保存笔记数据到Index文件中
        /// </summary>
        /// <param name="notefilepath"></param>
        /// <returns></returns>
        private string InitNoteContent(string notefilepath)
        {

            // A missing or empty note path leaves the content empty, giving a blank note. The file
            // is read as UTF-8.
            mInitContent = string.Empty;
            if (!string.IsNullOrEmpty(notefilepath) && File.Exists(notefilepath))
            {
                using (StreamReader sr = new StreamReader(notefilepath, Encoding.UTF8))
                {
                    mInitContent = sr.ReadToEnd();
                }

            }

            // Without the editor template an empty string is returned.
            string BaseHtmlPath = LantevanPathHelper.GetNoteIndexFile();
            if (!File.Exists(BaseHtmlPath))
            {
                LogHelper.Instance.Error("笔记编辑器不存在。路径：" + BaseHtmlPath + "。");
                return string.Empty;
            }

            // Each show gets its own copy named index_ plus the formatted current time, next to
            // the template.
            string strCurIndexHtmlPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(BaseHtmlPath), "index_" + DateTime.Now.ToString(SdkConstants.DATE_TIME_FORMATE1) + ".html");
            UtilityHelper.CopyFile(BaseHtmlPath, System.IO.Path.GetDirectoryName(strCurIndexHtmlPath), System.IO.Path.GetFileName(strCurIndexHtmlPath), true);
            if (!File.Exists(strCurIndexHtmlPath))
            {
                return string.Empty;
            }

            string[] strLines = File.ReadAllLines(strCurIndexHtmlPath);
            // Only the first line containing the empty hidden section is replaced, as a whole
            // line. Content "abc" gives the section with abc between its tags. The text is
            // inserted as is, without escaping.
            for (int i = 0; i < strLines.Length; i++)
            {
                if (strLines[i].Trim().IndexOf("<section id=\"content-hidden\" style=\"display:none;\"></section>") >= 0)
                {
                    string str = "<section id=\"content-hidden\" style=\"display:none;\">" + mInitContent + "</section>";
                    strLines[i] = str;
                    break;
                }
            }
            File.WriteAllLines(strCurIndexHtmlPath, strLines);

            // The copy's path becomes the base of the URL in ShowNote.
            return strCurIndexHtmlPath;
        }

        /// <summary>
        /// 供删除笔记的调用接口
        /// </summary>
        private void DelNote()
        {
            try
            {
                bool bFlg = false;
                // The confirmation must run on the UI thread; Invoke blocks until the user
                // answers.
                Dispatcher.Invoke(new Action(() =>
                {
                    bFlg = CustomMessageBox.Question("确定删除笔记吗?", "确定", "取消", this, System.Windows.WindowStartupLocation.CenterOwner);
                }));

                // Cancelling leaves the note untouched.
                if (!bFlg)
                {
                    return;
                }

                //服务器删除数据
                ThreadEx.Run(new ThreadStart(() =>
                {
                    try
                    {
                        // The server removal runs in the background, and its failure is only
                        // logged; local deletion below does not wait for it.
                        WebRequestHelper.WebSubmitDataRequest(String.Format("resuser/remove.json?id={0}", mResId));
                    }
                    catch (Exception e)
                    {
                        LogHelper.Instance.Error("删除云端笔记失败！" + e.ToString());
                    }
                }));

                //本地删除相关的资源数据
                UserResourceDataAccess userResourceDataAccess = new UserResourceDataAccess();
                // Removes the note's local resource records by resource id.
                userResourceDataAccess.TrueDelUserResources(mResId);

                //恢复蓝底高量图
                DelNoteCallback?.Invoke(mPageNum, mResId);

                // Closing is queued on the dispatcher and ends in HideNote through the cancelled
                // close.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));

            }
            catch (Exception e)
            {
                LogHelper.Instance.Error("删除笔记失败！" + e.ToString());
            }
        }

        private void ExpandText(string strFlg)
        {
            // Only "1" maximizes; every other value, including null, restores normal state.
            if (strFlg == "1")
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                WindowState = WindowState.Normal;
            }
        }

        #endregion

        #region 事件
        private void SetBunnle()
        {
            // Uses the stored start point when both coordinates are set, otherwise the current
            // mouse position in screen pixels.
            System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;

            if (mStartPointX != -1 && mStartPointY != -1)
            {
                point = new System.Drawing.Point((int)mStartPointX, (int)mStartPointY);
            }
            // Fit tests use the primary screen's bounds only.
            System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            // Converts device pixels to WPF units so they compare with Width, Height, Left and
            // Top.
            var dpi = SELMELIO.Utilities.VisualHelper.GetTransformFromDevice(this);
            var notePoint = dpi.Transform(new System.Windows.Point(point.X, point.Y));
            var scrrenPoint = dpi.Transform(new System.Windows.Point(screen.Right, screen.Bottom));

            // If the bubble fits below the point, the arrow is drawn on top; otherwise the bubble
            // goes above the point with the arrow at the bottom. Example at identity scale on a
            // 1920x1080 screen with point (1800, 300) and size 460x440: 740 < 1080 so the arrow is
            // on top; 2205 is not < 1920 so the right-side variant gives Left 1400 and Top 300.
            if (notePoint.Y + Height < scrrenPoint.Y)//笔记最低部没有超过屏幕，设置气泡尖超上
            {
                if (notePoint.X + Width - 55 < scrrenPoint.X)//笔记右边没有超过屏幕，左边
                {
                    bubblePath.Data = Geometry.Parse(@"M54.5,0.5L65.214279,10.499995 429.99987,10.499995C435.2466,10.499998 439.49989,14.753293 439.49989,19.999995L439.49989,409.99998C439.49989,415.2466 435.2466,419.49989 429.99987,419.49989L9.9999997,419.49989C4.7532948,419.49989 0.49999964,415.2466 0.49999964,409.99998L0.49999964,19.999995C0.49999964,14.753293 4.7532948,10.499998 9.9999997,10.499995L43.785717,10.499995z");
                    // The outline's arrow tip sits about 55 units from its left edge, so shifting
                    // Left by 55 puts the tip on the point.
                    Left = notePoint.X - 55;
                    Top = notePoint.Y;
                }
                else//笔记右边超过屏幕，右边
                {
                    bubblePath.Data = Geometry.Parse(@"M392.84962,0.002000004L401.39055,11.499999 430.0001,11.499999C435.24684,11.5 439.5,15.753295 439.5,20.999999L439.5,410.50002C439.5,415.74677 435.24684,420.00001 430.0001,420.00001L10.000001,420.00001C4.7532959,420.00001 0.50000024,415.74677 0.50000024,410.50002L0.50000024,20.999999C0.50000024,15.753295 4.7532959,11.5 10.000001,11.499999L384.02517,11.499999z");
                    // Arrow near the right edge; Left is X - 400, clamped to 0.
                    Left = notePoint.X - 400 < 0 ? 0 : notePoint.X - 400;
                    Top = notePoint.Y;
                }

            }
            else
            {
                if (notePoint.X + Width - 55 < scrrenPoint.X)
                {
                    bubblePath.Data = Geometry.Parse(@"M10,0.5L429.99986,0.49999952C435.24683,0.49999952 439.5,4.7532945 439.5,10.000002L439.5,399.99998C439.5,405.24673 435.24683,409.49999 429.99986,409.49999L70.444443,409.49999 62.499998,420.50002 54.555555,409.49999 10,409.49999C4.7532952,409.49999 0.5,405.24673 0.5,399.99998L0.5,10.000002C0.5,4.7532945 4.7532952,0.49999952 10,0.5z");
                    Left = notePoint.X - 55;
                    // Places the bubble above the point with a 10 unit overlap for the bottom
                    // arrow, clamped to the screen top.
                    Top = notePoint.Y - Height + 10 < 0 ? 0 : notePoint.Y - Height + 10;
                }
                else
                {
                    bubblePath.Data = Geometry.Parse(@"M10,0.5L429.99986,0.49999952C435.24683,0.49999952 439.5,4.7532945 439.5,10.000002L439.5,399.99998C439.5,405.24673 435.24683,409.49999 429.99986,409.49999L398.39474,409.49999 390,420.50002 381.60525,409.49999 10,409.49999C4.7532952,409.49999 0.5,405.24673 0.5,399.99998L0.5,10.000002C0.5,4.7532945 4.7532952,0.49999952 10,0.5z");
                    Left = notePoint.X - 400 < 0 ? 0 : notePoint.X - 400;
                    Top = notePoint.Y - Height + 10 < 0 ? 0 : notePoint.Y - Height + 10;
                }

            }
        }
        #endregion
    }
}
