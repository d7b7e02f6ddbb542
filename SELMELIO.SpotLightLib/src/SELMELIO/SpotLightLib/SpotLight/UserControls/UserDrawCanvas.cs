/*
 * Implements a full-window overlay on which pressing and releasing the left button marks a
 * rectangle. The screen area under the rectangle is then snapshot and shown as an image brush
 * inside an annotation canvas, while four translucent strips dim everything around it. The two
 * stored corners, MouseStartMovePoint and MouseMovePoint, are the shared state. Button-down
 * records the start, OnRender outlines the rectangle and lays out the strips, and button-up
 * captures the screen, places the fill canvas and creates or moves eight resize handles. Dragging
 * a handle moves one or both corners, shifts annotations so they keep their place on screen, and
 * flags an update so the next button-up captures the area again.
 */
using SELMELIO.CaptureLib.Common;
using SELMELIO.SpotLightLib.SpotLight.Behaviors;
using SELMELIO.SpotLightLib.SpotLight.Enums;
using SELMELIO.SpotLightLib.UserControls;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Cursors = System.Windows.Input.Cursors;
using Path = System.Windows.Shapes.Path;
using Pen = System.Windows.Media.Pen;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// Canvas that hosts the mask strips, the fill canvas with the captured image, the colour
    /// selector and the resize handles as its children, and releases the capture and the fill when
    /// disposed.
    /// </summary>
    public class UserDrawCanvas : Canvas ,IDisposable
    {
        /// <summary>
        /// Set when a handle drag starts. On the next button-up it makes existing handles move
        /// instead of new ones being created, and during rendering it keeps the handles and the
        /// fill in step with the rectangle.
        /// </summary>
        public bool isUpdate = false;
        /// <summary>
        /// Set together with isUpdate when a handle drag starts; button-up reads it to decide
        /// whether cut strokes must be pasted back, and then clears it.
        /// </summary>
        public bool isNeedUpdate = false;
        /// <summary>
        /// Top-left of the cut strokes' bounds, relative to the fill canvas. It is shifted whenever
        /// the left or top edge moves, so the pasted strokes land back where they were on screen.
        /// </summary>
        private Point rectOriLocation = new Point();
        /// <summary>
        /// True from the moment the strokes are cut at the start of a handle drag until button-up
        /// pastes them back.
        /// </summary>
        private bool isHasStrokes = false;
        public bool isCanDragMove = false;
        /// <summary>
        /// Alpha 130 of 255 over black gives the lighter dimming, and the LightOff brush uses 230
        /// for an almost opaque mask. Both brushes are static, so every instance shares them.
        /// </summary>
        private static Brush MaskWindowBackgroundLightOn = new SolidColorBrush(System.Windows.Media.Color.FromArgb(130, 0, 0, 0));
        private static Brush MaskWindowBackgroundLightOff = new SolidColorBrush(System.Windows.Media.Color.FromArgb(230, 0, 0, 0));

        private Pen pen = new Pen(new SolidColorBrush(System.Windows.Media.Colors.Green), 2);
        private Brush brush = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Annotation surface placed over the selection; its maskRectFill child carries the
        /// captured screen image.
        /// </summary>
        public FillCanvas rectangleFill = new FillCanvas();
        public ColorSelectorControl colorSelector = new ColorSelectorControl();
        /// <summary>
        /// The eight handles stay null until the first completed draw creates them in AddPC.
        /// UpdatePC and ShowOrHidePointControl treat a null handle as nothing to do.
        /// </summary>
        private PointControl pointControlLeftTop = null;
        private PointControl pointControlTop = null;
        private PointControl pointControlRightTop = null;
        private PointControl pointControlRight = null;
        private PointControl pointControlBottomRight = null;
        private PointControl pointControlBottom = null;
        private PointControl pointControlBottomLeft = null;
        private PointControl pointControlLeft = null;
        public Point MouseMovePoint { get; set; }
        /// <summary>
        /// (-1,-1) means no button press has happened yet, and OnRender draws nothing while either
        /// coordinate still holds -1. Once a handle drag starts, this holds the top-left
        /// corner.
        /// </summary>
        public Point MouseStartMovePoint { get; set; } = new Point(-1,-1);
        public bool isStartDraw = false;
        /// <summary>
        /// Once true, button-down no longer starts a new rectangle, so from then on the rectangle
        /// changes only through the handles.
        /// </summary>
        internal bool isDrawCompleted = false;
        /// <summary>
        /// Most recent screen capture, the source that ZoomInImage rescales.
        /// </summary>
        internal System.Drawing.Bitmap bitmap = null;

        private readonly System.Windows.Shapes.Rectangle maskRectLeft = new System.Windows.Shapes.Rectangle();
        private readonly System.Windows.Shapes.Rectangle maskRectRight = new System.Windows.Shapes.Rectangle();
        private readonly System.Windows.Shapes.Rectangle maskRectTop = new System.Windows.Shapes.Rectangle();
        private readonly System.Windows.Shapes.Rectangle maskRectBottom = new System.Windows.Shapes.Rectangle();

        public System.Windows.Vector vectorStart;
        public bool IsUserDrag = false;
        public bool IsUserDragUpdate = false;

        /// <summary>
        /// Static, so button-down handling is serialized across every instance of this canvas, not
        /// just within one.
        /// </summary>
        private static object lockerObject = new object();
        public UserDrawCanvas() 
        {
            // Each handler is removed before it is added, so a handler is never attached twice to
            // the same event. Touch down and touch up are turned into synthetic left-button
            // events, so touch input takes the mouse path.
            TouchDown -= MaskCanvas_TouchDown;
            TouchDown += MaskCanvas_TouchDown;
            TouchUp -= UserDrawCanvas_TouchUp;
            TouchUp += UserDrawCanvas_TouchUp;

            this.Loaded -= UserDrawCanvas_Loaded;
            this.Loaded += UserDrawCanvas_Loaded;
            this.MouseLeftButtonDown -= UserDrawCanvas_MouseLeftButtonDown;
            this.MouseLeftButtonUp -= UserDrawCanvas_MouseLeftButtonUp;
            this.MouseLeftButtonDown += UserDrawCanvas_MouseLeftButtonDown;
            this.MouseLeftButtonUp += UserDrawCanvas_MouseLeftButtonUp;
            // The moved event is static on PointControl, so this instance hears every handle move
            // raised through it, not only moves of its own handles.
            PointControl.WhenPointControlMovedHandler -= UserDragMove;
            PointControl.WhenPointControlMovedHandler += UserDragMove;
        }

        
        /// <summary>
        /// Builds the children once the canvas is loaded, when ActualHeight has a value for the
        /// left strip. The colour selector is added first and starts hidden; the strips share the
        /// lighter brush at first.
        /// </summary>
        private void UserDrawCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            this.Children.Add(colorSelector);
            HideColorSelector();
            // Z-index 9999 keeps the selector above the strips, the fill and the handles, which
            // are added later with the default index.
            colorSelector.SetValue(Panel.ZIndexProperty, 9999);
            // The fill starts with inking off and moving on. The near-zero, transparent stroke
            // keeps the image rectangle without a visible border.
            rectangleFill.EditingMode = InkCanvasEditingMode.None;
            rectangleFill.MoveEnabled = true;
            rectangleFill.UseLayoutRounding = true;
            rectangleFill.SnapsToDevicePixels = true;
            rectangleFill.maskRectFill.StrokeThickness = 0.01;
            rectangleFill.maskRectFill.Stroke = new SolidColorBrush(Colors.Transparent);
            maskRectTop.Fill = maskRectBottom.Fill = maskRectRight.Fill = maskRectLeft.Fill = MaskWindowBackgroundLightOn;
            SetLeft(maskRectLeft, 0);
            SetTop(maskRectLeft, 0);
            SetTop(maskRectTop, 0);
            maskRectLeft.Height = ActualHeight;
            Children.Add(maskRectLeft);
            Children.Add(maskRectRight);
            Children.Add(maskRectTop);
            Children.Add(maskRectBottom);
        }
        /// <summary>
        /// Finishes either a first draw or a handle-drag update. It normalises the two corners,
        /// sizes the fill, captures that screen area into the fill and shows annotations again,
        /// then creates or moves the handles and clears the update flags. Exceptions are swallowed,
        /// so a failure part-way leaves the flags as they stood at that point.
        /// </summary>
        private void UserDrawCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Runs for a draw in progress, for a handle update with both flags set, or for a
                // drag update; a stray release with none of these set does nothing.
                if (isStartDraw|| (isUpdate&& isNeedUpdate)||IsUserDragUpdate)
                {
                    isStartDraw = false;
                    Background = new SolidColorBrush(Colors.Transparent);
                    Opacity = 0;
                    rectangleFill.Opacity = 0;
                    // With start (300,200) and move (100,50) this gives left=100, top=50,
                    // right=300 and bottom=200, and the fill becomes 200 wide and 150 high.
                    var left = Math.Min(MouseMovePoint.X, MouseStartMovePoint.X);
                    var top = Math.Min(MouseMovePoint.Y, MouseStartMovePoint.Y);
                    var right = Math.Max(MouseMovePoint.X, MouseStartMovePoint.X);
                    var bottom = Math.Max(MouseMovePoint.Y, MouseStartMovePoint.Y);
                    rectangleFill.Width = System.Math.Abs(MouseMovePoint.X - MouseStartMovePoint.X);
                    rectangleFill.Height = System.Math.Abs(MouseMovePoint.Y - MouseStartMovePoint.Y);
                    rectangleFill.maskRectFill.Width = rectangleFill.Width;
                    rectangleFill.maskRectFill.Height = rectangleFill.Height;
                    // The image rectangle always sits at the fill's own origin; the fill's canvas
                    // position carries the placement.
                    rectangleFill.maskRectFill.SetValue(InkCanvas.LeftProperty, 0.0);
                    rectangleFill.maskRectFill.SetValue(InkCanvas.TopProperty, 0.0);

                    // The capture works in screen coordinates, so both corners pass through
                    // PointToScreen. new Rect(ptStart, ptEnd) accepts the two corners in either
                    // order.
                    var ptStart = PointToScreen(MouseStartMovePoint);
                    var ptEnd = PointToScreen(MouseMovePoint);
                    // Releases the previous capture before the field is replaced.
                    bitmap?.Dispose();
                    bitmap = CopyBitmapFromScreenSnapshot(new System.Windows.Rect(ptStart, ptEnd));
                    rectangleFill.maskRectFill.Visibility = Visibility.Visible;
                    // The GDI+ bitmap becomes a WPF image by way of PNG in memory. OnLoad decodes
                    // the whole stream during EndInit, so the image stays valid after the using
                    // block closes the stream, and Freeze makes it read-only.
                    using (Stream stm = new MemoryStream())
                    {
                        bitmap.Save(stm, ImageFormat.Png);
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = stm;
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                        rectangleFill.maskRectFill.Fill = new ImageBrush(bitmapImage);
                    }
                    GC.Collect();
                    // Only the first completion adds the fill to the canvas; an update reuses the
                    // child already there, because adding an element that already has a parent
                    // throws.
                    if (!isUpdate && !IsUserDragUpdate)
                    {
                        Children.Add(rectangleFill);
                        isCanDragMove = true;
                    }

                    rectangleFill.Opacity = 1;
                    // Top and left take the smaller coordinate of the two corners, matching top
                    // and left above.
                    rectangleFill.SetValue(Canvas.TopProperty, MouseMovePoint.Y > MouseStartMovePoint.Y ? MouseStartMovePoint.Y : MouseMovePoint.Y);
                    rectangleFill.SetValue(Canvas.LeftProperty, MouseMovePoint.X > MouseStartMovePoint.X ? MouseStartMovePoint.X : MouseMovePoint.X);
                    Opacity = 1;
                    // Makes the annotations visible again, since UserDragMove hides them while a
                    // handle is dragged.
                    foreach (var item in rectangleFill.UserPaintObjects)
                    {
                        item.VisualObject.Visibility = Visibility.Visible;
                    }
                    // Strokes cut at the start of the handle drag are pasted back, then moved so
                    // their bounds start at rectOriLocation. The drag has shifted that point, so
                    // the strokes stay still on screen.
                    if (isNeedUpdate && isHasStrokes)
                    {
                        rectangleFill.Paste();
                        var bounds = rectangleFill.GetSelectionBounds();
                        var selectRect = new Rect(rectOriLocation,bounds.Size);
                        rectangleFill.MoveSelection(bounds, selectRect);
                        isHasStrokes = false;
                    }
                    // For left=100, top=50, right=300 and bottom=200, the edge midpoints come out
                    // as (200,50), (300,125), (200,200) and (100,125).
                    var pointLeftTop = new Point(left, top);
                    var pointTop = new Point(left + (right - left) / 2, top);
                    var pointRightTop = new Point(right, top);
                    var pointRight = new Point(right, top + (bottom - top) / 2);
                    var pointBottomRight = new Point(right, bottom);
                    var pointBottom = new Point(left + (right - left) / 2, bottom);
                    var pointBottomLeft = new Point(left, bottom);
                    var pointLeft = new Point(left, top + (bottom - top) / 2);
                    // The first completion creates the eight handles; every later completion only
                    // moves them.
                    if (!isUpdate&&!IsUserDragUpdate)
                    {
                        AddPC(pointLeftTop, PointControlPosionEnum.LeftTopCorner);
                        AddPC(pointTop, PointControlPosionEnum.TopMiddle);
                        AddPC(pointRightTop, PointControlPosionEnum.RightTopCorner);
                        AddPC(pointRight, PointControlPosionEnum.RightMiddle);
                        AddPC(pointBottomRight, PointControlPosionEnum.RightBottomCorner);
                        AddPC(pointBottom, PointControlPosionEnum.BottomMiddle);
                        AddPC(pointBottomLeft, PointControlPosionEnum.LeftBottomCorner);
                        AddPC(pointLeft, PointControlPosionEnum.LeftMiddle);
                    }
                    else
                    {
                        UpdatePC(pointControlLeftTop, pointLeftTop, PointControlPosionEnum.LeftTopCorner);
                        UpdatePC(pointControlTop, pointTop, PointControlPosionEnum.TopMiddle);
                        UpdatePC(pointControlRightTop, pointRightTop, PointControlPosionEnum.RightTopCorner);
                        UpdatePC(pointControlRight, pointRight, PointControlPosionEnum.RightMiddle);
                        UpdatePC(pointControlBottomRight, pointBottomRight, PointControlPosionEnum.RightBottomCorner);
                        UpdatePC(pointControlBottom, pointBottom, PointControlPosionEnum.BottomMiddle);
                        UpdatePC(pointControlBottomLeft, pointBottomLeft, PointControlPosionEnum.LeftBottomCorner);
                        UpdatePC(pointControlLeft, pointLeft, PointControlPosionEnum.LeftMiddle);
                    }
                    // isDrawCompleted is still false only on the first completion, so this redraw
                    // happens once. After it is set, button-down stops starting new rectangles.
                    if (!isDrawCompleted)
                    {
                        InvalidateVisual();
                    }
                    IsUserDragUpdate = false;
                    isDrawCompleted = true;
                    isNeedUpdate = false;
                    isUpdate = false;
                }
            }
            catch { Opacity = 1; }
        }
        /// <summary>
        /// While a first draw is in progress, records the pointer as the moving corner and requests
        /// a render, so OnRender redraws the outline and the strips.
        /// </summary>
        private void UserDrawCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (isStartDraw)
            {
                MouseMovePoint = e.GetPosition(this);
                InvalidateVisual();
            }
        }
        /// <summary>
        /// Starts a rectangle only before the first one is complete, or again while a draw is still
        /// running. It records the start corner and makes sure the image rectangle is a child of
        /// the fill exactly once.
        /// </summary>
        private void UserDrawCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lock (lockerObject)
            {
                if (!isDrawCompleted || isStartDraw)
                {
                    try
                    {
                        MouseStartMovePoint = e.GetPosition(this);
                        if (!rectangleFill.Children.Contains(rectangleFill.maskRectFill))
                        {
                            rectangleFill.Children.Add(rectangleFill.maskRectFill);
                        }
                        isStartDraw = true;
                    }
                    catch { isStartDraw = false; }
                }
            }
        }
        /// <summary>
        /// Runs after InvalidateVisual while drawing or updating. It outlines the rectangle with
        /// the 2-pixel green pen and sizes the four strips around it, so the selection stays clear
        /// while the rest is dimmed. During a handle update it also moves the handles and resizes
        /// the fill so they follow the pointer.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            try
            {
                // Nothing is drawn until a button press has replaced the (-1,-1) start value.
                if (MouseStartMovePoint.X == -1 || MouseStartMovePoint.Y == -1) return;
                if (isStartDraw||isUpdate || IsUserDragUpdate)
                {
                    dc.DrawRectangle(null, pen, new Rect(MouseStartMovePoint, MouseMovePoint));
                    var left = Math.Min(MouseMovePoint.X, MouseStartMovePoint.X);
                    var top = Math.Min(MouseMovePoint.Y, MouseStartMovePoint.Y);
                    var right = Math.Max(MouseMovePoint.X, MouseStartMovePoint.X);
                    var bottom = Math.Max(MouseMovePoint.Y, MouseStartMovePoint.Y);

                    // The left strip covers the full height from x=0 to the left edge. The top and
                    // bottom strips span only from left to right, so each corner area is dimmed
                    // once. On a 1920 by 1080 canvas with left=100, top=50, right=300 and
                    // bottom=200, the left strip is 100 wide, the top strip 200 by 50 at x=100,
                    // the right strip 1620 wide at x=300 and the bottom strip 200 by 880 at y=200.
                    maskRectLeft.Width = left < 0 ? 0 : left;
                    maskRectLeft.Height = ActualHeight;
                    SetLeft(maskRectLeft, 0);
                    SetTop(maskRectLeft, 0);

                    maskRectTop.Height = top < 0 ? 0 : top;
                    maskRectTop.Width = right - left;
                    SetLeft(maskRectTop, left);
                    SetTop(maskRectTop, 0);


                    // A selection that reaches past the canvas edge would give a negative size, so
                    // the size is clamped to zero.
                    maskRectRight.Width = (ActualWidth - right) < 0 ? 0 : ActualWidth - right;
                    maskRectRight.Height = ActualHeight * 2;
                    maskRectRight.SetValue(Canvas.TopProperty, 0.0);

                    maskRectRight.SetValue(Canvas.LeftProperty, right);

                    maskRectBottom.Height = ActualHeight - bottom < 0 ? 0 : ActualHeight - bottom;
                    maskRectBottom.Width = right - left;
                    // Both Bottom and Top are set, and Canvas uses Top when both are present, so
                    // the strip starts at the selection's bottom edge.
                    SetBottom(maskRectBottom, 0);
                    SetTop(maskRectBottom, bottom);
                    SetLeft(maskRectBottom, left);

                    // Only while resizing: the handles and the fill follow the new corners on
                    // every render, using the same midpoint rule as button-up.
                    if (isUpdate || IsUserDragUpdate)
                    {
                        var pointLeftTop = new Point(left, top);
                        var pointTop = new Point(left + (right - left) / 2, top);
                        var pointRightTop = new Point(right, top);
                        var pointRight = new Point(right, top + (bottom - top) / 2);
                        var pointBottomRight = new Point(right, bottom);
                        var pointBottom = new Point(left + (right - left) / 2, bottom);
                        var pointBottomLeft = new Point(left, bottom);
                        var pointLeft = new Point(left, top + (bottom - top) / 2);

                        UpdatePC(pointControlLeftTop, pointLeftTop, PointControlPosionEnum.LeftTopCorner);
                        UpdatePC(pointControlTop, pointTop, PointControlPosionEnum.TopMiddle);
                        UpdatePC(pointControlRightTop, pointRightTop, PointControlPosionEnum.RightTopCorner);
                        UpdatePC(pointControlRight, pointRight, PointControlPosionEnum.RightMiddle);
                        UpdatePC(pointControlBottomRight, pointBottomRight, PointControlPosionEnum.RightBottomCorner);
                        UpdatePC(pointControlBottom, pointBottom, PointControlPosionEnum.BottomMiddle);
                        UpdatePC(pointControlBottomLeft, pointBottomLeft, PointControlPosionEnum.LeftBottomCorner);
                        UpdatePC(pointControlLeft, pointLeft, PointControlPosionEnum.LeftMiddle);
                        rectangleFill.Width = System.Math.Abs(MouseMovePoint.X - MouseStartMovePoint.X);
                        rectangleFill.Height = System.Math.Abs(MouseMovePoint.Y - MouseStartMovePoint.Y);
                        rectangleFill.SetValue(Canvas.TopProperty, MouseMovePoint.Y > MouseStartMovePoint.Y ? MouseStartMovePoint.Y : MouseMovePoint.Y);
                        rectangleFill.SetValue(Canvas.LeftProperty, MouseMovePoint.X > MouseStartMovePoint.X ? MouseStartMovePoint.X : MouseMovePoint.X);

                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Turns the first touch into a synthetic left-button-down raised on this canvas, so touch
        /// starts a draw through the mouse handler. The handler removes itself first, so only the
        /// first touch down arrives here. GetPosition on these arguments reads the mouse device,
        /// not the touch point.
        /// </summary>
        private void MaskCanvas_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            TouchDown -= MaskCanvas_TouchDown;
            var mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, System.Windows.Input.MouseButton.Left);
            mouseButtonEventArgs.RoutedEvent = MouseLeftButtonDownEvent;
            mouseButtonEventArgs.Source = this;
            RaiseEvent(mouseButtonEventArgs);
        }
        /// <summary>
        /// Turns the first touch release into a synthetic left-button-up on this canvas, which
        /// finishes the draw through the mouse handler. The handler also removes itself, so it
        /// reacts once.
        /// </summary>
        private void UserDrawCanvas_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            TouchUp -= UserDrawCanvas_TouchUp;
            var mouseButtonEventArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, System.Windows.Input.MouseButton.Left);
            mouseButtonEventArgs.RoutedEvent = MouseLeftButtonUpEvent;
            mouseButtonEventArgs.Source = this;
            RaiseEvent(mouseButtonEventArgs);
        }
        /// <summary>
        /// Rescales the last capture by scale and shows the result in the fill. isWidthScal only
        /// picks which side is scaled first; the other side follows from the aspect ratio.
        /// </summary>
        internal void ZoomInImage(bool isWidthScal, double scale)
        {
            try
            {
                if (bitmap == null) return;
                double height = 0;
                double width = 0;
                // For a 400 by 200 capture the ratio is 2. With scale 1.5, either branch yields
                // 600 by 300.
                var ratio = (double)bitmap.Width / bitmap.Height;
                if (isWidthScal)
                {
                    height = bitmap.Height * scale;
                    width = height * ratio;
                }
                else
                {
                    width = bitmap.Width * scale;
                    height = width / ratio;
                }
                // The casts truncate. A scale that gives zero width or height makes the Bitmap
                // constructor throw, and the catch then leaves the fill unchanged.
                using (Bitmap sizeBitMap = new Bitmap((int)width, (int)height))
                using (Graphics g = Graphics.FromImage(sizeBitMap))
                {
                    // WhiteSmoke fills any pixels the scaled draw leaves uncovered.
                    g.Clear(System.Drawing.Color.WhiteSmoke);
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // The whole source is drawn into the whole target, so the capture is stretched
                    // to the new pixel size.
                    g.DrawImage(bitmap,
                        new System.Drawing.Rectangle(0, 0, (int)width, (int)height),
                        0,0,bitmap.Width,bitmap.Height,
                        GraphicsUnit.Pixel);
                    g.Dispose();
                    // Uses the same PNG round trip as button-up: OnLoad lets the stream close, and
                    // Freeze makes the image read-only.
                    using (Stream stm = new MemoryStream())
                    {
                        sizeBitMap.Save(stm, ImageFormat.Png);
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = stm;
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze();
                        rectangleFill.maskRectFill.Fill = new ImageBrush(bitmapImage);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Lays out the strips, handles and fill again from the stored corners without taking a new
        /// capture. Negative left or top values are clamped to zero for the strip and handle
        /// positions.
        /// </summary>
        internal void ReShowNormal()
        {
            try
            {
                var left = Math.Min(MouseMovePoint.X, MouseStartMovePoint.X);
                var top = Math.Min(MouseMovePoint.Y, MouseStartMovePoint.Y);
                var right = Math.Max(MouseMovePoint.X, MouseStartMovePoint.X);
                var bottom = Math.Max(MouseMovePoint.Y, MouseStartMovePoint.Y);

                maskRectLeft.Width = left < 0 ? 0 : left;
                maskRectLeft.Height = ActualHeight;
                SetLeft(maskRectLeft, 0);
                SetTop(maskRectLeft, 0);

                // Here the top strip's width comes from the distance between the two X values,
                // which is the same as right minus left.
                maskRectTop.Height = top <= 0 ? 0 : top;
                maskRectTop.Width = Math.Abs(MouseStartMovePoint.X - MouseMovePoint.X);
                SetLeft(maskRectTop, left < 0 ? 0 : left);
                SetTop(maskRectTop, 0);

                // Unlike OnRender, the right strip here stops at the selection's bottom edge. The
                // bottom strip starts at the left edge and is a full canvas width wide, so
                // together they still cover everything to the right of and below the selection.
                maskRectRight.Width = ActualWidth - right;
                maskRectRight.Height = bottom;
                maskRectRight.SetValue(Canvas.TopProperty, 0.0);
                var maxX = MouseMovePoint.X > MouseStartMovePoint.X ? MouseMovePoint.X : MouseStartMovePoint.X;
                maskRectRight.SetValue(Canvas.LeftProperty, (maxX < 0 ? 0 : maxX));

                // maxY takes the smaller of the two Y values, which is the fill's top edge.
                var maxY = MouseMovePoint.Y > MouseStartMovePoint.Y ? MouseStartMovePoint.Y : MouseMovePoint.Y;
                maskRectBottom.Height = ActualHeight - Math.Max(MouseStartMovePoint.Y, MouseMovePoint.Y);
                maskRectBottom.Width = ActualWidth;
                SetBottom(maskRectBottom, 0);
                SetTop(maskRectBottom, Math.Max(MouseMovePoint.Y, MouseStartMovePoint.Y));
                SetLeft(maskRectBottom, Math.Min(MouseMovePoint.X, MouseStartMovePoint.X));

                // Only the top-left and top-middle points clamp their coordinates to zero; the
                // other handle points use the raw values.
                var pointLeftTop = new Point(left < 0 ? 0 : left, top < 0 ? 0 : top);
                var pointTop = new Point(left + (right - left) / 2, top < 0 ? 0 : top);
                var pointRightTop = new Point(right, top < 0 ? 0 : top);
                var pointRight = new Point(right, top + (bottom - top) / 2);
                var pointBottomRight = new Point(right, bottom);
                var pointBottom = new Point(left + (right - left) / 2, bottom);
                var pointBottomLeft = new Point(left, bottom);
                var pointLeft = new Point(left, top + (bottom - top) / 2);

                UpdatePC(pointControlLeftTop, pointLeftTop, PointControlPosionEnum.LeftTopCorner);
                UpdatePC(pointControlTop, pointTop, PointControlPosionEnum.TopMiddle);
                UpdatePC(pointControlRightTop, pointRightTop, PointControlPosionEnum.RightTopCorner);
                UpdatePC(pointControlRight, pointRight, PointControlPosionEnum.RightMiddle);
                UpdatePC(pointControlBottomRight, pointBottomRight, PointControlPosionEnum.RightBottomCorner);
                UpdatePC(pointControlBottom, pointBottom, PointControlPosionEnum.BottomMiddle);
                UpdatePC(pointControlBottomLeft, pointBottomLeft, PointControlPosionEnum.LeftBottomCorner);
                UpdatePC(pointControlLeft, pointLeft, PointControlPosionEnum.LeftMiddle);

                rectangleFill.Width = System.Math.Abs(MouseMovePoint.X - MouseStartMovePoint.X);
                rectangleFill.Height = System.Math.Abs(MouseMovePoint.Y - MouseStartMovePoint.Y);
                rectangleFill.SetValue(Canvas.TopProperty, maxY < 0 ? 0 : maxY);
                rectangleFill.SetValue(Canvas.LeftProperty, left < 0 ? 0 : left);
            }
            catch { }
        }
        /// <summary>
        /// Switches all four strips to the lighter brush (alpha 130) when isOn is true and to the
        /// darker one (alpha 230) otherwise. Because the strips share one brush object, they always
        /// change together.
        /// </summary>
        internal void SetLightOnOrOff(bool isOn = true)
        {
            if (isOn)
            {
                maskRectTop.Fill = maskRectBottom.Fill = maskRectRight.Fill = maskRectLeft.Fill = MaskWindowBackgroundLightOn;
            }
            else
            {
                maskRectTop.Fill = maskRectBottom.Fill = maskRectRight.Fill = maskRectLeft.Fill = MaskWindowBackgroundLightOff;
            }
        }
        /// <summary>
        /// Has no effect until all eight handles exist, so a call before the first completed draw
        /// changes nothing.
        /// </summary>
        internal void ShowOrHidePointControl(Visibility visibility = Visibility.Visible)
        {
            if (pointControlLeftTop == null || pointControlTop == null || pointControlRightTop == null
                || pointControlRight == null || pointControlBottomRight == null || pointControlBottom == null
                || pointControlBottomLeft == null || pointControlLeft == null) return;
            pointControlLeftTop.Visibility = pointControlTop.Visibility = pointControlRightTop.Visibility
                = pointControlRight.Visibility = pointControlBottomRight.Visibility = pointControlBottom.Visibility
                = pointControlBottomLeft.Visibility = pointControlLeft.Visibility = visibility;
        }
        /// <summary>
        /// Collapses the selector, so it takes no layout space, and calls its Reset.
        /// </summary>
        internal void HideColorSelector()
        {
            if (colorSelector == null) return;
            colorSelector.Visibility = Visibility.Collapsed;
            colorSelector.Reset();
        }
        /// <summary>
        /// Places the selector 20 pixels right of x. It goes just below the given area when it fits
        /// within the virtual screen's height, and above the area otherwise. With y=900,
        /// height=100, a selector 150 high and a 1080 screen, 900+100+150=1150 does not fit, so top
        /// becomes 900-150=750.
        /// </summary>
        internal void ShowColorSelector(double x, double y,double height,double width)
        {
            if (colorSelector == null) return;
            System.Drawing.Rectangle workingRectangle = System.Windows.Forms.SystemInformation.VirtualScreen;
            double pos_00 = x;
            double pos_10 = y;
            double pos0 = pos_00;
            double pos1 = pos_10 + height + colorSelector.Height < workingRectangle.Height ? pos_10 + height : pos_10 - colorSelector.Height;

            SetLeft(colorSelector, pos0 + 20);
            SetTop(colorSelector, pos1);
            colorSelector.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Cuts the given screen rectangle out of a full snapshot from the capture helper and
        /// returns it as a new 32-bit ARGB bitmap. Returns null for an empty region or when no
        /// snapshot comes back.
        /// </summary>
        private Bitmap CopyBitmapFromScreenSnapshot(System.Windows.Rect region)
        {
            if (region.IsEmpty)
                return null;
            
            // rectangleLocation selects the source area in the snapshot; rectangleSize is the same
            // size placed at the copy's origin.
            Rectangle rectangleLocation = region.ToRectangle();
            Rectangle rectangleSize = new Rectangle(0, 0, rectangleLocation.Width, rectangleLocation.Height);
            Bitmap bitmap = null;
            bitmap = SELMELIO.CaptureLib.Common.HelperMethods.GetScreenSnapshot();
            if (bitmap != null)
            {
                Bitmap copyBitmap = new Bitmap(rectangleLocation.Width, rectangleLocation.Height, PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(copyBitmap))
                {
                    // WhiteSmoke shows wherever the source area lies outside the snapshot.
                    graphics.Clear(System.Drawing.Color.WhiteSmoke);
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // using the method of defining both source and destination rectangle
                    graphics.DrawImage(bitmap, rectangleSize, rectangleLocation, GraphicsUnit.Pixel);
                }
                bitmap.Dispose();
                return copyBitmap;
            }
            return null;
        }

        /// <summary>
        /// Moves an existing handle to a new point and records its position type; a null handle is
        /// skipped.
        /// </summary>
        private void UpdatePC(PointControl pointControl, Point point, PointControlPosionEnum posionTypee)
        {
            try
            {
                if (pointControl == null) return;
                pointControl.ControlPoint = point;
                pointControl.PosionType = posionTypee;
                // Handles are 10 by 10, so the offset of 5 centres each one on its point; AddPC
                // uses the same offset.
                pointControl.SetValue(Canvas.LeftProperty, pointControl.ControlPoint.X - 5.0);
                pointControl.SetValue(Canvas.TopProperty, pointControl.ControlPoint.Y - 5.0);
            }
            catch { }
        }
        /// <summary>
        /// Handles a drag of any resize handle. It hides the image and annotations, cuts the
        /// strokes once, and reorders the corners so the start is the top-left one. It then
        /// moves the corner that belongs to the dragged handle and asks for a render, which resizes
        /// the strips, the fill and the handles. The next button-up takes a new capture.
        /// </summary>
        private void UserDragMove(object o, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Move events with the left button up are ignored, so only a real drag changes the
                // rectangle.
                if (e.LeftButton != MouseButtonState.Pressed) return;

                if (o is PointControl)
                {
                    var selectedPC = o as PointControl;
                    if (selectedPC == null) return;
                    // The old image and annotations are hidden for the resize; button-up shows
                    // them again after a new capture.
                    rectangleFill.maskRectFill.Visibility = Visibility.Collapsed;
                    isUpdate = true;
                    isNeedUpdate = true;
                    foreach (var item in rectangleFill.UserPaintObjects)
                    {
                        item.VisualObject.Visibility = Visibility.Hidden;
                    }
                    // Only the first move of a drag finds strokes to cut, because later moves see
                    // an empty collection. rectOriLocation is therefore captured once and then
                    // only shifted.
                    if (rectangleFill.Strokes.Count > 0)
                    {
                        isHasStrokes = true;
                        rectangleFill.Select(rectangleFill.Strokes);
                        var bounds = rectangleFill.GetSelectionBounds();
                        rectOriLocation = bounds.Location;
                        rectangleFill.CutSelection();
                    }

                    
                    
                    double mouseMoveX, mouseMoveY, mouseStartX, mouseStartY, pointItemX, pointItemY, vectorDiffrentX,
                        vectorDiffrentY;
                    mouseMoveX = mouseMoveY = mouseStartX = mouseStartY = vectorDiffrentX = vectorDiffrentY = pointItemX = pointItemY = 0;
                    rectangleFill.Background = new SolidColorBrush(Colors.Transparent);
                    rectangleFill.Opacity = 0;



                    // Reorders the corners so the start is the top-left and the move point the
                    // bottom-right. From start (300,200) and move (100,50), (100,50) becomes the
                    // start, so left-side and top-side handles can move the start point.
                    if (MouseMovePoint.X < MouseStartMovePoint.X || MouseMovePoint.Y < MouseStartMovePoint.Y)
                    {
                        var temPoint = MouseMovePoint;
                        MouseMovePoint = new Point(Math.Max(temPoint.X, MouseStartMovePoint.X), Math.Max(temPoint.Y, MouseStartMovePoint.Y));
                        MouseStartMovePoint = new Point(Math.Min(temPoint.X, MouseStartMovePoint.X), Math.Min(temPoint.Y, MouseStartMovePoint.Y));
                    }


                    vectorDiffrentX = mouseStartX = vectorDiffrentY = mouseStartY = 0;
                    pointItemX = pointItemY = 0;
                    // Handles on the left or top edge move MouseStartMovePoint, and with it the
                    // fill's origin, so the annotations need to be shifted. Handles on the right
                    // or bottom edge move only MouseMovePoint and leave the annotations in place.
                    switch (selectedPC.PosionType)
                    {
                        case PointControlPosionEnum.LeftTopCorner:
                            // Dragging the top-left handle from (100,50) to (90,45) gives a delta
                            // of (-10,-5). The fill moves 10 left and 5 up, and each annotation
                            // gains (10,5) inside it, so it stays where it was on screen.
                            mouseMoveX = e.GetPosition(this).X;
                            mouseMoveY = e.GetPosition(this).Y;
                            vectorDiffrentX = mouseMoveX - MouseStartMovePoint.X;
                            vectorDiffrentY = mouseMoveY - MouseStartMovePoint.Y;
                            foreach (var item in rectangleFill.UserPaintObjects)
                            {
                                if (item.VisualObject is System.Windows.Shapes.Path)
                                {
                                    var path = item.VisualObject as Path;
                                    if (path == null) return;
                                    item.MouseStartPoint = new Point(item.MouseStartPoint.X - vectorDiffrentX, item.MouseStartPoint.Y - vectorDiffrentY);
                                    item.MouseMovePoint = new Point(item.MouseMovePoint.X - vectorDiffrentX, item.MouseMovePoint.Y - vectorDiffrentY);
                                    // Arrow paths also have their stored end points shifted and
                                    // their geometry rebuilt through DrawArrow, and they are
                                    // refilled with the colour selector's current colour.
                                    path.Data = rectangleFill.DrawArrow(item.MouseStartPoint, item.MouseMovePoint, 15.0 * Math.PI / 180, 20);
                                    path.Fill = colorSelector.SelectedColor;
                                }
                                pointItemX = (double)item.VisualObject.GetValue(InkCanvas.LeftProperty);
                                pointItemY = (double)item.VisualObject.GetValue(InkCanvas.TopProperty);
                                // Annotation positions are relative to the fill, so subtracting
                                // the delta offsets the move of the fill's origin.
                                item.VisualObject.SetValue(InkCanvas.TopProperty, pointItemY - vectorDiffrentY);
                                item.VisualObject.SetValue(InkCanvas.LeftProperty, pointItemX - vectorDiffrentX);
                            }
                            // The strokes' offset and rectOriLocation get the same delta, so the
                            // pasted strokes line up with the shifted annotations.
                            rectangleFill.UpdateStrokesLocation(mouseMoveX - MouseStartMovePoint.X, mouseMoveY - MouseStartMovePoint.Y);
                            rectOriLocation = new Point(rectOriLocation.X - (mouseMoveX - MouseStartMovePoint.X), rectOriLocation.Y - (mouseMoveY - MouseStartMovePoint.Y));
                            // The dragged corner becomes the new start point, so the next move
                            // event measures its delta from here.
                            MouseStartMovePoint = new Point(mouseMoveX, mouseMoveY);
                            break;
                        case PointControlPosionEnum.TopMiddle:
                            mouseMoveY = e.GetPosition(this).Y;
                            vectorDiffrentY = mouseMoveY - MouseStartMovePoint.Y;
                            foreach (var item in rectangleFill.UserPaintObjects)
                            {
                                if (item.VisualObject is System.Windows.Shapes.Path)
                                {
                                    var path = item.VisualObject as Path;
                                    if (path == null) return;
                                    item.MouseStartPoint = new Point(item.MouseStartPoint.X, item.MouseStartPoint.Y - vectorDiffrentY);
                                    item.MouseMovePoint = new Point(item.MouseMovePoint.X, item.MouseMovePoint.Y - vectorDiffrentY);
                                    path.Data = rectangleFill.DrawArrow(item.MouseStartPoint, item.MouseMovePoint, 15.0 * Math.PI / 180, 20);
                                    path.Fill = colorSelector.SelectedColor;
                                }
                                pointItemY = (double)item.VisualObject.GetValue(InkCanvas.TopProperty);
                                item.VisualObject.SetValue(InkCanvas.TopProperty, pointItemY - vectorDiffrentY);
                            }
                            rectangleFill.UpdateStrokesLocation(0, mouseMoveY - MouseStartMovePoint.Y);
                            rectOriLocation = new Point(rectOriLocation.X, rectOriLocation.Y - (mouseMoveY - MouseStartMovePoint.Y));
                            MouseStartMovePoint = new Point(MouseStartMovePoint.X, mouseMoveY);
                            break;
                        // The top follows the pointer through the start point and the right edge
                        // through the move point, so only vertical shifts reach the annotations.
                        case PointControlPosionEnum.RightTopCorner:
                            mouseMoveX = e.GetPosition(this).X;
                            mouseMoveY = e.GetPosition(this).Y;
                            vectorDiffrentY = mouseMoveY - MouseStartMovePoint.Y;
                            foreach (var item in rectangleFill.UserPaintObjects)
                            {
                                if (item.VisualObject is System.Windows.Shapes.Path)
                                {
                                    var path = item.VisualObject as Path;
                                    if (path == null) return;
                                    item.MouseStartPoint = new Point(item.MouseStartPoint.X, item.MouseStartPoint.Y - vectorDiffrentY);
                                    item.MouseMovePoint = new Point(item.MouseMovePoint.X, item.MouseMovePoint.Y - vectorDiffrentY);
                                    path.Data = rectangleFill.DrawArrow(item.MouseStartPoint, item.MouseMovePoint, 15.0 * Math.PI / 180, 20);
                                    path.Fill = colorSelector.SelectedColor;
                                }
                                pointItemY = (double)item.VisualObject.GetValue(InkCanvas.TopProperty);
                                item.VisualObject.SetValue(InkCanvas.TopProperty, pointItemY - vectorDiffrentY);
                            }
                            rectangleFill.UpdateStrokesLocation(0, mouseMoveY - MouseStartMovePoint.Y);
                            rectOriLocation = new Point(rectOriLocation.X, rectOriLocation.Y - (mouseMoveY - MouseStartMovePoint.Y));
                            MouseStartMovePoint = new Point(MouseStartMovePoint.X, mouseMoveY);
                            MouseMovePoint = new Point(mouseMoveX, MouseMovePoint.Y);
                            break;
                        // Right and bottom handles change only the move point, which leaves the
                        // fill's origin and the annotations untouched.
                        case PointControlPosionEnum.RightMiddle:
                            mouseMoveX = e.GetPosition(this).X;
                            MouseMovePoint = new Point(mouseMoveX, MouseMovePoint.Y);
                            break;
                        case PointControlPosionEnum.RightBottomCorner:
                            mouseMoveX = e.GetPosition(this).X;
                            mouseMoveY = e.GetPosition(this).Y;
                            MouseMovePoint = new Point(mouseMoveX, mouseMoveY);
                            break;
                        case PointControlPosionEnum.BottomMiddle:
                            mouseMoveY = e.GetPosition(this).Y;
                            MouseMovePoint = new Point(MouseMovePoint.X, mouseMoveY);
                            break;
                        // The left edge follows the pointer through the start point's X and the
                        // bottom through the move point's Y, so only horizontal shifts reach the
                        // annotations.
                        case PointControlPosionEnum.LeftBottomCorner:
                            mouseMoveX = e.GetPosition(this).X;
                            mouseMoveY = e.GetPosition(this).Y;
                            vectorDiffrentX = mouseMoveX - MouseStartMovePoint.X;
                             foreach (var item in rectangleFill.UserPaintObjects)
                            {
                                if (item.VisualObject is System.Windows.Shapes.Path)
                                {
                                    var path = item.VisualObject as Path;
                                    if (path == null) return;
                                    item.MouseStartPoint = new Point(item.MouseStartPoint.X - vectorDiffrentX, item.MouseStartPoint.Y);
                                    item.MouseMovePoint = new Point(item.MouseMovePoint.X - vectorDiffrentX, item.MouseMovePoint.Y);
                                    path.Data = rectangleFill.DrawArrow(item.MouseStartPoint, item.MouseMovePoint, 15.0 * Math.PI / 180, 20);
                                    path.Fill = colorSelector.SelectedColor;
                                }
                                pointItemX = (double)item.VisualObject.GetValue(InkCanvas.LeftProperty);
                                item.VisualObject.SetValue(InkCanvas.LeftProperty, pointItemX - vectorDiffrentX);
                            }
                            rectangleFill.UpdateStrokesLocation(mouseMoveX - MouseStartMovePoint.X, 0);
                            rectOriLocation = new Point(rectOriLocation.X - (mouseMoveX - MouseStartMovePoint.X), rectOriLocation.Y);
                            MouseStartMovePoint = new Point(mouseMoveX, MouseStartMovePoint.Y);
                            MouseMovePoint = new Point(MouseMovePoint.X, mouseMoveY);
                            break;
                        case PointControlPosionEnum.LeftMiddle:
                            mouseMoveX = e.GetPosition(this).X;
                            vectorDiffrentX = mouseMoveX - MouseStartMovePoint.X;
                            foreach (var item in rectangleFill.UserPaintObjects)
                            {
                                if (item.VisualObject is System.Windows.Shapes.Path)
                                {
                                    var path = item.VisualObject as Path;
                                    if (path == null) return;
                                    item.MouseStartPoint = new Point(item.MouseStartPoint.X - vectorDiffrentX, item.MouseStartPoint.Y);
                                    item.MouseMovePoint = new Point(item.MouseMovePoint.X - vectorDiffrentX, item.MouseMovePoint.Y);
                                    path.Data = rectangleFill.DrawArrow(item.MouseStartPoint, item.MouseMovePoint, 15.0 * Math.PI / 180, 20);
                                    path.Fill = colorSelector.SelectedColor;
                                }
                                pointItemX = (double)item.VisualObject.GetValue(InkCanvas.LeftProperty);
                                item.VisualObject.SetValue(InkCanvas.LeftProperty, pointItemX - vectorDiffrentX);
                            }
                            rectangleFill.UpdateStrokesLocation(mouseMoveX - MouseStartMovePoint.X, 0);
                            rectOriLocation = new Point(rectOriLocation.X - (mouseMoveX - MouseStartMovePoint.X), rectOriLocation.Y);
                            MouseStartMovePoint = new Point(mouseMoveX, MouseStartMovePoint.Y);
                            break;
                    }
                    // With isUpdate set, the render that follows repositions the handles and the
                    // fill and resizes the strips around the new rectangle.
                    this.InvalidateVisual();
                }
            }
            catch { }
        }
        /// <summary>
        /// Creates one 10 by 10 handle centred on the point and adds it to the canvas. It then
        /// stores the handle in the field that matches its position, so later updates can move it.
        /// </summary>
        private void AddPC(Point point, PointControlPosionEnum posionTypee)
        {
            var pointControl = new PointControl();
            // Each handle gets its own behavior instance, because an Interactivity behavior can be
            // attached to only one element.
            var PointControlDragBehavior = new ControlDragBehavior();
            Interaction.GetBehaviors(pointControl).Add(PointControlDragBehavior);
            pointControl.Height = 10;
            pointControl.Width = 10;
            pointControl.ControlPoint = point;
            pointControl.PosionType = posionTypee;
            pointControl.SetValue(Canvas.LeftProperty, pointControl.ControlPoint.X - 5.0);
            pointControl.SetValue(Canvas.TopProperty, pointControl.ControlPoint.Y - 5.0);
            this.Children.Add(pointControl);

            switch (posionTypee)
            {
                case PointControlPosionEnum.LeftTopCorner:
                    pointControlLeftTop = pointControl;
                    break;
                case PointControlPosionEnum.TopMiddle:
                    pointControlTop = pointControl;
                    break;
                case PointControlPosionEnum.RightTopCorner:
                    pointControlRightTop = pointControl;
                    break;
                case PointControlPosionEnum.RightMiddle:
                    pointControlRight = pointControl;
                    break;
                case PointControlPosionEnum.RightBottomCorner:
                    pointControlBottomRight = pointControl;
                    break;
                case PointControlPosionEnum.BottomMiddle:
                    pointControlBottom = pointControl;
                    break;
                case PointControlPosionEnum.LeftBottomCorner:
                    pointControlBottomLeft = pointControl;
                    break;
                case PointControlPosionEnum.LeftMiddle:
                    pointControlLeft = pointControl;
                    break;
                // A position outside the eight known values still adds the handle, but no field
                // keeps a reference to it.
                default:
                    break;
            }
        }
        /// <summary>
        /// Guards Dispose(bool) so the release steps run at most once.
        /// </summary>
        bool _disposed = false;
        /// <summary>
        /// Disposes the managed parts and suppresses the finalizer; any exception is written to the
        /// console instead of being thrown to the caller.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            catch (Exception ec)
            {
                Console.WriteLine("error:" + ec.Message);

            }

        }
        /// <summary>
        /// The finalizer passes false, so it only marks the instance as disposed and does not touch
        /// the bitmap, the fill or the children.
        /// </summary>
        ~UserDrawCanvas()
        {
            Dispose(false);
        }
        /// <summary>
        /// With true, releases the capture and the fill and clears every child: strips, handles,
        /// selector and fill. The flag is set even when that step throws, so a second call does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposeManageResourse)
        {
            if (!_disposed)
            {
                if (disposeManageResourse)
                {
                    try
                    {
                        bitmap?.Dispose();
                        bitmap = null;
                        rectangleFill?.Dispose();
                        Children.Clear();
                        PointControl.WhenPointControlMovedHandler -= UserDragMove;
                    }
                    catch (Exception ec)
                    {
                        Console.WriteLine("error:" + ec.Message);
                    }
                }
                _disposed = true;
            }
        }
    }
}
