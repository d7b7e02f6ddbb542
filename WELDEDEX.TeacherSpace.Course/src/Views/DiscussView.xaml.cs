using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// 讨论活动（DiscussViewModel）。放在其他资源视图的命名空间中，ResourceViewManager 在此查找它
    /// </summary>
    public partial class DiscussView : UserControl
    {
        public DiscussView()
        {
            InitializeComponent();
        }
    }
}
