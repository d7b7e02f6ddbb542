using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.ViewModels;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// 首页标签：左侧菜单和显示门户网站的浏览器（HomeViewModel）
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }

        private void HomeView_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as HomeViewModel)?.LoadedCommand.Execute(this);
        }
    }
}
