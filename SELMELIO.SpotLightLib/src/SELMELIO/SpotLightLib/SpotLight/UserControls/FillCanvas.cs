/*
 * Keeps user annotations in step when the view switches between a region and full screen. Callers
 * set Scale, IsWidth and IsFullScreen, then call UpdateUI. UpdateUI resizes the mask rectangle
 * through UpdateRect and rescales each shape or text box in UserPaintObjects by Scale or its
 * reciprocal, toggling each item's own IsFullScreen flag. It then selects all ink, computes a
 * scaled bounding box and passes both boxes to MoveSelection. MoveSelection and
 * UpdateStrokesLocation both move ink by building a rect-to-rect matrix and transforming every
 * stroke. DrawArrow builds the filled outline that arrow paths use.
 */
using SELMELIO.SpotLightLib.SpotLight.UserControls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// 绘画操作案例
    /// </summary>
    public class FillCanvas : InkCanvas, IDisposable
    {
        /// <summary>
        /// 遮罩矩形
        /// </summary>
        public Rectangle maskRectFill = new Rectangle();

        /// <summary>
        /// 伸缩比例
        /// </summary>
        public double Scale { set; get; } = 1;

        /// <summary>
        /// 用户绘画图形集合
        /// </summary>
        public List<VisualObjectModel> UserPaintObjects = new List<VisualObjectModel>();
        /// <summary>
        /// 是否全屏下
        /// </summary>
        public bool IsFullScreen { set; get; }

        /// <summary>
        /// 是长或者宽下
        /// </summary>
        public bool IsWidth { set; get; }

        /// <summary>
        /// 用户操作类型
        /// </summary>
        public UserDrawOpreateType UserOperate { set; get; }

        static FillCanvas()
        {

        }

        /// <summary>
        /// Builds a scale-plus-offset matrix that sends the corners of source onto those of target.
        /// For source (0,0,100,50) and target (10,20,200,100) it gives scale 2,2 and offset 10,20,
        /// so (100,50) lands on (210,120). A source of zero width or height gives an infinite or
        /// NaN scale.
        /// </summary>
        private static Matrix MapRectToRect(Rect target, Rect source)
        {
            double scaleX = target.Width / source.Width;
            double offsetX = target.Left - scaleX * source.Left;
            double scaleY = target.Height / source.Height;
            double offsetY = target.Top - scaleY * source.Top;
            return new Matrix(scaleX, 0, 0, scaleY, offsetX, offsetY);
        }

        /// <summary>
        /// 移动位置
        /// </summary>
        /// <param name="previousRect"></param>
        /// <param name="newRect"></param>
        public void MoveSelection(Rect previousRect, Rect newRect)
        {
            // Every stroke on the canvas is transformed, not only the selected ones. Callers
            // select all strokes first, so the two boxes describe the whole ink.
            Matrix m = MapRectToRect(newRect, previousRect);
            if (this.Strokes.Count > 0)
            {
                // Passing false leaves each stroke's stylus tip shape untransformed, so pen
                // thickness stays the same while positions stretch.
                this.TransformStrokes(this.Strokes, m);
            }
            this.BringIntoView(newRect);
            // Leaves the canvas in None mode, so after any rescale or move the pen neither inks
            // nor selects until a caller sets another mode.
            this.EditingMode = global::System.Windows.Controls.InkCanvasEditingMode.None; // switch to no selection mode
        }

        internal void TransformStrokes(StrokeCollection strokes, Matrix matrix)
        {
            strokes.Transform(matrix, false);
        }
        /// <summary>
        /// 更新全屏/区域截屏效果
        /// </summary>
        /// <param name="isFullScreen"></param>
        public void UpdateUI(bool isFullScreen = true)
        {
            // UpdateRect reads the IsFullScreen property, not the isFullScreen argument, so the
            // mask and the items only move in the same direction when the two agree.
            UpdateRect();
            foreach (var p in UserPaintObjects)
            {
                if (p != null)
                {
                    // Arrow paths are rebuilt from their stored mouse points instead of being
                    // resized. They move only when their own IsFullScreen flag differs from
                    // isFullScreen, so repeating a call does not scale an arrow twice.
                    if (p.VisualObject is Path)
                    {
                        var path = p.VisualObject as Path;
                        if (path == null) return;
                        if (p.IsFullScreen == isFullScreen) continue;
                        // w and h are the arrow's horizontal and vertical spans, and rat is their
                        // ratio.
                        double w = Math.Abs(p.MouseStartPoint.X - p.MouseMovePoint.X);
                        double h = Math.Abs(p.MouseStartPoint.Y - p.MouseMovePoint.Y);
                        double rat = w / h;
                        var startPoint = new Point(0, 0);
                        var endPoint = new Point(0, 0);
                        if (!p.IsFullScreen)
                        {
                            if (IsWidth)
                            {
                                // The rate is Scale, so both ends scale uniformly: start (10,20)
                                // and end (110,70) at Scale 2 become (20,40) and (220,140).
                                double rate = Scale;
                                startPoint = new Point(p.MouseStartPoint.X * rate, p.MouseStartPoint.Y * Scale);
                                endPoint = new Point(p.MouseMovePoint.X * rate, p.MouseMovePoint.Y * Scale);
                            }
                            else
                            {
                                // The rate is likewise Scale.
                                double rate = Scale;
                                startPoint = new Point(p.MouseStartPoint.X * Scale, p.MouseStartPoint.Y * rate);
                                endPoint = new Point(p.MouseMovePoint.X * Scale, p.MouseMovePoint.Y * rate);
                            }
                            p.MouseStartPoint = startPoint;
                            p.MouseMovePoint = endPoint;
                            p.IsFullScreen = true;
                        }
                        else
                        {
                            if (IsWidth)
                            {
                                // Here the rate is 1/Scale, which undoes the full-screen
                                // scaling: (20,40) at Scale 2 returns to (10,20).
                                double rate = 1 / Scale;
                                startPoint = new Point(p.MouseStartPoint.X * rate, p.MouseStartPoint.Y / Scale);
                                endPoint = new Point(p.MouseMovePoint.X * rate, p.MouseMovePoint.Y / Scale);
                            }
                            else
                            {
                                double rate = 1 / Scale;
                                startPoint = new Point(p.MouseStartPoint.X / Scale, p.MouseStartPoint.Y * rate);
                                endPoint = new Point(p.MouseMovePoint.X / Scale, p.MouseMovePoint.Y* rate);
                            }
                            p.MouseStartPoint = startPoint;
                            p.MouseMovePoint = endPoint;
                            p.IsFullScreen = false;
                        }
                        // The geometry is rebuilt from the new points and the stored brush is
                        // reapplied, because the path holds its shape only through Data.
                        path.Data = DrawArrow(p.MouseStartPoint, p.MouseMovePoint);
                        path.Fill = p.Brush;
                    }
                    else
                    {
                        // Shapes and text boxes are placed by InkCanvas Left and Top and measured
                        // by their rendered ActualWidth and ActualHeight, so an element not yet
                        // laid out measures zero here.
                        double left = (double)p.VisualObject.GetValue(InkCanvas.LeftProperty);
                        double top = (double)p.VisualObject.GetValue(InkCanvas.TopProperty);
                        double w = p.VisualObject.ActualWidth;
                        double h = p.VisualObject.ActualHeight;
                        double rat = w / h;
                        double newWidth = 0;
                        double newHeight = 0;
                        Point startPoint = new Point(), endPoint = new Point();
                        if (isFullScreen)
                        {
                            #region 转换为全屏
                            // Items already marked full screen are left alone, so repeating the
                            // call with true does not scale them twice.
                            if (!p.IsFullScreen)
                            {
                                if (IsWidth)
                                {
                                    // With IsWidth, newWidth comes out as w*Scale and rate as
                                    // Scale, so size and position grow uniformly: left 10, top 20,
                                    // 100x50 at Scale 2 becomes left 20, top 40, 200x100.
                                    newHeight = h * Scale;
                                    newWidth = newHeight * rat;
                                    var rate = newWidth / w;
                                    startPoint = new Point(left * rate, top * Scale);
                                    endPoint = new Point((left + p.VisualObject.ActualWidth) * rate, (top + p.VisualObject.ActualHeight) * Scale);
                                }
                                else
                                {
                                    newWidth = w * Scale;
                                    newHeight = newWidth / rat;
                                    var rate = newHeight / h;
                                    startPoint = new Point(left * Scale, top * rate);
                                    endPoint = new Point((left + p.VisualObject.ActualWidth) * Scale, (top + p.VisualObject.ActualHeight) * rate);
                                }
                                p.VisualObject.Width = newWidth;
                                p.VisualObject.Height = newHeight;
                                p.VisualObject.SetValue(InkCanvas.TopProperty, startPoint.Y > endPoint.Y ? endPoint.Y : startPoint.Y);
                                p.VisualObject.SetValue(InkCanvas.LeftProperty, startPoint.X > endPoint.X ? endPoint.X : startPoint.X);
                                // Text boxes also need their size caps and font scaled, otherwise
                                // MaxWidth and MaxHeight would clip the enlarged box and the text
                                // would stay at its region size.
                                if (p.VisualObject is TextBox)
                                {
                                    var textbox = p.VisualObject as TextBox;
                                    if (textbox != null)
                                    {
                                        double h1 = 0;
                                        double w1 = 0;
                                        if (IsWidth)
                                        {
                                            // The caps scale by Scale along the IsWidth axis and
                                            // follow the box's aspect ratio on the other axis.
                                            h1 = textbox.MaxHeight * Scale;
                                            w1 = rat * h1;
                                        }
                                        else
                                        {
                                            w1 = textbox.MaxWidth * Scale;
                                            h1 = w1 / rat;
                                        }
                                        textbox.MaxWidth = w1;
                                        textbox.MaxHeight = h1;
                                        p.VisualObject.Width = newWidth; 
                                        p.VisualObject.Height = newHeight;
                                        // The font size is derived from the stored TextSize rather
                                        // than the current size, so it does not compound across
                                        // switches.
                                        textbox.FontSize = p.TextSize * Scale;
                                    }
                                }
                                p.IsFullScreen = true;
                            }
                            #endregion
                        }
                        else
                        {
                            #region 转换为区域截图
                            // An item that is not in full-screen state is skipped, and later items
                            // and the ink step below still run.
                            if (!p.IsFullScreen)
                            {
                                continue;
                            }
                            if (IsWidth)
                            {
                                // This reverses the full-screen branch by dividing sizes and
                                // positions by Scale, so 200x100 at (20,40) with Scale 2 returns
                                // to 100x50 at (10,20).
                                newHeight = h / Scale;
                                newWidth = newHeight * rat;
                                var rate = newWidth / w;
                                startPoint = new Point(left * rate, top / Scale);
                                endPoint = new Point((left + p.VisualObject.ActualWidth) * rate, (top + p.VisualObject.ActualHeight) / Scale);
                            }
                            else
                            {
                                newWidth = w / Scale;
                                newHeight = newWidth / rat;
                                var rate = newHeight / h;
                                startPoint = new Point(left / Scale, top * rate);
                                endPoint = new Point((left + p.VisualObject.ActualWidth) / Scale, (top + p.VisualObject.ActualHeight) * rate);
                            }
                            // Width and height come from the distance between the scaled corners,
                            // which equals newWidth and newHeight computed above.
                            p.VisualObject.Width = Math.Abs(startPoint.X - endPoint.X);
                            p.VisualObject.Height = Math.Abs(startPoint.Y - endPoint.Y);
                            p.VisualObject.SetValue(InkCanvas.TopProperty, startPoint.Y > endPoint.Y ? endPoint.Y : startPoint.Y);
                            p.VisualObject.SetValue(InkCanvas.LeftProperty, startPoint.X > endPoint.X ? endPoint.X : startPoint.X);
                            if (p.VisualObject is TextBox)
                            {
                                var textbox = p.VisualObject as TextBox;
                                if (textbox != null)
                                {
                                    // These minimums stop the box from shrinking below 100 by 20
                                    // when its text is short.
                                    textbox.MinHeight = 20;
                                    textbox.MinWidth = 100;
                                    double h1 = 0;
                                    double w1 = 0;
                                    // The caps take the current rendered size divided by Scale,
                                    // keeping its aspect ratio. ActualWidth and ActualHeight still
                                    // reflect the last layout pass here, not the Width and Height
                                    // just assigned.
                                    double rat1 = textbox.ActualWidth / textbox.ActualHeight;
                                    if (IsWidth)
                                    {
                                        h1 = textbox.ActualHeight / Scale;
                                        w1 = h1 * rat1;
                                    }
                                    else
                                    {
                                        w1 = textbox.ActualWidth / Scale;
                                        h1 = w1 / rat1;

                                    }
                                    textbox.MaxWidth = w1;
                                    textbox.MaxHeight = h1;
                                    // The font returns to the stored TextSize, and the box is then
                                    // resized to fit its text at that size.
                                    textbox.FontSize = p.TextSize;
                                    // Line breaks are removed before measuring, so the width is
                                    // that of the text laid out on one line. The height multiplies
                                    // that single measured line height by LineCount, and both
                                    // dimensions get 10 units of padding.
                                    var formattedText = new FormattedText(
                                 textbox.Text.Replace("\r\n", ""),
                                 CultureInfo.CurrentCulture,
                                 System.Windows.FlowDirection.LeftToRight,
                                 new Typeface(textbox.FontFamily, textbox.FontStyle, textbox.FontWeight, textbox.FontStretch),
                                 textbox.FontSize,
                                 textbox.Foreground
                                 );
                                    textbox.Width = formattedText.WidthIncludingTrailingWhitespace + 10;
                                    textbox.Height = formattedText.Height * textbox.LineCount + 10;
                                }
                            }
                            p.IsFullScreen = false;
                            #endregion
                        }
                    }
                }
            }
            #region 笔迹操作
            if (Strokes.Count > 0)
            {
                // Selecting every stroke makes GetSelectionBounds return the box around all ink,
                // which is the box that is scaled and then passed to MoveSelection.
                Select(Strokes);
                var oldRectangle = this.GetSelectionBounds();
                var oldLocation = oldRectangle.Location;
                var oldRectWidth = oldRectangle.Width;
                var oldRectHeight = oldRectangle.Height;
                double rat2 = oldRectWidth / oldRectHeight;
                double newWidth2 = 0, newHeight2 = 0;
                var newRectangle = new Rect();
                var offsetPoint = new Point(0, 0);
                // Unlike the items above, ink has no per-state flag. Each call scales it by Scale
                // or 1/Scale according to isFullScreen alone, so two calls with true scale it
                // twice.
                if (isFullScreen)
                {
                    #region 转换为全屏
                    if (IsWidth)
                    {
                        // As with the items, rate reduces to Scale: bounds at (50,40) sized 100x60
                        // with Scale 1.5 become (75,60) sized 150x90.
                        newHeight2 = oldRectHeight * Scale;
                        newWidth2 = newHeight2 * rat2;
                        var rate = newWidth2 / oldRectWidth;
                        offsetPoint = new Point(oldLocation.X * rate, oldLocation.Y * Scale);
                    }
                    else
                    {
                        newWidth2 = oldRectWidth * Scale;
                        newHeight2 = newWidth2 / rat2;
                        var rate = newHeight2 / oldRectHeight;
                        offsetPoint = new Point(oldLocation.X * Scale, oldLocation.Y * rate);
                    }
                    #endregion
                }
                else
                {
                    #region 转换为区域截图
                    // Dividing by Scale takes (75,60) sized 150x90 back to (50,40) sized 100x60.
                    if (IsWidth)
                    {
                        newHeight2 = oldRectHeight / Scale;
                        newWidth2 = newHeight2 * rat2;
                        var rate = newWidth2 / oldRectWidth;
                        offsetPoint = new Point(oldLocation.X * rate, oldLocation.Y / Scale);
                    }
                    else
                    {
                        newWidth2 = oldRectWidth / Scale;
                        newHeight2 = newWidth2 / rat2;
                        var rate = newHeight2 / oldRectHeight;
                        offsetPoint = new Point(oldLocation.X / Scale, oldLocation.Y * rate);
                    }
                    #endregion
                }
                newRectangle.Location = offsetPoint;
                newRectangle.Width = newWidth2;
                newRectangle.Height = newHeight2;
                MoveSelection(oldRectangle, newRectangle);
            }
            #endregion
        }
        /// <summary>
        /// 更新比例背景
        /// </summary>
        private void UpdateRect()
        {
            // Resizes the mask by Scale or 1/Scale along the IsWidth axis, keeping its aspect
            // ratio; 800x450 at Scale 1.5 becomes 1200x675 when IsFullScreen is true. It reads the
            // explicitly set Width and Height, not the rendered size. Nothing records the mask's
            // current state, so each call rescales it again.
            var w = maskRectFill.Width;
            var h = maskRectFill.Height;
            var rat = w / h;
            double newWidth = 0;
            double newHeight = 0;
            var startPoint = new Point(0, 0);
            if (IsFullScreen)
            {
                #region 转换为全屏
                if (IsWidth)
                {
                    newHeight = h * Scale;
                    newWidth = newHeight * rat;
                }
                else
                {
                    newWidth = w * Scale;
                    newHeight = newWidth / rat;
                }
                #endregion
            }
            else
            {
                #region 转换为区域截图
                if (IsWidth)
                {
                    newHeight = h / Scale;
                    newWidth = newHeight * rat;
                }
                else
                {
                    newWidth = w / Scale;
                    newHeight = newWidth / rat;
                }
                #endregion
            }
            this.maskRectFill.Width = newWidth;
            this.maskRectFill.Height = newHeight;
        }

        /// <summary>
        /// 更新笔迹位置
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void UpdateStrokesLocation(double offsetX, double offsetY)
        {
            // Shifts all ink by subtracting the offsets while keeping its size: offsets (10,-5)
            // move a box at (100,100) to (90,105). Selecting first supplies the bounds that
            // MoveSelection maps from, and MoveSelection then leaves the canvas in None mode.
            if (Strokes.Count > 0)
            {
                Select(Strokes);
                var oldRectangle = this.GetSelectionBounds();
                var oldRectWidth = oldRectangle.Width;
                var oldRectHeight = oldRectangle.Height;
                var newRectangle = new Rect();
                var offsetPoint = new Point(oldRectangle.Location.X - offsetX, oldRectangle.Location.Y - offsetY);
                newRectangle.Location = offsetPoint;
                newRectangle.Width = oldRectWidth;
                newRectangle.Height = oldRectHeight;
                MoveSelection(oldRectangle, newRectangle);
            }
        }
        /// <summary>
        /// 画箭头
        /// </summary>
        /// <param name="pointStart"></param>
        /// <param name="pointEnd"></param>
        /// <param name="arrowAngle"></param>
        /// <param name="arrowLength"></param>
        /// <returns></returns>
        public StreamGeometry DrawArrow(Point pointStart, Point pointEnd, double arrowAngle =  0.2617993877991494,double arrowLength = 20)
        {
            // Traces one closed, filled outline: start, inner wing, outer wing, tip, other outer
            // wing, other inner wing, and back to start. The inner wing points lie arrowLength/1.5
            // from the tip, so the shaft tapers from zero width at the start to a notch under the
            // head. arrowAngle is in radians, measured on each side of the shaft.
            double x3 = pointStart.X;
            double y3 = pointStart.Y;
            double x4 = pointEnd.X;
            double y4 = pointEnd.Y;
            // Math.Atan only returns angles between -π/2 and π/2, so it gives the same angle for
            // opposite directions; direction below restores which way the line points.
            Double _angle = Math.Atan((y4 - y3) / (x4 - x3));//箭头与x轴正方向的夹角
            //计算箭头的两条边线与x轴夹角
            Double angle1 = _angle - arrowAngle;
            Double angle2 = _angle + arrowAngle;
            // A rightward or vertical arrow pulls its wings back with -1, any other arrow uses +1. With the
            // defaults, start (0,0) and end (100,0) give angle 0, direction -1, outer wings near
            // (80.7, ±5.2) and inner wings near (87.1, ±3.5).
            int direction = x4 >= x3 ? -1 : 1;
            //计算箭头边线端点
            Double x5 = x4 + direction * arrowLength * Math.Cos(angle1);
            Double y5 = y4 + direction * arrowLength * Math.Sin(angle1);
            Double x51 = x4 + direction * arrowLength / 1.5 * Math.Cos(angle1);
            Double y51 = y4 + direction * arrowLength / 1.5 * Math.Sin(angle1);
            Double x6 = x4 + direction * arrowLength * Math.Cos(angle2);
            Double y6 = y4 + direction * arrowLength * Math.Sin(angle2);
            Double x61 = x4 + direction * arrowLength / 1.5* Math.Cos(angle2);
            Double y61 = y4 + direction * arrowLength / 1.5 * Math.Sin(angle2);

            Point aPoint = new Point(x5, y5);
            Point bPoint = new Point(x6, y6);
            Point aPoint1 = new Point(x51, y51);
            Point bPoint1 = new Point(x61, y61);
            // pointStart opens and ends the list so the polyline returns to the start. The filled,
            // closed figure is painted with whatever Fill the path is given.
            var p1 = new Point[] { pointStart, aPoint1, aPoint, pointEnd, bPoint, bPoint1, pointStart };
            StreamGeometry geo = new StreamGeometry();
            using (StreamGeometryContext r = geo.Open())
            {
                r.BeginFigure(pointStart, true, true);
                r.PolyLineTo(p1, true, true);
            }
            return geo;
        }

        #region 垃圾释放器
        /// <summary>
        /// 不带终结器的实现
        /// </summary>
        public void Dispose()
        {
            // Failures during cleanup are caught and written to the console instead of being
            // passed to the caller.
            try
            {
                // 这儿是垃圾回收门面。
                // Dispose(bool disposing)被声明为virtual
                // 这意味着一个派生类可以重写(override)Dispose(bool disposing)去定制这些操作
                Dispose(true);
                // 阻止GC重复调用析构函数--也就是说，因为调用了Dispose(bool disposing)方法，所以就会清理干净所有对象；
                // 此时如果需要调用析构函数，就会是个不必要的过程---资源释放过程已经完成
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error:" + ex.Message);
            }
        }

        /// <summary>
        /// _disposed释放
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// 终结器
        /// 仅仅只有在有非托管对象时才需要析构
        /// 经验上，析构函数应该只释放非托管资源
        /// 只有非托管的资源需要程序员自己手动释放，托管的资源都是.net CLR负责自动管理
        /// CLR中的终极基类---object，存在一个Finalize方法
        /// 在finallize方法中释放非托管资源；
        /// </summary>
        ~FillCanvas()
        {
            // The finalizer passes false, so only the _disposed flag is set and no WPF objects are
            // touched from the finalizer thread.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposeManageResourse)   
        {
            // The _disposed flag makes every call after the first do nothing.
            if (!this._disposed)
            {
                if (disposeManageResourse)
                {
                    try
                    {
                        // Clears the mask reference, the paint object list and the canvas
                        // children. After this, UpdateUI and UpdateRect cannot run, because both
                        // read maskRectFill.
                        maskRectFill = null;
                        UserPaintObjects.Clear();
                        Children.Clear();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error:" + ex.Message);
                    }

                }
                this._disposed = true;
            }
        }
        #endregion

    }
}
