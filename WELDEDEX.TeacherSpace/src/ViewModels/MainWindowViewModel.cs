/*
 * Acts as the view model behind the main shell window, which holds a tab strip of pages. The home
 * page is added first when the window loads, and every later tab comes from an OpenWindowEvent;
 * search, the message centre, the help centre and browser pop-ups all publish that event. Each tab
 * carries a CefSharpView or another child view, and only the selected one is visible. Tab widths
 * are worked out again from the window width and search-box width each time SelectedPageItem is
 * assigned. Login starts analytics, install auditing and a 60-second unread-message poll. Closing
 * can minimise to a tray icon or run exit checks for pending downloads, PPT editing and an active
 * class.
 */
using CefSharp;
using EVDEVAN.TeacherSpace.Application;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using SuperSocket.WebSocket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using WELDEDEX.TeacherBoard.CommonUI.UI;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Common.Utility;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;
using WELDEDEX.TeacherSpace.CefSharp.Views;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Course;
using WELDEDEX.TeacherSpace.Course.ViewModels;
using WELDEDEX.TeacherSpace.Course.Web;
using WELDEDEX.TeacherSpace.Event;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Login;
using WELDEDEX.TeacherSpace.Login.ViewModels;
using WELDEDEX.TeacherSpace.Model;
using WELDEDEX.TeacherSpace.Views;
using WELDEDEX.TeacherSpace.WebSocket;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;
using IContainer = System.ComponentModel.IContainer;
using Rect = System.Windows.Rect;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    /// <summary>
    /// Shared state lives in PageItems, DownloadPages, the DataManager singleton and the two
    /// timers. ExecuteMainLoadedCommand must run before anything that touches _homeView or _homeVM,
    /// such as reload, search, zoom and logout.
    /// </summary>
    public class MainWindowViewModel : BindableBase
    {
        private IContainerProvider _container;
        private IDialogService _dlgService;
        private ICourseService _courseService;
        private ICourseFile _courseFile;
        private IMediaService _mediaService;
        private IBookService _bookService;
        private IUnReadMsgDataService _unReadMsgDataService;
        private HomeView _homeView;
        private HomeViewModel _homeVM;
        private ILog _log;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        private IAuditingStoreService _auditingStoreService;
        private IBigDataService _bigDataService;

        /// <summary>
        /// Tray icon objects, created only on the first InitialTray call and reused after that.
        /// </summary>
        private NotifyIcon notifyIcon1;

        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private IContainer components;
        /// <summary>
        /// Window state saved when web content asks to go full screen, so the same state can be
        /// restored when it asks to shrink.
        /// </summary>
        private WindowState winstatebefore;
        /// <summary>
        /// Created on load and started by LogoutAction. It removes one tab per 100 ms tick until
        /// only the home tab is left.
        /// </summary>
        private DispatcherTimer removeTabTime;
        /// <summary>
        /// Polls the unread-message count every 60 seconds once the first login has created it.
        /// </summary>
        private DispatcherTimer GetUnReadMsgNumTimer;

        private PageItemData selectedPageItem;
        private Visibility _windowVb;
        private WindowState _windowstate;
        private bool _windowShowInTb;
        private Visibility _bordervis;
        private WindowStyle _winstyle;
        private bool _useNoneWindowStyle;
        private bool _fullIgnore;
        private bool _fullShowTitle;
        private bool _showTaskbar;
        private string title;
        private FrameworkElement childView;
        private bool isOpenWeChatPopup;
        private PersonalCenterViewModel personalCenter;
        private CefSharpView kefuView;
        /// <summary>
        /// Cleared by the first successful Login so that stored course-open records are uploaded
        /// only once per run.
        /// </summary>
        private bool bFirstLogin = true;
        /// <summary>
        /// Last known window width, updated by WinSizeChangedCommand and used by the tab-width
        /// calculation in SelectedPageItem.
        /// </summary>
        private double WinWidth = 1300;
        /// <summary>
        /// Width taken by the search box: 41 when collapsed and 245 when expanded, set by the two
        /// search-width commands.
        /// </summary>
        private double SearchWidth = 41;
        private string _txtSearch;
        private int _unReadMessageNum;
        private Visibility _vbSearchMax = Visibility.Collapsed;
        private Visibility _vbSearchMin;
        public ObservableCollection<PageItemData> PageItems { get; set; } = new ObservableCollection<PageItemData>();

        /// <summary>
        /// Besides storing the selection, the setter redoes the layout of the whole tab strip, so
        /// other code assigns selectedPageItem back to itself to force a relayout after a width
        /// change.
        /// </summary>
        public PageItemData SelectedPageItem
        {
            get => selectedPageItem;
            set
            {
                SetProperty(ref selectedPageItem, value);
                // Clear separator lines on the selected tab and on the one after it. For 4 tabs
                // with index 1 selected, tabs 1 and 2 lose their lines. With two tabs or fewer, no
                // tab shows a line.
                int itemsCount = this.PageItems.Count;
                foreach (var item in this.PageItems)
                {
                    item.ShowLine = true;
                }

                if (this.PageItems.Count > 2)
                {
                    for (int i = 0; i < itemsCount; i++)
                    {
                        if (this.PageItems[i] == value)
                        {
                            PageItems[i].ShowLine = false;
                            if (i + 1 < itemsCount)
                            {
                                PageItems[i + 1].ShowLine = false;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item1 in this.PageItems)
                    {
                        item1.ShowLine = false;
                    }
                }

                // Space for the tabs is WinWidth minus 436, SearchWidth and 130, split evenly. At
                // width 1300 with the box collapsed this is 693. Three tabs get 231 each, which is
                // capped at 130 with a 16 margin. Eight tabs get Round(86.625)=87 plus
                // Round(86/8)=11, giving 98, and the margin becomes Round(16*98/130)=12.
                double tabWidth;
                double tabMarginWidth;
                if (Math.Round((WinWidth - 436 - SearchWidth - 130) / PageItems.Count) >= 130)
                {
                    tabWidth = 130;
                    tabMarginWidth = 16;
                }
                else
                {
                    tabWidth = Math.Round((double)((WinWidth - 436 - SearchWidth - 130) / PageItems.Count)) + Math.Round(Math.Floor((WinWidth - 436 - SearchWidth - 130) / PageItems.Count) / PageItems.Count);
                    tabMarginWidth = Math.Round(16 * (tabWidth / 130), 0);
                }

                // The home tab keeps the fixed 130 width it got on load, because only tabs without
                // the home style are resized.
                foreach (var item in this.PageItems)
                {
                    if (item.IsHomeStyle == false)
                    {
                        item.TabHanderWidth = tabWidth;
                        item.TabTextMarginWidth = tabMarginWidth;
                    }
                }

                // Show only the selected tab's view and hide every other tab's view. Hidden is
                // used rather than removal, so the views stay alive in the visual tree.
                if (value != null)
                {
                    if (value.ChildView != null)
                    {
                        value.ChildView.Visibility = Visibility.Visible;
                        foreach (var item in this.PageItems)
                        {
                            if (item != value)
                            {
                                if (item.ChildView != null)
                                {
                                    item.ChildView.Visibility = Visibility.Hidden;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tabs whose browser began a download. They are moved here out of PageItems so the browser
        /// stays alive until Browser_DownloadFinish disposes it.
        /// </summary>
        public List<PageItemData> DownloadPages = new List<PageItemData>();

        /// <summary>
        /// Takes its services from the container. Login events are handled on the publisher's
        /// thread, while window-open and zoom events are moved to the UI thread because they touch
        /// views.
        /// </summary>
        public MainWindowViewModel(IRegionManager regionManager, IContainerExtension container,
            IDialogService dlgService,
            IEventAggregator ea, ICourseService courseService,
            ICourseFile courseFile, IMediaService mediaService, ILog log, IAuditingStoreService auditingStoreService, IBigDataService bigDataService, IBookService bookService, IUnReadMsgDataService unReadMsgDataService)
        {
            ShowTaskbar = true;
            Windowstate = WindowState.Normal;
            FullShowTitle = true;
            this._container = container;
            this._dlgService = dlgService;
            this._courseService = courseService;
            this._courseFile = courseFile;
            this._mediaService = mediaService;
            this._log = log;
            this._regionManager = regionManager;
            this._auditingStoreService = auditingStoreService;
            this._bigDataService = bigDataService;
            this._bookService = bookService;
            this._unReadMsgDataService = unReadMsgDataService;
            this._ea = ea;
            _ea.GetEvent<LoginEvent>().Subscribe(Login);
            _ea.GetEvent<OpenWindowEvent>().Subscribe(OpenWindowEventProc, ThreadOption.UIThread);
            Title = "星光智慧教学平台";
            _ea.GetEvent<ZoomSetEvent>().Subscribe(SetZoom, ThreadOption.UIThread);
        }

        public Visibility WindowVb
        {
            get => _windowVb;
            set => SetProperty(ref _windowVb, value);
        }

        public WindowState Windowstate
        {
            get => _windowstate;
            set => SetProperty(ref _windowstate, value);
        }

        public bool WindowShowInTb
        {
            get => _windowShowInTb;
            set => SetProperty(ref _windowShowInTb, value);
        }

        public Visibility bordervis
        {
            get => _bordervis;
            set => SetProperty(ref _bordervis, value);
        }

        public WindowStyle Winstyle
        {
            get => _winstyle;
            set => SetProperty(ref _winstyle, value);
        }

        public bool FullUseNone
        {
            get => _useNoneWindowStyle;
            set => SetProperty(ref _useNoneWindowStyle, value);
        }

        public bool FullIgnore
        {
            get { return _fullIgnore; }
            set { SetProperty(ref _fullIgnore, value); }
        }

        public bool FullShowTitle
        {
            get { return _fullShowTitle; }
            set { SetProperty(ref _fullShowTitle, value); }
        }

        public bool ShowTaskbar
        {
            get => _showTaskbar;
            set => SetProperty(ref _showTaskbar, value);
        }

        /// <summary>
        /// 当前窗口title
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }

        /// <summary>
        /// 当前展示视图
        /// </summary>
        public FrameworkElement ChildView
        {
            get { return childView; }
            set { SetProperty(ref childView, value); }
        }

        /// <summary>
        /// 是否打开微信弹窗
        /// </summary>
        public bool IsOpenWeChatPopup
        {
            get { return isOpenWeChatPopup; }
            set
            {
                SetProperty(ref isOpenWeChatPopup, value);
            }
        }

        public PersonalCenterViewModel PersonalCenter
        {
            get { return personalCenter; }
            set { SetProperty(ref personalCenter, value); }
        }

        public CefSharpView KefuView
        {
            get { return kefuView; }
            set { SetProperty(ref kefuView, value); }
        }

        public string TxtSearch
        {
            get => _txtSearch;
            set => SetProperty(ref _txtSearch, value);
        }

        public int UnReadMessageNum
        {
            get => _unReadMessageNum;
            set => SetProperty(ref _unReadMessageNum, value);
        }

        public Visibility VbSearchMax
        {
            get => _vbSearchMax;
            set => SetProperty(ref _vbSearchMax, value);
        }

        public Visibility VbSearchMin
        {
            get => _vbSearchMin;
            set => SetProperty(ref _vbSearchMin, value);
        }

        /// <summary>
        /// Every command is created lazily on first access and then cached, so bindings always get
        /// the same instance.
        /// </summary>
        private DelegateCommand _btSetCommand;
        public DelegateCommand BtSetCommand => _btSetCommand ?? (_btSetCommand = new DelegateCommand(ExecuteBtSetCommand));

        private DelegateCommand _reloadPageCommand;

        public DelegateCommand ReloadPageCommand =>
            _reloadPageCommand ?? (_reloadPageCommand = new DelegateCommand(ExecuteReloadPage));

        private DelegateCommand _btMixCommand;

        public DelegateCommand BtMixCommand =>
            _btMixCommand ?? (_btMixCommand = new DelegateCommand(ExecuteBtMixCommand));

        private DelegateCommand<Window> _mainLoadedCommand;

        public DelegateCommand<Window> MainLoadedCommand =>
            _mainLoadedCommand
            ?? (_mainLoadedCommand = new DelegateCommand<Window>(ExecuteMainLoadedCommand));

        private DelegateCommand _winStateChanged;

        public DelegateCommand WinStateChanged =>
            _winStateChanged
            ?? (_winStateChanged = new DelegateCommand(WinStateChangedCommand));

        private DelegateCommand<object> _winSizeChanged;
        /// <summary>
        /// 窗体大小调整事件
        /// </summary>
        public DelegateCommand<object> WinSizeChanged =>
            _winSizeChanged
            ?? (_winSizeChanged = new DelegateCommand<object>(WinSizeChangedCommand));

        private DelegateCommand _weChatCommand;

        public DelegateCommand WeChatCommand =>
            _weChatCommand ?? (_weChatCommand = new DelegateCommand(ExecuteWeChatCommand));

        private DelegateCommand _msgTabCommand;
        public DelegateCommand MsgTabCommand => _msgTabCommand ?? (_msgTabCommand = new DelegateCommand(ExecuteMsgTabCommand));

        private DelegateCommand _customerServiceCommand;

        public DelegateCommand CustomerServiceCommand =>
            _customerServiceCommand ?? (_customerServiceCommand = new DelegateCommand(ExecuteCustomerServiceCommand));

        private DelegateCommand _helpCenterCommand;
        public DelegateCommand HelpCenterCommand => _helpCenterCommand ?? (_helpCenterCommand = new DelegateCommand(ExecuteHelpCenterCommand));

        private DelegateCommand _btSearchCommand;
        public DelegateCommand BtSearchCommand => _btSearchCommand ?? (_btSearchCommand = new DelegateCommand(ExecuteBtSearchCommand));
        private DelegateCommand _searchCloseWidthCommand;

        public DelegateCommand SearchCloseWidthCommand =>
            _searchCloseWidthCommand ?? (_searchCloseWidthCommand = new DelegateCommand(ExecuteSearchCloseWidthCommand));

        private DelegateCommand _searchWidthCommand;

        public DelegateCommand SearchWidthCommand =>
            _searchWidthCommand ?? (_searchWidthCommand = new DelegateCommand(ExecuteSearchWidthCommand));

        /// <summary>
        /// Collapse the search box to 41 wide, then assign the current selection to itself so the
        /// setter spreads the freed space over the tabs.
        /// </summary>
        private void ExecuteSearchCloseWidthCommand()
        {
            SearchWidth = 41;

            SelectedPageItem = selectedPageItem;
            VbSearchMax = Visibility.Collapsed;
            VbSearchMin = Visibility.Visible;
        }

        /// <summary>
        /// Expand the search box to 245 wide and rerun the tab layout, which can shrink the tabs
        /// when many are open.
        /// </summary>
        private void ExecuteSearchWidthCommand()
        {
            SearchWidth = 245;

            SelectedPageItem = selectedPageItem;
            VbSearchMax = Visibility.Visible;
            VbSearchMin = Visibility.Collapsed;
        }

        private DelegateCommand _gotFocusCommand;
        public DelegateCommand GotFocusCommand => _gotFocusCommand ?? (_gotFocusCommand = new DelegateCommand(ExecuteGotFocusCommand));
        /// <summary>
        /// Switches to the collapsed search-box look without changing SearchWidth, so the tab
        /// widths stay as they are.
        /// </summary>
        private void ExecuteGotFocusCommand()
        {
            VbSearchMax = Visibility.Collapsed;
            VbSearchMin = Visibility.Visible;
        }

        #region 网页全屏

        /// <summary>
        /// Handles a request from web content to enter or leave full screen. ScaleBig hides the
        /// title area and maximises, and any other request restores the saved state and shows the
        /// title again.
        /// </summary>
        private void WindowsSizeSetReceived(JsRequest jsRequest)
        {
            if (jsRequest == JsRequest.ScaleBig)
            {
                FullShowTitle = false;
                winstatebefore = Windowstate;
                Windowstate = WindowState.Maximized;
            }
            else
            {
                Windowstate = winstatebefore;
                FullShowTitle = true;
                FullIgnore = false;
            }

            // A window that was already maximised would not change size. For that case the main
            // window is sized directly to the first screen in Screen.AllScreens: its full bounds
            // when entering full screen and its working area when leaving, so the taskbar is
            // covered only while full screen.
            if (winstatebefore == WindowState.Maximized)
            {
                var screen = System.Windows.Forms.Screen.AllScreens[0].WorkingArea;
                if (jsRequest == JsRequest.ScaleBig)
                    screen = System.Windows.Forms.Screen.AllScreens[0].Bounds;

                Win32Helper.MoveWindow(
                    new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle, 0, 0,
                    screen.Width, screen.Height, true);
            }
        }

        #endregion 网页全屏

        /// <summary>
        /// Waits up to 2 seconds for the started process. If it has exited, success means exit code
        /// 0. If it is still running, success means its main window title contains the given text,
        /// and any error while reading the title counts as failure.
        /// </summary>
        public bool IsOpenSuccess(Process process, string title)
        {
            var isOpenSuccess = true;
            process.WaitForExit(1000 * 2);
            if (process.HasExited)
            {
                isOpenSuccess = process.ExitCode == 0;
            }
            else
            {
                try
                {
                    var text = process.MainWindowTitle;
                    isOpenSuccess = text.Contains(title);
                }
                catch (Exception e)
                {
                    isOpenSuccess = false;
                }
            }

            return isOpenSuccess;
        }

        private void WinStateChangedCommand()
        {
        }

        /// <summary>
        /// The argument must be a boxed double holding the new window width. Reassigning the
        /// selection then lays out the tabs again for that width.
        /// </summary>
        private void WinSizeChangedCommand(object MainWinWidth)
        {
            WinWidth = (double)MainWinWidth;
            SelectedPageItem = selectedPageItem;
        }

        public void ResetBrowser()
        {
            _homeVM.ResetBrowser();
        }

        /// <summary>
        /// Does nothing without user info. Otherwise it stores the user in DataManager and pushes
        /// the token to RequestService before the background work below, which may depend on the
        /// logged-in user.
        /// </summary>
        public void Login(LoginArgs loginInfo)
        {
            var s = loginInfo.UserInfo;
            var loginType = loginInfo.LoginType;
            if (s != null)
            {
                var user = new User();
                user.ID = s.user.id;
                user.HumanName = s.user.humanName;
                user.Token = s.user.token;
                DataManager.Instance.LoginUser = user;
                RequestService.UpdateToken(user.Token);
                // The analytics event key depends on login type. Weixin, Phone and Area each have
                // their own key, and any other type falls back to the user-id key.
                Task.Run(async () =>
                {
                    var _bigdata = _container.Resolve<IBigDataService>();
                    var messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_login_userid", "LoadPage");
                    if (loginType == LoginType.Weixin)
                    {
                        messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_login_code", "LoadPage");
                    }
                    else if (loginType == LoginType.Phone)
                    {
                        messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_login_phone", "LoadPage");
                    }
                    else if (loginType == LoginType.Area)
                    {
                        messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_login_cantonplatform", "LoadPage");
                    }

                    _bigdata?.SendMessageAsync(messageInfo);
                });
                if (bFirstLogin)
                {
                    bFirstLogin = false;
                    UploadOpenRecord();
                }

                // Sends an install record when none is stored or when the stored app version
                // differs from the running one. The new InstallInfo, with a fresh machine id, is
                // saved only if the audit call completes with code 0, so a failed send is retried
                // on the next login.
                if (DataManager.Instance.InstallInfo == null || DataManager.Instance.InstallInfo.AppVersion != AppVersion.VERSION_CODE)
                {
                    Task.Run(() =>
                    {
                        try
                        {
                            // Collects machine details plus primary-screen size and the scaling at
                            // point (0,0), for example "1920*1080" and "1.5".
                            var machineInfo = ComputerInfoHelper.GetComputerInfo();
                            var windowInfo = WpfScreenHelper.Screen.PrimaryScreen.Bounds;
                            var scaling = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                            machineInfo.ScreenSize = $"{windowInfo.Width}*{windowInfo.Height}";
                            machineInfo.ScreenScale = $"{scaling}";
                            _auditingStoreService.SaveInfoAsync("安装", machineInfo.ToJson(), ELogLevel.Install).ContinueWith(t =>
                              {
                                  if (t.Status == TaskStatus.RanToCompletion && t.Result?.Code == 0)
                                  {
                                      DataManager.Instance.InstallInfo = new InstallInfo()
                                      {
                                          AppVersion = AppVersion.VERSION_CODE,
                                          IsInstall = true,
                                          LastUpdateTime = DateTime.Now,
                                          MachineId = Guid.NewGuid().ToString()
                                      };
                                      DataManager.Instance.SaveData();
                                  }
                              });
                        }
                        catch (Exception e)
                        {
                        }
                    });

                    ConfigOptions options = DataManager.Instance.LoadOptions();
                    _auditingStoreService.SaveInfoAsync($"RenderModel:{System.Windows.Media.RenderOptions.ProcessRenderMode},IsUseSet:{options?.Normal?.IsGPUForbidden}", "");
                }

                _auditingStoreService.SaveInfoAsync("登录", user?.ToJson() ?? "");

                // The unread count is fetched at once, and the timer is created only on the first
                // login so repeated logins do not add more poll timers.
                GetUnReadMsgNum().ConfigureAwait(false);  //获取消息个数
                if (GetUnReadMsgNumTimer == null)
                {
                    GetUnReadMsgNumTimer = new DispatcherTimer();
                    GetUnReadMsgNumTimer.Interval = TimeSpan.FromSeconds(60);
                    GetUnReadMsgNumTimer.Tick += GetUnReadMsgNumTimer_Tick;
                    GetUnReadMsgNumTimer.Start();
                }

            }
        }

        /// <summary>
        /// Index 0 is the home tab added in ExecuteMainLoadedCommand. Other tabs reload their own
        /// browser with the cache ignored, and the reload is skipped quietly when the tab holds no
        /// browser. Every reload path is logged, audited and reported to analytics.
        /// </summary>
        private void ExecuteReloadPage()
        {
            if (PageItems.IndexOf(selectedPageItem) != 0)
            {
                var cefView = SelectedPageItem?.ChildView as CefSharpView;
                if (cefView == null)
                {
                    return;
                }
                var web = cefView.Browser;
                if (web == null)
                {
                    return;
                }
                web.Reload(true);
            }
            else
            {
                // The home tab reloads through the HomeViewModel's web view and then calls
                // StartLoad on it.
                _homeVM.WebView.Browser.Reload(true);
                _homeVM.WebView.StartLoad();
            }
            _log.Error("手动重新加载页面");
            _auditingStoreService.SaveInfoAsync("手动重新加载页面", "");
            BigMessage messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_sidebar_refresh");
            _bigDataService?.SendMessageAsync(messageInfo);
        }

        /// <summary>
        /// Runs once the main window has loaded. It creates the home tab first, so it is always
        /// PageItems[0], prepares the hidden customer-service browser and then selects the home
        /// tab.
        /// </summary>
        private void ExecuteMainLoadedCommand(Window CloseWindow)
        {
            _homeView = _container.Resolve<HomeView>();
            _homeVM = _homeView.DataContext as HomeViewModel;
            PageItems.Add(new PageItemData()
            {
                IsSelfTitle = true,
                IsHomeStyle = true,
                ShowLine = false,
                Title = "星光智慧教学",
                TabHanderWidth = 130,
                ChildView = _homeView
            });

            InitialKefuView();
            SelectedPageItem = PageItems.Last();
            // Every close attempt passes through here. If no close choice is remembered, the quit
            // dialog is shown and the close is cancelled, and the dialog's result goes to
            // SaveConfig. If the remembered choice is not to quit, the window goes to the tray.
            // Otherwise CanQuit decides, and the customer-service browser is disposed only when
            // the window really closes.
            CloseWindow.Closing += (sender, e) =>
            {
                ConfigOptions config = DataManager.Instance.LoadOptions();
                if (config.Normal.Remember == false)
                {
                    var notipsdialog = new QuiteDialog();
                    notipsdialog.NotifyHandler += QuiteDialog_NotifyHandler;
                    notipsdialog.Activate();
                    notipsdialog.ShowDialog();
                    e.Cancel = true;
                    return;
                }
                if (config.Normal.CloseQuit == false)
                {
                    //最小化到托盘
                    Windowstate = WindowState.Minimized;
                    InitialTray();
                    e.Cancel = true;
                    return;
                }
                e.Cancel = CanQuit() == false;
                if(e.Cancel == false)
                {
                    KefuView?.Dispose();
                }
            };

            // The tab-removal timer is only created and wired here. LogoutAction is what starts
            // it.
            if (removeTabTime == null)
            {
                removeTabTime = new DispatcherTimer();
                removeTabTime.Tick += RemoveTablTime_Tick;
                removeTabTime.Interval = TimeSpan.FromMilliseconds(100);
            }
            // The WebSocket helper gets the event aggregator, container and logger before Start,
            // on a pool thread so loading does not wait for it.
            Task.Run(() =>
            {
                WebSocketHelper.Instance.Eventor = _ea;
                WebSocketHelper.Instance.Container = _container;
                WebSocketHelper.Instance.Logger = _log;
                WebSocketHelper.Instance.Start();
            });
        }

        private void ExecuteWeChatCommand()
        {
            IsOpenWeChatPopup = true;
        }

        /// <summary>
        /// Opens the message centre as a tab whose Id is its URL, so a second click selects the
        /// existing tab instead of adding another.
        /// </summary>
        private void ExecuteMsgTabCommand()
        {
            BigMessage messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_sidebar_newsinform");
            _bigDataService?.SendMessageAsync(messageInfo);
            var url = $@"{AppVersion.GetPageBaseUrl()}#/teaching/news-inform?hideMenubar=true";
            var args = new OpenWindowEventArgs();
            args.Title = "消息中心";
            args.Tag = url;
            args.Id = url;
            args.IsSelfTitle = true;
            _ea.GetEvent<OpenWindowEvent>().Publish(args);
        }

        /// <summary>
        /// Shows the customer-service overlay and, if the page's main frame can run script, opens
        /// its chat. Any failure, such as the view not being set up yet, is ignored.
        /// </summary>
        private void ExecuteCustomerServiceCommand()
        {
            try
            {
                KefuView.Visibility = Visibility.Visible;
                if (KefuView.Browser.CanExecuteJavascriptInMainFrame)
                {
                    KefuView.Browser.ExecuteScriptAsync("window.qimoChatClick();");
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// 将信息放入local storge
        /// </summary>
        public void SetLocalStorageVariable(string key, string value)
        {
            // JsonConvert turns key and value into quoted JavaScript string literals with
            // escaping, so a value such as a"b becomes "a\"b". A null key or value is sent as an
            // empty string. The script runs in the home tab's browser.
            try
            {
                var script = @"window.localStorage.setItem(" + JsonConvert.SerializeObject(key ?? "") + @"," + JsonConvert.SerializeObject(value ?? "") + @");";
                _homeVM.WebView.Browser.ExecuteScriptAsync(script);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Wraps the expression in an immediately invoked function that returns it, runs it in the
        /// customer-service browser's main frame and blocks until it finishes, then returns the raw
        /// result value.
        /// </summary>
        public object RunEvaluateJavascript(string script)
        {
            var scriptNew = "(function () {\r\n                                return " + script + ";})();";
            var t = this.KefuView.Browser.GetMainFrame()
                .EvaluateScriptAsync(scriptNew, "about:blank", 1, null);
            t.Wait();
           
            return t.Result.Result;
        }

        public string RunEvaluateJavascriptToString(string script)
        {
            // A null script result stays null. Any other value is converted with ToString.
            dynamic result = RunEvaluateJavascript(script);
            return result is null ? null : result.ToString();
        }

        private void ExecuteBtSearchCommand()
        {
            // Blank input is ignored. The text is URL-escaped into the search route, and since Id
            // is the full URL, repeating the same search selects the tab already open for it.
            if (string.IsNullOrWhiteSpace(TxtSearch) == false)
            {
                var url = $@"{AppVersion.GetPageBaseUrl()}#/teaching/ResourceSearch?value=" + Uri.EscapeDataString(TxtSearch.ToString()) +
                          "&globalFlag=true&hideMenubar=true";

                var args = new OpenWindowEventArgs();
                args.Title = "搜索：" + TxtSearch;
                args.Tag = url;
                args.Id = url;
                args.IsSelfTitle = true;
                // The search text is also written to the home page's localStorage under
                // searchValue before the tab is opened.
                SetLocalStorageVariable("searchValue", TxtSearch);
                _ea.GetEvent<OpenWindowEvent>().Publish(args);
            }
        }

        /// <summary>
        /// Raised by the customer-service page script, probably off the UI thread, so hiding the
        /// overlay is posted to the dispatcher.
        /// </summary>
        private void KefuData_ClicedMessage(string obj)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
               this.KefuView.Visibility = Visibility.Hidden;
            });
        }

        private void ExecuteHelpCenterCommand()
        {
            var url = $@"{AppVersion.GetPageBaseUrl()}#/teaching/help-center?hideMenubar=true";
            var args = new OpenWindowEventArgs();
            args.Title = "帮助中心";
            args.Tag = url;
            args.Id = url;
            args.IsSelfTitle = true;
            _ea.GetEvent<OpenWindowEvent>().Publish(args);

            BigMessage messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_sidebar_faq");
            _bigDataService?.SendMessageAsync(messageInfo);
        }

        /// <summary>
        /// Runs in the background and does nothing without a network. Each stored open record is
        /// sent, and the ones accepted are collected and removed only after the loop, because
        /// removing them while enumerating OpenRecords would break the enumeration. The data is
        /// saved only when at least one record was removed, and failed records stay for a later
        /// upload.
        /// </summary>
        private void UploadOpenRecord()
        {
            //上传打开记录
            Task.Run(() =>
            {
                try
                {
                    if (NetHelper.IsNetValidate())
                    {
                        var list = new List<CourseOpenRecord>();
                        foreach (var rec in DataManager.Instance.OpenRecords)
                        {
                            var result = _courseService.AddOpenRecord(rec);
                            if (result != null)
                                list.Add(rec);
                            var logContent = result != null ? "成功" : "失败";
                            _log.Info("上传课程记录" + logContent + " " + rec.ToJson());
                        }

                        list.ForEach(p => DataManager.Instance.OpenRecords.Remove(p));
                        if (list.Count > 0)
                            DataManager.Instance.SaveData();
                    }
                }
                catch (Exception e)
                {
                    _log.Error(e, "上传课程记录");
                    _auditingStoreService.SaveErrorAsync(e, "上传课程记录", "", "");
                }
            });
        }

        /// <summary>
        /// 设置
        /// </summary>
        private void ExecuteBtSetCommand()
        {
            // Reports the click to analytics, then opens the settings window modally over the main
            // window.
            BigMessage messageInfo = DataManager.Instance.GetMessageInfo("teacher_click_sidebar_set");
            _bigDataService?.SendMessageAsync(messageInfo);
            var configPage = new Config();
            configPage.Owner = System.Windows.Application.Current.MainWindow;
            configPage.ShowDialog();
        }

        /// <summary>
        /// 最小化
        /// </summary>
        private void ExecuteBtMixCommand()
        {
            // Minimising through this command keeps the window in the taskbar, unlike the tray
            // path, which hides it.
            WindowShowInTb = true;
            Windowstate = WindowState.Minimized;
        }

        /// <summary>
        /// Follows the same choices as the window Closing handler. Only the final branch calls
        /// Close on the main window, and that close runs the Closing handler again.
        /// </summary>
        private void ExecuteBtCloseCommand()
        {
            ConfigOptions config = DataManager.Instance.LoadOptions();
            if (config.Normal.Remember == false)
            {
                var notipsdialog = new QuiteDialog();
                notipsdialog.NotifyHandler += QuiteDialog_NotifyHandler;
                notipsdialog.ShowDialog();
                return;
            }
            if (config.Normal.CloseQuit == false)
            {
                InitialTray();
                //最小化到托盘
                return;
            }
            var mainWindow =
                System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window is MainWindow);
            mainWindow?.Close();
        }

        /// <summary>
        /// The quit dialog sends its chosen settings here as a SetConfig.
        /// </summary>
        private void QuiteDialog_NotifyHandler(object sender, object e)
        {
            SaveConfig(e as SetConfig); //需要设置
        }

        private void SaveConfig(SetConfig setConfig)
        {
            // If the choice is to minimise to the tray, the app keeps running with a tray icon.
            // Otherwise CanQuit may still stop the exit, and if it allows it the whole application
            // shuts down.
            if (setConfig.vbnoclose.Value)//关闭窗口时,最小化到任务栏托盘区
            {
                InitialTray();//最小化到托盘
            }
            else
            {
                if (CanQuit() == false)
                    return;
                System.Windows.Application.Current.Shutdown();//窗口关闭，托盘关闭，直接退出
            }
        }

        /// <summary>
        /// Runs up to three checks in order. Pending resource downloads ask for confirmation. If
        /// the user has not cancelled and courses are being watched, a second confirmation follows,
        /// with PPT-specific wording if any watched courseware item is in the PPTEditing state. An
        /// active class always blocks quitting, whatever was answered before.
        /// </summary>
        public bool CanQuit()
        {
            var canQuit = true;
            //资源文件正在下载
            if (DataManager.Instance.WatcheredDownloadResource.Count > 0)
            {
                var tipsView = _container.Resolve<TipsView>();
                tipsView.ViewModel.Info = "有文件正在同步，是否直接退出客户端？\r 直接退出可能导致数据丢失";
                tipsView.ViewModel.NoButton = "取消";
                tipsView.ViewModel.YesButton = "直接退出";
                if (tipsView.ShowDialog() == true)
                {
                    canQuit = true;
                }
                else
                {
                    canQuit = false;
                }
            }
            if(canQuit && DataManager.Instance.WatcheredCourses.Count > 0)
            {
                List<string> queries = new List<string>();
                // The keys are copied into a list first, so the loop does not enumerate the shared
                // WatcheredCourses collection directly.
                queries.AddRange(DataManager.Instance.WatcheredCourses.Keys);
                bool isDownloading = false;
                foreach(var item in queries)
                {
                    var courseWare = DataManager.Instance.LoadCourseWareRecord(item);
                    var isPPT = courseWare.Items.FirstOrDefault(p => p.State == EFileState.PPTEditing);
                    if(isPPT!=null)
                    {
                        isDownloading = true;
                        break;
                    }
                }
                var tips = "有文件正在同步，是否直接退出客户端？\r 直接退出可能导致数据丢失";
                if(isDownloading == true)
                {
                    tips = "您正在编辑PPT，是否直接退出客户端？\r 直接退出可能导致数据丢失,请先关闭PPT再退出";
                }
                var tipsView = _container.Resolve<TipsView>();
                tipsView.ViewModel.Info = tips;
                tipsView.ViewModel.NoButton = "取消";
                tipsView.ViewModel.YesButton = "直接退出";
                if (tipsView.ShowDialog() == true)
                {
                    canQuit = true;
                }
                else
                {
                    canQuit = false;
                }
            }
            // This check runs even when an earlier dialog already allowed quitting, and it always
            // forces false.
            if(DataManager.Instance.IsGoClass)
            {
                var tipsView = _container.Resolve<TipsView>();
                tipsView.ViewModel.Info = "当前正在上课中，请先下课再关闭";
                tipsView.ViewModel.ShowCancel = false;
                tipsView.ViewModel.YesButton = "确定";
                tipsView.ShowDialog();
                canQuit = false;
            }
           
            return canQuit;
        }
        private void GetUnReadMsgNumTimer_Tick(object sender, EventArgs e)
        {
            GetUnReadMsgNum().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns at once if no unread-message service was injected. A result that will not parse
        /// as an integer, including null, shows 0, so "5" gives 5 and null gives 0.
        /// </summary>
        public async Task GetUnReadMsgNum()
        {
            if (_unReadMsgDataService == null)
            {
                return;
            }
            var info = await _unReadMsgDataService.UnReadMessageAsync();
            int num = 0;
            if (int.TryParse(info?.Result, out num))
            {
                UnReadMessageNum = num;
            }
            else
            {
                UnReadMessageNum = 0;
            }
        }

        /// <summary>
        /// 初始化托盘
        /// </summary>
        private void InitialTray()
        {
            // Hides the window from the taskbar and the screen on every call. The tray icon, its
            // single exit menu item and the cleanup on application exit are created only the first
            // time.
            Windowstate = WindowState.Minimized;
            ShowTaskbar = false;
            WindowVb = System.Windows.Visibility.Hidden;
            if (notifyIcon1 == null)
            {
                this.components = new System.ComponentModel.Container();
                this.contextMenu1 = new System.Windows.Forms.ContextMenu();
                this.menuItem1 = new System.Windows.Forms.MenuItem();
                this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.menuItem1 });
                // Initialize menuItem1
                this.menuItem1.Index = 0;
                this.menuItem1.Text = "退出程序";
                this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
                this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
                // The icon file is loaded from the application's base directory.
                string tellAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zjyzj.ico");
                this.notifyIcon1.Icon = new System.Drawing.Icon(tellAppPath);
                this.notifyIcon1.ContextMenu = this.contextMenu1;
                this.notifyIcon1.Text = "星光智慧教学平台";
                this.notifyIcon1.Visible = true;
                this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_Click);
                // Hides the tray icon and disposes the container on exit, so no icon is left
                // behind in the notification area.
                System.Windows.Application.Current.Exit += (s, args) =>
                {
                    if (this.notifyIcon1 != null)
                    {
                        this.notifyIcon1.Visible = false;
                    }
                    this.components?.Dispose();
                };
            }
        }

        /// <summary>
        /// Any click on the tray icon brings the window back from minimised, shows it in the
        /// taskbar again and activates the main window.
        /// </summary>
        private void notifyIcon1_Click(object Sender, EventArgs e)
        {
            if (Windowstate == WindowState.Minimized)
                Windowstate = WindowState.Normal;
            ShowTaskbar = true;
            WindowVb = System.Windows.Visibility.Visible;
            var mainWindow =
                System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window is MainWindow);
            mainWindow.Activate();
        }

        /// <summary>
        /// The tray menu's exit item shuts the application down directly.
        /// </summary>
        private void menuItem1_Click(object Sender, EventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 重新打开
        /// </summary>
        /// <param name="args"></param>
        public void OpenWindowEventProc(OpenWindowEventArgs args)
        {
            var address = args.Tag?.ToString();
            //地址判断，如果重复打开则切换到该窗口
            var item = PageItems.FirstOrDefault((p) => p.Id == address);
            if (item != null)
            {
                var cefView = item.ChildView as CefSharpView;
                if (cefView != null)
                {
                    if (cefView?.Browser?.Address != address)
                    {
                        cefView.Address = address;
                        SelectedPageItem = item;
                        return;
                    }
                }
            }
            var existItem = PageItems.FirstOrDefault(p => p.Id == args.Id);
            if (existItem != null)
            {
                SelectedPageItem = existItem;
                return;
            }
            UIElement ui = args.ChildView;

            // Without a ready-made view, a new browser view is created with a WebDataObject
            // bridge. Its events are wired so that pop-ups become tabs, page titles update tab
            // titles and downloads move the tab out of the strip.
            if (args.ChildView == null)
            {
                var cefview = _container.Resolve<CefSharpView>();
                var webObj = new WebDataObject(_log, _ea);
                cefview.RegisterObj(webObj);

                cefview.Address = args.Tag?.ToString();
                cefview.Browser.StartNewWindow += Browser_StartNewWindow;
                cefview.Browser.TitleChanged += Browser_TitleChanged;
                cefview.Browser.DownloadFinish += Browser_DownloadFinish;
                cefview.Browser.StartDownload += Browser_StartDownload;
                ui = cefview;
            }

            var pageItemData = new PageItemData()
            {
                ShowLine = true,
                Title = args.Title,
                Tag = args.Tag,
                Id = args.Id,
                ChildView = ui,
                IsSelfTitle = args.IsSelfTitle
            };
            // Closing a tab later runs PageItem_PageItemClosed, which removes it and disposes its
            // browser.
            pageItemData.PageItemClosed += PageItem_PageItemClosed;
            PageItems.Add(pageItemData);

            // The new tab is always appended at the end and selected, which also redoes the tab
            // layout for the larger count.
            SelectedPageItem = PageItems.Last();
        }

        /// <summary>
        /// Finds the tab whose browser started the download and moves it from PageItems into
        /// DownloadPages on the UI thread. The tab leaves the strip, but its browser is kept until
        /// the download finishes.
        /// </summary>
        private void Browser_StartDownload(IWebBrowser sender, DownloadItem obj)
        {

            PageItemData downloadItem = null;
            try
            {
                foreach (var pageItem in PageItems)
                {
                    var cefView = pageItem.ChildView as CefSharpView;
                    var browser = cefView?.Browser;
                    if (browser == sender)
                    {
                        downloadItem = pageItem;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                _log.Error(e, "Browser_StartDownload");
            }
            if (downloadItem != null)
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    PageItems.Remove(downloadItem);
                    DownloadPages.Add(downloadItem);
                });
            }
           
         

       }
        /// <summary>
        /// Looks only in DownloadPages. After a 500 ms delay the tab's browser is disposed and the
        /// entry removed on the UI thread, so a finished download never leaves a tab behind in the
        /// strip.
        /// </summary>
        private void Browser_DownloadFinish(IWebBrowser sender, DownloadItem obj)
        {
            PageItemData downloadItem = null;
            try
            {
                foreach (var pageItem in DownloadPages)
                {
                    var cefView = pageItem.ChildView as CefSharpView;
                    var browser = cefView?.Browser;
                    if (browser == sender)
                    {
                        downloadItem = pageItem;
                        break;
                    }
                }
            }
            catch (System.Exception e)
            {
                _log.Error(e, "Browser_StartDownload");
            }
            if (downloadItem != null)
            {
                Task.Run(async () => {
                    await System.Threading.Tasks.Task.Delay(500);
                    System.Windows.Application.Current.Dispatcher.Invoke(() => {
                        try
                        {
                            (downloadItem.ChildView as CefSharpView)?.Dispose();
                        }
                        catch (System.Exception e)
                        {

                        }
                        DownloadPages.Remove(downloadItem);
                    });
                });
                
            }
        }
        /// <summary>
        /// Only tabs that do not set their own title follow the page title, and a blank new title
        /// is ignored so the tab keeps its old text.
        /// </summary>
        private void Browser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            foreach (var item in PageItems)
            {
                var cefView = item.ChildView as CefSharpView;
                if (item.IsSelfTitle == false && cefView != null && cefView.Browser == sender)
                {
                    if (string.IsNullOrWhiteSpace(e.NewValue?.ToString()) == false)
                    {
                        item.Title = e.NewValue?.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Turns a browser's request for a new window into a new tab. If PageUrlFactory recognises
        /// the URL, its page info supplies the title and final URL. Otherwise the raw target URL
        /// serves as both. The Id is the URL, so opening the same link again reuses its tab.
        /// </summary>
        private void Browser_StartNewWindow(object sender, NewWindowEventArgs e)
        {
            var page = PageUrlFactory.CreatePageInfo(e.TargetUrl);

            var title = e.TargetUrl;
            var url = e.TargetUrl;
            if (page != null)
            {
                page.LoadInfo();
                title = page.Title;
                url = page.Url;
            }


            var args = new OpenWindowEventArgs();
            args.Title = title;
            args.Tag = url;
            args.Id = url;
            args.IsWebView = true;
            args.IsSelfTitle = false;
            _ea.GetEvent<OpenWindowEvent>().Publish(args);
        }

        /// <summary>
        /// Removes the tab first and then disposes its browser view, if it has one.
        /// </summary>
        private void PageItem_PageItemClosed(PageItemData obj)
        {
            PageItems.Remove(obj);
            var cefView = obj?.ChildView as CefSharpView;
            if (cefView != null)
                cefView.Dispose();
        }

        /// <summary>
        /// Builds the customer-service overlay from a local Kefu.html in the web root. The view
        /// starts hidden, and its KefuDataObject bridge hides it again when the page raises
        /// ClicedMessage.
        /// </summary>
        private void InitialKefuView()
        {
            var kefuData = new KefuDataObject();
            kefuData.ClicedMessage += KefuData_ClicedMessage;
            var cefview = _container.Resolve<CefSharpView>();
            cefview.StopCheck = true;
            cefview.RegisterObj(kefuData);
            cefview.EndLoad();
            cefview.Address = System.IO.Path.Combine(TeacherSpaceCoreConst.GetWebRootFolder(), "Kefu.html");
            KefuView = cefview;
            cefview.Visibility = Visibility.Hidden;
        }

        #region copy

        /// <summary>
        /// Removes every tab except index 0, the home tab, working from the end. The removal is
        /// posted to the UI dispatcher from a pool thread, since PageItems is bound to the view.
        /// </summary>
        private void LogoutAction(string value)
        {
            ThreadPool.QueueUserWorkItem(m =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(
                    System.Windows.Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(p =>
                {
                    for (var i = PageItems.Count - 1; i > 0; i--)
                    {
                        PageItems.Remove(PageItems[i]);
                    }
                }, null);
            });
        }

        /// <summary>
        /// Logs out through the home view model, then lets the timer close the other tabs one per
        /// tick instead of all at once.
        /// </summary>
        public void LogoutAction()
        {
            _homeVM.UserLogout();
            removeTabTime.Start();
        }

        /// <summary>
        /// Each tick removes and disposes the last tab, and the timer stops once only the home tab
        /// remains. Errors during removal are ignored so that the next tick can try again.
        /// </summary>
        private void RemoveTablTime_Tick(object sender, EventArgs e)
        {
            if (PageItems.Count > 1)
            {
                try
                {
                    var index = PageItems.Count - 1;
                    var tmp = PageItems[index];
                    PageItems.RemoveAt(index);
                    (tmp?.ChildView as CefSharpView)?.Dispose();
                }
                catch (Exception exception)
                {
                }
            }
            else
            {
                removeTabTime.Stop();
            }
        }

        /// <summary>
        /// Applies the zoom level to the selected tab's browser view model, or to the home web view
        /// when the home tab is selected. Tabs without a CefSharpView are left alone, and errors
        /// are ignored.
        /// </summary>
        private void SetZoom(double zoomlevel)
        {
            try
            {
                CefSharpView cefWidget = null;
                cefWidget = selectedPageItem?.ChildView as CefSharpView;
                if (selectedPageItem.ChildView == _homeView)
                {
                    cefWidget = _homeVM.WebView;
                }

                if (cefWidget != null)
                {
                    var cefViewModel = cefWidget.DataContext as CefSharpViewModel;
                    if (cefViewModel != null)
                        cefViewModel.ZoomLevel = zoomlevel;
                }
            }
            catch (Exception e)
            {
            }
        }

        #endregion copy
    }
}
