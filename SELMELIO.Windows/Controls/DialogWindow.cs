namespace SELMELIO.Windows.Controls
{
    /// <summary>Plain message dialog.</summary>
    public static class DialogWindow
    {
        public static void Show(string message)
        {
            CustomMessageBox.Info(message);
        }
    }
}
