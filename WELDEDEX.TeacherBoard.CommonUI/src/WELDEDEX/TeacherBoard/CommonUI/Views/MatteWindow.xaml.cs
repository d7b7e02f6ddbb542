/*
 * Window whose only logic reactivates its owner, when one is set, as it closes, so focus returns
 * to the parent window.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// MatteWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MatteWindow : Window
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public MatteWindow()
        {
            InitializeComponent();
            this.Closing += (sender, args) =>
            {
                this.Owner?.Activate();
            };
        }
    }
}
