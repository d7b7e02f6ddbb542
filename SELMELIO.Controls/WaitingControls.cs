using System.Windows.Controls;

namespace SELMELIO.Controls
{
    /// <summary>"Please wait" indicator: a running progress bar.</summary>
    public class WaitingControls : UserControl
    {
        public WaitingControls()
        {
            Content = new ProgressBar { IsIndeterminate = true, Width = 120, Height = 10 };
        }
    }
}
