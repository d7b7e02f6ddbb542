using CefSharp;
using CefSharp.Wpf;
using EVDEVAN.TeacherSpace.Application;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.Application.Model;
using WELDEDEX.TeacherSpace.Application.RequestData;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.CommonUI.Common;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;
using WELDEDEX.TeacherSpace.CefSharp.Views;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Course.Views;
using WELDEDEX.TeacherSpace.Course.ViewModels;
using WELDEDEX.TeacherSpace.Course.Web;
using WELDEDEX.TeacherSpace.Event;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Model;
using WELDEDEX.TeacherSpace.Views;
using User32 = Win32.User32;
using WELDEDEX.TeacherSpace.WebSocket;
using WELDEDEX.TeacherBoard.CommonUI;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Controls;
using WELDEDEX.TeacherBoard.CommonUI.Views;

using TeacherBoard.ViewModels;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    /// <summary>
    /// 首页界面模型
    /// </summary>
    public class HomeViewModel : BindableBase
    {
        private static object lockDownloadCourse = new object();
        private static object lockOpenCourse = new object();
        private static object lockWatchPPTItem = new object();
        #region 成员

        private const int GWL_STYLE = -16;
        private const int WS_VISIBLE = 0x10000000;
        private const int SW_MAXIMIZE = 3;

        /// <summary>
        /// 是否首次加载
        /// </summary>
        private bool bFirstLoaded = true;

        /// <summary>
        /// Webview控件
        /// </summary>
        private CefSharpView _webView;

        private ProgressWindow progressWnd;
        /// <summary>
        /// 已经打开的课程界面
        /// </summary>
        private Dictionary<string, GoCourseView> OpenedCourseViews = new Dictionary<string, GoCourseView>();

        /// <summary>
        ///  插件的views
        /// </summary>
        private TipsView _tipsView;

        private GoCourseOnlineView _goCourseOnlineView;
        private IEventAggregator _event;
        private IContainerExtension _container;

        /// <summary>
        /// 日志
        /// </summary>
        private ILog _log;
        private IDialogService _dlgService;

        /// <summary>
        /// 下载线程
        /// </summary>
        private Thread downloadThread;
        /// <summary>
        /// 更新课件线程
        /// </summary>
        private Thread updatePPTThread;
        /// <summary>
        /// 监控ppt关闭
        /// </summary>
        private Thread checkPPTThread;
        private ICourseService _courseService;
        private ICourseFile _courseFile;
        private IMediaService _mediaService;
        private IBookService _bookService;
        private IAuditingStoreService _auditingStoreService;
        private IBigDataService _bigDataService;
        private PhoneCodeWindow phoneWnd;
        private TeacherBoardBuilder teacherBoardBuilder;

        private UIElement homeWebView;
        private string oldBookUrl = string.Empty;
        #endregion

        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public HomeViewModel(IContainerExtension container, IEventAggregator et, ILog log
            , IDialogService dlgService
            , ICourseService courseService
            , ICourseFile courseFile
            , IMediaService mediaService
            , IAuditingStoreService auditingStoreService
            , IBigDataService bigDataService
            , IBookService bookService
            )
        {
            _container = container;
            _event = et;
            _log = log;
            _dlgService = dlgService;
            _courseService = courseService;
            _courseFile = courseFile;
            _mediaService = mediaService;
            _bookService = bookService;
            _bigDataService = bigDataService;
            _auditingStoreService = auditingStoreService;
            _event.GetEvent<LoginEvent>().Subscribe(UserLogin);
            _event.GetEvent<LoadEndEvent>().Subscribe(WebViewLoadEnd, ThreadOption.UIThread);

            _event.GetEvent<OpenCourseFileEvent>().Subscribe(OpenCourse, ThreadOption.BackgroundThread);

            _event.GetEvent<Application.Event.OpenCourseEvent>().Subscribe(OpenCourseFromId, ThreadOption.BackgroundThread);
            ///刷新
            _event.GetEvent<RefreshResourceStateEvent>().Subscribe(RefreshResourceState, ThreadOption.UIThread);
            _event.GetEvent<RefreshResourceEvent>().Subscribe(RefreshResource, ThreadOption.UIThread);
            _event.GetEvent<WELDEDEX.TeacherSpace.Application.Event.ShowMobileCodeEvent>().Subscribe(ShowMobileCodeProc, ThreadOption.UIThread);
            _event.GetEvent<WELDEDEX.TeacherSpace.Application.Event.ShowTeacherBoarderEvent>().Subscribe(ShowTeacherBoarderProc, ThreadOption.UIThread);
            _event.GetEvent<BoardDataChangedEvent>().Subscribe(BoardDataChangedProc, ThreadOption.UIThread);
            downloadThread = new Thread(DownloadCourseProc)
            {
                IsBackground = true
            };
            downloadThread.Start();

            updatePPTThread = new Thread(UpdatePPTProc)
            {
                IsBackground = true
            };
            updatePPTThread.Start();

            checkPPTThread = new Thread(CheckPPTClose)
            {
                IsBackground = true
            };
            checkPPTThread.Start();

            progressWnd = new ProgressWindow(20);
            quitRequestURL = "http://weldedex-webdata/fromUrl.html";
        }

        #endregion

        #region 命令
        private string quitRequestURL = "";
        private DelegateCommand<object> _loadedCommand;
        /// <summary>
        /// WebView控件
        /// </summary>
        public UIElement HomeWebView
        {
            get { return homeWebView; }
            set { SetProperty(ref homeWebView, value); }
        }
        /// <summary>
        /// WebView控件
        /// </summary>
        public CefSharpView WebView
        {
            get { return _webView; }
        }

        private MainMenuViewModel mainMenu = new MainMenuViewModel();
        public MainMenuViewModel MainMenu
        {
            get { return mainMenu; }
            set { SetProperty(ref mainMenu, value); }
        }
        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand<object> LoadedCommand
        {
            get
            {
                return _loadedCommand ??= new DelegateCommand<object>(ExecuteLoadedCommand);
            }
        }

        private void ExecuteLoadedCommand(object parameter)
        {
            if (_webView != null)
            {
                return;
            }

            // WebView控件
            var browerView = _container.Resolve<CefSharpView>();
            _webView = browerView;
            _webView.Browser.StartNewWindow += Browser_StartNewWindow;
            _webView.Browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
            _webView.Browser.AddressChanged += Browser_AddressChanged;
            _webView.Browser.FrameLoadStart += Browser_FrameLoadStart;
            _webView.Browser.LoadingStateChanged += Browser_LoadingStateChanged;
            _webView.Browser.TitleChanged += Browser_TitleChanged;
            _webView.Browser.DownloadFinish += Browser_DownloadFinish;
            if (browerView.DataContext is CefSharpViewModel viewModel)
            {
                viewModel.PropertyChanged += WebViewDataContext_PropertyChanged;
            }

            WebDataObject jsObj = new WebDataObject(_log, _event);
            ///注册交互对象
            _webView.RegisterObj(jsObj);
            HomeWebView = _webView;
            mainMenu.SelectedChanged += MainMenu_SelectedChanged;

        }

        private void Browser_DownloadFinish(IWebBrowser sender, global::CefSharp.DownloadItem dataItem)
        {
        }

        private void Browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Browser_TitleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
        }

        private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
        }

        /// <summary>
        /// 打开新窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Browser_StartNewWindow(object sender, NewWindowEventArgs e)
        {
            
            var pageInfo=PageUrlFactory.CreatePageInfo(e.TargetUrl);
            string title = e.TargetUrl;
            string url = e.TargetUrl;
            bool isSelfTitle = false;
            if (pageInfo!=null)
            {
                pageInfo.LoadInfo();
                title = pageInfo.Title;
                url = pageInfo.Url;
                isSelfTitle = pageInfo.IsSelfTitle;
            } 
            var openEvent = new OpenWindowEventArgs
            {
                Title = title,
                Tag = url,
                Id = url,
                IsWebView = true,
                IsSelfTitle = isSelfTitle
            };
            _event.GetEvent<OpenWindowEvent>().Publish(openEvent);
        }

        private void Browser_AddressChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }

        private void WebViewDataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is CefSharpViewModel data)
            {
                if (e.PropertyName.Contains("ZoomLevel"))
                {
                    ConfigViewModel.SaveZoomLevel = data.ZoomLevel;
                }
            }
        }
        /// <summary>
        /// 页面加载完成
        /// </summary>
        /// <param name="value"></param>
        private void WebViewLoadEnd(string value)
        { 
            _webView.EndLoad();
        }

        /// <summary>
        /// 打开ppt，这个执行在后台线程
        /// </summary>
        /// <param name="courseFile"></param>
        private void OpenCourse(string courseFile)
        {
            if (Monitor.TryEnter(lockOpenCourse))
            {
                try
                {
                    OpenCourseImp(courseFile, false);
                }
                finally
                {
                    Monitor.Exit(lockOpenCourse);
                }
            }
        }
        private void OpenCourseImp(string courseFile, bool isFromLogin)
        {
            /// 打开课程窗口
            string courseId =string.Empty;
            ProgressWindow progressDlg = null;
            bool needRemoveKey=true;
            try
            {
                ///打开进度条
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    progressDlg = _container.Resolve<ProgressWindow>();
                    progressDlg.ViewModel.Status = "正在解析课程，请稍后...";
                    progressDlg.TotalCount = 60;
                    progressDlg.Show(); 
                });

                var user = DataManager.Instance.LoginUser;
                var course = _courseFile.ParseCourseFile(courseFile);
                bool isSuccess = course != null && course.CourseInfo != null;
                if (isSuccess)
                {
                    if (!isFromLogin)
                    {
                        courseId = course.CourseInfo.ID;
                        GoCourseView courseView = null;
                        if (OpenedCourseViews.TryGetValue(course.CourseInfo.ID, out courseView))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressDlg.Close();
                                if (courseView!=null)
                                {
                                    courseView.WindowState = WindowState.Maximized;
                                }
                            });
                            return;
                        }

                        OpenedCourseViews.Add(course.CourseInfo.ID, null);
                    }
                    List<string> lstExt = new List<string>();
                    lstExt.Add(".doc");
                    lstExt.Add(".docx");
                    foreach (var f in course.CourseInfo.Files)
                    {
                        var strFolder = Path.GetDirectoryName(f);
                        var fPath = Path.GetFileNameWithoutExtension(f);
                        var pptPath = Path.GetExtension(f);
                        if (lstExt.Contains(pptPath.ToLower()))
                        {
                            var wordToPdf = Path.Combine(strFolder, fPath + "pdf.tmp");

                            if (!File.Exists(wordToPdf))
                            {
                                OfficeConverter.WordConvertPDF(f, wordToPdf, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
                            }
                        }

                    }
                }

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    progressDlg.Close();
                });

                if (isSuccess)
                {
                    course.CourseInfo.CourseName = Path.GetFileNameWithoutExtension(courseFile);
                    string loginId = user?.ID;
                    bool isLogin = loginId != null;
                    bool isSameUser = loginId == course.User.UserId;
                    bool needReturn = false;
                    bool teachClass = false;
                    if (!isLogin)
                    {
                        //没有登录，询问是否登录后上课
                        var param = new DialogParameters();
                        param.Add("ViewModel", new InfoViewModel()
                        {
                            InfoHeader = course.User.Name + "老师:",
                            ShowHeader = true,
                            Info = "尚未登录星河智慧教学平台，推荐登录账号后上课，\n以记录您的上课数据。",
                            NoTitle = "直接上课",
                            YesTitle = "登录账号",
                            IsTopMost = true,
                            ShowClose = true
                        });
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            ViewHelper.ShowDialog(_dlgService, "InfoView", param, (result) =>
                            {
                                if (result.Result == ButtonResult.No)
                                {
                                    teachClass = true;
                                    var attendMessage = DataManager.Instance.GetMessageInfo("teacher_click_localcourse_attendclass", "OpenCourseImp直接上课");
                                    _bigDataService?.SendMessageAsync(attendMessage);
                                    return;
                                }
                                if (result.Result == ButtonResult.Yes)
                                {
                                    var loginMessage = DataManager.Instance.GetMessageInfo("teacher_click_localcourse_loginaccount");
                                    _bigDataService?.SendMessageAsync(loginMessage);
                                    var mainWnd = System.Windows.Application.Current.MainWindow as WELDEDEX.TeacherSpace.Views.MainWindow;
                                    if (mainWnd != null && !mainWnd.LogIn())
                                    {
                                        needReturn = true;
                                        return;
                                    }
                                    //等待登录完成后，重新打开课程
                                    Task.Run(() =>
                                    {
                                        int waitCount = 1200;
                                        while (waitCount-- > 0)
                                        {
                                            Thread.Sleep(100);
                                            if (DataManager.Instance.LoginUser != null)
                                            {
                                                break;
                                            }
                                        }
                                        if (DataManager.Instance.LoginUser != null)
                                        {
                                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                OpenCourseImp(courseFile, true);
                                            }));
                                            return;
                                        }
                                        if (OpenedCourseViews.ContainsKey(course.CourseInfo.ID))
                                        {
                                            OpenedCourseViews.Remove(course.CourseInfo.ID);
                                        }
                                    });
                                    needReturn = true;
                                    return;
                                }
                                System.Windows.Application.Current.Shutdown(0);
                                needReturn = true;
                            }, "LayoutWindow");
                        });
                    }
                    else
                    {
                        if (!isSameUser)
                        {
                            var param = new DialogParameters();
                            param.Add("ViewModel", new InfoViewModel()
                            {
                                Info = "该课程是" + course.User.Name + "老师创建的课程，与您现在登录的账号不符，\r\n可切换账号打开本地课程。",
                                Title = "温馨提示",
                                NoTitle = "取消打开课程",
                                YesTitle = "换账号登录",
                                ShowClose = true,
                                IsTopMost = true
                            });
                            BigMessage message = DataManager.Instance.GetMessageInfo("teacher_click_localcourse_loginaccount");
                            message.AddInfo("loginerror", "该课程是" + course.User.Name + "老师创建的课程，与您现在登录的账号不符，可切换账号打开本地课程。");
                            _bigDataService?.SendMessageAsync(message);
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                ViewHelper.ShowDialog(_dlgService, "InfoView", param, (result) =>
                                {
                                    if (OpenedCourseViews.ContainsKey(course.CourseInfo.ID))
                                    {
                                        OpenedCourseViews.Remove(course.CourseInfo.ID);
                                    }
                                    if (result.Result == ButtonResult.Yes)
                                    {
                                        _event.GetEvent<LogoutEvent>().Publish("");
                                    }
                                }, "LayoutWindow");
                            });
                            return;
                        }
                        teachClass = true;
                    }
                    if (needReturn)
                    {
                        return;
                    }

                    bool passVerify = false;
                    if (teachClass)
                    {
                        OpenCourseInfo openInfo = null;
                        if (DataManager.Instance.OpenCourseInfoes.TryGetValue(course.User.UserId, out openInfo))
                        {
                            var today = DateTime.Now.Date;
                            if ((openInfo.LastOpened - today).TotalDays >= 0)
                            {
                                passVerify = true;
                            }
                        }
                    }

                    if (!isSameUser && teachClass && !passVerify)
                    {
                        //需要验证
                        VerifyInfo verifyInfo = new VerifyInfo();
                        verifyInfo.courseId = course.CourseInfo.ID;
                        verifyInfo.userId = course.User.UserId;
                        verifyInfo.userName = course.User.Name;
                        verifyInfo.exportTime = course.User.ExportDate;
                        verifyInfo.pcId = NetHelper.GetMacAddress();
                        verifyInfo.pcIp = NetHelper.GetLocalIP();
                        verifyInfo.serverType = AppVersion.ServerType.ToString();
                        DateTime errorTime = DateTime.Now.AddDays(-1);
                        if (DataManager.Instance.OpenCourseInfoes.ContainsKey(course.User.UserId))
                        {
                            var failedItem = DataManager.Instance.OpenCourseInfoes[course.User.UserId].OpenedFailedItems.FirstOrDefault(p => p.CourseId == course.CourseInfo.ID);
                            if (failedItem != null)
                            {
                                errorTime = failedItem.LastFailed;
                            }
                        }
                        var param = new DialogParameters();
                        param.Add("ViewModel", new VerifyViewModel(null)
                        {
                            InfoTitle = course.User.Name + "老师，您好！",
                            Title = "请完成验证",
                            VerifyInfoItem = verifyInfo,
                            ErrorTime = errorTime
                        });
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            ViewHelper.ShowDialog(_dlgService, "VerifyView", param, (result) =>
                            {
                                if (result.Result == ButtonResult.No)
                                {
                                    if (OpenedCourseViews.ContainsKey(course.CourseInfo.ID))
                                    {
                                        OpenedCourseViews.Remove(course.CourseInfo.ID);
                                    }
                                    if (OpenedCourseViews.Count <= 0)
                                    {
                                        System.Windows.Application.Current.Shutdown(0);
                                    }
                                }
                                else if (result.Result == ButtonResult.Yes)
                                {
                                    passVerify = true;
                                }
                                var verifyVM = result.Parameters.GetValue<VerifyViewModel>("ViewModel");
                                if (verifyVM != null && verifyVM.IsInValidate())
                                {
                                    //记录验证失败
                                    OpenCourseInfo failedInfo = null;
                                    if (DataManager.Instance.OpenCourseInfoes.ContainsKey(course.User.UserId))
                                    {
                                        failedInfo = DataManager.Instance.OpenCourseInfoes[course.User.UserId];
                                    }
                                    else
                                    {
                                        failedInfo = new OpenCourseInfo();
                                        failedInfo.CourseUserId = course.User.UserId;
                                        DataManager.Instance.OpenCourseInfoes.TryAdd(course.User.UserId, failedInfo);
                                    }
                                    var failed = failedInfo.OpenedFailedItems.FirstOrDefault(p => p.CourseId == course.CourseInfo.ID);
                                    if (failed != null)
                                    {
                                        failed.LastFailed = verifyVM.ErrorTime;
                                        failed.Count = verifyVM.ErrorCount;
                                        return;
                                    }
                                    failedInfo.OpenedFailedItems.Add(new OpenFailed()
                                    {
                                        CourseId = course.CourseInfo.ID,
                                        LastFailed = verifyVM.ErrorTime,
                                        Count = verifyVM.ErrorCount
                                    });
                                }
                            }, "LayoutWindow");
                        });
                    }

                    if (isSameUser | passVerify)
                    {
                        var detail = course.CourseInfo.Details.FirstOrDefault();
                        if (course.CourseInfo.Details.Count > 1)
                        {
                            detail = course.CourseInfo.Details.FirstOrDefault(p => p.stepName == "课中");
                        }
                        CommonItem selectedItem = null;
                        if (detail.coursewareResourceList.Count > 1)
                        {
                            //多个课件，让用户选择
                            CourseWareViewModel wareViewModel = new CourseWareViewModel();
                            foreach (var res in detail.coursewareResourceList)
                            {
                                wareViewModel.WareItems.Add(new CommonItem() { Title = res.resourceName, ID = res.ID });
                            }
                            wareViewModel.IsTopMost = true;
                            var dlgPram = new DialogParameters();
                            dlgPram.Add("ViewModel", wareViewModel);
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                _dlgService.Show("CourseWareView", dlgPram, (p) =>
                                {
                                    if (p.Result == ButtonResult.Yes)
                                    {
                                        var vm = p.Parameters.GetValue<CourseWareViewModel>("ViewModel");
                                        if (vm != null)
                                        {
                                            needRemoveKey = false;
                                            selectedItem = vm.SelectedItem;
                                            OpenSelectedItem(course, selectedItem);
                                        }
                                    }
                                });
                            });
                        }
                        else
                        {
                            selectedItem = new CommonItem();
                            var firstRes = detail.coursewareResourceList.FirstOrDefault();
                            if (firstRes != null)
                            {
                                selectedItem.ID = firstRes.ID;
                                selectedItem.Title = firstRes.resourceName;
                            }
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                needRemoveKey = false;
                                OpenSelectedItem(course, selectedItem);
                            });
                        }
                    }
                }
                else
                {
                    throw new System.Exception("解析课程失败，结果为空");
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (progressWnd is not null)
                    {
                        progressDlg.Close();
                    }
                });
                var info = "打开课程信息： \r\n " + ex.Message + " ";
                _log.Error(ex,info);
                _auditingStoreService.SaveErrorAsync(ex, "打开课程信息");
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _tipsView = _container.Resolve<TipsView>();
                    _tipsView.ViewModel.Info =  info??"";
                    _tipsView.ShowDialog();
                });

                needRemoveKey = true;
            }

            if (needRemoveKey)
            {
                OpenedCourseViews.Remove(courseId);
            }
        }

        /// <summary>
        /// 打开选中的ppt
        /// </summary>
        /// <param name="selectedItem"></param>
        public void OpenSelectedItem(CourseFileInfo course, CommonItem selectedItem)
        {
            progressWnd = new ProgressWindow(300);
            progressWnd.ViewModel.Status = "正在导入教材，请稍后......";
            progressWnd.Show();

            var courseView = _container.Resolve<GoCourseView>();
            if (courseView != null)
            {
                var courseVM = courseView.DataContext as GoCourseViewModel;

                var renJiaoBookUrl = course.CourseInfo.Textbook?.url;
                bool hasLocalBook = false;
                Task.Run(() =>
                {
                    var reader = PelroMexFactory.CreatReader(renJiaoBookUrl);
                    if (reader != null)
                    {
                        string bookFile = string.Empty;
                        foreach (var f in course.CourseInfo.Files)
                        {
                            if (Path.GetExtension(f).Contains(reader.FileExt))
                            {
                                bookFile = f;
                                break;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(bookFile))
                        {
                            hasLocalBook = true;
                            var isPlugInStart = reader.Start();
                            PipeClientHelper clientHelper = new PipeClientHelper(reader.PipeName);
                            try
                            {
                                if (isPlugInStart && clientHelper.Connect(5000))
                                {
                                    bool isFinish = false;
                                    clientHelper.Received += (data) =>
                                    {
                                        var importInfo = BookInfoCommand.ToCommand<ImportProgressCmd>(data);
                                        if (importInfo != null)
                                        {
                                            if (!importInfo.Success || importInfo.Progress >= 100)
                                            {
                                                isFinish = true;
                                            }
                                        }
                                    };
                                    //发送数据

                                    var importCmd = new ImportBookCmd();
                                    importCmd.BookFile = bookFile;
                                    importCmd.BookUrl = renJiaoBookUrl;
                                    clientHelper.SendMsg(importCmd.ToMsgDataStr());

                                    int timeOut = 180 * 100;
                                    while (!isFinish && timeOut-- > 0)
                                    {
                                        Thread.Sleep(10);
                                    }
                                    clientHelper.Close();


                                }

                            }
                            catch (System.Exception ex)
                            {
                                {
                                    _log.Error(ex, "导入教材失败");
                                    _auditingStoreService.SaveErrorAsync(ex, "导入教材失败",bookFile??"");
                                }
                            }
                        }
                    }
                }).ContinueWith((t) =>
                {

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        courseVM.IsFullScreen = true;
                        courseVM.Wnd = courseView;
                        courseVM.Windowstate = WindowState.Maximized;
                        //这里事件，会在播放wps之前出发，可以通过课程id判断当前是否已经打开wps
                        courseVM.OpenBookEventHandler += CourseVM_OpenBookEventHandler;
                        progressWnd.Hide();
                        courseView.Unloaded += CourseView_Unloaded;
                        courseView.Show();
                        courseVM.ShowClipView.Owner = courseView;
                        courseVM.SetCourse(course, selectedItem.ID, hasLocalBook);

                        if (OpenedCourseViews.ContainsKey(course.CourseInfo.ID))
                        {
                            OpenedCourseViews[course.CourseInfo.ID] = courseView;
                        }
                        else
                        {
                            OpenedCourseViews.Add(course.CourseInfo.ID, courseView);
                        }
                        StartTeacherBoard();
                    });
                });

                //异步打开课程，如果成功，操作数据库，记录一次课程打开
                Task.Run(() =>//记录课程打开
                {
                    try
                    {
                        //向数据库发送记录
                        CourseOpenRecord record = new CourseOpenRecord
                        {
                            courseId = course.CourseInfo.ID,
                            createTime = DateTime.Now.ToYMDHMS(),
                            createUserId = course.User.UserId,
                            openTime = DateTime.Now.ToYMDHMS(),
                            pcId = NetHelper.GetMacAddress(),
                            pcIp = NetHelper.GetLocalIP(),
                        };
                        var result = _courseService.AddOpenRecord(record);
                        if (result == null)
                        {
                            DataManager.Instance.AddOpenRecord(record);
                        }
                        else
                        {
                            _log.Info("打开课程成功 " + result.ToJson());
                        }
                        UpdateValidateDate(course.CourseInfo.ID, course.User);
                    }
                    catch (System.Exception ex)
                    {
                        _log.Error(ex, "run OpenSelectedItem");
                        _auditingStoreService.SaveErrorAsync(ex, "上报课程打开记录");
                    }
                });
            }
            //上报选课件成功
            BigMessage message = DataManager.Instance.GetMessageInfo("teacher_click_localcourse_selectcoursewareok");
            message.AddInfo("courseId", course.CourseInfo.ID);
            _bigDataService?.SendMessageAsync(message);
        }

        /// <summary>
        /// 从Id打开课程
        /// </summary>
        /// <param name="data"></param>
        public void OpenCourseFromId(OpenCourseData data)
        {
            if (DataManager.Instance.IsGoClass)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                GoCourseOnlineView view = _container.Resolve<GoCourseOnlineView>();

                var courseVM = view.DataContext as GoCourseOnlineViewModel;
                courseVM.Wnd = view;
                courseVM.CourseInfo = data;
                courseVM.OpenBookEventHandler += CourseVM_OpenBookEventHandler;
                view.Unloaded += OnlineCourseView_Unloaded;
                courseVM.ExpandChanged += CoursVM_ExpandChanged;



                GoCourseOnlineViewWnd courseTopWnd = _container.Resolve<GoCourseOnlineViewWnd>();
                courseTopWnd.Show();
                (courseTopWnd.DataContext as GoCourseOnlineWndViewModel)?.SetCourseView(view);
                view.Owner=courseTopWnd;
                view.Show();
                courseVM.IsFullScreen = true;
                _goCourseOnlineView = view;
                DataManager.Instance.IsGoClass = (true);
                DataManager.Instance.GoClassItem = (data);
                System.Windows.Application.Current.MainWindow?.Hide();
                StartTeacherBoard();
                courseVM.LeftNav.Owner = teacherBoardBuilder?.BoardWnd;
                courseVM.RightNav.Owner = teacherBoardBuilder?.BoardWnd;
                UpdateBoardWnd(true);
            });
        }

        private void CoursVM_ExpandChanged(bool isExpand)
        {
            UpdateBoardWnd( isExpand);
        }

        private void UpdateBoardWnd(bool  isExpand)
        {
            if (teacherBoardBuilder?.BoardWnd != null)
            {
                var r = WpfScreenHelper.Screen.PrimaryScreen.Bounds;
                var scale = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                int width = (int)(r.Width / scale);
                int height = (int)(r.Height / scale);
                //updateBoardSize
                teacherBoardBuilder.BoardWnd.Top = 0;
                teacherBoardBuilder.BoardWnd.Left = (0);
                int left = 20;
                var bottom = 60;
                teacherBoardBuilder.BoardWnd.WindowState = WindowState.Normal;
                teacherBoardBuilder.BoardWnd.Width = (width - (isExpand ? 298 : 78) - left);
                teacherBoardBuilder.BoardWnd.Height = (height - bottom);
            }
        }

        private void OnlineCourseView_Unloaded(object sender, RoutedEventArgs e)
        {
            _goCourseOnlineView = null;
            System.Windows.Application.Current.MainWindow?.Show();
            CloseTeacherBoard();
            BoardInkDatas.Clear();
            PreBoardInkID = string.Empty;
        }
        public void LeaveCourseFromId(string courseId)
        {
            Task.Run(() =>
            {
                //上课完成的时候，更新课件  
                try
                {
                   
                    var record = DataManager.Instance.LoadCourseWareRecord(courseId);
                    if (record != null)
                    {
                        foreach (var item in record.Items)
                        {
                            if (File.Exists(item.LocalPath))
                            {
                                var md5 = MD5Helper.GetFileMd5(item.LocalPath);
                                FileInfo fileInfo = new FileInfo(item.LocalPath);
                                if (md5 != item.FileHash && fileInfo.LastWriteTime != item.LastUpdateTime)
                                {
                                    //需要同步
                                    item.State = EFileState.需要同步;
                                }
                            }
                        }

                        RefreshResourceState(courseId);
                    }
                }
                catch (System.Exception ex)
                {
                    _log.Error(ex, "LeaveCourseFromId");
                }
            });

            _goCourseOnlineView = null;
            System.Windows.Application.Current.MainWindow?.Show();
            CloseTeacherBoard();
        }

        #region 资源管理器相关.主要方法 刷新，新建，编辑
        /// <summary>
        /// 刷新课程资源状态，如果有问题，查看本地是否有对应课件文件
        /// </summary>
        /// <param name="courseId"></param>
        public void RefreshResourceState(string courseId)
        {
            RefreshResourceState(courseId, string.Empty);
        }
        /// <summary>
        /// 刷新课程资源状态，把resourceid的状态设置为编辑中，比如打开已经关闭但是没有保存的ppt
        /// </summary>
        /// <param name="courseId"></param>
        public void RefreshResourceState(string courseId,string resourceId)
        {
            try
            {
                if (courseId.IsNullOrEmpty())
                {
                    return;
                }

                var record = DataManager.Instance.LoadCourseWareRecord(courseId);
                ResourceInfo info = new ResourceInfo();
                info.CourseId = courseId;
                foreach (var item in record.Items)
                {
                    WELDEDEX.TeacherSpace.Model.ResourceItem resItem = new WELDEDEX.TeacherSpace.Model.ResourceItem()
                    {
                        ResourceId = item.ResourceId,
                    };
                    info.Items.Add(resItem);
                    resItem.State = 0;
                    if (item.State == EFileState.已删除 || item.State == EFileState.编辑后被删除)
                    {
                        //删除状态
                        resItem.State = 3;
                    }
                    else if (item.State == EFileState.下载中 || item.State == EFileState.上传中)
                    {
                        resItem.State = 1;
                    }
                    else if (item.State == EFileState.留守客户端)
                    {
                        resItem.State = 0;
                        if (!File.Exists(item.LocalPath))
                        {
                            resItem.State = 3;
                            item.State = EFileState.已删除;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(resourceId)&&item.ResourceId==resourceId)
                    {
                        resItem.State = 1;
                    }
                }

                string data = JsonConvert.SerializeObject(info);
                _webView.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_RefreshResourceState', {detail:" + data + "}))");

                if (!DataManager.Instance.HasSyncCourses.ContainsKey(courseId))
                {
                    DataManager.Instance.HasSyncCourses.TryAdd(courseId, null);
                    //删除本地没有记录的课件文件
                    try
                    {
                        var recordWare = DataManager.Instance.LoadCourseWareRecord(courseId);
                        var files = Directory.GetFiles(TeacherSpaceCoreConst.CombineFolderAndCreate(TeacherSpaceCoreConst.GetLocalCourseDataFolder(), courseId));

                        foreach (var f in files)
                        {
                            var ext = System.IO.Path.GetExtension(f);
                            var className = System.IO.Path.GetFileName(f);
                            if (ext.ToLower().Contains("ppt"))
                            {
                                if (recordWare.Items.FirstOrDefault(p => p.LocalPath.Contains(className)) == null)
                                {
                                    File.Delete(f);
                                    _log.Info("remove not exist file item " + f);
                                }
                            }
                        }


                    }
                    catch (System.Exception ex)
                    {
                        _log.Error(ex, "清理配置文件失败");
                    }

                    foreach (var item in record.Items)
                    {

                        if (item.State != EFileState.已删除)
                        {
                            if (item.State == EFileState.编辑后被删除)
                            {
                                //应该把这种状态的上传到服务器，这张状态出现在课程关闭以后，被编辑的课件出现找不到的情况
                                Task.Run(() =>
                                {
                                    //上传文件
                                   UploadSync(courseId, item, item.LocalPath);
                                });
                            }
                            else
                            {
                                if (File.Exists(item.LocalPath))
                                {
                                    //检查本地文件是否变化，变化了通知前端
                                    Task.Run(() =>
                                    {
                                        //上传文件
                                        UploadSync(courseId, item, item.LocalPath);
                                    });
                                }
                            }
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                _log.Error(ex, "通知页面，刷新资源状态失败");
            }
        }

        
        /// <summary>
        /// 收到页面的刷新课程资源请求，打开刷新窗口，进行相关操作
        /// </summary>
        /// <param name="refreshData"></param>
        public void RefreshResource(RefreshResourceData refreshData)
        {
            try
            {
                if (refreshData == null)
                {
                    return;
                }
                if (refreshData.DataType == ERefreshResource.Add)
                {
                    AddPPT(refreshData.CourseId);
                }
                else if (refreshData.DataType == ERefreshResource.Edit)
                {
                    EditPPT(refreshData.CourseId, refreshData.ResourceId);
                }
                else if (refreshData.DataType == ERefreshResource.Sync)
                {
                    SyncPPT(refreshData.CourseId, refreshData.ResourceId);
                }
            }
            catch (System.Exception ex)
            {
                _log.Error(ex, "通知页面，刷新资源状态失败");
            }
        }
        /// <summary>
        /// 新建课件
        /// </summary>
        /// <param name="courseId"></param>
        public void AddPPT(string courseId)
        {
            /// 弹窗询问是否新增课程
            NewTitleViewModel viewModel = new NewTitleViewModel();
            viewModel.EditTitle = "课件名称";
            viewModel.EditName = "";
            viewModel.Title = "新建课件";
            DialogParameters dlgParam = new DialogParameters();
            dlgParam.Add("ViewModel", viewModel);
            viewModel.CanCloseCallBack = (sender) =>
             {
                 var model = sender as NewTitleViewModel;
                 var response= _courseService.GetRecommentResourceName(new RecommentResourceNameDto()
                 {
                     resourceName = model.EditName.ToString()
                 });
                 if (response.Result != null && !string.IsNullOrEmpty(response.Result.resourceName))
                 {
                     model.EditName = response.Result.resourceName;
                     model.Status = "请使用推荐的名称";
                     System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                     {
                         ToastWindow toast = new ToastWindow("您上传过同名资源，已为您设置新名称", ToastEnum.ImageEnum.错误);
                         toast.Show();
                     });
                     return false;
                 }
                 return true;
             };
            var course = _courseService.GetCourseById(courseId);
            var details = _courseService.GetCourseDetailById(courseId);
            var defaultDetail = details.FirstOrDefault();
            var stepId = defaultDetail?.ID;
            if (details.Count > 1)
            {
                defaultDetail = details.FirstOrDefault(p => p.stepMemo == "课中");
            }
            if (defaultDetail!=null)
            {
                stepId = defaultDetail.ID;
            }
            ViewHelper.ShowDialog(_dlgService, "NewTitleView", dlgParam, (p) =>
              {
                  if (p.Result == ButtonResult.Yes)
                  {
                      var vm = p.Parameters.GetValue<NewTitleViewModel>("ViewModel");
                      if (vm != null)
                      {
                          try
                          {
                              var dir = Core.TeacherSpaceCoreConst.CombineFolderAndCreate(Core.TeacherSpaceCoreConst.GetLocalCourseDataFolder(), courseId);
                              var srcFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "index.pptx");
                              if (File.Exists(srcFile))
                              {
                                  var fileName = vm.EditName + ".pptx";
                                  fileName = Common.HelperCommon.FileHelper.RemoveInvalidateChar(fileName);
                                  var newFile = System.IO.Path.Combine(dir, fileName);
                                  newFile = FileHelper.GetRecommentFileName(newFile);
                                  File.Copy(srcFile, newFile);
                                  var response = _mediaService.GetSignatureUrl(new MediaSignature()
                                  {
                                      fileName = fileName,
                                      mediaType = "",
                                  });
                                  if (response.Result != null)
                                  {
                                      _mediaService.UploadFileToObs(response.Result.SignedUrl, newFile).ContinueWith(
                                          (tr) =>
                                          {
                                              _mediaService.MediaCallback(response.Result.FileId);
                                              var uploadData = new UploadResourceDto()
                                              {
                                                  bookId = course.eBookId,
                                                  catalogId = course.catalogId,
                                                  courseId = course.ID,
                                                  fileId = response.Result.FileId,
                                                  resourceName = vm.EditName,
                                                  stageId = course.stageId,
                                                  subjectId = course.subjectId,
                                                  stepId = stepId,
                                                  citeSource = 11//引用来源 11 教材同步课 12 名师备课 13 校本备课
                                              };
                                              var retValue = _courseService.UploadCourseResource(uploadData);
                                              if (retValue.Result != null)
                                              {
                                                  //建立对应记录
                                                  var record = DataManager.Instance.LoadCourseWareRecord(courseId);
                                                  CourseFileItem item = new CourseFileItem();
                                                  item.FileId = retValue.Result.fileId;
                                                  item.ResourceId = retValue.Result.ID;
                                                  item.ResourceName = retValue.Result.resourceName;
                                                  item.LocalPath = newFile;
                                                  item.State = EFileState.留守客户端;
                                                  item.FileHash =MD5Helper.GetFileMd5(newFile);
                                                  item.LastUpdateTime = new System.IO.FileInfo(newFile).LastWriteTime;
                                                  item.FileName = System.IO.Path.GetFileName(newFile);
                                                  record.Items.Add(item);
                                                  //通知web已经更新资源
                                                  NotifyWebfresh(courseId);
                                                  //创建后打开ppt,在ppt模式下，需要开启ppt窗口监控。
                                                  System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                                  {
                                                      AddFileToWatcher(courseId, retValue.Result.ID, newFile);
                                                  });
                                              }
                                          });
                                  }
                              }
                          }
                          catch (System.Exception ex)
                          {
                              _log.Error(ex, "本地创建ppt失败");
                          }
                      }
                  }
              }, "LayoutWindow");
        }
        /// <summary>
        /// 重新编辑课件
        /// </summary>
        /// <param name="courseId"></param>
        public void EditPPT(string courseId, string resourceId)
        {
            //判断下本地是否有课件，如果有就打开课件进行编辑，如果没有，就下载，下载后在打开课件进行编辑。
            var record = DataManager.Instance.LoadCourseWareRecord(courseId);
            CourseFileItem item = record.Items.FirstOrDefault(p => p.ResourceId == resourceId);


            WELDEDEX.TeacherSpace.Core.Model.ResourceItem resItem = null;
            var courseDetails = _courseService.GetCourseDetailById(courseId);
            foreach (var stepItem in courseDetails)
            {
                var serverResItem = stepItem.coursewareResourceList.FirstOrDefault(p => p.resourceId == resourceId);
                if (serverResItem != null)
                {
                    resItem = serverResItem;
                    break;
                }
            }

            if (resItem == null)
            {
                return;
            }

            if (item == null
                   || !File.Exists(item.LocalPath)
                   || string.Compare(resItem.fileId, item.FileId, true) != 0)
            {
                //如果id 上服务器 不一致，需要重新下载
                if (item != null && File.Exists(item.LocalPath))
                {
                    //删除前，需要通知课件关闭。
                    try
                    {
                        File.Delete(item.LocalPath);
                    }
                    catch (System.Exception)
                    {

                    }
                }
                var courseView = _container.Resolve<GoCourseOnlineView>();

                var courseVM = courseView.DataContext as GoCourseOnlineViewModel;
                courseVM.CourseInfo = new OpenCourseData()
                {
                    CourseId = courseId,
                    ResourceId = resourceId
                };
                courseVM.RefreshType = ERefreshResource.Edit;
                courseVM.DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载资源,请稍后...";
                courseVM.DownloadProgress.Show();
                courseVM.DownloadFinish += (p) =>
                {
                    var finishRecord = DataManager.Instance.LoadCourseWareRecord(courseId);
                    CourseFileItem finishItem = finishRecord.Items.FirstOrDefault(t => t.ResourceId == resourceId);
                    AddFileToWatcher(courseId, resourceId, finishItem.LocalPath);
                   
                };
                Task.Run(() =>
                {
                    try
                    {
                        courseVM.SyncDownloadCourse(courseId, resourceId);
                       
                    }
                    catch (System.Exception ex)
                    {
                        _log.Error(ex, "加载课程信息出问题了");
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            _auditingStoreService.SaveErrorAsync(ex, "下载课程信息", "courseId: " + courseId + "," + resourceId);
                            courseVM.DownloadProgress.Hide();
                            ToastWindow toast = new ToastWindow("同步课件有点问题了", ToastEnum.ImageEnum.XWW);
                            toast.Show();
                        });
                    }
                });
            }
            else
            {
                if (item.State == EFileState.下载中 || item.State == EFileState.上传中)
                {
                    ///提示更新中
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var tip = "正在同步中，请稍后再进行编辑.";
                        ToastWindow toast = new ToastWindow(tip, ToastEnum.ImageEnum.错误);
                        toast.Show();
                        _log.Info(courseId + "," + resourceId + "," + tip);
                    });
                }
                else
                {
                    //这里需要检测下资源名称是否更改过，如果更改过，需要重新命名。
                    try
                    {
                        var newFileName = resItem.resourceName;
                        if (!string.IsNullOrWhiteSpace(newFileName) && item.ResourceName != newFileName)
                        {
                            newFileName = FileHelper.RemoveInvalidateChar(newFileName);
                            var newFullName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(item.LocalPath), newFileName + System.IO.Path.GetExtension(item.LocalPath));
                            if (File.Exists(newFullName))
                            {
                                newFullName = FileHelper.GetRecommentFileName(newFullName);
                                _log.Error("本地文件不应该存在，资源名称不会有冲突 " + newFullName);
                            }
                            File.Move(item.LocalPath, newFullName);
                            item.LocalPath = newFullName;
                            item.FileName = System.IO.Path.GetFileName(item.LocalPath);
                            _log.Info("重新命名 " + newFileName+", old "+item.ResourceName);
                            item.ResourceName = newFileName;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        _log.Error(ex,"重新命名失败");
                        _auditingStoreService.SaveErrorAsync(ex, "重新命名失败", "courseId: " + courseId + "," + resourceId);
                    }
                    AddFileToWatcher(courseId, resourceId, item.LocalPath);
                }
            }
        }
        /// <summary>
        /// 同步ppt
        /// 同步前，由于ppt不同的文件名，可能会导致服务器端文件发生了变化。
        /// 需要对比更新课件状态。
        /// </summary>
        /// <param name="courseId"></param>
        public void SyncPPT(string courseId, string resourceId)
        {
            var record = DataManager.Instance.LoadCourseWareRecord(courseId);
            var localItem = record.Items.FirstOrDefault(p => p.ResourceId == resourceId);
            if (localItem == null)
            {
                _log.Error("本地没有，不能同步");
                return;
            }
            if (localItem.State == EFileState.需要下载)
            {
                var courseView = _container.Resolve<GoCourseOnlineView>();

                var courseVM = courseView.DataContext as GoCourseOnlineViewModel;
                courseVM.CourseInfo = new OpenCourseData()
                {
                    CourseId = courseId,
                    ResourceId = resourceId
                };
                courseVM.RefreshType = ERefreshResource.Sync;
                RefreshResourceState(courseId, resourceId);
                Task.Run(() =>
                {
                    try
                    {
                        courseVM.SyncDownloadCourse(courseId, resourceId);
                    }
                    catch (System.Exception ex)
                    {
                        _log.Error(ex, "加载课程信息出问题了");
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            ToastWindow toast = new ToastWindow(ex.Message, ToastEnum.ImageEnum.XWW);
                            toast.Show();
                        });
                    }
                });


            }
            else if (localItem.State == EFileState.需要上传)
            {
                _log.Info("同步上传");
                ///上传文件
                Task.Run(() =>
                {
                    UploadSync(courseId, localItem, localItem.LocalPath);
                });
            }
        }
        #endregion

        #region 课程相关
        /// <summary>
        /// 课程界面关闭的时候，移除课程界面记录。
        /// </summary>
        private void CourseView_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseTeacherBoard();
                if (OpenedCourseViews.Count > 0)
                {
                    string key = string.Empty;
                    foreach (var item in OpenedCourseViews)
                    {
                        if (item.Value == sender)
                        {
                            key = item.Key;
                            break;
                        }
                    }
                    OpenedCourseViews.Remove(key);
                    if (DataManager.Instance.LoginUser == null && OpenedCourseViews.Count <= 0)
                    {
                        System.Windows.Application.Current?.Shutdown(0);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// 打开数字教材
        /// </summary>
        /// <param name="useSDK"></param>
        /// <param name="courseInfo"></param>
        private void CourseVM_OpenBookEventHandler(bool useSDK, Core.Model.Course courseInfo)
        {
            if (courseInfo == null)
            {
                return;
            }

            try
            {
                var plugInBookUrl = courseInfo.GetBookUrl();

                bool isPlugInUrlEmpty = plugInBookUrl.IsNullOrEmpty();
                if (!isPlugInUrlEmpty)
                {
                    var ret = plugInBookUrl.IndexOf("WELDEDEX-LANTEVAN", System.StringComparison.OrdinalIgnoreCase) == 0;
                    bool hasNpepBook = plugInBookUrl.IndexOf("WELDEDEX-NPEP", System.StringComparison.OrdinalIgnoreCase) == 0;
                    ///非人教的教材
                    if (!ret && !hasNpepBook)
                    {
                        isPlugInUrlEmpty = true;
                    }
                }

                if (isPlugInUrlEmpty && !string.IsNullOrWhiteSpace(courseInfo.eBookId))
                {
                    var book = _courseService.GetOpenTextbookByEBookId(courseInfo.eBookId);
                    if (book is not null)
                    {
                        courseInfo.Textbook = book;
                        plugInBookUrl = courseInfo.GetBookUrl();
                    }
                }
                if (!plugInBookUrl.IsNullOrEmpty())
                {
                    bool isSuccess;

                    if (plugInBookUrl == oldBookUrl)
                    {
                        //需要判断，wps是否打开
                        IntPtr renjiaoWnd = IntPtr.Zero;
                        var renJiaoPlugInTitle = "人教阅读";
                        renjiaoWnd = (IntPtr)User32.FindWindow(null, renJiaoPlugInTitle);
                        if (useSDK)
                        {
                            StringBuilder name = new StringBuilder(255);
                            Win32Helper.GetClassName(renjiaoWnd, name, 255);
                            while (renjiaoWnd != IntPtr.Zero && !name.ToString().Contains("TeacherSpace"))
                            {
                                renjiaoWnd = (IntPtr)User32.FindWindowEx(IntPtr.Zero, renjiaoWnd, null, renJiaoPlugInTitle);
                                Win32Helper.GetClassName(renjiaoWnd, name, 255);
                            }
                        }

                        if (renjiaoWnd != IntPtr.Zero)
                        {
                            if ((User32.GetWindowLong(renjiaoWnd, GWL_STYLE) & WS_VISIBLE) != 0)
                            {
                                if (useSDK)
                                {
                                    User32.ShowWindow(renjiaoWnd, SW_MAXIMIZE);
                                }
                                else
                                {
                                    if (User32.IsIconic(renjiaoWnd) > 0)
                                    {
                                        User32.PostMessage(renjiaoWnd, 0x0112, 0xF120, 0);
                                    }
                                    User32.SetForegroundWindow(renjiaoWnd);
                                    Task.Run(async () =>
                                    {
                                        await Task.Delay(500);
                                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            User32.SetForegroundWindow(renjiaoWnd);
                                        });
                                    });
                                }
                                return;
                            }

                        }
                    }
                    oldBookUrl = plugInBookUrl;
                    isSuccess = false;

                    //调用人教插件
                    bool isNpep = plugInBookUrl.IndexOf("WELDEDEX-NPEP", System.StringComparison.OrdinalIgnoreCase) == 0;
                    if (isNpep)
                    {
                        //打开人教新插件
                        Task.Run<bool>(() =>
                        {
                            bool isOpenSuccess = false;
                            var reader = PelroMexFactory.CreatReader(plugInBookUrl);
                            if (reader != null)
                            {
                                string bookFile = string.Empty;
                                foreach (var f in courseInfo.Files)
                                {
                                    if (Path.GetExtension(f).Contains(reader.FileExt))
                                    {
                                        if (!File.Exists(f)) break;
                                        bookFile = f;
                                        break;
                                    }
                                }
                                var isPlugInStart = reader.Start();
                                PipeClientHelper clientHelper = new PipeClientHelper(reader.PipeName);
                                try
                                {
                                    string chapterId = string.Empty;
                                    if (isPlugInStart && clientHelper.Connect(5000))
                                    {

                                        var openBookInfo = new OpenBookLiveCmd();
                                        openBookInfo.BookFile = bookFile;
                                        openBookInfo.BookUrl = plugInBookUrl;
                                        openBookInfo.ChapterId = chapterId;
                                        bool isFinish = false;
                                        clientHelper.Received += (data) =>
                                        {
                                            var openBookResponse = BookInfoCommand.ToCommand<ResponseCmd>(data);
                                            if (openBookResponse != null)
                                            {
                                                if (openBookResponse.CommandID == openBookInfo.CommandID)
                                                {
                                                    isFinish = true;
                                                }
                                            }
                                        };
                                        //发送数据
                                        clientHelper.SendMsg(openBookInfo.ToMsgDataStr());

                                        int timeOut = 60 * 100;
                                        while (!isFinish && timeOut-- > 0)
                                        {
                                            Thread.Sleep(10);
                                        }
                                        isOpenSuccess = isFinish;
                                        clientHelper.Close();
                                    }

                                }
                                catch (System.Exception ex)
                                {
                                    _log.Error(ex, "打开教材失败");
                                    _auditingStoreService.SaveErrorAsync(ex, "打开教材失败",bookFile??"");
                                    isOpenSuccess = false;
                                }
                            }
                            return isOpenSuccess;
                        }).ContinueWith(t =>
                        {
                            if (!t.Result)
                            {
                                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                                {
                                    var info = "调用教材插件没有成功,或者没有安装数字教材插件。";
                                    _tipsView = _container.Resolve<TipsView>();
                                    _tipsView.ViewModel.Title = "温馨提示";
                                    _tipsView.ViewModel.Info = info;
                                    _tipsView.ViewModel.ShowCancel = false;
                                    _tipsView.ViewModel.YesButton = "确定";
                                    WindowHelper.ShowDialogWithOwner(_tipsView);
                                });
                            }
                        });
                        return;
                    }

                    //打开旧插件
                    bool isPlugInStarted = BookPlugIn.StartBookPlugIn(plugInBookUrl, ref isSuccess);
                    if (!isPlugInStarted && plugInBookUrl.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        GoCourseView courseWnd = null;
                        OpenedCourseViews.TryGetValue(courseInfo.ID, out courseWnd);
                        var protocolWnd=_container.Resolve<ProtocolView>();
                        protocolWnd.Browser.Address = plugInBookUrl;
                        protocolWnd.Owner = courseWnd;
                        if (courseWnd==null)
                        {
                            protocolWnd.Owner = _goCourseOnlineView;
                        }
                        protocolWnd.WindowState = WindowState.Maximized;
                        protocolWnd.Show();
                        isSuccess = true;
                    }
                    if (!isSuccess)
                    {
                        var info = "没有对应教材插件";
                        if (isPlugInStarted)
                        {
                            info = "调用教材插件没有成功,或者没有安装数字教材插件";
                        }
                        _tipsView = _container.Resolve<TipsView>();
                        _tipsView.ViewModel.Title = "温馨提示";
                        _tipsView.ViewModel.Info =info;
                        _tipsView.ViewModel.ShowCancel = false;
                        _tipsView.ViewModel.YesButton = "确定";
                        WindowHelper.ShowDialogWithOwner(_tipsView);
                    }
                }
                else
                {
                    _tipsView = _container.Resolve<TipsView>();
                    _tipsView.ViewModel.Title = "温馨提示";
                    _tipsView.ViewModel.Info = "你尚未获取授权";
                    _tipsView.ViewModel.ShowCancel = false;
                    _tipsView.ViewModel.YesButton = "确定";
                    WindowHelper.ShowDialogWithOwner(_tipsView);
                }


            }
            catch (System.Exception ex)
            {
                _log.Error(ex, "run import book");
                _auditingStoreService.SaveErrorAsync(ex, "打开教材失败");
            }
        }

        /// <summary>
        /// 主要用来更新用户的截至使用日期
        /// 用户id和课程id来记录一条课程
        /// 1.如果是第一次打开课程，就创建一个记录
        /// 2.截至使用日期按用户的有效天数计算
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="user"></param>
        private void UpdateValidateDate(string courseId, CourseUser user)
        {
            var item = new OpenCourseItem
            {
                CourseId = courseId,
                CourseUserId = user.UserId,
                LastOpened = DateTime.Now,
                LoginId = DataManager.Instance.LoginUser?.ID
            };
            var validateDate = DateTime.Now.Date.AddDays(user.ExpireDate);//截至时间
            OpenCourseInfo info = null;

            if (DataManager.Instance.OpenCourseInfoes.TryGetValue(user.UserId, out info))
            {
                if (info.OpenedItems.FirstOrDefault(p => p.CourseId == courseId) == null)
                {
                    info.LastOpened = validateDate;
                    info.OpenedItems.Add(item);
                    DataManager.Instance.SaveData();
                }
            }
            else
            {
                string courseuserId = user.UserId;
                info = new OpenCourseInfo();
                info.CourseUserId = courseuserId;
                info.LastOpened = validateDate;
                info.OpenedItems.Add(item);
                DataManager.Instance.OpenCourseInfoes.TryAdd(courseuserId, info);
                DataManager.Instance.SaveData();
            }
        }

        #endregion

        /// <summary>
        /// 同步资源
        /// </summary>
        /// <param name="localResource"></param>
        /// <param name="fileFullName"></param>
        public void UploadSync(string courseId, CourseFileItem localResource, string fileFullName)
        {
            if (localResource != null)
            {
                var md5 = MD5Helper.GetFileMd5(fileFullName);
                FileInfo fileInfo = new FileInfo(fileFullName);
                var newTime = fileInfo.LastWriteTime;
                if (string.IsNullOrWhiteSpace(md5))
                {
                    _log.Info("is empty " + fileFullName);
                }
                //当前文件可以进行上传
                if (!string.IsNullOrWhiteSpace(md5) && md5 != localResource.FileHash && localResource.LastUpdateTime != newTime)
                {
                    try
                    {
                        _log.Info("同步已修改的课件" + courseId + "," + fileFullName);
                        localResource.State = EFileState.上传中;
                        //上传中
                        RefreshResourceState(courseId);
                        if (!UploadFile(courseId, localResource.ResourceId, fileFullName, md5, newTime))
                        {
                            throw new System.Exception("UploadFile 上传文件失败");
                        }

                    }
                    catch (System.Exception ex)
                    {
                        localResource.State = EFileState.需要上传;
                        _log.Error(ex, "UploadSync");
                    }

                    //总之要通知前端资源刷新
                    NotifyWebfresh(courseId);
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var msg = "同步成功!";
                        ToastEnum.ImageEnum imageType = ToastEnum.ImageEnum.正确;
                        if (localResource.State != EFileState.留守客户端)
                        {
                            //留守客户端都是成功的
                            msg = "同步失败，请稍后重试";
                            imageType = ToastEnum.ImageEnum.错误;
                        }
                        ToastWindow toast = new ToastWindow(msg, imageType);
                        toast.Show();
                    });
                }
            }
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        public bool UploadFile(string courseId, string resourceId, string fullFileName, string fileMd5, DateTime lastUpdateTime)
        {
            var fileName = fullFileName;
            var realName = System.IO.Path.GetFileName(fullFileName);

            //获取文件名
            var response = _mediaService.GetSignatureUrl(new MediaSignature()
            {
                fileName = realName,
                mediaType = "",
            });
            if (response.Result != null)
            {
               var course= _courseService.GetCourseById(courseId);
                //获取到文件名以后，本地修改为服务器应该下载的文件
                var fullCourse = _courseService.GetCourseDetailById(courseId);
                WELDEDEX.TeacherSpace.Core.Model.ResourceItem resourceItem = null;
                foreach (var item in fullCourse)
                {
                    var res = item.coursewareResourceList.FirstOrDefault(p => p.resourceId == resourceId);
                    if (res != null)
                    {
                        resourceItem = res;
                        break;
                    }
                }
                if (resourceItem == null)
                {
                    //如果没有资源id，应该从本地文件中移除
                    var record = DataManager.Instance.LoadCourseWareRecord(courseId);
                    var item = record.Items.FirstOrDefault(p => p.ResourceId == resourceId);
                    if (item != null)
                    {
                        record.Items.Remove(item);
                        DataManager.Instance.SaveCourseWareRecord(record);
                    }
                    throw new System.Exception("资源的ID被更改了,请重新下载。");
                }

                var uploadTask = _mediaService.UploadFileToObs(response.Result.SignedUrl, fileName);
                uploadTask.Wait();
                if (DataManager.Instance.IsExit)
                {
                    return true;
                }
                if (!uploadTask.Result)
                {
                    throw new System.Exception("文件上传失败了" + fileName);
                }
                else
                {
                    _mediaService.MediaCallback(response.Result.FileId);
                    var localFileName = resourceItem.resourceName;
                    //查询重命名
                    var hasName = _courseService.GetRecommentResourceName(new RecommentResourceNameDto()
                    {
                        resourceId =resourceItem.resourceId,
                        resourceName = localFileName,
                        resourceType =resourceItem.resourceType,
                        shareModel = "3"
                    });
                    if (hasName.Result != null && !string.IsNullOrWhiteSpace(hasName.Result.resourceName))
                    {
                        _log.Info("重命名 "+ localFileName+", "+ hasName.Result.resourceName);
                        localFileName = hasName.Result.resourceName;
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            ToastWindow toast = new ToastWindow("您上传过同名资源，已自动为您设置新名称", ToastEnum.ImageEnum.错误);
                            toast.Show();
                        });
                    }
                    ReplaceCourseResourceDto dto = new ReplaceCourseResourceDto
                    {

                        fileId = response.Result.FileId,
                        resourceName = localFileName,
                        stageId = course.stageId,
                        subjectId = course.subjectId,
                        resourceType = resourceItem.resourceType,
                        relateResourceId = resourceItem.ID,
                        displayOrder = resourceItem?.displayOrder??1,
                        citeSource = 11,//引用来源 11 教材同步课 12 名师备课 13 校本备课
                    };
                    var retValue = _courseService.ReplaceCourseResource(dto);
                    if (retValue.Result != null)
                    {
                        //替换本地文件为要同步的文件
                        //建立对应记录
                        var record = DataManager.Instance.LoadCourseWareRecord(courseId);
                        var item = record.Items.FirstOrDefault(p => p.ResourceId == resourceId);
                        if (item != null)
                        {
                            item.FileId = retValue.Result.fileId;
                            item.ResourceId = retValue.Result.ID;
                            item.FileName = System.IO.Path.GetFileName(fileName);
                            item.ResourceName = retValue.Result.resourceName;
                            item.LocalPath = fileName;
                            item.State = EFileState.留守客户端;
                            item.FileHash = fileMd5;
                            item.LastUpdateTime = lastUpdateTime;
                        }
                        DataManager.Instance.SaveCourseWareRecord(record);
                        return true;
                    }
                    else
                    {
                        ///展示给用户，更新记录失败。
                        if (retValue.Code != 0)
                        {
                            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                ToastWindow toast = new ToastWindow("有点问题了 " + retValue.Message, ToastEnum.ImageEnum.错误);
                                toast.Show();
                            });
                        }

                    }
                }
            }
            return false;
        }


        public string GetStepId(List<CourseDetail> courseDetails)
        {
            var defaultDetail = courseDetails.FirstOrDefault();
            var stepId = defaultDetail?.ID;
            if (courseDetails.Count > 1)
            {
                defaultDetail = courseDetails.FirstOrDefault(p => p.stepMemo == "课中");
            }
            if (defaultDetail != null)
            {
                stepId = defaultDetail.ID;
            }

            return stepId;
        }


        /// <summary>
        /// 通知课件资源刷新
        /// </summary>
        /// <param name="courseId"></param>
        public void NotifyWebfresh(string courseId)
        {
            string data = JsonConvert.SerializeObject(
                    new WELDEDEX.TeacherSpace.Model.CourseInfo()
                    {
                        CourseId = courseId
                    });
            _webView.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_RefreshResource', {detail:" + data + "}))");
        }
        /// <summary>
        /// 把ppt添加到监控列表
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="oldResourceID"></param>
        public void AddFileToWatcher(string courseId,string oldResourceID, string fullFileName)
        {
            //不能添加同一个ppt
            if (File.Exists(fullFileName))
            {
                var fileNameOnly = Path.GetFileNameWithoutExtension(fullFileName);
                DataManager.Instance.WatcheredCourses.TryAdd(courseId, new List<WatcherItem>());

                bool hasInList = false;
                bool hasOpenError = false;
                lock (lockWatchPPTItem)
                {
                    List<WatcherItem> watchItems = new List<WatcherItem>();
                    if (DataManager.Instance.WatcheredCourses.TryGetValue(courseId, out watchItems)
                        && watchItems.FirstOrDefault(p => p.FileName == fileNameOnly) == null)
                    {
                        hasInList = true;
                        WatcherItem watcherItem = new WatcherItem(fileNameOnly, oldResourceID, fullFileName);
                        var oldPPTWindow = GetWindow(fileNameOnly);

                        try
                        {
                            Process.Start(fullFileName);
                            //轮训判断

                            int pptTry = 50;
                            do
                            {
                                Thread.Sleep(100);
                                foreach (var item in GetWindow(fileNameOnly))
                                {
                                    if (!oldPPTWindow.Keys.Contains(item.Key))
                                    {
                                        if (item.Value.Contains(fileNameOnly))
                                        {
                                            watcherItem.Windows.Add(item.Key, item.Value);
                                            _log.Info(string.Format("get window {0},{1:X}", item.Value, item.Key));
                                        }
                                    }
                                }
                                if (watcherItem.Windows.Count > 0)
                                {
                                    break;
                                }
                            } while (pptTry-- > 0);
                            //不记录不进行监控
                            if (watcherItem.Windows.Count <= 0)
                            {
                                throw new System.Exception(string.Format("{0} 没有获取到打开的窗口句柄 {1}", pptTry, fullFileName));
                            }
                            watchItems.Add(watcherItem);
                            _log.Info(string.Format("{0} 添加监控成功 {1}", pptTry, fullFileName));
                        }
                        catch (System.Exception ex)
                        {
                            hasOpenError = true;
                            _log.Error(ex, "打开课件失败 " + fullFileName);
                            _auditingStoreService.SaveErrorAsync(ex, "打开课件失败", fullFileName ?? "");
                        }
                    }

                    if (!hasInList)
                    {
                        try
                        {
                            Process.Start(fullFileName);
                        }
                        catch (Exception ex)
                        {
                            _log.Error(ex,"open resource error "+courseId+", "+fullFileName);
                            hasOpenError = true;
                        }
                    }

                    if (hasOpenError)
                    {
                        _tipsView = _container.Resolve<TipsView>();
                        _tipsView.ViewModel.Info = "无法编辑此课件。\n若您未安装office或wps，请先安装；\n若已安装，且多数课件提示无法编辑，请联系客服；\n若只有个别课件提示无法编辑，则该课件不支持编辑。";
                        _tipsView.ViewModel.ShowCancel = false;
                        _tipsView.ViewModel.YesButton = "知道了";
                        WindowHelper.ShowDialogWithOwner(_tipsView);
                    }

                    //如果不需要监控的课程，可以从监控列表中移除掉，如果需要监控的课程，让后面监控线程移除吧。
                    if (watchItems==null||watchItems.Count <= 0)
                    {
                        _log.Info("移除监控的课件 "+courseId+","+ fullFileName);
                        DataManager.Instance.WatcheredCourses.TryRemove(courseId, out watchItems);
                    }
                }
            }
        }
        /// <summary>
        /// 从窗口名字查询ppt句柄
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public Dictionary<IntPtr, String> GetWindow(String title)
        {
            Dictionary<IntPtr, String> values = new Dictionary<IntPtr, String>();
            foreach (var item in Win32Helper.FindAllWindow())
            {
                if (item.Value?.Contains(title) == true)
                {
                    values.Add(item.Key, item.Value);
                }
            }

            return values;
        }
        #endregion
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="loginInfo"></param>
        private void UserLogin(LoginArgs loginInfo)
        {
            var user = loginInfo.UserInfo;
            string args = AppVersion.GetLoginUrl()+$"&token={user.user.token}";
            _webView.Browser.Address =args ;
            _webView.StartLoad();

            /// 重新加载，为了解决web 获取本地教材信息不对的问题，web第一次登录的时候会获取错误，所以需要刷新
            if (bFirstLoaded)
            {
                bFirstLoaded = false;
                _webView.Browser.Reload();
            }	
        
            System.Windows.Application.Current.Dispatcher.InvokeAsync(()=>
            {
                foreach (var item in OpenedCourseViews)
                {
                    if (item.Value!=null &&item.Value.IsEnabled)
                    {
                        (item.Value.DataContext as GoCourseViewModel)?.UpdateClipState();
                    }
                   
                }
            });
           
        }
        /// <summary>
        /// 用户登出
        /// </summary>
        public void UserLogout()
        {
            try
            {
                foreach (var item in OpenedCourseViews)
                {
                    var wnd = item.Value;
                    if (wnd != null)
                    {
                        wnd.Close();
                    }
                }
                OpenedCourseViews.Clear();
            }
            catch (System.Exception)
            {
            }
        }
        #region 下载中心管理
        /// <summary>
        /// 下载课程线程
        /// </summary>
        private void DownloadCourseProc()
        {
            while (!DataManager.Instance.IsExit)
            {
                try
                {
                    string courseID = string.Empty;
                    if (DataManager.Instance.WaitDownloadCourses.TryDequeue(out courseID) && !string.IsNullOrWhiteSpace(courseID))
                    {
                        if (!DataManager.Instance.DownloadCourses.ContainsKey(courseID))
                        {
                            bool downloading = false;
                            foreach (var item in DataManager.Instance.DownloadCourses)
                            {
                                if (item.Value.GetProgress() != -1)
                                {
                                    downloading = true;
                                }
                            }
                            DownloadInfo downInfo = new DownloadInfo();
                            DataManager.Instance.DownloadCourses.TryAdd(courseID, downInfo);
                            if (downloading)
                            {
                                downInfo.SetProgress(-1);
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var tipView = _container.Resolve<TipsView>();
                                    tipView.ViewModel.Info = "目前仅支持一个课程同时导出，请稍后再试。";
                                    tipView.ShowDialog();
                                });
                            }
                            else
                            {
                                // 上报埋点数据
                                var message = DataManager.Instance.GetMessageInfo("teacher_click_lessonplanning_export");
                                message.AddInfo("courseId", courseID);
                                _bigDataService?.SendMessageAsync(message);
                                DownloadCourse(courseID);
                            }
                        }
                    }
                    //间隔200毫秒，做一次检查
                    int sleepTime = 10;
                    while (sleepTime-- > 0 && !DataManager.Instance.IsExit)
                    {
                        System.Threading.Thread.Sleep(20);
                    }
                }
                catch (System.Exception ex)
                {
                    _log.Error(ex, "DownloadCourseProc");
                    _auditingStoreService.SaveErrorAsync(ex, "下载课程proc");
                }
            }
        }

        /// <summary>
        /// 下载课程，打开窗口
        /// </summary>
        /// <param name="courseID"></param>
        private void DownloadCourse(string courseID)
        {
            try
            {
                Prism.Services.Dialogs.DialogParameters param = new Prism.Services.Dialogs.DialogParameters();
                Task getCourseInfoTask = null;
                DownloadInfo downloadInfo = null;
                param.Add("ViewModelOpened", new Action<ExportCourseViewModel>((p) =>
                {
                    getCourseInfoTask = Task.Run(() =>
                    {

                        var info = LoadCourseInfo(courseID);
                        if (DataManager.Instance.DownloadCourses.ContainsKey(courseID))
                        {
                            downloadInfo = (DataManager.Instance.DownloadCourses[courseID]);
                            downloadInfo.DownloadError = info == null;
                        }
                        return info;
                    }).ContinueWith(t =>
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            try {
                                p.UpdateState(t.Result);
                            }
                            catch(System.Exception ex)
                            {
                                _log.Error(ex, "更新UI");
                                _auditingStoreService.SaveErrorAsync(ex, "更新UI",courseID??"");
                            } 
                            
                        });

                    });
                }));
                string selectPath = string.Empty;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    ///这里可以考虑修改为非阻塞模式
                    try
                    {
                        ViewHelper.ShowDialog(_dlgService, "ExportCourseView",
                       param, (p) =>
                       {
                           if (p.Result == ButtonResult.Yes)
                           {
                               if (p.Parameters != null)
                               {
                                   var vm = p.Parameters.GetValue<ExportCourseViewModel>("ViewModel");
                                   if (vm?.CanExportTextBook == true)
                                   {
                                       var bookFileSize = vm.BookSize;
                                       if (vm.CheckedExportType == 1)
                                       {
                                           bookFileSize = vm.ChapterSize;
                                           downloadInfo.ChapterId = vm.ChapterId;
                                       }
                                       downloadInfo.TotoalSize += bookFileSize;
                                       downloadInfo.BookSize = bookFileSize;

                                   }
                                   else
                                   {
                                       downloadInfo.HasBook = false;
                                   }

                                   // 上报埋点数据
                                   var message = DataManager.Instance.GetMessageInfo("teacher_click_lessonplanning_exportok");

                                   message.AddInfo("courseId", courseID);
                                   _bigDataService?.SendMessageAsync(message);
                                   
                                   //选择保存文件路径
                                   var course = downloadInfo.Course.Course;
                                   var shortFileName = FileHelper.RemoveInvalidateChar(course.CourseName) + @" 第" + course.part + "课时.nbc";
                                   SaveFileDialog dlgSave = new SaveFileDialog
                                   {
                                       InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                                       Filter = "nbc 课程文件|*.nbc",
                                       RestoreDirectory = true,
                                       FileName = shortFileName,
                                   };
                                   var owner = new WindowToWin32Wnd(System.Windows.Application.Current.MainWindow);
                                   if (dlgSave.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                                   {
                                       selectPath = dlgSave.FileName;
                                   }
                               }
                           }
                           else if (p.Result == ButtonResult.No)
                           {
                               // 上报埋点数据
                               var message = DataManager.Instance.GetMessageInfo("teacher_click_lessonplanning_exportcancel");
                               message.AddInfo("courseId", courseID);
                               _bigDataService?.SendMessageAsync(message);
                           }
                       }, "LayoutWindow");
                    }
                    catch(System.Exception ex)
                    {
                        _log.Error(ex,"导出课程线程");
                        _auditingStoreService.SaveErrorAsync(ex, "导出课程线程");
                    }
                  
                });
                getCourseInfoTask.Wait(TimeSpan.FromSeconds(5000));
                if (string.IsNullOrWhiteSpace(selectPath))
                {
                    if (DataManager.Instance.DownloadCourses.ContainsKey(courseID))
                    {
                        downloadInfo = (DataManager.Instance.DownloadCourses[courseID]);
                        downloadInfo.DownloadError = true;
                    }
                }
                Task.Run(async () =>
                {
                    try
                    {
                        if (downloadInfo.DownloadError)
                        {
                            return;
                        }
                        bool hasBook = downloadInfo.HasBook;
                        string savePath = selectPath;
                        string fileName = string.Empty;
                        //下载文件
                        var fileSize = downloadInfo.TotoalSize - downloadInfo.BookSize;
                        var courseInfo = downloadInfo.Course;
                        var downloadTask = _courseFile.DownloadCourseFile(courseInfo);
                        if (fileSize == 0)
                        {
                            fileSize = 1;
                        }

                        int localProgress = 98;
                        if (hasBook)
                        {
                            localProgress = (int)(((float)fileSize / (float)downloadInfo.TotoalSize) * 100);
                            if (localProgress <= 10)
                            {
                                localProgress = 10;
                            }
                        }
                        int bookPackProgress = 10;
                        var leftProgress = 1;
                        int bookDownloadProgress = 100 - localProgress - bookPackProgress - leftProgress;
                        while (!downloadTask.IsCompleted)
                        {
                            float p = ((float)_courseFile.DownloadSize * (float)localProgress) / (float)fileSize;
                            if (p > localProgress)
                            {
                                p = localProgress;
                            }

                            downloadInfo.SetProgress((int)p);
                            await Task.Delay(100);
                        }
                        downloadInfo.SetProgress(localProgress);

                        //开始导出教材
                        var tempFileForlder = Core.TeacherSpaceCoreConst.GetCourseTempFolder(courseID);

                        var renJiaoBookUrl = courseInfo.Course?.Textbook?.url;
                        var reader = PelroMexFactory.CreatReader(renJiaoBookUrl);
                        if (hasBook && reader!=null && reader.Start())
                        {

                            PipeClientHelper client = new PipeClientHelper(reader.PipeName);

                            if (client.Connect(3000))
                            {

                                try
                                {
                                    client.Received += (data) =>
                                    {
                                        var info = BookInfoCommand.ToCommand<DownloadProgressCmd>(data);
                                        if (info != null)
                                        {
                                            if (info.BookID == downloadInfo.BookId)
                                            {
                                                downloadInfo.SetBookDownloadProgress(info.Progress);

                                                if (!info.Success)
                                                {
                                                    downloadInfo.DownloadBookError = true;
                                                    _auditingStoreService.SaveErrorAsync(new Exception("导出教材出错，可能账户没有权限"), "下载教材出错", courseInfo.Course?.Textbook?.url ?? "");
                                                }
                                            }
                                        }


                                        var pack = BookInfoCommand.ToCommand<PackProgressCmd>(data);
                                        if (pack != null)
                                        {
                                            downloadInfo.SetBookPackProgress(pack.Progress);
                                            if (!pack.Success)
                                            {
                                                downloadInfo.DownloadBookError = true;
                                            }
                                        }

                                    };
                                    //发送数据
                                    var exportBookCmd = new ExportBookCmd();
                                    exportBookCmd.BookId = downloadInfo.BookId;
                                    exportBookCmd.SavePath = tempFileForlder;
                                    exportBookCmd.DownloadType = 0;
                                    if (downloadInfo.ChapterId.IsNotNullOrEmpty())
                                    {
                                        exportBookCmd.DownloadType = 1;
                                        exportBookCmd.ChapterId = downloadInfo.ChapterId;
                                    }
                                    client.SendMsg(exportBookCmd.ToMsgDataStr());
                                }
                                catch (System.Exception)
                                {
                                    downloadInfo.DownloadBookError = true;
                                }

                                DateTime timeLastActive = DateTime.Now;
                                int lastActiveProgress = 0;
                                var downloadProgress = downloadInfo.GetProgress();
                                while (!downloadInfo.DownloadBookError && downloadInfo.BookDownloadProgress < 100)
                                {
                                    float curProgress = downloadProgress + (float)downloadInfo.BookDownloadProgress * (float)bookDownloadProgress / 100f;
                                    downloadInfo.SetProgress((int)curProgress);
                                    await Task.Delay(500);
                                    if (downloadInfo.BookPackProgress != 0)//表示开始打包
                                    {
                                        break;
                                    }
                                    if (lastActiveProgress != downloadInfo.BookDownloadProgress)
                                    {
                                        lastActiveProgress = downloadInfo.BookDownloadProgress;
                                        timeLastActive = DateTime.Now;
                                    }
                                    if ((DateTime.Now - timeLastActive).TotalMinutes > 3)
                                    {
                                        downloadInfo.DownloadBookError = true;
                                        _log.Error("5分钟没有下载进度，当出错处理 $" + downloadInfo.ToJson());
                                        _auditingStoreService.SaveErrorAsync(new Exception("5分钟没有下载进度"), "5分钟没有下载进度，当出错处理", downloadInfo.ToJson() ?? "");
                                    }
                                }

                                downloadInfo.SetProgress(localProgress + bookDownloadProgress);
                                timeLastActive = DateTime.Now;
                                lastActiveProgress = 0;

                                var curProgress2 = downloadInfo.GetProgress();
                                var oldPackProgress = 0;
                                while (!downloadInfo.DownloadBookError && downloadInfo.BookPackProgress < 100)
                                {
                                    if (downloadInfo.BookPackProgress < oldPackProgress)
                                    {
                                        _log.Error(string.Format("打包进度倒退了 cur:{0},{1}", downloadInfo.BookPackProgress, oldPackProgress));
                                    }
                                    oldPackProgress = downloadInfo.BookPackProgress;
                                    float p = curProgress2 + (float)downloadInfo.BookPackProgress * (float)bookPackProgress / 100f;
                                    downloadInfo.SetProgress((int)p);
                                    await Task.Delay(500);

                                    if (lastActiveProgress != downloadInfo.BookPackProgress)
                                    {
                                        lastActiveProgress = downloadInfo.BookPackProgress;
                                        timeLastActive = DateTime.Now;
                                    }
                                    if ((DateTime.Now - timeLastActive).TotalMinutes > 3)
                                    {
                                        downloadInfo.DownloadBookError = true;
                                        _log.Error("5分钟没有下载进度，当出错处理 $" + downloadInfo.ToJson());
                                        _auditingStoreService.SaveErrorAsync(new Exception("5分钟没有下载进度"), "5分钟没有下载进度，当出错处理", downloadInfo.ToJson() ?? "");
                                    }
                                }
                                try
                                {
                                    client.Close();
                                }
                                catch (System.Exception)
                                {
                                }

                                if (downloadInfo.DownloadBookError)
                                {
                                    throw new System.Exception("教材没下载成功");
                                }
                                var bookFile = GetDownloadBookFile(tempFileForlder, reader.FileExt);
                                if (string.IsNullOrEmpty(bookFile))
                                {
                                    throw new System.Exception("没找到教材文件 " + downloadInfo.BookName);
                                }
                                courseInfo.Course.Files.Add(bookFile);

                            }

                        }
                        //开始打包压缩
                        fileName = _courseFile.PackCourseFile(courseInfo, savePath);

                        if (!string.IsNullOrEmpty(fileName))
                        {
                            //添加课程导出记录
                            CourseExportRecord record = new CourseExportRecord
                            {
                                courseId = courseID,
                                createTime = DateTime.Now.ToYMDHMS(),
                                createUserId = DataManager.Instance.LoginUser.ID,
                            };
                            record.exportTime = DateTime.Now.ToYMDHMS();
                            record.pcIp = NetHelper.GetLocalIP();
                            record.pcId = NetHelper.GetMacAddress();
                            _courseService.AddExportRecord(record);
                            UpdateValidateDate(courseID, courseInfo.User);
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    DataManager.Instance.DownloadCourses[courseID].SetProgress(100);
                                    Process.Start("Explorer", "/select," + fileName);
                                }
                                catch (System.Exception ex)
                                {
                                    _log.Error(ex, "explorer");
                                    _auditingStoreService.SaveErrorAsync(ex, "explorer");
                                }
                            });

                        }
                        else
                        {
                            throw new System.Exception("没有获取到下载文件");
                        }

                    }
                    catch (System.Exception ex)
                    {
                        //清除本地缓存
                        foreach (var item in downloadInfo.Course.Course.Files)
                        {
                            try
                            {
                                File.Delete(item);
                                _log.Info("清除本地缓存 " + item);
                            }
                            catch (System.Exception)
                            {
                                _log.Error("清除本地缓存出错 " + item);
                            }
                        }

                        DownloadInfo info;
                        if (DataManager.Instance.DownloadCourses.TryGetValue(courseID, out info))
                        {
                            info.SetProgress(-1);
                        }


                        _log.Error(ex, "课程下载任务出错");
                        _auditingStoreService.SaveErrorAsync(ex, "课程下载任务出错");
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            _tipsView = _container.Resolve<TipsView>();
                            _tipsView.ViewModel.Info = ex.Message ?? "";
                            WindowHelper.ShowDialogWithOwner(_tipsView);
                        });

                    }

                });
                if (downloadInfo.DownloadError)
                {
                    downloadInfo.SetProgress(-1);
                }

            }
            catch (System.Exception ex)
            {
                _log.Error(ex, "下载课程");
                _auditingStoreService.SaveErrorAsync(ex, "下载课程",courseID??"");
                DownloadInfo info;
                if (DataManager.Instance.DownloadCourses.TryGetValue(courseID, out info))
                {
                    info.SetProgress(-1);
                }

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    _tipsView = _container.Resolve<TipsView>();
                    _tipsView.ViewModel.Title = "温馨提示";
                    _tipsView.ViewModel.Info = ex.Message ?? "";
                    _tipsView.ViewModel.NoButton = "取消";
                    _tipsView.ViewModel.YesButton = "知道了";
                    _tipsView.ShowDialog();
                });
            }
        }
        /// <summary>
        /// 加载课程信息
        /// </summary>
        /// <param name="courseID"></param>
        /// <returns></returns>
        private ExportCourseViewModel LoadCourseInfo(string courseID)
        {
            var user = DataManager.Instance.LoginUser;
            if (user is null)
            {
                return null;
            }
            DownloadInfo downloadInfo = null;//下载中心
            try
            {
                lock (lockDownloadCourse)
                {
                    if (DataManager.Instance.DownloadCourses.ContainsKey(courseID))
                    {
                        downloadInfo = DataManager.Instance.DownloadCourses[courseID];
                    }
                    else
                    {
                        return null;
                    }
                }
                _log.Info("开始下载课程ID, " + courseID + ", " + user.ID);
                var id = courseID;
                var token = user.Token;
                if (_courseFile != null)
                {
                    var courseInfo = _courseFile.GetCourseInfo(id, token, user.ID, user.HumanName);
                    if (courseInfo.Course == null || courseInfo.User == null)
                    {
                        throw new System.Exception("没有获取到课程信息 " + id + "," + user.HumanName);
                    }
                    downloadInfo.Course = courseInfo;
                    var allRes = new List<WELDEDEX.TeacherSpace.Core.Model.ResourceItem>();
                    foreach (var item in courseInfo.Course.Details)
                    {
                        allRes.AddRange(item.coursewareResourceList);
                        var relateRes = item.relateResourceList.Where(p => p.resourceType != "8" && p.resourceType != "9");
                        allRes.AddRange(relateRes);
                    }
                    _courseFile.UpdateDownloadUrl(allRes);
                    var forbiddenItems = allRes.Where(p => !p.canDownload).Select(p => new CommonItem() { Title = p.resourceName, Type = p.resourceTypeName }).ToList();
                    downloadInfo.TotoalSize = allRes.Where(p => p.canDownload).Select(p => p.fileSize).Sum();
                    var exportViewModel = new ExportCourseViewModel();
                    exportViewModel.CourseTitle = courseInfo.Course.CourseName + " 第" + courseInfo.Course.part + "课时";
                    exportViewModel.HasForbiddenRes = forbiddenItems.Count > 0;
                    exportViewModel.AllForbiddenItems = forbiddenItems;

                    var homeworkInfo = this._courseService.GetHomeWork(courseID, user.ID, 1, 10);
                    if (homeworkInfo != null)
                    {
                        exportViewModel.HasHomework = homeworkInfo.total > 0;
                    }
                    exportViewModel.BookName = courseInfo.Course.bookName;
                    exportViewModel.HasExportTextBook = false;
                    exportViewModel.FileSize = downloadInfo.TotoalSize;
                    var book = _courseService.GetBookInfo()?.FirstOrDefault(p => p.bookId == courseInfo.Course.eBookId);
                    var renJiaoBookUrl = courseInfo.Course?.Textbook?.url;
                    var reader = PelroMexFactory.CreatReader(renJiaoBookUrl);
                    if (book != null && book.CanDownload() && reader != null)
                    {

                        exportViewModel.HasExportTextBook = true;
                        LantevanBookConf lantevanBook = null;
                        bool canExportChapter = reader.CanExportChapter();
                        if (canExportChapter)
                        {
                            lantevanBook = _bookService.GetConfBookCatalogById(courseInfo.Course.catalogId).Result;
                        }

                        var bookUrl = renJiaoBookUrl;
                        Uri uri = new Uri(bookUrl);
                        downloadInfo.BookId = uri.Authority;
                        downloadInfo.BookName = book.subjectName + book.volumeName;
                        var bookErrorMsg = string.Empty;

                        if (reader.Start())
                        {
        
                            PipeClientHelper client = new PipeClientHelper(reader.PipeName);

                            if (client.Connect(5000))
                            {
                                try
                                {
                                    BookInfoCmd receiveBookInfoCmd = null;
                                    client.Received += (data) =>
                                    {
                                        var baseCmd = BookInfoCommand.ToCommand<BookInfoCmd>(data);
                                        if (baseCmd is not null)
                                        {
                                            receiveBookInfoCmd = baseCmd;
                                        }

                                       
                                    };
                                    //发送数据
                                    var bookInfo = new BookInfoCmd();
                                    bookInfo.BookUrl = bookUrl;
                                    bookInfo.ChapterId = lantevanBook?.sourceId;
                                    client.SendMsg(bookInfo.ToMsgDataStr());

                                    int timeOut = 60 * 100;
                                    while (receiveBookInfoCmd == null && timeOut-- > 0)
                                    {
                                        Thread.Sleep(10);
                                    }
                                    if (receiveBookInfoCmd is not null && receiveBookInfoCmd.Success && receiveBookInfoCmd.BookInfoObj != null)
                                    {
                                        exportViewModel.BookSize = receiveBookInfoCmd.BookInfoObj.BookSize;

                                        downloadInfo.HasBook = true;
                                        if (canExportChapter && receiveBookInfoCmd.BookInfoObj.ChapterName.IsNotNullOrEmpty())
                                        {
                                            exportViewModel.CanExportChapter = true;
                                            int chapterSize = 0;
                                            int.TryParse(receiveBookInfoCmd.BookInfoObj.ChapterSize, out chapterSize);
                                            exportViewModel.ChapterSize = chapterSize;
                                            exportViewModel.ChapterId = receiveBookInfoCmd.BookInfoObj.ChapterId;
                                            var bookSizeStr = FileHelper.GetFileSizeStr(receiveBookInfoCmd.BookInfoObj.BookSize);
                                            var chapterSizeStr = FileHelper.GetFileSizeStr(chapterSize);
                                            exportViewModel.TextBookNameInfo = "《" + receiveBookInfoCmd.BookInfoObj.BookName + "》 " + bookSizeStr;
                                            exportViewModel.ChapterNameInfo = "《" + receiveBookInfoCmd.BookInfoObj.ChapterName + "》 " + chapterSizeStr;
                                        }
                                        else
                                        {
                                            _log.Info($"不支持章节的导出 {canExportChapter},book:{downloadInfo.BookId}");
                                        }
                                    }
                                    else
                                    {
                                        var errorTip = receiveBookInfoCmd?.Data;
                                        bookErrorMsg = errorTip;
                                        if (bookErrorMsg.IsNullOrEmpty())
                                        {
                                            bookErrorMsg = "获取教材信息超时";
                                        }
                                    }
                                    client.Close();
                                }
                                catch (System.Exception ex)
                                {
                                    _auditingStoreService.SaveErrorAsync(ex, "获取教材信息出错", bookUrl??"");
                                }
                            }
                            else
                            {
                                bookErrorMsg = "没有获取到教材服务";
                            }
                            //获取教材信息失败，需要用户做选择。
                            if (!downloadInfo.HasBook)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    exportViewModel.HasExportTextBook = false;
                                    _log.Info("获取教材信息出错 " + bookErrorMsg);
                                    _auditingStoreService.SaveErrorAsync(new Exception(), "获取教材信息出错 " + bookErrorMsg, bookUrl??"");
                                    downloadInfo.DownloadError = true;
                                    TipsView tipsView = new TipsView(bookErrorMsg, "");
                                    tipsView.ShowDialog();
                                });
                            }
                        }
                        else
                        {
                            bookErrorMsg = "启动人教插件失败了";
                        }

                    }


                    return exportViewModel;
                }
            }
            catch (System.Exception ex)
            {
                downloadInfo.DownloadError = true;
                _log.Error(ex, "LoadCourseInfo");
                _auditingStoreService.SaveErrorAsync(ex, "加载课程信息",courseID??"");
            }

            return null;
        }

        /// <summary>
        /// @目的是为了更新资源的关闭状态：关闭的时候，需要把状态更新为上传中。
        /// 但是会发生错误情况：1，同一个课件不能打开两次--要禁止，2，最坏的情况就是服务器上的有两个课件，一个资料库系统会以最新的为主。
        /// </summary>
        public void UpdatePPTProc()
        {
            //记录
            List<string> needRemoveKey = new List<string>();
            while (!DataManager.Instance.IsExit)
            {
                Dictionary<IntPtr, string> allPPTHandler = new Dictionary<IntPtr, string>();
                foreach (var courseId in DataManager.Instance.WatcheredCourses.Keys)
                {
                    if (needRemoveKey.Contains(courseId))
                    {
                        continue;
                    }
                    lock (lockWatchPPTItem)
                    {
                        List<WatcherItem> watchItems = new List<WatcherItem>();
                        if (DataManager.Instance.WatcheredCourses.TryGetValue(courseId, out watchItems))
                        {
                            List<WatcherItem> needRemoves = new List<WatcherItem>();
                            allPPTHandler = Win32Helper.FindAllWindow();//在线程中初始化
                            foreach (var file in watchItems)
                            {
                                var hasOpen = true;

                                foreach (var item in file.Windows)
                                {
                                    if (allPPTHandler.Any(p => p.Key == item.Key && p.Value.Contains(file.FileName)))
                                    {
                                        hasOpen = false;
                                        break;
                                    }

                                }
                                if (hasOpen)
                                {
                                    needRemoves.Add(file);
                                }
                            }
                            foreach (var item in needRemoves)
                            {
                                watchItems.Remove(item);
                            }
                            if (watchItems.Count <= 0)//已经没有正在编辑的课件
                            {
                                needRemoveKey.Add(courseId);
                            }
                            Task.Run(() =>
                            {
                                var theCourseId = courseId;
                                foreach (var updateItem in needRemoves)
                                {
                                    _log.Info("课件关闭 "+ theCourseId+", "+updateItem.FileName+", "+updateItem.ResourceId+", "+updateItem.FullName);
                                    
                                    var record = DataManager.Instance.LoadCourseWareRecord(theCourseId);
                                    //更新记录
                                    if (record != null)
                                    {
                                        CourseFileItem item = record.Items.FirstOrDefault(p => p.ResourceId == updateItem.ResourceId);
                                        UploadSync(theCourseId, item, updateItem.FullName);
                                    }
                                }
                                return theCourseId;
                            }).ContinueWith(t =>
                            {
                                if (needRemoveKey.Count > 0 && needRemoveKey.Contains(t.Result))
                                {
                                    List<WatcherItem> watchedItems;
                                    DataManager.Instance.WatcheredCourses.TryRemove(t.Result, out watchedItems);
                                    needRemoveKey.Remove(t.Result);
                                }
                            });
                        }
                    }
                }
                int waitTime = 100 * 1 + 50;
                while (waitTime-- > 0)
                {
                    Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// @目的 课件的弹窗提示监控
        /// </summary>
        public void CheckPPTClose()
        {
            while (!DataManager.Instance.IsExit)
            {
                Dictionary<IntPtr, string> allPPTHandler = new Dictionary<IntPtr, string>();
                var openedCount= OpenedCourseViews.Count;
                if (DataManager.Instance.IsGoClass || openedCount>0)
                {
                    allPPTHandler = Win32Helper.FindAllWindow();//在线程中初始化
                    foreach (var key in allPPTHandler)
                    {
                        var pptWPSTitle = "Microsoft PowerPoint".ToLower();
                        var msgBoxClassName = "32770";
                        var pptWPStitle = "WPS 演示".ToLower();
                        if (!string.IsNullOrWhiteSpace(key.Value))
                        {
                            //不用判断是否在鼠标上,忽略鼠标，监控到了就拉起ppt
                            if (key.Value.ToLower().Contains(pptWPStitle))
                            {
                                StringBuilder name = new StringBuilder(255);
                                Win32Helper.GetClassName(key.Key, name, 255);
                                if (name.ToString().Contains(msgBoxClassName))
                                {
                                    User32.SendMessage(key.Key, 0x112, 0xf020, 0);
                                    User32.SendMessage(key.Key, 0x112, 0xf020, 0);
                                }
                            }
                            else
                            {
                                if (key.Value.ToLower().Contains(pptWPSTitle))
                                {
                                    StringBuilder name = new StringBuilder(255);
                                    Win32Helper.GetClassName(key.Key, name, 255);
                                    if (name.ToString().Contains(msgBoxClassName))
                                    {
                                        var msgBox = User32.GetWindow((IntPtr)User32.GetWindow(key.Key, 5), 2);

                                        User32.SendMessage((IntPtr)msgBox, 0x201, 0, 0);
                                        User32.SendMessage((IntPtr)msgBox, 0x202, 0, 0);
                                    }
                                }
                            }

                        }
                    }
                }
               

                //上课的时候，循环频率升高
                int time = 100 * 1 + 50;
                if (DataManager.Instance.IsGoClass)
                {
                    time = 100 * 0 + 20;
                }
                while (time-- > 0)
                {
                    Thread.Sleep(10);
                }
                
            }
        }

        /// <summary>
        /// 获取下载课程中的教材文件。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetDownloadBookFile(string filePath, string fileExt)
        {
            string file = string.Empty;

            var files = Directory.GetFiles(filePath);
            if (files != null)
            {
                foreach (var f in files)
                {
                    if (Path.GetExtension(f).Contains(fileExt))
                    {
                        file = f;
                        break;
                    }
                }
            }
            return file;
        }

        #endregion

        private void MainMenu_SelectedChanged(SpaceNavItem obj)
        {
            if (obj != null && obj.NavUrl.IsNotNullOrEmpty())
            {
                _webView.Address = AppVersion.GetPageBaseUrl() + "#/" + obj.NavUrl;
            }
        }

        public void ResetBrowser()
        {
            WebView.Browser.Address = quitRequestURL;
        }

        public void ShowMobileCodeProc(bool visible)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (visible)
                {
                    PhoneCodeWindow.PhoneCode = WebSocketHelper.Instance.GetConnectAddress();
                    phoneWnd = new PhoneCodeWindow();
                    phoneWnd.ShowDialogWithMatte();
                }
                else
                {
                    if (phoneWnd != null)
                    {
                        phoneWnd.Close();
                        phoneWnd = null;
                    }
                    else if (teacherBoardBuilder != null)
                    {
                        teacherBoardBuilder?.CloseCodeWnd();
                    }
                    ToastWindow toast = new ToastWindow("手机端连接成功", ToastEnum.ImageEnum.正确);
                    toast.Show();
                }
            });
        }

        public void ShowTeacherBoarderProc(bool visible)
        {
            teacherBoardBuilder?.ShowTeacherBoarder(visible);
        }

        public void StartTeacherBoard()
        {
            var wpsProcess = System.Diagnostics.Process.GetProcessesByName("中教云电子白板");
            if (wpsProcess.Length == 0)
            {
                var ws = WebSocketHelper.Instance.GetConnectAddress();
             
                teacherBoardBuilder = _container.Resolve<TeacherBoardBuilder>();
                teacherBoardBuilder.ShowTeacherBoarder(ws);
                if (teacherBoardBuilder?.ToolWnd?.DataContext is ToolWindowViewModel toolVM)
                {
                    toolVM.CommandChanged += ToolVM_CommandChanged;
                }
            
            }
        }

        private void ToolVM_CommandChanged(EToolSelectedStatus obj)
        {
            if (obj == EToolSelectedStatus.Pen)
            {
                if (_goCourseOnlineView != null)
                {
                    var courseVM = _goCourseOnlineView.DataContext as GoCourseOnlineViewModel;
                    if (courseVM?.IsNavShow()==true)
                    {
                        courseVM?.ActivePPT();
                    }
                }
            }
        }

        public void CloseTeacherBoard()
        {
           
            teacherBoardBuilder?.CloseTeacherBoarder();
            

        }
        /// <summary>
        /// 当用户切换页面有自己的墨迹
        /// </summary>
        /// <param name="id"></param>
        public void BoardDataChangedProc(string id)
        {
            if (teacherBoardBuilder?.BoardWnd != null)
            {
                if (!string.IsNullOrWhiteSpace(PreBoardInkID))
                {
                    if (BoardInkDatas.ContainsKey(PreBoardInkID))
                    {
                        BoardInkDatas[PreBoardInkID].Strokes?.Clear();
                    }
                    else
                    {
                        BoardInkDatas.Add(PreBoardInkID, new BoardInkData());
                    }
                    BoardInkDatas[PreBoardInkID].Strokes =teacherBoardBuilder.BoardWnd.Ink.Strokes.Clone();

                    if (PreBoardInkID != id)
                    {
                        teacherBoardBuilder.BoardWnd.Ink.Strokes.Clear();
                        teacherBoardBuilder.BoardWnd.UndoRedoItems.Clear();
                        teacherBoardBuilder.BoardWnd.CurIndex = -1;
                        if (BoardInkDatas.ContainsKey(id))
                        {
                            teacherBoardBuilder.BoardWnd.Ink.Strokes= BoardInkDatas[id].Strokes.Clone();
                        }
                    }
                }
               
                PreBoardInkID = id;
            }

        }
        private Dictionary<string,BoardInkData> BoardInkDatas=new Dictionary<string, BoardInkData>();
        private string PreBoardInkID = string.Empty;
    } 
}
