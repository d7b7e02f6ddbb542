/*
 * Drives the offline lesson screen: it turns a course's resource details into selectable list
 * items, shows the chosen item in a separate clip window that tracks the owner window, and handles
 * full screen, pull-down animation, textbook opening, audio playback state and leaving the class.
 * SetCourse must run first: it fills the courseware, pre, mid and post lists and the combined
 * AllResItems list that navigation, selection and cleanup all work over. Selecting an item goes
 * through the SelectedItem setter into UpdateContentView, which decides whether the item appears
 * as a local PPT or Office view, a browser clip, an audio panel or a tool panel. Item availability
 * is kept in ListOpacity, where 1 means usable and 0.3 means greyed out, and navigation skips any
 * item whose value is not 1. Audio and click events come in through the event aggregator on the UI
 * thread and stay subscribed until UnloadCommand runs.
 */
using WELDEDEX.TeacherSpace.Application;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;
using Prism.Ioc;
using WELDEDEX.TeacherSpace.Core.Model;
using Prism.Regions;
using WELDEDEX.TeacherSpace.Interface;
using Prism.Events;
using WELDEDEX.TeacherSpace.CommonUI;
using System.Windows.Media;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Common;
using Prism.Commands;
using System.Windows;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Media.Effects;
using Microsoft.VisualBasic;
using Win32;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Styles;
using WELDEDEX.TeacherSpace.Application.Event;
using WELDEDEX.TeacherSpace.CefSharp.Views;
using WELDEDEX.TeacherSpace.CefSharp;
using WELDEDEX.TeacherSpace.CefSharp.ViewModels;
using WELDEDEX.TeacherSpace.Course.Domain;
using System.Reflection;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System.Windows.Interop;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Screen = System.Windows.Forms.Screen;
using Clipboard = System.Windows.Clipboard;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;
using RenderTargetBitmap = System.Windows.Media.Imaging.RenderTargetBitmap;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Threading.Tasks;
using Image = System.Windows.Controls.Image;
using Vlc.DotNet.Wpf;
using Vlc.DotNet.Core;
using Prism.Common;
using CefSharp;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class GoCourseViewModel: BindableBase
    {
        /// <summary>
        /// Used to resolve views on demand, such as TipsView, PPTView and CefSharpView, besides the
        /// clip window created in the constructor.
        /// </summary>
        private IContainerExtension _container;
        /// <summary>
        /// The clip window is created once per view model, and this view model is its DataContext,
        /// so all of its bindings read from here.
        /// </summary>
        Views.ShowClipView _showClipView;
        public Views.ShowClipView ShowClipView {
            get => _showClipView;
            private set => _showClipView = value;
        }

        private IRegionManager _regionManager;

        private ILog _log;
        private IEventAggregator _eventor;

        /// <summary>
        /// Holds the most recently resolved tips dialog; each message resolves a fresh instance
        /// before showing it.
        /// </summary>
        private TipsView TipsView;
        private readonly ResourceViewManager resourceViewManager;
        /// <summary>
        /// Key in each item's Tags dictionary for the view that displays the item; the same text as
        /// CHILD_CONTENT.
        /// </summary>
        private const string ChildContent = "ChildContent";
        /// <summary>
        /// Key in Tags for the optional tool view, which is taken from the content view's Tag
        /// property.
        /// </summary>
        private const string ToolContent = "ToolContent";
        private Prism.Services.Dialogs.IDialogService _dlgService;
        private readonly EVDEVAN.TeacherSpace.Application.ICourseService _courseService;

        /// <summary>
        /// Shared by both pull-down commands and the storyboard; From and To are swapped before
        /// each run to animate in either direction between 0 and 300.
        /// </summary>
        private DoubleAnimation transAnimation; 
        /// <summary>
        /// Raised to open the textbook; the bool is always false from this class and the course is
        /// taken from CourseFile.
        /// </summary>
        public event Action<bool, Core.Model.Course> OpenBookEventHandler;
        /// <summary>
        /// Runs transAnimation on the Height of gridBlankArea, so the blank area grows or shrinks
        /// in step with the content moving down or up.
        /// </summary>
        private Storyboard downStoryboard;
        private string textFullScreen = "全屏";
        private string imageFullScreen = "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand.png";
        private string textOpenCourse = "打开教材";
        private bool isExpand = true;
        /// <summary>
        /// Width of the left panel: 298 when expanded and 78 when collapsed, as set by IsExpand.
        /// </summary>
        private double leftSlideWidth = 298 ;
        private bool isEnabledTextBook = true;
        private string textBookForeground = "#000000";
        private string operTextBookImage = "/WELDEDEX.TeacherSpace.Styles;component/images/Frame.png";
        /// <summary>
        /// Registry helper used only by getExePath to read values under HKEY_LOCAL_MACHINE.
        /// </summary>
        public Register register = new Register();
        private const string CHILD_CONTENT = "ChildContent";
        private const string RESOURCE_ITEM = "ResourceItem";
        private readonly IAuditingStoreService _auditingStoreService;
        private readonly IBigDataService _bigDataService;
        private bool hasLocalBook;
        private bool hasResource;
        private string title;
        private bool _fullShowTitle;
        private WindowState _windowstate;
        private bool _useNoneWindowStyle;
        private double _goCoursePullDownHeight;
        private double _showClipPullDownHeight;
        private bool _fullIgnore;
        private bool isFullScreen;
        /// <summary>
        /// Window state saved on entering full screen and restored on leaving; starts as Maximized
        /// so the first exit from full screen maximizes the window.
        /// </summary>
        private WindowState winstatebefore = WindowState.Maximized;
        private bool toolTipShow;
        /// <summary>
        /// Subscription tokens kept so ExecuteUnloadCommand can remove exactly these two handlers.
        /// </summary>
        private SubscriptionToken AudioPlayerToken;
        private SubscriptionToken ClickItemToken;

        /// <summary>
        /// True while the content is pulled down by 300; both pull-down commands read and flip it.
        /// </summary>
        public bool IsDown { get; set; }

        /// <summary>
        /// Owner window the clip window follows; it must be set before InitWndInfo for position and
        /// size tracking to be attached.
        /// </summary>
        public Window Wnd { get; set; }

        /// <summary>
        /// Builds the clip window, empty item lists and the pull-down animation, then subscribes to
        /// audio and click events. The item lists are created here so that bindings and SetCourse
        /// can clear and fill them without null checks.
        /// </summary>
        public GoCourseViewModel(IContainerExtension container, Prism.Services.Dialogs.IDialogService dialogService, EVDEVAN.TeacherSpace.Application.ICourseService courseService, IRegionManager regionManager, ILog log, IEventAggregator eventor, ResourceViewManager resourceViewManager, IAuditingStoreService auditingStoreService,IBigDataService bigDataService)
        {
            _container = container;
            _showClipView = _container.Resolve<Views.ShowClipView>();
            _showClipView.DataContext = this;
            // Keeps PPTWidth and PPTHeight equal to the current size of the resource area.
            _showClipView.ResourceContainer.SizeChanged += ResourceContainer_SizeChanged;
            // When the clip window loads, it is switched to full screen and bound to the owner
            // window through ExecuteLoadedCommand.
            _showClipView.Loaded += _showClipView_Loaded;
            _eventor = eventor;
            _regionManager = regionManager;
            _log = log;
            _dlgService = dialogService;
            this.resourceViewManager = resourceViewManager;
            _auditingStoreService = auditingStoreService;
            _bigDataService = bigDataService;
            _courseService = courseService;
            Title = "上课";
            PreResItems = new ObservableCollection<CommonItem>();
            MidResItems = new ObservableCollection<CommonItem>();
            PostResItems = new ObservableCollection<CommonItem>();
            AllResItems = new ObservableCollection<CommonItem>();
            IsStepCourse = true;
            CanNavDown = AllResItems.Count>1;
            CanNavUp = AllResItems.Count > 1;
            IsExpand = true;
            IsStepCourse = false;
            IsShowLocalPPT = false;
            SelPPTItem = new ObservableCollection<PPTCommonItem>();
            AllPPTItems = new ObservableCollection<PPTCommonItem>();
            transAnimation = new DoubleAnimation();
            // 300 ms, expressed as 300 times the ticks in one millisecond.
            transAnimation.Duration = new TimeSpan(TimeSpan.TicksPerMillisecond * 300);
            transAnimation.To = 300;
            transAnimation.From = 0;
            transAnimation.Completed += TransAnimation_Completed;
            // A fresh TranslateTransform is set so the pull-down commands have a transform whose Y
            // they can animate.
            _showClipView.gridContent.RenderTransform = new TranslateTransform();
            downStoryboard = new Storyboard();
            Storyboard.SetTarget(transAnimation,_showClipView.gridBlankArea);
            Storyboard.SetTargetProperty(transAnimation, new PropertyPath("Height"));
            downStoryboard.Children.Add(transAnimation);
            // Only sets the full-screen button text and icon to their full-screen state; the
            // window itself is resized later by ExecuteLoadedCommand.
            UpdateFullScreen(true);
            // ThreadOption.UIThread lets both handlers change bound properties directly.
            AudioPlayerToken = _eventor.GetEvent<AudioPlayerEvent>().Subscribe(AudioPlayerEventProc, ThreadOption.UIThread);
            ClickItemToken = _eventor.GetEvent<ClickItemOffLineEvent>().Subscribe(ClickItemEventProc, ThreadOption.UIThread);

            // Marks the starting window as full screen for the bound view; the IsFullScreen
            // property tracks the actual toggle.
            FullIgnore = true;
        }

        /// <summary>
        /// Loaded handler for the clip window; it runs the same logic as ShowClipLoadedCommand.
        /// </summary>
        private void _showClipView_Loaded(object sender, RoutedEventArgs e)
        {
            ExecuteLoadedCommand(null);
        }

        /// <summary>
        /// Keeps PPTWidth and PPTHeight equal to the new size of the resource area, for bindings
        /// that size the PPT content.
        /// </summary>
        private void ResourceContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PPTWidth = e.NewSize.Width;
            PPTHeight = e.NewSize.Height;
        }

        public PPTCommonItem LastOpenedPPTItem { get;  set; }

        public Core.Model.Course CourseItem { get; set; }

        public CourseFileInfo CourseFile { get; set; }
        /// <summary>
        /// The setter also refreshes the textbook button state, so assigning it updates enabled
        /// state, tooltip and visibility together.
        /// </summary>
        public bool HasLocalBook {
            get => hasLocalBook;
            set
            {
                hasLocalBook = value;
                UpdateBookState( );
            }
        }
        /// <summary>
        /// Set by SetCourse from the count of items in AllResItems.
        /// </summary>
        public bool HasResource
        {
            get => hasResource;
            set => SetProperty(ref hasResource, value);
        }
        /// <summary>
        /// Tick value recorded when the lesson starts and sent later as the start of the stay time
        /// when the class is left.
        /// </summary>
        public string GoClassOffLineStartTime { get; set; }
        /// <summary>
        /// Shows the clip window and rebuilds every list from the course. Detail 0 feeds
        /// PreResItems, detail 1 MidResItems and detail 2 PostResItems, while coursewares from
        /// every detail go to AllPPTItems. For example, with two details holding clips A and B and
        /// coursewares P1 and P2, and selWareID equal to P2's ID, AllResItems becomes [P2, A, B]
        /// and P2 is selected first. It finally records the start time and, for a logged-in user,
        /// reports the course start on a background task.
        /// </summary>
        public void SetCourse(CourseFileInfo courseFile,string selWareID,bool hasLocalBook = false)
        {
            _showClipView.Show();
            CourseFile = courseFile;
            CourseItem = courseFile.CourseInfo;
            var course = CourseItem;
            HasLocalBook = hasLocalBook;
            if (course != null)
            {
                // All lists are cleared before being refilled, so calling SetCourse again replaces
                // the previous course rather than appending to it.
                SelPPTItem.Clear();
                AllPPTItems.Clear();
                _preResItems.Clear();
                _midResItems.Clear();
                _postResItems.Clear();
                AllResItems.Clear();
                // More than one detail means the course is split into steps.
                IsStepCourse = course.Details.Count > 1;
                // Set only for the first two details; it stays null when the course has no
                // details, and then no courseware is chosen.
                CourseDetail codi=null;
                for (int i = 0; i < course.Details.Count; i++)
                {
                    var detail = course.Details[i];
                    var items = _preResItems;
                    if (i==0)
                    {
                        items = _preResItems;
                        codi = detail;
                    }
                    else if (i == 1)
                    {
                        items = _midResItems;
                        codi = detail;
                    }
                    else if (i == 2)
                    {
                        items = _postResItems;
                    }
                    else
                    {
                        _log.Error("不支持的课堂类型： {0}", course.ToJson());
                        _auditingStoreService.SaveErrorAsync(new Exception("不支持的课堂类型"), "不支持的课堂类型", course.ToJson() ?? "", "");
                    }
                    foreach (var clip in detail.relateResourceList)
                    {
                        var clipModel = CreateClipViewModel(clip);
                        items.Add(clipModel);
                    }

                    foreach (var ware in detail.coursewareResourceList)
                    {
                        var clipModel = CreatePPTItem(ware);
                        AllPPTItems.Add(clipModel);
                    }

                }
                if (codi != null)
                {
                    foreach (var pptItem in AllPPTItems)
                    {
                        // Each courseware gets the list of every other courseware, which is used
                        // to switch between them; with one courseware the list is empty and
                        // HasMoreItems is false.
                        pptItem.Items = AllPPTItems.Where(p => p.ID != pptItem.ID).ToList();

                        pptItem.HasMoreItems = pptItem.Items.Count > 0;
                    }
                    // The requested courseware is used when its ID matches, and the first one
                    // otherwise; when there is no courseware, nothing is selected.
                    var wareItem = AllPPTItems.FirstOrDefault(p => p.ID == selWareID);
                    if (wareItem == null)
                    {
                        wareItem = AllPPTItems.FirstOrDefault();
                    }
                    if(wareItem!=null)
                    SelPPTItem.Add(wareItem);
                }
                Title = course.CourseName;
                // The order here sets the navigation order: the selected courseware first, then
                // the pre, mid and post resources.
                AllResItems.AddRange(SelPPTItem);
                AllResItems.AddRange(_preResItems);
                AllResItems.AddRange(_midResItems);
                AllResItems.AddRange(_postResItems);
                CanNavDown = AllResItems.Count > 1;
                CanNavUp = AllResItems.Count > 1;
            }
            // Selecting the first item loads its content through the SelectedItem setter.
            SelectedItem = AllResItems.FirstOrDefault();
            HasResource = AllResItems.Count <= 0;
            UpdateBookState();
            // ToTicks is applied to the current time; the value is kept as text for the analytics
            // message.
            GoClassOffLineStartTime = (DateTime.Now.ToTicks()).ToString();
            if (DataManager.Instance.LoginUser!=null)
                Task.Run(() =>
                {
                    _courseService.StartCourse(CourseItem.ID);
                });
        }
        /// <summary>
        /// Builds a list item for a non-courseware resource. If the generated view is a PPTView,
        /// the resource is turned into a courseware item instead. Otherwise the item is greyed to
        /// 0.3 when no view could be generated, or when the content type contains PGC, no user is
        /// logged in, the resource type is neither 8 nor 9 and no local file is set.
        /// </summary>
        private CommonItem CreateClipViewModel(ResourceItem clip)
        {
            var childContentView = resourceViewManager.GenerateView(clip, CourseItem);
            if (childContentView is PPTView pptView)
            {
                return CreatePPTItem(clip);
            }

            var image = CourseResourceHelper.GetFileImage(clip);
            var commonItem = new ResCommonItem(_eventor)
            {
                ID = clip.resourceId,
                Title = clip.resourceName,
                Type = clip.resourceTypeName,
                Description = clip.resourceName,
                Image = StylesConst.GetImage(image),
                IsAudioPlaying = false
            };
            commonItem.IsAudioPlaying = false;
            var hasLogin = DataManager.Instance.LoginUser!=null;
            if (clip.contentType?.ToUpper().Contains("PGC")==true)
            {
                var fileName = GetClipFileName( clip);
                // Example: a PGC clip with resourceType "5", no login and an empty LocalFile gets
                // opacity 0.3, while the same clip with resourceType "8" keeps 1.
                if (!hasLogin && !(clip.resourceType == "9" || clip.resourceType == "8") && string.IsNullOrWhiteSpace(fileName))
                    commonItem.ListOpacity = 0.3;
            }
            // The generated view is checked only when the PGC rule has left the item at full
            // opacity.
            if (commonItem.ListOpacity == 1)
                commonItem.ListOpacity = childContentView != null ? (1) : (0.3);
            // The content view, its tool view and the source resource are stored under fixed keys
            // that UpdateContentView, PlayVideoOrAudio, IsAudio and the leave command read back.
            commonItem.Tags.Add(ChildContent, childContentView);
            commonItem.Tags.Add(ToolContent, childContentView?.Tag);
            commonItem.Tags.Add(RESOURCE_ITEM, clip);
           
            return commonItem;
        }
        /// <summary>
        /// Builds a courseware item shown in an embedded browser. A bound object carries the
        /// resource as JSON together with the base address and the user's token, and the browser
        /// loads the page from GetExamTempPage. When the item raises SelItemChangedEvent, the
        /// courseware at the head of AllResItems is replaced with the new one, which becomes the
        /// only entry in SelPPTItem and the selected item.
        /// </summary>
        private PPTCommonItem CreatePPTItem(ResourceItem clip)
        {
            var pptItem = new PPTCommonItem
            {
                ID=clip.ID,
                ResourceId = clip.resourceId,
                Title = clip.resourceName,
                Type = clip.resourceTypeName,
                Description = clip.resourceName,
                Image =StylesConst.GetImage("ppt.png"),
            };

            var boundobj = new WebPageBoundObject(Common.HelperCommon.AppVersion.BaseAddress, DataManager.Instance.LoginUser?.Token, _eventor);
            boundobj.ExamData = clip.ToJson();
            var childContentView =_container.Resolve<CefSharpView>();
            // StopCheck is set on every courseware browser view before the bound object is
            // registered.
            childContentView.StopCheck = true;
            childContentView.RegisterObj(boundobj);
            var viewModel = childContentView.DataContext as CefSharpViewModel;
            if (viewModel != null)
            {
                var addr = TeacherSpaceCoreConst.GetExamTempPage();
                viewModel.Address = addr;
            }
            pptItem.Tags.Add(ChildContent, childContentView);
            pptItem.Tags.Add(RESOURCE_ITEM, clip);
            pptItem.SelItemChangedEvent += p =>
            {
                AllResItems.Remove(SelPPTItem.FirstOrDefault());
                AllResItems.Insert(0, p);
                SelPPTItem.Clear();
                SelPPTItem.Add(p);
                SelectedItem = p;
            };
            return pptItem;
        }
        /// <summary>
        /// Recomputes availability after the login state changes: with no login every item becomes
        /// 0.3. With a login, an item is 1 only if it has a non-null content view. Unlike
        /// CreateClipViewModel, it does not apply the PGC local-file rule.
        /// </summary>
        public void UpdateClipState()
        {
            foreach (var item in AllResItems)
            {
                item.ListOpacity = DataManager.Instance.LoginUser != null ? (1) : (0.3);
                if (item.ListOpacity == 1)
                    item.ListOpacity = item.Tags.ContainsKey(ChildContent) && item.Tags[ChildContent] != null ? (1) : (0.3);
            }
            UpdateBookState();
        }
        /// <summary>
        /// Enables the textbook button only for a logged-in user and shows its tooltip only when
        /// logged out. The button is collapsed when the course has no book URL; nothing here sets
        /// it back to visible.
        /// </summary>
        public void UpdateBookState()
        {
            var isLogin = DataManager.Instance.LoginUser != null;
            IsEnabledTextBook = isLogin;
            // Setting false before the real value makes a change notification fire even when the
            // value is already true, so a bound tooltip is shown again.
            ToolTipShow = false;
            ToolTipShow = !isLogin;
            if (this.CourseFile != null && this.CourseFile.CourseInfo.GetBookUrl().IsNullOrEmpty())
            {
                TextBookButtonVisibility = "Collapsed";
            }
            UpdateIsEnabledTextBook(IsEnabledTextBook);
        }
        /// <summary>
        /// Returns the resource's LocalFile, or an empty string when no course is loaded or the
        /// resource is null.
        /// </summary>
        private string GetClipFileName(ResourceItem clip)
        {
            var fileName = string.Empty;
            if (CourseItem != null && clip != null)
            {
                fileName = clip.LocalFile;
            }
            return fileName;
        }
        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }

        public bool FullShowTitle
        {
            get => _fullShowTitle;
            set => SetProperty(ref _fullShowTitle, value);
        }

        public WindowState Windowstate
        {
            get => _windowstate;
            set => SetProperty(ref _windowstate, value);
        }

        public bool FullUseNone
        {
            get => _useNoneWindowStyle;
            set => SetProperty(ref _useNoneWindowStyle, value);
        }

        public double GoCoursePullDownHeight
        {
            get => _goCoursePullDownHeight;
            set => SetProperty(ref _goCoursePullDownHeight, value);
        }

        public double ShowClipPullDownHeight
        {
            get => _showClipPullDownHeight;
            set => SetProperty(ref _showClipPullDownHeight, value);
        }

        public bool FullIgnore
        {
            get => _fullIgnore;
            set => SetProperty(ref _fullIgnore, value);
        }

        /// <summary>
        /// Setting this toggles the real window between full screen and windowed, updates the
        /// button text and icon, and then resizes the clip window. SetProperty runs first so that
        /// UpdateWndSize reads the new value of isFullScreen.
        /// </summary>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                SetProperty(ref isFullScreen, value);
                WindowsSizeSetReceived(isFullScreen ? JsRequest.FullScreen : JsRequest.WindowScreen);
                TextFullScreen = isFullScreen ? "取消全屏" : "全屏";
                ImageFullScreen = isFullScreen ? "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand-quit.png" : "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand.png";

                UpdateWndSize();
            }
        }
        /// <summary>
        /// On entering full screen it saves the current window state, maximizes the window and
        /// switches to the borderless style; on leaving it restores the saved state and shows the
        /// title. When the saved state is Maximized, the window is also moved to cover the first
        /// screen: its full bounds in full screen, or its working area otherwise.
        /// </summary>
        private void WindowsSizeSetReceived(JsRequest jsRequest)
        {
            if (jsRequest == (JsRequest.FullScreen))
            {
                FullShowTitle = false;
                 // Saved before maximizing, so leaving full screen can return to the state the
                 // window had before.
                 winstatebefore = Windowstate;
                Windowstate = System.Windows.WindowState.Maximized;
                FullUseNone = true;
            }
            else
            {
                Windowstate = winstatebefore;
                FullUseNone = false;
                FullShowTitle = true;
            }

            if (winstatebefore == System.Windows.WindowState.Maximized)
            {
                // The working area leaves out the taskbar, while Bounds covers the whole screen,
                // which is why full screen switches to Bounds.
                var size = Screen.AllScreens[0].WorkingArea;
                if (jsRequest == (JsRequest.FullScreen))
                {
                    size = Screen.AllScreens[0].Bounds;
                }
                try
                {
                    Common.HelperCommon.Win32Helper.MoveWindow(new WindowInteropHelper(Wnd).Handle, 0, 0, size.Width, size.Height,true);
                }
                catch (Exception ex)
                {
                }
            }
        }

        public string TextFullScreen
        {
            get { return textFullScreen; }
            set { SetProperty(ref textFullScreen, value); }
        }
        public string ImageFullScreen
        {
            get { return imageFullScreen; }
            set { SetProperty(ref imageFullScreen, value); }
        }
        public string TextOpenCourse
        {
            get { return textOpenCourse; }
            set { SetProperty(ref textOpenCourse, value); }
        }
        /// <summary>
        /// Switching sets the left panel width to 298 or 78 and then redraws an open PPT view
        /// synchronously on the UI dispatcher so it fits the new space.
        /// </summary>
        public bool IsExpand
        {
            get { return isExpand; }
            set
            {
                // The width is set before isExpand so the panel size is already updated when the
                // IsExpand change is raised.
                LeftSlideWidth = value ? 298 : 78;
                SetProperty(ref isExpand, value);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (PPTContent is PPTView view)
                        (view.DataContext as PPTViewModel)?.UpdatePPTView();
                });
            }
        }
        public double LeftSlideWidth
        {
            get { return leftSlideWidth; }
            set { SetProperty(ref leftSlideWidth, value); }
        }
        public bool IsEnabledTextBook
        {
            get { return isEnabledTextBook; }
            set { SetProperty(ref isEnabledTextBook, value); }
        }
        public string TextBookForeground
        {
            get { return textBookForeground; }
            set
            {
                SetProperty(ref textBookForeground, value);
            }
        }
        public string OperTextBookImage
        {
            get { return operTextBookImage; }
            set
            {
                SetProperty(ref operTextBookImage, value);
            }
        }

        public bool ToolTipShow
        {
            get { return toolTipShow; }
            set
            {
                SetProperty(ref toolTipShow, value);
            }
        }
        private string textBookButtonVisibility = "Visible";

        public string TextBookButtonVisibility
        {
            get { return textBookButtonVisibility; }
            set { SetProperty(ref textBookButtonVisibility, value); }
        }

        private DelegateCommand<object> _fullscreenCommand;
        public DelegateCommand<object> FullscreenCommand =>
             _fullscreenCommand ?? (_fullscreenCommand = new DelegateCommand<object>(ExecuteFullscreenCommand));

        /// <summary>
        /// Toggles full screen and sends an analytics message for the entering or leaving click,
        /// tagged as an offline class.
        /// </summary>
        void ExecuteFullscreenCommand(object parameter)
        {
            IsFullScreen = !IsFullScreen;
            if (IsFullScreen)
            {
                var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_fullscreen");
                msg.AddInfo("coursetype", "offlineclass");
                _bigDataService?.SendMessageAsync(msg);
            }
            else
            {
                var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_fullscreenesc");
                msg.AddInfo("coursetype", "offlineclass");
                _bigDataService?.SendMessageAsync(msg);
            }
        }

        private DelegateCommand<object> _showClipLoadedCommand;
        public DelegateCommand<object> ShowClipLoadedCommand =>
            _showClipLoadedCommand ?? (_showClipLoadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));

        /// <summary>
        /// Runs when the clip window loads: it enters full screen, then attaches the owner window
        /// handlers and sizes the clip window.
        /// </summary>
        void ExecuteLoadedCommand(object parameter)
        {
            IsFullScreen = true;
            InitWndInfo();
        }
        private DelegateCommand<object> _stateChanged;
        public DelegateCommand<object> StateChangedCommand =>
            _stateChanged ?? (_stateChanged = new DelegateCommand<object>(ExecuteStateChanged));

        void ExecuteStateChanged(object parameter)
        {
        }

        /// <summary>
        /// Only updates the button text and icon, without the window changes that the IsFullScreen
        /// setter makes.
        /// </summary>
        void UpdateFullScreen(bool fullScreen)
        {
            TextFullScreen = fullScreen ? "取消全屏" : "全屏";
            ImageFullScreen = fullScreen ? "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand-quit.png" : "/WELDEDEX.TeacherSpace.Styles;component/images/icon-expand.png";
        }

        /// <summary>
        /// Greys the textbook button's text and icon when it is disabled.
        /// </summary>
        void UpdateIsEnabledTextBook(bool isEnable)
        {
            TextBookForeground = isEnable ? "#000000" : "#9EABAE";
            OperTextBookImage = isEnable ? "/WELDEDEX.TeacherSpace.Styles;component/images/Frame.png" : "/WELDEDEX.TeacherSpace.Styles;component/images/Frame_Nop.png";
        }


        private DelegateCommand<object> _openTextBookCommand;

        public DelegateCommand<object> OpenTextBookCommand =>
            _openTextBookCommand ?? (_openTextBookCommand = new DelegateCommand<object>(ExecuteOpenTextBookCommand));

        /// <summary>
        /// When no user is logged in, it reopens the button's tooltip above the element passed as
        /// the parameter and stops. When there is no network, it shows a tips dialog and stops.
        /// Otherwise it raises OpenBookEventHandler, shows a busy label while the handler runs, and
        /// reports the click together with the course and book IDs. Failures are logged and saved
        /// rather than rethrown.
        /// </summary>
        void ExecuteOpenTextBookCommand(object parameter)
        {
            if (DataManager.Instance.LoginUser==null)
            {
                var emt = parameter as FrameworkElement;
                var toolTp = emt?.ToolTip as System.Windows.Controls.ToolTip;
                if (toolTp != null)
                {
                    toolTp.PlacementTarget = emt;
                    toolTp.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                    // Closing before opening makes the tooltip appear again even if it is already
                    // marked open.
                    toolTp.IsOpen = false;
                    toolTp.IsOpen = true;
                }
                return;
            }      
            if (!IsNetWork())
            { 
                TipsView = _container.Resolve<TipsView>();

                TipsView.ViewModel.Info = "无网络，无法查看教材。";

                TipsView.ShowDialog();
                return;
            }
            try
            {
                TextOpenCourse = "正在打开...";
                OpenBookEventHandler?.Invoke(false, CourseFile.CourseInfo);
                TextOpenCourse = "打开教材";
                var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_opentextbook");
                msg.AddInfo("coursetype", "offlineclass");
                msg.AddInfo("courseId", CourseItem.ID);
                msg.AddInfo("bookId", CourseFile.CourseInfo.eBookId);
                _bigDataService?.SendMessageAsync(msg);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "打开教材功能");
                _auditingStoreService.SaveErrorAsync(ex, "打开教材", "", "");
            }

        }

       

        /// <summary>
        /// Reads the value of "&lt;flag&gt;\shell\open\command" from the local machine registry; it
        /// returns null when the key or value is not found.
        /// </summary>
        private string getExePath(string flag)
        {
            object val = register.ReadRegeditKey("", flag + "\\shell\\open\\command", RegDomain.LocalMachine);
            if (val == null)
            {
                return null;
            }
           
            return val.ToString();
        }

        /// <summary>
        /// Uses the Visual Basic Network.IsAvailable check, which reports whether any network
        /// connection exists, not whether a particular server can be reached.
        /// </summary>
        public bool IsNetWork()
        {
            bool network = false;
            Microsoft.VisualBasic.Devices.Network testNetWork = new Microsoft.VisualBasic.Devices.Network();
            if (testNetWork.IsAvailable == true)
            {
                network = true;
            }
            return network;
        }


        private DelegateCommand<object> _pullDownCommand;

        public DelegateCommand<object> PullDownCommand =>
            _pullDownCommand ?? (_pullDownCommand = new DelegateCommand<object>(ExecutePullDownCommand));

        /// <summary>
        /// Toggles the pull-down state. The element passed in and the current PPT content slide
        /// down by 300 or back to 0, and the storyboard animates the blank area's height to match.
        /// A parameter that is not a UIElement does nothing, not even the toggle.
        /// </summary>
        void ExecutePullDownCommand(object parameter)
        {
            var obj = parameter as UIElement;
            if (obj == null)
                return;
            IsDown = !IsDown;
            // Going up animates from 300 to 0; going down animates from 0 to 300.
            if (!IsDown)
            {
                transAnimation.From = 300;
                transAnimation.To = 0;
            }
            else
            {
                transAnimation.From = 0;
                transAnimation.To = 300;
            }
            obj.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);

            downStoryboard.Begin();
            var fe = PPTContent as FrameworkElement;
            if (fe != null)
            {
                // A missing or frozen transform cannot be animated, so a new TranslateTransform is
                // put in its place first.
                if (fe.RenderTransform == null || fe.RenderTransform.IsFrozen)
                    fe.RenderTransform = new TranslateTransform();
                fe.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);
            }

            var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_screenpulldown");
            msg.AddInfo("coursetype", "offlineclass");
            _bigDataService?.SendMessageAsync(msg);
        }

        private DelegateCommand<object> _gridPullDownCommand;

        public DelegateCommand<object> GridPullDownCommand =>
            _gridPullDownCommand ?? (_gridPullDownCommand = new DelegateCommand<object>(ExecuteGridPullDownCommand));

        /// <summary>
        /// Pulls the content back up, only when it is currently down. Unlike ExecutePullDownCommand
        /// it always animates gridContent, and it reports the retract click.
        /// </summary>
        void ExecuteGridPullDownCommand(object parameter)
        {
            if (!IsDown)
                return;
            IsDown = false;
            transAnimation.From = 300;
            transAnimation.To = 0;
            _showClipView.gridContent.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);
            downStoryboard.Begin();
            if (PPTContent != null)
            {
                if (PPTContent.RenderTransform == null || PPTContent.RenderTransform.IsFrozen)
                    PPTContent.RenderTransform = new TranslateTransform();
                PPTContent.RenderTransform.BeginAnimation(TranslateTransform.YProperty, transAnimation);
            }
            var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_screenretract");
            msg.AddInfo("coursetype", "offlineclass");
            _bigDataService?.SendMessageAsync(msg);
        }

        /// <summary>
        /// When the animation finishes, an open PPT view redraws for its new position.
        /// </summary>
        private void TransAnimation_Completed(object sender, EventArgs e)
        {
            if (PPTContent is PPTView view)
            {
                view.UpdateView();
            }
        }
        /// <summary>
        /// 离开课堂按钮弹出窗体
        /// </summary>
        private DelegateCommand<object> _isShowLeavePopupCommand;
        public DelegateCommand<object> IsShowLeavePopupCommand =>
            _isShowLeavePopupCommand ?? (_isShowLeavePopupCommand = new DelegateCommand<object>(ExecuteIsShowLeavePopupCommand));

        /// <summary>
        /// Opens the leave confirmation popup and reports the click with the course ID.
        /// </summary>
        void ExecuteIsShowLeavePopupCommand(object parameter)
        {
            IsOpenLeaveClassPopup = true;
            var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_esc");
            msg.AddInfo("coursetype", "offlineclass");
            msg.AddInfo("courseId", CourseItem.ID);
            _bigDataService.SendMessageAsync(msg);
        }
        private DelegateCommand<object> _leaveClassCommand;

        public DelegateCommand<object> LeaveClassCommand =>
            _leaveClassCommand ?? (_leaveClassCommand = new DelegateCommand<object>(ExecuteLeaveClassCommand));

        /// <summary>
        /// Leaves the class. Every item's browser view is disposed and the item list is cleared. A
        /// minimized main window is restored, and the window passed in (or its owner when it has
        /// one) is closed. Open local PPT views are notified, and the leave, the stay time from
        /// GoClassOffLineStartTime to now, and, for a logged-in user, the course end are reported.
        /// </summary>
        void ExecuteLeaveClassCommand(object parameter)
        {
            foreach (var item in AllResItems)
            {
                // Only CefSharpView contents are disposed; other view types are left as they are.
                item.Tags.TryGetValue(ChildContent, out var vo);
                var viewNic = vo as CefSharpView;
                viewNic?.Dispose();
            }
            AllResItems.Clear();
            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                // The restore is queued on the dispatcher, so it runs after the current command
                // finishes.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                     {
                         System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
                     });
            }
            var ij = parameter as Window;
            if (ij != null)
            {
                var win = ij.Owner;
                if (win != null)
                    win.Close();
                else
                    ij.Close();
            }
            // Each local PPT view model is passed itself through Notify; items with no local view
            // are skipped.
            foreach (var pptItem in allPPTItems)
            {
                var vewnd = pptItem.LocalPPTView?.DataContext as INotifyToView;
                vewnd?.Notify(vewnd);
            }

           var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_escok");
            msg.AddInfo("coursetype", "offlineclass");
            msg.AddInfo("courseId", CourseItem.ID);
            _bigDataService?.SendMessageAsync(msg);
            var t2 = DataManager.Instance.GetMessageInfo("teacher_stay_teaching");
            t2.s_t = GoClassOffLineStartTime;
            t2.e_t = (DateTime.Now.ToTicks()).ToString();
            t2.AddInfo("courseId", CourseItem.ID);
            _bigDataService?.SendMessageAsync(t2);
            if (DataManager.Instance.LoginUser!=null)
                Task.Run(() =>
                {
                    _courseService.EndCourse(CourseItem.ID, "");
                });
        }

        private DelegateCommand<object> _cancelLeaveClass;

        public DelegateCommand<object> CancelLeaveClass =>
            _cancelLeaveClass ?? (_cancelLeaveClass = new DelegateCommand<object>(ExecuteCancelLeaveClass));

        /// <summary>
        /// Closes the leave popup and keeps the class open.
        /// </summary>
        void ExecuteCancelLeaveClass(object parameter)
        {
            IsOpenLeaveClassPopup = false;
        }



        private DelegateCommand<object> _unloadCommand;

        public DelegateCommand<object> UnloadCommand =>
            _unloadCommand ?? (_unloadCommand = new DelegateCommand<object>(ExecuteUnloadCommand));

        /// <summary>
        /// Removes the two aggregator subscriptions made in the constructor, so later audio and
        /// click events no longer reach this view model.
        /// </summary>
        void ExecuteUnloadCommand(object parameter)
        {
            _eventor.GetEvent<AudioPlayerEvent>().Unsubscribe(AudioPlayerToken);
            _eventor.GetEvent<ClickItemOffLineEvent>().Unsubscribe(ClickItemToken);
        }

        /// <summary>
        /// Makes the clip window follow the owner window's movement, state and content size, then
        /// sizes it once right away. Calling it more than once adds the handlers again.
        /// </summary>
        public void InitWndInfo()
        {
            if (Wnd != null)
            {
                Wnd.LocationChanged += Owner_LocationChanged;
                Wnd.StateChanged += Owner_StateChanged;
                (Wnd.Content as FrameworkElement).SizeChanged += Owner_SizeChanged;
            }
            UpdateWndSize();
        }

        private void Owner_StateChanged(object sender, EventArgs e)
        {
            UpdateWndSize();
        }

        /// <summary>
        /// Keeps the clip window 30 pixels below and 1 pixel right of the owner's top-left corner
        /// while the owner is not minimized.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {

            if (Wnd != null && Wnd.WindowState != WindowState.Minimized)
            {
                int height = 30;
                ShowClipView.Top = Wnd.Top + height;
                ShowClipView.Left = Wnd.Left + 1;
            }
            
        }

        /// <summary>
        /// Matches the clip window to the new size of the owner's content.
        /// </summary>
        private void Owner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ShowClipView.Width = e.NewSize.Width;
            ShowClipView.Height = e.NewSize.Height;
        }


        /// <summary>
        /// Places the clip window over the owner. In full screen it covers the whole window from
        /// 0,0. Otherwise it leaves a 30 pixel strip at the top and a 1 pixel border on each side.
        /// For a 1200×800 maximized window that gives top 30, left 1, width 1198 and height 770;
        /// for a normal window at 100,50 the top is 80 and the left 101.
        /// </summary>
        public void UpdateWndSize()
        {
            if (Wnd != null)
            {

                int height = 30;
                double cTop = 0;
                double cLeft = 0;
                double cWidth = Wnd.ActualWidth - 2;
                double cHeight = Wnd.ActualHeight - height;



                if (!isFullScreen)
                {
                    cLeft = 1;
                    if (Wnd.WindowState == WindowState.Maximized)
                    {
                        cTop = height;
                    }
                    else
                    {
                        cTop = Wnd.Top + height;
                        cLeft = Wnd.Left + 1;
                    }
                    
                    
                }
                else
                {
                    cWidth = Wnd.ActualWidth;
                    cHeight = Wnd.ActualHeight;
                }
                ShowClipView.Top = cTop;
                ShowClipView.Left = cLeft;
                
                ShowClipView.Width = cWidth;
                ShowClipView.Height = cHeight;
            }
        }


        public bool IsOpenLeaveClassPopup
        {
            get { return isOpenLeaveClassPopup; }
            set { SetProperty(ref isOpenLeaveClassPopup, value); }
        }

        public bool IsStepCourse
        {
            get { return isStepCourse; }
            set { SetProperty(ref isStepCourse, value); }
        }

        bool isStepCourse = true;
        public bool IsShowLocalPPT
        {
            get
            { return isShowLocalPPT; }
            set
            {
                SetProperty(ref isShowLocalPPT, value);
            }
        }

        private bool isOpenLeaveClassPopup;
        private bool isShowLocalPPT;


        public Visibility VisibleToolControl
        {
            get { return visibleToolControl; }
            set { SetProperty(ref visibleToolControl, value); }
        }

        private Visibility visibleToolControl;

        public ObservableCollection<PPTCommonItem> SelPPTItem
        {
            get => selPPTItem;
            set { SetProperty(ref selPPTItem, value); }
        }
        public ObservableCollection<PPTCommonItem> AllPPTItems
        {
            get { return allPPTItems; }
            set
            {
                SetProperty(ref allPPTItems, value);
            }
        }
        public ObservableCollection<CommonItem> PreResItems
        {
            get { return _preResItems; }
            set
            {
                SetProperty(ref _preResItems, value);
            }
        }

        public ObservableCollection<CommonItem> MidResItems
        {
            get { return _midResItems; }
            set
            {
                SetProperty(ref _midResItems, value);
            }
        }

        public ObservableCollection<CommonItem> PostResItems
        {
            get { return _postResItems; }
            set
            {
                SetProperty(ref _postResItems, value);
            }
        }

        public ObservableCollection<CommonItem> AllResItems { get; set; }

        public ResCommonItem LastPlayedItem { get; set; }

        /// <summary>
        /// Before changing the selection, it stops the last played item if both it and the new item
        /// are audio. It then raises a change through null, so that choosing the same item again
        /// still notifies bindings. Content is loaded only for items that are not greyed out at
        /// 0.3.
        /// </summary>
        public CommonItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value != LastPlayedItem)
                    if (IsAudio(LastPlayedItem) && IsAudio(value))
                    {
                            PlayVideoOrAudio(LastPlayedItem, 0);
                    }
                // Going through null makes SetProperty see a change even when value equals the
                // current item.
                SetProperty(ref selectedItem, null);
                SetProperty(ref selectedItem, value);
                if (selectedItem != null && selectedItem.ListOpacity != 0.3)
                    UpdateContentView(value);
            }
        }
        /// <summary>
        /// For resources of format 1 or 2 shown in a browser view, it sends the page an
        /// external_setVideo event with isPlay set to play. Play 1 records the item as
        /// LastPlayedItem, and any other value clears it. Script errors are caught so a failed call
        /// does not break the selection.
        /// </summary>
        private void PlayVideoOrAudio(CommonItem curItem,int play)
        {
            if (curItem != null)
            {
                curItem.Tags.TryGetValue(RESOURCE_ITEM, out var value);
                var item = value as ResourceItem;
                if (item != null)
                {
                    if (item.resourceFormat == "1" || item.resourceFormat == "2")
                    {
                        curItem.Tags.TryGetValue(ChildContent, out var objClip);
                        var childContentView = objClip as CefSharpView;
                        if (childContentView != null)
                        {
                            try
                            {
                                if (play == 1)
                                {
                                    LastPlayedItem = curItem as ResCommonItem;
                                    childContentView.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_setVideo', { detail: { isPlay: 1 }}))");
                                }
                                else
                                {
                                    childContentView.Browser.ExecuteScriptAsync("window.dispatchEvent(new CustomEvent('external_setVideo', { detail: { isPlay: 0 }}))");
                                    LastPlayedItem = null;
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
        }
        public UIElement ClipContent
        {
            get { return clipContent; }
            set { SetProperty(ref clipContent, value); }
        }

        public UIElement ClipContentAudio
        {
            get { return clipContentAudio; }
            set { SetProperty(ref clipContentAudio, value); }
        }

        public bool ShowAudio
        {
            get { return showAudio; }
            set { SetProperty(ref showAudio, value); }
        }

        public UIElement ClipToolContent
        {
            get { return clipToolContent; }
            set { SetProperty(ref clipToolContent, value); }
        }
        public UIElement PPTContent
        {
            get { return pptContent; }
            set { SetProperty(ref pptContent, value); }
        }
        public double PPTWidth
        {
            get { return pptWidth; }
            set { SetProperty(ref pptWidth, value); }
        }
        public double PPTHeight
        {
            get { return pptHeight; }
            set { SetProperty(ref pptHeight, value); }
        }

        public WindowState ResourceWinState
        {
            get { return resourceWinState; }
            set { SetProperty(ref resourceWinState, value); }
        }
        public double ResourceWinWidth
        {
            get { return resourceWinWidth; }
            set { SetProperty(ref resourceWinWidth, value); }
        }
        public double ResourceWinHeight
        {
            get { return resourceWinHeight; }
            set { SetProperty(ref resourceWinHeight, value); }
        }
        public double ResourceWinTop
        {
            get { return resourceWinTop; }
            set { SetProperty(ref resourceWinTop, value); }
        }
        public double ResourceWinLeft
        {
            get { return resourceWinLeft; }
            set { SetProperty(ref resourceWinLeft, value); }
        }

        private DelegateCommand<object> _selectedItemChanged;
        public DelegateCommand<object> SelectedItemChangedCommand =>
            _selectedItemChanged ?? (_selectedItemChanged = new DelegateCommand<object>(ExecuteSelectedItemChangedCommand));

        /// <summary>
        /// When the clip window is hidden, it sets the navigation state for the selected item, then
        /// queues the clip window to show as a dialog and clears the selection after that call
        /// returns. The resource-open click is reported with course and resource IDs whenever a
        /// parameter and a selection are present.
        /// </summary>
        void ExecuteSelectedItemChangedCommand(object parameter)
        {
            MvvmHelpers.GetImplementerFromViewOrViewModel<Views.GoCourseView>(this);
            if (parameter != null&&SelectedItem!=null)
            {
                if (!_showClipView.IsVisible)
                {
                    UpdateState(AllResItems.IndexOf(selectedItem));
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        WindowHelper.ShowDialog(_showClipView, true);
                        SelectedItem = null;

                    });
                }
                
                var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_resourceopen");
                msg.AddInfo("coursetype", "offlineclass");
                msg.AddInfo("courseId", CourseItem.ID);
                msg.AddInfo("resourceId", selectedItem.ID);
                _bigDataService.SendMessageAsync(msg);
            }
        }

        private DelegateCommand<object> _selectedItemPPTChangedCommand;
        private bool canNavUp = false;
        private bool canNavDown = false;
        private DelegateCommand upCommand;
        private DelegateCommand downCommand;

        public DelegateCommand<object> SelectedItemPPTChangedCommand =>
            _selectedItemPPTChangedCommand ?? (_selectedItemPPTChangedCommand = new DelegateCommand<object>(ExecuteSelectedItemPPTChangedCommand));

        /// <summary>
        /// Only reports the courseware-open click with the course ID and the selected item's ID;
        /// showing the content is left to the SelectedItem setter.
        /// </summary>
        void ExecuteSelectedItemPPTChangedCommand(object parameter)
        {
            MvvmHelpers.GetImplementerFromViewOrViewModel<Views.GoCourseView>(this);
            if (parameter != null && SelectedItem != null)
            {
                var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_coursewareopen");
                msg.AddInfo("coursetype", "offlineclass");
                msg.AddInfo("courseId", CourseItem.ID);
                msg.AddInfo("coursewareId", SelectedItem.ID);
                _bigDataService.SendMessageAsync(msg);
            }
        }

        private UIElement pptContent;
        private double pptWidth;
        private double pptHeight;

        private WindowState resourceWinState = WindowState.Maximized;

        private double resourceWinWidth;

        private double resourceWinHeight;

        private double resourceWinTop;

        private double resourceWinLeft;
        public string NavImage
        {
            get { return navImage; }
            set { SetProperty(ref navImage, value); }
        }

        string navImage = "/WELDEDEX.TeacherSpace.Styles;component/images/file-image.png";
        public bool CanNavUp { get => canNavUp; set => SetProperty(ref canNavUp, value); }

        public bool CanNavDown { get => canNavDown; set => SetProperty(ref canNavDown, value); }

        public DelegateCommand UpCommand =>
            upCommand ?? (upCommand = new DelegateCommand(ExecuteUpCommand));

        /// <summary>
        /// Moves to the nearest earlier item with opacity 1. For example, with opacities [1, 0.3,
        /// 1, 0.3] and index 3 selected, CanUp(3) is true and idx becomes 2, which has opacity 1,
        /// so it stops there. If no earlier item is usable, the loop does not run and the current
        /// item is selected again.
        /// </summary>
        void ExecuteUpCommand()
        {
            var idx = AllResItems.IndexOf(selectedItem);

            while (CanUp(idx))
            {
                --idx;
                var item = AllResItems[idx];
                if (item.ListOpacity == 1)
                    break;
            }
            SelectedItem = AllResItems[idx];
            UpdateState(idx);
            var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_last");
            msg.AddInfo("coursetype", "offlineclass");
            _bigDataService?.SendMessageAsync(msg);
        }
        public DelegateCommand DownCommand =>
            downCommand ?? (downCommand = new DelegateCommand(ExecuteDownCommand));
        /// <summary>
        /// True when any item before curIndex has opacity 1; at index 0 it is always false.
        /// </summary>
        private bool CanUp(int curIndex)
        {
            for(int i = 0; i < curIndex; i++) 
            {
                if (AllResItems[i].ListOpacity == 1)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when any item after curIndex has opacity 1; at the last index it is always false.
        /// </summary>
        private bool CanDown(int curIndex)
        {
            for (int i = curIndex+1; i <= AllResItems.Count - 1; i++)
            {
                if (AllResItems[i].ListOpacity == 1)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Moves to the nearest later item with opacity 1, skipping greyed items. For example, with
        /// opacities [1, 0.3, 1] and index 0 selected, it steps to 1, which is greyed, checks
        /// CanDown(1), then steps to 2 and stops.
        /// </summary>
        void ExecuteDownCommand()
        {
            var idx = AllResItems.IndexOf(selectedItem);
            while (CanDown(idx))
            {
                ++idx;
                var item = AllResItems[idx];
                if (item.ListOpacity == 1)
                    break;
            }
            SelectedItem = AllResItems[idx];
            UpdateState(idx);
            var msg = DataManager.Instance.GetMessageInfo("teacher_click_teaching_next");
            msg.AddInfo("coursetype", "offlineclass");
            _bigDataService?.SendMessageAsync(msg);
        }
        /// <summary>
        /// Enables the up and down buttons only when a usable item exists in that direction, and
        /// shows the selected item's image in the navigation bar.
        /// </summary>
        private void UpdateState(int curIndex)
        {
            CanNavUp = CanUp(curIndex);
            CanNavDown = CanDown(curIndex);
            NavImage = SelectedItem?.Image;
        }
        private ObservableCollection<PPTCommonItem> selPPTItem;
        private ObservableCollection<PPTCommonItem> allPPTItems;
        private ObservableCollection<CommonItem> _preResItems;
        private ObservableCollection<CommonItem> _midResItems;
        private ObservableCollection<CommonItem> _postResItems;
        private CommonItem selectedItem;
        private UIElement clipContent;
        private UIElement clipContentAudio;
        private bool showAudio;
        private UIElement clipToolContent;
        /// <summary>
        /// Updates an item's audio state from the player. Items are matched by resource ID, and
        /// format 1 resources are ignored. State 2 hides the audio panel if it shows this item's
        /// view; state 1 marks the item as playing and records it as LastPlayedItem; state 0 marks
        /// it as stopped. Unknown IDs and other states do nothing.
        /// </summary>
        public void AudioPlayerEventProc(AudioPlayerData data)
        {
            if (data == null || AllResItems==null)
                return;
            ResCommonItem item;
            item = AllResItems.FirstOrDefault(p => p.ID == data.ResourceId) as ResCommonItem;
            if (item == null)
            {
                return;
            }
            item.Tags.TryGetValue(RESOURCE_ITEM, out var val);
            if ((val as ResourceItem).resourceFormat == "1")
            {
                return;
            }
            if (data.PlayState == 2)
            {
                item.Tags.TryGetValue(ChildContent, out var obj);
                if (ClipContentAudio == obj)
                {
                    ShowAudio = false;
                    item.IsAudioPlaying = false;
                }
            }
            else if(data.PlayState==1)
            {
                item.IsAudioPlaying = true;
                LastPlayedItem = item;
            }
            else if (data.PlayState == 0)
            {
                item.IsAudioPlaying = false;
            }
        }

        /// <summary>
        /// Shows the audio panel again when the clicked item is the current selection, is audio,
        /// has an audio view loaded and the panel is hidden; any other click is ignored.
        /// </summary>
        public void ClickItemEventProc(ResCommonItem item)
        {
            if (selectedItem != item)
            {
                return;
            }
            if (ClipContentAudio != null && !ShowAudio && IsAudio(selectedItem))
            {
                    ShowAudio =true;
            }
        }
        /// <summary>
        /// Shows the given item synchronously on the UI dispatcher. A courseware whose local file
        /// exists opens in a local PPT view; if that fails it falls back to its browser view. Word
        /// and Excel views go into the PPT area after a check for Office or WPS; audio goes to the
        /// audio panel; anything else becomes ClipContent. The tool panel is shown only when the
        /// item has a tool view, and the navigation state is refreshed at the end.
        /// </summary>
        private void UpdateContentView(CommonItem curItem)
        {
            if (curItem == null)
                return;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var showLocalView = false;
                if (curItem is PPTCommonItem pptItem)
                {
                    ClipContent = null;
                    var course = CourseItem;
                    var filename = course.GetResourceItem(curItem.ID)?.LocalFile;
                    var ppt = pptItem.LocalPPTView?.DataContext as PPTViewModel;
                    // A courseware counts as local until its PPT view model reports that it
                    // failed, so a failed local load makes later selections use the browser view.
                    if (ppt != null)
                        pptItem.IsLocalPPT = ppt.IsSuccess;
                    else
                        pptItem.IsLocalPPT = true;
                    if (pptItem.IsLocalPPT)
                    {
                        if (File.Exists(filename))
                        {
                            IsShowLocalPPT = true;
                            showLocalView = true;
                            // A new local PPT view is created only when switching to a different
                            // courseware; the previous one is notified first, and reselecting the
                            // same item reuses its view.
                            if (LastOpenedPPTItem != pptItem)
                            {
                                var lastView = LastOpenedPPTItem?.LocalPPTView?.DataContext as INotifyToView;
                                lastView?.Notify(lastView);
                                pptItem.LocalPPTView = _container.Resolve<PPTView>();
                                ppt = pptItem.LocalPPTView.DataContext as PPTViewModel;
                                ppt.FileName = filename;
                                ppt.NotifyHandler += PptViewModel_NotifyHandler;
                                LastOpenedPPTItem = pptItem;
                            }
                        }
                    }
                    else
                    {
                        showLocalView = false;
                    }
                    // Assigned even when no local view was created, in which case the PPT area
                    // receives the item's LocalPPTView, which may be null.
                    PPTContent = pptItem.LocalPPTView;
                }
                if (!showLocalView)
                {
                    var ItemIsAudio = IsAudio(curItem);

                    curItem.Tags.TryGetValue(ChildContent, out var objClip);
                    var childContentView =objClip as UIElement;

                    if (!ItemIsAudio)
                    {
                        if (childContentView is WordView || childContentView is ExcelView)
                        {
                            // The tips dialog is shown when no Office or WPS is registered, but
                            // the Word or Excel view is still placed afterwards.
                            if (!DataManager.Instance.IsRegeditHaveOfficeOrWps())
                            {
                                TipsView = _container.Resolve<TipsView>();
                                TipsView.ViewModel.Info = "该电脑没有可用的打开方式（微软office或wps）。请先安装微软office或wps";
                                TipsView.ViewModel.ShowCancel = false;
                                TipsView.ViewModel.YesButton = "知道了";
                                TipsView.ShowDialog();
                            }
                            // The stored content view is read again as a UIElement, and the PPT
                            // area is used only when it is a Word or Excel view.
                            ParametersExtensions.TryGetValue<UIElement>(curItem.Tags, ChildContent, out var officeView);
                            if (officeView != null && (officeView is ExcelView || officeView is WordView))
                            {
                                IsShowLocalPPT = true;
                                PPTContent = officeView;
                                if (ClipContent != null)
                                    ClipContent.Visibility = System.Windows.Visibility.Collapsed;
                                VisibleToolControl = System.Windows.Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            IsShowLocalPPT = false;
                            ClipContent = childContentView;
                            ClipContent.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else
                    {
                        ClipContentAudio = childContentView;
                       ShowAudio =true;                   
                    }
                    // Cleared first so the binding updates even if the next item uses the same
                    // tool view.
                    ClipToolContent = null;

                    curItem.Tags.TryGetValue(ToolContent, out var objTool);
                    ClipToolContent = objTool as UIElement;

                    if (ClipToolContent != null)
                    {
                        VisibleToolControl = System.Windows.Visibility.Visible;

                    }
                    else
                    {
                        VisibleToolControl = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    // A local PPT is showing, so the browser clip and tool panel are hidden.
                    if (ClipContent != null)
                        ClipContent.Visibility = System.Windows.Visibility.Collapsed;
                    VisibleToolControl = System.Windows.Visibility.Collapsed;
                }
                 var idx = AllResItems.IndexOf(selectedItem);
                UpdateState(idx);
            });
        }
        /// <summary>
        /// Reacts to a local PPT view model finishing. On failure, if the failing view model
        /// belongs to the selected courseware, the content is shown again. Because its IsSuccess is
        /// now false, UpdateContentView marks the item as not local and shows the browser view. The
        /// error is then saved and reported with the file name, resource ID and error type.
        /// </summary>
        private void PptViewModel_NotifyHandler(object sender, object e)
        {
            var args = e as FileEventArgs;
            if (args != null)
            {
                PPTCommonItem curSelItem = null;
                if (!args.IsSuccess)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        curSelItem = SelectedItem as PPTCommonItem;
                        // ReferenceEquals ensures that only a failure from the selected
                        // courseware's own view model triggers the reload; failures from earlier
                        // views are only logged.
                        if (ReferenceEquals(curSelItem?.LocalPPTView?.DataContext as PPTViewModel, sender))
                            UpdateContentView(selectedItem);
                    });
                    _auditingStoreService.SaveErrorAsync(new Exception("打开本地ppt失败 " + args.ErrorMsg), "打开本地ppt失败", args.FileName, "");
                    var msg = DataManager.Instance.GetMessageInfo("teacher_click_attendclass", "PptViewModel_NotifyHandler", "");
                    msg.AddInfo("courseId", CourseItem.ID);
                    msg.AddInfo("resourceId", curSelItem != null ? curSelItem.ResourceId : "");
                    msg.AddInfo("ppttype", "web");
                    msg.AddInfo("ppterror", args.ErrorType);
                    new BigDataService().SendMessageAsync(msg);
                }
            }
        }
        /// <summary>
        /// Looks up the resource stored under RESOURCE_ITEM and applies the resource check; items
        /// with no stored resource are not audio.
        /// </summary>
        private bool IsAudio(CommonItem curItem)
        {
            if (curItem == null)
                return false;
            bool result = false;
            object val1 = null;
            if (curItem.Tags.TryGetValue(RESOURCE_ITEM, out val1))
            {
                ResourceItem item = val1 as ResourceItem;
                result=IsAudio(item);
            }
            return result;
        }
        /// <summary>
        /// Format 2, or format 6 with coverFileId "mp3", counts as audio when the local file
        /// exists. Without a local file, format 2 still counts unless the resource's unitId is one
        /// of the three listed values; other formats are not audio.
        /// </summary>
        private bool IsAudio(ResourceItem resItem)
        {
            if (resItem != null)
            {
                bool hasFile =File.Exists(GetClipFileName(resItem));
                if ((resItem.resourceFormat == "2" || (resItem.resourceFormat == "6" && resItem.coverFileId == "mp3")) && hasFile)
                {
                    return true;
                }
                var excludedUnitIds = new List<string>
                {
                    "52a038bd005847aeaf38fd6216ef74fc",
                    "6861993f099b4e9d8dd4fb35b01ec8cb",
                    "9b81a6c335cf45efa05e1e62b36fa382"
                };
                // Example: a format 2 resource with no local file and a unitId outside the list
                // returns true, while the same resource with a listed unitId returns false.
                if (resItem.resourceFormat == "2" && !excludedUnitIds.Contains(resItem.unitId))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
