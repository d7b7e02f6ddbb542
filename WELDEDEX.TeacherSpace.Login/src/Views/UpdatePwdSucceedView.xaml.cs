/*
 * Confirmation view shown after a password update. Its back button closes the window that hosts
 * the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// UpdatePwdSucceedView.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePwdSucceedView : UserControl
    {
        public UpdatePwdSucceedView()
        {
            InitializeComponent();
        }

        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
