/*
 * Covers the whole virtual screen with an overlay in one of two modes fixed at construction. In
 * image mode the previous and next buttons raise TurnImageEventArgsHandler. Otherwise close
 * buttons are shown, and HideWaitControl also reveals them when loading ends. Close buttons and
 * Esc kill any on-screen keyboard this window started, then invoke ExcuteMethodOnClosed and
 * OnClosedCallBack; the window does not close itself. The on-screen keyboard is launched with
 * WOW64 file-system redirection turned off, or restored if it is already running.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using lanvoto.utility.View;
using SELMELIO.Windows;
using System.Diagnostics;
using System.Windows.Interop;
using SELMELIO.Controls;
using System.Windows.Threading;

namespace lanvoto.reader.View
{
    /// <summary>
    /// H5ViewOverlay.xaml 的交互逻辑
    /// </summary>
    public partial class H5ViewOverlay : SDKBaseWindow
    {
        public bool IsH5Resource {get;set;}
        /// <summary>
        /// Public delegate field: TurnLeft is true for the previous button and false for the next
        /// one.
        /// </summary>
        public EventHandler<TurnImageEventArgs> TurnImageEventArgsHandler;
        /// <summary>
        /// Selects the mode; in image mode HideWaitControl leaves the close buttons collapsed.
        /// </summary>
        bool isShowImage = false;
        public H5ViewOverlay(bool isShowImage = false)
        {
            this.isShowImage = isShowImage;
            InitializeComponent();
            InitSize();
            if(isShowImage)
            {
                BtnPrePage.Visibility = BtnNextPage.Visibility = Visibility.Visible;
                this.rightClose.Visibility = this.leftClose.Visibility = Visibility.Collapsed;
            }
            else
            {
                BtnPrePage.Visibility = BtnNextPage.Visibility = Visibility.Collapsed;
                this.rightClose.Visibility = this.leftClose.Visibility = Visibility.Visible;
            }
        }

        private void InitSize()
        {
            // VirtualScreen spans all monitors; two 1920x1080 screens side by side give 3840x1080,
            // and the window is sized to that from the origin (0,0).
            System.Drawing.Rectangle rect = System.Windows.Forms.SystemInformation.VirtualScreen;
            this.Width = rect.Width;
            this.Height = rect.Height;
            this.Left = 0;
            this.Top = 0;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // The full-screen size is reapplied whenever the window is restored or maximized, and
            // skipped while it is minimized.
            if (this.WindowState != System.Windows.WindowState.Minimized)
            {
                InitSize();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The keyboard is killed before the callbacks run; the window itself is not closed
            // here.
            KillVirtualKeyboard();
            if (ExcuteMethodOnClosed != null)
                ExcuteMethodOnClosed();
            if (OnClosedCallBack != null)
                OnClosedCallBack(this.Owner);
        }

        public void HideWaitControl()
        {
            // Invoke is synchronous, so callers on other threads return only after the controls
            // have been updated.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if(!isShowImage)
                {
                    if (IsH5Resource)
                    {
                        this.leftClose.Visibility = this.rightClose.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.leftClose.Visibility = this.rightClose.Visibility = Visibility.Visible;
                    }
                }
                gridWait.Visibility = Visibility.Collapsed;
            }));
        }

        private void BtnClose_Click_1(object sender, RoutedEventArgs e)
        {
            KillVirtualKeyboard();
            if (ExcuteMethodOnClosed != null)
                ExcuteMethodOnClosed();
            if (OnClosedCallBack != null)
                OnClosedCallBack(this.Owner);
        }

        private void BtnPrePage_Click(object sender, RoutedEventArgs e)
        {
            if (TurnImageEventArgsHandler != null)
                TurnImageEventArgsHandler(this, new TurnImageEventArgs(true));
        }

        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if (TurnImageEventArgsHandler != null)
                TurnImageEventArgsHandler(this, new TurnImageEventArgs(false));
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Esc takes the same path as the close button, passing null event args.
                this.btnClose_Click(sender, null);
            }

        }

        #region 虚拟键盘

        /// <summary>
        /// 屏幕键盘软件
        /// </summary>
        private string OnScreenKeyboadApplication = "osk.exe";
        /// <summary>
        /// windows 系统命令消息
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// windows 系统 恢复消息
        /// </summary>
        private const uint SC_RESTORE = 0xF130;
        /// <summary>
        /// 禁用64位软件访问系统32目录
        /// </summary>
        /// <param name="Wow64FsEnableRedir"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        /// <summary>
        /// 恢复64位软件的访问系统32目录的特权
        /// </summary>
        /// <param name="Wow64FsEnableRedir"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);


        /// <summary>
        /// 向目的窗口发送消息的函数
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Holds only a keyboard process this window started; a keyboard found already running in
        /// OpenOsk is never stored, so KillVirtualKeyboard leaves it alone.
        /// </summary>
        private Process processOSK;


        private void BtnLeftOSK_Click(object sender, RoutedEventArgs e)
        {
            OpenOsk();
        }
        private void BtnRightOSK_Click(object sender, RoutedEventArgs e)
        {
            OpenOsk();
        }
        private void OpenOsk()
        {
            try
            {
                string processName = System.IO.Path.GetFileNameWithoutExtension(OnScreenKeyboadApplication);
                // An existing keyboard is found by process name ("osk"), not by path.
                Process p = Process.GetProcesses().Where(process => process.ProcessName == processName).FirstOrDefault();
                if (p == null)
                {
                    IntPtr ptr = new IntPtr();
                    bool isSuccess = false;
                    // For a 32-bit process on 64-bit Windows, system-directory paths are
                    // redirected; turning redirection off for this thread lets osk.exe be located
                    // and started.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        isSuccess = Wow64DisableWow64FsRedirection(ref ptr);
                    }
                    try
                    {
                        Process osk = new Process();
                        osk.StartInfo.FileName = OnScreenKeyboadApplication;
                        osk.Start();
                        processOSK = osk;
                    }
                    finally
                    {
                        // Redirection is reverted in finally, and only if disabling succeeded, so
                        // it comes back on even when Start throws.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            if (isSuccess)
                                Wow64RevertWow64FsRedirection(ptr);
                        }
                    }
                }
                else
                {
                    // An already running keyboard gets SC_RESTORE sent to its main window, which
                    // brings it back instead of starting a second instance.
                    SendMessage(p.MainWindowHandle, WM_SYSCOMMAND, (IntPtr)SC_RESTORE, new IntPtr(0));
                }
            }
            catch
            {
                // Any failure, including a failed start, only asks the user to open the keyboard
                // manually.
                CustomMessageBox.Info("启动虚拟键盘失败，请手动开启!", "确定", "", this, WindowStartupLocation.CenterOwner);
            }
        }
        private void KillVirtualKeyboard()
        {
            // HasExited is checked so that Kill is called only on a keyboard that is still
            // running.
            if(processOSK != null && !processOSK.HasExited)
            {
                processOSK.Kill();
            }
        }
        #endregion

    }
    /// <summary>
    /// Carries the page-turn direction from H5ViewOverlay to TurnImageEventArgsHandler subscribers.
    /// </summary>
    public class TurnImageEventArgs : EventArgs
    {
        public bool TurnLeft { get; set; }
        public TurnImageEventArgs(bool turnleft) { TurnLeft = turnleft; }
    }
}
