/*
 * Code-behind for the view registered as the CourseWareView dialog; the constructor only loads its
 * XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// CourseWareView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseWareView : UserControl
    {
        public CourseWareView()
        {
            InitializeComponent();
        }
                
        private void ListBox_Scroll(object sender, ScrollEventArgs e)
        {
        }
    }
}
