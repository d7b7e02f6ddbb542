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

    /// <summary>可选按钮的消息框，可在任意线程调用</summary>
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
        /// <summary>应用的活动窗口（否则为主窗口）；没有应用时为 null</summary>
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
