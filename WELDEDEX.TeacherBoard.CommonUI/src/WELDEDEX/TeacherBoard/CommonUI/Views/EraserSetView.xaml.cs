/*
 * Code-behind for the eraser settings panel, which holds a single slider; it only loads the
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// EraserSetView.xaml 的交互逻辑
    /// </summary>
    public partial class EraserSetView : UserControl
    {
        public EraserSetView()
        {
            InitializeComponent();
        }
    }
}
