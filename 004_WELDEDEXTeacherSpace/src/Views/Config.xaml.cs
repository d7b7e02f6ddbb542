using System.Windows;
using WELDEDEX.TeacherSpace.ViewModels;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// The settings window (ConfigViewModel): close behaviour, GPU, page zoom, version and update.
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
