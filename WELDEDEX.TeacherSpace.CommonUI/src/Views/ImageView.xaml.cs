/*
 * Image viewer that lets the user drag, zoom, rotate and reset an image with the mouse and
 * buttons, plus free touch manipulation. Mouse actions edit a TransformGroup resource named
 * transGroup found from outGrid, whose children are read as scale (index 0), translate (1) and
 * rotate (2). A TransformGroup applies its children in order, so the translate acts before the
 * rotation. scaleValue and rotateAngle mirror the scale and the accumulated rotation, and they
 * decide how drag steps are clamped in the four per-rotation helpers. Sizes captured on load drive
 * both the initial stretch mode and the drag limits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// ImageView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageView : UserControl
    {
        #region 对象变量定义
        private bool IsImgStretch; //图片是否实现了自适应窗体界面大小
        private double picWidth;   //记录下当前图片控件实际宽度
        private double picHeight;  //记录下当前图片控件实际高度
        private double winWidth;   //记录下构件容器界面实际宽度
        private double winHeight;  //记录下构件容器界面实际高度
        private bool mouseDown;    //反映鼠标按钮的状态
        private Point mouseXY;     //记录下鼠标当前的位置
        /// <summary>
        /// Kept equal to the scale transform's ScaleX by every zoom and reset; the drag helpers
        /// multiply or divide by it to turn image coordinates into view distances.
        /// </summary>
        private double scaleValue = 1;       //记录下当前图像的缩放比例
        /// <summary>
        /// Grows by 90 per rotate click without wrapping (450 after five clicks); MouseMove reduces
        /// it modulo 360.
        /// </summary>
        private double rotateAngle;          //记录下当前图像的选择角度
        private string picUrl = String.Empty;  //图片的路径
        #endregion

        #region 构造函数及版本兼容
        public ImageView()
        {
            InitializeComponent();
            IsImgStretch = false;
        }
        #endregion

        #region 响应交互事件
        private void ImageView_Loaded(object sender, RoutedEventArgs e)
        {
            // winWidth and winHeight are assigned only here, so the drag limits keep using the
            // size the view had at load. IsImgStretch records the stretch choice so the reset
            // button can restore it.
            picHeight = imageControl.ActualHeight;
            picWidth = imageControl.ActualWidth;
            winWidth = this.ActualWidth;
            winHeight = this.ActualHeight;
            if (picWidth > winWidth || picHeight > winHeight)
            {
                IsImgStretch = true;
                imageControl.Stretch = Stretch.Uniform;//如果原始图片大于当前界面窗体容器,则设置成自适应大小
            }
        }

        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // sender must be a Border; the hover brush is rebuilt from its hex string on every
            // enter.
            Border bd = sender as Border;
            bd.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#DC143C"));
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            // Restores the resting brush when the pointer leaves.
            bd.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#393A3C"));
        }

        /// <summary>
        /// 有用户在图片上的事件：mouse left button down - 鼠标左键按下 
        /// 用途：用于控制拖动过程的鼠标状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PicControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContentControl picControl = sender as ContentControl;
            if (picControl == null)
                return;
            // Capture keeps move and button-up events coming to this control while the pointer is
            // outside it, so releasing the button off the image still ends the drag.
            picControl.CaptureMouse();
            mouseDown = true;
            // Start point in picControl coordinates; each MouseMove step is the difference from
            // this point.
            mouseXY = e.GetPosition(picControl);
        }

        /// <summary>
        /// 有用户在图片上的事件：mouse left button down - 鼠标左键弹起
        /// 用途：用于控制拖动过程的鼠标状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PicControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContentControl picControl = sender as ContentControl;
            if (picControl == null)
                return;
            // Releasing capture and clearing mouseDown ends the drag, so MouseMove ignores later
            // moves.
            picControl.ReleaseMouseCapture();
            mouseDown = false;
        }

        /// <summary>
        /// 有用户在图片上的事件：mouse move - 鼠标移动
        /// 1.需要测试图片的旋转角度情况，来板断在移动过程种图片上下左右的界限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PicControl_MouseMove(object sender, MouseEventArgs e)
        {
            ContentControl picControl = sender as ContentControl;
            if (picControl == null)
                return;
            if (mouseDown)
            {
                // mouseDown alone is not relied on; a step is applied only while the left button
                // is still pressed.
                if (e.LeftButton != MouseButtonState.Pressed)
                    return;
                this.Cursor = Cursors.SizeAll;
                TransformGroup transGroup = outGrid.FindResource("transGroup") as TransformGroup;
                TranslateTransform translate = transGroup.Children[1] as TranslateTransform;
                // nowPoint is measured against imageControl and the helpers treat it as unscaled
                // image coordinates (they multiply it by scaleValue), while nowXY is in the view's
                // coordinates.
                Point nowPoint = e.GetPosition(imageControl);
                Point nowXY = e.GetPosition(picControl);
                // rotateAngle only changes in 90° steps from 0, so the remainder is 0, 90, 180 or
                // 270; for example, 450 gives 90 and RightMove. Any other value leaves the image
                // where it is.
                int rAngle = Convert.ToInt16(rotateAngle % 360);
                switch (rAngle)
                {
                    case 0:
                        TopMove(translate, nowXY, nowPoint);
                        break;
                    case 90:
                        RightMove(translate, nowXY, nowPoint);
                        break;
                    case 270:
                        LeftMove(translate, nowXY, nowPoint);
                        break;
                    case 180:
                        BottomMove(translate, nowXY, nowPoint);
                        break;
                    default:
                        break;
                }
                // Updated even when a helper refused the step, so a blocked drag does not build up
                // a large delta for the next event.
                mouseXY = nowXY;
            }
        }

        private void RightMove(TranslateTransform translate, Point position, Point imagePos)
        {
            // Drag at 90°: the translate acts before the rotation, so +X of the translate points
            // down on screen and +Y points left. A vertical pointer step therefore changes
            // translate.X and a horizontal one changes translate.Y, and the bounds compare
            // vertical screen distances with the image's X extent (ActualWidth) and horizontal
            // ones with its Y extent. The overhang-by-5 and keep-inside rules of TopMove apply.
            if (scaleValue > 1)
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    if (winHeight - position.Y - (imageControl.ActualWidth - imagePos.X) * scaleValue <= -5)
                    {
                        //向下  
                        translate.X -= mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    if ((position.Y / scaleValue) - imagePos.X <= -5)
                    {
                        //向下    
                        translate.X -= mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    if (winWidth - position.X - imagePos.Y * scaleValue <= -5)
                    {
                        //向上  
                        translate.Y += mouseXY.X - position.X;
                    }
                }
                else
                {
                    if ((position.X / scaleValue) - imageControl.ActualHeight + imagePos.Y <= -5)
                    {
                        //向上   
                        translate.Y += mouseXY.X - position.X;
                    }
                }
            }
            else
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    if ((position.Y / scaleValue) >= imagePos.X)
                    {
                        //向下  
                        translate.X -= mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    if ((imageControl.ActualWidth - imagePos.X) * scaleValue <= winHeight - position.Y)
                    {
                        //向下    
                        translate.X -= mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    if ((position.X / scaleValue) >= imageControl.ActualHeight - imagePos.Y)
                    {
                        //向上  
                        translate.Y += mouseXY.X - position.X;
                    }
                }
                else
                {
                    if (imagePos.Y * scaleValue <= winWidth - position.X)
                    {
                        //向上   
                        translate.Y += mouseXY.X - position.X;
                    }
                }
            }
        }

        private void LeftMove(TranslateTransform translate, Point position, Point imagePos)
        {
            // Drag at 270°: the axes swap as in RightMove but with opposite signs, since +X of the
            // translate now points up on screen and +Y points right. This is why vertical steps
            // are added to X and horizontal steps subtracted from Y.
            if (scaleValue > 1)
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    if (winHeight - position.Y - (imagePos.X * scaleValue) <= -5)
                    {
                        //向下  
                        translate.X += mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    if ((position.Y / scaleValue) - imageControl.ActualWidth + imagePos.X <= -5)
                    {
                        //向下    
                        translate.X += mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    double absolute = (imageControl.ActualHeight - imagePos.Y) * scaleValue;
                    if (winWidth - position.X - absolute <= -5)
                    {
                        //向上  
                        translate.Y -= mouseXY.X - position.X;
                    }
                }
                else
                {
                    if (position.X - imagePos.Y * scaleValue <= -0.5)
                    {
                        //向上   
                        translate.Y -= mouseXY.X - position.X;
                    }
                }
            }
            else
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    if ((position.Y / scaleValue) >= imageControl.ActualWidth - imagePos.X)
                    {
                        //向下  
                        translate.X += mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    if (imagePos.X * scaleValue <= winHeight - position.Y)
                    {
                        //向下    
                        translate.X += mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    if ((position.X / scaleValue) >= imagePos.Y)
                    {
                        //向上  
                        translate.Y -= mouseXY.X - position.X;
                    }
                }
                else
                {
                    if ((imageControl.ActualHeight - imagePos.Y) * scaleValue <= winWidth - position.X)
                    {
                        //向上   
                        translate.Y -= mouseXY.X - position.X;
                    }
                }
            }
        }

        private void BottomMove(TranslateTransform translate, Point position, Point imagePos)
        {
            // Drag at 180°: the axes stay aligned but both are reversed, so steps are added to the
            // translate and each bound measures the image from the opposite edge compared with
            // TopMove.
            if (scaleValue > 1)
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    if (winHeight - position.Y - imagePos.Y * scaleValue <= -5)
                    {
                        //向下  
                        translate.Y += mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    if ((position.Y / scaleValue) - imageControl.ActualHeight + imagePos.Y <= -5)
                    {
                        //向下    
                        translate.Y += mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    if (winWidth - position.X - imagePos.X * scaleValue <= -5)
                    {
                        //向上  
                        translate.X += mouseXY.X - position.X;
                    }
                }
                else
                {
                    if ((position.X / scaleValue) - imageControl.ActualWidth + imagePos.X <= -5)
                    {
                        //向上   
                        translate.X += mouseXY.X - position.X;
                    }
                }
            }
            else
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    if ((position.Y / scaleValue) >= imageControl.ActualHeight - imagePos.Y)
                    {
                        //向下  
                        translate.Y += mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    if (imagePos.Y * scaleValue <= winHeight - position.Y)
                    {
                        //向下    
                        translate.Y += mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    if ((position.X / scaleValue) >= imageControl.ActualWidth - imagePos.X)
                    {
                        //向上  
                        translate.X += mouseXY.X - position.X;
                    }
                }
                else
                {
                    if (imagePos.X * scaleValue <= winWidth - position.X)
                    {
                        //向上   
                        translate.X += mouseXY.X - position.X;
                    }
                }
            }
        }

        private void TopMove(TranslateTransform translate, Point position, Point imagePos)
        {
            // Unrotated drag. Each axis is handled on its own: the pointer step (previous minus
            // current) is subtracted from the translate, but only if a bound holds. Above scale 1,
            // the edge being exposed must still overhang the view by at least 5 units, so no gap
            // opens. At scale 1 or below, the edge moved toward must still lie inside the view, so
            // the image cannot leave it.
            if (scaleValue > 1)
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    // Example for moving up: winHeight 600, pointer at y 300, image height 400
                    // with the pointer at image y 100, scale 2. aY is 300 and bY is 600, giving
                    // −300, so the step is allowed. Moving up stops once the image bottom is
                    // within 5 units of the view bottom.
                    double aY = (double)winHeight - position.Y;
                    double bY = (imageControl.ActualHeight - imagePos.Y) * scaleValue;
                    if (aY - bY <= -5)
                    {
                        //向下  
                        translate.Y -= mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    // Dividing by scaleValue makes this position.Y − imagePos.Y×scale ≤ −5×scale,
                    // so the image top must sit at least 5×scale above the view top. With scale 2,
                    // position.Y 100 and imagePos.Y 60: 50 − 60 = −10, so the step is allowed.
                    if ((position.Y / scaleValue) - imagePos.Y <= -5)
                    {
                        //向下    
                        translate.Y -= mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    double absolute = (imageControl.ActualWidth - imagePos.X) * scaleValue;
                    if (winWidth - position.X - absolute <= -5)
                    {
                        //向上  
                        translate.X -= mouseXY.X - position.X;
                    }
                }
                else
                {
                    if ((position.X / scaleValue) - imagePos.X <= -5)
                    {
                        //向上   
                        translate.X -= mouseXY.X - position.X;
                    }
                }
            }
            else
            {
                if (mouseXY.Y - position.Y > 0)
                {
                    // Moving up is allowed only while the image top (imagePos.Y×scale above the
                    // pointer) is at or below the view top.
                    if ((position.Y / scaleValue) >= imagePos.Y)
                    {
                        //向下  
                        translate.Y -= mouseXY.Y - position.Y;
                    }
                }
                else
                {
                    // Moving down is allowed only while the image bottom, (height −
                    // imagePos.Y)×scale below the pointer, still fits above the view bottom.
                    double absolute = (imageControl.ActualHeight - imagePos.Y) * scaleValue;
                    double p_Y = winHeight - position.Y;
                    if (absolute <= p_Y)
                    {
                        //向下    
                        translate.Y -= mouseXY.Y - position.Y;
                    }
                }
                if (mouseXY.X - position.X > 0)
                {
                    if ((position.X / scaleValue) >= imagePos.X)
                    {
                        //向上  
                        translate.X -= mouseXY.X - position.X;
                    }
                }
                else
                {
                    double absolute = (imageControl.ActualWidth - imagePos.X) * scaleValue;
                    double p_X = winWidth - position.X;
                    if (absolute <= p_X)
                    {
                        //向上   
                        translate.X -= mouseXY.X - position.X;
                    }
                }
            }
        }  

        /// <summary>
        /// 响应用户的缩放动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PicControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ContentControl picControl = sender as ContentControl;
            if (picControl == null)
                return;
            // 获取当前鼠标位置坐标
            Point mousePoint = e.GetPosition(picControl);
            // 设置图像的缩放大小的变量
            TransformGroup transGroup = outGrid.FindResource("transGroup") as TransformGroup;
            //缩放倍率
            double scale = e.Delta / 480.0;
            // A standard wheel notch (Delta ±120) gives a ±0.25 step, the same as the zoom
            // buttons.
            ScaleTransform scaleTransform = transGroup.Children[0] as ScaleTransform;
            //缩小最小为0.3倍
            if (scaleTransform.ScaleX < 0.3 && scaleTransform.ScaleY < 0.3 && e.Delta < 0)
            {
                return;
            }
            // Shrinking stops once both scales are below 0.3: from 1, notches down give 0.75, 0.5
            // and 0.25, then the check above returns. Growing has no cap, and the zoom pivots on
            // the image centre rather than the pointer.
            scaleTransform.CenterX = imageControl.ActualWidth / 2;
            scaleTransform.CenterY = imageControl.ActualHeight / 2;
            scaleTransform.ScaleX += scale;
            scaleTransform.ScaleY += scale;
            // Keeps the drag limits in step with the new scale.
            scaleValue = scaleTransform.ScaleX;
        }

        private void ImageControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.SizeAll;
        }

        private void ImageControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void PicWin_Closed(object sender, EventArgs e)
        {
            GC.Collect();//手动回收clr托管内存中的未使用对象
        }

        private void Rotate_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The translate is cleared first because it acts before the rotation and its on-screen
            // direction changes with the angle. Rotation pivots on the image centre, and the scale
            // is kept.
            TransformGroup transGroup = outGrid.FindResource("transGroup") as TransformGroup;
            TranslateTransform translate = transGroup.Children[1] as TranslateTransform;
            RotateTransform rotateTransform = transGroup.Children[2] as RotateTransform;
            translate.X = 0;
            translate.Y = 0;
            rotateTransform.CenterX = imageControl.ActualWidth / 2;
            rotateTransform.CenterY = imageControl.ActualHeight / 2;
            rotateAngle += 90;
            rotateTransform.Angle = rotateAngle;
        }
        #endregion

        #region Logo（1.0.3）定义
        private void Small_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ZoomImage(-0.25, -1);
        }

        private void Big_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ZoomImage(0.25, 1);
        }

        private void ZoomImage(double delta, int type)
        {
            // type is −1 only for the shrink button, so only then is the 0.3 floor checked.
            // Repeated shrink clicks go 1 → 0.75 → 0.5 → 0.25 and then stop, while enlarging has
            // no cap.
            TransformGroup transGroup = outGrid.FindResource("transGroup") as TransformGroup;
            ScaleTransform scaleTransform = transGroup.Children[0] as ScaleTransform;
            if (type == -1 && scaleTransform.ScaleX < 0.3 && scaleTransform.ScaleY < 0.3)
            {
                return;
            }
            scaleTransform.CenterX = imageControl.ActualWidth / 2;
            scaleTransform.CenterY = imageControl.ActualHeight / 2;
            scaleTransform.ScaleX += delta;
            scaleTransform.ScaleY += delta;
            scaleValue = scaleTransform.ScaleX;
        }

        private void Button_Click(object sender, MouseButtonEventArgs e)
        {
            // Resets zoom and pan but not rotation, and restores the stretch chosen in
            // ImageView_Loaded: Uniform when the image was larger than the view, otherwise None,
            // the natural size.
            TransformGroup transGroup = outGrid.FindResource("transGroup") as TransformGroup;
            ScaleTransform scaleTransform = transGroup.Children[0] as ScaleTransform;
            TranslateTransform translate = transGroup.Children[1] as TranslateTransform;
            scaleTransform.CenterX = imageControl.ActualWidth / 2;
            scaleTransform.CenterY = imageControl.ActualHeight / 2;
            scaleTransform.ScaleX = 1;
            scaleTransform.ScaleY = 1;
            translate.X = 0;
            translate.Y = 0;
            scaleValue = 1;
            if (IsImgStretch)
            {
                imageControl.Stretch = Stretch.Uniform;
            }
            else
            {
                imageControl.Stretch = Stretch.None;
            }           
        }

        private void Button_Click_1(object sender, MouseButtonEventArgs e)
        {
            // Same reset as Button_Click, but it always fits the image with Uniform whatever was
            // chosen at load; IsImgStretch is left unchanged.
            TransformGroup transGroup = outGrid.FindResource("transGroup") as TransformGroup;
            ScaleTransform scaleTransform = transGroup.Children[0] as ScaleTransform;
            TranslateTransform translate = transGroup.Children[1] as TranslateTransform;
            scaleTransform.CenterX = imageControl.ActualWidth / 2;
            scaleTransform.CenterY = imageControl.ActualHeight / 2;
            scaleTransform.ScaleX = 1;
            scaleTransform.ScaleY = 1;
            translate.X = 0;
            translate.Y = 0;
            scaleValue = 1;
            imageControl.Stretch = Stretch.Uniform;
        }
        #endregion

        #region 手指触控事件

        private void image_ManipulationStarting(object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
            // Touch deltas are reported relative to picControl, with translation, rotation and
            // scaling all enabled.
            e.ManipulationContainer = picControl;
            e.Mode = ManipulationModes.All;
        }

        private void image_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            // e.Source must be a FrameworkElement whose RenderTransform is a MatrixTransform, or
            // these casts throw. That matrix is not the transGroup group, and scaleValue and
            // rotateAngle are not updated here.
            FrameworkElement element = (FrameworkElement)e.Source;
            // Dimmed while being manipulated; ManipulationCompleted restores full opacity.
            element.Opacity = 0.5;       
            Matrix m = ((MatrixTransform)element.RenderTransform).Matrix;
            ManipulationDelta md = e.DeltaManipulation;

            //Image图片的中心点，确保图片是以中心点缩放
            Point p = new Point((element.ActualWidth) / 2.0, (element.ActualHeight) / 2.0);
            // The local centre is mapped through the current matrix so scaling and rotation pivot
            // on where the element's centre is now; a 200×100 element already moved 30 right
            // pivots at (130, 50).
            p = m.Transform(p); //当前图片控件在画布上的中间点

            // Applies scale, then rotation, then this event's translation. Matrix is a struct, so
            // the result takes effect only when assigned back below.
            m.ScaleAt(md.Scale.X, md.Scale.Y, p.X, p.Y);
            m.RotateAt(e.DeltaManipulation.Rotation, p.X, p.Y);
            m.Translate(e.DeltaManipulation.Translation.X, e.DeltaManipulation.Translation.Y);
            ((MatrixTransform)element.RenderTransform).Matrix = m;
        }

        private void image_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {          
            FrameworkElement element = (FrameworkElement)e.Source;
            element.Opacity = 1.0;
        }

        #endregion
    }
}
