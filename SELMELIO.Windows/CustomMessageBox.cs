using System;
using System.Windows;
using System.Windows.Controls;

namespace SELMELIO.Windows
{
    /// <summary>
    /// 模态消息框：文本、确定按钮，给出取消文本时另有取消按钮。
    /// 可在任意线程调用，消息框显示在应用的 UI 线程上
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>显示消息；cancelText 为空时只显示确定按钮</summary>
        public static void Info(string message, string okText = "确定", string cancelText = "", Window owner = null,
            WindowStartupLocation location = WindowStartupLocation.CenterOwner)
        {
            MessageWindow.ShowModal(message, null, okText, cancelText, owner, location);
        }

        /// <summary>询问；点了“是”按钮时返回 true</summary>
        public static bool Question(string message, string yesText, string noText, Window owner = null,
            WindowStartupLocation location = WindowStartupLocation.CenterOwner)
        {
            return MessageWindow.ShowModal(message, null, yesText, noText, owner, location);
        }
    }

    /// <summary>消息上方带醒目标题（“水印”）的消息框</summary>
    public static class WatermarkMessageBox
    {
        public static void Info(string message, string watermark, string okText, string cancelText, Window owner)
        {
            MessageWindow.ShowModal(message, watermark, okText, cancelText, owner, WindowStartupLocation.CenterOwner);
        }
    }

    /// <summary>创建并显示各消息框类共用的消息框窗口</summary>
    internal static class MessageWindow
    {
        internal static bool ShowModal(string message, string headline, string okText, string cancelText, Window owner,
            WindowStartupLocation location)
        {
            return OnUiThread(() =>
            {
                Button okButton;
                return Create(message, headline, okText, cancelText, owner, location, out okButton).ShowDialog() == true;
            });
        }

        /// <summary>点确定时窗口以 DialogResult true 关闭，取消时为 false</summary>
        internal static Window Create(string message, string headline, string okText, string cancelText, Window owner,
            WindowStartupLocation location, out Button okButton)
        {
            var win = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MinWidth = 320,
                MaxWidth = 640
            };
            var panel = new StackPanel { Margin = new Thickness(20) };
            if (!string.IsNullOrEmpty(headline))
            {
                panel.Children.Add(new TextBlock { Text = headline, FontWeight = FontWeights.Bold, FontSize = 16, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            }
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 20, 0, 0) };
            var ok = new Button { Content = okText, IsDefault = true, MinWidth = 80 };
            ok.Click += (s, e) => win.DialogResult = true;
            buttons.Children.Add(ok);
            if (!string.IsNullOrEmpty(cancelText))
            {
                buttons.Children.Add(new Button { Content = cancelText, IsCancel = true, MinWidth = 80, Margin = new Thickness(10, 0, 0, 0) });
            }
            panel.Children.Add(buttons);
            win.Content = panel;

            if (owner != null && owner.IsLoaded)
            {
                win.Owner = owner;
            }
            win.WindowStartupLocation = win.Owner == null && location == WindowStartupLocation.CenterOwner
                ? WindowStartupLocation.CenterScreen : location;
            okButton = ok;
            return win;
        }

        internal static T OnUiThread<T>(Func<T> func)
        {
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return app.Dispatcher.Invoke(func);
            }
            return func();
        }
    }
}
