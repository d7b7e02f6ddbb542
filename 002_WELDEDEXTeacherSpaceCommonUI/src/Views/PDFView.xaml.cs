using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// Shows the PDF file of its PDFViewModel in the system's web browser control.
    /// </summary>
    public partial class PDFView : UserControl
    {
        public PDFView()
        {
            InitializeComponent();
        }
    }
}
