using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    public partial class NewTitleView : UserControl
    {
        public NewTitleView()
        {
            InitializeComponent();
        }
    }
}
