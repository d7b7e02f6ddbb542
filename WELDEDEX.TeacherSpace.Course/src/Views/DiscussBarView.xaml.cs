using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// DiscussBarView.xaml 的交互逻辑
    /// </summary>
    public partial class DiscussBarView : UserControl
    {
        /// <summary>
        /// 讨论用户控件
        /// </summary>
        public UserControl DisussUserControl { get; set; }

        /// <summary>
        /// 讨论模型
        /// </summary>
        public DiscussViewModel DiscussViewModel { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DiscussBarView()
        {
            InitializeComponent();
        }
    }
}
