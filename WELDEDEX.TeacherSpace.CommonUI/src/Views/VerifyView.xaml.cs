/*
 * Code-behind for a view that only loads its XAML and adds no logic of its own.
 */
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// VerifyView.xaml 的交互逻辑
    /// </summary>
    public partial class VerifyView : UserControl
    { 
        public VerifyView()
        {
            InitializeComponent();
        }
    }
}
