using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Mvvm;
using WELDEDEX.TeacherSpace.Login.ViewModels;

namespace WELDEDEX.TeacherSpace.Login.Views
{
    /// <summary>
    /// 通过手机或邮箱验证码找回密码（RetrievePwdWindowModel），然后设置新密码（ImportNewPwdView）
    /// </summary>
    public partial class RetrievePwdWindow : Window
    {
        // 按定位器的命名约定会去找 RetrievePwdWindowViewModel
        static RetrievePwdWindow()
        {
            ViewModelLocationProvider.Register<RetrievePwdWindow, RetrievePwdWindowModel>();
        }

        public RetrievePwdWindow()
        {
            InitializeComponent();
            // 键 "telNumType" 告诉视图模型这是手机标签页的请求
            btnTelNext.CommandParameter = new Dictionary<string, TextBox> { { "telNumType", telNumber }, { telNumber.Name, telNumber }, { telCode.Name, telCode } };
            btnEmailNext.CommandParameter = new Dictionary<string, TextBox> { { emailNumber.Name, emailNumber }, { emailCode.Name, emailCode } };
        }
    }
}
