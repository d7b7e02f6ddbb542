/*
 * Holds the state behind the floating tool palette: the tool toggle flags, dragging of the palette
 * window, and the mapping of tool choices onto the shared board settings in BoardManager. A tool
 * name from the view is parsed and the toggles are updated. The board's ink editing mode is then
 * set, or a timer or phone-code window is opened, and the board is refreshed. A usage message goes
 * out through IBigDataService and CommandChanged is raised. Dragging relies on the press, move and
 * release commands arriving in that order and sharing StartPoint and IsDragMove. Pen setting
 * changes, clearing and undo/redo arrive as events from a PenSetViewModel resolved in the
 * constructor.
 */
using NLog;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfScreenHelper;
using WELDEDEX.TeacherBoard.CommonUI.UI;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;
using TeacherBoard.Views;

namespace TeacherBoard.ViewModels
{
    public class ToolWindowViewModel: BindableBase
    {
        private ILogger _logger;
        private IContainerExtension _container;
        private IEventAggregator _event;
        /// <summary>
        /// Holds the phone-code dialog only while its modal ShowDialog call is running, so
        /// CloseCodeWnd can close it from elsewhere; null the rest of the time.
        /// </summary>
        private PhoneCodeWindow CodeWnd;
        /// <summary>
        /// Created on the first timer request and then kept, so later requests show the same window
        /// again instead of building a new one.
        /// </summary>
        private SetTimerWindow setTimeWindow;
        private PenSetViewModel penSet;
        /// <summary>
        /// Toggle flags bound to the palette buttons; UpdateControlStatus keeps exactly one of
        /// arrow, pen and eraser true, starting from arrow.
        /// </summary>
        private bool isCheckArrow;
        private bool isCheckPen;
        private bool isCheckEraser;
        private bool isCheckTimer;
        private bool isCheckPhone;
        /// <summary>
        /// Settings popups for pen and eraser; UpdateControlStatus opens them only on a second tap
        /// of a tool that is already selected.
        /// </summary>
        private bool isShowPenSet;
        private bool isShowEraserSet;
        private bool isToolShrink;
        /// <summary>
        /// Raised at the end of every tool command with the parsed status, including Timer, Phone
        /// and unrecognised names mapped to Arrow.
        /// </summary>
        public event Action<EToolSelectedStatus> CommandChanged;
        /// <summary>
        /// True from the move that starts a drag until the next mouse-up; while true, every move
        /// with a button held shifts the window without checking the start threshold again.
        /// </summary>
        public bool IsDragMove
        {
            get;
            set;
        }
        private Point startPoint; //窗口位置
        /// <summary>
        /// Press position in window coordinates, taken on mouse-down and reset when a drag begins;
        /// each move delta is measured from it.
        /// </summary>
        public Point StartPoint
        {
            get { return startPoint; }
            private set 
            { 
                startPoint = value;
            }
        }
        /// <summary>
        /// Starts in pointer mode and subscribes to the pen settings model's three events, which
        /// route width and colour, clear and undo/redo requests to the board.
        /// </summary>
        public ToolWindowViewModel(IContainerExtension container, ILogger logger, IEventAggregator @event)
        {
            _container = container;
            _event = @event;
            _logger = logger;
            IsCheckArrow = true;
            _container = container;
            PenSet = _container.Resolve<PenSetViewModel>();
            PenSet.PenSetChanged += PenSet_PenSetChanged;
            PenSet.ClearBoard += PenSet_ClearBoard;
            PenSet.UndoEvent += PenSet_UndoEvent;            
        }

        /// <summary>
        /// Clears the board and reports it, then returns the palette to pointer mode and closes the
        /// eraser settings through EventToolOperate.
        /// </summary>
        private void PenSet_ClearBoard()
        {
            BoardManager.GetInstance().ClearBoard();
            BigMessage bigMessage = DataManager.Instance.GetMessageInfo("teacher_click_newwhiteboard_eraserempty", "", "");
            _container.Resolve<IBigDataService>().SendMessageAsync(bigMessage);
            EventToolOperate(EToolSelectedStatus.Clear);
        }

        /// <summary>
        /// Acts only on the first board, and with no boards the null-conditional call does nothing;
        /// true undoes, false redoes.
        /// </summary>
        private void PenSet_UndoEvent(bool isUndo)
        {
            if (isUndo == true)
            {
                BoardManager.GetInstance().AllBoard.FirstOrDefault()?.Undo();
            }
            else
            {
                BoardManager.GetInstance().AllBoard.FirstOrDefault()?.Redo();
            }
        }

        /// <summary>
        /// Copies the pen settings into the shared board settings; UpdateBoard then applies them.
        /// </summary>
        private void PenSet_PenSetChanged(PenSetViewModel obj)
        {
            BoardManager.GetInstance().BoardSet.PenWidth = obj.PenWidth;
            // Height takes the pen width as well, so the pen tip is always as tall as it is wide.
            BoardManager.GetInstance().BoardSet.PenHeight = obj.PenWidth;
            BoardManager.GetInstance().BoardSet.EraserWidth = obj.EraserWidth;
            BoardManager.GetInstance().BoardSet.Color = obj.PenColor;
            BoardManager.GetInstance().UpdateBoard(null);
        }

        public PenSetViewModel PenSet
        {
            get { return penSet; }
            set { SetProperty(ref penSet, value); }
        }
        #region 绑定命令
        public bool IsCheckArrow
        {
            get { return isCheckArrow; }
            set { SetProperty(ref isCheckArrow, value); }
        }
        public bool IsCheckPen
        {
            get { return isCheckPen; }
            set { SetProperty(ref isCheckPen, value); }
        }
        public bool IsCheckEraser
        {
            get { return isCheckEraser; }
            set { SetProperty(ref isCheckEraser, value); }
        }
        public bool IsCheckTimer
        {
            get { return isCheckTimer; }
            set { SetProperty(ref isCheckTimer, value); }
        }
        public bool IsCheckPhone
        {
            get { return isCheckPhone; }
            set { SetProperty(ref isCheckPhone, value); }
        }
        /// <summary>
        /// 是否打开笔设置
        /// </summary>
        public bool IsShowPenSet
        {
            get => isShowPenSet;
            set { SetProperty(ref isShowPenSet, value); }
        }
        /// <summary>
        /// 是否打开橡皮设置
        /// </summary>
        public bool IsShowEraserSet
        {
            get => isShowEraserSet;
            set { SetProperty(ref isShowEraserSet, value); }
        }
        /// <summary>
        /// Every assignment sends a fold or unfold usage message on a background task, even when
        /// the value is unchanged: true sends the tract code, false the unfold code. This path
        /// creates its own BigDataService rather than resolving one from the container.
        /// </summary>
        public bool IsToolShrink
        {
            get => isToolShrink;
            set 
            { 
                SetProperty(ref isToolShrink, value);
                Task.Run(() =>
                {
                    string messageCode = "teacher_click_newwhiteboard_unfold";
                    if (value == true)
                    {
                        messageCode = "teacher_click_newwhiteboard_tract";
                    }
                    BigMessage bigMessage = DataManager.Instance.GetMessageInfo(messageCode, "", "");
                    IBigDataService bigDataService = new BigDataService();
                    bigDataService.SendMessageAsync(bigMessage);
                });
            }
        }

        DelegateCommand<object> _previewMouseDownCommand;
        /// <summary>
        ///窗体上按下鼠标按钮事件，主要用于实现窗体的拖动
        /// </summary>
        public DelegateCommand<object> PreviewMouseDownCommand =>
            _previewMouseDownCommand ?? (_previewMouseDownCommand = new DelegateCommand<object>(ExecutePreviewMouseDownCommand));

        /// <summary>
        /// Records where the press happened, relative to the window containing the event source, as
        /// the reference point for the drag threshold.
        /// </summary>
        void ExecutePreviewMouseDownCommand(object parameter)
        {
            MouseButtonEventArgs e = parameter as MouseButtonEventArgs;

            _logger.Trace($"mouseDown {parameter}");

            try
            {
                //拖动鼠标

              Window window = Window.GetWindow(e.Source as DependencyObject);
              StartPoint = Mouse.GetPosition(window);

            }
            catch (Exception exp)
            {

            }
        }
        DelegateCommand<object> _previewMouseMoveCommand;
        /// <summary>
        /// 实现窗口的拖动
        /// </summary>
        public DelegateCommand<object> PreviewMouseMoveCommand =>
            _previewMouseMoveCommand ?? (_previewMouseMoveCommand = new DelegateCommand<object>(ExecutePreviewMouseMoveCommand));

        /// <summary>
        /// Drags only while the left or right button is held. Positions are relative to the window;
        /// adding Left and Top turns them into screen coordinates, which are checked against the
        /// window rectangle grown by 10 on each side. A drag starts once the pointer is more than
        /// 30 units from the press point. StartPoint is then reset so the first move has a zero
        /// delta and the window doesn't jump. After each shift the pointer sits back near
        /// StartPoint in window coordinates, so every later move yields only the new motion.
        /// </summary>
        void ExecutePreviewMouseMoveCommand(object parameter)
        {
            try
            {
                MouseEventArgs mouseEventArgs = parameter as MouseEventArgs;
                if (mouseEventArgs!=null&& (mouseEventArgs.LeftButton == MouseButtonState.Pressed || mouseEventArgs.RightButton == MouseButtonState.Pressed))
                {
                    //拖动鼠标
                    Window window = Window.GetWindow(mouseEventArgs.Source as DependencyObject);
                    Point getPosition = Mouse.GetPosition(window);
                    //寻找窗体内矩形区域
                    Rect movingArea = new Rect(window.Left, window.Top, window.Width, window.Height);
                    movingArea.Inflate(10, 10);
                    //判断鼠标移动时，起始点是否落在矩形区域内
                    bool isMoving = movingArea.Contains(new Point(window.Left + getPosition.X, window.Top + getPosition.Y));
                    //窗体位置偏差
                    Vector vector = getPosition - StartPoint;
                    // Example: pressed at (50,20) and now at (75,40), the distance is about 32,
                    // which is over 30, so the drag begins; at (60,30) it is about 14 and nothing
                    // moves.
                    if (IsDragMove||(isMoving && vector.Length > 30))
                    {
                        if(!IsDragMove)
                        {
                            StartPoint = getPosition;
                            vector = getPosition - StartPoint;
                        }
                        // Capturing the mouse keeps move events coming to the source element even
                        // when the pointer outruns the window and leaves the palette.
                        Mouse.Capture(mouseEventArgs.Source as IInputElement);
                        //窗体上边缘位置
                        double top = window.Top + vector.Y;
                        //窗体下边缘位置
                        double height = window.Top + window.Height + vector.Y;
                        ////显示器分辨率
                        var rect = Screen.PrimaryScreen.Bounds;
                        double scale = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                        _logger.Trace($"mouseMove height:{height}, Bounds:{rect}, scale:{scale}");
                        //窗体上边缘大于0 及 窗体下边缘小于屏幕高度
                        if (top > 0 && height*scale < rect.Height)
                        {
                            window.Top += vector.Y;
                        }
                        window.Left += vector.X;
                        IsDragMove = true;
                    }
                }

            }
            catch (Exception e)
            {

            }
        }
        DelegateCommand<object> _previewMouseUpCommand;
        /// <summary>
        /// 窗体上鼠标离开事件
        /// </summary>
        public DelegateCommand<object> PreviewMouseUpCommand =>
            _previewMouseUpCommand ?? (_previewMouseUpCommand = new DelegateCommand<object>(ExecutePreviewMouseUpCommand));

        /// <summary>
        /// Ends a drag by clearing the flag, releasing capture and marking the mouse-up handled, so
        /// later handlers don't treat the release after a drag as a click. A plain click with no
        /// drag passes through untouched.
        /// </summary>
        void ExecutePreviewMouseUpCommand(object parameter)
        {
            _logger.Trace($"mouseUp {parameter}");


            if (IsDragMove)
            {

                try
                {
                    IsDragMove = false;
                    Mouse.Capture(null);
                    (parameter as MouseButtonEventArgs).Handled = true;
                }
                catch (Exception e)
                {

                }
            }
        }
        DelegateCommand<string> boardToolCommand;
        /// <summary>
        /// 作业板画笔类型改变事件
        /// </summary>
        public DelegateCommand<string> BoardToolCommand =>
            boardToolCommand ?? (boardToolCommand = new DelegateCommand<string>(ExecuteBoardToolCommand));

        /// <summary>
        /// Unknown or null tool names fall back to Arrow. Arrow, Pen and Eraser set the board's ink
        /// editing mode and refresh the board, while Timer and Phone open windows and leave the
        /// mode alone. A usage message is sent only when a code was chosen, so Clear and other
        /// statuses send nothing. CommandChanged fires in every case.
        /// </summary>
        void ExecuteBoardToolCommand(string parameter)
        {
            EToolSelectedStatus toolstatus;
            if (!Enum.TryParse(parameter, out toolstatus))
            {
                toolstatus = EToolSelectedStatus.Arrow;
            }
            UpdateControlStatus(toolstatus);

            string messageCode = string.Empty;
            bool needChanged = true;
            _logger.Debug(parameter ?? "");
            switch (toolstatus)
            {
                case EToolSelectedStatus.Arrow:
                    BoardManager.GetInstance().BoardSet.InkModel = InkCanvasEditingMode.None;
                    messageCode = "teacher_click_newwhiteboard_select";
                    break;
                case EToolSelectedStatus.Pen:
                    BoardManager.GetInstance().BoardSet.InkModel = InkCanvasEditingMode.Ink;
                    messageCode = "teacher_click_newwhiteboard_brush";
                    break;
                case EToolSelectedStatus.Eraser:
                    BoardManager.GetInstance().BoardSet.InkModel = InkCanvasEditingMode.EraseByPoint;
                    messageCode = "teacher_click_newwhiteboard_eraser";
                    break;
                case EToolSelectedStatus.Timer:
                    ShowTimeWindow();
                    messageCode = "teacher_click_newwhiteboard_timer";
                    needChanged = false;
                    break;
                case EToolSelectedStatus.Phone:
                    needChanged = false;
                    messageCode = "teacher_click_newwhiteboard_telteaching";
                    // The dialog is owned by the main tool window, and ShowDialog blocks here
                    // until it closes, by the user or through CloseCodeWnd; the reference is
                    // dropped afterwards.
                    CodeWnd = _container.Resolve<PhoneCodeWindow>();

                    CodeWnd.Owner = BoardManager.GetInstance().MainToolWnd;
                    CodeWnd.ShowDialog();
                    CodeWnd = null;

                    break;
                default:
                    needChanged = false;
                    break;
            }
            // Only the ink mode changes need a board refresh.
            if (needChanged)
                BoardManager.GetInstance().UpdateBoard(null);
            if (!string.IsNullOrWhiteSpace(messageCode))
            {
                BigMessage bigMessage = DataManager.Instance.GetMessageInfo(messageCode, "", "");
                _container.Resolve<IBigDataService>().SendMessageAsync(bigMessage);
            }
            CommandChanged?.Invoke(toolstatus);

        }

        DelegateCommand<object> _showPenCommand;
        public DelegateCommand<object> ShowPenCommand =>
            _showPenCommand ?? (_showPenCommand = new DelegateCommand<object>(ExecuteShowPenCommand));

        void ExecuteShowPenCommand(object data)
        {
        }

        #endregion
        /// <summary>
        /// 更新按钮状态
        /// </summary>
        /// <param name="value"></param>
        private void UpdateControlStatus(EToolSelectedStatus value)
        {
            IsCheckTimer = false;
            IsCheckPhone = false;
            switch (value)
            {
                case EToolSelectedStatus.Arrow:
                    IsCheckPen = false;
                    IsCheckEraser = false;
                    IsCheckArrow = true;
                    break;
                case EToolSelectedStatus.Pen:
                    if (IsCheckArrow == false && IsCheckEraser == false)
                    {
                        IsShowPenSet = true;
                    }
                    IsCheckArrow = false;
                    IsCheckEraser = false;
                    IsCheckPen = true;
                    break;
                case EToolSelectedStatus.Eraser:
                    if (IsCheckArrow == false && IsCheckPen == false)
                    {
                        IsShowEraserSet = true;
                    }
                    IsCheckArrow = false;
                    IsCheckPen = false;
                    IsCheckEraser = true;
                    break;
                default:
                    return;

            }
        }

        /// <summary>
        /// 发起的事件触法画笔
        /// </summary>
        /// <param name="data"></param>
        public void EventToolOperate(object data)
        {
            if (data is EToolSelectedStatus)
            {
                EToolSelectedStatus toolstatus = (EToolSelectedStatus)data;
                switch (toolstatus)
                {
                    case EToolSelectedStatus.Clear:
                        {
                            ExecuteBoardToolCommand("Arrow");
                            IsShowEraserSet = false;
                        }
                        break;
                    case EToolSelectedStatus.Arrow:
                        {
                            ExecuteBoardToolCommand("Arrow");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Closing the dialog makes the pending ShowDialog in the tool command return; nothing
        /// happens when no phone dialog is open.
        /// </summary>
        public void CloseCodeWnd()
        {
            if (CodeWnd != null)
            {
                CodeWnd.Close();
                CodeWnd = null;

            }
        }

        /// <summary>
        /// Queued on the UI dispatcher, so it may be called from any thread and runs after the
        /// current UI work. The first call creates a topmost timer window owned by the main tool
        /// window.
        /// </summary>
        public void ShowTimeWindow()
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (setTimeWindow == null)
                {
                    setTimeWindow = _container.Resolve<SetTimerWindow>();

                    //设置计时器顶级
                    setTimeWindow.Topmost = true;
                    setTimeWindow.Owner = BoardManager.GetInstance().MainToolWnd;
                    setTimeWindow.Show();
                }
                else
                {
                    //检测是否关闭，关闭则重新显示
                    SetTimerWindowViewModel setTimerWindowViewModel = setTimeWindow.DataContext as SetTimerWindowViewModel;
                    BeginCountDownWindowViewModel beginCountDownWindowViewModel = setTimerWindowViewModel.BeginDownWindow?.DataContext as BeginCountDownWindowViewModel;
                    // The timer setup window is shown again only when no countdown window exists
                    // yet, or when both the countdown window and its minimised clock window are
                    // hidden, so it never appears over a visible countdown.
                    if (beginCountDownWindowViewModel == null || (!setTimerWindowViewModel.BeginDownWindow.IsVisible && !beginCountDownWindowViewModel.ClockMinWindow.IsVisible))
                    {
                        setTimeWindow.Show();
                    }
                }
            });
        }
    }
}
