using System.Windows;
using WELDEDEX.TeacherSpace.ViewModels;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// 设置窗口（ConfigViewModel）：关闭方式、GPU、页面缩放、版本与更新
    /// </summary>
    public partial class Config : Window
    {
        public Config()
        {
            InitializeComponent();
        }

        private void Config_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ConfigViewModel)?.LoadCommand.Execute(null);
        }
    }
}
