/*
 * Code-behind that only loads this control's XAML, with no handlers or state.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// InfoView.xaml 的交互逻辑
    /// </summary>
    public partial class InfoView : UserControl
    {
        public InfoView()
        {
            InitializeComponent();
        }
    }
}
