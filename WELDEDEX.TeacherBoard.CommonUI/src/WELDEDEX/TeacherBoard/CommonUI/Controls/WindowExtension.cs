using System;
using System.Runtime.InteropServices;
using System.Windows;
using WELDEDEX.TeacherBoard.CommonUI.Views;

namespace WELDEDEX.TeacherBoard.CommonUI.Controls
{
    public static class WindowExtension
    {
        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        private static extern int DwmIsCompositionEnabledNative(out bool enabled);

        /// <summary>
        /// 桌面窗口合成（Aero）是否开启；取不到时按未开启处理
        /// </summary>
        public static bool DwmIsCompositionEnabled()
        {
            try
            {
                return DwmIsCompositionEnabledNative(out bool enabled) == 0 && enabled;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 在全屏遮罩上模态显示窗口，窗口关闭后遮罩随之关闭
        /// </summary>
        public static bool? ShowDialogWithMatte(this Window window)
        {
            MatteWindow matte = new MatteWindow { WindowState = WindowState.Maximized, Topmost = true };
            matte.Show();
            window.Owner = matte;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                matte.Close();
            }
        }
    }
}
