/*
 * Defines a user control whose constructor only loads its markup; it holds no fields, and its
 * visibility-change handler has an empty body, so the control adds no behavior of its own.
 */
using Prism.Ioc;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Common;


namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// VideoHtmlView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoHtmlView : System.Windows.Controls.UserControl
    {
        public VideoHtmlView()
        {
            InitializeComponent();
            var vm = this.DataContext;
        }

        private void Browser_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
