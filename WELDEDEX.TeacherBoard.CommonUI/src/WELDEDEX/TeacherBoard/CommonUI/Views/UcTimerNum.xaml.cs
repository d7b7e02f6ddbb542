/*
 * Code-behind for a user control that only loads its XAML; it adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// UcTimerNum.xaml 的交互逻辑
    /// </summary>
    public partial class UcTimerNum : UserControl
    {
        public UcTimerNum()
        {
            InitializeComponent();
        }



    }
}
