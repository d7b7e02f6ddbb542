using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// 讨论活动（DiscussViewModel）。In the namespace of the other resource views, where ResourceViewManager looks for it.
    /// </summary>
    public partial class DiscussView : UserControl
    {
        public DiscussView()
        {
            InitializeComponent();
        }
    }
}
