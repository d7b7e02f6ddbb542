/*
 * Hosts the GGB tool web page in a CEF browser and acts on commands that arrive as WM_COPYDATA
 * messages through the shared WndProcHelper singleton. Window_Loaded wires the event handlers and
 * subscribes to the singleton. Each message string is split into a function name and parameters,
 * and the work is queued onto the window's Dispatcher. SaveGGB hands the Base64 payload to
 * SaveGGBResCallBack and keeps the resource id and path it returns, so later saves target the same
 * resource. Closing unsubscribes, deletes mDelFilePath and turns tablet support off again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using lanvoto.utility.View;
using SELMELIO.Logs;
using SELMELIO.WinAPI;
using System.Runtime.InteropServices;
using SELMELIO.Utilities;
using lanvoto.utility;
using SELMELIO.Windows;
using lanvoto.utility.Common;
using SELMELIO.ZaldeNix;

namespace lanvoto.reader.View
{
    /// <summary>
    /// GGBToolWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GGBToolWindow : SDKBaseWindow
    {
        /// <summary>
        /// 接收回调函数执行后发送消息
        /// funName+"??<*>()??"+funParams+"&&<*>&&"功能函数+参数，参数之间用&&<*>&&隔开
        /// 1.SaveGGB：funParam[0]H5资源打包当成zip包的基于Base64编码的字符串 ?? &&&<*>&&&???
        /// 2.GGBResCancel 点击了取消
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Separates the function name from the parameter block: "SaveGGB??&lt;*&gt;()??abc" splits
        /// into "SaveGGB" and "abc".
        /// </summary>
        private const string mSepFunc = "??<*>()??";
        /// <summary>
        /// Separates parameters inside the block: "a&amp;&amp;&lt;*&gt;&amp;&amp;b" splits into "a"
        /// and "b".
        /// </summary>
        private const string mSepParam = "&&<*>&&";

        public Xilium.CefGlue.WindowsForms.CefWebBrowser CefBrowser
        {
            get
            {
                return cefBrowser;
            }
        }

        /// <summary>
        /// Path deleted by the Closing handler, whatever the outcome of any save.
        /// </summary>
        private string mDelFilePath;
        /// <summary>
        /// When either this or mSaveFilePath is empty, GGBSave asks the user for a title; after a
        /// successful save both take the callback's returned values, so later saves skip the
        /// prompt.
        /// </summary>
        private string mResId;
        private string mSaveFilePath;

        public GGBToolWindow(string strUrl, string strDelFilePath, string resId, string saveFilePath)
        {
            InitializeComponent();
            cefBrowser.StartUrl = strUrl;
            mDelFilePath = strDelFilePath;
            mResId = resId;
            mSaveFilePath = saveFilePath;

            //窗口显示后，置顶一次，激活窗口
            this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                try
                {
                    this.Activate();
                    // Browser and GetHost are null-conditioned because the CEF browser may not
                    // exist yet when this runs at Loaded priority; any exception is swallowed so
                    // activation problems never surface.
                    cefBrowser.Browser?.GetHost()?.SetFocus(true);
                }
                catch
                {
                }
            }));


        }

        public SaveGGBRes SaveGGBResCallBack { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing is attached here rather than in the constructor, so the cleanup in
                // GGBToolWindow_Closing runs only for a window that has reached Loaded.
                this.Closing += GGBToolWindow_Closing;
                cefBrowser.LoadEnd += cefBrowser_LoadEnd;
                this.StateChanged += GGBToolWindow_StateChanged;
                // Called directly instead of subscribed; it creates win7Helper and enables tablet
                // support, which the Closing handler later turns off.
                GGBToolWindow_SourceInitialized(this, EventArgs.Empty);

                // Removing before adding keeps exactly one subscription on the singleton, even if
                // Loaded is raised more than once.
                WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;
                WndProcHelper.Instance.OnMessageReceived += Instance_OnMessageReceived;

            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("GGB工具初始化失败！" + ex.ToString());
            }
        }

        private void GGBToolWindow_StateChanged(object sender, EventArgs e)
        {
            RePositionCefBrowser();
        }

        private void cefBrowser_LoadEnd(object sender, Xilium.CefGlue.WindowsForms.LoadEndEventArgs e)
        {
            RePositionCefBrowser();
        }

        private void RePositionCefBrowser()
        {
            try
            {
                // The browser host is touched only once the control is created, enabled and holds
                // a browser; otherwise the call is skipped.
                if (cefBrowser != null && cefBrowser.Created && cefBrowser.Enabled && cefBrowser.Browser != null)
                {
                    // try to optimize CPU load on window moving
                    cefBrowser.Browser.GetHost().NotifyMoveOrResizeStarted();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        private void Instance_OnMessageReceived(object sender, WinMessageArgs e)
        {
            // Every message the shared helper forwards reaches this handler; all but WM_COPYDATA
            // are ignored.
            if (e.Message.Msg == WM_COPYDATA)
            {
                // LParam of WM_COPYDATA points to a COPYDATASTRUCT, and its lpData field is read
                // here as the command string.
                WinApi.CopyDataStruct mystr = (WinApi.CopyDataStruct)Marshal.PtrToStructure(e.Message.LParam, typeof(WinApi.CopyDataStruct));
                string cleartext = mystr.lpData;
                SwitchMessages(cleartext);
            }
        }


        private void SwitchMessages(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            string[] funcArr = { mSepFunc };
            string[] paramArr = { mSepParam };
            // Text before the first separator is the function name. With no separator the whole
            // message becomes the name and funcParams stays null; anything after a second function
            // separator is dropped.
            string[] msgArr = msg.Split(funcArr, StringSplitOptions.None);
            string funcStr = msgArr[0];
            string[] funcParams = null;
            if (msgArr.Length > 1)
            {
                funcParams = msgArr[1].Split(paramArr, StringSplitOptions.None);
            }
            switch (funcStr)
            {
                case "SaveGGB":
                    // The save is queued on the Dispatcher, so its dialogs and message boxes run
                    // after this message handler has returned.
                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        if (funcParams != null && funcParams.Length > 0)
                        {
                            // Only the first parameter, the Base64 payload, is used.
                            GGBSave(funcParams?[0]);
                        }
                    }), null);
                    break;
                case "GGBResCancel":
                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        // Cancel follows the close-button path, which disposes the browser before
                        // closing.
                        btnClose_Click(null, null);
                    }), null);
                    break;
                default:
                    break;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The browser is disposed before Close, so it is already gone when the Closing
                // handler runs.
                cefBrowser.Dispose();
                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("GGB关闭按钮失败！" + ex.ToString());
            }
        }

        private void GGBToolWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Unsubscribing stops the singleton from delivering messages to this closed window
                // and from keeping it referenced.
                WndProcHelper.Instance.OnMessageReceived -= Instance_OnMessageReceived;
                UtilityHelper.DelFile(mDelFilePath);
                if (win7Helper != null)
                {
                    win7Helper.SetEnableWPFTabletSupportOrNo(false);
                }
            }
            catch
            {
            }
        }

        private void btnMinimized_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        Win7Helper win7Helper;
        private void GGBToolWindow_SourceInitialized(object sender, EventArgs e)
        {
            win7Helper = new Win7Helper(this);
            win7Helper.SetEnableWPFTabletSupportOrNo(true);
        }

        /// <summary>
        /// Fails early with a message box and a log entry when the payload is empty or no callback
        /// is set. For a new resource it shows a title dialog, and cancelling it aborts the save.
        /// The callback returns (success, resource id, save path).
        /// </summary>
        private void GGBSave(string strBase64)
        {
            if (string.IsNullOrEmpty(strBase64))
            {
                CustomMessageBox.Info("GGB资源保存失败!", "确定","", this, WindowStartupLocation.CenterOwner);
                LogHelper.Instance.Error("GGB资源保存参数不正确。Base64保存字符串为空。");
                return;
            }
            if (SaveGGBResCallBack == null)
            {
                CustomMessageBox.Info("GGB资源保存失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                LogHelper.Instance.Error("保存GGB资源的回调[SaveGGBResCallBack]为Null。");
                return;
            }
            string resName = string.Empty;
            if (string.IsNullOrEmpty(mResId) || string.IsNullOrEmpty(mSaveFilePath))
            {
                TextbookCaptureTitle TtbCaptureTitle = new TextbookCaptureTitle();
                TtbCaptureTitle.Owner = this;
                bool? isOk = TtbCaptureTitle.ShowDialog();
                if (isOk == null || isOk == false)
                {
                    return;
                }
                resName = TtbCaptureTitle.TitleName;
            }
            // resName stays empty when an existing resource id and path are already known.
            var tuple = SaveGGBResCallBack(strBase64, resName, mResId, mSaveFilePath);
            if(!tuple.Item1){
                CustomMessageBox.Info("GGB资源保存失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                return;
            }
            mResId = tuple.Item2;
            mSaveFilePath = tuple.Item3;
            // On success a toast is sent over the MessageBus with the inner-book token instead of
            // showing a dialog.
            MessageBus.Default.Send(new ToastInfo { Content = "已保存,请到我的资源中查看" }, SdkConstants.MESSAGEBUS_TOKEN_INNERBOOK);
        }
    }
}
