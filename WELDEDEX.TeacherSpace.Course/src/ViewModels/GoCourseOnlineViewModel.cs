/*
 * Drives the online teaching window for one course. It loads the course and its resource lists
 * from the course service, builds an embedded browser view for each related resource and a slide
 * item for each courseware resource, and swaps the displayed content whenever the selection
 * changes. Courseware plays either in a local slide viewer, when a test open of a bundled file
 * succeeds, or in a browser page; two floating navigation windows show page info and follow the
 * owner window. Courseware downloads run on a background thread, keep their state in per-course
 * ware records held by DataManager, and reselect the current item when done so its view is
 * rebuilt. LoadedCommand starts everything (event subscriptions, loading, a once-per-second
 * foreground check), and UnloadCommand undoes the subscriptions and kills wpp processes that were
 * not running when the window loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using EVDEVAN.TeacherSpace.Application;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Win32;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.Application.WebSocketData;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;
using WELDEDEX.TeacherSpace.CefSharp.Views;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.Course.Domain;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.CommonUI.Common;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using static WELDEDEX.TeacherSpace.CommonUI.ToastEnum;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Interface;
using WELDEDEX.TeacherSpace.Styles;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class GoCourseOnlineViewModel : BindableBase
    {
        private IContainerExtension _container;
        private IDialogService _dialogService;
        private ILog _log;
        private IEventAggregator _eventor;
        private EVDEVAN.TeacherSpace.Application.ICourseService _courseService;
        private IMediaService _mediaService;
        private IAuditingStoreService _remoteLogService;
        private IBigDataService _bigDataService;
        /// <summary>
        /// Set by CanPlayPPT when the test open gives no result within its polling window; the
        /// startup analytics use it to report "timeout" instead of "normal".
        /// </summary>
        public bool IsPPTTimeOut = false;

        /// <summary>
        /// Download state per courseware resource. LoadCouseInfo and SyncDownloadCourseImp replace
        /// it from DataManager, DownloadResource mutates its items from the download thread, and
        /// LeaveCourseImp saves it back.
        /// </summary>
        public CourseWareRecord WareReords { get; set; } = new CourseWareRecord();
        /// <summary>
        /// Set when the test slide open fails with one specific COM error code; on unload it
        /// triggers DataManager.ClearProcess("wpp") and resets the cached test result.
        /// </summary>
        private bool NeedKillWpp = false;

        /// <summary>
        /// Snapshot of the wpp processes already running when the window loaded;
        /// ExecuteUnloadCommand skips these when it kills wpp processes.
        /// </summary>
        private List<Process> PreOpenPPTProcess = new List<Process>();
        /// <summary>
        /// Only stores the services and builds the helper windows; course data is read later, in
        /// ExecuteLoadedCommand, from CourseInfo, which the caller sets as a property (the data
        /// parameter is not stored here).
        /// </summary>
        public GoCourseOnlineViewModel(IContainerExtension container, IDialogService dialogService, ILog log, IEventAggregator eventor, EVDEVAN.TeacherSpace.Application.ICourseService courseService, OpenCourseData data, IMediaService mediaService, IAuditingStoreService auditingStoreService, IBigDataService bigDataService)
        {
            _container = container;
            _dialogService = dialogService;
            _log = log;
            _eventor = eventor;
            _courseService = courseService;
            _mediaService = mediaService;
            _remoteLogService = auditingStoreService;
            _bigDataService = bigDataService;

            this.IsStepCourse = false;
            this.IsShowLocalPPT = false;
            this.SelPPTItem = new ObservableCollection<PPTCommonItem>();
            this.AllPPTItems = new List<PPTCommonItem>();
            this.PreResItems = new ObservableCollection<CommonItem>();
            this.MidResItems = new ObservableCollection<CommonItem>();
            this.PostResItems = new ObservableCollection<CommonItem>();
            this.AllResItems = new List<CommonItem>();

            // The loading overlay and both navigation windows are resolved once and reused for the
            // window's lifetime; ExecuteUnloadCommand closes the navs and sets them to null.
            DownloadProgress = _container.Resolve<LoadingView>();
            LeftNav = _container.Resolve<NavWindow>();
            RightNav = _container.Resolve<NavWindow>();
            // Both navigation windows share one view model, so page info pushed through LeftNav's
            // DataContext also shows in RightNav, and a page pick in either raises the same
            // SelectedChanged.
            RightNav.DataContext = LeftNav.DataContext;

  
            (LeftNav.DataContext as NavWindowViewModel).SelectedChanged += NavVM_SelectedChanged;
        }

        public OpenCourseData CourseInfo { get; set; }
        public Window Wnd { get; set; }
        public PPTCommonItem LastOpenedPPTItem { get; set; }   //上次打开的ppt的item
        public PPTCommonItem LastSelectedPPTItem { get; set; }  //上次选择的ppt的item
        public CommonItem LastSelectedNotAudio { get; set; }  //上次选中的非音频
        public bool IsLeaveClass { get; set; }   //下课了吗
        public WELDEDEX.TeacherSpace.Core.Model.Course CourseItem { get; set; }

        public event Action<bool, WELDEDEX.TeacherSpace.Core.Model.Course> OpenBookEventHandler;
        public event Action<string> DownloadFinish;
        public string LastOpenBookUrl { get; set; }
        public ResourceDownloadItems NeedDownloadResource { get; set; }
        public ResCommonItem LastPlayedItem { get; set; }  //上次播放的视频或者音频

        public string SyncResourceId { get; set; }  // 同步资源id
        public ERefreshResource RefreshType { get; set; }


        #region 计算数据

        /// <summary>
        /// Tick count taken at the end of SetCourse; LeaveCourseImp sends it as the start time of
        /// the stay-duration analytics message.
        /// </summary>
        public string GoClassOnLineStartTime { get; set; }
        #endregion
        #region property

        private double width;

        public double Width
        {
            get { return width; }
            set
            {
                SetProperty(ref width, value);
            }
        }
        private double height;

        public double Height
        {
            get { return height; }
            set
            {
                SetProperty(ref height, value);
            }
        }

        private bool isStepCourse = true;

        public bool IsStepCourse
        {
            get { return isStepCourse; }
            set
            {
                SetProperty(ref isStepCourse, value);
            }
        }

        private bool isExpand = true;

        /// <summary>
        /// Changing it moves RightNav, because UpdateNavSize reserves 298 px for the expanded panel
        /// and 78 px when collapsed, and raises ExpandChanged for the view.
        /// </summary>
        public bool IsExpand
        {
            get { return isExpand; }
            set
            {
                SetProperty(ref isExpand, value);
                this.UpdateNavSize();
                ExpandChanged?.Invoke(value);

                //为了强制刷新
                System.Windows.Application.Current.Dispatcher.Invoke(() => { });
            }
        }
        public event Action<bool> ExpandChanged;

        private bool isFullScreen;
        /// <summary>
        /// Toggling publishes the full or exit-full request to the web side, swaps the button text
        /// and icon, and re-lays out the window over its owner.
        /// </summary>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                SetProperty(ref isFullScreen, value);
                // The window-size event is published before UpdateWndSize runs, so subscribers see
                // the new mode before the window is resized.
                _eventor.GetEvent<WindowsSizeEvent>().Publish(isFullScreen ? JsRequest.full : JsRequest.exitFull);
                TextFullScreen = isFullScreen ? "取消全屏" : "全屏";
                ImageFullScreen = isFullScreen ? "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand-quit.png" : "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand.png";
                this.UpdateWndSize();
            }
        }


        private string textFullScreen = "全屏";
        public string TextFullScreen
        {
            get { return textFullScreen; }
            set
            {
                SetProperty(ref textFullScreen, value);
            }
        }


        private string imageFullScreen = "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand.png";
        public string ImageFullScreen
        {
            get { return imageFullScreen; }
            set
            {
                SetProperty(ref imageFullScreen, value);
            }
        }

        private string textOpenCourse = "打开教材";
        public string TextOpenCourse
        {
            get { return textOpenCourse; }
            set
            {
                SetProperty(ref textOpenCourse, value);
            }
        }

        private string operTextBookImage = "/WELDEDEX.TeacherSpace.Styles;component/images/Frame.png";
        public string OperTextBookImage
        {
            get { return operTextBookImage; }
            set
            {
                SetProperty(ref operTextBookImage, value);
            }
        }

        private System.Windows.UIElement clipContent;
        public System.Windows.UIElement ClipContent
        {
            get { return clipContent; }
            set
            {
                SetProperty(ref clipContent, value);
            }
        }


        private System.Windows.UIElement clipContentAudio;

        public System.Windows.UIElement ClipContentAudio
        {
            get { return clipContentAudio; }
            set
            {
                SetProperty(ref clipContentAudio, value);
            }
        }

        private bool showAudio = false;

        public bool ShowAudio
        {
            get { return showAudio; }
            set
            {
                SetProperty(ref showAudio, value);
            }
        }


        private bool isShowLocalPPT = false;
        public bool IsShowLocalPPT
        {
            get { return isShowLocalPPT; }
            set
            {
                SetProperty(ref isShowLocalPPT, value);
            }
        }

        /// <summary>
        /// Null means the test slide open has not finished; UpdateContentView then shows the
        /// loading overlay for slide items and returns. ExecuteLoadedCommand sets it once
        /// CanPlayPPT returns.
        /// </summary>
        private bool? canUseLocalPPT = null;
        public bool? CanUseLocalPPT
        {
            get { return canUseLocalPPT; }
            set
            {
                SetProperty(ref canUseLocalPPT, value);
            }
        }


        /// <summary>
        /// SetCourse sets this to true when AllResItems is empty, not when it has items.
        /// </summary>
        private bool hasResource = false;

        public bool HasResource
        {
            get { return hasResource; }
            set
            {
                SetProperty(ref hasResource, value);
            }
        }

        /// <summary>
        /// Holds at most one entry, the courseware shown in the list; SetCourse and an item's
        /// SelItemChangedEvent replace it, and it is also element 0 of AllResItems.
        /// </summary>
        private ObservableCollection<PPTCommonItem> selPPTItem;

        public ObservableCollection<PPTCommonItem> SelPPTItem
        {
            get { return selPPTItem; }
            set
            {
                SetProperty(ref selPPTItem, value);
            }
        }
        /// <summary>
        /// 所有的pptitems
        /// </summary>
        private List<PPTCommonItem> allPPTItems;

        public List<PPTCommonItem> AllPPTItems
        {
            get { return allPPTItems; }
            set
            {
                SetProperty(ref allPPTItems, value);
            }
        }

        private ObservableCollection<CommonItem> preResItems;
        public ObservableCollection<CommonItem> PreResItems
        {
            get { return preResItems; }
            set
            {
                SetProperty(ref preResItems, value);
            }
        }

        private ObservableCollection<CommonItem> midResItems;
        public ObservableCollection<CommonItem> MidResItems
        {
            get { return midResItems; }
            set
            {
                SetProperty(ref midResItems, value);
            }
        }

        private ObservableCollection<CommonItem> postResItems;
        public ObservableCollection<CommonItem> PostResItems
        {
            get { return postResItems; }
            set
            {
                SetProperty(ref postResItems, value);
            }
        }
        //所有的视图
        public List<CommonItem> AllResItems { get; set; }

        private CommonItem selectedItem;

        /// <summary>
        /// Selecting a new audio item while another audio is playing stops the old one first;
        /// non-audio picks are remembered in LastSelectedNotAudio so navigation can return to the
        /// last slide deck while audio plays.
        /// </summary>
        public CommonItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // IsAudio treats null as not audio, so clearing the selection never stops playback
                // here.
                bool isAudio = IsAudio(value);
                //让之前播放的停止播放
                if ((value != LastPlayedItem) && IsAudio(LastPlayedItem) && isAudio)
                {
                    PlayVideoOrAudio(LastPlayedItem, 0);
                }

                if (value != null && !isAudio)
                {
                    LastSelectedNotAudio = value;
                }
                //强制更新属性
                SetProperty(ref selectedItem, null);
                SetProperty(ref selectedItem, value);

                // Runs for null too; UpdateContentView hides the loading overlay and returns early
                // in that case.
                UpdateContentView(value);
            }
        }

        private bool canNavUp;

        public bool CanNavUp
        {
            get { return canNavUp; }
            set
            {
                SetProperty(ref canNavUp, value);
            }
        }

        private bool canNavDown;
        public bool CanNavDown
        {
            get { return canNavDown; }
            set
            {
                SetProperty(ref canNavDown, value);
            }
        }

        private bool isOpenLeaveClassPopup = false;
        public bool IsOpenLeaveClassPopup
        {
            get { return isOpenLeaveClassPopup; }
            set
            {
                SetProperty(ref isOpenLeaveClassPopup, value);
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Tokens kept so ExecuteUnloadCommand can unsubscribe the matching handlers; the animation
        /// and page-change handlers are subscribed without tokens and removed by delegate instead.
        /// </summary>
        SubscriptionToken AudioPlayerToken;
        SubscriptionToken ClickItemToken;
        SubscriptionToken LeaveCourseToken;
        SubscriptionToken SyncCourseToken;
        SubscriptionToken SyncCourseActionToken;
        private DelegateCommand<object> _loadedCommand;

        const String CHILD_CONTENT = "ChildContent";
        const String RESOURCE_ITEM = "ResourceItem";

        public DelegateCommand<object> LoadedCommand =>
            _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));

        /// <summary>
        /// All aggregator subscriptions are made first, before the CourseInfo null check, so unload
        /// can remove them whether or not a course was given.
        /// </summary>
        void ExecuteLoadedCommand(object parameter)
        {
            AudioPlayerToken = _eventor.GetEvent<AudioPlayerEvent>()
              .Subscribe(AudioPlayerEventProc, ThreadOption.UIThread);

            ClickItemToken = _eventor.GetEvent<ClickItemEvent>()
                .Subscribe(ClickItemEventProc, ThreadOption.UIThread);

            LeaveCourseToken = _eventor.GetEvent<LeaveCourseEvent>()
                .Subscribe(LeaveCourse, ThreadOption.UIThread);

            SyncCourseToken = _eventor.GetEvent<SyncCourseEvent>()
                .Subscribe(SynCourse, ThreadOption.UIThread);
            SyncCourseActionToken = _eventor.GetEvent<SyncCourseActionEvent>()
                .Subscribe(SynCourseAction, ThreadOption.UIThread);

            _eventor.GetEvent<PreAniEvent>()
                .Subscribe(PreAniProc);
            _eventor.GetEvent<NextAniEvent>()
                .Subscribe(NextAniProc);

            _eventor.GetEvent<PPTPageChangedEvent>()
                .Subscribe(WebPPTChangedProc);




            this.IsExpand = true;
            #region 获取详情信息

            // Without course data the timer is never started and nothing is loaded, but the
            // subscriptions above stay active.
            if (this.CourseInfo == null) return;

            //预先打开的ppt
            try
            {
                // Records wpp processes that exist before this session so unload does not kill
                // slide windows the user had open; an enumeration failure just leaves the list
                // empty.
                Process[] preOpen = Process.GetProcessesByName("wpp");
                PreOpenPPTProcess.AddRange(preOpen);
            }
            catch (System.Exception)
            {
            }


            // The overlay stays up until SetCourse selects an item, SyncDownloadCourseImp finds
            // nothing to download, or DownloadResourceProc finishes.
            DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载资源,请稍后...";
            DownloadProgress.Show();

            // InitWndInfo subscribes to the owner's location, state and content-size events and
            // sizes this window over the owner's content area.
            InitWndInfo();

            // Closing and activation hooks only exist when the window has an owner; without one
            // the leave-class prompt never intercepts a close.
            if (Wnd.Owner != null)
            {
                Wnd.Owner.Closing += Owner_Closing;
                Wnd.Owner.Activated += Owner_Activated;
                Wnd.Activated += Wnd_Activated;
                Wnd.Deactivated += Wnd_Deactivated;
            }




            // Loading runs off the UI thread because LoadCouseInfo waits on two service calls and
            // CanPlayPPT can block for up to about ten seconds.
            Task.Run(() =>
            {



                try
                {
                    // Throws when either the course or its details come back null, which lands in
                    // the outer catch and hides the loading overlay.
                    var clips = this.LoadCouseInfo(CourseInfo.CourseId);
                    // Queued before the call below that selects the first item; both use the same
                    // dispatcher priority, so the list is built before anything is selected.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            this.SetCourse(clips, CourseInfo.ResourceId);

                        }
                        catch (Exception ex)
                        {
                            _log.Error(ex, "SetCourse");
                            _remoteLogService.SaveErrorAsync(ex, "设置课程", CourseInfo?.ToJson());
                        }
                    }
                    );

                    //优先判断 能否使用本地wps
                    bool canPlayPPT = CanPlayPPT();

                    // CanUseLocalPPT is set before the selection, so the UpdateContentView
                    // triggered by selecting the first item can choose between local and web
                    // slides.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        CanUseLocalPPT = canPlayPPT;
                        // Selects element 0 of AllResItems, which is the default courseware when
                        // one exists (see SetCourse).
                        this.SelectedItem = this.AllResItems.FirstOrDefault();
                    });

                    // Starting the course on the server and sending analytics run in a separate
                    // task so they do not delay the download sync below.
                    Task.Run(() =>
                    {
                        _courseService.StartCourse(CourseInfo.CourseId);
                        if (!canPlayPPT)
                        {
                            _remoteLogService.SaveInfoAsync("无法使用wps放映ppt", $"{CourseInfo?.ToJson()}");
                        }

                        var bigData = DataManager.Instance.GetMessageInfo("teacher_click_attendclass", "ExecuteLoadedCommand", "");
                        bigData.AddInfo("courseId", CourseInfo.CourseId);
                        bigData.AddInfo("resourceId", CourseInfo.ResourceId);
                        bigData.AddInfo("classId", CourseInfo.ClassId);
                        bigData.AddInfo("ppttype", canPlayPPT ? "local" : "web");
                        if (!canPlayPPT)
                        {
                            bigData.AddInfo("ppterror", IsPPTTimeOut ? "timeout" : "normal");
                        }
                        this._bigDataService.SendMessageAsync(bigData);
                    });
                    //下载资源
                    this.SyncDownloadCourseImp(clips, "");

                }
                catch (Exception ex)
                {
                    // Only the overlay is hidden; the window stays open with empty lists.
                    _log.Error(ex, "加载课程信息出问题了");

                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        if (DownloadProgress.IsVisible)
                        {
                            DownloadProgress.Hide();
                        }
                    });
                    return;
                }

            });


            #endregion


            // The foreground check runs once per second on the UI thread until
            // ExecuteUnloadCommand stops it.
            _checkTopWindowTimer = new System.Windows.Threading.DispatcherTimer();
            _checkTopWindowTimer.Interval = TimeSpan.FromSeconds(1);
            _checkTopWindowTimer.Tick += CheckTopWindowTimer_Tick;
            _checkTopWindowTimer.Start();
       }

        #region 活动窗体判断


        System.Windows.Threading.DispatcherTimer _checkTopWindowTimer;
        /// <summary>
        /// Hides the floating navigation when another process takes the foreground, unless that
        /// process is the active slide show. Any failure, such as the foreground process exiting
        /// between the two lookups, is swallowed, and the tick is simply skipped.
        /// </summary>
        private void CheckTopWindowTimer_Tick(object sender, EventArgs e)
        {
            try
            {

                // GetWindowThreadProcessId writes the owning process id into windowProcessID; the
                // return value is only logged.
                IntPtr activeHandle = (IntPtr)User32.GetForegroundWindow();
                int windowProcessID = 0;
                int result = User32.GetWindowThreadProcessId(activeHandle, ref windowProcessID);
                Process activeProcess = System.Diagnostics.Process.GetProcessById(windowProcessID);
                Process appProcess = System.Diagnostics.Process.GetCurrentProcess();
                // Only acts while the nav is visible and the foreground window belongs to another
                // process; focus inside this app never hides the nav here.
                if (activeProcess != null && appProcess.Id != activeProcess.Id && LeftNav != null && LeftNav.IsVisible)
                {
                    string processName = activeProcess.ProcessName;

                    RECT rect = default(RECT);
                    User32.GetWindowRect(activeHandle, ref rect);

                    // A foreground process named wpp or POWERPNT (case-insensitive) is treated as
                    // a slide show window.
                    bool isPPT = String.Compare(processName, "wpp", true) == 0;
                    var isPPT1 = String.Compare(processName, "POWERPNT", true) == 0;
                    var isPPT2 = isPPT || isPPT1;


                    int w = rect.Right - rect.Left;
                    int h = rect.Bottom - rect.Top;

                    // A window counts as large when it is wider than this window minus 300 px or
                    // taller than its height minus 300 px; e.g. with a 1920x1080 window, a
                    // 1700x600 window is large because 1700 > 1620.
                    var far = (int)this.Wnd.ActualWidth - 300;
                    var farH = (int)this.Wnd.ActualHeight - 300;
                    bool isFar = w > far || h > farH;

                    var isRight = (LastOpenedPPTItem?.LocalPPTView?.DataContext as PPTViewModel);
                    // Hides when no local slide view model exists for the last opened courseware,
                    // when a large non-slide window is in front, or when a slide window is in
                    // front but PPTViewModel.IsActivePPT reports false.
                    if (isRight == null || (!isPPT2 && isFar) || (isPPT2 && !isRight.IsActivePPT()))
                    {
                        LeftNav?.Hide();
                        RightNav?.Hide();
                    }

                    _log.Debug($"checkTopWindow needHide " + $",{activeHandle}, {windowProcessID}, {result}," +
                        $"ActiveProcessName:{activeProcess?.ProcessName} IsCurrentProcess:{(windowProcessID == appProcess.Id)}," +
                        $"rect: {rect.ToJson()}");

                }

            }
            catch (Exception)
            {

            }
        }


        private void Owner_Activated(object sender, EventArgs e)
        {
        }
        private void Wnd_Deactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reactivating the window brings the current slide show back in front after a short delay.
        /// </summary>
        private void Wnd_Activated(object sender, EventArgs e)
        {
            ActivePPT();
        }

        /// <summary>
        /// Visibility of LeftNav stands for both navigation windows, since they are shown and
        /// hidden together.
        /// </summary>
        public bool IsNavShow()
        {
            return (this.LeftNav != null && this.LeftNav.IsVisible);
        }

        /// <summary>
        /// Brings the current courseware back into focus 500 ms later on the UI thread. While audio
        /// is selected it uses the last non-audio item if that deck has pages; it shows the nav
        /// when the deck has pages and activates either the local slide show or the browser view.
        /// </summary>
        public void ActivePPT()
        {
            // While the leave-class prompt is open, nothing is activated so the prompt keeps
            // focus.
            if (this.isOpenLeaveClassPopup)
                return;

            // The delay lets a window switch or selection change finish before focus is moved.
            Task.Run(async () =>
           {
               await Task.Delay(500);
               System.Windows.Application.Current.Dispatcher.Invoke(() =>
           {
               PPTCommonItem ppt = (SelectedItem as PPTCommonItem);
               // When the courseware's extra item list is shown, activation is skipped so the list
               // keeps focus.
               if (ppt != null && ppt.ShowMorePPT)
               {
                   return;
               }
               // Selecting audio keeps the previous slide deck in control, e.g. a deck on page 3
               // of 10 followed by an audio clip still gets the nav and activation.
               if (IsAudio(SelectedItem) && CanShowNavPPT(LastSelectedNotAudio))
               {
                   ppt = LastSelectedNotAudio as PPTCommonItem;
               }
               if (ppt != null)
               {
                   if (this.LeftNav != null && !this.LeftNav.IsVisible && CanShowNavPPT(ppt))
                   {
                       LeftNav?.Show();
                       RightNav?.Show();
                   }
                   PPTViewModel isPPT = (ppt?.LocalPPTView?.DataContext as PPTViewModel);
                   // IsLocalPPT is false after a failed local open, so a deck whose local view
                   // exists but failed is handled as a web page.
                   if (isPPT != null && ppt.IsLocalPPT)
                   {
                       isPPT?.ActivePPT();
                   }
                   else
                   {
                       // Web decks are focused through the browser kept in the item's Tags under
                       // CHILD_CONTENT.
                       ppt.Tags.TryGetValue(CHILD_CONTENT, out object content);
                       (content as CefSharpView)?.Browser?.Focus();
                   }
               }
           });
           });
        }
         


        #endregion






        /// <summary>
        /// Closing the owner before leaving class is cancelled and replaced by the leave-class
        /// prompt; LeaveCourseImp sets IsLeaveClass before it closes the owner, so that close goes
        /// through.
        /// </summary>
        void Owner_Closing(object sender, CancelEventArgs e)
        {
            if (!IsLeaveClass)
            {
                ExecuteIsShowLeavePopupCommand(null);
                e.Cancel = true;
            }
        }

        private DelegateCommand<object> _unloadCommand;

        public DelegateCommand<object> UnloadCommand =>
            _unloadCommand ?? (_unloadCommand = new DelegateCommand<object>(ExecuteUnloadCommand));

        /// <summary>
        /// Tears down the session: stops the foreground timer, closes the nav windows, kills the
        /// slide processes started during the session, and removes every aggregator subscription
        /// made in ExecuteLoadedCommand.
        /// </summary>
        void ExecuteUnloadCommand(object parameter)
        {

            // The timer is stopped before the nav windows are closed so a tick cannot touch a
            // closed window; setting them to null also makes UpdateNavSize and IsNavShow no-ops
            // afterwards.
            _checkTopWindowTimer?.Stop();
            this.LeftNav?.Close();
            this.RightNav?.Close();
 

            this.LeftNav = null;
            this.RightNav = null;

            try
            {
                //再干掉我们打开的
                if (NeedKillWpp)
                {
                    // Resetting the static test result makes the next session run the slide open
                    // test again.
                    DataManager.Instance.ClearProcess("wpp");
                    canPlayPPT = null;
                    _remoteLogService.SaveInfoAsync("下课 kill wpp process", "");
                }
                // Any wpp process whose id is not in the load-time snapshot is closed and killed;
                // a failure on one process is ignored and the loop continues.
                Process[] wppList = Process.GetProcessesByName("wpp");
                for (int i = 0; i < wppList.Length; i++)
                {
                    Process process = wppList[i];
                    // Matching by process id means a process that was already running before load
                    // is left alone even if it now shows this course's deck.
                    var isPreOpen = this.PreOpenPPTProcess.Any(p => p.Id == process.Id);
                    if (!isPreOpen)
                    {
                        try
                        {
                            process.CloseMainWindow();
                            process.Kill();
                            _log.Info($"kill wpp process {process.Id},{process.ProcessName}");
                        }
                        catch (Exception)
                        {

                        }

                    }
                }
            }
            catch (Exception)
            {
            }

            _eventor.GetEvent<AudioPlayerEvent>().Unsubscribe(AudioPlayerToken);
            _eventor.GetEvent<ClickItemEvent>().Unsubscribe(ClickItemToken);
            _eventor.GetEvent<LeaveCourseEvent>().Unsubscribe(LeaveCourseToken);
            _eventor.GetEvent<SyncCourseEvent>().Unsubscribe(SyncCourseToken);
            _eventor.GetEvent<SyncCourseActionEvent>().Unsubscribe(SyncCourseActionToken);
            // These three were subscribed without tokens, so they are removed by handler
            // reference.
            _eventor.GetEvent<PreAniEvent>().Unsubscribe(PreAniProc);
            _eventor.GetEvent<NextAniEvent>().Unsubscribe(NextAniProc);
            _eventor.GetEvent<PPTPageChangedEvent>().Unsubscribe(WebPPTChangedProc);
        }

        /// <summary>
        /// Static, so the test open result is shared by all instances and computed once per process
        /// until unload resets it after a forced wpp kill.
        /// </summary>
        private static bool? canPlayPPT = null;
        private DelegateCommand<object> _fullscreenCommand;

        public DelegateCommand<object> FullscreenCommand =>
            _fullscreenCommand ?? (_fullscreenCommand = new DelegateCommand<object>(ExecuteFullscreenCommand));

        /// <summary>
        /// Toggles full screen, which also re-lays out the window through the IsFullScreen setter,
        /// then reports which way it switched.
        /// </summary>
        void ExecuteFullscreenCommand(object parameter)
        {
            this.IsFullScreen = !this.IsFullScreen;

            if (this.IsFullScreen)
            {
                var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_fullscreen", "", "");

                data.AddInfo("coursetype", "onlineclass");
                _bigDataService?.SendMessageAsync(data);
            }
            else
            {
                var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_fullscreenesc", "", "");
                data.AddInfo("coursetype", "onlineclass");
                _bigDataService?.SendMessageAsync(data);
            }
        }

        private DelegateCommand<object> _stateChanged;

        public DelegateCommand<object> StateChangedCommand =>
            _stateChanged ?? (_stateChanged = new DelegateCommand<object>(ExecuteStateChanged));

        void ExecuteStateChanged(object parameter)
        {

        }

        private DelegateCommand<object> _openTextBookCommand;

        public DelegateCommand<object> OpenTextBookCommand =>
            _openTextBookCommand ?? (_openTextBookCommand = new DelegateCommand<object>(ExecuteOpenTextBookCommand));

        /// <summary>
        /// Raises OpenBookEventHandler with false and the loaded course, reports the textbook id,
        /// then restores the button text whether or not opening threw.
        /// </summary>
        void ExecuteOpenTextBookCommand(object parameter)
        {
            try
            {
                TextOpenCourse = "正在打开...";
                this.OpenBookEventHandler?.Invoke(false, this.CourseItem);
                var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_opentextbook", "", "");
                data.AddInfo("coursetype", "onlineclass");
                data.AddInfo("courseId", CourseInfo.CourseId);
                data.AddInfo("bookId", CourseItem.eBookId);
                _bigDataService?.SendMessageAsync(data);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "打开教材功能");
            }
            TextOpenCourse = "打开教材";
        }

        private DelegateCommand<object> _isShowLeavePopupCommand;

        public DelegateCommand<object> IsShowLeavePopupCommand =>
            _isShowLeavePopupCommand ?? (_isShowLeavePopupCommand = new DelegateCommand<object>(ExecuteIsShowLeavePopupCommand));


        /// <summary>
        /// Shows the leave-class prompt; Owner_Closing also calls this with a null parameter.
        /// </summary>
        void ExecuteIsShowLeavePopupCommand(object parameter)
        {
            this.IsOpenLeaveClassPopup = true;
            var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_esc", "", "");
            data.AddInfo("coursetype", "onlineclass");
            data.AddInfo("courseId", CourseInfo.CourseId);
            _bigDataService.SendMessageAsync(data);
        }

        private DelegateCommand<object> _cancelLeaveClass;

        public DelegateCommand<object> CancelLeaveClass =>
            _cancelLeaveClass ?? (_cancelLeaveClass = new DelegateCommand<object>(ExecuteCancelLeaveClass));

        /// <summary>
        /// Closing the prompt returns focus to the current slide deck, which ActivePPT skips while
        /// the prompt is open.
        /// </summary>
        void ExecuteCancelLeaveClass(object parameter)
        {
            this.IsOpenLeaveClassPopup = false;

            ActivePPT();
        }

        private DelegateCommand<object> _leaveClassCommand;

        public DelegateCommand<object> LeaveClassCommand =>
            _leaveClassCommand ?? (_leaveClassCommand = new DelegateCommand<object>(ExecuteLeaveClassCommand));

        /// <summary>
        /// Leaves the class and then publishes an end-class action for this course id.
        /// </summary>
        void ExecuteLeaveClassCommand(object parameter)
        {
            LeaveCourseImp(parameter);
            _eventor.GetEvent<ActionEvent>().Publish(new ActionEndClass() { CourseId = CourseInfo.CourseId });
        }



        /// <summary>
        /// 离开课堂
        /// </summary>
        /// <param name="parameter"></param>
        private void LeaveCourseImp(object parameter)
        {
            // Ending the course on the server runs in the background; the window is closed without
            // waiting for it.
            Task.Run(() =>
            {
                _courseService.EndCourse(CourseInfo.CourseId, CourseInfo.ClassId);
            });

            // Each local slide view model gets its COM add-in reset and is notified with itself as
            // argument, which UpdateContentView also does for a deck it replaces; a failing notify
            // is logged and the loop goes on.
            foreach (var pptItem in this.allPPTItems)
            {
                (pptItem.LocalPPTView?.DataContext as PPTViewModel)?.ResetComAddIn();
                var notify = pptItem.LocalPPTView?.DataContext as INotifyToView;
                if (notify != null)
                {
                    try
                    {
                        notify.Notify(notify);
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex, "LeaveCourseImp");
                    }
                }
            }
            // Order matters: IsLeaveClass must be true before the owner is closed below, or
            // Owner_Closing would cancel the close and show the prompt again.
            DownloadProgress.Hide();
            this.IsLeaveClass = true;
            // Saves the download records so the next session can reuse finished files.
            DataManager.Instance.SaveCourseWareRecord(WareReords);

            // Stops the last played video or audio; PlayVideoOrAudio does nothing when nothing is
            // playing.
            PlayVideoOrAudio(LastPlayedItem, 0);
            // The browser view of each resource, including courseware items, is disposed.
            foreach (var item in this.AllResItems)
            {
                item.Tags.TryGetValue(CHILD_CONTENT, out object content);
                (content as CefSharpView)?.Dispose();
            }
            // With IsGoClass false, later LeaveCourse and sync events return early.
            DataManager.Instance.IsGoClass = false;
            (parameter as Window)?.Close();
            (parameter as Window)?.Owner?.Close();

            var endBigData = DataManager.Instance.GetMessageInfo("teacher_click_teaching_escok", "", "");
            endBigData.AddInfo("coursetype", "onlineclass");
            endBigData.AddInfo("courseId", CourseInfo.CourseId);
            _bigDataService?.SendMessageAsync(endBigData);


            // Stay-duration message: start is the tick string recorded in SetCourse, end is the
            // current tick count.
            var killtime = DataManager.Instance.GetMessageInfo("teacher_stay_teaching", "", "");
            killtime.s_t = GoClassOnLineStartTime;
            killtime.e_t = DateTime.Now.ToTicks().ToString();
            killtime.AddInfo("courseId", CourseInfo.CourseId);
            _bigDataService?.SendMessageAsync(killtime);

        }

        private DelegateCommand _upCommand;

        public DelegateCommand UpCommand =>
            _upCommand ?? (_upCommand = new DelegateCommand(ExecuteUpCommand));

        /// <summary>
        /// Moves to the nearest enabled item before the current one. E.g. items [A enabled, B
        /// disabled, C selected]: CanUp(2) finds A, index becomes 1 and B is skipped; CanUp(1)
        /// finds A, index 0 picks A. With no enabled item before, the same item is reselected.
        /// </summary>
        void ExecuteUpCommand()
        {
            // The field is read, not the property, because the property is cleared on the next
            // line.
            int selectIdx = AllResItems.IndexOf(selectedItem);
            CommonItem tmp = selectedItem;
            // Clearing first makes the reassignment below rebuild the view even when the index
            // does not move.
            SelectedItem = null;
            // The post-decrement checks the current index and then steps back, so the body reads
            // the item one position earlier.
            while (CanUp(selectIdx--))
            {
                var ci = AllResItems[selectIdx];
                if (ci.Enable)
                {
                    tmp = ci;
                    break;
                }
            }
            SelectedItem = tmp;

            // Recomputes the up and down buttons from the new position.
            UpdateState(AllResItems.IndexOf(tmp));


            var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_last", "", "");
            data.AddInfo("coursetype", "onlineclass");

            _bigDataService?.SendMessageAsync(data);

        }

        private DelegateCommand _downCommand;

        public DelegateCommand DownCommand =>
            _downCommand ?? (_downCommand = new DelegateCommand(ExecuteDownCommand));

        /// <summary>
        /// 判断前面一个能否选择
        /// </summary>
        /// <param name="curIndex"></param>
        /// <returns></returns>
        private bool CanUp(int curIndex)
        {
            // True when any enabled item sits at an index below curIndex; for curIndex 0 or -1 the
            // loop does not run and it returns false.
            for (int i = 0; i < curIndex; i++)
            {
                if (AllResItems[i].Enable)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when any enabled item sits after curIndex; with curIndex -1 (nothing selected)
        /// every item is checked.
        /// </summary>
        private bool CanDown(int curIndex)
        {
            for (int i = curIndex + 1; i <= AllResItems.Count - 1; i++)
            {
                if (AllResItems[i].Enable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of ExecuteUpCommand going forward. When the selection is not in the list, IndexOf
        /// gives -1 and the first enabled item is picked.
        /// </summary>
        void ExecuteDownCommand()
        {
            int selectIdx = AllResItems.IndexOf(selectedItem);
            CommonItem tmp = selectedItem;
            SelectedItem = null;
            // The post-increment checks the current index and then steps forward, so the body
            // reads the next item.
            while (CanDown(selectIdx++))
            {

                var ci = AllResItems[selectIdx];
                if (ci.Enable)
                {
                    tmp = ci;
                    break;
                }
            }
            SelectedItem = tmp;

            UpdateState(AllResItems.IndexOf(tmp));


            var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_next", "", "");
            data.AddInfo("coursetype", "onlineclass");
            _bigDataService?.SendMessageAsync(data);
        }

        /// <summary>
        /// Called after each selection with the index of the chosen item.
        /// </summary>
        void UpdateState(int curIndex)
        {
            CanNavUp = CanUp(curIndex);
            CanNavDown = CanDown(curIndex);
        }

        private DelegateCommand<object> _selectedItemChanged;

        public DelegateCommand<object> SelectedItemChangedCommand =>
            _selectedItemChanged ?? (_selectedItemChanged = new DelegateCommand<object>(ExecuteSelectedItemChangedCommand));

        /// <summary>
        /// Sends a resource-open analytics message when the view passes a parameter and something
        /// is selected; the id comes from the field behind SelectedItem.
        /// </summary>
        void ExecuteSelectedItemChangedCommand(object parameter)
        {
            if (parameter != null && SelectedItem != null)
            {
                var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_resourceopen", "", "");
                data.AddInfo("coursetype", "onlineclass");
                data.AddInfo("courseId", CourseInfo.CourseId);
                data.AddInfo("resourceId", selectedItem.ID);
                _bigDataService.SendMessageAsync(data);
            }
        }



        private DelegateCommand<object> _selectedItemPPTChangedCommand;

        public DelegateCommand<object> SelectedItemPPTChangedCommand =>
            _selectedItemPPTChangedCommand ?? (_selectedItemPPTChangedCommand = new DelegateCommand<object>(ExecuteSelectedItemPPTChangedCommand));

        /// <summary>
        /// Same as ExecuteSelectedItemChangedCommand for courseware, using the loaded course's ID
        /// rather than CourseInfo.
        /// </summary>
        void ExecuteSelectedItemPPTChangedCommand(object parameter)
        {
            if (parameter != null && SelectedItem != null)
            {
                var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_coursewareopen", "", "");
                data.AddInfo("coursetype", "onlineclass");
                data.AddInfo("courseId", CourseItem.ID);
                data.AddInfo("coursewareId", SelectedItem.ID);
                _bigDataService.SendMessageAsync(data);
            }
        }

        #endregion

        #region Tool

        /// <summary>
        /// Tracks the owner window so this window stays on its content area, then applies the
        /// initial layout; without an owner it only positions the nav windows.
        /// </summary>
        public void InitWndInfo()
        {

            // Assumes the owner's Content is a FrameworkElement; its SizeChanged keeps this
            // window's size equal to the content.
            if (Wnd?.Owner != null)
            {
                Wnd.Owner.LocationChanged += Owner_LocationChanged;
                Wnd.Owner.StateChanged += Owner_StateChanged;
                (Wnd.Owner.Content as System.Windows.FrameworkElement).SizeChanged += Owner_SizeChanged;
            }
            UpdateWndSize();
        }

        /// <summary>
        /// Minimizing the owner hides both nav windows; restoring re-shows them and reactivates the
        /// deck when the current item, or the deck before an audio item, has pages.
        /// </summary>
        private void Owner_StateChanged(object sender, EventArgs e)
        {
            UpdateWndSize();
            if (Wnd.Owner.WindowState == System.Windows.WindowState.Minimized)
            {
                LeftNav?.Hide();
                RightNav?.Hide();
            }
            else
            {
                //当前或者之前选中的是ppt并且是允许ppt控制的情况
                if ((IsAudio(selectedItem) && CanShowNavPPT(LastSelectedNotAudio)) || CanShowNavPPT(selectedItem))
                {
                    // ShowNavPPT shows the navs immediately; ActivePPT then focuses the deck after
                    // its 500 ms delay.
                    ShowNavPPT();
                    ActivePPT();
                }
            }
        }

        /// <summary>
        /// Follows the owner while it is not minimized, sitting below its 30 px title bar with a 1
        /// px border on the left.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            GoCourseOnlineViewModel th = this;
            if (th.Wnd.Owner != null && th.Wnd.Owner.WindowState != System.Windows.WindowState.Minimized)
            {
                var titleHeight = 30;
                Wnd.Top = Wnd.Owner.Top + titleHeight;
                Wnd.Left = Wnd.Owner.Left + 1;  //1个px的边框宽度
                UpdateNavSize();
            }
        }

        /// <summary>
        /// Matches this window to the owner's content size; position is handled by the location and
        /// state handlers.
        /// </summary>
        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Wnd.Width = e.NewSize.Width;
            Wnd.Height = e.NewSize.Height;
            UpdateNavSize();
        }

        /// <summary>
        /// Lays this window over the owner. Normal windowed mode: owner at (100, 50) sized 1280x800
        /// puts this window at (101, 80) with size 1278x770. Full screen covers the owner's whole
        /// size at (0, 0).
        /// </summary>
        public void UpdateWndSize()
        {
            if (Wnd?.Owner != null)
            {
                double titleHeight = 30;   //courses_header 的高度
                double top = 0;
                double left = 0;
                // Two pixels are taken from the width for the 1 px border on each side, and the
                // title height is taken from the height.
                double width = Wnd.Owner.ActualWidth - 2;
                double height = Wnd.Owner.ActualHeight - titleHeight;
                // In full screen the offsets stay at 0 and the full owner size is used.
                if (!this.isFullScreen)
                {
                    left = 1;
                    // When the owner is maximized only the title offset is applied, at top 30 and
                    // left 1, instead of the owner's position.
                    if (Wnd.Owner.WindowState == System.Windows.WindowState.Maximized)
                    {
                        top = titleHeight;
                    }
                    else
                    {
                        top = Wnd.Owner.Top + titleHeight;
                        left = Wnd.Owner.Left + 1;
                    }
                }
                else
                {
                    width = Wnd.Owner.ActualWidth;
                    height = Wnd.Owner.ActualHeight;
                }
                Wnd.Top = top;
                Wnd.Left = left;
                Wnd.Width = width;
                Wnd.Height = height;
            }

            UpdateNavSize();
        }
        /// <summary>
        /// Pins LeftNav 30 px in from the bottom-left corner of this window and RightNav 30 px from
        /// the bottom-right, further left by the side panel width.
        /// </summary>
        public void UpdateNavSize()
        {
            // After unload the navs are null, so layout calls from late owner events do nothing.
            if (LeftNav == null || Wnd == null)
                return;

            int NAV_MINUS = 30;
            if (LeftNav != null)
            {
                LeftNav.Left = Wnd.Left + NAV_MINUS;
                LeftNav.Top = Wnd.Top + Wnd.ActualHeight - LeftNav.ActualHeight - NAV_MINUS;
            }
            if (RightNav != null)
            {
                // E.g. window at Left 0 and 1920 wide, RightNav 200 wide, panel expanded: Left = 0
                // + 1920 - 200 - 30 - 298 = 1392; collapsed it would be 1612.
                int navExpandWidth = isExpand ? 298 : 78;  //扩展类的宽度
                RightNav.Left = Wnd.Left + Wnd.ActualWidth - RightNav.ActualWidth - NAV_MINUS - navExpandWidth;
                // RightNav's top uses LeftNav's height, so both sit on the same baseline.
                RightNav.Top = Wnd.Top + Wnd.ActualHeight - LeftNav.ActualHeight - NAV_MINUS;
            }
        }


        /// <summary>
        /// Floating page navigation windows; they share one NavWindowViewModel (see the
        /// constructor).
        /// </summary>
        public NavWindow LeftNav;
        public NavWindow RightNav;

        /// <summary>
        /// Loading overlay reused for course loading, slide opening and download progress.
        /// </summary>
        public LoadingView DownloadProgress;

        //显示所有资源
        public void SetCourse(List<CourseDetail> clips, String selWareID)
        {
            // Builds all item lists from the course details. Clip 0 fills the pre list, clip 1 the
            // mid list and clip 2 the post list; courseware from every clip goes into AllPPTItems.
            // Must run on the UI thread because it changes bound collections.
            String selID = String.Empty;

            this.SelPPTItem.Clear();
            AllPPTItems.Clear();

            this.PreResItems.Clear();
            MidResItems.Clear();
            PostResItems.Clear();
            AllResItems.Clear();

            var preList = new List<CommonItem>();
            var midList = new List<CommonItem>();
            var postList = new List<CommonItem>();

            // The course counts as stepped when it has more than one clip.
            this.IsStepCourse = clips.Count > 1;

            for (int i = 0; i < clips.Count; i++)
            {
                var clip = clips[i];

                // Clips beyond the third keep this default, so their resources are logged as an
                // error and added to the pre list.
                var clipList = preList;
                if (i == 0)
                {
                    clipList = preList;
                }
                else if (i == 1)
                {
                    clipList = midList;
                }
                else if (i == 2)
                {
                    clipList = postList;
                }
                else
                {
                    _log.Error("不支持的课堂类型： {0}", clips.ToJson());
                }

                // Each related resource gets a CommonItem backed by its own browser view (see
                // CreateClipViewModel).
                foreach (ResourceItem resource in clip.relateResourceList)
                {
                    CommonItem cvm = CreateClipViewModel(resource);

                    clipList.Add(cvm);
                }

                // Courseware items are collected across every clip and not split by stage.
                foreach (ResourceItem resource in clip.coursewareResourceList)
                {
                    PPTCommonItem pptItem = CreatePPTItem(resource);
                    AllPPTItems.Add(pptItem);
                }

            }

            //赋值ppt的其他数据
            foreach (var pptItem in this.AllPPTItems)
            {
                // Each courseware item lists all other courseware by ID, e.g. with three decks
                // each item holds the other two and HasMoreItems is true; a lone deck gets an
                // empty list.
                pptItem.Items = this.AllPPTItems.Where(p => p.ID != pptItem.ID).ToList();
                pptItem.HasMoreItems = pptItem.Items.Count > 0;
            }


            // The deck matching the requested resource id is shown; if none matches, the first
            // deck is used, and with no courseware none is shown.
            var defaultWare = this.AllPPTItems.FirstOrDefault(p => p.ResourceId == selWareID);
            if (defaultWare == null)
            {
                defaultWare = this.AllPPTItems.FirstOrDefault();
            }
            if (defaultWare != null)
            {
                this.SelPPTItem.Add(defaultWare);
            }

            PreResItems.AddRange(preList);
            MidResItems.AddRange(midList);
            PostResItems.AddRange(postList);

            // Order is the shown deck, then pre, mid and post resources; the up and down commands
            // walk this order. E.g. three decks, two pre and one mid resource give four entries.
            AllResItems.AddRange(this.SelPPTItem);
            AllResItems.AddRange(this.PreResItems);
            AllResItems.AddRange(this.MidResItems);
            AllResItems.AddRange(this.PostResItems);

            // Both buttons start enabled whenever there is more than one item; UpdateState refines
            // them once an item is selected.
            CanNavDown = AllResItems.Count > 1;
            CanNavUp = AllResItems.Count > 1;
            HasResource = (AllResItems.Count <= 0);
            // Start time for the stay-duration message sent when leaving class.
            GoClassOnLineStartTime = DateTime.Now.ToTicks().ToString();
        }

        /// <summary>
        /// 计算应该显示那种内容 需要主动激活 cefsharp，因为在切换item的时候，chromeView的SourceChange方法没有触发
        /// </summary>
        /// <param name="curItem"></param>
        private void UpdateContentView(CommonItem curItem)
        {
            // The overlay is hidden on every selection change, including null; branches below show
            // it again while a deck is still pending.
            if (DownloadProgress.IsVisible)
            {
                DownloadProgress.Hide();
            }
            if (curItem == null) return;


            // Runs synchronously on the UI thread, so callers on other threads wait until the view
            // is switched.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PPTCommonItem curPPTItem = curItem as PPTCommonItem;
                bool isLocalPPTContent = false;
                if (curPPTItem != null)
                {
                    // Any selected courseware becomes the target for page navigation, animation
                    // and slide events, even if it ends up shown as a web page.
                    LastSelectedPPTItem = curPPTItem;

                    // While the test open is still running, the overlay is shown with the deck
                    // title and nothing else is done; ExecuteLoadedCommand reselects the first
                    // item once CanUseLocalPPT is known.
                    if (CanUseLocalPPT == null)
                    {
                        DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载，请稍后...";
                        DownloadProgress.ViewModel.TbLoadingPercent = "";
                        DownloadProgress.ViewModel.TbBookName = curItem.Title;
                        if (!DownloadProgress.IsVisible)
                            DownloadProgress.Show();
                        return;
                    }
                    // A deck without a download record, or when local slides cannot be used, skips
                    // straight to the web view below.
                    CourseFileItem wareRecord = WareReords.Items.FirstOrDefault(p => p.ResourceId == curPPTItem.ResourceId);
                    if (wareRecord != null)
                    {
                        //可以使用本地ppt
                        if (CanUseLocalPPT.Value)
                        {
                            var view = curPPTItem.LocalPPTView;
                            var isPPT = (curPPTItem.LocalPPTView?.DataContext as PPTViewModel);
                            // An existing local view model reports whether its last open
                            // succeeded; a deck not yet opened is assumed to work locally.
                            if (isPPT != null)
                            {
                                curPPTItem.IsLocalPPT = isPPT.IsSuccess;
                            }
                            else
                            {
                                curPPTItem.IsLocalPPT = true;
                            }
                            // Local display needs a finished or already present file and no
                            // earlier local failure for this deck.
                            if ((wareRecord.State == EFileState.local_exist || wareRecord.State == EFileState.download_finish) && curPPTItem.IsLocalPPT)
                            {
                                // A record that says finished but whose file has since vanished
                                // falls through to the web view.
                                if (File.Exists(wareRecord.LocalPath))
                                {
                                    IsShowLocalPPT = true;
                                    isLocalPPTContent = true;
                                    //旧的ppt还原到非执行状态
                                    if (LastOpenedPPTItem != curPPTItem)
                                    {
                                        (LastOpenedPPTItem?.LocalPPTView?.DataContext as INotifyToView)?.Notify((LastOpenedPPTItem?.LocalPPTView?.DataContext as INotifyToView));

                                        // Switching decks creates a fresh PPTView each time; the
                                        // previous deck's view model is notified before it is
                                        // replaced, and reselecting the same deck reuses its view.
                                        curPPTItem.LocalPPTView = _container.Resolve<PPTView>();
                                        var newPPT = (curPPTItem.LocalPPTView?.DataContext as PPTViewModel);
                                        if (newPPT != null)
                                        {
                                            newPPT.FileName = wareRecord.LocalPath;
                                            newPPT.NotifyHandler += PptViewModel_NotifyHandler;
                                            // Removing before adding keeps a single SlideChanged
                                            // subscription on this view model.
                                            newPPT.SlideChanged -= LocalPptViewModel_SlideChanged;
                                            newPPT.SlideChanged += LocalPptViewModel_SlideChanged;
                                        }
                                        LastOpenedPPTItem = curPPTItem;
                                    }
                                    // The local view is handed to its host through OpenPPTEvent
                                    // instead of being bound to ClipContent.
                                    _eventor.GetEvent<OpenPPTEvent>().Publish(curPPTItem.LocalPPTView);


                                }
                            }
                            else if (wareRecord.State != EFileState.cancel && wareRecord.State != EFileState.fail_download && curPPTItem.IsLocalPPT)
                            {
                                // Reached while a download is still running; the overlay waits,
                                // and DownloadResource reselects the item once the file finishes.
                                // A cancelled or failed download falls back to the web page
                                // instead.
                                DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载，请稍后...";
                                DownloadProgress.ViewModel.TbLoadingPercent = "";
                                DownloadProgress.ViewModel.TbBookName = curItem.Title;
                                if (!DownloadProgress.IsVisible)
                                    DownloadProgress.Show();
                                return;
                            }
                        }
                    }
                    // The nav is shown only when the deck's page count is known; local decks learn
                    // it from SlideChanged and web decks from WebPPTChangedProc.
                    if (CanShowNavPPT(LastSelectedPPTItem))
                    {
                        ShowNavPPT();
                        UpdateNavSize();
                        UpdateNavInfo();
                        UpdateNavPageInfo();
                    }
                    else
                    {
                        // Called without null checks, so this path expects the nav windows to
                        // exist, that is, before unload.
                        LeftNav.Hide();
                        RightNav.Hide();
                    }
                    // Focus is moved to the deck after the 500 ms delay inside ActivePPT.
                    ActivePPT();
                }
                // Everything not shown as a local slide show uses the browser view stored under
                // CHILD_CONTENT.
                if (!isLocalPPTContent)
                {
                    curItem.Tags.TryGetValue(CHILD_CONTENT, out object content);
                    var isAudio = IsAudio(curItem);
                    // Audio is shown in its own panel, leaving the current ClipContent in place so
                    // a deck stays visible while the audio plays.
                    if (!isAudio)
                    {
                        IsShowLocalPPT = false;
                        ClipContent = content as System.Windows.UIElement;
                        ClipContent.Visibility = System.Windows.Visibility.Visible;
                        // A non-courseware resource has no pages, so the nav windows are hidden.
                        if (curPPTItem == null)
                        {
                            LeftNav?.Hide();
                            RightNav?.Hide();
                        }
                        // The browser gets focus after 500 ms so keyboard input reaches the page
                        // once it is displayed.
                        Task.Run(async () =>
                        {
                            await Task.Delay(500);
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                (content as CefSharpView)?.Browser?.Focus();
                            });
                        });
                    }
                    else
                    {
                        ClipContentAudio = content as System.Windows.UIElement;
                        ShowAudio = true;
                    }
                }
                else
                {
                    // The local slide show is shown elsewhere, so the browser content is hidden
                    // but kept for later reuse.
                    if (ClipContent != null)
                        ClipContent.Visibility = System.Windows.Visibility.Hidden;
                }

                // Uses the field, which holds the newly assigned item by now; the index drives the
                // up and down buttons.
                int selectIdx = AllResItems.IndexOf(selectedItem);
                UpdateState(selectIdx);
                SendResourceChanged();
            });
        }


        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.Url))
            {
                e.Url.Contains(AppVersion.BaseAddress);
            }
        }

        /// <summary>
        /// Handles the local slide viewer's open result. On failure, the selected deck falls back
        /// to the web view and the failure is logged and reported; on success, the slide names
        /// become nav page titles and the show is activated.
        /// </summary>
        private void PptViewModel_NotifyHandler(object sender, object e)
        {
            var file = e as FileEventArgs;
            if (file != null)
            {
                // If the failed view model belongs to the selected deck, rerunning
                // UpdateContentView reads IsSuccess false, sets IsLocalPPT false and shows the
                // browser page instead.
                if (!file.IsSuccess)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {

                        // Comparing with sender ignores results from decks that are no longer
                        // selected.
                        var vm = (this.SelectedItem as PPTCommonItem)?.LocalPPTView?.DataContext as PPTViewModel;
                        if (vm == sender)
                        {
                            UpdateContentView(SelectedItem);
                        }
                    });
                    _remoteLogService.SaveErrorAsync(new Exception("打开本地ppt失败 " + file.ErrorMsg), "打开本地ppt失败", file.FileName);

                    var data = DataManager.Instance.GetMessageInfo("teacher_click_attendclass", "PptViewModel_NotifyHandler", "");
                    data.AddInfo("courseId", CourseInfo.CourseId);
                    data.AddInfo("resourceId", CourseInfo.ResourceId);
                    data.AddInfo("classId", CourseInfo.ClassId);
                    data.AddInfo("ppttype", "web");
                    data.AddInfo("ppterror", file.ErrorType);
                    // This report goes through a freshly created BigDataService instead of the
                    // injected _bigDataService.
                    var bigData = new BigDataService();
                    bigData?.SendMessageAsync(data);
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        PPTCommonItem curPptItem = this.SelectedItem as PPTCommonItem;
                        var curPPTVm = curPptItem?.LocalPPTView?.DataContext as PPTViewModel;
                        if (curPPTVm != null)
                        {
                            // Slide names become nav titles before the page info is pushed to the
                            // nav windows.
                            curPptItem.PPTTitles = curPPTVm.SlideNames;
                        }
                        this.UpdateNavPageInfo();
                        ShowNavPPT();
                        curPPTVm?.ActivePPT();
                    });
                }
            }
        }

        /// <summary>
        /// 判断当前资源是否是音频
        /// </summary>
        /// <param name="curItem"></param>
        /// <returns></returns>
        private bool IsAudio(CommonItem curItem)
        {
            // An item counts as audio only if its Tags hold a ResourceItem under RESOURCE_ITEM
            // that IsAudioImp accepts; other items and null are not audio.
            if (curItem == null)
                return false;

            var isAudio = false;

            ResourceItem resItem = null;
            if (curItem.Tags.TryGetValue(RESOURCE_ITEM, out object item))
            {
                resItem = item as ResourceItem;
                isAudio = IsAudioImp(resItem);
            }
            return isAudio;
        }

        /// <summary>
        /// Audio means resourceFormat "2" and a unitId that is not in the fixed list below; format
        /// "2" with a listed unit id is not treated as audio.
        /// </summary>
        private bool IsAudioImp(ResourceItem resItem)
        {
            if (resItem != null)
            {
                List<string> AudioPowers = new List<string> { "52a038bd005847aeaf38fd6216ef74fc", "6861993f099b4e9d8dd4fb35b01ec8cb", "9b81a6c335cf45efa05e1e62b36fa382" };
                if (resItem.resourceFormat == "2" && !AudioPowers.Contains(resItem.unitId))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 能否显示左侧导航
        /// </summary>
        /// <returns></returns>
        private bool CanNav()
        {
            bool canNav = false;
            ResourceItem resItem = null;
            if (selectedItem != null && selectedItem.Tags.TryGetValue(RESOURCE_ITEM, out object item))
            {
                resItem = item as ResourceItem;
                if (resItem != null && !string.IsNullOrWhiteSpace(resItem.resourceFormat))
                {
                    if (resItem.resourceFormat == "4" || resItem.resourceFormat == "6")
                    {
                        if (!string.IsNullOrWhiteSpace(resItem.fileName))
                        {
                            canNav = true;
                        }
                    }
                }
            }
            return canNav;
        }

        /// <summary>
        /// 播放视频或者视频 0：停止 1：播放
        /// </summary>
        /// <param name="curItem"></param>
        private void PlayVideoOrAudio(CommonItem curItem, int play)
        {
            // Sends play or stop to a video or audio page. It only acts on items whose resource
            // format is "1" or "2" and whose content is a browser view; any play value other than
            // 1 is treated as stop.
            if (curItem != null)
            {
                curItem.Tags.TryGetValue(RESOURCE_ITEM, out object item);
                var resItem = item as ResourceItem;
                if (resItem != null)
                {
                    if (resItem.resourceFormat == "1" || resItem.resourceFormat == "2")
                    {
                        curItem.Tags.TryGetValue(CHILD_CONTENT, out object content);
                        var chrome = content as CefSharpView;

                        if (chrome != null)
                        {
                            try
                            {
                                // Playing records the item as LastPlayedItem, and stopping clears
                                // it, which is what lets the SelectedItem setter and
                                // LeaveCourseImp stop the right item.
                                if (play == 1)
                                {
                                    LastPlayedItem = curItem as ResCommonItem;
                                    chrome.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_setVideo', { detail: { isPlay: 1 }}))");
                                }
                                else
                                {
                                    chrome.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_setVideo', { detail: { isPlay: 0 }}))");
                                    LastPlayedItem = null;
                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a related resource in a list item with its own browser view: resource type "8"
        /// loads the discussion page, "9" loads the test paper page, and anything else loads the
        /// exam template page with a bound object carrying the resource as JSON.
        /// </summary>
        private CommonItem CreateClipViewModel(ResourceItem clip)
        {
            string defalutImage = "default.png";
            defalutImage = CourseResourceHelper.GetFileImage(clip);

            ResCommonItem item = new ResCommonItem(_eventor)
            {
                ID = clip.resourceId,
                Title = clip.resourceName,
                Type = clip.resourceTypeName,
                Description = clip.resourceName,
                Image = StylesConst.GetImage(defalutImage),
            };
            item.IsAudioPlaying = false;
            var curUser = DataManager.Instance.LoginUser;

            System.Windows.Controls.UserControl userControl = null;
            //讨论题
            if (clip.resourceType == "8")
            {
                // The discussion and test paper pages get resource, course and class ids as
                // hash-route query parameters, and the test paper page also gets the item id and
                // resource name.
                var classId = CourseInfo.ClassId;
                var strUrl = $"{AppVersion.GetPageBaseUrl()}#/teaching/solo/discussion?resourceId={clip.resourceId}&courseId={clip.CourseID}&classId={classId}";
                var chromeView = _container.Resolve<CefSharpView>();
                // StopCheck is false for these two page kinds and true for the template-based
                // views below.
                chromeView.StopCheck = false;
                chromeView.Address = strUrl;
                userControl = chromeView;
                chromeView.Browser.FrameLoadEnd += Browser_FrameLoadEnd;
            }
            else if (clip.resourceType == "9") // 试卷
            {
                var classId = CourseInfo.ClassId;

                // The resource name is URI-escaped, and a null name becomes an empty value.
                var strUrl = $"{AppVersion.GetPageBaseUrl()}#/teaching/solo/test-paper?resourceId={clip.resourceId}&courseId={clip.CourseID}&classId={classId}&id={clip.ID}&resourceName={Uri.EscapeDataString(clip.resourceName ?? string.Empty)}";

                var chromeView = _container.Resolve<CefSharpView>();
                chromeView.StopCheck = false;
                chromeView.Address = strUrl;
                userControl = chromeView;
                chromeView.Browser.FrameLoadEnd += Browser_FrameLoadEnd;
            }
            else //其他资源
            {
                // The bound object gives the page the base address, the login token and the
                // aggregator, and ExamData passes the whole resource as JSON.
                var webBoundObject = new WebPageBoundObject(AppVersion.BaseAddress, DataManager.Instance.LoginUser.Token, this._eventor);
                webBoundObject.ExamData = clip.ToJson();

                var chromeView = _container.Resolve<CefSharpView>();
                chromeView.StopCheck = true;
                chromeView.RegisterObj(webBoundObject);
                // The template page is allowed to read local files through file URLs.
                chromeView.Browser.BrowserSettings.FileAccessFromFileUrls = CefState.Enabled;
                chromeView.Browser.BrowserSettings.UniversalAccessFromFileUrls = CefState.Enabled;
                var vm = chromeView.DataContext as CefSharpViewModel;
                var defalutValue = TeacherSpaceCoreConst.GetExamTempPage();
                if (vm != null)
                {
                    vm.Address = defalutValue;
                }

                userControl = chromeView;
                chromeView.Browser.FrameLoadEnd += Browser_FrameLoadEnd;

            }

            // Content and source resource are stored under fixed keys that the rest of the class
            // reads back with TryGetValue.
            item.Tags.Add(CHILD_CONTENT, userControl);
            item.Tags.Add(RESOURCE_ITEM, clip);
            return item;

        }

        private void Browser_IsBrowserInitializedChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var chrome = sender as ExtChromiumBrowser;
            if (chrome != null && chrome.IsBrowserInitialized)
            {
                chrome.GetBrowserHost().WindowlessFrameRate = 60;
            }
        }

        /// <summary>
        /// Builds a courseware item with a download-state image and a browser view used when the
        /// deck cannot be shown locally. Choosing another deck from its list makes that deck the
        /// single shown courseware.
        /// </summary>
        private PPTCommonItem CreatePPTItem(ResourceItem clip)
        {
            // State comes from the current WareReords, so SetCourse must run after LoadCouseInfo
            // has loaded them.
            string defalutImage = this.GetDownloadImage(clip.resourceId);

            PPTCommonItem item = new PPTCommonItem()
            {
                ID = clip.resourceId,
                ResourceId = clip.resourceId,
                Title = clip.resourceName,
                Type = clip.resourceTypeName,
                Description = clip.resourceName,
                Image = StylesConst.GetImage("ppt.png"),
            };

            // Images whose path contains "downloading" go to the in-progress slot, others to the
            // final-state slot; DownloadResource applies the same split later.
            if (defalutImage.Contains("downloading"))
            {
                item.DownLoadingStateImage = defalutImage;
            }
            else
            {
                item.StateImage = defalutImage;
            }

            // Same template page and bound object setup as for general resources, without the file
            // URL access settings.
            var webBoundObject = new WebPageBoundObject(AppVersion.BaseAddress, DataManager.Instance.LoginUser.Token, this._eventor);
            webBoundObject.ExamData = clip.ToJson();

            var chromeView = _container.Resolve<CefSharpView>();
            chromeView.StopCheck = true;
            chromeView.RegisterObj(webBoundObject);
            var vm = chromeView.DataContext as CefSharpViewModel;
            var defalutValue = TeacherSpaceCoreConst.GetExamTempPage();
            if (vm != null)
            {
                vm.Address = defalutValue;
            }
            item.Tags.Add(CHILD_CONTENT, chromeView);
            item.Tags.Add(RESOURCE_ITEM, clip);


            // Swapping decks replaces element 0 of AllResItems and the single entry of SelPPTItem,
            // keeping the two in step, and then selects the new deck.
            item.SelItemChangedEvent += (PPTCommonItem p) =>
            {

                // Removes the currently shown deck from the navigation order before inserting the
                // chosen one at the front.
                this.AllResItems.Remove(this.SelPPTItem.FirstOrDefault());
                this.AllResItems.Insert(0, p);

                this.SelPPTItem.Clear();
                this.SelPPTItem.Add(p);

                this.SelectedItem = p;
            };

            return item;
        }

        #region 处理播放

        /// <summary>
        /// 下载流程
        /// </summary>
        public void DownloadResourceProc()
        {
            // Runs on its own background thread started by SyncDownloadCourseImp. Downloads run
            // one after another: first the deck matching CourseInfo.ResourceId, then the rest of
            // NeedDownloadResource.
            try
            {
                this._eventor.GetEvent<RefreshResourceStateEvent>().Publish(this.CourseInfo.CourseId);
            }
            catch (Exception ex)
            {
                this._log.Error(ex, "通知网页刷新状态失败");
            }

            // Matches the resource the class was opened with; it may not be among the downloads.
            ResourceDownloadInfo selectedResourceInfo =
                    (from p in NeedDownloadResource
                     where p.resourceId == CourseInfo.ResourceId
                     select p).FirstOrDefault();


            //先下载当前选中的ppt
            if (selectedResourceInfo != null)
            {
                this.DownloadResource(selectedResourceInfo);
            }
            // Reference comparison skips the deck already downloaded above.
            foreach (ResourceDownloadInfo item in NeedDownloadResource)
            {
                if (item != selectedResourceInfo)
                {
                    this.DownloadResource(item);
                }
            }

            // Hidden only after every download in the list has returned.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                DownloadProgress.Hide();
            });


        }



        #endregion

        #endregion

        public static object lockDownloadObj = new object();

        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="item"></param>
        public void DownloadResource(ResourceDownloadInfo item)
        {
            // Downloads one courseware file into the course folder, updates its record and list
            // image, refreshes the view if it is selected, and then reports the result as a toast
            // or retry dialog depending on RefreshType. Runs on a background thread.
            if (item == null)
                return;

            // Without a record, or when the record was cancelled because no usable download
            // address exists, the resource is only removed from the watched-downloads dictionary.
            var localRecord = this.WareReords.Items.FirstOrDefault(p => p.ResourceId == item.resourceId);
            if (localRecord == null || localRecord.State == EFileState.cancel)
            {
                // Each exit path removes the resource from WatcheredDownloadResource so a later
                // sync can queue it again.
                DataManager.Instance.WatcheredDownloadResource.TryRemove(item.resourceId, out object obj);
                return;
            }

            try
            {
                //下载文件
                String fileUrl = item.downloadUrl;
                // When commonFileDownloadFlag is set, the url is relative and gets the app base
                // address in front.
                if (item.commonFileDownloadFlag)
                {
                    fileUrl = AppVersion.BaseAddress + item.downloadUrl;
                }
                // Files go under a per-course folder inside the local course data folder, which
                // CombineFolderAndCreate creates as needed.
                String savedFolder = TeacherSpaceCoreConst.CombineFolderAndCreate(TeacherSpaceCoreConst.GetLocalCourseDataFolder(), CourseInfo.CourseId); //资源文件夹 
                // The extension comes from the record's file name, and .pptx is used when that has
                // none.
                var ext = Path.GetExtension(localRecord.FileName);
                if (string.IsNullOrWhiteSpace(ext))
                {
                    ext = ".pptx";
                }
                // Progress arrives as a double, so the marker values are compared with a tolerance
                // instead of ==.
                double epsilon = 0.0001;
                string localFile = Path.Combine(savedFolder, FileHelper.RemoveInvalidateChar(item.resourceName) + ext);  //本地路径
                // GetRecommentFileName adjusts the path when a file with that name already exists,
                // so the download does not overwrite it.
                localFile = FileHelper.GetRecommentFileName(localFile);

                // The callback receives p = -1 on failure, +1 on completion, +2 as a separate
                // waiting state, and otherwise a fraction used as percent progress.
                EVDEVAN.TeacherSpace.Application.RequestService.DownloadFileFromUrlWithProgress(fileUrl, localFile, localRecord.FileSize,
                   (totalSize, p) =>
                   {
                       // A failure marks the record so UpdateContentView falls back to the web
                       // page and a later sync retries it.
                       if (Math.Abs(p - (-1)) < epsilon) //下载失败
                       {
                           localRecord.State = EFileState.fail_download;
                       }
                       else if (Math.Abs(p - (+1)) < epsilon)
                       {
                           localRecord.State = EFileState.download_finish;
                           localRecord.LocalPath = localFile;

                           // Progress is shown only for the selected deck or during a sync
                           // request, so background downloads of other decks do not cover the
                           // screen.
                           if ((this.selectedItem != null && this.selectedItem.ID == localRecord.ResourceId) || !this.SyncResourceId.IsNullOrEmpty())
                           {
                               System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                               {
                                   DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载...";
                                   DownloadProgress.ViewModel.TbLoadingPercent = $"{p:P0}";
                                   DownloadProgress.ViewModel.TbBookName = "《" + item.resourceName + "》";
                               });
                           }

                       }
                       else if (Math.Abs(p - (+2)) < epsilon)
                       {
                           // The +2 state shows the waiting text without changing the percent.
                           if ((this.selectedItem != null && this.selectedItem.ID == localRecord.ResourceId) || !this.SyncResourceId.IsNullOrEmpty())
                           {
                               System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                               {
                                   DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载，请稍后...";
                                   DownloadProgress.ViewModel.TbBookName = "《" + item.resourceName + "》";
                               });
                           }
                       }
                       else//下载进度
                       {
                           // P0 formatting shows the fraction as a whole percent, e.g. 0.37
                           // becomes "37%".
                           if ((this.selectedItem != null && this.selectedItem.ID == localRecord.ResourceId) || !this.SyncResourceId.IsNullOrEmpty())
                           {
                               System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                               {
                                   DownloadProgress.ViewModel.TbOpeningOrLoading = "正在加载...";
                                   DownloadProgress.ViewModel.TbLoadingPercent = $"{p:P0}";
                                   DownloadProgress.ViewModel.TbBookName = "《" + item.resourceName + "》";
                               });
                           }

                       }
                   });

                // Reached with download_finish only if the callback has set that state by the time
                // the call returns.
                if (localRecord.State == EFileState.download_finish)
                {
                    FileInfo reloadFile = new FileInfo(localRecord.LocalPath);
                    // An empty file is treated as a failed download.
                    if (reloadFile.Length <= 0)
                    {
                        localRecord.State = EFileState.fail_download;
                    }
                    else
                    {
                        // Hash and write time are stored so the record describes the file on disk.
                        localRecord.FileHash = MD5Helper.GetFileMd5(localRecord.LocalPath);
                        localRecord.LastUpdateTime = reloadFile.LastWriteTime;
                    }
                    localRecord.FileName = Path.GetFileName(localFile);
                    // DownloadFinish is raised on the UI thread with the resource id.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.DownloadFinish?.Invoke(item.resourceId);
                    });


                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from hashing or file access, marks the download
                // failed.
                localRecord.State = EFileState.fail_download;
                _log.Error(ex, "下载文件失败");
            }
            //通知
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Refreshes the deck's state image; a final state also clears the in-progress
                // image.
                var pptItem = this.AllPPTItems.FirstOrDefault(p => p.ResourceId == localRecord.ResourceId);
                if (pptItem != null)
                {
                    var stateImage = this.GetDownloadImage(localRecord.ResourceId);
                    if (stateImage.Contains("downloading"))
                    {
                        pptItem.DownLoadingStateImage = stateImage;
                    }
                    else
                    {
                        pptItem.StateImage = stateImage;
                        if (pptItem.DownLoadingStateImage != null)
                        {
                            pptItem.DownLoadingStateImage = null;
                        }
                    }
                }

                //当前选中项刷新
                if (this.selectedItem == pptItem && !this.IsLeaveClass)
                {
                    // Reassigning through null forces UpdateContentView to run again, which swaps
                    // the loading overlay for the downloaded local slide show; after leaving class
                    // nothing is reselected.
                    this.SelectedItem = null;
                    this.SelectedItem = pptItem;
                }
            });
            try
            {
                // Tells the web side to refresh its resource states after each file.
                this._eventor.GetEvent<RefreshResourceStateEvent>().Publish(this.CourseInfo.CourseId);
            }
            catch (Exception ex)
            {
                this._log.Error(ex, "通知网页刷新状态失败");
            }

            DataManager.Instance.WatcheredDownloadResource.TryRemove(item.resourceId, out object value);

            // Sync requests always end with a toast; edit requests show a retry dialog only on
            // failure and only when a specific resource was requested.
            if (RefreshType == ERefreshResource.Sync)
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var tip = "同步成功!";
                    ImageEnum imgEnum = ImageEnum.Success;
                    // Failed syncs are also recorded remotely with the download info.
                    if (localRecord.State == EFileState.fail_download)
                    {
                        tip = "同步失败，请稍后重试";
                        imgEnum = ImageEnum.Error;
                        this._remoteLogService.SaveErrorAsync(new Exception("下载课件失败"), "下载课件失败", item?.ToJson() ?? "");
                    }
                    var tw = new ToastWindow(tip, imgEnum);
                    tw.Show();
                });

            }
            else if (RefreshType == ERefreshResource.Edit && !this.SyncResourceId.IsNullOrEmpty())
            {

                if (localRecord.State == EFileState.fail_download)
                {
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {

                        ErrorView view = _container.Resolve<ErrorView>();
                        view.ViewModel.TbFileTip = "加载失败，请重试！";
                        view.ViewModel.TbBookName = $"《{item?.resourceName}》";
                        var tip = view.ShowDialog();

                        // Confirming the dialog puts the resource back in the watched dictionary
                        // and retries this method on a new background task.
                        if (tip.GetValueOrDefault())
                        {
                            this._remoteLogService.SaveErrorAsync(new Exception("下载课件失败"), "下载课件失败", item?.ToJson() ?? "");
                            this._log.Info($"重新下载资源 {item.ToJson()}");
                            DataManager.Instance.WatcheredDownloadResource.TryAdd(item.resourceId, item);
                            Task.Run(() => this.DownloadResource(item));
                        }

                    });
                }

            }


        }

        /// <summary>
        /// 判断哪些资源是需要下载的
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="resourceId"></param>
        public List<CourseDetail> SyncDownloadCourse(String courseId, String resourceId)
        {
            // A requested resource id is kept in SyncResourceId, which makes DownloadResource show
            // progress and the retry dialog for it.
            if (!resourceId.IsNullOrEmpty())
            {
                this.SyncResourceId = resourceId;
            }

            // If that resource is already being downloaded, an empty list is returned and no
            // reload happens.
            if (!String.IsNullOrWhiteSpace(resourceId) && DataManager.Instance.WatcheredDownloadResource.ContainsKey(resourceId))
            {
                return new List<CourseDetail>();
            }

            // Reloads the course from the service, then runs the same sync used at window load,
            // limited to the requested resource.
            var retValue = this.LoadCouseInfo(courseId);
            this.SyncDownloadCourseImp(retValue, resourceId);
            return retValue;
        }


        /// <summary>
        /// Fetches the course and its details in parallel and blocks until both return, then
        /// reloads the download records. Throws when either result is null, so callers must be
        /// ready for an exception.
        /// </summary>
        public List<CourseDetail> LoadCouseInfo(String courseId)
        {

            // Both requests read CourseInfo.CourseId.
            var courseWork = Task.Run(() =>
            {
                CourseItem = _courseService.GetCourseById(CourseInfo.CourseId);
            });

            List<CourseDetail> retValue=null;
            var work1 = Task.Run(() =>
            {
                retValue= _courseService.GetCourseDetailById(CourseInfo.CourseId);
            });

            // Blocks the calling thread; the callers shown run this off the UI thread.
            Task.WaitAll(courseWork,work1);



            if (this.CourseItem == null || retValue == null)
            {
                throw new Exception("网络连接失败，请确认网络环境后重试");
            }

            // Records are reloaded from DataManager each time, replacing the instance held so far.
            this.WareReords = DataManager.Instance.LoadCourseWareRecord(CourseInfo.CourseId);



            // The owner title is set asynchronously, since this method may run off the UI thread.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (Wnd?.Owner != null)
                {
                    Wnd.Owner.Title = CourseItem?.CourseName;
                }

        });
            return retValue;
        }

        /// <summary>
        /// Reconciles local courseware files with the course, then starts background downloads for
        /// missing or failed files. With a resource id only that resource is considered; otherwise
        /// the slide open test decides whether anything is downloaded.
        /// </summary>
        public void SyncDownloadCourseImp(List<CourseDetail> courseDetails, String resourceId)
        {
            // Works on freshly loaded records, so state changed in memory since the last save is
            // replaced.
            this.WareReords = DataManager.Instance.LoadCourseWareRecord(CourseInfo.CourseId);

            List<CourseDetail> clips = courseDetails;
            List<ResourceItem> resourceItemList = new List<ResourceItem>();
            foreach (CourseDetail clip in clips)
            {
                foreach (ResourceItem resource in clip.coursewareResourceList)
                {
                    // Image courseware is skipped, and only formats "4" and "6" are kept, along
                    // with resources whose format is null.
                    if (resource.mediaType != null && resource.mediaType.Contains("image"))
                        continue;

                    if (resource.resourceFormat != null && resource.resourceFormat != "4" && resource.resourceFormat != "6" )
                        continue;

                    resourceItemList.Add(resource);
                }
            }

            bool needDown = false;
            // A specific request always downloads; otherwise downloads happen only if local slide
            // display works, since the files are only opened locally.
            bool canDown = !String.IsNullOrWhiteSpace(resourceId);

            // CanPlayPPT may block for up to about ten seconds on its first call.
            if (!canDown)
                canDown = CanPlayPPT(); //本地测试是否能打开ppt 能打开ppt  默认为可以下载资源

            if (canDown)
            {
                //先整理资源
                List<CourseFileItem> needRemove = new List<CourseFileItem>();
                // Records whose resource no longer belongs to the course are removed together with
                // their files; a delete that throws is ignored.
                foreach (var localItem in this.WareReords.Items)
                {
                    var isLocalIn = resourceItemList.FirstOrDefault(p => p.resourceId == localItem.ResourceId);
                    if (isLocalIn == null)
                    {
                        needRemove.Add(localItem);
                    }
                }
                foreach (var remove in needRemove)
                {
                    this.WareReords.Items.Remove(remove);
                    this._log.Info($"remove the not exist resource file {remove.ToJson()}");
                    try
                    {
                        File.Delete(remove.LocalPath);
                    }
                    catch (Exception)
                    {

                    }
                }
                //删除
                List<ResourceItem> needDownList = new List<ResourceItem>();
                // Builds the download list and renames local files whose resource was renamed.
                foreach (ResourceItem item in resourceItemList)
                {
                    // With a resource id, every other resource is skipped.
                    if (!String.IsNullOrEmpty(resourceId) && item.resourceId != resourceId) continue;
                    CourseFileItem wareRecord =
                        (from p in WareReords.Items
                         where p.ResourceId == item.resourceId
                         select p).FirstOrDefault();

                    // Downloads are needed when there is no record, the last attempt failed, or
                    // the file is gone and the record is not cancelled.
                    if (wareRecord == null || wareRecord.State == EFileState.fail_download || (!File.Exists(wareRecord.LocalPath) && wareRecord.State != EFileState.cancel))
                    {
                        bool isAdd = true;
                        if (wareRecord != null)
                        {
                            // TryAdd fails when the resource is already being downloaded, so the
                            // same file is never queued twice.
                            isAdd = DataManager.Instance.WatcheredDownloadResource.TryAdd(wareRecord.ResourceId, wareRecord);
                        }
                        if (isAdd)
                        {
                            needDownList.Add(item);

                            if (wareRecord == null)
                            {
                                wareRecord = new CourseFileItem();
                                wareRecord.FileId = item.fileId;
                                wareRecord.ResourceId = item.resourceId;
                                wareRecord.FileName = item.fileName;
                                wareRecord.ResourceName = item.resourceName;
                                WareReords.Items.Add(wareRecord);
                                // New records are created, added to WareReords and then registered
                                // as watched.
                                isAdd = DataManager.Instance.WatcheredDownloadResource.TryAdd(wareRecord.ResourceId, wareRecord);
                            }
                            wareRecord.FileHash = "";
                            wareRecord.LastUpdateTime = DateTime.Now;
                            // The record is reset to a started state with no path, so
                            // UpdateContentView shows the loading overlay until DownloadResource
                            // finishes.
                            wareRecord.State = EFileState.start_dowload;
                            wareRecord.LocalPath = string.Empty;
                        }
                    }
                    else
                    {
                        try
                        {
                            // A renamed resource moves its local file to the new name, with a
                            // suggested alternative name if the target exists; failures are only
                            // logged.
                            if (wareRecord.ResourceName != item.resourceName)
                            {
                                var newName = FileHelper.RemoveInvalidateChar(item.resourceName);
                                var newFile = Path.Combine(Path.GetDirectoryName(wareRecord.LocalPath), newName + Path.GetExtension(wareRecord.LocalPath));
                                if (File.Exists(newFile))
                                {
                                    newFile = FileHelper.GetRecommentFileName(newFile);
                                }
                                File.Move(wareRecord.LocalPath, newFile);
                                wareRecord.LocalPath = newFile;
                                wareRecord.FileName = Path.GetFileName(newFile);
                                this._log.Info($"重新命名 {item.resourceName}, old {wareRecord.ResourceName}");
                                wareRecord.ResourceName = item.resourceName;
                            }

                        }
                        catch (Exception ex)
                        {
                            this._log.Error(ex, "重新命名失败");
                        }
                    }

                }

                if (needDownList.Count > 0)
                {
                    var tmp = needDownList.Select(p => p.resourceId).ToList();
                    // One request asks for download addresses for all queued ids.
                    this.NeedDownloadResource = _courseService.GetResourceDownloadAddress(tmp);

                    //清除黑名单
                    if (this.NeedDownloadResource != null)
                    {
                        // Ids missing from the reply are no longer watched; records with no reply,
                        // or with neither download flag set, are cancelled so DownloadResource
                        // skips them; otherwise the expected size is stored.
                        foreach (var needDownResID in tmp)
                        {
                            var down = this.NeedDownloadResource.FirstOrDefault(p => p.resourceId == needDownResID);
                            if (down == null)
                            {
                                DataManager.Instance.WatcheredDownloadResource.TryRemove(needDownResID, out object obj);
                            }

                            var localRecord = this.WareReords.Items.FirstOrDefault(p => p.ResourceId == needDownResID);
                            if (localRecord != null)
                            {
                                if (down == null || (!down.commonFileDownloadFlag && !down.thirdDownloadFlag))
                                {
                                    localRecord.State = EFileState.cancel;
                                }
                                else
                                {
                                    localRecord.FileSize = down.fileSize;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no reply at all, every queued id is released so a later sync can
                        // retry.
                        foreach (var needDownResID in tmp)
                        {
                            DataManager.Instance.WatcheredDownloadResource.TryRemove(needDownResID, out object obj);
                        }
                    }

                    // A non-null reply starts the download thread even if every record was just
                    // cancelled; DownloadResourceProc then skips those and hides the overlay.
                    needDown = this.NeedDownloadResource != null;
                    // 下载资源 
                    if (needDown)
                    {
                        // A background thread does not keep the process alive when the app exits.
                        new System.Threading.Thread(this.DownloadResourceProc)
                        {
                            IsBackground = true
                        }.Start();
                    }
                }
            }
            // With nothing to download, the loading overlay is hidden here instead of by
            // DownloadResourceProc.
            if (!needDown)
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    this._log.Info("not need download proc");
                    DownloadProgress.Hide();
                });

            }

        }



        /// <summary>
        /// Handles play-state messages from audio pages: 2 closes the audio panel if it shows this
        /// item, 1 marks it playing and remembers it, and 0 marks it stopped. Messages for unknown
        /// or non-audio ids are ignored.
        /// </summary>
        public void AudioPlayerEventProc(AudioPlayerData data)
        {

            if (data == null) return;

            var resourceItem = this.AllResItems.FirstOrDefault(p => p.ID == data.ResourceId) as ResCommonItem;
            if (resourceItem == null) return;
            if (!IsAudio(resourceItem)) return;//不是音频

            if (data.PlayState == 2)
            {
                resourceItem.Tags.TryGetValue(CHILD_CONTENT, out object content);
                if (this.ClipContentAudio == content)
                {
                    this.ShowAudio = false;
                    resourceItem.IsAudioPlaying = false;
                }
            }
            else if (data.PlayState == 1)
            {
                resourceItem.IsAudioPlaying = true;
                this.LastPlayedItem = resourceItem;
            }
            else if (data.PlayState == 0)
            {
                resourceItem.IsAudioPlaying = false;
            }
        }

        /// <summary>
        /// Clicking the already selected audio item reopens its panel after a state-2 message
        /// closed it; clicks on other items are ignored here.
        /// </summary>
        public void ClickItemEventProc(ResCommonItem item)
        {

            if (this.selectedItem != item)
                return;

            if (this.ClipContentAudio != null && !this.ShowAudio && IsAudio(this.selectedItem))
            {
                this.ShowAudio = true;
            }
        }

        /// <summary>
        /// Tests local slide display by opening the bundled index.pptx. The result is cached in the
        /// static canPlayPPT, and the caller is blocked while the test runs.
        /// </summary>
        public bool CanPlayPPT()
        {
            if (canPlayPPT == null)
            {
                // The open runs on a separate task so the wait below can give up on a hung open.
                var listTask = Task.Run(() =>
                {
                    try
                    {
                        NeedKillWpp = false;

                        string startupPath = System.AppDomain.CurrentDomain.BaseDirectory;
                        string fileName = "index.pptx";

                        ResourceHelp.OpenPPT(System.IO.Path.Combine(startupPath, fileName));
                        canPlayPPT = true;
                    }
                    catch (Exception ex)
                    {
                        // This specific COM error code also asks for the wpp process to be cleared
                        // at unload.
                        if ((ex as COMException)?.ErrorCode == -2147417846)
                        {
                            this.NeedKillWpp = true;
                        }
                        canPlayPPT = false;
                        _log.Error(ex, "OpenPPT");
                        _remoteLogService.SaveErrorAsync(ex, "打开本地测试ppt失败", "");
                    }
                });
                // Polls every 100 ms for at most 100 rounds, so a hung open is abandoned after
                // about ten seconds.
                int maxWhile = 100;
                while (maxWhile-- > 0)
                {
                    Thread.Sleep(100);
                    if (canPlayPPT != null)
                    {
                        break;
                    }
                }
                // A timeout counts as unusable and is flagged for the startup analytics.
                if (canPlayPPT == null)
                {
                    IsPPTTimeOut = true;
                    canPlayPPT = false;
                }
            }

            return canPlayPPT.Value;
        }

        /// <summary>
        /// Leaves class on an external request, closing this window and its owner; ignored when not
        /// in class.
        /// </summary>
        public void LeaveCourse(string courseId)
        {
            if (!DataManager.Instance.IsGoClass)
                return;

            LeaveCourseImp(this.Wnd);
        }

        public void SynCourse(SyncCourseData syncData)
        {
            if (!DataManager.Instance.IsGoClass)
                return;


        }

        /// <summary>
        /// Maps remote actions to local ones: "pptBack" and "pptNext" step the deck animation,
        /// while "resourceBack" and "resourceNext" move through resources only when that direction
        /// is enabled.
        /// </summary>
        public void SynCourseAction(string syncData)
        {
            if (!DataManager.Instance.IsGoClass)
                return;

            if (syncData == "pptBack" || syncData == "pptNext")
            {
                ExcuteAniImp(syncData == "pptBack");
            }
            else if (syncData == "resourceBack")
            {
                if (CanNavUp)
                {
                    ExecuteUpCommand();
                }
            }
            else if (syncData == "resourceNext")
            {
                if (CanNavDown)
                {
                    ExecuteDownCommand();
                }
            }

        }

        /// <summary>
        /// Slide changes from the local viewer update the selected deck's page info, then the nav
        /// and the board.
        /// </summary>
        private void LocalPptViewModel_SlideChanged()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PPTCommonItem curSelItem = LastSelectedPPTItem;
                var curPPTVm = curSelItem?.LocalPPTView?.DataContext as PPTViewModel;
                // SelIndex is 1-based and SelPPTPage 0-based, e.g. SelIndex 3 stores page 2.
                if (curPPTVm != null && curPPTVm.SelIndex != 0) //一开始会变更为第0个
                {
                    curSelItem.SelPPTPage = curPPTVm.SelIndex - 1;
                    curSelItem.TotolPPTPage = curPPTVm.TotalCount;
                }

            });
            // These run after the synchronous dispatcher call, so they see the new page.
            UpdateNavInfo();
            SendResourceChanged();
        }

        /// <summary>
        /// Local and web decks are both handled by ExcuteAniImp; the show is then reactivated.
        /// </summary>
        public void PreAniProc()
        {
            ExcuteAniImp(true);
            ActivePPT();
        }

        public void NextAniProc()
        {
            ExcuteAniImp(false);
            ActivePPT();
        }

        /// <summary>
        /// Steps the current deck's animation: a working local view uses its animate commands, and
        /// anything else sends preAnim or nextAnim to the page's window.pptChange. Analytics are
        /// sent even when no deck is selected.
        /// </summary>
        private void ExcuteAniImp(bool isPre)
        {
            PPTCommonItem curSelItem = LastSelectedPPTItem;

            if (curSelItem != null)
            {
                var curPPTVm = (curSelItem.LocalPPTView?.DataContext as PPTViewModel);
                // A deck with a local view model but a failed local open is driven through its web
                // page.
                if (curPPTVm != null && curSelItem.IsLocalPPT)
                {
                    if (isPre)
                    {
                        curPPTVm.ExecuteAnimateUpCommand();
                    }
                    else
                    {
                        curPPTVm.ExecuteAnimateDownCommand();
                    }
                }
                else
                {
                    curSelItem.Tags.TryGetValue(CHILD_CONTENT, out object content);
                    var chromeView = content as CefSharpView;

                    var action = isPre ? "preAnim" : "nextAnim";
                    if (chromeView != null)
                    {
                        try
                        {
                            chromeView.Browser.ExecuteScriptAsync($"window.pptChange('{action}','')");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            // Analytics distinguish backward and forward steps.
            var data = DataManager.Instance.GetMessageInfo(isPre ? "teacher_click_teaching_pptprepage" : "teacher_click_teaching_pptnextpage", "", "");
            _bigDataService?.SendMessageAsync(data);
        }

        /// <summary>
        /// Handles page reports from web decks in the form {"page":{"total":N,"idx":i}}, where idx
        /// is 0-based; parsing errors are logged.
        /// </summary>
        public void WebPPTChangedProc(String data)
        {
            int pageTotal = 0;
            int pageIdx = 0;
            PPTCommonItem curSelItem = null;
            try
            {
                JObject tmpJson = JsonConvert.DeserializeObject(data) as JObject;
                if (tmpJson != null)
                {
                    // A missing page field makes this throw, which is caught and logged below.
                    pageTotal = tmpJson["page"]["total"].ToObject<int>();
                    pageIdx = tmpJson["page"]["idx"].ToObject<int>();
                    curSelItem = LastSelectedPPTItem;
                    if (curSelItem == null) return;


                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        // Repeats of the current page and out-of-range indexes, e.g. idx 5 with
                        // total 5, are ignored.
                        if (curSelItem.SelPPTPage == pageIdx || pageIdx >= pageTotal)
                        {
                            return;
                        }


                        curSelItem.SelPPTPage = pageIdx;
                        curSelItem.TotolPPTPage = pageTotal;
                        // Web decks have no slide names, so the first report fills generic
                        // per-page titles, e.g. total 3 gives titles for pages 1 to 3, and then
                        // shows the nav.
                        if (curSelItem.PPTTitles.Count <= 0)
                        {
                            for (int i = 0; i < pageTotal; i++)
                            {
                                curSelItem.PPTTitles.Add($"第{i + 1}页");
                            }
                            this.ShowNavPPT();
                            this.UpdateNavPageInfo();
                            this.ActivePPT();
                        }

                        UpdateNavInfo();

                        SendResourceChanged();
                    });

                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "PPTChangedProc");
            }
        }

        /// <summary>
        /// Pushes the current page and page count of the last selected deck to the shared nav view
        /// model.
        /// </summary>
        private void UpdateNavInfo()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PPTCommonItem curSelItem = LastSelectedPPTItem;
                if (curSelItem != null)
                {
                    (LeftNav?.DataContext as NavWindowViewModel)?.UpdatePageInfo(curSelItem.SelPPTPage, curSelItem.TotolPPTPage);
                }
            });
        }

        /// <summary>
        /// A deck can drive the nav only once its page count is known; non-courseware items and
        /// null never can.
        /// </summary>
        private bool CanShowNavPPT(CommonItem item)
        {
            PPTCommonItem curSelItem = item as PPTCommonItem;
            if (curSelItem != null && curSelItem.TotolPPTPage > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows both navs and re-pins them, since their sizes may have changed while hidden.
        /// </summary>
        private void ShowNavPPT()
        {
            LeftNav?.Show();
            RightNav?.Show();
            UpdateNavSize();
        }

        /// <summary>
        /// Pushes the page title list of the last selected deck to the nav.
        /// </summary>
        private void UpdateNavPageInfo()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PPTCommonItem curSelItem = LastSelectedPPTItem;
                if (curSelItem != null)
                {
                    (LeftNav?.DataContext as NavWindowViewModel)?.SetPageInfo(curSelItem.PPTTitles);
                }
            });
        }

        /// <summary>
        /// A page picked in the nav, 0-based, is applied to the deck and reported.
        /// </summary>
        private void NavVM_SelectedChanged(int index)
        {
            SelectedPage(index);
            var data = DataManager.Instance.GetMessageInfo("teacher_click_teaching_pptskippage", "", "");
            _bigDataService?.SendMessageAsync(data);
        }

        /// <summary>
        /// Jumps the last selected deck to a 0-based page: local views get GotoPage(index + 1),
        /// while web pages get window.pptChange with goPage and the index, after which the stored
        /// page, nav and board are updated.
        /// </summary>
        private void SelectedPage(int index)
        {
            PPTCommonItem curSelItem = LastSelectedPPTItem;
            if (curSelItem != null)
            {
                var curPPTVm = (curSelItem.LocalPPTView?.DataContext as PPTViewModel);
                // As elsewhere, a deck whose local open failed is driven through its browser.
                if (curPPTVm != null && curSelItem.IsLocalPPT)
                {
                    curPPTVm.GotoPage(index + 1);
                }
                else
                {
                    curSelItem.Tags.TryGetValue(CHILD_CONTENT, out object content);
                    var chromeView = content as CefSharpView;
                    if (chromeView != null)
                    {
                        //延迟需要执行，不然无法滚动的过来
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            try
                            {
                                // The stored page is updated right away for web decks; local decks
                                // update it when SlideChanged fires.
                                chromeView.Browser.ExecuteScriptAsync(string.Format("window.pptChange('goPage,{0}')", index));
                                curSelItem.SelPPTPage = index;
                                UpdateNavInfo();
                                SendResourceChanged();
                            }
                            catch (Exception ex)
                            {
                                _log.Error(ex, "ExecutecScriptAsync");
                            }
                        });

                    }
                }
            }

            // Focus returns to the deck after the jump.
            ActivePPT();

        }

        /// <summary>
        /// Tells the board which resource and page are shown. Audio and an empty selection are not
        /// sent, so the board keeps the last visual content.
        /// </summary>
        private void SendResourceChanged()
        {

            if (this.selectedItem == null)
                return;

            if (IsAudio(this.selectedItem))
            {
                return;
            }



            var id = string.Empty;
            PPTCommonItem ppt = this.selectedItem as PPTCommonItem;
            if (ppt != null)
            {
                // Courseware ids carry the 0-based page, e.g. page 2 of a deck is "{ID}_2".
                id = $"{ppt.ID}_{ppt.SelPPTPage}";
                // A page of -1 means the deck's page is not known yet, so nothing is published.
                if (ppt.SelPPTPage == -1)
                {
                    return;
                }
            }
            else
            {
                // Other resources are identified by their ID alone.
                id = this.selectedItem.ID;
            }

            _eventor.GetEvent<BoardDataChangedEvent>().Publish(id);

        }

        private void FirstSendToWebPPT()
        {

            PPTCommonItem curSelItem = LastSelectedPPTItem;
            if (curSelItem != null)
            {
                var curPPTVm = (curSelItem.LocalPPTView?.DataContext as PPTViewModel);
                if (curPPTVm == null)
                {
                    curSelItem.Tags.TryGetValue(CHILD_CONTENT, out object content);
                    var chromeView = content as CefSharpView;
                    if (chromeView != null)
                    {
                        //延迟需要执行，不然无法滚动的过来
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            try
                            {
                                chromeView.Browser.ExecuteScriptAsync(string.Format("window.pptChange('goPage,{0}')", 0));
                            }
                            catch (Exception ex)
                            {
                                _log.Error(ex, "ExecutecScriptAsync");
                            }
                        });

                    }
                }
            }
        }

        /// <summary>
        /// Maps a resource's download state to a list image: finished, downloading or
        /// cannot-download.
        /// </summary>
        public string GetDownloadImage(string resourceId)
        {
            // Any other state, or no record, leaves the name empty before it is passed to
            // GetImage.
            string stateImage = "";
            CourseFileItem wareRecord = this.WareReords.Items.FirstOrDefault(p => p.ResourceId == resourceId);
            if (wareRecord != null)
            {
                if (wareRecord.State == EFileState.download_finish)
                {
                    stateImage = "finish.png";
                }
                else if (wareRecord.State == EFileState.start_dowload)
                {
                    stateImage = "downloading.png";
                }
                else if (wareRecord.State == EFileState.fail_download)
                {
                    stateImage = "cantDownload.png";
                }
            }
            return StylesConst.GetImage(stateImage);
        }
    }
}
