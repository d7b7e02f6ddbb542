/*
 * Instruction dialog whose close button sets DialogResult to true, which closes it and makes the
 * caller's ShowDialog return true.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// StepWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StepWindow : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StepWindow()
        {
            InitializeComponent();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
