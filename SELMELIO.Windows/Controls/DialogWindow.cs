namespace SELMELIO.Windows.Controls
{
    /// <summary>普通消息对话框</summary>
    public static class DialogWindow
    {
        public static void Show(string message)
        {
            CustomMessageBox.Info(message);
        }
    }
}
