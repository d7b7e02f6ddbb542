/*
 * Code-behind for a user control whose content and behavior come entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// PenSetView.xaml 的交互逻辑
    /// </summary>
    public partial class PenSetView : UserControl
    {
        public PenSetView()
        {
            InitializeComponent();
        }
    }
}
