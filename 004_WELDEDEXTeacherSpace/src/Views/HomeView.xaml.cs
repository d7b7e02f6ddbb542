using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.ViewModels;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// The home tab: left menu and the browser with the web portal (HomeViewModel).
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
