/*
 * Image annotation surface that loads one image file into an ink canvas sized to the primary
 * screen and fits the image to it. It keeps the ink strokes lined up with the image while the
 * image is zoomed, dragged or rotated. Each geometric change moves the image through its
 * TranslateTransform or RotateTransform and applies a matching Matrix to the strokes, and Scale
 * and Move also append that matrix to ScaleMatrx so that ResetScale can undo them before
 * refitting. Update takes pen settings from a BoardSet and multiplies them by ScaleValue, so line
 * width follows the zoom. Stroke history is kept as cloned snapshots in UndoRedoItems, with
 * CurIndex pointing at the one on screen, and CurImage and the transforms that Move, Rotate and
 * ResetState use are created in UserControl_Loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NLog;
using Prism.Ioc;
using WELDEDEX.TeacherBoard.CommonUI.Models;
using WELDEDEX.TeacherBoard.CommonUI.UI;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace WELDEDEX.TeacherBoard.CommonUI.Views;

/// <summary>
///     ImageEditView.xaml 的交互逻辑
/// </summary>
public partial class ImageEditView : System.Windows.Controls.UserControl
{
    #region members
    /// <summary>
    /// Raised on each drag step with the cumulative MoveSize, so listeners can mirror the pan.
    /// </summary>
    public event Action<MoveImageArgs> MoveImageChanged;
    /// <summary>
    /// Raised on every mouse-up, whether or not a drag happened, with the final MoveSize.
    /// </summary>
    public event Action<MoveImageArgs> MoveEndEvent;
    /// <summary>
    /// Backing field for ScaleValue; it starts at 1 so that the setter's division by it is defined
    /// from the start.
    /// </summary>
    private double scaleValue = 1;
    public double ScalePoint = 1;
    private NLog.ILogger _logger;
    private BoardSet boardSet;
    private IContainerExtension _container;
    /// <summary>
    /// Cloned stroke snapshots, oldest first, holding at most MaxUndoRedoCount entries; CurIndex is
    /// the snapshot on screen and is -1 when none is shown.
    /// </summary>
    public List<StrokeCollection> UndoRedoItems = new List<StrokeCollection>();
    public int CurIndex = -1;
    public const int MaxUndoRedoCount = 100;
    private bool isDrag;
    private bool isMouseDown;
    public bool IsScale;
    public StrokeCollection OriStrokes = new StrokeCollection();
    /// <summary>
    /// Product of every stroke matrix applied by Scale and Move since the last ResetScale;
    /// ResetScale inverts it to bring the strokes back before refitting.
    /// </summary>
    public Matrix ScaleMatrx;
    /// <summary>
    /// Image offset on screen; it is the first child of the image's TransformGroup, so it is
    /// applied before the rotation.
    /// </summary>
    public TranslateTransform transTransform;
    public Point picMoveSize;
    public RotateTransform rotateTransform;
    #endregion

    #region properties

    public bool IsChanged { get; set; }

    public string FileName { get; set; }

    public Image FileImage { get; set; }

    public Point StartPosition { get; set; }

    public Point LastPosition { get; set; }

    public bool IsErase { get; set; }

    public Image CurImage { get; set; }

    public Point CenterPoint { get; set; }

    public Size ScreenSize { get; set; }

    /// <summary>
    /// Image size at zoom 1; Scale multiplies it by the zoom factor, and ResetScale replaces it
    /// with the refitted size.
    /// </summary>
    public Size OrgImageSize { get; set; }

    /// <summary>
    /// Total stroke offset from Move; Scale rescales it along with the zoom, and UpdateImage resets
    /// it to zero.
    /// </summary>
    public Point MoveSize { get; set; }

    public Point ScaleMoveSize { get; set; }

    public Point LastMoveSize { get; set; }

    public double ScaleValue
    {
        get => scaleValue;
        // Pen size stays proportional to the zoom: the current width is divided by the old scale
        // and multiplied by the new one, so a width of 15 at scale 1.5 becomes 20 at scale 2.
        set
        {
            //恢复之前的笔大小
            var d = inkCanvas.DefaultDrawingAttributes.Width / scaleValue;
            scaleValue = value;
            inkCanvas.DefaultDrawingAttributes.Width = d * value;
            inkCanvas.DefaultDrawingAttributes.Height = d * value;
        }
    }

    #endregion

    #region ctor

    public ImageEditView(NLog.ILogger logger, IContainerExtension container)
    {
        InitializeComponent();

        _logger = logger;
        ScaleMatrx.SetIdentity();

        // Default pen is a smoothed white 10×10 ellipse in ink mode; Update later replaces the
        // size, colour and mode.
        inkCanvas.DefaultDrawingAttributes.FitToCurve = true;
        inkCanvas.DefaultDrawingAttributes.StylusTip = StylusTip.Ellipse;
        inkCanvas.DefaultDrawingAttributes.Width = 10;
        inkCanvas.DefaultDrawingAttributes.Height = 10;
        inkCanvas.DefaultDrawingAttributes.Color = Colors.White;
        inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
        _container = container;
    }

    #endregion

    public DrawingAttributes DrawingAttribute => inkCanvas.DefaultDrawingAttributes;

    public MyInkCanvas Ink => inkCanvas;

    /// <summary>
    /// Adds the lengths of the segments p1–p2 and p2–p3 and divides the sum by 20, so (0,0), (3,4),
    /// (6,8) gives (5+5)/20 = 0.5.
    /// </summary>
    public double GetPointSpeed(Point point1, Point point2, Point point3)
    {
        return (Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2)) +
                Math.Sqrt(Math.Pow(point3.X - point2.X, 2) + Math.Pow(point3.Y - point2.Y, 2))) / 20;
    }

    /// <summary>
    /// Each finished stroke marks the image as changed and pushes a snapshot, so every stroke is
    /// one undo step.
    /// </summary>
    private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
    {
        _logger.Debug($"add {e.Stroke.StylusPoints.Count}");
        IsChanged = true;
        SaveSnapshot();
    }

    /// <summary>
    /// Null input is ignored and the earlier settings stay. Pen size is the BoardSet size times the
    /// current ScaleValue, so at zoom 2 a pen width of 5 draws 10 units wide.
    /// </summary>
    public void Update(BoardSet data)
    {
        if (data == null)
        {
            return;
        }

        boardSet = data;
        inkCanvas.DefaultDrawingAttributes.Width = data.PenWidth * ScaleValue;
        inkCanvas.DefaultDrawingAttributes.Height = data.PenHeight * ScaleValue;
        try
        {
            // A colour string the converter cannot parse throws; the catch falls back to black and
            // logs the error.
            var color = (Color) ColorConverter.ConvertFromString(data.Color);
            inkCanvas.DefaultDrawingAttributes.Color = color;
        }
        catch (Exception exception)
        {
            inkCanvas.DefaultDrawingAttributes.Color = Colors.Black;
            _logger.Error(exception, "设置画笔出错");
        }

        var isCur = false;
        inkCanvas.EditingMode = data.InkModel;

        // With isCur false, point-erase mode leaves the canvas with no editing mode, and the
        // cursor ellipse below is hidden.
        if (!isCur && data.InkModel == InkCanvasEditingMode.EraseByPoint)
        {
            inkCanvas.EditingMode = InkCanvasEditingMode.None;
        }

        if (data.InkModel == InkCanvasEditingMode.Select || data.InkModel == InkCanvasEditingMode.None)
        {
            inkCanvas.Background.Opacity = 0;
        }
        else
        {
            inkCanvas.Background.Opacity = 0.01;
        }

        if (isCur && boardSet.InkModel == InkCanvasEditingMode.EraseByPoint)
        {
            ellipseCursor.Width = boardSet.EraserWidth;
            ellipseCursor.Height = boardSet.EraserWidth;
            resourceAudioTranslate.X = (ActualWidth - ellipseCursor.Width) / 2;
            resourceAudioTranslate.Y = (ActualHeight - ellipseCursor.Height) / 2;
            ellipseCursor.Visibility = Visibility.Visible;
        }
        else
        {
            ellipseCursor.Visibility = Visibility.Hidden;
        }

        if (isCur && data.EraserWidth != inkCanvas.EraserShape.Width)
        {
            inkCanvas.EraserShape = new EllipseStylusShape(data.EraserWidth, data.EraserWidth);
        }
    }

    /// <summary>
    /// Refits the image to the screen, which also drops any zoom and drag because ScaleValue
    /// returns to 1 and MoveSize to zero; does nothing before an image is loaded.
    /// </summary>
    public void ResetState()
    {
        if (CurImage == null)
        {
            return;
        }

        UpdateImage();
        UpdateLayout();
    }

    public void Rotate()
    {
        if (CurImage == null)
        {
            return;
        }

        // The angle steps 0, 90, 180, 270 and then back to 0, while the strokes always turn a
        // further 90 degrees about CenterPoint, so four calls bring both back to their start.
        if (rotateTransform.Angle + 90 > 270)
        {
            rotateTransform.Angle = 0;
        }
        else
        {
            rotateTransform.Angle = rotateTransform.Angle + 90;
        }

        // The refit runs first with the new angle, so it uses the swapped width and height and
        // rescales the strokes before they are rotated here.
        UpdateImage();
        Matrix m;
        m = new Matrix();
        m.RotateAt(90, CenterPoint.X, CenterPoint.Y);
        inkCanvas.Strokes.Transform(m, false);
        IsChanged = true;
    }

    /// <summary>
    /// Fits the image, possibly rotated, to the screen by comparing aspect ratios: if the screen is
    /// wider, the height fills the screen, otherwise the width does. ih is the displayed height and
    /// iw the displayed width/height ratio, and both are swapped at 90 and 270 degrees.
    /// </summary>
    private void UpdateImage()
    {
        var sw = ScreenSize.Width / ScreenSize.Height;
        var ih = CurImage.Height;
        var iw = CurImage.Width / CurImage.Height;
        if (IsChangedWH())
        {
            iw = CurImage.Height / CurImage.Width;
            ih = CurImage.Width;
        }

        double scale = 0;
        if (sw > iw)
        {
            scale = ScreenSize.Height;
        }
        else
        {
            scale = ScreenSize.Width / iw;
        }

        // With a 1920×1080 screen and a 1920×1080 image turned to 90 degrees, iw is 0.5625 and ih
        // is 1920, so the target is 1080 and v = round(1080/1920 − 1, 2) = −0.44, which shrinks
        // the image to 56%.
        var v = scale / ih - 1;
        v = Math.Round(v, 2);
        ResetScale(v);

        ScaleValue = 1;
        MoveSize = new Point(0, 0);
    }

    /// <summary>
    /// Resizes the image by the factor (1 + value), centres it and makes that size the new zoom-1
    /// base. The strokes first get the inverse of ScaleMatrx, undoing every zoom and drag since the
    /// last reset, and are then scaled about CenterPoint by the new width divided by the previous
    /// OrgImageSize width.
    /// </summary>
    private void ResetScale(double value)
    {
        var oldSize = OrgImageSize;
        CurImage.Width = CurImage.Width + CurImage.Width * value;
        CurImage.Height = CurImage.Height + CurImage.Height * value;
        OrgImageSize = new Size(CurImage.Width, CurImage.Height);
        transTransform.X = (ScreenSize.Width - CurImage.Width) / 2;
        transTransform.Y = (ScreenSize.Height - CurImage.Height) / 2;
        ScaleMatrx.Invert();
        inkCanvas.Strokes.Transform(ScaleMatrx, true);
        ScaleMatrx.SetIdentity();
        var scale = (OrgImageSize.Width - oldSize.Width) / oldSize.Width +
                    1;
        Matrix m;
        m = new Matrix();
        m.ScaleAt(scale, scale, CenterPoint.X, CenterPoint.Y);
        inkCanvas.Strokes.Transform(m, true);
        IsChanged = true;
    }

    /// <summary>
    /// Sets the image to OrgImageSize times value and rescales around CenterPoint, so the point at
    /// the screen centre stays fixed; a value of zero or less, or a missing image, is ignored.
    /// </summary>
    private void Scale(double value)
    {
        if (value <= 0 || CurImage == null)
        {
            return;
        }

        var oldw = CurImage.Width;
        CurImage.Width = OrgImageSize.Width * value;
        CurImage.Height = OrgImageSize.Height * value;

        var scale = 1 + (CurImage.Width - oldw) / oldw;

        // The offset's distance from the centre is multiplied by the step factor: with the centre
        // at 960, offset 0 and factor 2, the new offset is 960 − 960×2 = −960.
        transTransform.X = CenterPoint.X -
                           (CenterPoint.X - transTransform.X) * scale;
        transTransform.Y = CenterPoint.Y -
                           (CenterPoint.Y - transTransform.Y) * scale;
        Matrix m;
        m = new Matrix();
        m.ScaleAt(scale, scale, CenterPoint.X, CenterPoint.Y);
        inkCanvas.Strokes.Transform(m, true);
        // Recorded so that ResetScale can undo this step.
        ScaleMatrx.Append(m);
        IsChanged = true;
        // MoveSize is scaled too, so it stays the strokes' offset measured in the zoomed space.
        MoveSize = new Point(MoveSize.X * scale, MoveSize.Y * scale);
        _logger.Debug($"Scale {MoveSize.X},{MoveSize.Y}");
    }

    /// <summary>
    /// Only factors from 1 to 2 inclusive are applied; setting ScaleValue afterwards rescales the
    /// pen through its setter.
    /// </summary>
    public void Zoom(double value)
    {
        if (value < 1 || value > 2)
        {
            return;
        }

        Scale(value);
        ScaleValue = value;
    }

    /// <summary>
    /// Moves by the difference between the target and the current MoveSize, so the total offset
    /// ends at (cx, cy); a target of (50, 0) from (20, 0) moves by 30.
    /// </summary>
    public void SetPosition(double cx, double cy)
    {
        var x = cx - MoveSize.X;
        var y = cy - MoveSize.Y;
        Move(x, y);
    }

    /// <summary>
    /// Pans strokes and image by (x, y) on screen. Because the image translation comes before the
    /// rotation in its TransformGroup, the delta is turned back by the current angle: at 90 degrees
    /// (x, y) becomes (y, −x), which the rotation maps back to (x, y). The strokes are not under
    /// that rotation, so they take (x, y) unchanged.
    /// </summary>
    public void Move(double x, double y)
    {
        var ac = rotateTransform.Angle / 90;
        var xx = x;
        var yy = y;
        if (ac == 1)
        {
            var xxx = xx;
            xx = yy;
            yy = -xxx;
        }
        else if (ac == 2)
        {
            xx = -xx;
            yy = -yy;
        }
        else if (ac == 3)
        {
            var xxx = xx;
            xx = -yy;
            yy = xxx;
        }

        Matrix m;
        m = new Matrix();
        m.Translate(x, y);
        inkCanvas.Strokes.Transform(m, false);
        MoveSize = new Point(MoveSize.X + x, MoveSize.Y + y);
        // Recorded so that ResetScale can undo the pan.
        ScaleMatrx.Append(m);
        _logger.Debug($"move size {MoveSize.X},{MoveSize.Y}");
        transTransform.X += xx;
        transTransform.Y += yy;
        IsChanged = true;
    }

    /// <summary>
    /// True at 90 and 270 degrees, where the image's displayed width and height are swapped.
    /// </summary>
    private bool IsChangedWH()
    {
        var angle = rotateTransform.Angle / 90;
        if (angle == 1 || angle == 3)
        {
            return true;
        }

        return false;
    }

    public double GetScale()
    {
        return ScaleValue;
    }

    public void AddImage(string fileName)
    {
    }

    /// <summary>
    /// The empty canvas is stored as a snapshot, so Undo can bring the cleared strokes back.
    /// </summary>
    public void Clear()
    {
        inkCanvas.Strokes.Clear();
        SaveSnapshot();
    }

    #region undo redo

    /// <summary>
    /// Steps CurIndex back and shows that snapshot. Going below 0 shows an empty canvas, unless the
    /// history holds MaxUndoRedoCount entries, in which case entry 0 is shown instead.
    /// </summary>
    public void Undo()
    {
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
                if (UndoRedoItems.Count >= MaxUndoRedoCount)
                {
                    inkCanvas.Strokes.Add(UndoRedoItems[0]);
                }
            }
        }
    }

    /// <summary>
    /// Steps forward while a later snapshot exists. With a full history, coming from −1 goes
    /// straight to entry 1, because Undo already showed entry 0 at −1.
    /// </summary>
    public void Redo()
    {
        if (CurIndex < UndoRedoItems.Count - 1)
        {
            inkCanvas.Strokes.Clear();
            CurIndex++;
            if (UndoRedoItems.Count >= MaxUndoRedoCount && CurIndex == 0)
            {
                //移除了第一条，队列里比实际的索引大了1
                inkCanvas.Strokes.Add(UndoRedoItems[1]);
                CurIndex = 1;
            }
            else
            {
                inkCanvas.Strokes.Add(UndoRedoItems[CurIndex]);
            }
        }
    }

    /// <summary>
    /// Drops any redo entries after CurIndex and removes the oldest entry once 100 are stored. It
    /// then appends a clone of the current strokes and points CurIndex at it; the clone keeps later
    /// edits out of the stored snapshot.
    /// </summary>
    public void SaveSnapshot()
    {
        if (CurIndex + 1 < UndoRedoItems.Count)
        {
            UndoRedoItems.RemoveRange(CurIndex + 1, UndoRedoItems.Count - CurIndex - 1);
        }

        if (UndoRedoItems.Count >= MaxUndoRedoCount)
        {
            UndoRedoItems.RemoveAt(0);
        }

        UndoRedoItems.Add(inkCanvas.Strokes.Clone());
        CurIndex = UndoRedoItems.Count - 1;
    }
    #endregion

    /// <summary>
    /// Capturing the mouse keeps move and up events coming when the pointer leaves the control;
    /// drag distance is measured from StartPosition.
    /// </summary>
    private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        Mouse.Capture(sender as IInputElement);
        isMouseDown = true;
        StartPosition = Mouse.GetPosition(this);
        LastPosition = StartPosition;
    }

    private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        Mouse.Capture(null);
        isMouseDown = false;
        isDrag = false;
        // IsErase is cleared and a snapshot taken once per mouse-up, so a whole erase gesture is
        // one undo step.
        if (IsErase)
        {
            IsErase = false;
            SaveSnapshot();
        }

        if (MoveEndEvent != null)
        {
            MoveEndEvent(new MoveImageArgs { sender = this, X = MoveSize.X, Y = MoveSize.Y });
        }
    }

    /// <summary>
    /// Drags the image only in None editing mode. A press becomes a drag after it moves more than
    /// 20 units from StartPosition, and each later move pans by the delta since LastPosition.
    /// LastPosition is still StartPosition at the first pan, so that pan also covers the distance
    /// crossed before the threshold.
    /// </summary>
    private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (boardSet != null && boardSet.InkModel == InkCanvasEditingMode.None)
        {
            if (isMouseDown)
            {
                var currentPosition = Mouse.GetPosition(this);
                if (!isDrag)
                {
                    if ((currentPosition - StartPosition).Length > 20)
                    {
                        isDrag = true;
                    }
                }
                else
                {
                    var x = currentPosition.X - LastPosition.X;
                    var y = currentPosition.Y - LastPosition.Y;
                    Move(x, y);
                    LastPosition = currentPosition;
                    if (MoveImageChanged != null)
                    {
                        MoveImageChanged(new MoveImageArgs {sender = this, X = MoveSize.X, Y = MoveSize.Y });
                    }
                }
            }
        }

        // Left unhandled so that the ink canvas still receives the event.
        e.Handled = false;
    }
    /// <summary>
    /// Sizes the control to the primary screen in device-independent units (pixel bounds divided by
    /// the scaling) and loads FileName only while FileImage is null. For a 1920×1080 screen and a
    /// 4000×3000 image, the ratios are 1.78 &gt; 1.33, so the image is 1080 high and 1440 wide,
    /// centred at offset (240, 0).
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        var bound = WpfScreenHelper.Screen.PrimaryScreen.Bounds;
        var dpi = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
        ScreenSize = new Size(bound.Width / dpi, bound.Height / dpi);
        var screenWidth = (int) ScreenSize.Width;
        var screenHeight = (int) ScreenSize.Height;
        var maxwidth = screenWidth;
        var maxheight = screenHeight;
        Width = screenWidth;
        Height = screenHeight;
        CenterPoint = new Point(screenWidth / 2, screenHeight / 2);
        if (FileImage == null)
        {
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                try
                {
                    FileImage = new Image();
                    var bit = new BitmapImage();
                    FileImage.Source = bit;
                    bit.BeginInit();
                    bit.UriSource = new Uri(FileName, UriKind.RelativeOrAbsolute);
                    if (File.Exists(FileName))
                    {
                        // OnLoad decodes the image at EndInit so the file is not kept open; other
                        // URIs use the default caching.
                        bit.CacheOption = BitmapCacheOption.OnLoad;
                    }
                    bit.EndInit();

                    var sw = maxwidth / (double)maxheight;
                    var iw = bit.PixelWidth / (double)bit.PixelHeight;
                    if (sw > iw)
                    {
                        FileImage.Height = maxheight;
                        FileImage.Width = maxheight * iw;
                    }
                    else
                    {
                        FileImage.Width = maxwidth;
                        FileImage.Height = maxwidth / iw;
                    }
                    CurImage = FileImage;
                    OrgImageSize = new Size(CurImage.Width, CurImage.Height);
                    MoveSize = new Point(0, 0);
                    ScaleValue = 1;
                    inkCanvas.Children.Add(FileImage);
                    // The order is translate, then a 1:1 scale, then rotate about the screen
                    // centre; Move turns its deltas back because of this order.
                    var tg = new TransformGroup();
                    CurImage.RenderTransform = tg;
                    transTransform =
                        new TranslateTransform((ScreenSize.Width - CurImage.Width) / 2,
                            (ScreenSize.Height - CurImage.Height) / 2);
                    tg.Children.Add(transTransform);
                    tg.Children.Add(new ScaleTransform(1, 1, ScreenSize.Width / 2, ScreenSize.Height / 2));
                    rotateTransform = new RotateTransform(0, ScreenSize.Width / 2, ScreenSize.Height / 2);
                    tg.Children.Add(rotateTransform);
                }
                catch (Exception exception)
                {
                    // On failure CurImage is null and default transforms take the place of the
                    // ones above, so Rotate and ResetState return early.
                    _logger.Error(exception, "加载图片出错");
                    FileImage = null;
                    CurImage = null;
                    transTransform = new TranslateTransform();
                    rotateTransform = new RotateTransform();
                }
            }
        }
    }

    private void inkCanvas_StrokeErased(object sender,RoutedEventArgs e)
    {
    }

    private void inkCanvas_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e)
    {
    }
}
