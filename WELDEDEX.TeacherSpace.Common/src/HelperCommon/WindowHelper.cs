/*
 * Extension helpers for showing WPF modal dialogs and for running work on the UI thread.
 * ShowDialog with onlyDisableOwner hooks the dialog's Loaded event so that, once it is shown,
 * other loaded application windows except the owner are re-enabled through the Win32 EnableWindow
 * call. ShowDialogWithOwner picks an owner from the foreground window via GetTopWindow and falls
 * back to the main window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Win32;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public static class WindowHelper
    {
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        private static extern int EnableWindow(IntPtr handle, bool enable);
        /// <summary>
        /// 支持只禁用 owner 窗口
        /// </summary>
        /// <param name="window"></param>
        /// <param name="onlyDisableOwner"></param>
        /// <returns></returns>
        public static bool? ShowDialog(this Window window, bool onlyDisableOwner)
        {
            if (null != window.Owner && onlyDisableOwner)
            {
                // Must be attached before ShowDialog, because that call blocks until the dialog
                // closes.
                window.Loaded += Window_Loaded;
            }
            return window.ShowDialog();
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Window wnd = sender as Window;
            foreach (Window window in Application.Current.Windows)
            {
                // The owner is skipped, so it stays disabled while the dialog is open.
                if (window == wnd.Owner) continue;
                if (null != window && window.IsLoaded)
                {
                    // The cast assumes that the window's presentation source is an HwndSource.
                    HwndSource source = (HwndSource)PresentationSource.FromVisual(window);
                    if (source != null) EnableWindow((source).Handle, true);
                }
            }
        }

        /// <summary>
        /// 要设置父窗口为最顶层窗口
        /// </summary>
        /// <param name="win"></param>
        /// <param name="force">强制设置owner为最顶层窗口</param>
        /// <returns></returns>
        public static bool? ShowDialogWithOwner(this Window win, bool force = true)
        {
            try
            {
                // Any exception thrown while choosing the owner is swallowed so the dialog still
                // opens; the force branch below covers an owner that is still missing.
                if (win.Owner == null)
                    win.Owner = GetTopWindow();

                win.ShowInTaskbar = false;        // 初始化为 false
            }
            catch (Exception)
            {
            }

            if (force && win.Owner == null)          //仍无 Owner 时强制将 Owner 设置为主窗口
                win.Owner = Application.Current.MainWindow;

            return win.ShowDialog();
        }

        public static Window GetTopWindow()
        {
            int hwnd = User32.GetForegroundWindow();
            // A non-positive handle means there is no foreground window.
            if (hwnd <= 0)
                return null;

            Window Topmost_Window = null;
            // FromHwnd gives null when the foreground window is not a WPF source in this process,
            // for example another application, so null is returned then.
            HwndSource hWndSource = HwndSource.FromHwnd(new IntPtr(hwnd));
            if (hWndSource != null)
            {
                Topmost_Window = hWndSource.RootVisual as Window;
            }

            return Topmost_Window;
        }


        public static void CallActionInUIAsync(Action action)
        {
            // This queues the action without waiting for it to run; with no current Application it
            // is dropped.
            Application.Current?.Dispatcher.InvokeAsync(action);
        }
    }
}
