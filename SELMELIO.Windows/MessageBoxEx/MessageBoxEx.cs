using System.Linq;
using System.Windows;

namespace SELMELIO.Windows.MessageBoxEx
{
    public enum MsgBoxDisplayButton
    {
        OK,
        YesNo
    }

    public enum MessageBoxExResult
    {
        OK,
        Yes,
        No
    }

    /// <summary>Message box with a choice of buttons; may be called from any thread.</summary>
    public static class MessageBoxEx
    {
        public static MessageBoxExResult Show(string message, Window owner, MsgBoxDisplayButton buttons, string caption)
        {
            if (buttons == MsgBoxDisplayButton.YesNo)
            {
                return MessageWindow.ShowModal(message, caption, "是", "否", owner, WindowStartupLocation.CenterOwner)
                    ? MessageBoxExResult.Yes : MessageBoxExResult.No;
            }
            MessageWindow.ShowModal(message, caption, "确定", "", owner, WindowStartupLocation.CenterOwner);
            return MessageBoxExResult.OK;
        }
    }

    public static class WindowUtil
    {
        /// <summary>The application's active window (else its main window); null without an application.</summary>
        public static Window GetActiveWindow()
        {
            Application app = Application.Current;
            if (app == null)
            {
                return null;
            }
            return MessageWindow.OnUiThread(() => app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow);
        }
    }
}
