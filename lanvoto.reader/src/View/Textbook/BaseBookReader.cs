/*
 * Drives a borderless PDF textbook reader window and its audit workflow. The constructor builds
 * the reader content, hooks the reader's document open and close events and registers MessageBus
 * handlers. The remaining methods translate between textbook page numbers and reader page indices
 * through DicIndexByPageNum and DicPageNumByIndex. Audit results arrive in AuditingResult, which
 * draws a marker image, updates the view model's page states or forwards a book-level result as an
 * SdkMessage. Audit tool windows are linked to their owner through the owner's Tag, and one
 * temporary marker annotation at a time is tracked in auditTempAnnotInfo.
 */
using FoxitPDFSDKProLib;
using SELMELIO.Controls;
using SELMELIO.Controls.Enums;
using SELMELIO.DataAnalytics;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.OsInfo;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader;
using SELMELIO.Reader.Wrapper;
using SELMELIO.SpotLightLib.SpotLight.View;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.models;
using lanvoto.reader.Common;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Windows.Interactivity;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Cursor = System.Windows.Input.Cursor;
using TaskStatus = System.Threading.Tasks.TaskStatus;
using Timer = System.Threading.Timer;
using SELMELIO.WinAPI;
using SELMELIO.HttpProxy;
using SELMELIO.SelvaRa.View;
using SELMELIO.SelvaRa.Paramter;
using System.Windows.Threading;
using Xilium.CefGlue;
using System.Windows.Shapes;
using lanvoto.utility;
using lanvoto.utility.Interfaces;
using SELMELIO.WpfConverters;
using System.Drawing.Imaging;
using SELMELIO.Data;

namespace lanvoto.reader.View.Textbook
{
    public partial class BaseBookReader : Window
    {
        #region 属性
        /// <summary>
        /// Static access to a reader window; CloseResMethod and CloseAuditWindow act on the window
        /// held here rather than on this, so it must be assigned before they run.
        /// </summary>
        public static BaseBookReader Instance
        {
            get { return mTextBookReader; }
            set { mTextBookReader = value; }
        }

        /// <summary>
        /// 是否是期刊
        /// </summary>
        public bool IsJournal { get; set; } = false;
        public string UserId { get; set; }
        public string TextbookID { get; set; }
        public string TextbookName { get; set; }
        private static BaseBookReader mTextBookReader;
        public event EventHandler OnCloseBook;
        public event EventHandler OnMinimizeClick;

        public SortMyTextBook SortMyTextBookCallBack { get; set; }
        public UpdateMyTextBookOpenTime UpdateMyTextBookOpenTimeCallBack { get; set; }
        public SetOwnerVisibility SetOwnerVisibilityCallBack { get; set; }
        public NotifyOpenBookReuslt NotifyOpenBookReusltCallBack { get; set; }

        protected TextbookCore mTextbookCore;
        public TextbookViewModel mTextBookReaderVM;

        private AuditResourcesWindow mAuditResourcesWindow;
        private double auditRight = 0;
        private double auditTop = 0;
        /// <summary>
        /// Single slot for the temporary marker placed by AddResImage, holding the annotation
        /// index, the page index and the annotation itself. DeleteTempAnnot clears it before each
        /// new marker, so at most one marker is tracked.
        /// </summary>
        Tuple<int, int, PDFAnnot> auditTempAnnotInfo;
        /// <summary>
        /// Filled by ExportAllPagesAsPng and keyed by the reader page key being exported.
        /// </summary>
        private Dictionary<int, string> PageImageDic = new Dictionary<int, string>();

        protected JsonHelper mJsHelper = new JsonHelper();
        protected SELMELIO.Data.UserResourceDataAccess mUserResourceDA;
        protected bool mIsPdfSdkLoaded = false;
        public BookResHelper mBookResHelper;
        /// <summary>
        /// 阅读器Helper
        /// </summary>
        public TextbookHelper mTextbookHelper;

        /// <summary>
        /// 是否编辑资源pdf路径
        /// </summary>
        protected bool FdfEditFlg = false;
        protected int mLimitMaxPageNum = 15;
        protected int mLimitMinPageNum = 4;
        private readonly int MaxLimitNum = 400;

        /// <summary>
        /// 是否打开过书册
        /// </summary>
        public bool isBookOpened = false;
        public bool IsBookOpening;
        private uint mMsgVoiceTestCloseInt = 0;
        private string mMsgVoiceTestClose = "VoiceTestClose";
        private const string mSepFunc = "??<*>()??";
        private const string mSepParam = "&&<*>&&";
        private System.Timers.Timer Test_MonitorError;
        private ConcurrentQueue<AnnotContentModel> Test_ResourceQueue = new ConcurrentQueue<AnnotContentModel>();
        private ConcurrentQueue<int> Test_PageQueue = new ConcurrentQueue<int>();
        private bool isProcessingFlipPage = false;
        private PaintBrushInfo mPaintBrushInfo;
        protected WhiteBoardWin mWhiteBoardWin;
        private MaskWindow maskWindow;
        private bool isCollecting;
        /// <summary>
        /// 当前拖拽的批注信息
        /// </summary>
        private PDFAnnot mAnnotDragInstance;
        private AnnotContentModel mAnnotContentDragInstance;
        private int mAnnotDragSPage;
        private int mAnnotDragIndex;
        /// <summary>
        /// 触摸抬起标识;为2则写成功
        /// </summary>
        private int mTouchUpFlg = 0;
        /// <summary>
        /// 开始触摸事件点
        /// </summary>
        private System.Drawing.PointF mTouchStartPoint;
        /// <summary>
        /// 换页补偿
        /// </summary>
        private const int PAGEING_DELTA = 80;
        /// <summary>
        /// 当前是否选中文本 (当选中文本时，触摸按下时不进行换页操作)
        /// </summary>
        private bool isSelectText;
        /// <summary>
        /// Define identify if mouse is down for enable insert link function
        /// </summary>
        private bool IsLeftMouseDown = false;
        private bool EntryTouch;
        Thread th;
        private ResMarkWindow mResMarkViewer;
        private UserResourcesManager mUserResOper;
        private SELMELIO.Data.UserResourceDataAccess mUserResDAOper;
        private bool mIsDocOpen;
        private ConcurrentDictionary<int, ConcurrentDictionary<string, AnnotTooltipModel>> mInnerAnnotTooltipList;
        private bool isHotWaring;
        private BackgroundWorker mSyncUserResWorker;
        private bool mCreatNote;
        private double offsetX;
        private double offsetY;
        private string mOnAnnotLBtnDownDragResId;
        private string mNoteResId;
        private NoteNormalWindow noteWin;
        private ResourcesDataAccess mResourcesDataAccess;
        private bool mIsUserDataFolderHandled;
        private bool mIsUserDataLinkExist;
        private readonly object mObjLock = new object();
        List<string> VoiceTestDelsFile;
        private bool isOpening;
        private object downloadLocker = new object();
        private bool isAuditVersion30 = false;
        private bool mShowErrInfo = false;
        private Dictionary<int, int> mDicIndexByPageNnum; //Book存储pageNnum跟index
        private Dictionary<int, int> mDicPageNumByIndex; //Book存储file数据
        protected SELMELIO.Reader.View.UserControls.Reader ucReader;
        private List<int> mlstPageNum = new List<int>();

        private BackgroundWorker mOpenTextBook;
        private OperateRecordHelper mRecordOper;
        private DateTime mLastInteractiveTime;
        private System.Timers.Timer mHideToolBarTask;
        /// <summary>
        /// Stays -1 until the InitPageNum setter runs.
        /// </summary>
        private int mInitPageNum = -1;

        private ConcurrentDictionary<int, List<PdfAnnotPoint>> mDicPageHotPoint = new ConcurrentDictionary<int, List<PdfAnnotPoint>>();

        private int InitZoomLevel = 0;

        TextBookTool mTBToolInfo;
        private bool mIsOnAction = false;

        /// <summary>
        /// 是否允许加载PDF
        /// </summary>
        public bool IsDocOpened { get; set; }

        /// <summary>
        /// 办公文档Overlay
        /// </summary>
        protected TextbookOverlay mTextbookOverlay;

        public bool OpenBookWithLimit { get; set; }

        public bool OpenBookPage { get; set; }

        /// <summary>
        /// Write-only; the value is stored in mInitPageNum.
        /// </summary>
        public int InitPageNum
        {
            set { mInitPageNum = value; }
        }

        public bool IsOnline { get; set; } = true;

        /// <summary>
        /// 阅读器Helper
        /// </summary>
        public TextbookHelper TextbookHelper
        {
            get
            {
                return mTextbookHelper;
            }
        }


        public IDataStatistic DataStatistic { get; set; }


        private Tuple<int, NgRes> auditNGResInfo;
        private double defaultSacle;
        private double currentSacle;
        private TextbookThumb mBookThumbWin;
        private System.Threading.Tasks.Dataflow.ActionBlock<object> mUpdateBookThumbQueue;
        protected BackgroundWorker mHotZoneSwitch;
        protected BackgroundWorker mSysncBookWorker;
        protected BackgroundWorker mImportResWorker;
        private ImportUserResesManager mPortBookOper;
        private ProgressBox mPrgBox;
        private List<UserResourceModel> mlstFinishedUpload;
        public CreateGroupData CreateGroupDataCallBack;
        private bool isSyncContent;
        private lanvoto.utility.Common.Win7Helper win7Helper;

        #endregion

        #region 初始化

        /// <summary>
        /// Window chrome is set first, then the content is built, then messaging, the overlay and
        /// the open thread are wired. ucReader must already be set by the earlier calls, because
        /// its events are subscribed at the end.
        /// </summary>
        public BaseBookReader()
        {
            Title = "人教阅读";
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            this.Loaded += Textbook_Loaded;
            this.Closing += Textbook_Closing;
            this.SourceInitialized += Window_SourceInitialized;

            // One project branch value swaps the title and uses a different icon resource; every
            // other branch uses the reader assembly's icon.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.奥顿)
            {
                Title = "八桂教学通";
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/logo.ico", UriKind.RelativeOrAbsolute));
            }
            else
            {
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/lanvoto.reader;component/czpt.ico", UriKind.RelativeOrAbsolute));
            }
            InitBookContent();
            InitBookContentEvent();

            mBookResHelper = new BookResHelper(this);

            //初始化MessageBus消息
            MessageBus.Default.Unregister<ToastInfo>(this, SdkConstants.MESSAGEBUS_TOKEN_INNERBOOK);
            MessageBus.Default.Register<ToastInfo>(this, SdkConstants.MESSAGEBUS_TOKEN_INNERBOOK, ShowToastInfo);

            MessageBus.Default.Unregister<SdkMessage>(this);
            MessageBus.Default.Register<SdkMessage>(this, HandleSdkMessage);

            InitTextbookOverlay();

            InitOpenTextbookThread();

            // Unsubscribing before subscribing keeps repeated wiring from doubling the open and
            // close handlers.
            ucReader.OnDocumentClose -= new SELMELIO.Utilities.EventHandler<string>(PdfSDK_OnDocumentClose);
            ucReader.OnDocumentOpen -= new SELMELIO.Utilities.EventHandler<string>(PdfSDK_OnDocumentOpen);
            ucReader.OnDocumentClose += new SELMELIO.Utilities.EventHandler<string>(PdfSDK_OnDocumentClose);
            ucReader.OnDocumentOpen += new SELMELIO.Utilities.EventHandler<string>(PdfSDK_OnDocumentOpen);
        }

        #endregion

        #region 审核
        /// <summary>
        /// 资源审核
        /// </summary>
        /// <param name="e"></param>
        private void ResourceAuditing(FoxitMouseEventArgs e)
        {
      
        }

      
        /// <summary>
        /// 批注审核结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AuditingResult(object sender, AuditingEventArgs e)
        {
            // Marshalled to the UI thread with a blocking Invoke, so the raising thread waits
            // until the marker, states and toast are updated.
            Dispatcher.Invoke(new Action(() =>
            {
                ToastInfo toast = new ToastInfo();
                // Only this result code is handled as success. Any other code shows a failure
                // toast with the returned message, except book-level results (ObjectType 3), which
                // are forwarded instead.
                if (e.AuditingModel.ResultCode == "500110")
                {
                    toast.Content = "操作完成";
                    toast.IconType = ToastMessageIconType.成功;
                    // ObjectType 0 and 2 get a marker image on the page; these are the values
                    // OpenResMethod assigns for ResourcesModel and TopicContentModel.
                    if (e.AuditingModel.ObjectType == 0 || e.AuditingModel.ObjectType == 2)
                    {
                        // State 1 picks the checked image; any other state picks the unchecked
                        // one.
                        string url = e.AuditingModel.State == 1 ? "checked.png" : "unchecked.png";
                        string p = string.Format(@"{0}{1}\{2}", AppDomain.CurrentDomain.BaseDirectory, @"\Resources\Images", url);
                        // Converts the textbook page number to a reader page index. A page missing
                        // from the map throws KeyNotFoundException inside the Invoke.
                        int pageIndex = DicPageNumByIndex[(int)e.AuditingModel.PageNum];
                        var rectangle = ucReader.GetPageRectangle(pageIndex);
                        // Keeps the 5-unit marker inside the page width. For example, page width
                        // 600 and Right 595 give 602 >= 600, so Right becomes 585 and the marker
                        // spans 587 to 592; Top is increased by 5 at the same time.
                        if (e.AuditingModel.Right + 7 >= rectangle.Width)
                        {
                            e.AuditingModel.Right = e.AuditingModel.Right - 10;
                            e.AuditingModel.Top = e.AuditingModel.Top + 5;
                        }
                        ucReader.AddImageAnnot(p, e.AuditingModel.Right + 2, e.AuditingModel.Top, e.AuditingModel.Right + 7, e.AuditingModel.Top - 5, "auditing", pageIndex);
                        // Requests audit info for the visible pages again, so resource states
                        // refresh after the marker is drawn.
                        GetAuditInfo();
                    }
                    else if (e.AuditingModel.ObjectType == 1)
                    {
                        // ObjectType 1 covers a whole page. Its state goes to State for the left
                        // page or to RightState for the right page, matched by comparing the
                        // audited page number with the textbook number of each visible page.
                        int pageNum = ucReader.CurLeftPage;
                        // Reader page 0 is handled as a lone right-hand page, so the state goes
                        // straight to RightState without a number match.
                        if (pageNum == 0)
                        {
                            int index = DicIndexByPageNum[pageNum + 1];
                            mTextBookReaderVM.RightState = e.AuditingModel.State;
                        }
                        else
                        {
                            if (DicIndexByPageNum[pageNum] == (int)e.AuditingModel.PageNum) mTextBookReaderVM.State = e.AuditingModel.State;
                            // The right page is checked only when the next reader page exists in
                            // the map, which avoids a KeyNotFoundException on the last page.
                            if (DicIndexByPageNum.Keys.Contains(pageNum + 1) && DicIndexByPageNum[pageNum + 1] == (int)e.AuditingModel.PageNum) mTextBookReaderVM.RightState = e.AuditingModel.State;
                        }
                    }
                    else if (e.AuditingModel.ObjectType == 3)
                    {
                        // A book-level success is forwarded as SetAuditBookState with 1, the state
                        // and a message, and returns before any toast is shown.
                        MessageBus.Default.Send<SdkMessage>(new SdkMessage() { Command = SdkCommand.SetAuditBookState, Args = new object[] { 1, e.AuditingModel.State, "操作成功" } });
                        return;
                    }
                }
                else
                {
                    if (e.AuditingModel.ObjectType == 3)
                    {
                        // A book-level failure is forwarded with 0 in place of a toast.
                        MessageBus.Default.Send<SdkMessage>(new SdkMessage() { Command = SdkCommand.SetAuditBookState, Args = new object[] { 0, e.AuditingModel.State, "操作失败" } });
                        return;
                    }
                    toast.Content = "操作失败：" + e.AuditingModel.Msg;
                    toast.IconType = ToastMessageIconType.错误;
                }
                ShowToastInfo(toast);
            }));
        }

        /// <summary>
        /// Runs only for internal use. It subscribes RefreshResState once (remove, then add) and
        /// asks the view model for audit data of the visible pages. Pages missing from the map, and
        /// the right page in single-sheet mode, are sent as 0.
        /// </summary>
        private void GetAuditInfo()
        {
            if (CommonParamter.Instance.IsInternalUse)
            {
                mTextBookReaderVM.WhenDataBackHandler -= RefreshResState;
                mTextBookReaderVM.WhenDataBackHandler += RefreshResState;
                bool isDoubleSheet = ucReader.IsDoubleSheet();
                int leftPageNum = ucReader.CurLeftPage;
                int tbPageLeftNum = DicIndexByPageNum.Keys.Contains(leftPageNum) ? DicIndexByPageNum[leftPageNum] : 0;
                int tbPageRightNum = 0;
                if (isDoubleSheet)
                {
                    tbPageRightNum = DicIndexByPageNum.Keys.Contains(leftPageNum + 1) ? DicIndexByPageNum[leftPageNum + 1] : 0;
                }
                mTextBookReaderVM.GetTextBookAuditInfo(TextbookID, tbPageLeftNum, tbPageRightNum);
            }       
        }


        /// <summary>
        /// 获取审核状态失败方法
        /// </summary>
        /// <param name="error"></param>
        private void ShowGetBookStateDataError(string error)
        {
            // Blocking marshal to the UI thread so the error toast is built there.
            Dispatcher.Invoke(new Action(() =>
            {
                ToastInfo toast = new ToastInfo();
                toast.Content = error;
                toast.IconType = ToastMessageIconType.错误;
                ShowToastInfo(toast);
            }));
        }
        /// <summary>
        /// Callback for the view model's data-back event, subscribed in GetAuditInfo. The count is
        /// read before the task starts, and an empty list does nothing.
        /// </summary>
        private void RefreshResState()
        {
            try
            {
                var totalCount = mTextBookReaderVM.CurrentPageAuditResList.Count;
                if (totalCount <= 0) return;
                Task.Factory.StartNew(() =>
                {
                    mAuditResourcesWindow.RefreshAuditResourceInfo(string.Format("本页共{0}个批注资源", totalCount));
                    int count = 0;
                    // Waits for the reader control for at most 50 polls of 500 ms, about 25
                    // seconds. count reaches 50 only when the wait gave up, and then the
                    // properties are not applied.
                    while(ucReader == null)
                    {
                        Thread.Sleep(500);
                        count++;
                        if (count == 50)
                        {
                            break;
                        };
                    }
                    if (count != 50)
                    {
                        ucReader.SetResourcePropertyEx(mTextBookReaderVM.CurrentPageAuditResList);
                        // SetResourceLocker goes through ucReader.Invoke, while
                        // SetResourcePropertyEx above runs directly on the task thread.
                        ucReader.Invoke(new System.Action(() => ucReader.SetResourceLocker()));
                    }
                    
                });
            }
            catch { }
        }

        /// <summary>
        /// 关闭报告窗口
        /// </summary>
        private void CloseResMethod()
        {
            // Nothing happens in teaching mode. Otherwise the overlay is activated first and the
            // reader last, so the reader ends up as the active window.
            if (CommonParamter.Instance.IsTeaching)
                return;
            Dispatcher.Invoke(new Action(() =>
            {
                mTextbookOverlay.Activate();
                Instance.Activate();
            }));
        }

        /// <summary>
        /// 关闭审核窗口
        /// </summary>
        private void CloseAuditWindow()
        {
            // Runs only for internal use. The attached audit tool window is found through
            // Instance.Tag, closed, and the link is cleared; any error is swallowed.
            if (!CommonParamter.Instance.IsInternalUse)
                return;
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    //关闭审核窗口
                    if (Instance.Tag != null && Instance.Tag is Window)
                    {
                        (Instance.Tag as Window)?.Close();
                        Instance.Tag = null;
                    }
                }
                catch { }
            }));
        }

        /// <summary>
        /// 弹出审核窗口
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="resource"></param>
        private void OpenResMethod(Window owner, BaseModel resource)
        {
            // Returns early for a null resource, outside internal use and in teaching mode. Any
            // previously attached audit window is closed first, so only one stays linked to the
            // owner.
            if (resource == null || !CommonParamter.Instance.IsInternalUse || CommonParamter.Instance.IsTeaching)
                return;
            CloseAuditWindow(); //关闭审核窗口
            try
            {
                var am = new AuditModel();
                float left = 0, top = 0, right = 0, bottom = 0;

                // ResourcesModel positions come from OriTreePos, which needs at least six
                // comma-separated fields; fields 2 to 5 are left, top, right and bottom. Any parse
                // failure returns without opening a window.
                if (resource is ResourcesModel)
                {
                    var res = resource as ResourcesModel;
                    if (res == null) return;
                    var split = res.OriTreePos.Split(',');
                    if (split.Length < 6 || !MathConverter.TryObjectToFloat(split[2], out left) || !MathConverter.TryObjectToFloat(split[3], out top) || !MathConverter.TryObjectToFloat(split[4], out right) || !MathConverter.TryObjectToFloat(split[5], out bottom))
                        return;
                    am.ObjectType = 0;
                    am.PageNum = res.PageNum;
                    am.ObjectId = res.ResID;
                    am.Pos = string.Format("{0},{1},{2},{3}", left, top, right, bottom);
                    am.Title = res.Title;
                    am.Left = left;
                    am.Right = right;
                    am.Top = top;
                }
                else if (resource is TopicContentModel)
                {
                    var res = resource as TopicContentModel;
                    if (res == null) return;
                    // TopicContentModel positions come from AnnotPos fields 0 to 3, and at least
                    // four fields are required.
                    var split = res.AnnotPos.Split(',');
                    if (split.Length < 4 || !MathConverter.TryObjectToFloat(split[0], out left) || !MathConverter.TryObjectToFloat(split[1], out top) || !MathConverter.TryObjectToFloat(split[2], out right) || !MathConverter.TryObjectToFloat(split[3], out bottom))
                        return;
                    am.TbId = res.Tbid;
                    am.PageNum = res.PageNum;
                    am.ObjectId = res.TopicId;
                    am.ObjectType = 2;
                    am.Pos = string.Format("{0},{1},{2},{3}", left, top, right, bottom);
                    am.Title = "页面作答";
                    am.Left = left;
                    am.Right = right;
                    am.Top = top;
                }
                // Other BaseModel types leave ObjectId empty and stop here.
                if (string.IsNullOrEmpty(am.ObjectId)) return;

                Dispatcher.Invoke(new Action(() =>
                {
                    AuditingToolWindow window = new AuditingToolWindow();
                    window.Closing += MAuditingToolWindow_Closing;
                    window.AuditingModel = am;
                   
                    // Links the window to its owner. The owner's Tag points to the window so
                    // Owner_LocationChanged and CloseAuditWindow can find it. Closing the owner
                    // closes the window, and MAuditingToolWindow_Closing clears the Tag again.
                    if (owner != null && owner.IsLoaded)
                    {
                        window.Owner = owner;
                        owner.Tag = window;
                        owner.Closed += (sender, e) =>
                        {
                            window.Close();
                        };
                        owner.LocationChanged += Owner_LocationChanged;
                    }
                        
                    window.Show();
                    // Page-answer audits are placed beside the annotation. Its top-left PDF point
                    // is converted to client and then screen coordinates, and the window is
                    // shifted 50 pixels right. Float coordinates are truncated to int before the
                    // conversion.
                    if (am.ObjectType == 2)
                    {
                        int x = 0;
                        int y = 0;
                        int pageIndex = DicPageNumByIndex[am.PageNum];
                        ucReader.ConvertPageCoordToClientCoord(pageIndex, new System.Drawing.Point((int)am.Left, (int)am.Top), ref x, ref y);
                        var p = ucReader.PointToScreen(new System.Drawing.Point(x, y));
                        window.Top = p.Y;
                        window.Left = p.X + 50;
                        return;
                    }
                    // Other audits sit at the owner's top-left corner, or at 0,0 when there is no
                    // owner.
                    window.Top = owner == null ? 0 : owner.Top;
                    window.Left = owner == null ? 0 : owner.Left;
                }));
            }
            catch { }
        }
       
        internal void OpenResMethod2(System.Windows.Window owner, object obj)
        {
           
        }
        
        /// <summary>
        /// Hides the window attached through Tag when the owner becomes invisible. It does nothing
        /// when that window is already hidden or the owner becomes visible.
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Window owner = sender as Window;
            if (owner == null || owner.Tag == null) return;
            Window window = owner.Tag as Window;
            if (window == null || window.IsVisible == false)
                return;
            if (!(bool)e.NewValue)
                window.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Breaks the owner-to-window link, so later lookups through Tag don't reach a window that
        /// is closing.
        /// </summary>
        private void MAuditingToolWindow_Closing(object sender, CancelEventArgs e)
        {
            Window window = sender as Window;
            if (window == null || window.Owner == null) return;
            window.Owner.Tag = null;
        }
        /// <summary>
        /// Keeps the attached window's top-left corner aligned with the owner while the owner
        /// moves.
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            Window mCurrentWindow = sender as Window;
            if (mCurrentWindow == null || mCurrentWindow.Tag == null || !(mCurrentWindow.Tag is Window)) return;
            Window window = mCurrentWindow.Tag as Window;
            window.Top = mCurrentWindow.Top;
            window.Left = mCurrentWindow.Left;
        }

        /// <summary>
        /// 审核本页
        /// </summary>
        /// <param name="isLeftPage"></param>
        /// <param name="isPass"></param>
        private void AuditBookPage(bool isLeftPage, int isPass)
        {
            // Any isPass other than 1 or 2 becomes state 0. The left page needs a non-zero reader
            // page that is present in the map; the right page is the next reader page. A missing
            // page returns without action.
            int pageNum = ucReader.CurLeftPage;
            AuditModel am = new AuditModel() { State = isPass == 2 ? 2 : (isPass == 1 ? 1 : 0), TbId = TextbookID, ObjectId = TextbookID, ObjectType = 1, Title = TextbookName };
            if (isLeftPage)
            {
                if (pageNum == 0 || !DicIndexByPageNum.ContainsKey(pageNum)) return;
                int index = DicIndexByPageNum[pageNum];
                am.PageNum = index;
            }
            else
            {
                pageNum++;
                if (!DicIndexByPageNum.ContainsKey(pageNum)) return;
                int index = DicIndexByPageNum[pageNum];
                am.PageNum = index;
            }
            // 1 audits directly and reactivates the overlay, 2 opens AuditingWindow and 0 opens
            // AuditListWindow. Other isPass values match no case and do nothing.
            switch (isPass)
            {
                case 1:
                    AuditingHelper.AuditingRes(am);
                    mTextbookOverlay.Activate(); //激活顶层窗口
                    break;
                case 2:
                    new AuditingWindow(am) { Owner = mTextbookOverlay }.Show();
                    break;
                case 0:
                    am.State = 0;
                    new AuditListWindow(am) { Owner = mTextbookOverlay }.Show();
                    break;
            }
        }

        private void SetAllPageChecked()
        {
            AuditingHelper.SetAllTextbookPagePass(TextbookID);
        }

        /// <summary>
        /// Packs the color as 0x00BBGGRR and drops alpha. Colors.Red (255,0,0) gives 0x0000FF =
        /// 255, and Colors.Transparent, stored as white with alpha 0, gives 0xFFFFFF.
        /// </summary>
        public uint ParseRGB(System.Windows.Media.Color color)
        {
            return ((uint)color.B << 16) | (ushort)(color.G << 8 | color.R);
        }
        

        /// <summary>
        /// Removes the tracked temporary marker from its page. The slot is cleared in finally, so a
        /// failed removal is not retried.
        /// </summary>
        private void DeleteTempAnnot()
        {
            if (auditTempAnnotInfo != null)
            {
                try
                {
                    PDFPageAnnots mPageAnnots = ucReader.GetPageAnnots(auditTempAnnotInfo.Item2);
                    if (mPageAnnots == null || auditTempAnnotInfo.Item3 == null)
                        return;
                    mPageAnnots.RemoveAnnot(auditTempAnnotInfo.Item3);
                }
                catch { }
                finally
                {
                    auditTempAnnotInfo = null;
                }
            }
        }
        /// <summary>
        /// Replaces any previous temporary marker with a thin strip under a rectangle given as
        /// left,top,right,bottom. Example: "100,200,150,180" gives a strip from x 95 to 155 with
        /// top 180 and bottom 175. The strip is widened 5 on each side and is 5 tall below the
        /// bottom edge. Returns -1 for fewer than four fields or a parse failure.
        /// </summary>
        internal int AddTempResInfo(string resId, int pageIndex, string oriTreePos,bool bSetImageToolFlg=false)
        {
            DeleteTempAnnot();
            var split = oriTreePos.Split(',');
            float left, top, right, bottom;
            if (split.Length < 4 || !MathConverter.TryObjectToFloat(split[0], out left) || !MathConverter.TryObjectToFloat(split[1], out top) || !MathConverter.TryObjectToFloat(split[2], out right) || !MathConverter.TryObjectToFloat(split[3], out bottom))
                return -1;
            short nThickness = 2;   
            return AddResImage(resId, pageIndex, nThickness, left - 5, bottom, right + 5, bottom - 5, false, bSetImageToolFlg);
        }
        /// <summary>
        /// Adds an image annotation named after resId and records it as the temporary marker.
        /// Returns its index on the page, or -1 when the control, the page index or the page
        /// annotations are unavailable.
        /// </summary>
        private int AddResImage(string resId, int pageIndex, short nThickness, float left, float top, float right, float bottom, bool bSetLink,bool bSetImageToolFlg=false)
        {
            if (ucReader == null)
                return -1;
            if (pageIndex < 0)
                return -1;
            PDFPageAnnots mPageAnnots = ucReader.GetPageAnnots(pageIndex);
            if (mPageAnnots == null)
                return -1;
            string imgPath = string.Format(@"{0}{1}\{2}", AppDomain.CurrentDomain.BaseDirectory, @"lanvoto\Images", "rectangle.png");
            uint color_fill = ParseRGB(Colors.Transparent);
            uint color_border = ParseRGB(Colors.Red);
            int imgWidth = 20;
            int imgHeight = 20;
            int annotIndex = -1;
            int nFiled = 0;
            PDFAnnot mAnnotInstance = null;
            // Makes up to three attempts. When setup fails after the annotation is added, the
            // page's last annotation is removed and the loop tries again; the third failure is
            // rethrown.
            while (nFiled < 3)
            {
                nFiled++;
                // float.MinValue in any coordinate falls back to a 20 by 20 box at x 30, with its
                // top at the page height, and turns on the image tool.
                if (left == float.MinValue || top == float.MinValue || right == float.MinValue || bottom == float.MinValue)
                {
                    left = 30;
                    top = ucReader.GetPageHeight(pageIndex);
                    right = left + imgWidth;
                    bottom = top - imgHeight;
                    bSetImageToolFlg = true;
                }
                mAnnotInstance = mPageAnnots.AddAnnot(null, "Image", left, top, right, bottom);
                if (mAnnotInstance == null)
                    return -1;
                try
                {
                    mAnnotInstance.Name = resId;
                    mAnnotInstance.Locked = false;
                    mAnnotInstance.Thickness = nThickness;
                    // Through ParseRGB, red gives 255 and transparent gives 0xFFFFFF, so both
                    // colors are set here. A color that packs to 0, such as black, would be
                    // skipped.
                    if (color_border > 0) mAnnotInstance.Color = color_border;
                    if (color_fill > 0) mAnnotInstance.FillColor = color_fill;
                    if (!string.IsNullOrEmpty(imgPath))
                        mAnnotInstance.SetMediaPoster(imgPath);
                    if (bSetImageToolFlg)
                        ucReader.SetImageTool();
                    annotIndex = mPageAnnots.GetAnnotIndex(mAnnotInstance);

                    // Recorded so DeleteTempAnnot can remove it before the next marker is placed.
                    auditTempAnnotInfo = new Tuple<int, int, PDFAnnot>(annotIndex, pageIndex, mAnnotInstance);
                    return annotIndex;
                }
                catch (Exception)
                {
                    if (nFiled == 3) throw;
                    try
                    {
                        PDFPageAnnots mPageAnnots0 = ucReader.GetPageAnnots(pageIndex);
                        PDFAnnot mAnnotInstance0 = mPageAnnots.GetAnnot(mPageAnnots0.GetAnnotsCount() - 1);
                        mPageAnnots.RemoveAnnot(mAnnotInstance0);
                    }
                    catch { }
                }
            }
            return annotIndex;
        }
        /// <summary>
        /// Exports every page key of DicIndexByPageNum to a PNG named after the key, in the data
        /// folder for this user and textbook. Pages whose PNG already exists are skipped, so repeat
        /// calls export only the missing pages.
        /// </summary>
        public void ExportAllPagesAsPng()
        {
            var exportFolder = LantevanPathHelper.GetDataFolderPath(UserId, TextbookID);
            if (!Directory.Exists(exportFolder))
            {
                Directory.CreateDirectory(exportFolder);
            }
            foreach (var pageNum in DicIndexByPageNum)
            {
                var pngFile = System.IO.Path.Combine(exportFolder, string.Format("{0}.png", pageNum.Key));
                if (!File.Exists(pngFile))
                {
                    string exportFile = ucReader.ExportPdfToPng(pageNum.Key, exportFolder);
                    // The exported file is renamed to the key-based name.
                    File.Move(exportFile, pngFile);
                    PageImageDic.Add(pageNum.Key, exportFile);
                }
            }
        }

        /// <summary>
        /// Uses a non-blocking BeginInvoke to show either a fixed success toast or the returned
        /// message as an error toast.
        /// </summary>
        private void GetAllPageResult(bool isSuccess, string msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isSuccess)
                {
                    ShowToastInfo(new ToastInfo { Content = "设置成功", IconType = ToastMessageIconType.成功 });
                }
                else
                {
                    ShowToastInfo(new ToastInfo { Content = msg, IconType = ToastMessageIconType.错误 });
                }
            }));
        }

#endregion

        /// <summary>
        /// Parses "left,top,right,bottom" and delegates to the float overload. Returns null for an
        /// empty string, fewer than four fields or any field that doesn't parse.
        /// </summary>
        internal AnnotScreenData GetScreenPointByPdfPoint(string position, int pageNum)
        {
            if (string.IsNullOrEmpty(position))
                return null;
            string[] arr = position.Split(',');
            if (arr.Length < 4)
                return null;
            float left = 0, top = 0, right = 0, bottom = 0;
            if (arr.Length < 4 || !MathConverter.TryObjectToFloat(arr[0], out left) || !MathConverter.TryObjectToFloat(arr[1], out top) || !MathConverter.TryObjectToFloat(arr[2], out right) || !MathConverter.TryObjectToFloat(arr[3], out bottom))
                return null;
            return GetScreenPointByPdfPoint(left, top, right, bottom, pageNum);
        }

        /// <summary>
        /// Converts both corners from PDF page coordinates to client and then screen points. Width
        /// and height are the client-space differences scaled by M11 of the device transform, so
        /// both use the horizontal factor. For example, a 100-pixel client width with M11 0.8 gives
        /// 80.
        /// </summary>
        internal AnnotScreenData GetScreenPointByPdfPoint(float left, float top, float right, float bottom, int pageNum)
        {
            AnnotScreenData asd = new AnnotScreenData();

            Matrix matrix = VisualHelper.GetTransformFromDevice(this);
            // The page number must be a key of DicPageNumByIndex; otherwise this throws.
            int index = this.DicPageNumByIndex[pageNum];
            int x = 0, y = 0;
            ucReader.ConvertPageCoordToClientCoord(index, new System.Drawing.Point((int)left, (int)top), ref x, ref y);

            var lPt = ucReader.PointToScreenEx(new System.Drawing.Point(x, y));

            int right1 = 0, bottom1 = 0;
            ucReader.ConvertPageCoordToClientCoord(index, new System.Drawing.Point((int)right, (int)bottom), ref right1, ref bottom1);

            var rPt = ucReader.PointToScreenEx(new System.Drawing.Point(right1, bottom1));

            double width = Math.Abs(right1 - x) * matrix.M11;
            double height = Math.Abs(bottom1 - y) * matrix.M11;

            asd.Start = new System.Windows.Point(lPt.X, lPt.Y);
            asd.End = new System.Windows.Point(rPt.X, rPt.Y);
            asd.Width = width;
            asd.Height = height;
            return asd;
        }

    }
}
