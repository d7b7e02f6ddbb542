/*
 * Attaches a message hook to a WPF window, but only when JXPOSVersion reports Windows 7. The hook
 * writes each message's parameters to the debug log and returns zero, leaving the message
 * unhandled.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Interop;
using SELMELIO.Logs;
using SELMELIO.OsInfo;
using SELMELIO.Windows;
using SELMELIO.WmTouchDevice;
using PropertyKey = SELMELIO.OsInfo.PropertyKey;

namespace lanvoto.utility.Common
{
    public class Win7Helper
    {
        private Window window;

        public Win7Helper(Window window)
        {
            this.window = window;
        }

        public void SetEnableWPFTabletSupportOrNo(bool isEnableed = true)
        {
            try
            {
                if (window == null)
                {
                    return;
                }

                // The version is queried only when it has not been read yet.
                if (JXPOSVersion.HasGetVersion == false)
                {
                    JXPOSVersion.GetVersionFromProperty();
                }
                if (JXPOSVersion.IsWin7 == false)
                {
                    return;
                }

                // Passing false attaches nothing, and it does not remove a hook added by an
                // earlier call.
                if (isEnableed)
                {
                    // Handle is IntPtr.Zero until the window's HWND exists. In that case FromHwnd
                    // yields no source, and the exception is caught and logged below.
                    IntPtr windowHwnd = new WindowInteropHelper(this.window).Handle;
                    HwndSource source = HwndSource.FromHwnd(windowHwnd);
                    source.AddHook(Hook);
                }
            }
            catch (Exception err)
            {
                Logger.Error("Win7处理书写模式出错" + err.ToString() + err.StackTrace);
            }
        }

        IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            char kk = '\n';
            // Six newline characters separate each message's block in the log.
            Logger.Debug(new string(kk, 6));
            Logger.Debug("   hwnd:" + hwnd);
            Logger.Debug("   msg" + msg);
            Logger.Debug("   wParam" + wParam);
            Logger.Debug("   lParam" + lParam);
            Logger.Debug("   handled" + handled);

            // Returning zero with handled left false lets WPF keep processing every message as
            // usual.
            return IntPtr.Zero;
        }
    }
}
