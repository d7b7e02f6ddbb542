/*
 * Main shell window that starts minimized and hidden, shows a ScreenView once loaded, and reveals
 * itself only after the login dialog succeeds. The ScreenView's Closed event and the LogoutEvent
 * subscription both lead into LogIn, which either shows and maximizes this window or shuts the
 * application down. A native message hook set up in SourceInitialized receives WM_COPYDATA file
 * names and republishes them as OpenCourseFileEvent. Logout clears the remembered automatic-logon
 * flag, resets the view model, hides the window and runs the login flow again with a freshly
 * resolved LoginWindow.
 */
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WpfScreenHelper;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Event;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Login.HelperCommon;
using WELDEDEX.TeacherSpace.Login.Views;
using WELDEDEX.TeacherSpace.ViewModels;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using WELDEDEX.TeacherSpace.Login.ViewModels;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Core;
using System.Windows.Resources;
using System.IO;

namespace WELDEDEX.TeacherSpace.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region 属性
        public bool LoadFinish = false;

        private IEventAggregator _event;
        /// <summary>
        /// Tolerance in pixels around each corner inside which WmNCHitTest reports a diagonal
        /// resize zone; corners are tested before the plain edges.
        /// </summary>
        private readonly int cornerWidth = 8;
        /// <summary>
        /// Tolerance for the straight edges in WmNCHitTest, checked only after all four corner
        /// tests have failed.
        /// </summary>
        private readonly int customBorderThickness = 7;
        private ILog _logger;
        /// <summary>
        /// Horizontal system DPI read once in the constructor; Full and Restore divide working-area
        /// pixels by it and multiply by 96 to get WPF device-independent units.
        /// </summary>
        private float DIP;
        private IContainerExtension _container;
        private LoginWindow _loginWnd;
        private IAuditingStoreService _auditingStoreService;
        private ILoginService _loginService;
        private IBigDataService _dataService;

        LoginInfoXmlHelper loginInfoXmlHelper = new LoginInfoXmlHelper();
        DoubleAnimation transAnimation;

        #endregion

        #region 方法
        public MainWindow(IEventAggregator ea, ILog log, IContainerExtension container, IAuditingStoreService auditingStoreService,
            ILoginService loginService,
            IBigDataService dataService)
        {
            // The window starts minimized and hidden so nothing is shown before login; LogIn is
            // the step that makes it visible and maximizes it.
            InitializeComponent();
            this.WindowState = WindowState.Minimized;
            this.Visibility = Visibility.Hidden;
            _event = ea;
            _logger = log;
            _container = container;
            _auditingStoreService = auditingStoreService;
            // Passing IntPtr.Zero makes GDI+ measure the desktop, so DpiX is the system DPI, for
            // example 144 at 150% scaling.
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                DIP = g.DpiX;
            }
            _loginService = loginService;
            _dataService = dataService;
            // The native window handle exists only from SourceInitialized on, so the message hook
            // cannot be added here in the constructor.
            this.SourceInitialized += MainWindow_SourceInitialized;
            // The event aggregator may raise LogoutEvent from any thread, so LogoutAction marshals
            // its work onto the dispatcher.
            _event.GetEvent<LogoutEvent>().Subscribe(LogoutAction);
        }
        private void Full()
        {
            this.Left = 0;
            this.Top = 0;
            // Converts pixels to DIPs: a 2880-pixel working width at 144 DPI gives 2880 * 96 / 144
            // = 1920.
            this.Width = Screen.PrimaryScreen.WorkingArea.Width * 96 / DIP;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height * 96 / DIP;
        }

        private void Restore()
        {
            // Left is width minus three quarters of width, which is one quarter, and together with
            // the half width set below this centers the window; with a 1920-DIP area it gives Left
            // 480 and Width 960.
            this.Left = Screen.PrimaryScreen.WorkingArea.Width * 96 / DIP - Screen.PrimaryScreen.WorkingArea.Width * 96 / DIP * 0.75;
            this.Top = Screen.PrimaryScreen.WorkingArea.Height * 96 / DIP - Screen.PrimaryScreen.WorkingArea.Height * 96 / DIP * 0.75;
            this.Width = Screen.PrimaryScreen.WorkingArea.Width * 96 / DIP * 0.5;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height * 96 / DIP * 0.5;
        }

        private void Mainwindow_Closed(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 主窗口加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Mainwindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing this ScreenView is what starts the login flow through ScreenWnd_Closed with
            // non-null event args.
            var screenView = new ScreenView(this, _auditingStoreService);
            screenView.Show();
            screenView.Closed += ScreenWnd_Closed;
            // Queued on the dispatcher, so the LoginWindow is resolved only after this Loaded
            // handler has returned.
            Dispatcher.InvokeAsync(() =>
            {
                _loginWnd = _container.Resolve<LoginWindow>();
                _loginWnd.Title = "课堂助手";
            });

            (DataContext as MainWindowViewModel)?.MainLoadedCommand.Execute(this);
            Drop += MainWindow_Drop;
            DragEnter += MainWindow_DragEnter;
            AllowDrop = true;

        }

        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
           
        }

        private void MainWindow_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get the Link cursor; any other payload is refused with None.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void LogoutAction(string value)
        {
            Dispatcher.InvokeAsync(() =>
            {
                var vm = (this.DataContext as MainWindowViewModel);
                // If the view model refuses to quit, logout stops here and no state has been
                // changed yet.
                if (!vm.CanQuit())
                {
                    return;
                }

                /*退出*/
                var bigMessage = DataManager.Instance.GetMessageInfo("teacher_click_homepage_exit", "LogoutAction");
                _dataService.SendMessageAsync(bigMessage);

                // Order matters: the account is logged out and automatic logon switched off before
                // the window hides, so the next login dialog will not sign in on its own.
                _loginService.LogOutAccount();
                CancelAutomaticLogon();
                vm?.LogoutAction();
                vm?.ResetBrowser();
                this.Visibility = Visibility.Hidden;

                // The audit entry and second analytics message are sent only while a user is still
                // recorded, before LoginUser is cleared two steps later.
                if (DataManager.Instance.LoginUser != null)
                {
                    _auditingStoreService.SaveInfoAsync("退出登录", DataManager.Instance.LoginUser.ToJson() ?? "", Core.Model.ELogLevel.Logout);
                    var bigMessage1 = DataManager.Instance.GetMessageInfo("teacher_click_homepage_exit", "OnExit");
                    var pointService = new BigDataService();
                    pointService?.SendMessageAsync(bigMessage1);
                }

                DataManager.Instance.LoginUser = null;
                // A new LoginWindow is resolved for each logout, since the previous one has
                // already been shown with ShowDialog.
                _loginWnd = _container.Resolve<LoginWindow>();
                _loginWnd.Title = "课堂助手";
                // Null event args tell ScreenWnd_Closed to skip the command-line file check and go
                // straight to LogIn.
                ScreenWnd_Closed(this, null);
            });
        }

        private void ScreenWnd_Closed(object sender, EventArgs e)
        {
            if (e != null)
            {
                // The first element of the command-line array is the program path, so args[1] is
                // the first real argument.
                var args = Environment.GetCommandLineArgs();
                if (_event != null)
                {
                    if (args.Length > 1)
                    {
                        var arg = args[1];
                        // When the first argument's extension contains "nbc", the course file is
                        // opened through the event and login is skipped by returning early.
                        if (Path.GetExtension(arg).ToLower().Contains("nbc"))
                        {
                            _event.GetEvent<OpenCourseFileEvent>().Publish(arg);
                            return;
                        }
                    }

                }
            }
            LogIn();
        }
        /// <summary>
        /// 登录窗口
        /// </summary>
        /// <returns></returns>
        public bool LogIn()
        {
            // With no LoginWindow resolved yet, the dialog is skipped and the method falls through
            // to showing the main window.
            if (_loginWnd != null)
            {
                // A login dialog already on screen means a login is in progress, so it returns
                // true without showing it again or touching the main window.
                if (_loginWnd.IsVisible)
                {
                    return true;
                }

                // ShowDialog blocks until the dialog closes; only a true result counts as a
                // successful login.
                if (_loginWnd.ShowDialog() == true)
                {
                    var loginVM = _loginWnd.DataContext as LoginWindowViewModel;
                    if (loginVM != null && this.DataContext is MainWindowViewModel windowViewModel)
                    {
                        // LoginEvent is published only when both data contexts have the expected
                        // view-model types, carrying the user and login type from the dialog.
                        _event.GetEvent<LoginEvent>().Publish(new LoginArgs() { UserInfo = loginVM.LoginUser, LoginType = loginVM.LoginType });
                    }
                }
                else if (System.Windows.Application.Current != null)
                {
                    // Cancelling or failing the login shuts the whole application down instead of
                    // leaving a hidden main window running.
                    System.Windows.Application.Current.Shutdown(0);
                    return false;
                }
                else
                {
                    // Fallback when no WPF Application object exists: the process is ended
                    // directly with exit code 0.
                    Environment.Exit(0);
                    return false;
                }
            }

            // Reached after a successful login or when no LoginWindow exists; this is where the
            // hidden, minimized window from the constructor becomes visible.
            this.Visibility = Visibility.Visible;
            this.WindowState = WindowState.Maximized;
            return true;
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            source.AddHook(WndProc);
        }

        /// <summary>
        /// Every message other than WM_COPYDATA is left unhandled, and the return value is always
        /// IntPtr.Zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((uint)msg)
            {
                case Win32.WM_COPYDATA:
                    var fileName = string.Empty;
                    try
                    {
                        var st = (Win32.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32.COPYDATASTRUCT));
                        // cbData gives the payload length in bytes; the bytes are copied out of
                        // the sender's buffer before they are decoded.
                        var lpData = new byte[st.cbData];
                        Marshal.Copy(st.lpData, lpData, 0, lpData.Length);
                        // Encoding.Default decodes with the system's ANSI code page, so the sender
                        // has to write the file name in that encoding.
                        fileName = System.Text.Encoding.Default.GetString(lpData);
                        _logger.Info("open file from wndProc " + fileName);
                        handled = true;
                        //打开一个课程文件
                        Task.Run(() =>
                        {
                            _event.GetEvent<OpenCourseFileEvent>().Publish(fileName);
                        });
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "打开copyData的课程出错 " + fileName);
                        _auditingStoreService.SaveErrorAsync(e, "打开copyData的课程出错", DataManager.Instance.LoginUser?.ToJson());
                    }
                    break;

            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Converts a WM_NCHITTEST lParam into a resize zone; the low 16 bits hold X and the high
        /// 16 bits hold Y as signed values, so coordinates left of or above the primary screen stay
        /// negative.
        /// </summary>
        IntPtr WmNCHitTest(IntPtr lParam, ref bool handled)
        {
            mousePoint.X = (short)(lParam.ToInt32() & 0xFFFF);
            mousePoint.Y = (short)(lParam.ToInt32() >> 16);
            handled = true;
            //偏差值8，可随意设定
            if (Math.Abs(mousePoint.Y - Top) <= cornerWidth &&
                Math.Abs(mousePoint.X - Left) <= cornerWidth)
                return (IntPtr)HitTest.HTTOPLEFT;
            if (Math.Abs(ActualHeight + Top - mousePoint.Y) <= cornerWidth &&
                Math.Abs(mousePoint.X - Left) <= cornerWidth)
                return (IntPtr)HitTest.HTBOTTOMLEFT;
            if (Math.Abs(mousePoint.Y - Top) <= cornerWidth &&
                Math.Abs(ActualWidth + Left - mousePoint.X) <= cornerWidth)
                return (IntPtr)HitTest.HTTOPRIGHT;
            if (Math.Abs(ActualWidth + Left - mousePoint.X) <= cornerWidth &&
                Math.Abs(ActualHeight + Top - mousePoint.Y) <= cornerWidth)
                return (IntPtr)HitTest.HTBOTTOMRIGHT;

            if (Math.Abs(mousePoint.X - Left) <= customBorderThickness)
                return (IntPtr)HitTest.HTLEFT;
            if (Math.Abs(ActualWidth + Left - mousePoint.X) <= customBorderThickness)
                return (IntPtr)HitTest.HTRIGHT;
            if (Math.Abs(mousePoint.Y - Top) <= customBorderThickness)
                return (IntPtr)HitTest.HTTOP;
            if (Math.Abs(ActualHeight + Top - mousePoint.Y) <= customBorderThickness)
                return (IntPtr)HitTest.HTBOTTOM;

            // A point outside all corner and edge zones is handed back to normal processing with
            // handled reset to false.
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// 取消自动登录
        /// </summary>
        void CancelAutomaticLogon()
        {
            try
            {
                var recentlyInfoXmlHelper = new LoginInfoXmlHelper();
                // With an empty list nothing is written; otherwise the first remembered user is
                // copied with AutomaticLogon set to false and every other field kept.
                var rememberUsers = recentlyInfoXmlHelper.GetLoginInfo();
                if (rememberUsers.Count != 0)
                {
                    RememberUserInfo userInfo = new RememberUserInfo();
                    userInfo.AutomaticLogon = false;
                    userInfo.RememberPwd = rememberUsers[0].RememberPwd;
                    userInfo.UserName = rememberUsers[0].UserName;
                    userInfo.UserPwd = rememberUsers[0].UserPwd;
                    userInfo.tenantId = rememberUsers[0].tenantId;
                    // The first entry with the same user name is index 0 itself, so the old copy
                    // is removed and the new one takes its place at the front before the XML is
                    // rewritten.
                    rememberUsers.Remove(rememberUsers.FirstOrDefault(u => u.UserName == userInfo.UserName));
                    rememberUsers.Insert(0, userInfo);
                    recentlyInfoXmlHelper.CreateXml(rememberUsers.ToList());
                }
            }
            catch (Exception ex)
            {
                _auditingStoreService.SaveErrorAsync(ex, "保存退出登录信息出错");
                _logger.Error(ex, "保存退出登录信息出错");
            }
        }
        #endregion

        #region 自定义标题栏
        /// <summary>
        /// Win32 WM_NCHITTEST return codes; the alias members share the value of the member they
        /// are set equal to.
        /// </summary>
        public enum HitTest
        {
            HTERROR = (-2),
            HTTRANSPARENT = (-1),
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = HTGROWBOX,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTREDUCE = HTMINBUTTON,
            HTMAXBUTTON = 9,
            HTZOOM = HTMAXBUTTON,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTCLOSE = 20,
            HTHELP = 21,
        }

        /// <summary>
        /// Scratch point that WmNCHitTest overwrites on each call with the decoded cursor position.
        /// </summary>
        Point mousePoint;

        /// <summary>
        /// 关闭客户端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WinCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WinMinClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_WinMaxClick(object sender, RoutedEventArgs e)
        {
            // Toggles between Maximized and Normal; a Minimized window goes to Maximized.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }
        }

        private void Mainwindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            (DataContext as MainWindowViewModel)?.WinSizeChanged.Execute(ActualWidth);
            if (this.WindowState == WindowState.Maximized)
                CheckBoxMaxName.IsChecked = true;
            else
                CheckBoxMaxName.IsChecked = null; // 设置中途状态切换至首次状态，对应值为null，不赋值false
        }
        #endregion
    }
}
