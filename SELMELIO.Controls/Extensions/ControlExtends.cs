using System;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.Windows;

namespace SELMELIO.Controls.Extensions
{
    /// <summary>从视图弹出的提示和消息框，可在任意线程调用</summary>
    public static class ControlExtends
    {
        public static void ShowToastInfo(this FrameworkElement element, ToastInfo info)
        {
            if (!element.Dispatcher.CheckAccess())
            {
                element.Dispatcher.BeginInvoke(new Action(() => ShowToastInfo(element, info)));
                return;
            }
            ToastWin.GetToaster(element, true).ShowInfo(info);
        }

        public static void ShowToastMessage(this FrameworkElement element, string message)
        {
            ShowToastInfo(element, new ToastInfo(message));
        }

        /// <summary>带确定按钮的消息框，标题显示在消息上方</summary>
        public static void TxtShowMsgBox(this FrameworkElement element, string message, string caption = null)
        {
            Button okButton;
            TxtShowMsgBox(element, message, caption, out okButton);
        }

        public static void TxtShowMsgBox(this FrameworkElement element, string message, string caption, out Button okButton)
        {
            Show(element, message, caption, "", out okButton);
        }

        /// <summary>确认框，回调参数为是否点了确定及传入的 state</summary>
        public static void TxtShowMsgBox(this FrameworkElement element, string message, string caption, Action<bool, object> callBack, object state)
        {
            Button okButton;
            bool ok = Show(element, message, caption, "取消", out okButton);
            callBack?.Invoke(ok, state);
        }

        /// <summary>询问框，点确定时返回 true</summary>
        public static bool ShowQuestionMessage(this FrameworkElement element, string message, string caption, out Button okButton)
        {
            return Show(element, message, caption, "取消", out okButton);
        }

        private static bool Show(FrameworkElement element, string message, string caption, string cancelText, out Button okButton)
        {
            Button button = null;
            bool result = MessageWindow.OnUiThread(() =>
            {
                Window win = MessageWindow.Create(message, caption, "确定", cancelText, Window.GetWindow(element),
                    WindowStartupLocation.CenterOwner, out button);
                return win.ShowDialog() == true;
            });
            okButton = button;
            return result;
        }
    }
}
