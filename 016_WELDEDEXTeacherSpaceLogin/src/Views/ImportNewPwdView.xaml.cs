using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// New password twice (ImportNewPwdViewModel), then success or the server's message.
    /// </summary>
    public partial class ImportNewPwdView : UserControl
    {
        public ImportNewPwdView()
        {
            InitializeComponent();
        }
    }
}
