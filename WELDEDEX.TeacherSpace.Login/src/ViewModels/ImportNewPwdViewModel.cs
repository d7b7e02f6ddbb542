/*
 * Handles the last step of a password reset: it checks the new password and its confirmation, then
 * sends the request through ILoginService.UpdatePassword. Checking stops at the first rule that
 * fails, so only one hint is shown per attempt. The request takes the phone number or email and
 * the verification code from DataManager's shared UpdateUserInfo. Both passwords are hashed with
 * MD5Helper before they are sent. The outcome is shown by switching visibility properties: a
 * success region, a failure region with the service's message, and the input area.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Login.Views;


namespace WELDEDEX.TeacherSpace.Login.ViewModels
{
    public class ImportNewPwdViewModel : BindableBase
    {
        private IContainerProvider _containerProvider;
        /// <summary>
        /// Success starts Collapsed, so it takes no layout space. Failure starts Hidden, so it
        /// keeps its space while invisible.
        /// </summary>
        private Visibility _regionSucceedVisibility = Visibility.Collapsed;
        private Visibility _regionFailVisibility = Visibility.Hidden;
        /// <summary>
        /// Not initialised, so it holds default(Visibility), which is Visible (0), and the input
        /// area is shown at start.
        /// </summary>
        private Visibility _importVisibility;
        private ILoginService _loginService;
        private IDialogService _dlgService;
        private Visibility _passwordVisibility = Visibility.Hidden;
        private Visibility _confirmPasswordHintVisibility = Visibility.Hidden;
        private string _passwordHintContent;
        private string _confirmPasswordHintContent;
        private string _failMessageContent;
        /// <summary>
        /// Only containerProvider is kept; it is used when the command runs to resolve the region
        /// manager.
        /// </summary>
        public ImportNewPwdViewModel(IContainerProvider Container, IContainerProvider containerProvider, ILoginService loginService, IDialogService dlgService)
        {
            _containerProvider = containerProvider;
            _loginService = loginService;
            _dlgService = dlgService;
        }
        public Visibility RegionSucceedVisibility
        {
            get { return _regionSucceedVisibility; }
            set { SetProperty(ref _regionSucceedVisibility, value); }
        }
        public Visibility RegionFailVisibility
        {
            get { return _regionFailVisibility; }
            set { SetProperty(ref _regionFailVisibility, value); }
        }
        public Visibility ImportVisibility
        {
            get { return _importVisibility; }
            set { SetProperty(ref _importVisibility, value); }
        }
        /// <summary>
        /// 输入新密码 不能为空！
        /// </summary>
        public Visibility PasswordVisibility
        {
            get => _passwordVisibility;
            set => SetProperty(ref _passwordVisibility, value);
        }
        /// <summary>
        /// 再次输入新密码 不能为空！
        /// </summary>
        public Visibility ConfirmPasswordHintVisibility
        {
            get => _confirmPasswordHintVisibility;
            set => SetProperty(ref _confirmPasswordHintVisibility, value);
        }
        /// <summary>
        /// 密码提示信息内容
        /// </summary>
        public string PasswordHintContent
        {
            get => _passwordHintContent;
            set => SetProperty(ref _passwordHintContent, value);
        }
        /// <summary>
        /// 确认密码提示信息内容
        /// </summary>
        public string ConfirmPasswordHintContent
        {
            get => _confirmPasswordHintContent;
            set => SetProperty(ref _confirmPasswordHintContent, value);
        }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string FailMessageContent
        {
            get => _failMessageContent;
            set => SetProperty(ref _failMessageContent, value);
        }
        /// <summary>
        /// 更新密码确认
        /// </summary>
        public DelegateCommand<object> UpdatePwdConfirmCommand =>
            _updatePwdConfirmCommand ?? (_updatePwdConfirmCommand = new DelegateCommand<object>(ExecuteUpdatePwdConfirmChangedCommand));
        private DelegateCommand<object> _updatePwdConfirmCommand;


        /// <summary>
        /// The command parameter must be a Dictionary&lt;string, PasswordBox&gt; with the keys
        /// "Password" and "ConfirmPassword". The passwords are read directly from the boxes because
        /// PasswordBox.Password is not a bindable dependency property.
        /// </summary>
        public void ExecuteUpdatePwdConfirmChangedCommand(object obj)
        {

            IRegionManager regionManager = _containerProvider.Resolve<IRegionManager>();
            var dictionary = obj as Dictionary<string, PasswordBox>;
            string pwd = dictionary["Password"].Password;
            string confPwd = dictionary["ConfirmPassword"].Password;
            //检测密码格式
            if (string.IsNullOrEmpty(pwd))
            {
                this.PasswordVisibility = Visibility.Visible;
                this.PasswordHintContent = "输入新密码 不能为空！";
                return;
            }
            else if (pwd.Length > 16 || pwd.Length < 8 || IsNumeric(pwd))
            {
                this.PasswordVisibility = Visibility.Visible;
                this.PasswordHintContent = "密码为8-16位，不可以是纯数字！";
                return;
            }
            else
            {
                // Clears an earlier hint once the first password passes.
                this.PasswordVisibility = Visibility.Hidden;
                this.PasswordHintContent = "";
            }
            //检测确认密码|两次密码是否一致
            if (string.IsNullOrEmpty(confPwd))
            {
                this.ConfirmPasswordHintVisibility = Visibility.Visible;
                this.ConfirmPasswordHintContent = "再次输入新密码 不能为空！";
                return;
            }
            else
            {
                this.ConfirmPasswordHintContent = "";
            }
            // An ordinal, case-sensitive comparison, so "Abc12345" and "abc12345" count as
            // different.
            if (pwd != confPwd)
            {
                this.ConfirmPasswordHintVisibility = Visibility.Visible;
                this.ConfirmPasswordHintContent = "两次密码不一致！";
                return;
            }

            UpdatePasswordInfo info = new UpdatePasswordInfo();
            // Only the exact value "telNum" sends the phone number. Any other value, including
            // null, takes the email branch, and the unused identifier is sent as an empty string.
            if (DataManager.Instance.TypeAccount== "telNum")
            {
                info.code = DataManager.Instance.UpdateUserInfo?.code;
                info.email = "";
                info.password = pwd;
                info.repeatPassword = confPwd;               
                info.telNum = DataManager.Instance.UpdateUserInfo?.telNum;
            }
            else 
            {
                info.code = DataManager.Instance.UpdateUserInfo?.code;
                info.email = DataManager.Instance.UpdateUserInfo?.email; ;
                info.password = pwd;
                info.repeatPassword = confPwd;
                info.telNum = "";             
            }          
            // Overwrites the plain-text values assigned above, so only the hashes go into the
            // request.
            info.password = MD5Helper.GetMD5(pwd);
            info.repeatPassword = MD5Helper.GetMD5(confPwd);
            string errorMessage = "";
            // The service reports failure by filling errorMessage; empty or whitespace means
            // success.
            _loginService.UpdatePassword(info, ref errorMessage);
            //判断请求是否成功
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                // On success the success region is shown and both the failure region and the input
                // area are hidden.
                this.RegionSucceedVisibility = Visibility.Visible;
                this.ImportVisibility = Visibility.Collapsed;
                RegionFailVisibility = Visibility.Collapsed;
                ImportVisibility = Visibility.Collapsed;
            }
            else
            {
                // On failure the service message is shown in place of the input area.
                this.RegionSucceedVisibility = Visibility.Collapsed;
                this.RegionFailVisibility = Visibility.Visible;
                this.FailMessageContent = errorMessage;
                ImportVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>   
        /// 判断是否为数字构成
        /// </summary>   
        /// <param name="str"></param>   
        /// <returns></returns>   
        public bool IsNumeric(string str)
        {
            // In .NET, \d matches any Unicode decimal digit, not just 0-9. "1234abcd" gives false,
            // and an empty string gives false because + needs at least one digit.
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex(@"^\d+$");
            return reg1.IsMatch(str);
        }
    }
}
