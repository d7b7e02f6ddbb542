using System;
using System.Windows;
using System.Windows.Controls;

namespace SELMELIO.Windows
{
    /// <summary>
    /// Modal message box: the text, an OK button and, when its text is given, a cancel button.
    /// May be called from any thread; the box is shown on the application's UI thread.
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>Shows a message; an empty cancelText shows the OK button only.</summary>
        public static void Info(string message, string okText = "确定", string cancelText = "", Window owner = null,
            WindowStartupLocation location = WindowStartupLocation.CenterOwner)
        {
            MessageWindow.ShowModal(message, null, okText, cancelText, owner, location);
        }

        /// <summary>Asks a question; true when the yes button was pressed.</summary>
        public static bool Question(string message, string yesText, string noText, Window owner = null,
            WindowStartupLocation location = WindowStartupLocation.CenterOwner)
        {
            return MessageWindow.ShowModal(message, null, yesText, noText, owner, location);
        }
    }

    /// <summary>Message box with a highlighted headline (the "watermark") above the message.</summary>
    public static class WatermarkMessageBox
    {
        public static void Info(string message, string watermark, string okText, string cancelText, Window owner)
        {
            MessageWindow.ShowModal(message, watermark, okText, cancelText, owner, WindowStartupLocation.CenterOwner);
        }
    }

    /// <summary>Builds and shows the message box window shared by the message box classes.</summary>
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

        /// <summary>The window closes with DialogResult true when OK is pressed, false on cancel.</summary>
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
