/*
 * Window that loads its XAML and hides itself when a mouse button is released over its list box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// NavPageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NavPageWindow : Window
    {
        public NavPageWindow()
        {
            InitializeComponent();
        }

        private void ListBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Hiding keeps the window instance reusable by a later Show.
            this.Hide();
        }
    }
}
