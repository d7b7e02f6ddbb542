using System;
using System.Windows;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// 门户的用户协议或隐私协议页面（由调用方设置 Browser.Address）
    /// </summary>
    public partial class ShowAgreementView : Window
    {
        public ShowAgreementView()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Browser.Dispose();
        }
    }
}
