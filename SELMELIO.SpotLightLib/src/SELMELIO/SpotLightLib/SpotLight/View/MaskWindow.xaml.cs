/*
 * Runs a borderless, topmost, transparent overlay that holds the spotlight canvas (canvas) and a
 * floating toolbar (toolBar), and turns mouse and toolbar input into drawing, region moving and
 * zoom requests. Preview mouse handlers on the window decide each press: inside the lit fill it
 * creates a shape for the current tool, and on a rectangle with dragging enabled it starts moving
 * the whole region. The following moves resize that shape or shift the region, and releasing ends
 * either. Every new item is recorded in both the fill's UserPaintObjects and a local history that
 * undo pops from the end. Zooming goes out through WhenUserClickFullScreenHandler and comes back
 * through SetFullScreen, and the region corners saved before zooming are restored on return to
 * normal screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SELMELIO.SpotLightLib.SpotLight.UserControls;
using Point = System.Windows.Point;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Input;

namespace SELMELIO.SpotLightLib.SpotLight.View
{
    /// <summary>
    /// MaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaskWindow : Window ,IDisposable
    {   
        /// <summary>
        /// Raised from ToolBar_FullScreen, only once the canvas reports the region as completed,
        /// carrying the region's start and end corners as they stood before zooming.
        /// </summary>
        public System.EventHandler<FullScreenEventArgs> WhenUserClickFullScreenHandler;
        /// <summary>
        /// Raised from ToolBar_NormaoScreen with null arguments, only while the fill is full
        /// screen, and before the saved corners are written back into the canvas.
        /// </summary>
        public System.EventHandler<FullScreenEventArgs> WhenUserClickNormalScreenHandler;
        public EventHandler SpotPencilHandler;//启动画笔
        /// <summary>
        /// Raised by undo (toolbar code 5) when the history is already empty, after this window has
        /// disposed and closed itself.
        /// </summary>
        public EventHandler ReOpenMaskWindowHandler;//标注工具用完之后，重新截图

        /// <summary>
        /// Region corners saved by ToolBar_FullScreen and written back into the canvas by
        /// ToolBar_NormaoScreen; (-1,-1) means no zoom has been saved yet.
        /// </summary>
        private Point MouseStartMovePoint { get; set; } = new Point(-1, -1);
        private Point MouseMovePoint { get; set; } = new Point(-1, -1);
        /// <summary>
        /// Shape currently being dragged out. Mouse-down sets it for rectangle, ellipse, arrow and
        /// text. Release over the fill clears it, and so does a move inside the fill once the
        /// button is up or the fill is in ink mode. Freehand never sets it, so the move handler
        /// leaves ink to the InkCanvas.
        /// </summary>
        private VisualObjectModel visualObjectModel;
        /// <summary>
        /// Undo history in creation order. Shape entries are the same objects added to
        /// UserPaintObjects. Freehand entries are placeholders holding only UserOperate, which tell
        /// undo to drop the last ink stroke.
        /// </summary>
        private List<VisualObjectModel> visualObjectModels = new List<VisualObjectModel>();
        public int InitZoomLevel { get; set; } = 0;
        /// <summary>
        /// Stroke colour of new rectangles and ellipses, fill and stroke of arrows, text
        /// foreground, and (through SetDrawingAttributes) the ink colour; updated from the colour
        /// selector.
        /// </summary>
        public Brush SelectedColor { get; set; } = new SolidColorBrush(Colors.Red);
        /// <summary>
        /// Unscaled font size: new text boxes render at FontSize * Scale, while the model's
        /// TextSize keeps this unscaled value.
        /// </summary>
        public int FontSize { get; set; } = 12;
        /// <summary>
        /// Stroke thickness of new rectangles and ellipses, and the width and height of the ink
        /// tip.
        /// </summary>
        public float LineWidth { get; set; } = 1;
        public MaskWindow()
        {
            InitializeComponent();

            // Mouse and key handlers are the Preview (tunnelling) variants on the window, so they
            // see each event before the canvas and its children do, whichever element is hit.
            Loaded += MaskWindow_Loaded;
            PreviewMouseLeftButtonDown += RectangleFill_MouseLeftButtonDown;
            PreviewMouseMove += MaskWindow_PreviewMouseMove;
            PreviewMouseLeftButtonUp += MaskWindow_PreviewMouseLeftButtonUp;
            canvas.Loaded += Canvas_Loaded;
            PreviewKeyDown += MaskWindow_PreviewKeyDown;

        }

        private void MaskWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes the window at once, from any tool.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Canvas_Loaded(object sender, RoutedEventArgs e)
        {            
            // Hooked once the canvas has loaded; afterwards every size change of the fill
            // re-places the colour selector beside the toolbar.
            canvas.rectangleFill.SizeChanged += RectangleFill_SizeChanged;
        }

        private void RectangleFill_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Queued through the dispatcher rather than run inside the SizeChanged callback, so
            // the toolbar's Canvas.Left/Top and actual size are read when the queued call runs.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {              
                canvas.ShowColorSelector(
                           Canvas.GetLeft(toolBar),
                           Canvas.GetTop(toolBar), toolBar.ActualHeight, toolBar.ActualWidth);
            }));
        }

        private void RectangleFill_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The hit test is strictly inside maskRectFill (0 and the full width or height are
            // excluded). A press on or outside the edge skips shape creation and can only start a
            // region drag.
            Point sp = e.GetPosition(canvas.rectangleFill.maskRectFill);

            if (sp.X > 0 && sp.X < canvas.rectangleFill.maskRectFill.ActualWidth && sp.Y > 0 && sp.Y < canvas.rectangleFill.maskRectFill.ActualHeight)
            {
                // The end point is the start plus one pixel, so shapes begin as 1x1 at the click
                // point and the first arrow has a non-zero length; the min() placements below
                // therefore always pick sp.
                Point ep = new Point(sp.X + 1, sp.Y + 1);
                // Cleared before the switch, so a tool with no case here (such as None) leaves no
                // shape in progress for the move handler.
                visualObjectModel = null;

                bool isCanCreate = false;
                switch (canvas.rectangleFill.UserOperate)
                {
                    case UserDrawOpreateType.DrawRect:
                        visualObjectModel = new VisualObjectModel();
                        // Scale, IsFullScreen and IsWidth are copied so the shape records the zoom
                        // state it was drawn in.
                        visualObjectModel.Scale = canvas.rectangleFill.Scale;
                        visualObjectModel.IsFullScreen = canvas.rectangleFill.IsFullScreen;
                        visualObjectModel.IsWidth = canvas.rectangleFill.IsWidth;
                        visualObjectModel.UserOperate = UserDrawOpreateType.DrawRect;
                        Rectangle rect = new Rectangle();
                        rect.Width = 1;
                        rect.Height = 1;
                        rect.Opacity = 1;
                        rect.Fill = (new SolidColorBrush(Colors.Transparent));
                        rect.StrokeThickness = this.LineWidth;
                        rect.Stroke = SelectedColor;
                        canvas.rectangleFill.Children.Add(rect);
                        // Placed with InkCanvas attached Top/Left, which the fill uses for layout.
                        // The move handler reads and rewrites the same properties while resizing.
                        rect.SetValue(InkCanvas.TopProperty, (sp.Y > ep.Y) ? ep.Y : sp.Y);
                        rect.SetValue(InkCanvas.LeftProperty, (sp.X > ep.X) ? ep.X : sp.X);

                        visualObjectModel.VisualObject = rect;
                        visualObjectModel.MouseStartPoint = sp;
                        // Added to both lists: UserPaintObjects is where undo finds the visual to
                        // remove, and visualObjectModels gives the undo order.
                        canvas.rectangleFill.UserPaintObjects.Add(visualObjectModel);
                        visualObjectModels.Add(visualObjectModel);
                        isCanCreate = true;
                        break;
                    case UserDrawOpreateType.DrawEllipse:
                        visualObjectModel = new VisualObjectModel();
                        visualObjectModel.Scale = canvas.rectangleFill.Scale;
                        visualObjectModel.IsFullScreen = canvas.rectangleFill.IsFullScreen;
                        visualObjectModel.IsWidth = canvas.rectangleFill.IsWidth;
                        visualObjectModel.UserOperate = UserDrawOpreateType.DrawRect;
                        Ellipse ellipse = new Ellipse();
                        ellipse.Width = 1;
                        ellipse.Height = 1;
                        ellipse.Opacity = 1;
                        ellipse.Fill = (new SolidColorBrush(Colors.Transparent));
                        ellipse.Stroke = SelectedColor;
                        ellipse.StrokeThickness = this.LineWidth;
                        this.canvas.rectangleFill.Children.Add(ellipse);
                        ellipse.SetValue(InkCanvas.TopProperty, (sp.Y > ep.Y) ? ep.Y : sp.Y);
                        ellipse.SetValue(InkCanvas.LeftProperty, (sp.X > ep.X) ? ep.X : sp.X);

                        visualObjectModel.VisualObject = ellipse;
                        visualObjectModel.MouseStartPoint = sp;
                        canvas.rectangleFill.UserPaintObjects.Add(visualObjectModel);
                        visualObjectModels.Add(visualObjectModel);
                        isCanCreate = true;
                        break;
                    case UserDrawOpreateType.DrawArrow:
                        visualObjectModel = new VisualObjectModel();
                        visualObjectModel.Scale = canvas.rectangleFill.Scale;
                        visualObjectModel.IsFullScreen = canvas.rectangleFill.IsFullScreen;
                        visualObjectModel.IsWidth = canvas.rectangleFill.IsWidth;
                        visualObjectModel.UserOperate = UserDrawOpreateType.DrawArrow;
                        // The arrow's size comes from its geometry, which DrawArrow builds from
                        // two points; the move handler rebuilds it from MouseStartPoint to the
                        // pointer on every move.
                        Path path = new Path();
                        visualObjectModel.MouseStartPoint = sp;
                        path.Fill = SelectedColor;
                        path.Stroke = SelectedColor;
                        visualObjectModel.Brush = SelectedColor;
                        path.Data = canvas.rectangleFill.DrawArrow(sp, ep);
                        path.IsManipulationEnabled = true;
                        // The name is the current time down to milliseconds with a leading "P",
                        // because a WPF element name must start with a letter or underscore.
                        path.Name = "P" + System.DateTime.Now.ToString("yyyyMMddhhmmssfff");
                        visualObjectModel.VisualObject = path;
                        this.canvas.rectangleFill.Children.Add(path);
                        canvas.rectangleFill.UserPaintObjects.Add(visualObjectModel);
                        visualObjectModels.Add(visualObjectModel);
                        isCanCreate = true;
                        break;
                    case UserDrawOpreateType.DrawText:
                        //画图标注字体                       
                        visualObjectModel = new VisualObjectModel();
                        visualObjectModel.Scale = canvas.rectangleFill.Scale;
                        visualObjectModel.IsFullScreen = canvas.rectangleFill.IsFullScreen;
                        visualObjectModel.IsWidth = canvas.rectangleFill.IsWidth;
                        visualObjectModel.UserOperate = UserDrawOpreateType.DrawText;

                        TextBox textBox = new TextBox();
                        // Max width and height limit the box to the space right of and below the
                        // click, so the box cannot extend past the fill's right or bottom edge.
                        textBox.MaxWidth = canvas.rectangleFill.maskRectFill.ActualWidth - sp.X;
                        textBox.MaxHeight = canvas.rectangleFill.maskRectFill.ActualHeight - sp.Y;
                        textBox.TextChanged += TextBox_TextChanged;
                        textBox.LostFocus += TextBox_LostFocus;
                        textBox.MinWidth = 100;
                        textBox.MinHeight = 20;
                        // Base minimum size is 100x20, a ratio of 5. In full screen both branches
                        // keep that ratio and give 100*Scale by 20*Scale; with Scale 2, IsWidth
                        // gives height 40 and width 40*5 = 200, and the other branch gives width
                        // 200 and height 200/5 = 40.
                        double fdw = 100;
                        double fdh = 20;
                        if (canvas.rectangleFill.IsFullScreen)
                        {
                            double fd = fdw / fdh;
                            double ntextdw = 0;
                            double ntetxtdh = 0;
                            if (canvas.rectangleFill.IsWidth)
                            {
                                ntetxtdh = fdh * canvas.rectangleFill.Scale;
                                ntextdw = ntetxtdh * fd;
                            }
                            else
                            {
                                ntextdw = fdw * canvas.rectangleFill.Scale;
                                ntetxtdh = ntextdw / fd;
                            }
                            textBox.MinWidth = ntextdw;
                            textBox.MinHeight = ntetxtdh;
                        }

                        textBox.TextWrapping = TextWrapping.Wrap;
                        textBox.FontSize = FontSize * canvas.rectangleFill.Scale;
                        visualObjectModel.TextSize = FontSize;
                        textBox.Foreground = SelectedColor;
                        textBox.Background = (new SolidColorBrush(Colors.Transparent));
                        textBox.BorderBrush = (new SolidColorBrush(Colors.SkyBlue));
                        textBox.BorderThickness = new Thickness(1);
                        textBox.AcceptsReturn = true;
                        textBox.SetValue(InkCanvas.TopProperty, (sp.Y > ep.Y) ? ep.Y : sp.Y);
                        textBox.SetValue(InkCanvas.LeftProperty, (sp.X > ep.X) ? ep.X : sp.X);

                        visualObjectModel.VisualObject = textBox;
                        visualObjectModel.MouseStartPoint = sp;
                        canvas.rectangleFill.Children.Add(textBox);
                        canvas.rectangleFill.UserPaintObjects.Add(visualObjectModel);
                        visualObjectModels.Add(visualObjectModel);
                        // Text mode drops back to None after one box, so the next click inside the
                        // fill does not create a second box; TextBox_LostFocus resets it as well.
                        canvas.rectangleFill.UserOperate = UserDrawOpreateType.None;
                        isCanCreate = true;
                        break;
                    // In freehand mode the InkCanvas collects strokes itself (EditingMode Ink).
                    // Only a placeholder is pushed to the history so undo knows to remove the last
                    // stroke, and visualObjectModel stays null.
                    case UserDrawOpreateType.DrawFreeLine:
                        VisualObjectModel lineVisual = new VisualObjectModel();
                        lineVisual.UserOperate = UserDrawOpreateType.DrawFreeLine;
                        visualObjectModels.Add(lineVisual);
                        isCanCreate = true;
                        break;
                }
                // Returning skips the drag branch below, so a press that created something never
                // also starts moving the region.
                if (isCanCreate)
                {
                    return;
                }
            }

            // A region drag needs a Rectangle as the event source, dragging still enabled (any
            // tool choice clears isCanDragMove) and the button down. The fill turns white at 0.01
            // opacity, which keeps it hit-testable but nearly invisible. The mask is collapsed,
            // and vectorStart records the window-relative press point that the move handler
            // measures deltas from.
            if (e.Source is Rectangle && canvas.isCanDragMove && e.ButtonState == MouseButtonState.Pressed)
            {
                canvas.rectangleFill.Background = new SolidColorBrush(Colors.White);
                canvas.rectangleFill.Opacity = 0.01;
                canvas.HideColorSelector();
                canvas.rectangleFill.maskRectFill.Visibility = Visibility.Collapsed;
                Point mp = e.GetPosition(this);
                canvas.vectorStart = new Vector(mp.X, mp.Y);
                canvas.IsUserDrag = true;
                this.Cursor = Cursors.SizeAll;
                canvas.Cursor = Cursors.SizeAll;
                canvas.rectangleFill.Cursor = Cursors.SizeAll;
                canvas.rectangleFill.maskRectFill.Cursor = Cursors.SizeAll;
                canvas.IsUserDragUpdate = true;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb == null)
                {
                    return;
                }

                // Width is measured as if the text were one line (CR/LF removed) plus 10 of
                // padding. Height is one line's height times LineCount plus 10. For example, text
                // 80 wide gives Width 90, and two lines of height 16 give Height 42.
                FormattedText fm = new FormattedText(tb.Text.Replace("\r\n", ""), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch), tb.FontSize, tb.Foreground);
                tb.Width = fm.WidthIncludingTrailingWhitespace + 10;
                tb.Height = fm.Height * tb.LineCount + 10;

                double left = (double)tb.GetValue(InkCanvas.LeftProperty);
                double top = (double)tb.GetValue(InkCanvas.TopProperty);

                // If the box would pass the fill's right edge it is shifted left to end at the
                // edge, and MaxWidth is frozen at the current width so further text wraps instead
                // of widening. The bottom edge is handled the same way with MaxHeight.
                if (left + tb.ActualWidth > canvas.rectangleFill.ActualWidth)
                {
                    left = canvas.rectangleFill.ActualWidth - tb.ActualWidth;
                    tb.MaxWidth = tb.Width;
                }
                if (top + tb.Height > canvas.rectangleFill.ActualHeight)
                {
                    top = canvas.rectangleFill.ActualHeight - tb.Height;
                    tb.MaxHeight = tb.Height;
                }
                tb.SetValue(InkCanvas.TopProperty, top);
                tb.SetValue(InkCanvas.LeftProperty, left);

            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb == null)
                {
                    return;
                }
                // Losing focus finalises the text: the edit border goes, the box becomes
                // read-only, and the tool returns to None, so the next click makes no new shape
                // until a tool is picked again.
                tb.BorderBrush = (new SolidColorBrush(Colors.Transparent));
                tb.BorderThickness = new Thickness(0);
                tb.IsReadOnly = true;
                canvas.rectangleFill.UserOperate = UserDrawOpreateType.None;


            }
        }

        private void ColorSelector_OnPointChange(object sender, EventArgs e)
        {
            // Shapes read LineWidth only when they are created, so only the ink attributes need
            // rebuilding, and only while freehand is the active tool.
            this.LineWidth = canvas.colorSelector.LineWidth;

            //更新画笔
            if (canvas.rectangleFill.UserOperate == UserDrawOpreateType.DrawFreeLine)
            {
                this.SetDrawingAttributes();
            }
        }

        private void ColorSelector_OnFontSizeChange(object sender, EventArgs e)
        {
            // Affects only text boxes created after this; existing boxes keep their size.
            this.FontSize = canvas.colorSelector.FontSize;
        }

        private void ColorSelector_OnColorChange(object sender, EventArgs e)
        {
            // New colour applies to shapes created from now on; existing shapes keep their brush,
            // and the pen is rebuilt only in freehand mode.
            this.SelectedColor = canvas.colorSelector.SelectedColor;

            //更新画笔
            if (canvas.rectangleFill.UserOperate == UserDrawOpreateType.DrawFreeLine)
            {
                this.SetDrawingAttributes();
            }
        }

        /// <summary>
        /// 鼠标进入toolbar，释放caputre rectfill
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolBar_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse capture is exclusive, so capturing on the toolbar takes it from whichever
            // element held it, and releasing straight away leaves no element capturing. Toolbar
            // buttons then receive their own clicks.
            toolBar.CaptureMouse();
            toolBar.ReleaseMouseCapture();
            canvas.rectangleFill.ReleaseMouseCapture();
        }

        private void ToolBar_Exit(object sender, System.EventArgs e)
        {
            // Exit disposes the canvas and clears the history before closing, with no event raised
            // to the owner.
            canvas?.Dispose();
            visualObjectModels.Clear();
            this.Close();
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            RefreshTooBarPosion();
        }

        private void MaskWindow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release over the fill ends the current shape, so later moves no longer resize it.
            // After a release elsewhere the shape stays current until a move inside the fill sees
            // the button up.
            if (e.Source.Equals(canvas.rectangleFill))
            {
                this.visualObjectModel = null;
            }
            // Ends a region drag: the colour selector is placed beside the toolbar again, cursors
            // return to the arrow and the mask is shown. isCanDragMove is left as it was.
            if (canvas.IsUserDrag)
            {
                canvas.ShowColorSelector(
                           Canvas.GetLeft(toolBar),
                           Canvas.GetTop(toolBar), toolBar.ActualHeight, toolBar.ActualWidth);

                this.Cursor = Cursors.Arrow;
                canvas.Cursor = Cursors.Arrow;
                canvas.rectangleFill.Cursor = Cursors.Arrow;
                canvas.rectangleFill.maskRectFill.Cursor = Cursors.Arrow;
                canvas.IsUserDrag = false;
                canvas.rectangleFill.maskRectFill.Visibility = Visibility.Visible;
            }
        }

        private void MaskWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point sp;
            Point ep;
            if (visualObjectModel != null)
            {
                // For arrows the start is a placeholder, replaced below by the path's current
                // left/top; for other shapes it is the click point.
                sp = (visualObjectModel.UserOperate == UserDrawOpreateType.DrawArrow) ? new Point() : visualObjectModel.MouseStartPoint;
                // Updates happen only while the pointer is inside the fill (right edge inclusive,
                // bottom exclusive), and only with the left button down and the fill not in ink
                // mode. Outside the fill the shape keeps its last size; inside with the button up
                // or ink mode, the shape is finished.
                ep = e.GetPosition(canvas.rectangleFill.maskRectFill);

                //边界
                if (ep.X >= 0 && ep.X <= canvas.rectangleFill.maskRectFill.ActualWidth && ep.Y >= 0 && ep.Y < canvas.rectangleFill.maskRectFill.ActualHeight)
                {
                    //移动操作，编辑模式
                    if (e.LeftButton == MouseButtonState.Pressed && canvas.rectangleFill.EditingMode == InkCanvasEditingMode.None)
                    {

                        if (visualObjectModel == null)
                        {
                            visualObjectModel = canvas.rectangleFill.UserPaintObjects.LastOrDefault();
                        }
                        if (visualObjectModel == null)
                        {
                            return;
                        }
                        double left = (double)visualObjectModel.VisualObject.GetValue(InkCanvas.LeftProperty);
                        double top = (double)visualObjectModel.VisualObject.GetValue(InkCanvas.TopProperty);
                        if (visualObjectModel.UserOperate == UserDrawOpreateType.DrawArrow)
                        {
                            sp = new Point(left, top);
                        }
                        if (visualObjectModel != null && visualObjectModel.VisualObject != null)
                        {
                            // Size is the absolute difference and the top-left is the smaller
                            // coordinate of each pair, so dragging up or left also works. For
                            // example, start (50,50) and pointer (20,80) give left 20, top 50,
                            // width 30 and height 30.
                            visualObjectModel.VisualObject.Width = Math.Abs(sp.X - ep.X);
                            visualObjectModel.VisualObject.Height = Math.Abs(sp.Y - ep.Y);
                            visualObjectModel.VisualObject.SetValue(InkCanvas.TopProperty, (sp.Y > ep.Y) ? ep.Y : sp.Y);
                            visualObjectModel.VisualObject.SetValue(InkCanvas.LeftProperty, (sp.X > ep.X) ? ep.X : sp.X);
                            if (visualObjectModel.UserOperate == UserDrawOpreateType.DrawArrow)
                            {
                                Path path = visualObjectModel.VisualObject as Path;

                                if (path == null)
                                {
                                    return;
                                }
                                // The arrow end is stored on the model and the geometry rebuilt
                                // from the fixed MouseStartPoint, so the tip follows the pointer
                                // while the tail stays put.
                                visualObjectModel.MouseMovePoint = ep;
                                path.Data = canvas.rectangleFill.DrawArrow(visualObjectModel.MouseStartPoint, ep);
                                path.Fill = SelectedColor;
                            }

                        }

                    }
                    else
                    {
                        visualObjectModel = null;
                    }
                }
            }
            // While the canvas is drawing its region, the pointer is fed to it as the moving
            // corner and it is repainted.
            if (canvas.isStartDraw)
            {
                canvas.MouseMovePoint = e.GetPosition(canvas);
                canvas.InvalidateVisual();
            }
            // Region drag: the difference between this and the previous window-relative position
            // moves both corners, and vectorStart advances every event so each delta is counted
            // once. For example, vectorStart (100,100) and pointer (110,95) shift both corners by
            // (+10,-5).
            if (canvas.isCanDragMove && canvas.IsUserDrag)
            {
                Point point = e.GetPosition(this);
                this.TranslatePoint(point, canvas.rectangleFill);
                Vector v = new Vector(point.X, point.Y);
                Vector vdif = Vector.Subtract(v, canvas.vectorStart);
                canvas.vectorStart = v;
                canvas.MouseStartMovePoint = new Point(canvas.MouseStartMovePoint.X + vdif.X, canvas.MouseStartMovePoint.Y + vdif.Y);
                canvas.MouseMovePoint = new Point(canvas.MouseMovePoint.X + vdif.X, canvas.MouseMovePoint.Y + vdif.Y);
                canvas.InvalidateVisual();
            }

            // The toolbar is re-anchored to the region's corner on every move, whether or not
            // anything else changed.
            RefreshTooBarPosion();
        }

        private void MaskWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The colour selector stays hidden until a region has been drawn; toolbar and selector
            // events are subscribed once, here.
            canvas.HideColorSelector();
            toolBar.Exit += this.ToolBar_Exit;
            toolBar.LightOn += this.ToolBar_LightOn;
            toolBar.LightOff += this.ToolBar_LightOff;
            toolBar.FullScreen += this.ToolBar_FullScreen;
            toolBar.NormaoScreen += this.ToolBar_NormaoScreen;
            toolBar.PencilModel += this.ToolBar_PencilModel;
            toolBar.OperateTypeHandler += this.ToolBar_OperateTypeHandler;
            toolBar.MouseEnter += ToolBar_MouseEnter;
            canvas.colorSelector.OnColorChange += ColorSelector_OnColorChange;
            canvas.colorSelector.OnFontSizeChange += ColorSelector_OnFontSizeChange;
            canvas.colorSelector.OnPointChange += ColorSelector_OnPointChange;
        }

        private void ToolBar_OperateTypeHandler(object sender, OperateTypeEventArgs e)
        {
            // Invoke runs the switch synchronously on the window's dispatcher. Any toolbar choice,
            // undo included, turns off region dragging.
            this.Dispatcher.Invoke(new Action(() =>
            {
                canvas.isCanDragMove = false;
                switch (e.OperateType)
                {
                    // Codes: 0 rectangle, 1 ellipse, 2 arrow, 3 freehand, 4 text, 5 undo. Only 3
                    // puts the fill into Ink mode; the drawing tools set None so presses reach the
                    // mouse handlers instead of collecting ink.
                    case 0:
                        canvas.rectangleFill.Cursor = Cursors.Cross;
                        canvas.rectangleFill.EditingMode = InkCanvasEditingMode.None;
                        canvas.rectangleFill.UserOperate = UserDrawOpreateType.DrawRect;
                        break;
                    case 1:
                        canvas.rectangleFill.Cursor = Cursors.Cross;
                        canvas.rectangleFill.EditingMode = InkCanvasEditingMode.None;
                        canvas.rectangleFill.UserOperate = UserDrawOpreateType.DrawEllipse;
                        break;
                    case 2:
                        canvas.rectangleFill.Cursor = Cursors.Arrow;
                        canvas.rectangleFill.EditingMode = InkCanvasEditingMode.None;
                        canvas.rectangleFill.UserOperate = UserDrawOpreateType.DrawArrow;
                        break;
                    case 3:
                        canvas.rectangleFill.UserOperate = UserDrawOpreateType.DrawFreeLine;
                        canvas.rectangleFill.EditingMode = InkCanvasEditingMode.Ink;
                        canvas.rectangleFill.Cursor = Cursors.Pen;
                        // ForceCursor keeps the pen cursor even over child elements that set their
                        // own cursor.
                        canvas.rectangleFill.ForceCursor = true;
                        SetDrawingAttributes();
                        break;
                    case 4:
                        canvas.rectangleFill.Cursor = Cursors.Arrow;
                        canvas.rectangleFill.EditingMode = InkCanvasEditingMode.None;
                        canvas.rectangleFill.UserOperate = UserDrawOpreateType.DrawText;
                        break;
                    case 5:
                        #region 撤消                       
                        // Undo with nothing left closes this window and raises
                        // ReOpenMaskWindowHandler. The switch then breaks and still places the
                        // colour selector below.
                        if (visualObjectModels.Count == 0)
                        {
                            Dispose();
                            this.Close();
                            ReOpenMaskWindowHandler?.Invoke(null, null);
                            break;
                        }
                        var lastVisualObjectModel = visualObjectModels.LastOrDefault();
                        if (lastVisualObjectModel == null)
                        {
                            // This path returns before the colour selector placement that follows
                            // the switch.
                            return;
                        }

                        // Freehand undo removes the newest ink stroke, if any, and drops the
                        // placeholder. Shape undo removes the visual of the matching model from
                        // the fill's Children; its history entry goes only when a match is found
                        // in UserPaintObjects.
                        if (lastVisualObjectModel.UserOperate == UserDrawOpreateType.DrawFreeLine)
                        {
                            if (canvas.rectangleFill.Strokes.Count > 0)
                            {
                                canvas.rectangleFill.Strokes.RemoveAt(canvas.rectangleFill.Strokes.Count - 1);
                            }
                            visualObjectModels.Remove(lastVisualObjectModel);
                        }
                        else
                        {
                            foreach (var m in canvas.rectangleFill.UserPaintObjects)
                            {
                                if (m.Equals(lastVisualObjectModel))
                                {
                                    canvas.rectangleFill.Children.Remove(m.VisualObject);
                                    visualObjectModels.Remove(lastVisualObjectModel);
                                    break;
                                }
                            }
                        }
                        #endregion
                        break;
                }
                // Reached after every code except the early return, so the selector is shown
                // beside the toolbar after each tool choice.
                canvas.ShowColorSelector(
                   Canvas.GetLeft(toolBar),
                   Canvas.GetTop(toolBar), toolBar.ActualHeight, toolBar.ActualWidth);
            }));
        }

        //设置画笔
        private void SetDrawingAttributes()
        {
            // Tip is LineWidth on both axes with pressure ignored, so stroke width stays constant.
            // DrawingAttributes takes a single Color, so a SelectedColor that is not a
            // SolidColorBrush falls back to black.
            System.Windows.Ink.DrawingAttributes da = new System.Windows.Ink.DrawingAttributes();
            da.Width = this.LineWidth;
            da.Height = this.LineWidth;
            da.IsHighlighter = false;
            da.IgnorePressure = true;
            SolidColorBrush scb = SelectedColor as SolidColorBrush;
            if (scb == null)
            {
                scb = new SolidColorBrush(Colors.Black);
            }
            da.Color = scb.Color;
            canvas.rectangleFill.DefaultDrawingAttributes = da;
            this.canvas.rectangleFill.Cursor = Cursors.Pen;
        }

        private void ToolBar_PencilModel(object sender, EventArgs e)
        {
            // Forwarded unchanged to the owner; the window does nothing else for this button.
            SpotPencilHandler?.Invoke(sender, e);
        }
        private void ToolBar_NormaoScreen(object sender, EventArgs e)
        {
            // Ignored unless the fill is currently full screen.
            if (!canvas.rectangleFill.IsFullScreen)
            {
                return;
            }
            this.canvas.rectangleFill.Cursor = Cursors.Arrow;
            // The owner is notified first. Then the corners saved before zooming go back into the
            // canvas, full screen is cleared, the point controls reappear, the layout is
            // refreshed, and Scale returns to 1 last.
            WhenUserClickNormalScreenHandler?.Invoke(this, null);
            canvas.MouseMovePoint = MouseMovePoint;
            canvas.MouseStartMovePoint = MouseStartMovePoint;
            canvas.rectangleFill.IsFullScreen = false;
            canvas.ReShowNormal();
            canvas.ShowOrHidePointControl(Visibility.Visible);
            canvas.rectangleFill.UpdateUI(false);
            canvas.InvalidateVisual();
            RefreshTooBarPosion();
            canvas.HideColorSelector();
            canvas.rectangleFill.Scale = 1;

        }

        private void ToolBar_FullScreen(object sender, EventArgs e)
        {
            // Zoom is refused until the canvas reports the region as completed. The corners are
            // saved here for ToolBar_NormaoScreen; the zoom itself happens when SetFullScreen is
            // called.
            if (!canvas.isDrawCompleted)
            {
                return;
            }
            canvas.isCanDragMove = false;
            canvas.HideColorSelector();
            this.MouseMovePoint = canvas.MouseMovePoint;
            this.MouseStartMovePoint = canvas.MouseStartMovePoint;
            WhenUserClickFullScreenHandler?.Invoke(sender, new FullScreenEventArgs(this.MouseStartMovePoint, this.MouseMovePoint));
        }

        private void ToolBar_LightOff(object sender, EventArgs e)
        {
            canvas.SetLightOnOrOff(false);
        }

        private void ToolBar_LightOn(object sender, EventArgs e)
        {
            canvas.SetLightOnOrOff(true);
        }

        private void RefreshTooBarPosion()
        {
            // The toolbar anchors to the region's bottom-right, the larger of each corner pair,
            // whichever way the region was drawn. Within 50 of the canvas bottom it is raised by
            // 35 (its height) to stay on screen.
            var maxX = Math.Max(canvas.MouseMovePoint.X, canvas.MouseStartMovePoint.X);
            var maxY = Math.Max(canvas.MouseMovePoint.Y, canvas.MouseStartMovePoint.Y);
            this.toolBar.Visibility = Visibility.Visible;
            this.toolBar.Opacity = 1;
            if (canvas.ActualHeight - maxY <= 50)
            {
                this.toolBar.SetValue(Canvas.TopProperty, maxY - 35);
            }
            else
            {
                this.toolBar.SetValue(Canvas.TopProperty, maxY);
            }
            var lefVA = maxX;
            // If maxX is no more than the toolbar width the toolbar sits at 30; otherwise its left
            // is maxX - 360, its 350 width plus 10. For example, maxX 800 gives left 440, and maxX
            // 300 with width 350 gives 30.
            if (lefVA - toolBar.ActualWidth <= 0)
            {
                lefVA = 30;
            }
            else
            {
                lefVA = lefVA - 360;
            }
            this.toolBar.SetValue(Canvas.LeftProperty, lefVA);
            // A high ZIndex keeps the toolbar above everything drawn on the canvas.
            this.toolBar.SetValue(Panel.ZIndexProperty, 9999);
        }

        /// <summary>
        /// 执行放大截图的动作
        /// </summary>
        /// <param name="leftTopPoint"></param>
        /// <param name="rightBottomPoint"></param>
        /// <param name="isWidthScal"></param>
        /// <param name="scale"></param>
        public void SetFullScreen(Point leftTopPoint, Point rightBottomPoint, bool isWidthScal, double scale)
        {
            // The zoom state is written to the fill before anything is redrawn, so shapes created
            // afterwards record the new Scale and fit direction.
            this.canvas.rectangleFill.Cursor = Cursors.Arrow;
            canvas.rectangleFill.Scale = scale;
            canvas.rectangleFill.IsWidth = isWidthScal;
            canvas.rectangleFill.IsFullScreen = true;
            canvas.isUpdate = true;

            canvas.MouseMovePoint = rightBottomPoint;
            canvas.MouseStartMovePoint = leftTopPoint;
            // The corners are swapped when the end point is nearer the origin than the start (by
            // squared distance), leaving MouseStartMovePoint as the nearer corner. For example,
            // leftTop (400,300) and rightBottom (100,50) give 250000 against 12500, so they swap.
            if ((canvas.MouseMovePoint.X * canvas.MouseMovePoint.X + canvas.MouseMovePoint.Y * canvas.MouseMovePoint.Y) < (canvas.MouseStartMovePoint.X*canvas.MouseStartMovePoint.X + canvas.MouseStartMovePoint.Y*canvas.MouseStartMovePoint.Y) )
            {
                var t = canvas.MouseMovePoint;
                canvas.MouseMovePoint = canvas.MouseStartMovePoint;
                canvas.MouseStartMovePoint = t;
            }
            canvas.InvalidateVisual();
            canvas.rectangleFill.UpdateUI(true);
            RefreshTooBarPosion();
            // The point controls are hidden while zoomed and shown again by ToolBar_NormaoScreen.
            canvas.ShowOrHidePointControl(Visibility.Hidden);
            canvas.ZoomInImage(isWidthScal, scale);

        }

        public void Dispose()
        {
            // Any exception from disposal is written to the console and not rethrown.
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception e)
            {
                Console.WriteLine("error:" + e.Message);
            }
        }
        ~MaskWindow()
        {
            // The finalizer passes false, which skips disposing the canvas and clearing the
            // history.
            Dispose(false);
        }
        private bool _disposed = false;
        protected virtual void Dispose(bool disposeManageResourse)
        {
            // The _disposed flag makes repeat calls no-ops; it is set even when disposing the
            // canvas threw.
            if (_disposed == false)
            {
                if (disposeManageResourse)
                {
                    try
                    {
                        canvas?.Dispose();
                        visualObjectModels.Clear();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error:" + e.Message);
                    }
                }
                _disposed = true;
            }
        }
    }
}
