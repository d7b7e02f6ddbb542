/*
 * Broadcasts window messages to all top-level windows through user32 PostMessage. The static
 * constructor registers a message id for the string "Shutdown me" once, so every process that
 * registers the same string gets the same id. The parameterless PostMessage raises
 * UserPressEscToExitHandler in-process first and then broadcasts that id. Failures are logged, not
 * thrown.
 */
using SELMELIO.Logs;
using System;
using System.Runtime.InteropServices;

namespace lanvoto.reader.Common
{
    internal static class WindowsMessageHelper
    {
        /// <summary>
        /// 播放完成并按下Esc时回调事件，该事件调用比消息广播早
        /// </summary>
        public static EventHandler UserPressEscToExitHandler;

        /// <summary>
        /// 广播
        /// </summary>
        private const int HWND_BROADCAST = 0xffff;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(int hhwnd, uint msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SendNotifyMessage(int hWnd, uint Msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);


        private static string mShutdownMsgStr = "Shutdown me";
        public static uint mShutdownMsg;

        /// <summary>
        /// RegisterWindowMessage returns 0 when it fails, and mShutdownMsg then stays 0.
        /// </summary>
        static WindowsMessageHelper()
        {
            mShutdownMsg = RegisterWindowMessage(mShutdownMsgStr);
        }

        /// <summary>
        /// 广播
        /// </summary>
        public static void PostMessage()
        {
            try
            {
                // The handler is invoked with a null sender and null args before the broadcast, so
                // in-process listeners run first.
                UserPressEscToExitHandler?.Invoke(null, null);
                PostMessage(HWND_BROADCAST, mShutdownMsg, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("发送关闭命令失败：" + ex.ToString());
            }
        }

        public static void PostMessage(uint msg)
        {
            try
            {
                // The caller supplies the message id, and no local handler is raised.
                PostMessage(HWND_BROADCAST, msg, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"发送命令失败：" + ex.ToString());
            }

        }
    }
}
