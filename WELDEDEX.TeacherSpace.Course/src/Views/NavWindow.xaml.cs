using System.Windows;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// 上课时PPT的翻页工具窗体（左右各一个，共用 NavWindowViewModel）。
    /// 放在 NavWindowViewModel 和 NavPageWindow 的命名空间中，GoCourseOnlineViewModel 在此查找它
    /// </summary>
    public partial class NavWindow : Window
    {
        public NavWindow()
        {
            InitializeComponent();
        }
    }
}
