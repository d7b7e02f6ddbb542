using System;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.Windows;

namespace SELMELIO.Controls.Extensions
{
    /// <summary>Toasts and message boxes shown from a view; callable from any thread.</summary>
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

        /// <summary>Message with an OK button; the caption is shown above the message.</summary>
        public static void TxtShowMsgBox(this FrameworkElement element, string message, string caption = null)
        {
            Button okButton;
            TxtShowMsgBox(element, message, caption, out okButton);
        }

        public static void TxtShowMsgBox(this FrameworkElement element, string message, string caption, out Button okButton)
        {
            Show(element, message, caption, "", out okButton);
        }

        /// <summary>Confirmation box; the callback gets whether OK was pressed and the given state.</summary>
        public static void TxtShowMsgBox(this FrameworkElement element, string message, string caption, Action<bool, object> callBack, object state)
        {
            Button okButton;
            bool ok = Show(element, message, caption, "取消", out okButton);
            callBack?.Invoke(ok, state);
        }

        /// <summary>Question box; true when OK was pressed.</summary>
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
