/*
 * Ink annotation window built on a WPF InkCanvas that tapers the ends of strokes and applies pen,
 * colour, eraser and editing-mode settings from a BoardSet. It also keeps a capped list of stroke
 * snapshots for undo and redo. Each collected stroke, each Clear and each mouse release after an
 * erase drag calls SaveSnapshot, and Undo and Redo move CurIndex through that list and reload the
 * canvas from it. Preview mouse handlers keep the custom pen-tip and eraser cursors under the
 * pointer. CheckStrokeState polls a flag and publishes an Arrow tool event through the Prism event
 * aggregator.
 */
using NLog;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using WELDEDEX.TeacherBoard.CommonUI.Event;
using WELDEDEX.TeacherBoard.CommonUI.Models;
using WELDEDEX.TeacherBoard.CommonUI.UI;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;

namespace TeacherBoard.Views
{
    /// <summary>
    /// BoardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BoardWindow : Window
    {
        /// <summary>
        /// 日志
        /// </summary>
        ILogger _logger;
        /// <summary>
        /// 批注数据
        /// </summary>
        BoardSet boardSet = new BoardSet();
        /// <summary>
        /// 容器
        /// </summary>
        IContainerExtension _container;
        /// <summary>
        /// 事件聚合器
        /// </summary>
        IEventAggregator _eventor;
        Thread threadCheckStokeState;
        /// <summary>
        /// 最后发送检测的时间
        /// </summary>
        DateTime lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// 是否需要操作
        /// </summary>
        bool isNeedChange = false;
        /// <summary>
        /// Set while the left button is dragged in point-erase mode, so the next mouse-up saves one
        /// snapshot for the whole erase.
        /// </summary>
        public bool IsErase { get; set; }
        /// <summary>
        /// 最大撤销重做次数
        /// </summary>
        public const int MaxUndoRedoCount = 100;
        /// <summary>
        /// 存储撤销重做的操作
        /// </summary>
        public List<StrokeCollection> UndoRedoItems = new List<StrokeCollection>();
        /// <summary>
        /// 当前Redo,Undo的进度
        /// </summary>
        public int CurIndex = -1;

        /// <summary>
        /// Sets the default pen to a 10-unit white ellipse with curve fitting, starts in ink mode
        /// and keeps the window above others until Update changes these settings.
        /// </summary>
        public BoardWindow(ILogger logger, IContainerExtension container, IEventAggregator eventor)
        {
            InitializeComponent();
            _logger = logger;
            inkCanvas.DefaultDrawingAttributes.FitToCurve = true;//是否拟合曲线
            inkCanvas.DefaultDrawingAttributes.StylusTip = StylusTip.Ellipse; //圆形笔
            inkCanvas.DefaultDrawingAttributes.Width = 10;
            inkCanvas.DefaultDrawingAttributes.Height = 10;
            inkCanvas.DefaultDrawingAttributes.Color = Colors.White;
            this.inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            Topmost = true;
            _container = container;
            _eventor = eventor;
        }

        public DrawingAttributes DrawingAttribute => this.inkCanvas.DefaultDrawingAttributes;
        public InkCanvas Ink => this.inkCanvas;

        //计算笔速度，取相邻的两个点拉长
        public double GetPointSpeed(Point point1, Point point2, Point point3)
        {
            // Adds the distances from the middle point to each neighbour and divides the sum by
            // 20; for (0,0), (3,4), (6,8) the result is (5 + 5) / 20 = 0.5.
            return (Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X)
                + (point1.Y - point2.Y) * (point1.Y - point2.Y))
                + Math.Sqrt((point3.X - point2.X) * (point3.X - point2.X)
                + (point3.Y - point2.Y) * (point3.Y - point2.Y))) / 20;
        }

        /// <summary>
        /// Rebuilds the stroke's points with a pressure taken from the local speed, so slow parts
        /// draw thicker and fast parts thinner. The new collection replaces the old one only after
        /// every point is built, so an exception leaves the stroke as it was.
        /// </summary>
        public void StrokeAdded(InkCanvasStrokeCollectedEventArgs e)
        {
            try
            {
                var newStylusPoints = new StylusPointCollection();
                var lastIndex = e.Stroke.StylusPoints.Count - 1;
                string log = "";
                for (int i = 0; i <= lastIndex; i++)
                {
                    // At the first and last points the clamped index repeats the point itself, so
                    // only one neighbour distance counts; a one-point stroke gets speed 0.
                    var speed = GetPointSpeed(e.Stroke.StylusPoints[Math.Max(i - 1, 0)].ToPoint(), e.Stroke.StylusPoints[i].ToPoint(), e.Stroke.StylusPoints[Math.Min(i + 1, lastIndex)].ToPoint());
                    log += speed.ToString() + "\t";
                    var newPoint = new StylusPoint();

                    // Speed 0.3 gives 0.5 and speed 1.5 or more gives 0.2; speeds between 0.25 and
                    // 0.3 give slightly more than 0.5.
                    if (speed >= 0.25)
                    {
                        newPoint.PressureFactor = (float)(0.5 - 0.3 * (Math.Min(speed, 1.5) - 0.3) / 1.2);
                    }
                    else if (speed >= 0.05)
                    {
                        newPoint.PressureFactor = 0.5f;
                    }
                    else
                    {
                        // Speed 0 gives 0.9, falling linearly toward 0.5 as the speed nears 0.05,
                        // so nearly still points draw widest.
                        newPoint.PressureFactor = (float)((0.5 + 0.4 * (0.05 - speed) / 0.05));
                    }

                    // Only X and Y are copied, so the computed pressure replaces the pressure the
                    // device reported.
                    newPoint.X = e.Stroke.StylusPoints[i].X;
                    newPoint.Y = e.Stroke.StylusPoints[i].Y;
                    newStylusPoints.Add(newPoint);
                }
                e.Stroke.StylusPoints = newStylusPoints;
            }
            catch
            {

            }
        }

        //添加轨迹
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            _logger.Debug($"add {e.Stroke.StylusPoints.Count}");
            // Strokes of more than 10 points taper their last 5 points, strokes of 6 to 10 points
            // taper their last 2, and shorter strokes stay unchanged.
            var originCount = e.Stroke.StylusPoints.Count;
            int removeCount = 0;
            if (originCount > 10)
            {
                removeCount = 5;
            }
            else if (originCount > 5)
            {
                removeCount = 2;
            }
            if (removeCount > 0)
            {
                StylusPointCollection reversePoints = new StylusPointCollection(removeCount);
                int index = 0;
                //反方向排列点，并且设置pressure
                float minPressure = 0.05f;
                // Pressure step between tapered points; with 5 points removed it is 0.45 / 5 =
                // 0.09.
                float differentPressure = (0.5f - minPressure) / (removeCount);
                // Walks backward from the last point and removes each one. Removing index i only
                // shifts later indices, which are already gone, so the lower indices stay valid.
                // reversePoints ends up in descending order, so it is reversed back to the
                // original order before it is appended.
                for (int i = originCount - 1; i >= originCount - removeCount; i--)
                {
                    var pointCopy = e.Stroke.StylusPoints[i];
                    e.Stroke.StylusPoints.RemoveAt(i);
                    // The last point gets 0.05 and each earlier point 0.09 more, so for a 12-point
                    // stroke points 7 to 11 end at 0.41, 0.32, 0.23, 0.14 and 0.05.
                    pointCopy.PressureFactor = minPressure + index * differentPressure;
                    reversePoints.Add(pointCopy);
                    index++;
                }
                //添加反方向数组
                e.Stroke.StylusPoints.Add(new StylusPointCollection(reversePoints.Reverse()));
            }
            // Records the canvas after the stroke, taper included, as the newest undo state.
            SaveSnapshot();
        }

        //手势识别
        private void inkCanvas_Gesture(object sender, InkCanvasGestureEventArgs e)
        {

        }
        /// <summary>
        /// 更新批注笔针数据
        /// </summary>
        /// <param name="data"></param>
        public void Update(BoardSet data)
        {
            // A null BoardSet is ignored and every current setting stays in place.
            if (data == null)
            {
                return;
            }
            boardSet = data;
            inkCanvas.DefaultDrawingAttributes.Width = data.PenWidth;
            inkCanvas.DefaultDrawingAttributes.Height = data.PenHeight;
            try
            {
                // A colour string that fails to parse falls back to black and is logged, and the
                // rest of the update still runs.
                var color = (Color)ColorConverter.ConvertFromString(data.Color);
                inkCanvas.DefaultDrawingAttributes.Color = color;
            }
            catch (Exception ex)
            {
                inkCanvas.DefaultDrawingAttributes.Color = Colors.Black;
                _logger.Error(ex, "设置画笔出错");
            }
            inkCanvas.EditingMode = data.InkModel;
            // Select and None set the background brush opacity to 0; every other mode sets it to
            // 0.01.
            if (data.InkModel == InkCanvasEditingMode.Select || data.InkModel == InkCanvasEditingMode.None)
            {
                inkCanvas.Background.Opacity = 0;
            }
            else
            {
                inkCanvas.Background.Opacity = 0.01;
            }
            // The system arrow cursor is shown only when neither the eraser circle nor the pen tip
            // is drawn as a custom cursor.
            bool isArrow = true;
            if (boardSet.InkModel == InkCanvasEditingMode.EraseByPoint)
            {
                //鼠标光标大小

                ellipseCursor.Width = boardSet.EraserWidth;
                ellipseCursor.Height = boardSet.EraserWidth;
                // Until the mouse moves, the eraser circle sits at the centre of the window;
                // PreviewMouseMove then keeps it under the pointer.
                resourceAudioTranslate.X = (this.Width - ellipseCursor.Width) / 2;
                resourceAudioTranslate.Y = (this.Height - ellipseCursor.Height) / 2;
                ellipseCursor.Visibility = Visibility.Visible;
                isArrow = false;
            }
            else
            {
                //显示鼠标光标
                ellipseCursor.Visibility = Visibility.Hidden;
            }

            //笔头光标
            if (boardSet.InkModel == InkCanvasEditingMode.Ink)
            {
                canvasPen.Visibility = Visibility.Visible;
                ellipsePenHeader.Visibility = Visibility.Visible;
                isArrow = false;
                ellipsePenHeader.Width = boardSet.PenWidth;
                ellipsePenHeader.Height = boardSet.PenWidth;
                // Offsets the tip by half its size so the circle is centred on the origin of
                // canvasPen, which PreviewMouseMove moves to the pointer.
                Canvas.SetLeft(ellipsePenHeader, -ellipsePenHeader.Width / 2);
                Canvas.SetTop(ellipsePenHeader, -ellipsePenHeader.Height / 2);
            }
            else
            {
                //笔头
                canvasPen.Visibility = Visibility.Hidden;
            }
            if (isArrow)
            {
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                this.Cursor = Cursors.None;
            }
            // Only the width is compared, and the eraser shape is rebuilt as a circle whenever the
            // requested width differs.
            if (data.EraserWidth != inkCanvas.EraserShape.Width)
            {
                inkCanvas.EraserShape = new EllipseStylusShape(data.EraserWidth, data.EraserWidth);
            }
        }

        public void Clear()
        {
            this.inkCanvas.Strokes.Clear();
            // Saves the empty canvas as a snapshot so Undo can bring back the cleared strokes.
            SaveSnapshot();
        }

        public void Undo()
        {
            // CurIndex points at the snapshot on screen; -1 means the state before the first
            // stored snapshot.
            if (CurIndex >= 0)
            {
                CurIndex--;
                inkCanvas.Strokes.Clear();
                if (CurIndex >= 0)
                {
                    inkCanvas.Strokes.Add(UndoRedoItems[CurIndex]);
                }
                else
                {
                    // Once the list holds 100 entries the starting empty state has been dropped,
                    // so index -1 shows the oldest kept snapshot instead of an empty canvas.
                    if (UndoRedoItems.Count >= MaxUndoRedoCount)
                    {
                        inkCanvas.Strokes.Add(UndoRedoItems[0]);
                    }
                }
            }
        }

        public void Redo()
        {
            if (CurIndex < UndoRedoItems.Count - 1)
            {
                inkCanvas.Strokes.Clear();
                CurIndex++;
                // In that capped case item 0 was already shown at index -1, so Redo goes straight
                // to item 1.
                if (UndoRedoItems.Count >= MaxUndoRedoCount && CurIndex == 0)
                {
                    inkCanvas.Strokes.Add(UndoRedoItems[1]);
                    CurIndex = 1;
                    return;
                }
                inkCanvas.Strokes.Add(UndoRedoItems[CurIndex]);
            }
        }

        public void SaveSnapshot()
        {
            try
            {
                // A new snapshot taken after undoing discards the redo branch; with 3 snapshots
                // and CurIndex 0, items 1 and 2 are removed and the new snapshot lands at index 1.
                if (CurIndex + 1 < UndoRedoItems.Count)
                {
                    UndoRedoItems.RemoveRange(CurIndex + 1, UndoRedoItems.Count - CurIndex - 1);
                }
                // Keeps at most 100 snapshots by dropping the oldest one.
                if (UndoRedoItems.Count >= MaxUndoRedoCount)
                {
                    UndoRedoItems.RemoveAt(0);
                }

                // Stores a clone so later edits on the canvas do not change the saved snapshot.
                UndoRedoItems.Add(inkCanvas.Strokes.Clone());
                CurIndex = UndoRedoItems.Count - 1;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 自动返回箭头模式
        /// </summary>
        private void CheckStrokeState()
        {
            // Checks every 300 ms. When a change is pending and lastCheckTime is at least two
            // seconds old, it clears the flag and publishes the Arrow tool event through the
            // application dispatcher.
            while (true)
            {
                if (isNeedChange)
                {
                    if ((DateTime.Now - lastCheckTime).TotalSeconds >= 2)
                    {
                        isNeedChange = false;
                        Application.Current.Dispatcher.InvokeAsync(() => _eventor.GetEvent<ToolOperateEvent>().Publish(EToolSelectedStatus.Arrow));
                    }
                }
                Thread.Sleep(300);
            }
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
           
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // An erase drag is saved as one snapshot when the button is released, not on every
            // move.
            if (IsErase)
            {
                IsErase = false;
                SaveSnapshot();
            }
            // Shows the pen tip again; it is hidden while the button is held in ink mode.
            ellipsePenHeader.Visibility = Visibility.Visible;
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (boardSet != null)
            {
                // Only the pen and point-eraser modes draw custom cursors that follow the pointer.
                if (boardSet.InkModel == InkCanvasEditingMode.EraseByPoint || boardSet.InkModel == InkCanvasEditingMode.Ink)
                {
                    Point p = Mouse.GetPosition(this);
                    if (boardSet.InkModel == InkCanvasEditingMode.EraseByPoint)
                    {
                        resourceAudioTranslate.X = p.X - ellipseCursor.ActualWidth / 2;
                        resourceAudioTranslate.Y = p.Y - ellipseCursor.ActualHeight / 2;
                        //报存擦除前图像
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            IsErase = true;
                        }
                    }
                    if (boardSet.InkModel == InkCanvasEditingMode.Ink)
                    {
                        transformPen.X = p.X;
                        transformPen.Y = p.Y;
                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            // Hides the tip circle while the button is held; mouse-up shows it
                            // again.
                            ellipsePenHeader.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            // Leaves the event unhandled so it still reaches the ink canvas.
            e.Handled = false;
        }
    }
}
