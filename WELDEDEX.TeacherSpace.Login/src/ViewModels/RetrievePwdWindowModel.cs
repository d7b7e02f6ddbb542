/*
 * View model for the password-recovery window, with a phone branch and an email branch.
 * SendCodeCommand checks the bound phone number or email and asks ILoginService to send a code; on
 * success, TimerUpdate locks the send button for a countdown. NextToUpdatePwdCommand reads the
 * account and code from text boxes passed as a dictionary, validates them and stores them in
 * DataManager.Instance. It then calls VerifyUserInfo, and on success swaps the tab area for the
 * password-update region. Every property raises change notification so the XAML hints, brushes and
 * visibilities update.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Login.Views;

namespace WELDEDEX.TeacherSpace.Login.ViewModels
{
    public class RetrievePwdWindowModel : BindableBase
    {
        IContainerProvider _containerProvider;
        ILoginService _loginService;
        IDialogService _dlgService;
        string _typeAccount;

        private string _loginTelNum;
        private string _telCode;
        private string _loginEmailNum;
        private string _emailCode;
        private string _password;
        private string _confirmPassword;
        private string _telHintContent;
        private string _codeTelHintContent;
        private string _emailHintContent;
        private string _codeEmailHintContent;

        /// <summary>
        /// The blue send-button colours here are the enabled look; TimerUpdate greys them out and
        /// restores these same values when the countdown ends.
        /// </summary>
        private Brush sendCodeBorderBrush = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
        private Brush sendCodeForeground = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));

        /// <summary>
        /// Left at the enum default, which is Visible, so the tabs show first.
        /// RegionUpdateVisibility starts Collapsed, and a successful verification swaps the two.
        /// </summary>
        private Visibility _tabVisibility;
        private Visibility _regionUpdateVisibility = Visibility.Collapsed;
        /// <summary>
        /// Hints use Hidden rather than Collapsed, so they keep their layout space and the form
        /// does not shift when a message appears.
        /// </summary>
        private Visibility _telHintVisibility = Visibility.Hidden;
        private Visibility _codeTelHintVisibility = Visibility.Hidden;
        private Visibility _emailHintVisibility = Visibility.Hidden;
        private Visibility _codeEmailHintVisibility = Visibility.Hidden;

        /// <summary>
        /// Also the text the countdown puts back when it reaches zero.
        /// </summary>
        private string _sendCodeButtonContent = "发送验证码";
        private bool _sendCodeIsEnabled = true;

        public RetrievePwdWindowModel(IContainerProvider containerProvider, ILoginService loginService, IDialogService dlgService)
        {
            _containerProvider = containerProvider;
            _loginService = loginService;
            _dlgService = dlgService;
        }

        public Visibility TabVisibility
        {
            get { return _tabVisibility; }
            set { SetProperty(ref _tabVisibility, value); }
        }

        public Visibility RegionUpdateVisibility
        {
            get { return _regionUpdateVisibility; }
            set { SetProperty(ref _regionUpdateVisibility, value); }
        }

        public string LoginTelNum
        {
            get { return _loginTelNum; }
            set { SetProperty(ref _loginTelNum, value); }
        }

        public string TelCode
        {
            get { return _telCode; }
            set { SetProperty(ref _telCode, value); }
        }

        public string LoginEmailNum
        {
            get { return _loginEmailNum; }
            set { SetProperty(ref _loginEmailNum, value); }
        }

        public string EmailCode
        {
            get { return _emailCode; }
            set { SetProperty(ref _emailCode, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }

        public Brush SendCodeBorderBrush
        {
            get { return sendCodeBorderBrush; }
            set { SetProperty(ref sendCodeBorderBrush, value); }
        }

        public Brush SendCodeForeground
        {
            get { return sendCodeForeground; }
            set { SetProperty(ref sendCodeForeground, value); }
        }

        public Visibility TelHintVisibility
        {
            get { return _telHintVisibility; }
            set { SetProperty(ref _telHintVisibility, value); }
        }

        public string TelHintContent
        {
            get { return _telHintContent; }
            set { SetProperty(ref _telHintContent, value); }
        }

        public Visibility CodeTelHintVisibility
        {
            get { return _codeTelHintVisibility; }
            set { SetProperty(ref _codeTelHintVisibility, value); }
        }

        public string CodeTelHintContent
        {
            get { return _codeTelHintContent; }
            set { SetProperty(ref _codeTelHintContent, value); }
        }

        public Visibility EmailHintVisibility
        {
            get { return _emailHintVisibility; }
            set { SetProperty(ref _emailHintVisibility, value); }
        }

        public string EmailHintContent
        {
            get { return _emailHintContent; }
            set { SetProperty(ref _emailHintContent, value); }
        }

        public Visibility CodeEmailHintVisibility
        {
            get { return _codeEmailHintVisibility; }
            set { SetProperty(ref _codeEmailHintVisibility, value); }
        }

        public string CodeEmailHintContent
        {
            get { return _codeEmailHintContent; }
            set { SetProperty(ref _codeEmailHintContent, value); }
        }

        public string SendCodeButtonContent
        {
            get { return _sendCodeButtonContent; }
            set { SetProperty(ref _sendCodeButtonContent, value); }
        }

        public bool SendCodeIsEnabled
        {
            get { return _sendCodeIsEnabled; }
            set { SetProperty(ref _sendCodeIsEnabled, value); }
        }          

        private DelegateCommand<object> _nextToUpdatePwdCommand;
        public DelegateCommand<object> NextToUpdatePwdCommand =>
            _nextToUpdatePwdCommand ?? (_nextToUpdatePwdCommand = new DelegateCommand<object>(ExecuteToUpdatePwdChangedCommand));

        /// <summary>
        /// Expects obj to be a Dictionary of TextBox keyed by control name. The phone branch needs
        /// the keys telNumber and telCode, and the email branch needs emailNumber and emailCode; a
        /// missing key throws KeyNotFoundException. Each validation failure shows its message and
        /// returns before any service call.
        /// </summary>
        public void ExecuteToUpdatePwdChangedCommand(object obj)
        {
            IRegionManager regionManager = _containerProvider.Resolve<IRegionManager>();
            Dictionary<string, System.Windows.Controls.TextBox> aa = obj as Dictionary<string, System.Windows.Controls.TextBox>;
            string curTemp = "";
            // Email is the default branch. If any key contains "telNumType", the loop below
            // switches both the local choice and DataManager.Instance.TypeAccount to the phone
            // branch.
            DataManager.Instance.TypeAccount = "email";
            foreach (var item in aa)
            {
                if (item.Key.Contains("telNumType"))
                {
                    curTemp = "telNum";
                    _typeAccount = "telNum";
                    DataManager.Instance.TypeAccount = "telNum";
                }
            }

            VerifyUserInfo verifyUserInfo = new VerifyUserInfo();

            if (curTemp == "telNum")
            {
                string telNumber = aa["telNumber"].Text;
                string telCode = aa["telCode"].Text;

                // An empty number and a malformed number share the same hint field, so only the
                // first failing check is shown.
                if (string.IsNullOrWhiteSpace(telNumber))
                {
                    TelHintVisibility = Visibility.Visible;
                    TelHintContent = "电话号码不能为空，请您输入电话号码";
                    return;
                }
                else if (telNumber.Trim().Length != 11 || !System.Text.RegularExpressions.Regex.IsMatch(telNumber.Trim(), @"^0?(13[0-9]|14[5-9]|15[012356789]|166|17[0-8]|18[0-9]|19[89])[0-9]{8}$"))
                {
                    // The number must be 11 characters after trimming and match the mobile
                    // pattern. For example, 13812345678 passes because 138 fits 13[0-9] and eight
                    // digits follow. The pattern's optional leading 0 cannot pass, because with it
                    // the number would be 12 characters long.
                    TelHintVisibility = Visibility.Visible;
                    TelHintContent = "请输入正确的手机号";
                    return;
                }
                else
                {
                    TelHintVisibility = Visibility.Hidden;
                }

                if (string.IsNullOrWhiteSpace(telCode))
                {
                    // A missing code is reported in a modal TipsView, not in a hint field, so this
                    // call blocks until the dialog is closed.
                    TipsView tipsView = new TipsView();
                    tipsView.ViewModel.Info = "验证码不能为空，请您输入验证码";
                    tipsView.ShowDialog();
                    return;
                }

                verifyUserInfo.code = telCode;
                verifyUserInfo.email = "";
                verifyUserInfo.operatingMode = "platform";
                verifyUserInfo.telNum = telNumber;
                verifyUserInfo.verifyIdentity = 1;
                // The account and code are stored before verification so the later password-update
                // step can read them from DataManager.Instance; the password fields stay empty for
                // that step to fill.
                DataManager.Instance.UpdateUserInfo = new UpdatePasswordInfo { code = telCode, email = "", password = "", repeatPassword = "", telNum = telNumber };
            }
            else
            {
                string emailNumber = aa["emailNumber"].Text;
                string emailCode = aa["emailCode"].Text;

                if (string.IsNullOrWhiteSpace(emailNumber))
                {
                    EmailHintVisibility = Visibility.Visible;
                    EmailHintContent = "邮箱不能为空，请您输入邮箱";
                    return;
                }
                else if (!IsEmail(emailNumber.Trim()))
                {
                    EmailHintVisibility = Visibility.Visible;
                    EmailHintContent = "请输入正确的邮箱";
                    return;
                }
                else
                {
                    EmailHintVisibility = Visibility.Hidden;
                }

                if (string.IsNullOrWhiteSpace(emailCode))
                {
                    TipsView tipsView = new TipsView();
                    tipsView.ViewModel.Info = "验证码不能为空，请您输入验证码";
                    tipsView.ShowDialog();
                    return;
                }

                verifyUserInfo.code = emailCode;
                verifyUserInfo.email = emailNumber;
                verifyUserInfo.operatingMode = "platform";
                verifyUserInfo.telNum = "";
                verifyUserInfo.verifyIdentity = 1;
                DataManager.Instance.UpdateUserInfo = new UpdatePasswordInfo { code = emailCode, email = emailNumber, password = "", repeatPassword = "", telNum = "" };
            }

            string errmessage = "";
            // The service reports failure only through errmessage. An empty or whitespace result
            // counts as success.
            _loginService.VerifyUserInfo(verifyUserInfo, ref errmessage);
            if (!string.IsNullOrWhiteSpace(errmessage))
            {
                TipsView tipsView = new TipsView();
                tipsView.ViewModel.Info = errmessage;
                tipsView.ShowDialog();
                return;
            }
            else
            {
                // On success the recovery tabs are collapsed and the update-password region is
                // shown in the same window.
                TabVisibility = Visibility.Collapsed;
                RegionUpdateVisibility = Visibility.Visible;
            }
        }

        private DelegateCommand<object> _sendCodeCommand;
        public DelegateCommand<object> SendCodeCommand =>
            _sendCodeCommand ?? (_sendCodeCommand = new DelegateCommand<object>(ExecuteSendCodeCommand));

        /// <summary>
        /// The parameter chooses the branch, "telNum" or "email". Any other value, or null, does
        /// nothing. Unlike the next-step command, this one reads the bound LoginTelNum and
        /// LoginEmailNum properties.
        /// </summary>
        void ExecuteSendCodeCommand(object parameter)
        {
            string result = "";
            BrushConverter conerter = new BrushConverter();
            switch (parameter as string)
            {
                case "telNum":
                    if (string.IsNullOrWhiteSpace(LoginTelNum))
                    {
                        TelHintVisibility = Visibility.Visible;
                        TelHintContent = "手机号不可为空";
                        return;
                    }
                    else if (LoginTelNum.Trim().Length != 11)
                    {
                        TelHintVisibility = Visibility.Visible;
                        TelHintContent = "请输入正确的手机号";
                        return;
                    }
                    else if (LoginTelNum.Trim().Length == 11 && !System.Text.RegularExpressions.Regex.IsMatch(LoginTelNum, @"^0?(13[0-9]|14[5-9]|15[012356789]|166|17[0-8]|18[0-9]|19[89])[0-9]{8}$"))
                    {
                        TelHintVisibility = Visibility.Visible;
                        TelHintContent = "请输入正确的手机号";
                        return;
                    }

                    // GetcodeForgetPassword returns an empty string on success, or an error text
                    // that is shown in the phone hint.
                    result = _loginService.GetcodeForgetPassword(LoginTelNum, "telNum");

                    if (!string.IsNullOrEmpty(result))
                    {
                        TelHintVisibility = Visibility.Visible;
                        TelHintContent = result;
                        return;
                    }
                    else
                    {
                        TelHintVisibility = Visibility.Hidden;
                        TelHintContent = "";

                        // The countdown starts only after the service accepts the request, so a
                        // failed send leaves the button usable.
                        TimerUpdate();
                        CodeTelHintVisibility = Visibility.Visible;
                        CodeTelHintContent = "验证码已发送到您的手机上，15分钟内输入有效";
                    }
                    break;

                case "email":
                    if (string.IsNullOrWhiteSpace(LoginEmailNum))
                    {
                        EmailHintVisibility = Visibility.Visible;
                        EmailHintContent = "邮箱不可为空";
                        return;
                    }
                    else if (!IsEmail(LoginEmailNum.Trim()))
                    {
                        EmailHintVisibility = Visibility.Visible;
                        EmailHintContent = "请输入正确的邮箱";
                        return;
                    }

                    // The email branch follows the same contract: empty result means sent, and
                    // otherwise the text goes to the email hint.
                    result = _loginService.GetcodeForgetPassword(LoginEmailNum, "email");
                    if (!string.IsNullOrEmpty(result))
                    {
                        EmailHintVisibility = Visibility.Visible;
                        EmailHintContent = result;
                        return;
                    }
                    else
                    {
                        EmailHintVisibility = Visibility.Hidden;
                        EmailHintContent = "";

                        TimerUpdate();
                        CodeEmailHintVisibility = Visibility.Visible;
                        CodeEmailHintContent = "验证码已发送到您的邮箱上，15分钟内输入有效";
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Greys out and disables the send button, then counts down once a second until it is
        /// enabled again. System.Timers.Timer raises Elapsed on a worker thread, so each change to
        /// a bound property is sent through the WPF Dispatcher to the UI thread.
        /// </summary>
        private void TimerUpdate()
        {
            SendCodeBorderBrush = new SolidColorBrush(Color.FromArgb(255, 230, 230, 230));
            SendCodeForeground = new SolidColorBrush(Color.FromArgb(255, 100, 111, 115));
            Timer time = new Timer();
            SendCodeIsEnabled = false;
            // The counter is shared by the closure; each tick shows its current value and then
            // decreases it. After about sixty ticks, or about a minute, it reaches 0 and the
            // button is restored.
            int timei = 59;
            time.Interval = 1000;//定义多长时间执行一次，
            time.Elapsed += new ElapsedEventHandler(delegate (object sender, ElapsedEventArgs e)
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SendCodeButtonContent = timei + "S";
                    if (timei == 0)
                    {
                        SendCodeButtonContent = "发送验证码";
                        SendCodeBorderBrush = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
                        SendCodeForeground = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
                        SendCodeIsEnabled = true;
                        // The timer stops itself from inside its own tick, once the button is
                        // restored.
                        time.Stop();
                    }
                }));
                timei--;

            });
            time.Start();
        }

        /// <summary>
        /// Matches word characters or hyphens before the @, with optional dot-separated parts.
        /// After the @ it needs at least one "label." group and then an ending of two or more
        /// letters, so a domain with no dot fails.
        /// </summary>
        private bool IsEmail(string inputData)
        {
            System.Text.RegularExpressions.Regex RegEmail = new System.Text.RegularExpressions.Regex(@"^[\w-]+(\.[\w-]+)*@([\w-]+\.)+[a-zA-Z]{2,}$");
            return RegEmail.Match(inputData).Success;
        }
    }

}
