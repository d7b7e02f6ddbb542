using System.Windows;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// 上课时PPT的翻页工具窗体（左右各一个，共用 NavWindowViewModel）。
    /// In the namespace of NavWindowViewModel and NavPageWindow, where GoCourseOnlineViewModel looks for it.
    /// </summary>
    public partial class NavWindow : Window
    {
        public NavWindow()
        {
            InitializeComponent();
        }
    }
}
