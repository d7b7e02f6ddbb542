using SELMELIO.Windows;

namespace lanvoto.utility.View
{
    /// <summary>
    /// SDK窗口的提示框
    /// </summary>
    public static class ShowMessage
    {
        /// <summary>
        /// 错误提示（只有确定按钮）
        /// </summary>
        public static void ErrorBoxCustom(string message)
        {
            CustomMessageBox.Info(message);
        }
    }
}
