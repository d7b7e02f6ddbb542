/*
 * Confirmation window whose DataContext is a new ErrorViewModel created in the constructor and
 * read back through ViewModel. The No and Yes buttons set DialogResult to false or true, which
 * closes a window opened with ShowDialog and returns that value to the caller.
 */
using System.Windows;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System.Windows.Media.Animation;


namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    public partial class ErrorView : Window
    {
        public ErrorViewModel ViewModel
        {
            get
            {
                return this.DataContext as ErrorViewModel;
            }
            set
            {
            }
        }

        public ErrorView()
        {
            InitializeComponent();
            this.DataContext = new ErrorViewModel();
        }

        private void buttonNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void buttonYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
