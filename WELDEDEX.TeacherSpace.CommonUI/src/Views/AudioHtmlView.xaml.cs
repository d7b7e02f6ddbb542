using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    public partial class AudioHtmlView : UserControl
    {
        public AudioHtmlView()
        {
            InitializeComponent();
        }
    }
}
