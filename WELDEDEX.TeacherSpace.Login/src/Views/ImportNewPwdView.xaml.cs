using System.Windows.Controls;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// 两次输入新密码（ImportNewPwdViewModel），然后显示成功或服务器的消息
    /// </summary>
    public partial class ImportNewPwdView : UserControl
    {
        public ImportNewPwdView()
        {
            InitializeComponent();
        }
    }
}
