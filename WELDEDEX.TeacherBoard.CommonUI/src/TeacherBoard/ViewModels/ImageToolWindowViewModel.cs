/*
 * Runs a floating image tool window. Tool-button commands become ink modes, zoom, rotation, clear,
 * undo and redo on the image currently being edited, which comes from
 * ImageEditWindowVM.GetCurImageEdit. Each local action and stylus point is reported through
 * CommandChanged or StrokeChanged. The reverse path (ExecuteRemoteCommand, AddStroke, MoveCanvas,
 * SetPen) replays incoming commands and strokes onto the same image without raising CommandChanged
 * itself. ImageBoardSet holds the shared mode and pen settings that are pushed to the current
 * image through Update, and the preview mouse commands let the user drag the window.
 * ImageEditWindowVM must be assigned before tool commands, pen changes or strokes arrive, because
 * those handlers dereference it.
 */
using NLog;
using System;
using System.Windows.Ink;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System.Windows.Controls;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Models;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WpfScreenHelper;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherBoard.CommonUI.UI;
using System.Windows.Media;
using System.Threading.Tasks;

namespace TeacherBoard.ViewModels
{
    /// <summary>
    /// Every bool flag below goes through Prism's SetProperty, so bound tool buttons are notified
    /// only when a value actually changes.
    /// </summary>
    public class ImageToolWindowViewModel : BindableBase
    {
        private ILogger _logger;
        //  是否拖动窗口
        public bool IsDragMove { get; set; }
        /// <summary>
        /// Window-relative position of the last press. Because it is relative to the window and not
        /// the screen, the drag delta stays valid after the window itself has moved.
        /// </summary>
        public Point StartPoint { get; private set; }
        /// <summary>
        /// Command is the EToolImageSelectedStatus name as text. Data is empty, a scale after a
        /// zoom, or "x,y" for image moves.
        /// </summary>
        public event Action<CommandChangedArgs> CommandChanged;
        /// <summary>
        /// Raised once per stylus down, move and up, with Status "start", "move" or "end". These
        /// are the same strings that AddStroke consumes on the receiving side.
        /// </summary>
        public event Action<PenPointChangedArgs> StrokeChanged;

        IContainerExtension _container;
        ImageEditWindowViewModel imageEditWindowVM;
        public BoardSet ImageBoardSet { get; set; }
        public ImageEditWindowViewModel ImageEditWindowVM
        {
            get { return imageEditWindowVM; }
            set
            {
                imageEditWindowVM = value;
                // Value must be non-null, since GetAllImageEdit is called on it directly. Each
                // image edit returned is hooked for moves and stylus input.
                foreach (var item in imageEditWindowVM.GetAllImageEdit())
                {
                    // Removing the move handlers before adding them keeps one subscription per
                    // item if the setter runs again with the same items.
                    item.MoveImageChanged -= Item_MoveImageChanged;
                    item.MoveImageChanged += Item_MoveImageChanged;

                    item.MoveEndEvent -= Item_MoveEndEvent;
                    item.MoveEndEvent += Item_MoveEndEvent;

                    item.Ink.InkBoardRender.StylusDownEvent += InkBoardRender_StylusDownEvent;
                    item.Ink.InkBoardRender.StylusMoveEvent += InkBoardRender_StylusMoveEvent;
                    item.Ink.InkBoardRender.StylusUpEvent += InkBoardRender_StylusUpEvent;
                }
            }
        }

        /// <summary>
        /// Starts in arrow mode with the pen settings' eraser section hidden. PenSet's clear,
        /// undo/redo and change events are routed to the current image through the handlers further
        /// down.
        /// </summary>
        public ImageToolWindowViewModel(IContainerExtension container, ILogger logger)
        {
            _logger = logger;
            IsCheckArrow = true;
            _container = container;
            PenSet = container.Resolve<PenSetViewModel>();
            PenSet.ClearBoard += PenSet_ClearBoard;
            PenSet.UndoEvent += PenSet_UndoEvent;
            PenSet.PenSetChanged += PenSet_PenSetChanged;
            PenSet.ShowEraser = Visibility.Collapsed;
            ImageBoardSet = new BoardSet();
        }

        private PenSetViewModel penSet;
        public PenSetViewModel PenSet
        {
            get { return penSet; }
            set { SetProperty(ref penSet, value); }
        }

        private bool isCheckArrow;

        public bool IsCheckArrow
        {
            get { return isCheckArrow; }
            set { SetProperty(ref isCheckArrow, value); }
        }

        private bool isCheckPen;

        public bool IsCheckPen
        {
            get { return isCheckPen; }
            set { SetProperty(ref isCheckPen, value); }
        }

        private bool isCheckEraser;

        public bool IsCheckEraser
        {
            get { return isCheckEraser; }
            set { SetProperty(ref isCheckEraser, value); }
        }

        private bool isCheckTimer;

        public bool IsCheckTimer
        {
            get { return isCheckTimer; }
            set { SetProperty(ref isCheckTimer, value); }
        }

        private bool isCheckPhone;

        public bool IsCheckPhone
        {
            get { return isCheckPhone; }
            set { SetProperty(ref isCheckPhone, value); }
        }


        private bool isShowPenSet;

        public bool IsShowPenSet
        {
            get { return isShowPenSet; }
            set { SetProperty(ref isShowPenSet, value); }
        }

        private bool isShowEraserSet;
        public bool IsShowEraserSet
        {
            get { return isShowEraserSet; }
            set { SetProperty(ref isShowEraserSet, value); }
        }

        private bool isToolShrink;
        public bool IsToolShrink
        {
            get { return isToolShrink; }
            set
            {
                SetProperty(ref isToolShrink, value);
                // The setter runs on every assignment, even when SetProperty found the value
                // unchanged. The analytics message is sent on the thread pool and not awaited, so
                // the setter returns at once.
                Task.Run(() =>
                {
                    var buryingPoint = "teacher_click_newwhiteboard_unfold";
                    // A true value (tool bar shrunk) selects the second event name; false keeps
                    // the first.
                    if (value)
                    {
                        buryingPoint = "teacher_click_newwhiteboard_tract";
                    }
                    var message = DataManager.Instance.GetMessageInfo(buryingPoint, "", "");
                    BigDataService bigDataService = new BigDataService();
                    bigDataService.SendMessageAsync(message);
                });
            }
        }


        private DelegateCommand<object> _previewMouseDownCommand;
        public DelegateCommand<object> PreviewMouseDownCommand => _previewMouseDownCommand ?? (_previewMouseDownCommand = new DelegateCommand<object>(ExecutePreviewMouseDownCommand));

        void ExecutePreviewMouseDownCommand(object parameter)
        {
            // If the parameter is not a MouseButtonEventArgs, this is null, the next access
            // throws, the catch swallows it, and StartPoint keeps its previous value.
            var mouseEvent = parameter as MouseButtonEventArgs;
            _logger.Trace($"mouseDown {parameter}");
            try
            {
                //MouseDown
                Window window = Window.GetWindow(mouseEvent.Source as DependencyObject);
                StartPoint = Mouse.GetPosition(window);
            }
            catch (Exception ex)
            {
            }
        }

        private DelegateCommand<object> _previewMouseMoveCommand;
        public DelegateCommand<object> PreviewMouseMoveCommand => _previewMouseMoveCommand ?? (_previewMouseMoveCommand = new DelegateCommand<object>(ExecutePreviewMouseMoveCommand));

        void ExecutePreviewMouseMoveCommand(object parameter)
        {
            //获取按下鼠标时位置
            try
            {

                var mouseEvent = parameter as MouseEventArgs;
                if (mouseEvent != null)
                {
                    // Dragging reacts only while the left or right button is held; plain hovering
                    // does nothing.
                    if (mouseEvent.LeftButton == MouseButtonState.Pressed
                        || mouseEvent.RightButton == MouseButtonState.Pressed
                        )
                    {
                        Window window = Window.GetWindow(mouseEvent.Source as DependencyObject);
                        var moveToPoint = Mouse.GetPosition(window);
                        // The window's bounds are grown by 10 on each side. The pointer, turned
                        // into screen-like coordinates by adding window.Left/Top, must fall inside
                        // them to start a drag.
                        Rect rect = new Rect(window.Left, window.Top, window.Width, window.Height);
                        rect.Inflate(10, 10);
                        var isInside = rect.Contains(new Point(window.Left + moveToPoint.X, window.Top + moveToPoint.Y));
                        Vector _v = moveToPoint - StartPoint;
                        // A drag starts once the pointer is more than 30 units from StartPoint.
                        // Example: a press at (100,20) and a move to (130,60) give a vector of
                        // (30,40) with length 50, so the window moves right 30 and down 40. Once
                        // IsDragMove is set, the threshold no longer applies.
                        if (IsDragMove || (isInside && _v.Length > 30d))
                        {
                            // 鼠标捕获
                            Mouse.Capture(mouseEvent.Source as IInputElement);
                            // top is the proposed new top edge and height is the proposed new
                            // bottom edge, both in window units before scaling.
                            double top = window.Top + _v.Y;
                            double height = window.Top + window.Height + _v.Y;
                            Rect rBounds = Screen.PrimaryScreen.Bounds;
                            var scale = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                            _logger.Trace($"mouseMove height:{height}, Bounds:{rBounds}, scale:{scale}");
                            // The vertical move is applied only if the new top stays above 0 and
                            // the bottom, scaled by the primary screen's DPI factor, stays below
                            // the screen height. Example: Top 100, Height 400, delta Y 50 and
                            // scale 1.5 give a bottom of 550 × 1.5 = 825, which is below 1080, so
                            // the window moves.
                            if (top > 0 && (height * scale) < rBounds.Height)
                            {
                                window.Top += _v.Y;
                            }

                            // Horizontal movement is never bounded.
                            window.Left += _v.X;
                            IsDragMove = true;
                        }

                    }
                }

            }
            catch (Exception e)
            {
            }
        }


        private DelegateCommand<object> _previewMouseUpCommand;
        public DelegateCommand<object> PreviewMouseUpCommand => _previewMouseUpCommand ?? (_previewMouseUpCommand = new DelegateCommand<object>(ExecutePreviewMouseUpCommand));


        void ExecutePreviewMouseUpCommand(object parameter)
        {
            _logger.Trace($"mouseUp {parameter}");
            if (IsDragMove)
            {
                try
                {

                    // Ending the drag releases the capture taken during the move, and marking the
                    // event handled keeps the release from also reaching controls under the
                    // pointer.
                    IsDragMove = false;
                    Mouse.Capture(null);
                    (parameter as MouseButtonEventArgs).Handled = true;
                }
                catch (Exception)
                {
                }
            }
        }

        private DelegateCommand<string> boardToolCommand;
        public DelegateCommand<string> BoardToolCommand => boardToolCommand ?? (boardToolCommand = new DelegateCommand<string>(ExecuteBoardToolCommand));

        void ExecuteBoardToolCommand(string parameter)
        {
            // A null or unknown parameter falls back to Arrow, so the arrow mode is applied and
            // reported.
            if (!Enum.TryParse(parameter, out EToolImageSelectedStatus status))
            {
                status = EToolImageSelectedStatus.Arrow;
            }
            // The button flags are updated before the switch, so a Pen or Eraser press that opens
            // a settings panel still selects that tool.
            UpdateControlStatus(status);
            string data = string.Empty;
            _logger.Trace(parameter ?? "");
            switch (status)
            {
                case EToolImageSelectedStatus.Arrow:
                    {
                        // Null from GetCurImageEdit (no current image) is tolerated by ?.; only
                        // the stored ImageBoardSet mode changes then.
                        ImageBoardSet.InkModel = InkCanvasEditingMode.None;
                        ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
                        break;
                    }
                case EToolImageSelectedStatus.Pen:
                    {

                        ImageBoardSet.InkModel = InkCanvasEditingMode.Ink;
                        ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
                        break;
                    }
                case EToolImageSelectedStatus.Eraser:
                    {
                        ImageBoardSet.InkModel = InkCanvasEditingMode.EraseByPoint;
                        ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
                        // Here the eraser panel always opens, unlike the conditional opening in
                        // UpdateControlStatus.
                        IsShowEraserSet = true;
                        break;
                    }
                case EToolImageSelectedStatus.ZoomOut:
                    {
                        var zoom = 0.5;
                        // ZoomOut adds 0.5 to the current scale and ZoomIn subtracts 0.5. Example:
                        // a scale of 1.0 becomes a request for 1.5.
                        var s = ImageEditWindowVM.GetCurImageEdit()?.GetScale() + zoom;
                        ImageEditWindowVM.GetCurImageEdit()?.Zoom(s == null ? 1 : (double)s);
                        var m = ImageEditWindowVM.GetCurImageEdit()?.GetScale();
                        // Data is the scale read back after Zoom, not the requested value;
                        // ExecuteCommandImp treats it as an absolute scale. With no current image,
                        // m is a null double? and ToString gives an empty string.
                        data = m.ToString();
                        break;
                    }
                case EToolImageSelectedStatus.ZoomIn:
                    {
                        var zoom = -0.5;
                        var s = ImageEditWindowVM.GetCurImageEdit()?.GetScale() + zoom;
                        ImageEditWindowVM.GetCurImageEdit()?.Zoom(s == null ? 1 : (double)s);
                        var m = ImageEditWindowVM.GetCurImageEdit()?.GetScale();
                        data = m.ToString();
                        break;
                    }
                case EToolImageSelectedStatus.Rotate:
                    {
                        ImageEditWindowVM.GetCurImageEdit()?.Rotate();
                        break;
                    }
                default: break;
            }
            // Raised for every status, including the Arrow fallback and statuses the switch does
            // nothing for.
            CommandChanged?.Invoke(new CommandChangedArgs() { Command = status.ToString(), Data = data });
        }

        #region 展示画笔和橡皮擦工具
        private DelegateCommand<object> _showPenCommand;
        public DelegateCommand<object> ShowPenCommand => _showPenCommand ?? (_showPenCommand = new DelegateCommand<object>(ExecuteShowPenCommand));

        void ExecuteShowPenCommand(object data)
        {
        }
        #endregion
        private void InkBoardRender_StylusUpEvent(System.Windows.Input.StylusPlugIns.RawStylusInput obj)
        {
            if (obj != null)
            {
                // Only the first point of each raw batch is forwarded. An empty batch yields a
                // default StylusPoint at (0,0), and the int cast truncates coordinates, so 12.7
                // becomes 12.
                var p = obj.GetStylusPoints().FirstOrDefault();
                StrokeChanged?.Invoke(new PenPointChangedArgs()
                {
                    Status = "end",
                    X = (int)p.X,
                    Y = (int)p.Y,
                });
            }
        }

        /// <summary>
        /// The stroke being rebuilt from remote "start"/"move"/"end" points. It stays set after
        /// "end".
        /// </summary>
        public Stroke ReceiveLastStroke { get; set; }
        private void InkBoardRender_StylusMoveEvent(System.Windows.Input.StylusPlugIns.RawStylusInput obj)
        {
            if (obj != null)
            {
                var p = obj.GetStylusPoints().FirstOrDefault();
                StrokeChanged?.Invoke(new PenPointChangedArgs()
                {
                    Status = "move",
                    X = (int)p.X,
                    Y = (int)p.Y,
                });
            }
        }

        void PointToScreen(System.Windows.Input.StylusPlugIns.RawStylusInput obj)
        {
            var p = obj.GetStylusPoints().FirstOrDefault();
            var t = ImageEditWindowVM.GetCurImageEdit()?.Ink.RenderTransform;
            var m = t as TransformGroup;
            var from = new Point(960, 0);
            var to = new Point();
            foreach (Transform item in m.Children)
            {
                item.TryTransform(from, out from);
            }
            t.Inverse.TryTransform(new Point(p.X, p.Y), out to);
            t.TryTransform(new Point(p.X, p.Y), out to);
        }

        private void InkBoardRender_StylusDownEvent(System.Windows.Input.StylusPlugIns.RawStylusInput obj)
        {
            if (obj != null)
            {
                var p = obj.GetStylusPoints().FirstOrDefault();
                StrokeChanged?.Invoke(new PenPointChangedArgs()
                {
                    Status = "start",
                    X = (int)p.X,
                    Y = (int)p.Y,
                });
            }
        }

        private void Item_MoveImageChanged(MoveImageArgs obj)
        {
            // The image offset is sent as "x,y" text so a receiver can reposition its copy.
            CommandChanged?.Invoke(new CommandChangedArgs() { Command = EToolImageSelectedStatus.Move.ToString(), Data = $"{obj.X},{obj.Y}" });
        }

        private void Item_MoveEndEvent(MoveImageArgs obj)
        {
            CommandChanged?.Invoke(new CommandChangedArgs() { Command = EToolImageSelectedStatus.MoveEnd.ToString(), Data = $"{obj.X},{obj.Y}" });
        }

        /// <summary>
        /// Timer and phone are cleared for every status. Arrow, Pen and Eraser each leave exactly
        /// one of the three tool flags set, and any other status leaves them unchanged.
        /// </summary>
        private void UpdateControlStatus(EToolImageSelectedStatus value)
        {
            IsCheckTimer = false;
            IsCheckPhone = false;
            if (value == EToolImageSelectedStatus.Arrow)
            {
                IsCheckPen = false;
                IsCheckEraser = false;
                IsCheckArrow = true;
            }
            else if (value == EToolImageSelectedStatus.Pen)
            {
                // The settings panel opens only when pen was already the selected tool. Example:
                // with arrow checked, a first pen tap just selects the pen, and a second pen tap
                // sets IsShowPenSet.
                if (!IsCheckArrow && !IsCheckEraser)
                {
                    IsShowPenSet = true;
                }
                IsCheckArrow = false;
                IsCheckEraser = false;
                IsCheckPen = true;
            }
            else if (value == EToolImageSelectedStatus.Eraser)
            {
                if (!IsCheckArrow && !IsCheckPen)
                {
                    IsShowEraserSet = true;
                }
                IsCheckArrow = false;
                IsCheckPen = false;
                IsCheckEraser = true;
            }
        }

        /// <summary>
        /// Accepts only a boxed EToolSelectedStatus. Clear and Arrow both return to arrow mode, and
        /// this reports Arrow through CommandChanged. Clear here erases no strokes. Other values
        /// and types are ignored.
        /// </summary>
        public void EventToolOperate(object data)
        {
            if (data is EToolSelectedStatus)
            {
                var _data = (EToolSelectedStatus)data;
                if (_data == EToolSelectedStatus.Clear)
                {
                    ExecuteBoardToolCommand(EToolImageSelectedStatus.Arrow.ToString());
                    IsShowEraserSet = false;
                }
                else if (_data == EToolSelectedStatus.Arrow)
                {
                    ExecuteBoardToolCommand(EToolImageSelectedStatus.Arrow.ToString());
                }
            }
        }
        private void PenSet_PenSetChanged(PenSetViewModel obj)
        {
            ImageBoardSet.PenWidth = obj.PenWidth;
            // Height takes the pen width as well, so the pen tip has equal width and height.
            ImageBoardSet.PenHeight = obj.PenWidth;
            ImageBoardSet.EraserWidth = obj.EraserWidth;
            ImageBoardSet.Color = obj.PenColor;
            ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
        }

        private void PenSet_ClearBoard()
        {
            ImageEditWindowVM.GetCurImageEdit()?.Clear();
            IsShowEraserSet = false;
            // Raised with no Data, after the current image has been cleared.
            CommandChanged?.Invoke(new CommandChangedArgs() { Command = EToolImageSelectedStatus.Clear.ToString() });
        }

        private void PenSet_UndoEvent(bool isUndo)
        {
            var command = string.Empty;
            // true runs Undo and false runs Redo on the current image. The matching command name
            // is then reported.
            if (isUndo)
            {
                ImageEditWindowVM.GetCurImageEdit()?.Undo();
                command = EToolImageSelectedStatus.Undo.ToString();
            }
            else
            {
                ImageEditWindowVM.GetCurImageEdit()?.Redo();
                command = EToolImageSelectedStatus.Redo.ToString();
            }
            CommandChanged?.Invoke(new CommandChangedArgs() { Command = command });
        }


        /// <summary>
        /// 设置画笔和橡皮擦工具
        /// </summary>
        /// <param name="width"></param>
        /// <param name="color"></param>
        /// <param name="eraserWidth"></param>
        public void SetPen(int width, string color, int eraserWidth)
        {
            // A non-positive width or eraser width rejects the whole call, so the color is not
            // applied either.
            if (width <= 0 || eraserWidth <= 0)
            {
                return;
            }
            penSet.PenWidth = width;
            penSet.PenColor = color;
            penSet.EraserWidth = eraserWidth;
        }

        /// <summary>
        /// Rebuilds a remote stroke from the same "start"/"move"/"end" sequence that StrokeChanged
        /// emits. Any other command string is ignored.
        /// </summary>
        public void AddStroke(string command, double x, double y)
        {
            if (command == "start")
            {
                var image = ImageEditWindowVM.GetCurImageEdit();
                if (image == null) return;
                var stylusPointCollection = new StylusPointCollection();
                stylusPointCollection.Add(new StylusPoint(x, y));
                // The drawing attributes are cloned so that later changes to the canvas defaults
                // do not restyle a stroke already received.
                var s = new Stroke(stylusPointCollection, image.Ink.DefaultDrawingAttributes.Clone());
                image.Ink.Strokes.Add(s);
                ReceiveLastStroke = s;
                image.IsChanged = true;
            }
            else if (command == "move")
            {
                // A "move" with no stroke started yet is dropped.
                var s = ReceiveLastStroke;
                if (s == null) return;
                s.StylusPoints.Add(new StylusPoint(x, y));
            }
            else if (command == "end")
            {
                // The closing point carries a pressure of 0.3f. SaveSnapshot runs even if no
                // stroke was started.
                ReceiveLastStroke?.StylusPoints.Add(new StylusPoint(x, y, 0.3f));
                ImageEditWindowVM.GetCurImageEdit()?.SaveSnapshot();
            }
        }

        public void ExecuteRemoteCommand(string parameter,string data)
        {
            // Remote commands skip ExecuteBoardToolCommand, so they are applied without being
            // reported through CommandChanged again.
            ExecuteCommandImp(parameter, data);
        }

        /// <summary>
        /// 平移
        /// </summary>
        /// <param name="cx"></param> 平移画布x轴
        /// <param name="cy"></param> 平移画布y轴
        public void MoveCanvas(double cx, double cy)
        {
            // The offsets go straight to the current image. Nothing happens if there is none.
            ImageEditWindowVM.GetCurImageEdit()?.SetPosition(cx, cy);
        }

        /// <summary>
        /// Uses the same Arrow fallback as ExecuteBoardToolCommand but handles Clear, Undo and Redo
        /// as well, and raises no CommandChanged.
        /// </summary>
        void ExecuteCommandImp(string parameter, string data)
        {
            if (!Enum.TryParse(parameter, out EToolImageSelectedStatus status))
            {
                status = EToolImageSelectedStatus.Arrow;
            }
            UpdateControlStatus(status);
            // UpdateControlStatus may have just opened a panel; closing both right after means a
            // remote command never leaves a settings panel open.
            IsShowPenSet = false;
            IsShowEraserSet = false;
            _logger.Trace(parameter ?? "");
            switch (status)
            {
                case EToolImageSelectedStatus.Arrow:
                    {
                        ImageBoardSet.InkModel = InkCanvasEditingMode.None;
                        ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
                        break;
                    }
                case EToolImageSelectedStatus.Pen:
                    {

                        ImageBoardSet.InkModel = InkCanvasEditingMode.Ink;
                        ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
                        break;
                    }
                case EToolImageSelectedStatus.Eraser:
                    {
                        ImageBoardSet.InkModel = InkCanvasEditingMode.EraseByPoint;
                        ImageEditWindowVM.GetCurImageEdit()?.Update(ImageBoardSet);
                        break;
                    }
                case EToolImageSelectedStatus.ZoomOut:
                case EToolImageSelectedStatus.ZoomIn:
                    {
                        // Both zoom statuses take data as an absolute scale, matching the Data
                        // sent by ExecuteBoardToolCommand. Empty or whitespace data means 1.0.
                        var zoom = 1.0;
                        if (!string.IsNullOrWhiteSpace(data))
                        {
                            // On a parse failure TryParse sets zoom to 0, so non-numeric data such
                            // as "abc" requests a scale of 0.
                            double.TryParse(data, out zoom);
                        }
                        ImageEditWindowVM.GetCurImageEdit()?.Zoom(zoom);
                        break;
                    }
                case EToolImageSelectedStatus.Rotate:
                    {
                        ImageEditWindowVM.GetCurImageEdit()?.Rotate();
                        break;
                    }
                case EToolImageSelectedStatus.Clear:
                    {
                        // Remote clear also hides the eraser panel, as PenSet_ClearBoard does
                        // locally.
                        ImageEditWindowVM.GetCurImageEdit()?.Clear();
                        IsShowEraserSet = false;
                        break;
                    }
                case EToolImageSelectedStatus.Undo:
                    {
                        // Undo and Redo act only on the current image; the remote side sends them
                        // as separate statuses.
                        ImageEditWindowVM.GetCurImageEdit()?.Undo();
                        break;
                    }
                case EToolImageSelectedStatus.Redo:
                    {
                        ImageEditWindowVM.GetCurImageEdit()?.Redo();
                        break;
                    }
                default:
                    break;
            }

        }
    }
}
