using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// 在系统网页浏览器控件中显示其 PDFViewModel 的 PDF 文件
    /// </summary>
    public partial class PDFView : UserControl
    {
        public PDFView()
        {
            InitializeComponent();
        }
    }
}
