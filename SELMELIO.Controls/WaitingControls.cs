using System.Windows.Controls;

namespace SELMELIO.Controls
{
    /// <summary>“请稍候”提示：滚动的进度条</summary>
    public class WaitingControls : UserControl
    {
        public WaitingControls()
        {
            Content = new ProgressBar { IsIndeterminate = true, Width = 120, Height = 10 };
        }
    }
}
