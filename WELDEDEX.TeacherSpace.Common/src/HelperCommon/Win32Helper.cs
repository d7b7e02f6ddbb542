/*
 * Declares user32, gdi32 and kernel32 functions for window messages, device contexts and window
 * lookup, and builds three helpers on them. GetWindowHandle finds a top-level window by exact
 * title, then walks further windows with that title until one's class name matches. FindAllWindow
 * enumerates top-level windows into a map from handle to title. GetRefreshRate reads the vertical
 * refresh rate from the desktop device context. All members are static and share no state.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public class Win32Helper
    {
        #region 常量
        /// <summary>
        /// These values match the Win32 headers: WM_SYSCOMMAND is 0x0112, SC_MOVE is 0xF010, and
        /// HTCAPTION marks the title bar in hit tests.
        /// </summary>
        public const int WM_SYSCOMMAND = 274;
        public const int SC_MOVE = 61456;
        public const int HTCAPTION = 2;
        public const int WM_CLOSE = 16;
        /// <summary>
        /// ShowWindow commands, passed as cmdShow to ShowWindowAsync.
        /// </summary>
        public const int SW_HIDE = 0;
        public const int SW_NORMAL = 1;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;
        #endregion

        #region 外部方法
        // 释放捕获
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        public static extern bool ReleaseCapture();
        // 发送消息
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern bool SendMessage(System.IntPtr hwnd, int wMsg, int wParam, int lParam);
        // 获取窗体
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetWindowDC")]
        public static extern System.IntPtr GetWindowDC(System.IntPtr hwnd);
        // 释放窗体资源
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "ReleaseDC")]
        public static extern int ReleaseDC(System.IntPtr hwnd, System.IntPtr hdc);
        // 获取上一次错误
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "GetLastError")]
        public static extern int GetLastError();
        // 设置窗体的位置和大小
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "MoveWindow", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        // 根据窗口标题和类名查找句柄
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string IpClassName, string IpWindowName);
        // 显示窗口
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        // 将窗口放置于最前端激活
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        // 根据句柄获取窗口类名
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);
        // 获取桌面窗口的句柄
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetDesktopWindow")]
        public static extern IntPtr GetDesktopWindow();
        // 获取窗口工作区的DC
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "GetDC")]
        public static extern IntPtr GetDC(System.IntPtr hWnd);
        // 获取设备参数
        [System.Runtime.InteropServices.DllImport("Gdi32.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);
        // 获取窗口标题
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);
        // 获取窗口标题长度
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern int GetWindowTextLength(IntPtr hWnd);
        /// <summary>
        /// 枚举窗口用普通回调
        /// </summary>
        [System.Runtime.InteropServices.DllImport("USER32.DLL")]
        private static extern bool EnumWindows(EnumWindowsProc enumFunc, int lParam);
        /// <summary>
        /// 枚举窗口用委托回调
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);
        #endregion

        #region 获取窗口句柄
        /// <summary>
        /// 获取窗口句柄
        /// </summary>
        /// <param name="tiltle">windows标题"喜马拉雅"</param>
        /// <param name="className">类名："Chrome_WidgetWin_0"</param>
        /// <param name="fullClass">是否需要完全的名字匹配</param>
        /// <returns></returns>
        public static IntPtr GetWindowHandle(string tiltle, string className, bool fullClass = false)
        {
            IntPtr ptrWnd = IntPtr.Zero;

            string title = tiltle;

            // 获取窗口句柄
            ptrWnd = (IntPtr)Win32.User32.FindWindow(null, title);

            // With no class filter, the first window found with that exact title is returned, or
            // IntPtr.Zero if there is none.
            if (className.IsNullOrEmpty())
            {
                return ptrWnd;
            }

            // One 255-character buffer is reused, and each GetClassName call overwrites it with
            // the current window's class name.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(255);

            // The loop ends on a class match, or when the next-window lookup yields IntPtr.Zero,
            // which is then returned as not found.
            while (ptrWnd != IntPtr.Zero)
            {
                // 取出此窗体类名
                GetClassName(ptrWnd, stringBuilder, 255);

                bool checkResult = false;
                // fullClass asks for an exact match. Otherwise a substring match is used, so
                // Chrome_WidgetWin matches both Chrome_WidgetWin_0 and Chrome_WidgetWin_1.
                if (fullClass)
                {
                    checkResult = stringBuilder.ToString() == className;
                }
                else
                {
                    checkResult = stringBuilder.ToString().Contains(className);
                }

                // 判断类名是否相同
                if (checkResult)
                {
                    // 找到了返回ptrWnd
                    break;
                }
                else
                {
                    // 继续查找同标题的下一个窗口
                    ptrWnd = (IntPtr)Win32.User32.FindWindowEx(IntPtr.Zero, ptrWnd, null, title);
                }
            }

            return ptrWnd;
        }
        #endregion

        #region 查找所有窗口
        /// <summary>
        /// 查找所有窗口
        /// </summary>
        /// <returns></returns>
        public static Dictionary<IntPtr, string> FindAllWindow()
        {
            // EnumWindows runs the callback synchronously for each top-level window, so the
            // dictionary is complete when the call returns.
            Dictionary<IntPtr, string> windows = new Dictionary<IntPtr, string>();

            // The call keeps the anonymous delegate referenced for its whole length, so the
            // delegate is not collected while Windows calls it.
            EnumWindows(delegate (IntPtr hWnd, int lParam)
            {
                int len = GetWindowTextLength(hWnd);
                // Returning true keeps the enumeration going, whereas false would stop it at the
                // first untitled window.
                if (len == 0)
                {
                    //不需要获取标题为空的窗口
                    return true;
                }
                System.Text.StringBuilder builder = new System.Text.StringBuilder(len);
                // nMaxCount counts the terminating null, so len + 1 lets all len characters of the
                // title through.
                GetWindowText(hWnd, builder, len + 1);

                string value = builder.ToString();
                // Keyed by handle, so several windows with the same title all appear.
                windows[hWnd] = value;
                return true;
            }, 0);

            return windows;
        }
        #endregion

        /// <summary>
        /// 显示器刷新率
        /// </summary>
        /// <returns></returns>
        public static int GetRefreshRate()
        {
            try
            {
                // VREFRESH is the vertical refresh rate, in hertz, of the display behind the
                // desktop DC, for example 60 or 144.
                var hWnd = GetDesktopWindow();
                var hDC = GetDC(hWnd);
                try
                {
                    return GetDeviceCaps(hDC, (int)Win32.GetDeviceCaps.VREFRESH);
                }
                finally
                {
                    ReleaseDC(hWnd, hDC);
                }
            }
            catch (Exception)
            {
            }

            // Reached only when a call above throws, such as for a missing DLL or entry point, so
            // 0 means the rate could not be read.
            return 0;
        }

    }
}
