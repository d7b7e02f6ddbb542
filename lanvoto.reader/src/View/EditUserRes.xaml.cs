/*
 * Provides the window for editing one of the user's uploaded resources: its type, its format, the
 * textbook chapter it belongs to and how widely it is shared. The constructor keeps the caller's
 * model and a clone of it. Window_Loaded wraps the model in an EditUserResViewModel, adjusts the
 * share area per branch, and calls InitGUI, which in turn calls InitPanelData and then
 * InitResData. The chapter picker and the share checkboxes write straight into that same model,
 * and Cancel copies the textbook fields back from the clone. Confirm validates the input, then
 * runs SaveResInfo on a BackgroundWorker, and the completion handler reports the outcome and
 * always closes the window.
 */
namespace lanvoto.reader.View
{
    using SELMELIO.Enums;
    using SELMELIO.Logs;
    using SELMELIO.Models;
    using SELMELIO.SelvaRa.Common;
    using SELMELIO.SelvaRa.Model;
    using SELMELIO.SelvaRa.Paramter;
    using SELMELIO.ZaldeNix;
    using SELMELIO.Windows;

    using lanvoto.reader.View.Textbook;
    using lanvoto.reader.ViewModel;
    using lanvoto.utility.View;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// 描述：我的空间上传资源
    /// </summary>
    public partial class EditUserRes : SDKBaseWindow
    {
        private const int WM_COPYDATA = 0x4a;            // 接收字符串消息

        /// <summary>
        /// Holds the open chapter picker, and is null when none is shown. btnSelectBook_Click uses
        /// it as a toggle, mSelectChapterWin_Closed resets it, and Window_LocationChanged moves the
        /// picker while it is set.
        /// </summary>
        private TextbookSelectChapter mSelectChapterWin = null;
        /// <summary>
        /// Window_Loaded assigns this same reference to the view model's UserResModel. Edits made
        /// through the view model or the chapter callback therefore land on the caller's object.
        /// </summary>
        private UserResourceModel mUserRes;

        /// <summary>
        /// Snapshot taken in the constructor, before any edit. btnCancel_Click restores only the
        /// textbook, chapter and keyword fields from it.
        /// </summary>
        private UserResourceModel mUserResClone;
        private EditUserResViewModel mEditUserResVM;
        /// <summary>
        /// Computed once in InitGUI. It is true only when IsOnline is true and CommonParamter
        /// reports a connection, and it is later passed to SaveResInfo.
        /// </summary>
        private bool mInternetState;
        private bool bInitShare = false;

        

        /// <summary>
        /// 是否显示弹出窗口
        /// </summary>
        private bool isShowMessageWindow = true;

        /// <summary>
        /// 是否显示弹出窗口
        /// </summary>
        public bool IsShowMessageWindow
        {
            get { return isShowMessageWindow; }
            set { isShowMessageWindow = value; }
        }
        /// <summary>
        /// Called with this window when the group control raises CreateGroupClick. If it is null,
        /// the click does nothing.
        /// </summary>
        public CreateGroupData CreateGroupDataCallBack { get; set; }

        /// <summary>
        /// 删除或编辑资源回调
        /// </summary>
        /// <param name="result">操作界面失败</param>
        public delegate void EidtResource(string result);

        /// <summary>
        /// 删除或编辑资源回调
        /// </summary>
        public event EidtResource EditResult = null;

        /// <summary>
        /// Read only in InitGUI during Window_Loaded, so it must be set before the window is shown.
        /// Setting it to false skips the connection check and disables sharing.
        /// </summary>
        private bool mIsOnline = true;
        public bool IsOnline
        {
            get { return this.mIsOnline; }
            set { this.mIsOnline = value; }
        }

        /// <summary>
        /// One model per resource-type radio button, in the same order as zyLxPanel's children.
        /// Each button's IsChecked is two-way bound to its model's IsChecked.
        /// </summary>
        private List<ZyTypeModel> LstZyLx { get; set; } = new List<ZyTypeModel>();

        private List<ZyTypeModel> LstZyFormate { get; set; } = new List<ZyTypeModel>();

        /// <summary>
        /// Created in Window_Loaded and remains null until the window has loaded. IsBusy is the
        /// guard against a second save.
        /// </summary>
        BackgroundWorker mSaveWorker = null;



        /// <summary>
        /// The clone is taken here so it records the values as they were when the window opened.
        /// </summary>
        public EditUserRes(UserResourceModel userRes)
            : base()
        {
            this.InitializeComponent();
            this.mUserRes = userRes;
            this.mUserResClone = userRes.Clone();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Runs before InitGUI because InitGUI loads groups only when grid_share is
                // Visible. Collapsing it for CYADEU_JDN_BRANCH therefore also skips the group
                // fetch.
                switch (SdkConstants.PROJECT_BRANCH_TYPE)
                {
                    //安全教育隐藏分享选项
                    case ProjectBranchEnum.CYADEU_JDN_BRANCH:
                        this.grid_share.Visibility = Visibility.Collapsed;
                        this.tb_share.Visibility = Visibility.Collapsed;
                        break;
                    case ProjectBranchEnum.JSSEDUDTP_JDN_BRANCH:
                        chGroup.Content = "班级群组";
                        break;
                    case ProjectBranchEnum.YZPEP_JDN_BRANCH:
                        chGroup.Content = "班级群组";
                        break;
                    case ProjectBranchEnum.CBBASE_JDN_BRANCH:
                        break;
                }

                // XAML bindings read from this view model, which holds the very model passed to
                // the constructor.
                mEditUserResVM = new EditUserResViewModel();
                this.DataContext = mEditUserResVM;
                mEditUserResVM.UserResModel = this.mUserRes;

                if (mUserRes == null)
                {
                    CustomMessageBox.Info("资源信息为空！", "确定", "", this);
                    this.Close();
                    return;
                }



                //初始化数据
                this.InitGUI();

                // DoWork runs on a pool thread and RunWorkerCompleted comes back on the UI thread.
                // Cancellation support lets btnCancel_Click flag a running save.
                mSaveWorker = new BackgroundWorker();
                mSaveWorker.WorkerSupportsCancellation = true;
                mSaveWorker.DoWork += MSaveWorker_DoWork;
                mSaveWorker.RunWorkerCompleted += MSaveWorker_RunWorkerCompleted;

                // The group control's handlers are attached only after InitGUI has finished. Any
                // selection changes InitGUI makes through SetAllGroupList or InitGroupList
                // therefore don't fire them.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        ucGroupInfo.SingleCheckBoxChecked += UcGroupInfo_SingleCheckBoxChecked;
                        ucGroupInfo.SingleUnCheckBoxChecked += UcGroupInfo_SingleUnCheckBoxChecked;
                        ucGroupInfo.CreateGroupClick += UcGroupInfo_CreateGroupClick;

                    }));
            }
            catch (Exception err)
            {
                LogHelper.Instance.Error(err.ToString());
                CustomMessageBox.Info("初始化数据失败!", "确定", "", this);
                this.Close();
            }
        }

        private void InitGUI()
        {

            // Offline mode wins: the service state is consulted only when the caller left IsOnline
            // true.
            mInternetState = this.IsOnline;
            if (mInternetState)
            {
                mInternetState = CommonParamter.Instance.GetInternetState;
            }
            // When offline, the RangeType block below is skipped as well, so the view model keeps
            // whatever share flags it started with.
            if (!mInternetState)
            {
                this.chSameSchool.IsEnabled = false;
                this.chGroup.IsEnabled = false;
                this.btnGroupExtend.IsEnabled = false;

            }
            else
            {
                // Groups are fetched only when the share grid, the group checkbox and the expander
                // button are all Visible. Hidden or Collapsed on any of them skips the fetch.
                if (this.grid_share.Visibility == Visibility.Visible && this.chGroup.Visibility == Visibility.Visible && this.btnGroupExtend.Visibility == Visibility.Visible)
                {
                    //获取群组
                    var getGroupSuccess = this.ucGroupInfo.InitGroupList(CommonParamter.Instance.LoginUserId, this.mEditUserResVM.UserResModel.GroupIds);

                    // Only these three branches tell the user the group fetch failed. Other
                    // branches carry on without a message.
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.CBBASE_JDN_BRANCH ||
                        SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.XNKH_JDN_BRANCH ||
                        SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.ShanghaiBengBu_JDN_BRANCH)
                    {
                        if (!getGroupSuccess)
                        {
                            CustomMessageBox.Info("获取群组信息失败", "确定", "", this);
                        }
                    }
                }

                //设置分享显示范围
                if (mEditUserResVM.UserResModel.RangeType == "0")
                {
                    mEditUserResVM.NotShareRes = true;
                    mEditUserResVM.ShareSameSchoolRes = false;
                    mEditUserResVM.ShareGroupRes = false;
                    this.ucGroupInfo.SetAllGroupList(false);
                }
                else if (mEditUserResVM.UserResModel.RangeType == "2")
                {
                    mEditUserResVM.NotShareRes = false;
                    mEditUserResVM.ShareSameSchoolRes = false;
                    mEditUserResVM.ShareGroupRes = false;
                    this.ucGroupInfo.SetAllGroupList(false);
                }
                else
                {
                    mEditUserResVM.NotShareRes = false;

                    if (mEditUserResVM.UserResModel.RangeType == "4")
                    {
                        mEditUserResVM.ShareSameSchoolRes = true;
                    }

                    //设置群组勾选数据
                    if (this.ucGroupInfo.GetGroupSelected())
                    {
                        mEditUserResVM.ShareGroupRes = true;
                    }
                }

              
            }

            //初始化接口数据
            this.InitPanelData();
            //初始化资源数据
            this.InitResData();
        }

        /// <summary>
        /// Fetches two metadata lists and falls back to built-in defaults when a fetch returns null
        /// or an empty list. It then builds one radio button per entry, each bound to its own
        /// ZyTypeModel.
        /// </summary>
        private void InitPanelData()
        {
            //资源类型
            MetaList lxMetaData = null;
            //资源格式
            MetaList gsMetaData = null;
            // ZHLTHLTSYJY_JDN_BRANCH uses its own metadata codes and defaults with Ids 101 to 106.
            // All other branches use a second pair of codes and two-digit Ids.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.ZHLTHLTSYJY_JDN_BRANCH)
            {
                lxMetaData = CommonHandle.GetConstDataReal(2001, "资源内容类型");
                if (lxMetaData == null || lxMetaData.Count == 0)
                {
                    lxMetaData = new MetaList();
                    lxMetaData.Add(new MetaModel() { Id = "101", Value = "教学设计" });
                    lxMetaData.Add(new MetaModel() { Id = "102", Value = "语言练习" });
                    lxMetaData.Add(new MetaModel() { Id = "103", Value = "写作练习" });
                    lxMetaData.Add(new MetaModel() { Id = "104", Value = "阅读练习" });
                    lxMetaData.Add(new MetaModel() { Id = "105", Value = "语法练习" });
                    lxMetaData.Add(new MetaModel() { Id = "106", Value = "教学素材" });
                }

                gsMetaData = CommonHandle.GetConstDataReal(2002, "电子文件类型");
                //电子文件类型
                if (gsMetaData == null || gsMetaData.Count == 0)
                {
                    gsMetaData = new MetaList();
                    gsMetaData.Add(new MetaModel() { Id = "101", Value = "word" });
                    gsMetaData.Add(new MetaModel() { Id = "102", Value = "pdf" });
                    gsMetaData.Add(new MetaModel() { Id = "103", Value = "图片" });
                    gsMetaData.Add(new MetaModel() { Id = "104", Value = "音频" });
                    gsMetaData.Add(new MetaModel() { Id = "105", Value = "视频" });
                    gsMetaData.Add(new MetaModel() { Id = "106", Value = "h5动画" });
                }
            }
            else
            {
                lxMetaData = CommonHandle.GetConstDataReal(1020, "资源内容类型");
                if (lxMetaData == null || lxMetaData.Count == 0)
                {
                    lxMetaData = new MetaList();
                    //教材解析
                    lxMetaData.Add(new MetaModel() { Id = "01", Value = "教材解析" });
                    //教学设计
                    lxMetaData.Add(new MetaModel() { Id = "02", Value = "教学设计" });
                    //测试评价
                    lxMetaData.Add(new MetaModel() { Id = "06", Value = "测试评价" });
                    //教学素材
                    lxMetaData.Add(new MetaModel() { Id = "08", Value = "教学素材" });
                    //其他
                    lxMetaData.Add(new MetaModel() { Id = "99", Value = "其他" });
                }

                gsMetaData = CommonHandle.GetConstDataReal(1014, "电子文件类型");
                //电子文件类型
                if (gsMetaData == null || gsMetaData.Count == 0)
                {
                    gsMetaData = new MetaList();
                    // XNKH_JDN_BRANCH and FUJIANSHENG_BRANCH get an extra "源代码" entry with Id
                    // "201" at the front. It is the first default here, or inserted at index 0
                    // when the list came from the service.
                    if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.XNKH_JDN_BRANCH || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.FUJIANSHENG_BRANCH)
                    {
                        gsMetaData.Add(new MetaModel() { Id = "201", Value = "源代码" });
                    }
                    //文本
                    gsMetaData.Add(new MetaModel() { Id = "01", Value = "文本" });
                    //图片
                    gsMetaData.Add(new MetaModel() { Id = "02", Value = "图片" });
                    //音频
                    gsMetaData.Add(new MetaModel() { Id = "04", Value = "音频" });
                    //视频
                    gsMetaData.Add(new MetaModel() { Id = "05", Value = "视频" });
                    //动画
                    gsMetaData.Add(new MetaModel() { Id = "09", Value = "动画" });
                    //课件
                    gsMetaData.Add(new MetaModel() { Id = "10", Value = "课件" });
                    //微课
                    gsMetaData.Add(new MetaModel() { Id = "99", Value = "微课" });
                }
                else if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.XNKH_JDN_BRANCH || SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.FUJIANSHENG_BRANCH)
                {
                    gsMetaData.Insert(0, new MetaModel() { Id = "201", Value = "源代码" });
                }
            }

            // Only the panels are emptied here. LstZyLx and LstZyFormate are appended to without
            // being cleared.
            this.zygsPanel.Children.Clear();
            this.zyLxPanel.Children.Clear();

            //资源类型按钮
            foreach (var item in lxMetaData)
            {
                // Radio buttons without a GroupName are exclusive within their parent panel. Type
                // buttons therefore exclude each other, format buttons exclude each other, and the
                // two sets don't interact.
                var model = new ZyTypeModel() { Id = item.Id, ShowText = item.Value, IsChecked = false };

                //资源类型按钮
                RadioButton rdo = new RadioButton();
                rdo.Width = 80;
                rdo.Height = 32;
                rdo.Margin = new Thickness(0, 0, 5, 0);
                // FindResource throws if the style key is missing, and Window_Loaded's catch then
                // closes the window.
                rdo.Style = this.FindResource("ButtonRadioButtonStyle") as Style;
                rdo.Click += RaLXBtn_Click;
                rdo.SetBinding(ContentProperty, new Binding("ShowText") { Source = model });
                rdo.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Source = model, Mode = BindingMode.TwoWay });
                this.zyLxPanel.Children.Add(rdo);

                this.LstZyLx.Add(model);
            }

            //资源格式按钮
            foreach (var item in gsMetaData)
            {
                var model = new ZyTypeModel() { Id = item.Id, ShowText = item.Value, IsChecked = false };

                //资源格式按钮
                RadioButton rdo = new RadioButton();
                rdo.Width = 50;
                rdo.Height = 32;
                rdo.Margin = new Thickness(0, 0, 5, 0);
                rdo.Style = this.FindResource("ButtonRadioButtonStyle") as Style;
                rdo.Click += RaFormateBtn_Click;
                rdo.SetBinding(ContentProperty, new Binding("ShowText") { Source = model });
                rdo.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Source = model, Mode = BindingMode.TwoWay });
                this.zygsPanel.Children.Add(rdo);

                this.LstZyFormate.Add(model);
            }
        }

        /// <summary>
        /// Click is raised after the button has set IsChecked, and the two-way binding has copied
        /// it to the model. The first checked model is therefore the one just chosen, or null if
        /// none is checked.
        /// </summary>
        private void RaFormateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mEditUserResVM.SelectZyFormat = this.LstZyFormate.Where(a => a.IsChecked).FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("资源格式类型选择失败：{0}。", ex));
            }
        }
        /// <summary>
        /// Same pattern as RaFormateBtn_Click, but for the resource-type list.
        /// </summary>
        private void RaLXBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mEditUserResVM.SelectZylx = this.LstZyLx.Where(a => a.IsChecked).FirstOrDefault();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("资源类型选择失败：{0}。", ex));
            }
        }

        /// <summary>
        /// 初始化资源数据
        /// </summary>
        private void InitResData()
        {
            //选中资源类型
            string strZylx = this.mUserRes.ExZynrlID;
            // Matching is by exact string, so a stored "1" will not match Id "01". When nothing
            // matches, no button is checked and SelectZylx is left as it was.
            var result = this.LstZyLx.Where(a => a.Id == strZylx).FirstOrDefault();
            if (result != null)
            {
                // This model IsChecked is what the radio button is bound to, so setting it marks
                // the button as selected.
                result.IsChecked = true;
                this.mEditUserResVM.SelectZylx = result;
            }

            //选中资源格式
            string strZyformate = this.mUserRes.Dzwjlx;
            // Same lookup for the format, comparing Dzwjlx with the format Ids.
            var resultGs = this.LstZyFormate.Where(a => a.Id == strZyformate).FirstOrDefault();
            if (resultGs != null)
            {
                resultGs.IsChecked = true;
                this.mEditUserResVM.SelectZyFormat = resultGs;
            }
        }

        /// <summary>
        /// A second click while the picker is open closes it instead of opening another one.
        /// </summary>
        private void btnSelectBook_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mSelectChapterWin != null)
                {
                    this.mSelectChapterWin.Close();
                    this.mSelectChapterWin = null;
                    return;
                }

                bool bShowSelf = false;

                //教材选择窗口显示
                this.mSelectChapterWin = new TextbookSelectChapter(this.mEditUserResVM.UserResModel.Tbid, this.mEditUserResVM.UserResModel.OriTreeCode, bShowSelf, true);

                // For these four branches, the picker lists books as activated according to the
                // login's authorized book ids.
                if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.CBBASE_JDN_BRANCH ||
                    SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.GZDTP_JDN_BRANCH ||
                    SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.XNKH_JDN_BRANCH ||
                    SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.HNBSDTP_JDN_BRANCH)
                {
                    //书是否是激活状态
                    this.mSelectChapterWin.IsShowActivedBooks = true;
                    this.mSelectChapterWin.ActivedBooksId = CommonParamter.Instance.lstAuthorizeBookIds;
                }

                // The Closed handler clears mSelectChapterWin so the next click opens a fresh
                // picker. The callback receives the chosen textbook and chapter.
                this.mSelectChapterWin.Closed += mSelectChapterWin_Closed;
                this.mSelectChapterWin.SetBookChapterInfoCallBack = SelectChapterInfo;
                this.mSelectChapterWin.Owner = this;
                this.mSelectChapterWin.ChaptersSelectedEvent += MSelectChapterWin_ChaptersSelectedEvent;
                this.mSelectChapterWin.WindowStartupLocation = WindowStartupLocation.Manual;
                // Transforming (Left, Top) from the label into window coordinates adds the label's
                // offset to the window position. For example, a window at (100,200) with the label
                // at (30,50) places the picker at (130,270).
                Point p = this.lblBookChapterInfo.TransformToAncestor(this).Transform(new Point(this.Left, this.Top));
                this.mSelectChapterWin.Left = p.X;
                this.mSelectChapterWin.Top = p.Y + 20;
                this.mSelectChapterWin.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                CustomMessageBox.Info("教材章节选择启动失败!", "确定", "", this);
            }
        }

        /// <summary>
        /// 选中章节响应时间处理
        /// </summary>
        /// <param name="strBookId">教材id</param>
        /// <param name="chapterIDs">章节id</param>
        private void MSelectChapterWin_ChaptersSelectedEvent(string strBookId, List<string> chapterIDs)
        {
            // Only brings this window forward. The chosen data arrives through SelectChapterInfo
            // instead.
            this.Activate();
        }

        private void mSelectChapterWin_Closed(object sender, EventArgs e)
        {
            this.mSelectChapterWin = null;
            this.Activate();
        }

        /// <summary>
        /// 章节选择后回调处理
        /// </summary>
        /// <param name="tupleInfo"></param>
        private void SelectChapterInfo(Tuple<string, string, string, string, string> tupleInfo)
        {
            try
            {
                string strTbid = tupleInfo.Item1;
                string strTbName = tupleInfo.Item2;
                string strTreeCode = tupleInfo.Item3;
                string strTreeName = tupleInfo.Item4;
                string strKeywords = tupleInfo.Item5;

                if (string.IsNullOrEmpty(strTbid) || string.IsNullOrEmpty(strTbName) || string.IsNullOrEmpty(strTreeCode) || string.IsNullOrEmpty(strTreeName))
                {
                    CustomMessageBox.Info("选择的教材章节信息为空!", "确定", "", this);
                    return;
                }

                // Drops any directory part and extension from the book name, so "Maths.pdf" is
                // stored as "Maths".
                strTbName = Path.GetFileNameWithoutExtension(strTbName);
                // These writes go straight to the caller's model, which is why btnCancel_Click
                // restores these five fields from the clone.
                this.mEditUserResVM.UserResModel.Tbid = strTbid;
                this.mEditUserResVM.UserResModel.TbName = strTbName;
                this.mEditUserResVM.UserResModel.OriTreeCode = strTreeCode;
                this.mEditUserResVM.UserResModel.OriTreeName = strTreeName;
                this.mEditUserResVM.UserResModel.Keywords = strKeywords;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ignores clicks while a save is already running.
                if (this.mSaveWorker.IsBusy)
                {
                    return;
                }

                // Moving focus off any editor makes bindings that update on lost focus (the
                // TextBox default) push their text before CheckResInfo reads the view model.
                this.btnConfirm.Focus();

                //检查资源数据是否完整
                string checkInfo = this.mEditUserResVM.CheckResInfo();
                // A non-empty result is the message to show. Null or empty means the input passed.
                if (!string.IsNullOrEmpty(checkInfo))
                {
                    CustomMessageBox.Info(checkInfo, "确定", "", this);
                    return;
                }

                //选择群组时，判断是否选中了群组
                if (this.mEditUserResVM.ShareGroupRes && !this.mEditUserResVM.ShareSameSchoolRes && !this.mEditUserResVM.NotShareRes
                    && !this.ucGroupInfo.GetGroupSelected())
                {
                    CustomMessageBox.Info("对不起您还没有加入任何群组！", "确定", "", this);
                    return;
                }

                // The overlay blocks the form during the save and is hidden again in
                // MSaveWorker_RunWorkerCompleted.
                this.gridWaiting.Visibility = Visibility.Visible;
                this.ucWaiting.txtInfo.Text = "资源保存中，请稍候";
                this.mSaveWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                if (this.IsShowMessageWindow)
                {
                    CustomMessageBox.Info("资源信息保存失败!", "确定", "", this);
                }
                this.Close();
            }
        }

        private void MSaveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The args are handed to the view model so SaveResInfo can set Result or Cancel. An
            // exception thrown here surfaces as e.Error in the completion handler.
            this.mEditUserResVM.DoWorkAgrs = e;
            // Group ids are read from the control at save time, so they reflect the final
            // selection.
            this.mEditUserResVM.UserResModel.GroupIds = this.ucGroupInfo.GetSelectedGroupIds();
            this.mEditUserResVM.SaveResInfo(mInternetState);
        }

        /// <summary>
        /// Checks in this order: exception, then a result of "Error", then cancellation, then
        /// success. The finally block closes the window on every path, including the early returns.
        /// </summary>
        private void MSaveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this.gridWaiting.Visibility = Visibility.Hidden;

                if (e.Error != null)
                {
                    LogHelper.Instance.Error("编辑资源保存数据失败:[" + e.Error.ToString() + "]。");
                    if (this.IsShowMessageWindow)
                    {
                        CustomMessageBox.Info("资源信息保存失败!", "确定", "", this);
                    }
                    return;
                }

                if (e.Result != null && e.Result.ToString() == "Error")
                {
                    if (this.IsShowMessageWindow)
                    {
                        CustomMessageBox.Info("资源信息保存失败!", "确定", "", this);
                    }
                    return;
                }

                //界面选择了取消按钮
                if (e.Cancelled || mSaveWorker.CancellationPending)
                {
                    return;
                }

                // Only a completed, uncancelled save refreshes the reader's annotation tip for
                // this resource.
                BaseBookReader.Instance.RefreshAnnotTip(mEditUserResVM.UserResModel);

                if (this.IsShowMessageWindow)
                {
                    CustomMessageBox.Info("保存成功!", "确定", "", this);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                if (this.IsShowMessageWindow)
                {
                    CustomMessageBox.Info("编辑资源失败!", "确定", "", this);
                }
            }
            finally
            {
                this.Close();
            }
        }

        /// <summary>
        /// Only the five textbook and chapter fields are copied back from the clone. Other changes
        /// held in the view model are not reverted here.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mUserResClone != null && this.mUserRes != null)
                {
                    this.mEditUserResVM.UserResModel.Tbid = this.mUserResClone.Tbid;
                    this.mEditUserResVM.UserResModel.TbName = this.mUserResClone.TbName;
                    this.mEditUserResVM.UserResModel.OriTreeCode = this.mUserResClone.OriTreeCode;
                    this.mEditUserResVM.UserResModel.OriTreeName = this.mUserResClone.OriTreeName;
                    this.mEditUserResVM.UserResModel.Keywords = this.mUserResClone.Keywords;
                }

                // The window closes first. If a save is running, it is then flagged for
                // cancellation, and the completion handler returns early when it sees the flag.
                this.Close();

                if (this.mSaveWorker.IsBusy)
                {
                    this.mSaveWorker.CancelAsync();

                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }



        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Keeps an open chapter picker pinned below the label, using the same placement formula as
        /// btnSelectBook_Click.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.mSelectChapterWin != null)
                {
                    Point p = this.lblBookChapterInfo.TransformToAncestor(this).Transform(new Point(this.Left, this.Top));
                    this.mSelectChapterWin.Left = p.X;
                    this.mSelectChapterWin.Top = p.Y + 20;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Keeps the three share boxes consistent, relying on the bindings having already updated
        /// the clicked flag. NotShareRes becomes true only when neither same-school nor group
        /// sharing is on. Cases are chosen by control name, so renaming a box in XAML stops its
        /// handling.
        /// </summary>
        private void ChBoxShare_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb == null)
            {
                return;
            }

            switch (cb.Name)
            {
                case "chSameSchool":
                    if (this.mEditUserResVM.ShareSameSchoolRes)
                    {
                        this.mEditUserResVM.NotShareRes = false;
                       
                    }
                    else
                    {
                        // Unticking same-school leaves "not shared" off while group sharing or any
                        // ticked group remains.
                        if (this.mEditUserResVM.ShareGroupRes || this.ucGroupInfo.GetGroupSelected())
                        {
                            break;
                        }

                        this.mEditUserResVM.NotShareRes = true;
                        
                    }
                    break;
                case "chGroup":
                    if (this.mEditUserResVM.ShareGroupRes)
                    {
                        // Ticking the group box selects every group. Unticking it below clears
                        // them all, and "not shared" turns back on unless same-school sharing is
                        // set.
                        this.ucGroupInfo.SetAllGroupList(true);
                        this.mEditUserResVM.NotShareRes = false;
                        
                    }
                    else
                    {
                        //班级群功能取消全选
                        this.mEditUserResVM.ShareGroupRes = false;
                        this.ucGroupInfo.SetAllGroupList(false);

                        if (this.mEditUserResVM.ShareSameSchoolRes)
                        {
                            break;
                        }

                        this.mEditUserResVM.NotShareRes = true;
                    }
                    break;
                case "chNotShare":
                    // Choosing "not shared" clears both other options and closes the group popup.
                    // Unticking it with nothing else on ticks it again, so it cannot be cleared on
                    // its own.
                    if (this.mEditUserResVM.NotShareRes)
                    {
                        this.mEditUserResVM.ShareGroupRes = false;
                        this.ucGroupInfo.SetAllGroupList(false);
                        this.mEditUserResVM.ShareSameSchoolRes = false;
                        this.gridGroupInnfoPop.IsOpen = false;
                    }
                    else
                    {
                        if (!(this.mEditUserResVM.ShareGroupRes || this.ucGroupInfo.GetGroupSelected() || this.mEditUserResVM.ShareSameSchoolRes))
                        {
                            this.mEditUserResVM.NotShareRes = true;
                        }
                    }
                    break;
            }
        }

        private void btnGroupExtend_Click(object sender, RoutedEventArgs e)
        {
            // Tag "1" means the popup is open. Null or "0" means closed. The arrow is rotated 270
            // degrees when closed and 0 when open.
            if (this.btnGroupExtend.Tag != null && this.btnGroupExtend.Tag.ToString() == "1")
            {
                this.gridGroupInnfoPop.IsOpen = false;
                this.btnGroupExtend.Tag = "0";
                TransformGroup closeTransformGroup = new TransformGroup();
                RotateTransform closeRotateTransform = new RotateTransform(270);
                closeTransformGroup.Children.Add(closeRotateTransform);
                this.btnGroupExtend.RenderTransform = closeTransformGroup;
                return;
            }

            //班级数据
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.CBBASE_JDN_BRANCH ||
                SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.XNKH_JDN_BRANCH ||
                SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.ShanghaiBengBu_JDN_BRANCH)
            {
                if (!this.ucGroupInfo.InitGroupList(CommonParamter.Instance.LoginUserId, mEditUserResVM.UserResModel.GroupIds))
                {
                    CustomMessageBox.Info("获取群组信息失败", "确定", "", this);
                    return;
                }
            }
            else
            {
                //获取我加入的群组
                if (!this.ucGroupInfo.GetGroups())
                {
                    return;
                }
            }

            this.gridGroupInnfoPop.IsOpen = true;
            this.btnGroupExtend.Tag = "1";
            TransformGroup myTransformGroup = new TransformGroup();
            RotateTransform myRotateTransform = new RotateTransform(0);
            myTransformGroup.Children.Add(myRotateTransform);
            this.btnGroupExtend.RenderTransform = myTransformGroup;
        }

        /// <summary>
        /// Ticking any single group switches on group sharing and switches off "not shared".
        /// </summary>
        private void UcGroupInfo_SingleCheckBoxChecked(object sender, EventArgs e)
        {
            //群组选中状态
            this.mEditUserResVM.ShareGroupRes = true;
            this.mEditUserResVM.NotShareRes = false;
        }

        private void UcGroupInfo_SingleUnCheckBoxChecked(object sender, EventArgs e)
        {
            // Group sharing is switched off only when the last group is unticked. "Not shared"
            // then returns unless same-school sharing is on.
            if (!this.ucGroupInfo.GetGroupSelected())
            {
                this.mEditUserResVM.ShareGroupRes = false;

                if (!this.mEditUserResVM.ShareSameSchoolRes)
                {
                    this.mEditUserResVM.NotShareRes = true;
                }
            }
        }


        /// <summary>
        /// Also runs when the popup closes by other means, so the Tag and the arrow always match
        /// the popup's state. Topmost is dropped once the popup is gone.
        /// </summary>
        private void gridGroupInnfoPop_Closed(object sender, EventArgs e)
        {
            try
            {
                this.btnGroupExtend.Tag = "0";
                TransformGroup myTransformGroup = new TransformGroup();
                RotateTransform myRotateTransform = new RotateTransform(270);
                myTransformGroup.Children.Add(myRotateTransform);
                this.btnGroupExtend.RenderTransform = myTransformGroup;
                this.Topmost = false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("编辑资源群组popup关闭失败。" + ex);
            }
        }

        /// <summary>
        /// Topmost is set while the popup is open and cleared again in gridGroupInnfoPop_Closed.
        /// </summary>
        private void gridGroupInnfoPop_Opened(object sender, EventArgs e)
        {
            try
            {
                TransformGroup myTransformGroup = new TransformGroup();
                RotateTransform myRotateTransform = new RotateTransform(0);
                myTransformGroup.Children.Add(myRotateTransform);
                this.btnGroupExtend.RenderTransform = myTransformGroup;
                this.Topmost = true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("编辑资源群组popup打开失败。" + ex);
            }

        }

        private void UcGroupInfo_CreateGroupClick(object sender, EventArgs e)
        {
            // The owner supplies the create-group behaviour, and without a callback the click is
            // ignored.
            if(this.CreateGroupDataCallBack != null)
            {
                this.CreateGroupDataCallBack(this);
            }
        }
    }
}
