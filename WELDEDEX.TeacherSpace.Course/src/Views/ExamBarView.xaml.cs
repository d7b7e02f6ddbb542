using System.Windows;
using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// ExamBarView.xaml 的交互逻辑
    /// </summary>
    public partial class ExamBarView : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ExamBarView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 包含浏览器的View
        /// </summary>
        public UserControl BrowserView { get; set; }
    }
}
