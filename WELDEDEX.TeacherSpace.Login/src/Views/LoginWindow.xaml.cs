using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Login.ViewModels;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// 登录：账号、手机号+验证码、区域平台和微信标签页（LoginWindowViewModel），忘记密码和注册链接
    /// （ForgetPwdOrRegisterViewModel）。登录成功时设置 DialogResult
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow(ForgetPwdOrRegisterViewModel forgetPwdOrRegister)
        {
            InitializeComponent();
            ForgetPwdOrRegister.DataContext = forgetPwdOrRegister;
            var telBoxes = new Dictionary<string, TextBox> { { txtTelPhone.Name, txtTelPhone }, { txtTelCode.Name, txtTelCode } };
            btnSendCode.CommandParameter = telBoxes;
            btnLoginVerify.CommandParameter = telBoxes;
        }

        private LoginWindowViewModel ViewModel
        {
            get { return (LoginWindowViewModel)DataContext; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.LoadedCommand.Execute(null);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.UserPassword = ((PasswordBox)sender).Password;
        }

        private void TbWx_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.TbWx_LoadedCommand.Execute(sender);
        }
    }
}
