/*
 * Collects the details of a new user resource (file, content type, file format, textbook chapter
 * and sharing scope) and saves it on a background worker. Window_Loaded builds a
 * CreateResViewModel from the constructor parameter, sets the branch-specific labels, fills the
 * two type panels through InitPanelData, works out the network state and wires the handlers. The
 * view model is the shared state: the radio buttons, the share checkboxes, the group control and
 * the chapter picker all write into it. btnCommint_Click validates and starts mSaveWorker.
 * MSaveWorker_DoWork adds the selected group ids and calls SaveRes, and
 * MSaveWorker_RunWorkerCompleted logs a tracker event, reports the outcome and, on success, raises
 * the event and callbacks and closes the window. Callers must set the public properties before the
 * window loads, because Window_Loaded and InitPanelData read them there.
 */
#region


using SELMELIO.Utilities;
using Newtonsoft.Json;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using lanvoto.utility.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SELMELIO.Controls;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using SELMELIO.Windows;
using SELMELIO.DataAnalytics.Tracker;
using SELMELIO.Enums;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Text;
using System.IO;
using SELMELIO.WinAPI;
using Window = System.Windows.Window;
using TextBox = System.Windows.Controls.TextBox;

#endregion

namespace lanvoto.reader.View
{
    /// <summary>
    /// 新建资源窗口
    /// </summary>
    public partial class CreateNewRes : SDKBaseWindow
    {
        /// <summary>
        /// Signature of CreatedUserResourceEvent, which is raised once after a successful save with
        /// the saved model.
        /// </summary>
        public delegate void CreatedUserResourceHandle(UserResourceModel newUserResMdl);

        /// <summary>
        /// Signature of NotifyWebAddResInfoCallBack; on success it receives the new id, title,
        /// format, size (converted with ToString) and file path.
        /// </summary>
        public delegate void NotifyWebAddResInfo(string resId, string resTitle, string resFormat, string resSize, string resPath);

        /// <summary>
        /// Prefix for tracker positions; MSaveWorker_RunWorkerCompleted appends its own method name
        /// to it to build the event's FromPos.
        /// </summary>
        private static readonly string mClassPath = TrackerUtils.GetClassOrMethodFullPath(new[] { "lantevan", "sdk", "reader", "View", "CreateNewRes" });
        public event CreatedUserResourceHandle CreatedUserResourceEvent;

        /// <summary>
        /// When false, Window_Loaded collapses the first two grid rows and hides the file selection
        /// area, so the resource is created without a file picked here.
        /// </summary>
        public bool IsNeedSelectFile { get; set; } = true;

        /// <summary>
        /// Only gates the messages for save failure, save success and exceptions during submit;
        /// validation messages and load errors are shown regardless.
        /// </summary>
        public bool IsShowMessageWindow
        {
            get => isShowMessageWindow;
            set => isShowMessageWindow = value;
        }

        /// <summary>
        /// The caller's online flag. Window_Loaded reads it once and ANDs it with the global
        /// internet state, so changing it after load has no effect.
        /// </summary>
        public bool IsOnline
        {
            get => mIsOnline;
            set => mIsOnline = value;
        }

        /// <summary>
        /// Copied into the view model during Window_Loaded; a value assigned after load does not
        /// reach the view model.
        /// </summary>
        public UploadData UploadDataCallback { get; set; }

        public NotifyWebAddResInfo NotifyWebAddResInfoCallBack { get; set; }

        public ActivityResSetData ActivityResSetDataCallBack { get; set; }

        /// <summary>
        /// Called after a successful save with ToolNum and the new resource id; like
        /// ActivityResSetDataCallBack it is started with BeginInvoke rather than called directly.
        /// </summary>
        public ActivityResSetData ActivityUploadResCallBack { get; set; }

        /// <summary>
        /// Passed as the first argument to both activity callbacks after a successful save.
        /// </summary>
        public string ToolNum { get; set; }

        /// <summary>
        /// Invoked with this window as its argument when the group control raises CreateGroupClick.
        /// </summary>
        public CreateGroupData CreateGroupDataCallBack { get; set; }

        /// <summary>
        /// Id of the file-format entry to pre-check on load. It is ignored when empty or when no
        /// entry in the format list has that Id.
        /// </summary>
        public string InitZyFormat { get; set; }

        public string InitZyLx { get; set; }
        /// <summary>
        /// Opaque value passed back unchanged as the second argument of FinishCallback.
        /// </summary>
        public object DataInfo { get; set; }

        /// <summary>
        /// Started with BeginInvoke after a successful save, receiving the saved model and
        /// DataInfo.
        /// </summary>
        public Action<UserResourceModel, object> FinishCallback { get; set; }
        private bool isShowMessageWindow = true;

        /// <summary>
        /// Created in Window_Loaded; every handler below assumes load has already run and this is
        /// non-null.
        /// </summary>
        private ViewModel.CreateResViewModel mCreateResVM;
        private CreateNewResParamter mBookInfo;
        /// <summary>
        /// Models behind the content-type radio buttons, in the same order as the buttons in
        /// zyLxPanel; click handlers find the selection by reading IsChecked here.
        /// </summary>
        private List<ZyTypeModel> LstZyLx { get; set; } = new List<ZyTypeModel>();

        /// <summary>
        /// Models behind the file-format radio buttons in zygsPanel, filled the same way as
        /// LstZyLx.
        /// </summary>
        private List<ZyTypeModel> LstZyFormat { get; set; } = new List<ZyTypeModel>();

        /// <summary>
        /// The chapter picker that is currently open. When it is non-null, btnSelectBook_Click
        /// closes the picker instead of opening another; the picker's Closed handler resets this to
        /// null.
        /// </summary>
        private TextbookSelectChapter mSelectChapterWin;

        /// <summary>
        /// 信号量
        /// </summary>
        private ManualResetEvent mReset = new ManualResetEvent(true);

        /// <summary>
        /// 网络状态
        /// </summary>
        private bool mInternetState;

        /// <summary>
        /// Backing field of IsOnline. It defaults to true, so a caller that never sets the property
        /// gets the global internet state alone.
        /// </summary>
        private bool mIsOnline = true;

        /// <summary>
        /// Created in Window_Loaded with cancellation support. Its IsBusy flag is the guard against
        /// submitting twice and against cancelling an idle worker.
        /// </summary>
        private BackgroundWorker mSaveWorker;

        /// <summary>
        /// Only stores the parameter. The view model and all UI data are built later in
        /// Window_Loaded, once named elements and resources are available.
        /// </summary>
        public CreateNewRes(CreateNewResParamter _bookInfo)
        {
            InitializeComponent();
            mBookInfo = _bookInfo;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sets the branch-specific caption and sharing options; branches not listed keep
                // the XAML defaults. For digitalBook the share grid is collapsed, which also skips
                // the group list load below because that branch requires grid_share to be visible.
                switch (SdkConstants.PROJECT_BRANCH_TYPE)
                {
                    case ProjectBranchEnum.digitalBook:
                        grid_share.Visibility = Visibility.Collapsed;
                        tb_share.Visibility = Visibility.Collapsed;
                        lblInfo.Text= "育知数字教材的资源上传规定";
                        break;
                    case ProjectBranchEnum.sheIndex:
                        chGroup.Content = "班级群组";
                        break;
                    case ProjectBranchEnum.digitalCampus:
                        lblInfo.Text = "育知数字校园-备授课系统的资源上传规定";
                        break;
                    case ProjectBranchEnum.sheNoIndex:
                        chGroup.Content = "班级群组";
                        break;
                    case ProjectBranchEnum.lantevanEnglish:
                        lblInfo.Text = "育知英语教学系统资源上传规定";
                        break;
                    case ProjectBranchEnum.jqInfoTech:
                        lblInfo.Text = "育知信息技术教学系统的资源上传规定";
                        break;
                    case ProjectBranchEnum.guangxi:
                        lblInfo.Text = "星河教学通资源上传规定";
                        break;
                }

                // The view model must exist and be the DataContext before InitPanelData runs,
                // because that method writes SelectZylx and SelectZyFormat into it.
                mCreateResVM = new CreateResViewModel(mBookInfo);
                DataContext = mCreateResVM;
                mCreateResVM.UploadDataCallback = UploadDataCallback;
                //创建类型默认选择
                InitPanelData();

                // The effective state is true only when both the caller and CommonParamter report
                // online. When it is false, every sharing control is disabled, and SaveRes later
                // receives this same value.
                mInternetState = IsOnline;
                if (mInternetState) mInternetState = CommonParamter.Instance.GetInternetState;
                if (!mInternetState)
                {
                    chSameSchool.IsEnabled = false;
                    chGroup.IsEnabled = false;
                    btnGroupExtend.IsEnabled = false;
                }
                else if (grid_share.Visibility == Visibility.Visible && chGroup.Visibility == Visibility.Visible && btnGroupExtend.Visibility == Visibility.Visible)
                {
                    //获取群组信息
                    bool b = ucGroupInfo.InitGroupList(CommonParamter.Instance.LoginUserId, mCreateResVM.UserResModel.GroupIds);
                    // For these three branches, a failed group load is fatal and closes the
                    // window; other branches ignore the result of InitGroupList here.
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.smartteaching
                        || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.jqInfoTech
                        || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.guangxi)
                    {
                        // Returning here means the handlers and the worker below are never set up
                        // for a window that is already closing.
                        if (!b)
                        {
                            CustomMessageBox.Info("获取群组信息失败", "确定", "", this, WindowStartupLocation.CenterOwner);
                            Close();
                            return;
                        }
                    }
                }

                // Deactivation closes the rules popup so that it does not float over other
                // windows.
                Deactivated += CreatNewRes_Deactivated;
                ucGroupInfo.SingleCheckBoxChecked += UcGroupInfo_SingleCheckBoxChecked;
                ucGroupInfo.SingleUnCheckBoxChecked += UcGroupInfo_SingleUnCheckBoxChecked;
                ucGroupInfo.CreateGroupClick += UcGroupInfo_CreateGroupClick;
                // The worker is created only after the view model so that DoWork and
                // RunWorkerCompleted can rely on mCreateResVM.
                mSaveWorker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = true
                };
                mSaveWorker.DoWork += MSaveWorker_DoWork;
                mSaveWorker.RunWorkerCompleted += MSaveWorker_RunWorkerCompleted;
                // A user for whom CheckUserIsCreated returns true gets the agreement box
                // pre-checked.
                if (mCreateResVM.CheckUserIsCreated(CommonParamter.Instance.LoginUserId))
                {
                    chAgree.IsChecked = true;
                }

                //右键创建资源隐藏文件选择控件
                if (!IsNeedSelectFile)
                {
                    // Zero-height rows hide the file selection controls without removing them from
                    // the layout tree.
                    row0.Height = new GridLength(0);
                    row1.Height = new GridLength(0);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure during setup is logged, reported and closes the window, so a
                // half-initialised window is not left open.
                LogHelper.Instance.Error(ex.ToString());
                CustomMessageBox.Info("初始化数据失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                Close();
            }
        }

        /// <summary>
        /// Builds both radio panels. Content types and file formats come from
        /// CommonHandle.GetConstDataReal (codes 2001/2002 for the English branch, 1020/1014
        /// otherwise), and each falls back to a built-in list when the result is null or empty.
        /// Every entry becomes a ZyTypeModel bound two-way to one RadioButton. The click handlers
        /// then take the first model whose IsChecked is true as the selection. Finally the entries
        /// named by InitZyLx and InitZyFormat are pre-checked.
        /// </summary>
        private void InitPanelData()
        {
            MetaList contentMetaList = null;
            MetaList fileMList = null;
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.lantevanEnglish)
            {
                contentMetaList = CommonHandle.GetConstDataReal(2001, "资源内容类型");
                if (contentMetaList == null || contentMetaList.Count == 0)
                {
                    contentMetaList = new MetaList
                    {
                        new MetaModel { Id = "101", Value = "教学设计" },
                        new MetaModel { Id = "102", Value = "语言练习" },
                        new MetaModel { Id = "103", Value = "写作练习" },
                        new MetaModel { Id = "104", Value = "阅读练习" },
                        new MetaModel { Id = "105", Value = "语法练习" },
                        new MetaModel { Id = "106", Value = "教学素材" }
                    };
                }

                fileMList = CommonHandle.GetConstDataReal(2002, "电子文件类型");
                if (fileMList == null || fileMList.Count == 0)
                {
                    fileMList = new MetaList
                    {
                        new MetaModel { Id = "101", Value = "word" },
                        new MetaModel { Id = "102", Value = "pdf" },
                        new MetaModel { Id = "103", Value = "图片" },
                        new MetaModel { Id = "104", Value = "音频" },
                        new MetaModel { Id = "105", Value = "视频" },
                        new MetaModel { Id = "106", Value = "h5动画" }
                    };
                }
            }
            else
            {
                contentMetaList = CommonHandle.GetConstDataReal(1020, "资源内容类型");
                if (contentMetaList == null || contentMetaList.Count == 0)
                {
                    contentMetaList = new MetaList
                    {
                        new MetaModel { Id = "01", Value = "教材解析" },
                        new MetaModel { Id = "02", Value = "教学设计" },
                        new MetaModel { Id = "06", Value = "测试评价" },
                        new MetaModel { Id = "08", Value = "教学素材" },
                        new MetaModel { Id = "99", Value = "其他" }
                    };
                }


                fileMList = CommonHandle.GetConstDataReal(1014, "电子文件类型");

                if (fileMList == null || fileMList.Count == 0)
                {
                    fileMList = new MetaList();
                    // For the two information-technology branches a source-code entry with Id 201
                    // is added. It goes first in both the fallback list and the fetched list
                    // (through Insert at 0), so it is always the first format button.
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.jqInfoTech
                        || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.infoTech)
                        fileMList.Add(new MetaModel { Id = "201", Value = "源代码" });
                    fileMList.Add(new MetaModel { Id = "01", Value = "文本" });
                    fileMList.Add(new MetaModel { Id = "02", Value = "图片" });
                    fileMList.Add(new MetaModel { Id = "04", Value = "音频" });
                    fileMList.Add(new MetaModel { Id = "05", Value = "视频" });
                    fileMList.Add(new MetaModel { Id = "09", Value = "动画" });
                    fileMList.Add(new MetaModel { Id = "10", Value = "课件" });
                    fileMList.Add(new MetaModel { Id = "99", Value = "微课" });
                }
                else
                {
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.jqInfoTech
                        || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.infoTech)
                        fileMList.Insert(0, new MetaModel { Id = "201", Value = "源代码" });
                }
            }

            // The panels are emptied before the buttons are added, so the UI holds only the
            // buttons built in this call.
            zygsPanel.Children.Clear();
            zyLxPanel.Children.Clear();

            // Content-type buttons are 80 wide and format buttons 50 wide; otherwise the two loops
            // are the same apart from the click handler and the target panel and list.
            foreach (var model in contentMetaList)
            {
                ZyTypeModel zyTypeModel = new ZyTypeModel
                {
                    Id = model.Id,
                    ShowText = model.Value,
                    IsChecked = false
                };


                // None of the buttons sets a GroupName, so WPF groups them by parent panel: at
                // most one content type and one format can be checked at a time.
                RadioButton rabtn = new RadioButton()
                {
                    Width = 80,
                    Height = 32,
                    Margin = new Thickness(0, 0, 5, 0),
                    Style = ((Style)FindResource("ButtonRadioButtonStyle"))
                };
                rabtn.Click += RaLXBtn_Click;
                rabtn.SetBinding(ContentProperty, new System.Windows.Data.Binding("ShowText") { Source = zyTypeModel });
                // The two-way binding is what lets the click handlers read the selection from the
                // model list, and what lets code that sets a model's IsChecked move the radio
                // button.
                rabtn.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsChecked")
                {
                    Source = zyTypeModel,
                    Mode = System.Windows.Data.BindingMode.TwoWay
                });
                zyLxPanel.Children.Add(rabtn);
                LstZyLx.Add(zyTypeModel);

            }

            foreach (var model in fileMList)
            {
                ZyTypeModel zyTypeModel = new ZyTypeModel
                {
                    Id = model.Id,
                    ShowText = model.Value,
                    IsChecked = false
                };

                RadioButton rabtn = new RadioButton()
                {
                    Width = 50,
                    Height = 32,
                    Margin = new Thickness(0, 0, 5, 0),
                    Style = ((Style)FindResource("ButtonRadioButtonStyle"))
                };
                rabtn.Click += RaFormateBtn_Click;
                rabtn.SetBinding(ContentProperty, new System.Windows.Data.Binding("ShowText") { Source = zyTypeModel });
                rabtn.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsChecked")
                {
                    Source = zyTypeModel,
                    Mode = System.Windows.Data.BindingMode.TwoWay
                });
                zygsPanel.Children.Add(rabtn);
                LstZyFormat.Add(zyTypeModel);
            }

            // Example: in the non-English fallback list, an InitZyLx of "02" matches 教学设计; that
            // model is checked and becomes SelectZylx. An Id absent from the list leaves nothing
            // selected.
            if (!string.IsNullOrEmpty(InitZyLx) && LstZyLx.Any(a => a.Id == InitZyLx))
            {
                LstZyLx.Where(a => a.Id == InitZyLx).First().IsChecked = true;
                mCreateResVM.SelectZylx = LstZyLx.Where(a => a.IsChecked)?.FirstOrDefault();
            }

            if (!string.IsNullOrEmpty(InitZyFormat) && LstZyFormat.Any(a => a.Id == InitZyFormat))
            {
                LstZyFormat.Where(a => a.Id == InitZyFormat).First().IsChecked = true;
                mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.IsChecked)?.FirstOrDefault();
            }
        }

        /// <summary>
        /// By the time Click fires, the two-way binding has already set the clicked model's
        /// IsChecked. The first checked model is therefore the clicked one; if none is checked, the
        /// selection becomes null.
        /// </summary>
        private void RaFormateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.IsChecked)?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"资源格式类型选择失败：{ex}。");
            }
        }

        /// <summary>
        /// Same as RaFormateBtn_Click, but for the content-type list and SelectZylx.
        /// </summary>
        private void RaLXBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mCreateResVM.SelectZylx = LstZyLx.Where(a => a.IsChecked)?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error($"资源类型选择失败：{ex}。");
            }
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending on a running save. RunWorkerCompleted checks
        /// that flag and skips the success path, so a save still finishing after close does not
        /// fire the callbacks.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
                if (mSaveWorker.IsBusy)
                {
                    mSaveWorker.CancelAsync();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Only a press that is still down starts DragMove, which lets the user move the borderless
        /// window by its title area.
        /// </summary>
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// SelectResFile returns messages rather than a path. Null or empty means a file was
        /// accepted and stored in SelectFilePath. One element is an error to show as is. More than
        /// one element is treated as the over-300M case. After success, the format, and usually the
        /// content type, are chosen from the file extension.
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string[] arr = mCreateResVM.SelectResFile();
                if (arr != null && arr.Length > 0)
                {
                    if (arr.Length == 1)
                    {
                        CustomMessageBox.Info(arr[0], "确定", "", this, WindowStartupLocation.CenterOwner);
                    }
                    else
                    {
                        WatermarkMessageBox.Info("请压缩或重新选择文件", "您选择的文件大于300M", "确定", "", this);
                    }
                }
                else
                {
                    //选择电子文件时，自动选择电子文件类型
                    var fileFormat = Path.GetExtension(mCreateResVM.SelectFilePath)?.ToLower();

                    //英语教学分支不进行自动选择
                    if (SdkConstants.PROJECT_BRANCH_TYPE != ProjectBranchEnum.lantevanEnglish && !string.IsNullOrEmpty(mCreateResVM.SelectFilePath))
                    {
                        // Each extension group maps to a fixed format Id: text 01, audio 04, video
                        // 05, picture 02, courseware 10. Anything else looks up Id "100". Neither
                        // fallback list contains that Id, so SelectZyFormat becomes null unless
                        // the fetched list has such an entry.
                        if (mCreateResVM.mLstTextType.Contains(fileFormat))
                            mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.Id == "01").FirstOrDefault();
                        else if (mCreateResVM.mLstAudioType.Contains(fileFormat))
                            mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.Id == "04").FirstOrDefault();
                        else if (mCreateResVM.mLstVideoType.Contains(fileFormat))
                            mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.Id == "05").FirstOrDefault();
                        else if (mCreateResVM.mLstPictureType.Contains(fileFormat))
                            mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.Id == "02").FirstOrDefault();
                        else if (mCreateResVM.mLstCoursewareType.Contains(fileFormat))
                            mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.Id == "10").FirstOrDefault();
                        else
                            mCreateResVM.SelectZyFormat = LstZyFormat.Where(a => a.Id == "100").FirstOrDefault();
                        // Setting IsChecked on the model moves the matching radio button through
                        // the binding, so the panel shows the automatic choice.
                        if (mCreateResVM.SelectZyFormat != null)
                            mCreateResVM.SelectZyFormat.IsChecked = true;

                        // Outside digitalBook, the content type is forced to Id 08 (教学素材 in the
                        // fallback list). On digitalBook, whatever SelectZylx already held is
                        // simply re-checked.
                        if (SdkConstants.PROJECT_BRANCH_TYPE != ProjectBranchEnum.digitalBook)
                        {
                            mCreateResVM.SelectZylx = LstZyLx.Where(a => a.Id == "08").FirstOrDefault();
                        }
                        if (mCreateResVM.SelectZylx != null)
                            mCreateResVM.SelectZylx.IsChecked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }
        
        /// <summary>
        /// Closing before reopening makes the popup show again even when it is already open.
        /// Marking the event handled stops it bubbling further, so an ancestor handler such as
        /// root_MouseLeftButtonDown cannot close it again.
        /// </summary>
        private void lblInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitUploadRules();
            popInfo.IsOpen = false;
            popInfo.IsOpen = true;
            e.Handled = true;
        }
        /// <summary>
        /// The rules text is built once and cached in tBlkUploadRules. Later calls return as soon
        /// as the text block is non-empty. WorkCallFlg on the book parameter narrows the listed
        /// formats, and the jqInfoTech branch adds .py to the list.
        /// </summary>
        private void InitUploadRules()
        {
            if (!string.IsNullOrEmpty(tBlkUploadRules.Text))
            {
                return;
            }


            var sb = new StringBuilder();
            sb.Append("1. 您可以上传日常积累和撰写的教育教学资料，如教学设计、课件等，单个文件上传需小于300M，");
            if (mBookInfo != null && mBookInfo.WorkCallFlg)
            {
                sb.Append("支持多种文件格式：doc/docx，pdf，jpeg/jpg，png，bmp，mp3，mp4");
            }
            else
            {
                sb.Append("支持多种文件格式：doc/docx，ppt/pptx，xls/xlsx，vsd，pot，pps，rtf，wps，et，");
                sb.Append(" dps，pdf，txt，epub，wav， mp3，midi，wma，mpeg，avi，rm，rmvb，wmv,asf，mov，flv，");
                sb.Append(" 3gp，dat，jpeg/jpg，bmp，png，gif，mkv，mmap，mmp，xmind，gsp，ggb，dwg，ppsx，enbx");
            }
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.jqInfoTech)
            {
                sb.Append(", .py");
            }
            sb.Append(Environment.NewLine);

            sb.Append("2. 请勿上传与教育教学无关的内容，一经发现将被移除");
            sb.Append(Environment.NewLine);

            switch (SdkConstants.PROJECT_BRANCH_TYPE)
            {
                case ProjectBranchEnum.digitalCampus:
                    sb.Append("3. 上传涉及侵权内容的文件将会被移除。如何判断文件是否侵权？请查看育知数字校园-备授课系统用户许可及服务协议");
                    break;
                case ProjectBranchEnum.lantevanEnglish:
                    // The English branch discards everything appended so far and writes its own
                    // items 1 to 3, so WorkCallFlg has no effect there. Item 4 is appended
                    // afterwards for every branch.
                    sb.Clear();
                    sb.Append("1. 您可以上传日常积累和撰写的教育教学资料，如教学设计、课件等，单个文件上传需小于300M，");
                    sb.Append("支持多种文件格式：doc/docx，pdf，jpeg/jpg，png，bmp，mp3，mp4");
                    sb.Append(Environment.NewLine);
                    sb.Append("2. 请勿上传与教育教学无关的内容，一经发现将被移除");
                    sb.Append(Environment.NewLine);
                    sb.Append("3. 上传涉及侵权内容的文件将会被移除。如何判断文件是否侵权？请查看育知英语教学系统用户许可及服务协议");
                    break;
                case ProjectBranchEnum.jqInfoTech:
                    sb.Append("3. 上传涉及侵权内容的文件将会被移除。如何判断文件是否侵权？请查看育知信息技术教学系统用户许可及服务协议");
                    break;
                case ProjectBranchEnum.guangxi:
                    sb.Append("3. 上传涉及侵权内容的文件将会被移除。如何判断文件是否侵权？请查看星河教学通用户许可及服务协议");
                    break;
                default:
                    sb.Append("3. 上传涉及侵权内容的文件将会被移除。如何判断文件是否侵权？请查看育知智慧教学平台用户许可及服务协议");
                    break;
            }
            sb.Append(Environment.NewLine);
            sb.Append("4. 为营造绿色网络环境，严禁上传含有淫秽色情及低俗信息等文档，让我们一起携手共同打造和谐健康的教学平台");
            tBlkUploadRules.Text = sb.ToString();
        }

        /// <summary>
        /// Any unhandled left click on this element closes the rules popup.
        /// </summary>
        private void root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popInfo.IsOpen = false;
        }

        /// <summary>
        /// Keeps the three sharing choices consistent. Turning on school or group sharing clears
        /// "not shared". "Not shared" is set again whenever school sharing is off, group sharing is
        /// off and no group is selected. The handler reads the view model flags, so it relies on
        /// the checkbox bindings having already applied the click.
        /// </summary>
        private void ChBoxShare_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null) return;
            switch (checkBox.Name)
            {
                case "chSameSchool":
                    if (mCreateResVM.ShareSameSchoolRes)
                    {
                        mCreateResVM.NotShareRes = false;
                    }
                    else
                    {
                        if (!mCreateResVM.ShareGroupRes && !ucGroupInfo.GetGroupSelected())
                        {
                            mCreateResVM.NotShareRes = true;
                        }
                    }
                    break;
                case "chGroup":
                    if (mCreateResVM.ShareGroupRes)
                    {
                        ucGroupInfo.SetAllGroupList(true);
                        mCreateResVM.NotShareRes = false;
                    }
                    else
                    {
                        ucGroupInfo.SetAllGroupList(false);
                        if (!mCreateResVM.ShareSameSchoolRes)
                        {
                            mCreateResVM.NotShareRes = true;
                        }
                        gridGroupInnfoPop.IsOpen = false;
                    }
                    break;
                case "chNotShare":
                    if (mCreateResVM.NotShareRes)
                    {
                        mCreateResVM.ShareGroupRes = false;
                        ucGroupInfo.SetAllGroupList(false);
                        mCreateResVM.ShareSameSchoolRes = false;
                        gridGroupInnfoPop.IsOpen = false;
                    }
                    else
                    {
                        // Unchecking chNotShare while nothing else is shared turns it straight
                        // back on, so a resource is never left with no sharing state at all.
                        if (!mCreateResVM.ShareGroupRes && !ucGroupInfo.GetGroupSelected() && !mCreateResVM.ShareSameSchoolRes)
                        {
                            mCreateResVM.NotShareRes = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The button's Tag records whether the group popup is open ("1") or closed. The arrow is
        /// rotated 270 degrees when closed and 0 when open. When opening, three branches reload the
        /// group list and report a failure; other branches call GetGroups and stay closed silently
        /// if it fails.
        /// </summary>
        private void btnGroupExtend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (btnGroupExtend.Tag != null && btnGroupExtend.Tag.ToString() == "1")
                {
                    gridGroupInnfoPop.IsOpen = false;
                    btnGroupExtend.Tag = "0";
                    TransformGroup tfGroup = new TransformGroup();
                    RotateTransform angle = new RotateTransform(270);
                    tfGroup.Children.Add(angle);
                    btnGroupExtend.RenderTransform = tfGroup;
                }
                else
                {
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.smartteaching
                        || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.jqInfoTech
                        || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.guangxi)
                    {
                        if (!ucGroupInfo.InitGroupList(CommonParamter.Instance.LoginUserId, mCreateResVM.UserResModel.GroupIds))
                        {
                            CustomMessageBox.Info("获取群组信息失败", "确定", "", this, WindowStartupLocation.CenterOwner);
                            return;
                        }
                    }
                    else
                    {
                        if (!ucGroupInfo.GetGroups())
                            return;
                    }

                    gridGroupInnfoPop.IsOpen = true;
                    btnGroupExtend.Tag = "1";
                    TransformGroup tfGroup = new TransformGroup();
                    RotateTransform angle = new RotateTransform(0);
                    tfGroup.Children.Add(angle);
                    btnGroupExtend.RenderTransform = tfGroup;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("点击群组获取群组数据失败：" + ex);
            }
        }

        /// <summary>
        /// Selecting any single group implies group sharing and clears "not shared".
        /// </summary>
        private void UcGroupInfo_SingleCheckBoxChecked(object sender, EventArgs e)
        {
            mCreateResVM.ShareGroupRes = true;
            mCreateResVM.NotShareRes = false;
        }

        /// <summary>
        /// Only the removal of the last selected group turns off group sharing. "Not shared" is set
        /// only if school sharing is also off.
        /// </summary>
        private void UcGroupInfo_SingleUnCheckBoxChecked(object sender, EventArgs e)
        {
            if (!ucGroupInfo.GetGroupSelected())
            {
                mCreateResVM.ShareGroupRes = false;
                if (!mCreateResVM.ShareSameSchoolRes)
                {
                    mCreateResVM.NotShareRes = true;
                }
            }
        }

        /// <summary>
        /// A second click while a save is running is ignored. Moving focus to the button lets a
        /// text box whose binding updates on lost focus push its value into the view model before
        /// CheckResInfo runs. CheckResInfo returns a non-empty message when something is invalid.
        /// </summary>
        private void btnCommint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mSaveWorker.IsBusy)
                {
                    return;
                }

                btnCommint.Focus();
                var result = mCreateResVM.CheckResInfo();
                if (!string.IsNullOrEmpty(result))
                {
                    CustomMessageBox.Info(result, "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }

                // This blocks a save that asks for group sharing only, when no group is selected
                // in the group control.
                if (mCreateResVM.ShareGroupRes && !mCreateResVM.ShareSameSchoolRes && !mCreateResVM.NotShareRes && !ucGroupInfo.GetGroupSelected())
                {
                    CustomMessageBox.Info("对不起您还没有加入任何群组！", "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }

                // The waiting overlay stays visible until RunWorkerCompleted hides it, whatever
                // the outcome.
                gridWaiting.Visibility = Visibility.Visible;
                mSaveWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                if (IsShowMessageWindow)
                {
                    CustomMessageBox.Info("新建资源失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. The DoWork arguments are handed to the view model so that
        /// SaveRes can report through them. The group ids are read here, just before saving, so the
        /// final checkbox state is the one that gets saved.
        /// </summary>
        private void MSaveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            mCreateResVM.DoWorkAgrs = e;
            mCreateResVM.UserResModel.GroupIds = ucGroupInfo.GetSelectedGroupIds();
            mCreateResVM.SaveRes(mInternetState);
        }

        /// <summary>
        /// The tracker event is sent for every completion, including failures and cancellations,
        /// before the result is inspected. The outcome then follows this order: an Error means an
        /// exception; a Result of "Error" means a generic failure; any other non-null Result is
        /// shown as a message; a null Result without cancellation is success.
        /// </summary>
        private void MSaveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ITracker tracker = TrackerManager.Tracker;
            var activity = new EventActivity();
            activity.ActionId = "jx200046";
            activity.Passive = mCreateResVM.UserResModel?.Tbid;
            activity.FromPos = mClassPath + ".MSaveWorker_RunWorkerCompleted";
            activity.Params = $"新建资源id:" + mCreateResVM.UserResModel?.ID;
            tracker.OnEvent(activity);

            try
            {
                gridWaiting.Visibility = Visibility.Hidden;
                if (e.Error != null)
                {
                    LogHelper.Instance.Error("新建资源失败:[" + e.Error + "]。");

                    if (IsShowMessageWindow)
                    {
                        CustomMessageBox.Info("新建资源失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                    }
                }
                else
                {
                    if (e.Result != null)
                    {
                        if (e.Result.ToString() == "Error")
                        {
                            if (IsShowMessageWindow)
                            {
                                CustomMessageBox.Info("新建资源失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                            }
                        }
                        else
                        {
                            if (IsShowMessageWindow)
                            {
                                CustomMessageBox.Info(e.Result.ToString(), "确定", "", this, WindowStartupLocation.CenterOwner);
                            }
                        }
                    }
                    else
                    {
                        // A save that completes after btnClose_Click requested cancellation is
                        // treated as neither success nor failure: no message, no callbacks and no
                        // second Close.
                        if (!(e.Cancelled || mSaveWorker.CancellationPending))
                        {
                            if (IsShowMessageWindow)
                            {
                                CustomMessageBox.Info("保存成功!", "确定", "", this, WindowStartupLocation.CenterOwner);
                            }

                            if (mCreateResVM != null)
                            {
                                // The event is raised synchronously, while FinishCallback is
                                // started with BeginInvoke, so that callback may still be running
                                // after the window has closed.
                                CreatedUserResourceEvent?.Invoke(mCreateResVM.UserResModel);
                                FinishCallback?.BeginInvoke(mCreateResVM.UserResModel, DataInfo, null, null);
                            }

                            //通知网页创建资源成功
                            NotifyWebAddResInfoCallBack?.Invoke(mCreateResVM.UserResModel.ID, mCreateResVM.UserResModel.Title, mCreateResVM.UserResModel.FileFormat, mCreateResVM.UserResModel.FileSize.ToString(), mCreateResVM.UserResModel.FilePath);
                            //处理H5逻辑
                            if (ActivityResSetDataCallBack != null)
                            {
                                // The H5 callback expects a JSON array, so the new resource is
                                // wrapped in a one-element list before serialisation.
                                var ar = new List<ActivitySelectDataModel> { new ActivitySelectDataModel {
                                CreatorName = mCreateResVM.UserResModel.CreatorName,
                                CreatorTime = mCreateResVM.UserResModel.CreateTime,
                                Resid = mCreateResVM.UserResModel.ID,
                                ResName = mCreateResVM.UserResModel.Title
                                }
                            };
                                var resInfo = JsonHelper.Instance.ListToJson(ar);
                                ActivityResSetDataCallBack?.BeginInvoke(ToolNum, resInfo, "", "", null, null);

                            }
                            ActivityUploadResCallBack?.BeginInvoke(ToolNum, mCreateResVM.UserResModel.ID, "", "", null, null);
                            Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                if (IsShowMessageWindow)
                {
                    CustomMessageBox.Info("新建资源失败!", "确定", "", this, WindowStartupLocation.CenterOwner);
                }
            }
        }

        /// <summary>
        /// Acts as a toggle: a second click closes the open picker. Otherwise a picker is opened at
        /// the current textbook and chapter, restricted to authorised books for four branches,
        /// owned by this window and placed just below the chapter label.
        /// </summary>
        private void btnSelectBook_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mSelectChapterWin != null)
                {
                    mSelectChapterWin.Close();
                    mSelectChapterWin = null;
                    return;
                }
                // Always false here, so the picker is opened without the campus lesson-plan
                // option.
                bool isShowCampusLessonPlan = false;
                mSelectChapterWin = new TextbookSelectChapter(mCreateResVM.UserResModel.Tbid, mCreateResVM.UserResModel.OriTreeCode, isShowCampusLessonPlan, true);
                if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.smartteaching
                    || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.XINJIANG
                    || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.jqInfoTech
                    || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.xiaoMa)
                {
                    mSelectChapterWin.IsShowActivedBooks = true;
                    mSelectChapterWin.ActivedBooksId = CommonParamter.Instance.lstAuthorizeBookIds;
                }
                mSelectChapterWin.Closed += mSelectChapterWin_Closed;
                mSelectChapterWin.SetBookChapterInfoCallBack = SelectChapterInfo;
                mSelectChapterWin.Owner = this;
                // Transforming the window's own screen position by the label's offset gives the
                // label's position on screen. The picker is then placed 10 to the left and 20
                // below that point.
                var p = lblBookChapterInfo.TransformToAncestor(this).Transform(new Point(Left, Top));
                mSelectChapterWin.Left = p.X - 10;
                mSelectChapterWin.Top = p.Y + 20;
                mSelectChapterWin.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                CustomMessageBox.Info("教材章节选择启动失败！", "确定", "", this, WindowStartupLocation.CenterOwner);
            }
        }

        /// <summary>
        /// Tuple items are textbook id, textbook name, chapter code, chapter name and keyword. Only
        /// the first four are required, so the keyword may be empty and is still written to the
        /// model.
        /// </summary>
        private void SelectChapterInfo(Tuple<string, string, string, string, string> tupleInfo)
        {
            try
            {
                string tbId = tupleInfo.Item1, tbName = tupleInfo.Item2, oriTreeCode = tupleInfo.Item3, oriTreeName = tupleInfo.Item4, keyWord = tupleInfo.Item5;

                if (string.IsNullOrEmpty(tbId) || string.IsNullOrEmpty(tbName) || string.IsNullOrEmpty(oriTreeCode) || string.IsNullOrEmpty(oriTreeName))
                {
                    CustomMessageBox.Info("选择的教材章节信息为空!", "确定", "", this, WindowStartupLocation.CenterOwner);
                    return;
                }

                mCreateResVM.UserResModel.Tbid = tbId;
                mCreateResVM.UserResModel.TbName = tbName;
                mCreateResVM.UserResModel.OriTreeCode = oriTreeCode;
                mCreateResVM.UserResModel.OriTreeName = oriTreeName;
                mCreateResVM.UserResModel.Keywords = keyWord;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Clearing the reference means that the next btnSelectBook_Click opens a new picker, and
        /// Window_LocationChanged stops moving the closed one.
        /// </summary>
        private void mSelectChapterWin_Closed(object sender, EventArgs e)
        {
            mSelectChapterWin = null;
        }

        private void CreatNewRes_Deactivated(object sender, EventArgs e)
        {
            popInfo.IsOpen = false;
        }

        /// <summary>
        /// While the picker is open it follows the window as the window moves, using the same
        /// offsets as when it was opened.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (mSelectChapterWin != null)
                {
                    var p = txtBookChapterInfo.TransformToAncestor(this).Transform(new Point(Left, Top));
                    mSelectChapterWin.Left = p.X - 10;
                    mSelectChapterWin.Top = p.Y + 20;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Resets the arrow and Tag when the popup closes by any means, including a click outside
        /// it. It also drops Topmost, which the Opened handler turns on while the popup is shown.
        /// </summary>
        private void gridGroupInnfoPop_Closed(object sender, EventArgs e)
        {
            try
            {
                btnGroupExtend.Tag = "0";
                TransformGroup tfGroup = new TransformGroup();
                RotateTransform angle = new RotateTransform(270);
                tfGroup.Children.Add(angle);
                btnGroupExtend.RenderTransform = tfGroup;

                Topmost = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("新建资源群组popup关闭失败。" + ex);
            }
        }

        /// <summary>
        /// Turning the window Topmost while the group popup is open, and rotating the arrow to the
        /// open position, keeps the two in step with the popup's state.
        /// </summary>
        private void gridGroupInnfoPop_Opened(object sender, EventArgs e)
        {
            try
            {
                TransformGroup tfGroup = new TransformGroup();
                RotateTransform angle = new RotateTransform(0);
                tfGroup.Children.Add(angle);
                btnGroupExtend.RenderTransform = tfGroup;

                Topmost = true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("新建资源群组popup打开失败。" + ex);
            }
        }

        /// <summary>
        /// Creating a group is delegated entirely to the caller; with no callback set, the click
        /// does nothing.
        /// </summary>
        private void UcGroupInfo_CreateGroupClick(object sender, EventArgs e)
        {
            CreateGroupDataCallBack?.Invoke(this);
        }
    }
}
