/*
 * Drives the login window's several ways to sign in: phone number with an SMS code, account and
 * password, account on a selected tenant platform, automatic login from saved credentials, and a
 * Weixin QR-code page hosted in an embedded Chromium browser. Each login command first checks
 * input on the UI thread and sets the hint properties the view binds to. It then runs the blocking
 * ILoginService call on a pool thread with Task.Run and returns the outcome to the UI thread
 * through the dispatcher. Failure text from the service is shown in a TipsView dialog; a returned
 * user ends in LoginShowWindow, which sets DialogResult on the open LoginWindow. Account and
 * tenant logins are saved newest-first to XML through loginInfoXmlHelper, and the Loaded command
 * reads that list back in AutomaticLogin after the tenant list has been bound.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Login.HelperCommon;
using WELDEDEX.TeacherSpace.CefSharp;
using CefSharp;
using System.Text.RegularExpressions;
using WELDEDEX.TeacherSpace.Login.Views;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace WELDEDEX.TeacherSpace.Login.ViewModels
{
    /// <summary>
    /// Bindable state for the login view: hint visibilities, hint texts and colours, checkbox
    /// states and the login result in LoginUser and LoginType.
    /// </summary>
    public class LoginWindowViewModel : BindableBase
    {
        private readonly IRegionManager _regionManager;

        //登录业务
        private ILoginService _loginService;

        //业务日志
        private IAuditingStoreService _auditingStoreService;

        //大数据
        private IBigDataService _bigDataService;

        private IDialogService _dlgService;

        /// <summary>
        /// Created in ExecuteLoadedCommand with a 500 ms interval; its Elapsed handler stops it, so
        /// each Start yields at most one tick.
        /// </summary>
        private Timer autologinTime;

        /// <summary>
        /// A fresh TipsView is resolved from the container for each message shown; ShowDialog keeps
        /// the calling dispatcher action waiting until the tip is dismissed.
        /// </summary>
        private TipsView TipsView;

        //用户信息
        public UserInfo LoginUser { get; set; }
        /// <summary>
        /// Records which path produced LoginUser: Phone, Account, Area or Weixin. Automatic login
        /// chooses Account or Area from whether a tenant id was saved.
        /// </summary>
        public LoginType LoginType { get; set; }

        //接口请求日志
        private ILog _log;

        /// <summary>
        /// Used only to resolve TipsView instances for messages.
        /// </summary>
        IContainerProvider _container;

        #region 字段

        /// <summary>
        /// Remembered logins, most recent first. AutomaticLogin replaces it with the list read from
        /// XML; RememberUserInfo edits it and writes the whole list back.
        /// </summary>
        private ObservableCollection<RememberUserInfo> listUserInfo;

        /// <summary>
        /// Reads and writes the remembered-login list as XML; GetLoginInfo feeds AutomaticLogin and
        /// CreateXml stores each successful account or tenant login.
        /// </summary>
        private LoginInfoXmlHelper loginInfoXmlHelper = new LoginInfoXmlHelper();

        //加载状态
        private bool _isLoading;
        //手机提示显示
        private Visibility _telHintVisibility = Visibility.Hidden;
        //手机提示文本
        private string _telHintContent;
        //验证码提示显示
        private Visibility _codeTelHintVisibility = Visibility.Hidden;
        //验证码提示文本
        private string _codeTelHintContent;
        //验证发送成功提示
        private Brush _codeTelHintColor;
        //发送验证码按钮是否可用
        private bool _sendCodeIsEnabled = true;
        //发送验证码按钮文本
        private string _sendCodeButtonContent = "发送验证码";
        //信息提示红色
        private Brush redBrush = new SolidColorBrush(Color.FromArgb(255, 249, 109, 87));
        //提示蓝色
        private Brush blueBrush = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
        //登录按钮是否可用
        private bool _isEnabledLoginButton = true;
        //勾选登录背景
        private Brush _checkedLoginBackground;
        //协议是否同意
        private bool _isCheckedAgreement = true;

        //账号密码登录
        //提示显示
        private Visibility _accountHintVisibility = Visibility.Hidden;
        //账号提示文本
        private string _accountHintContent;

        /// <summary>
        /// Backs AccountPwdHintVisibility; shown only when the account-login password is empty and
        /// hidden again once a login request is built.
        /// </summary>
        private Visibility _accountPwdHintVisibility = Visibility.Hidden;

        private string _accountPwdHintContent;

        private string _accoundUserName;

        private string _accoundPassword;

        /// <summary>
        /// Typed account name, shared by the account and tenant login commands and saved by
        /// RememberUserInfo.
        /// </summary>
        private string _userName;

        /// <summary>
        /// Typed password in plain text; it is MD5-hashed or RSA-encrypted only when a LoginInfo is
        /// built, and RememberUserInfo saves this raw form.
        /// </summary>
        private string _userPassword;
        //是否勾选记住密码
        private bool _isCheckedRememberPwd;
        //是否勾选自动登录
        private bool _isCheckedAutomaticLogin;
        //账号密码登录提示显示
        private Visibility _areaHintVisibility = Visibility.Hidden;
        //账号密码登录提示文本
        private string _areaHintContent;

        /// <summary>
        /// Starts Collapsed rather than Hidden, so the tenant password hint takes no layout space
        /// until an empty password shows it.
        /// </summary>
        private Visibility _areaPwdHintVisibility = Visibility.Collapsed;

        private string _areaPwdHintContent;

        /// <summary>
        /// Filled once from GetTenants in ExecuteLoadedCommand; null when the service returns no
        /// list.
        /// </summary>
        private List<Tenants> _listTenants;

        /// <summary>
        /// Its id becomes the tenantId of a tenant login; it defaults to the first entry of
        /// ListTenants.
        /// </summary>
        private Tenants _selTenant;

        /// <summary>
        /// Visibility.Visible is the enum's zero value, so this tip shows from the start until an
        /// empty tenant password collapses it.
        /// </summary>
        private Visibility _areaTipVisibility;

        //发送验证码标签背景
        private Brush sendCodeBorderBrush = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
        //发送验证码文本颜色
        private Brush sendCodeForeground = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));

        /// <summary>
        /// Address of the Weixin QR-connect page from the "WxQRcodeUrl" app setting, else the
        /// built-in address; used for the first load and for reloading after a failed scan.
        /// </summary>
        string url = ConfigurationManager.AppSettings["WxQRcodeUrl"] ?? "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WX_APPID&scope=snsapi_login&redirect_uri=http%3A%2F%2Fwww.portal.example%2Fapi%2Fauth%2Fapi%2Fv1%2Fweixin%2FtoWxLogin%3Froute%3D%2Flogin%26appid%3DYOUR_WX_APPID%26name%3Dschool&state=1639562609884&login_type=jssdk&self_redirect=default&styletype=&sizetype=&bgcolor=white&rst=&style=black&href=data:text/css;base64,Ym9keXsNCiAgICBiYWNrZ3JvdW5kLWNvbG9yOiB3aGl0ZSAgISBpbXBvcnRhbnQgOw0KICAgIHBhZGRpbmc6IDBweCA2MXB4IDBweCA2MXB4ICFpbXBvcnRhbnQ7DQp9DQoNCi5vbGQtdGVtcGxhdGV7DQpjb2xvcjogIzlBOURBMDs7DQptYXJnaW4tdG9wOiAwcHggIWltcG9ydGFudDsNCn0NCi5pbXBvd2VyQm94IHsNCnRleHQtYWxpZ246IGxlZnQ7DQp9DQouaW1wb3dlckJveCAudGl0bGUgew0KZGlzcGxheTogbm9uZTsNCn0NCi5pbXBvd2VyQm94IC5pbmZvIHsNCndpZHRoOiAxMDAlICFpbXBvcnRhbnQ7DQptYXJnaW46IDAgYXV0bzsNCn0NCiN3eF9kZWZhdWx0X3RpcHsNCm1hcmdpbi10b3A6IDZweDsNCmJhY2tncm91bmQtY29sb3I6ICNmZmY7IA0KYm9yZGVyLXJhZGl1czogMTAwcHg7DQotbW96LWJvcmRlci1yYWRpdXM6IDEwMHB4Ow0KLXdlYmtpdC1ib3JkZXItcmFkaXVzOiAxMDBweDsNCmJveC1zaGFkb3c6IDAgMCAwIDA7DQotbW96LWJveC1zaGFkb3c6IDAwMDA7DQotd2Via2l0LWJveC1zaGFkb3c6IDAwMDA7DQoNCn0NCi5pbXBvd2VyQm94IC5xcmNvZGUgew0Kd2lkdGg6IDE4OHB4ICFpbXBvcnRhbnQ7DQpoZWlnaHQ6IDE4OHB4Ow0KbWFyZ2luLXRvcDogMHB4ICFpbXBvcnRhbnQ7DQpib3JkZXI6IDFweCBzb2xpZCByZ2JhKDAsIDAsIDAsIDAuMSk7DQp9DQouaW1wb3dlckJveCAuc3RhdHVzIHsNCnBhZGRpbmc6IDBweCAwcHggIWltcG9ydGFudDsNCnRleHQtYWxpZ246IGxlZnQ7DQpiYWNrZ3JvdW5kLWNvbG9yOiB3aGl0ZTsNCn0NCi5pbXBvd2VyQm94IC5zdGF0dXMubm9ybWFsIHsNCiAgICANCiAgICBib3gtc2hhZG93OiB1bnNldCAhaW1wb3J0YW50Ow0KICAgIGJhY2tncm91bmQtY29sb3I6IHdoaXRlICFpbXBvcnRhbnQ7DQp9DQouaW1wb3dlckJveCAuc3RhdHVzIHAgew0KZm9udC1zaXplOiAxMnB4ICFpbXBvcnRhbnQ7DQp9DQoNCi53YWl0aW5nIHsNCm1hcmdpbi1sZWZ0OiAwcHggIWltcG9ydGFudDsNCn0NCi5pbXBvd2VyQm94IC5zdGF0dXNfaWNvbiB7DQptYXJnaW4tcmlnaHQ6IDBweCAhaW1wb3J0YW50Ow0KfQ==";

        private static string _className = MethodBase.GetCurrentMethod().DeclaringType.Name;

        #endregion

        #region 属性

        /// <summary>
        /// All services arrive through Prism's container. listUserInfo starts empty, so
        /// RememberUserInfo works even if AutomaticLogin never loaded a saved list.
        /// </summary>
        public LoginWindowViewModel(IContainerProvider Container, ILoginService loginService, IRegionManager regionManager
            , IDialogService dlgService, ILog log, IAuditingStoreService auditingStoreService, IBigDataService bigDataService)
        {
            _regionManager = regionManager;
            _loginService = loginService;
            _dlgService = dlgService;
            _log = log;
            _auditingStoreService = auditingStoreService;
            _container = Container;
            listUserInfo = new ObservableCollection<RememberUserInfo>();
            _bigDataService = bigDataService;
        }

        /// <summary>
        /// 加载状态
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            // SetProperty raises PropertyChanged only when the value actually changes; every
            // bindable property here follows that pattern.
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// 手机号/用户名显示提示
        /// </summary>
        public Visibility TelHintVisibility
        {
            get { return _telHintVisibility; }
            set { SetProperty(ref _telHintVisibility, value); }
        }

        /// <summary>
        /// 手机号/用户名提示信息
        /// </summary>
        public string TelHintContent
        {
            get { return _telHintContent; }
            set { SetProperty(ref _telHintContent, value); }
        }

        /// <summary>
        /// 验证码提示显示
        /// </summary>
        public Visibility CodeTelHintVisibility
        {
            get { return _codeTelHintVisibility; }
            set { SetProperty(ref _codeTelHintVisibility, value); }
        }

        /// <summary>
        /// 验证码提示文本
        /// </summary>
        public string CodeTelHintContent
        {
            get { return _codeTelHintContent; }
            set { SetProperty(ref _codeTelHintContent, value); }
        }

        /// <summary>
        /// 发送验证码是否可用
        /// </summary>
        public bool SendCodeIsEnabled
        {
            get { return _sendCodeIsEnabled; }
            set { SetProperty(ref _sendCodeIsEnabled, value); }
        }

        /// <summary>
        /// 发送验证码按钮文本
        /// </summary>
        public string SendCodeButtonContent
        {
            get { return _sendCodeButtonContent; }
            set { SetProperty(ref _sendCodeButtonContent, value); }
        }

        /// <summary>
        /// 验证提示背景
        /// </summary>
        public Brush CodeTelHintColor
        {
            get { return _codeTelHintColor; }
            set { SetProperty(ref _codeTelHintColor, value); }
        }

        /// <summary>
        /// 登录按钮是否可用
        /// </summary>
        public bool IsEnabledLoginButton
        {
            get { return _isEnabledLoginButton; }
            set { SetProperty(ref _isEnabledLoginButton, value); }
        }

        /// <summary>
        /// 协议是否同意
        /// </summary>
        public bool IsCheckedAgreement
        {
            get { return _isCheckedAgreement; }
            set { SetProperty(ref _isCheckedAgreement, value); }
        }

        /// <summary>
        /// 勾选登录背景
        /// </summary>
        public Brush CheckedLoginBackground
        {
            get { return _checkedLoginBackground; }
            set { SetProperty(ref _checkedLoginBackground, value); }
        }

        /// <summary>
        /// 账号密码/区域平台登录账号显示提示
        /// </summary>
        public Visibility AccountHintVisibility
        {
            get { return _accountHintVisibility; }
            set { SetProperty(ref _accountHintVisibility, value); }
        }

        /// <summary>
        /// 账号密码提示文本
        /// </summary>
        public string AccountHintContent
        {
            get { return _accountHintContent; }
            set { SetProperty(ref _accountHintContent, value); }
        }

        /// <summary>
        /// 账号密码登录密码显示提示
        /// </summary>
        public Visibility AccountPwdHintVisibility
        {
            get { return _accountPwdHintVisibility; }
            set { SetProperty(ref _accountPwdHintVisibility, value); }
        }

        /// <summary>
        /// 账号密码密码提示文本
        /// </summary>
        public string AccountPwdHintContent
        {
            get { return _accountPwdHintContent; }
            set { SetProperty(ref _accountPwdHintContent, value); }
        }

        public string AccoundUserName
        {
            get { return _accoundUserName; }
            set { SetProperty(ref _accoundUserName, value); }
        }

        public string AccoundPassword
        {
            get { return _accoundPassword; }
            set { SetProperty(ref _accoundPassword, value); }
        }

        /// <summary>
        /// Bound by both the account and the tenant login forms, since both commands read it.
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value);
            }
        }

        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                SetProperty(ref _userPassword, value);
            }
        }

        /// <summary>
        /// 是否勾选记住密码
        /// </summary>
        public bool IsCheckedRememberPwd
        {
            get { return _isCheckedRememberPwd; }
            set { SetProperty(ref _isCheckedRememberPwd, value); }
        }

        /// <summary>
        /// 是否勾选自动登录
        /// </summary>
        public bool IsCheckedAutomaticLogin
        {
            get { return _isCheckedAutomaticLogin; }
            set { SetProperty(ref _isCheckedAutomaticLogin, value); }
        }

        /// <summary>
        /// 区域平台登录账号显示提示
        /// </summary>
        public Visibility AreaHintVisibility
        {
            get { return _areaHintVisibility; }
            set { SetProperty(ref _areaHintVisibility, value); }
        }

        /// <summary>
        /// 账号密码提示文本
        /// </summary>
        public string AreaHintContent
        {
            get { return _areaHintContent; }
            set { SetProperty(ref _areaHintContent, value); }
        }

        /// <summary>
        /// 账号密码登录密码显示提示
        /// </summary>
        public Visibility AreaPwdHintVisibility
        {
            get { return _areaPwdHintVisibility; }
            set { SetProperty(ref _areaPwdHintVisibility, value); }
        }

        /// <summary>
        /// 区域账号密码密码提示文本
        /// </summary>
        public string AreaPwdHintContent
        {
            get { return _areaPwdHintContent; }
            set { SetProperty(ref _areaPwdHintContent, value); }
        }

        /// <summary>
        /// 平台区域
        /// </summary>
        public List<Tenants> ListTenants
        {
            get { return _listTenants; }
            set { SetProperty(ref _listTenants, value); }
        }

        /// <summary>
        /// 选择的区域
        /// </summary>
        public Tenants SelTenant
        {
            get { return _selTenant; }
            set { SetProperty(ref _selTenant, value); }
        }

        /// <summary>
        /// 已获取最新版区域平台账号提示是否显示
        /// </summary>
        public Visibility AreaTipVisibility
        {
            get { return _areaTipVisibility; }
            set { SetProperty(ref _areaTipVisibility, value); }
        }

        /// <summary>
        /// 发送验证码标签背景
        /// </summary>
        public Brush SendCodeBorderBrush
        {
            get { return sendCodeBorderBrush; }
            set { SetProperty(ref sendCodeBorderBrush, value); }
        }

        /// <summary>
        /// 发送验证码文本颜色
        /// </summary>
        public Brush SendCodeForeground
        {
            get { return sendCodeForeground; }
            set { SetProperty(ref sendCodeForeground, value); }
        }

        private bool isCheckedWx;

        public bool IsCheckedWx
        {
            get { return isCheckedWx; }
            set { SetProperty(ref isCheckedWx, value); }
        }

        #endregion

        #region 点击命令

        /// <summary>
        /// 登录
        /// </summary>
        private DelegateCommand<object> _loginVerifyCommond;
        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public DelegateCommand<object> LoginVerifyCommond =>
            _loginVerifyCommond ?? (_loginVerifyCommond = new DelegateCommand<object>(ExecuteLoginVerifyChangedCommand));

        /// <summary>
        /// Expects a Dictionary&lt;string, TextBox&gt; keyed "txtTelPhone" and "txtTelCode" and
        /// reads the text boxes directly instead of bound properties.
        /// </summary>
        void ExecuteLoginVerifyChangedCommand(object parameter)
        {
            var dictionary = parameter as Dictionary<string, TextBox>;
            string phone = dictionary["txtTelPhone"].Text;
            string code = dictionary["txtTelCode"].Text;
            if (string.IsNullOrWhiteSpace(phone))
            {
                this.TelHintVisibility = Visibility.Visible;
                this.TelHintContent = "请输入手机号";
                return;
            }
            // The length check uses the trimmed text, but the regex below tests the untrimmed
            // text, so input with surrounding spaces still ends at the same hint.
            if (phone.Trim().Length != 11)
            {
                this.TelHintVisibility = Visibility.Visible;
                this.TelHintContent = "请输入正确的手机号";
                return;
            }

            // The anchored pattern takes a three-digit prefix from the listed groups plus eight
            // digits: "13912345678" matches through 13[0-9], "16612345678" through 166, and
            // "16012345678" fails. An optional leading 0 would make twelve characters, so after
            // the 11-length check it never applies.
            if (phone.Trim().Length == 11)
            {
                //验证手机号是否正确
                string re = "^0?(13[0-9]|14[5-9]|15[012356789]|166|17[0-8]|18[0-9]|19[89])[0-9]{8}$";
                if (!Regex.IsMatch(phone, re))
                {
                    this.TelHintVisibility = Visibility.Visible;
                    this.TelHintContent = "请输入正确的手机号";
                    return;
                }
            }

            // The phone hint is cleared only once the number passes every check; the code hint is
            // handled separately below.
            this.TelHintVisibility = Visibility.Hidden;

            if (string.IsNullOrWhiteSpace(code))
            {
                this.CodeTelHintVisibility = Visibility.Visible;
                this.CodeTelHintContent = "请输入验证码";
                this.CodeTelHintColor = redBrush;
                return;
            }

            this.CodeTelHintVisibility = Visibility.Hidden;

            // The SMS code travels in the password field. subSystemId is 2 on every login path in
            // this class.
            LoginInfo loginInfo = new LoginInfo()
            {
                userName = phone,
                password = code,
                subSystemId = 2
            };
            // Filled by the service through ref and read afterwards by the dispatcher action
            // through the closure.
            string message = "";
            this.IsLoading = true;
            // IsLoading is raised before the request so the view shows the busy state while the
            // blocking service call runs on a pool thread.
            Task.Run(() =>
            {
                try
                {
                    var userInfo = _loginService.ShortMessageLogin(loginInfo, ref message);

                    // Returns to the UI thread, because bound properties change here and TipsView
                    // is a window.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        IsLoading = false;
                        // A non-empty message wins over a returned user: the tip is shown and no
                        // login happens.
                        if (!string.IsNullOrEmpty(message))
                        {
                            this.TelHintVisibility = Visibility.Hidden;
                            TipsView = _container.Resolve<TipsView>();
                            TipsView.ViewModel.Info = message;
                            TipsView.ShowDialog();
                            return;
                        }

                        // A null user with an empty message only clears the busy state and shows
                        // nothing.
                        if (userInfo != null)
                        {
                            LoginUser = userInfo;
                            LoginType = LoginType.Phone;
                            string Token = userInfo.user.token;
                            LoginShowWindow(Token);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions from the service call land here on the pool thread and are
                    // written to the log and to the auditing store.
                    IsLoading = false;
                    _log.Error(ex, "登录出错");
                    _auditingStoreService.SaveErrorAsync(ex, "登录出错", "", "");
                }
            });
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        private DelegateCommand<object> _sendCodeCommand;
        public DelegateCommand<object> SendCodeCommand =>
            _sendCodeCommand ?? (_sendCodeCommand = new DelegateCommand<object>(ExecuteSendCodeCommand));

        /// <summary>
        /// Applies the same phone checks as the SMS login and then asks the service to send a code.
        /// </summary>
        void ExecuteSendCodeCommand(object parameter)
        {
            var dictionary = parameter as Dictionary<string, TextBox>;
            string phone = dictionary["txtTelPhone"].Text;
            string dd = "";
            if (string.IsNullOrWhiteSpace(phone))
            {
                this.TelHintVisibility = Visibility.Visible;
                this.TelHintContent = "手机号不可为空";
                return;
            }
            if (phone.Trim().Length != 11)
            {
                this.TelHintVisibility = Visibility.Visible;
                this.TelHintContent = "请输入正确的手机号";
                return;
            }

            if (phone.Trim().Length == 11)
            {
                //验证手机号是否正确
                string re = "^0?(13[0-9]|14[5-9]|15[012356789]|166|17[0-8]|18[0-9]|19[89])[0-9]{8}$";
                if (!Regex.IsMatch(phone, re))
                {
                    this.TelHintVisibility = Visibility.Visible;
                    this.TelHintContent = "请输入正确的手机号";
                    return;
                }

                // GetOneCode runs synchronously on the UI thread. Any reply other than exactly
                // "success" is treated as an error text and shown in a tip.
                dd = _loginService.GetOneCode(phone, "1");
                if (dd != "success")
                {
                    this.TelHintVisibility = Visibility.Hidden;
                    TipsView = _container.Resolve<TipsView>();
                    TipsView.ViewModel.Info = dd;
                    TipsView.ShowDialog();
                    return;
                }

                // On success the phone hint is cleared, the blue "code sent" hint appears, and the
                // 60-second resend countdown starts.
                this.TelHintVisibility = Visibility.Hidden;
                this.TelHintContent = "";
                this.CodeTelHintVisibility = Visibility.Visible;
                this.CodeTelHintContent = "验证码已发送到您的手机上，15分钟内输入有效";
                this.CodeTelHintColor = blueBrush;

                TimerUpdate();
            }
        }

        /// <summary>
        /// 同意协议点击登录按钮事件
        /// </summary>
        private DelegateCommand<object> _checkedAgreementCommond;
        public DelegateCommand<object> CheckedAgreementCommond =>
            _checkedAgreementCommond ?? (_checkedAgreementCommond = new DelegateCommand<object>(ExecuteCheckedAgreementCommand));

        /// <summary>
        /// Keeps the login button enabled only while the agreement box is checked; the view binds
        /// IsCheckedAgreement, so this handler reads the new state.
        /// </summary>
        void ExecuteCheckedAgreementCommand(object parameter)
        {
            BrushConverter brush = new BrushConverter(); ;
            if (!IsCheckedAgreement)
            {
                IsEnabledLoginButton = false;
                return;
            }
            IsEnabledLoginButton = true;
        }

        /// <summary>
        /// 账号密码登录
        /// </summary>
        private DelegateCommand<object> _loginAccountCommond;
        public DelegateCommand<object> LoginAccountCommond =>
            _loginAccountCommond ?? (_loginAccountCommond = new DelegateCommand<object>(ExecuteLoginAccountCommand));

        /// <summary>
        /// Uses IsNullOrEmpty, so a name or password made only of spaces passes these checks and
        /// goes to the service.
        /// </summary>
        void ExecuteLoginAccountCommand(object parameter)
        {
            if (string.IsNullOrEmpty(UserName))
            {
                AccountHintVisibility = Visibility.Visible;
                AccountHintContent = "请输入账号";
                return;
            }
            if (string.IsNullOrEmpty(UserPassword))
            {
                AccountHintVisibility = Visibility.Hidden;
                AccountPwdHintVisibility = Visibility.Visible;
                AccountPwdHintContent = "请输入密码";
                return;
            }

            AccountPwdHintVisibility = Visibility.Hidden;
            // The password is MD5-hashed. tenantId is an empty string, which RememberUserInfo
            // saves and AutomaticLogin then treats as an account login because
            // IsNullOrWhiteSpace("") is true.
            LoginInfo loginInfo = new LoginInfo()
            {
                userName = UserName,
                password = MD5Helper.GetMD5(UserPassword),
                subSystemId = 2,
                tenantId = ""
            };
            this.IsLoading = true;
            Task.Run(() => {
                // Here message is local to the task, unlike the SMS path where it is declared
                // outside.
                string message = "";
                try
                {
                    var userInfo = _loginService.AccountLogin(loginInfo, ref message);
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        IsLoading = false;
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            TipsView = _container.Resolve<TipsView>();
                            TipsView.ViewModel.Info = message;
                            TipsView.ShowDialog();
                            return;
                        }
                        if (userInfo != null)
                        {
                            // Saved before the window closes, so the XML reflects the checkbox
                            // states at the moment of this login.
                            RememberUserInfo(loginInfo);
                            string Token = userInfo.user.token;
                            //更新登录人
                            LoginUser = userInfo;
                            LoginType = LoginType.Account;
                            LoginShowWindow(Token);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // A failed account request only clears the busy state; nothing is logged or
                    // shown.
                    IsLoading = false;
                }
            });
        }

        /// <summary>
        /// 记住密码命令
        /// </summary>
        private DelegateCommand<object> _checkedRememberPwdCommond;
        public DelegateCommand<object> CheckedRememberPwdCommond =>
            _checkedRememberPwdCommond ?? (_checkedRememberPwdCommond = new DelegateCommand<object>(ExecuteRememberPwdCommand));

        /// <summary>
        /// Unchecking "remember password" also clears "automatic login", because automatic login
        /// needs the saved password. The event name sent to big data follows the new checkbox
        /// state.
        /// </summary>
        void ExecuteRememberPwdCommand(object parameter)
        {
            if (IsCheckedAutomaticLogin && !IsCheckedRememberPwd)
            {
                IsCheckedAutomaticLogin = false;
            }
            var message = DataManager.Instance.GetMessageInfo(IsCheckedRememberPwd ? "teacher_click_login_rememberpassword" : "teacher_click_login_rememberpasswordcancel", "", "");
            _bigDataService.SendMessageAsync(message);
        }

        /// <summary>
        /// 自动登录
        /// </summary>
        private DelegateCommand<object> _checkedAutomaticLoginCommond;
        public DelegateCommand<object> CheckedAutomaticLoginCommond =>
            _checkedAutomaticLoginCommond ?? (_checkedAutomaticLoginCommond = new DelegateCommand<object>(ExecuteCheckedAutomaticLoginCommand));

        /// <summary>
        /// Checking "automatic login" forces "remember password" on. Together with the handler
        /// above this keeps the rule that automatic login implies a remembered password.
        /// </summary>
        void ExecuteCheckedAutomaticLoginCommand(object parameter)
        {
            if (IsCheckedAutomaticLogin && !IsCheckedRememberPwd)
            {
                IsCheckedRememberPwd = true;
            }
            var message = DataManager.Instance.GetMessageInfo(IsCheckedAutomaticLogin ? "teacher_click_login_automaticlogin" : "teacher_click_login_automaticlogincancel", "", "");
            _bigDataService.SendMessageAsync(message);
        }

        /// <summary>
        /// 登录区域平台
        /// </summary>
        private DelegateCommand<object> _loginAreaPlatformCommond;
        public DelegateCommand<object> LoginAreaPlatformCommond =>
            _loginAreaPlatformCommond ?? (_loginAreaPlatformCommond = new DelegateCommand<object>(ExecuteLoginAreaPlatformCommand));

        /// <summary>
        /// Same empty checks as the account login, but reporting through the Area hint properties;
        /// the password is RSA-encrypted instead of hashed.
        /// </summary>
        void ExecuteLoginAreaPlatformCommand(object parameter)
        {
            if (string.IsNullOrEmpty(UserName))
            {
                AreaHintVisibility = Visibility.Visible;
                AreaHintContent = "请输入账号";
                return;
            }
            if (string.IsNullOrEmpty(UserPassword))
            {
                AreaHintVisibility = Visibility.Hidden;
                AreaPwdHintVisibility = Visibility.Visible;
                AreaPwdHintContent = "请输入密码";
                AreaTipVisibility = Visibility.Collapsed;
                return;
            }

            // The password hint is collapsed and the tenant tip is shown again, undoing the
            // empty-password branch above.
            AreaPwdHintVisibility = Visibility.Collapsed;
            AreaTipVisibility = Visibility.Visible;
            LoginInfo loginInfo = new LoginInfo()
            {
                userName = UserName,
                //密码加密
                password = RsaHelper.RSAEncrypt(UserPassword),
                subSystemId = 2,
                tenantId = _selTenant?.id
            };
            this.IsLoading = true;
            Task.Run(() => {
                string message = "";
                try
                {
                    var userInfo = _loginService.AccountLogin(loginInfo, ref message);
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        IsLoading = false;
                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            TipsView = _container.Resolve<TipsView>();
                            TipsView.ViewModel.Info = message;
                            TipsView.ShowDialog();
                            return;
                        }
                        if (userInfo != null)
                        {
                            // The saved tenantId is what later makes AutomaticLogin use RSA and
                            // LoginType.Area.
                            RememberUserInfo(loginInfo);
                            string Token = userInfo.user.token;
                            //更新登录人
                            LoginUser = userInfo;
                            LoginType = LoginType.Area;

                            LoginShowWindow(Token);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // A failed tenant request only clears the busy state.
                    IsLoading = false;
                }
            });
        }

        /// <summary>
        /// 查看协议
        /// </summary>
        private DelegateCommand<object> _agreementCommond;
        public DelegateCommand<object> AgreementCommond =>
            _agreementCommond ?? (_agreementCommond = new DelegateCommand<object>(ExecuteAgreementCommand));

        /// <summary>
        /// Builds the page address from the "webAddress" setting. A value ending in "/#/" is cut at
        /// the first '#' to end in "/", and then "#/user-serve-agreement" or another route is
        /// appended; an unknown parameter leaves the base with no route.
        /// </summary>
        void ExecuteAgreementCommand(object parameter)
        {
            string url = ConfigurationManager.AppSettings["webAddress"] ?? "http://school.portal.example/#/";
            url = url.Split('#')[0];
            switch (parameter as string)
            {
                //用户服务协议
                case "userServeAgreement":
                    url += "#/user-serve-agreement";
                    break;
                 //用户隐私协议
                case "userPrivacyAgreement":
                    url += "#/user-privacy-agreement";
                    break;
                 //儿童隐私协议
                case "childrenPrivacyAgreement":
                   url += "#/children-privacy-agreement";
                    break;
                default:
                    break;
            }
            // Opened modeless and maximized in its own Chromium-based window, so the login window
            // stays usable.
            ShowAgreementView window = new ShowAgreementView
            {
                Title = "",
            };
            ((global::CefSharp.Wpf.ChromiumWebBrowser)window.Browser).Address = url;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.WindowState = WindowState.Maximized;
            window.Show();
        }

        private DelegateCommand loadedCommand;

        public DelegateCommand LoadedCommand =>
           loadedCommand ?? (loadedCommand = new DelegateCommand(ExecuteLoadedCommand));

        /// <summary>
        /// The timer is created first. Tenants are then fetched on a pool thread, and two
        /// dispatcher posts are queued in order so the tenant list is bound before AutomaticLogin
        /// runs.
        /// </summary>
        void ExecuteLoadedCommand()
        {
            autologinTime = new Timer();
            autologinTime.Interval = 500;
            autologinTime.Elapsed += AutologinTime_Elapsed;

            Task.Run(() =>
            {
                try
                {
                    //获取区域平台
                    var tenantItems = _loginService.GetTenants();
                    //绑定区域平台
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() => {
                        ListTenants = tenantItems;
                        // FirstOrDefault behind ?. leaves SelTenant null when the list is null or
                        // empty.
                        SelTenant = ListTenants?.FirstOrDefault();
                    });
                    // Queued after the binding post at the same priority, so it runs after it. If
                    // GetTenants throws, neither post is made and automatic login does not run.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() => { AutomaticLogin(); });
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "获取第三方登台信息出错");
                    _auditingStoreService.SaveErrorAsync(ex, "获取第三方登台信息出错", "", "");
                }
            });
        }

        /// <summary>
        /// System.Timers raises Elapsed on a pool thread; stopping first keeps it from firing
        /// again.
        /// </summary>
        private void AutologinTime_Elapsed(object sender, ElapsedEventArgs e)
        {
            autologinTime.Stop();
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
            });
        }

        #endregion

        #region 自定义方法

        /// <summary>
        /// 发送验证码计时器
        /// </summary>
        private void TimerUpdate()
        {
            // Greys the send button, disables it and starts a one-second countdown from 60.
            SendCodeBorderBrush = new SolidColorBrush(Color.FromArgb(255, 230, 230, 230));
            SendCodeForeground = new SolidColorBrush(Color.FromArgb(255, 100, 111, 115));

            // A new Timer is made for each send; the disabled button keeps a second countdown from
            // starting through the view.
            Timer timer = new Timer();
            SendCodeIsEnabled = false;
            int i = 60;
            timer.Interval = 1000;

            // Each tick runs on a pool thread, posts the UI update with BeginInvoke and then
            // decrements i. The posted action reads the shared i when it runs.
            timer.Elapsed += (object s, ElapsedEventArgs e) =>
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SendCodeButtonContent = i.ToString() + "S";
                    // When the action sees i at 0 it restores the button text, the blue brushes
                    // and the enabled state, clears the code hint and stops the timer.
                    if (i == 0)
                    {
                        SendCodeButtonContent = "发送验证码";
                        CodeTelHintVisibility = Visibility.Hidden;
                        CodeTelHintContent = "";
                        SendCodeIsEnabled = true;
                        SendCodeBorderBrush = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
                        SendCodeForeground = new SolidColorBrush(Color.FromArgb(255, 41, 127, 255));
                        timer.Stop();

                    }
                }));
                i--;
            };
            timer.Start();
        }

        /// <summary>
        /// Builds an entry from the checkbox states, the name sent to the server and the raw typed
        /// password, which is blanked when "remember password" is off.
        /// </summary>
        private void RememberUserInfo(LoginInfo loginInfo)
        {
            RememberUserInfo userInfo = new RememberUserInfo();
            userInfo.AutomaticLogon = IsCheckedAutomaticLogin;
            userInfo.RememberPwd = IsCheckedRememberPwd;
            userInfo.UserName = loginInfo.userName;
            userInfo.UserPwd = UserPassword;
            userInfo.tenantId = loginInfo.tenantId;
            if (!IsCheckedRememberPwd)
            {
                userInfo.UserPwd = "";
            }
            //用户密码保存数组排序
            listUserInfo.Remove(listUserInfo.FirstOrDefault(u => u.UserName == userInfo.UserName));
            //新用户密码保存到第一位
            listUserInfo.Insert(0, userInfo);
            loginInfoXmlHelper.CreateXml(listUserInfo.ToList());
        }

        /// <summary>
        /// Loads the saved list and uses only its first, most recent entry. It restores the
        /// remember checkbox and, when that entry asks for automatic login, replays the login.
        /// </summary>
        private void AutomaticLogin()
        {
            string message = "";
            try
            {
                listUserInfo = loginInfoXmlHelper.GetLoginInfo();
                var loginUser = listUserInfo.FirstOrDefault();
                if (loginUser != null)
                {
                    //记住密码赋值操作
                    if (loginUser.RememberPwd)
                    {
                        IsCheckedRememberPwd = true;
                    }

                    //自动登录
                    if (loginUser.AutomaticLogon)
                    {
                        IsLoading = true;

                        LoginInfo loginInfo = new LoginInfo()
                        {
                            userName = loginUser.UserName                  
                        };

                        // Encodes the saved raw password the same way the interactive path did:
                        // RSA with the tenant id when one was saved, MD5 otherwise.
                        if (!string.IsNullOrWhiteSpace(loginUser.tenantId))
                        {
                            loginInfo.password = RsaHelper.RSAEncrypt(loginUser.UserPwd);
                            loginInfo.tenantId = loginUser.tenantId;
                        }
                        else
                        {
                            loginInfo.password = MD5Helper.GetMD5(loginUser.UserPwd);
                        }

                        loginInfo.subSystemId = 2;

                        Task.Run(() => {
                            var userInfo = _loginService.AccountLogin(loginInfo, ref message);
                            // Invoke waits on the pool thread until the UI work is done, where the
                            // other paths post with InvokeAsync.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                IsLoading = false;
                                if (!string.IsNullOrWhiteSpace(message))
                                {
                                    TipsView = _container.Resolve<TipsView>();
                                    TipsView.ViewModel.Info = message;
                                    TipsView.ShowDialog();
                                    return;
                                }
                                if (userInfo != null)
                                {
                                    string Token = userInfo.user.token;
                                    //更新登录人
                                    LoginUser = userInfo;
                                    // The login type is derived from the saved tenant id, since
                                    // the entry stores no type of its own.
                                    LoginType = string.IsNullOrWhiteSpace(loginInfo.tenantId) ? LoginType.Account : LoginType.Area;
                                    LoginShowWindow(Token);
                                }
                            });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                _log.Error(ex, "AutomaticLogin");
                _auditingStoreService.SaveErrorAsync(ex, "自动登录失败", "", "");
            }
        }

        #endregion

        #region 微信登录

        private DelegateCommand<object> _tbWx_LoadedCommand;
        public DelegateCommand<object> TbWx_LoadedCommand =>
           _tbWx_LoadedCommand ?? (_tbWx_LoadedCommand = new DelegateCommand<object>(ExecuteTbWx_LoadedCommand));

        ExtChromiumBrowser browser;
        /// <summary>
        /// Expects the hosting Grid and acts only once it has a width. The first call creates the
        /// browser, hooks the scan event and request handler and adds it to the grid; later calls
        /// reload the page so a fresh QR code appears.
        /// </summary>
        public void ExecuteTbWx_LoadedCommand(object parameter)
        {
            var grid = parameter as Grid;
            if (grid.ActualWidth > 0)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (browser == null)
                    {
                        //初始化 
                        browser = new ExtChromiumBrowser();
                        browser.WxLoginEvent += Browser_WxLoginEvent;
                        browser.RequestHandler = new LoginRequestHandler(browser, _log);
                        browser.Address = url;
                        grid.Children.Add(browser);
                    }
                    else
                    {
                        browser.Load(url);
                    }
                });
            }
        }

        //微信扫码成功后请求数据
        private void Browser_WxLoginEvent(UserInfo userInfo, string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                //获取token并且直接登录
                if (userInfo == null || userInfo.user == null|| string.IsNullOrWhiteSpace(userInfo.user.token))
                {
                    browser.Load(url);
                    TipsView = _container.Resolve<TipsView>();
                    TipsView.ViewModel.Info = "微信扫码登录失败可能没有绑定";
                    TipsView.ShowDialog();
                }
                else
                {
                    LoginUser = userInfo;
                    this.LoginType = LoginType.Weixin;
                    LoginShowWindow(userInfo.user.token);

                }
            });
        }

        #endregion

        #region 自动关闭窗口


        /// <summary>
        /// Finds the first open LoginWindow and sets its DialogResult to true; for a window opened
        /// with ShowDialog this closes it and that call returns true.
        /// </summary>
        private void LoginShowWindow(string token)
        {
            var window = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is Views.LoginWindow);
            if (window!= null)
            {
                window.DialogResult = true;
            }
        }
        #endregion
    }
}
