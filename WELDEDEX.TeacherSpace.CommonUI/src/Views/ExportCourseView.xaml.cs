/*
 * Code-behind that only loads this control's XAML, adding no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// ExportCourseView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportCourseView : UserControl
    {
        public ExportCourseView()
        {
            InitializeComponent();
        }
    }
}
