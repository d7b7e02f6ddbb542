/*
 * User control whose code-behind only loads its XAML-defined layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// LeftNavPersonCenterView.xaml 的交互逻辑
    /// </summary>
    public partial class LeftNavPersonCenterView : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public LeftNavPersonCenterView()
        {
            InitializeComponent();
           
        }
    }
}
