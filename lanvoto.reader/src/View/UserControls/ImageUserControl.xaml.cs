/*
 * Shows one image at a time from a list of files, letting the user step through them, zoom, rotate
 * and reset the view through the scale, rotate and translate transforms on mImage. Each existing
 * file is read through a FileDecryptedStream and shrunk to fit the primary screen when it is
 * larger. InitData is the entry point: it fills mlstBitmap through AddBitmap, shows the first
 * image and sets up the tool rows. After that, the button and wheel handlers work on the current
 * image and mPicIndex. Closing, dragging and switching between maximized and normal window state
 * are not done here but raised as events for the host window. Several handlers catch exceptions
 * and write them to LogHelper instead of letting them escape.
 */
using SELMELIO.Controls.Animations;
using SELMELIO.HttpProxy.Files;
using SELMELIO.Logs;
using SELMELIO.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 图片预览组件
    /// </summary>
    public partial class ImageUserControl : UserControl
    {

        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            // Backed by a dependency property so XAML can bind to it; set from the PictureSource
            // setter and capped at the primary screen width.
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        /// <summary>
        /// Defaults to 0.0, which is also what CheckRenderIsOverScreen and InitCenterPoint see
        /// before any image is shown.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
          DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageUserControl), new
              PropertyMetadata(0.0));



        /// <summary>
        /// 图片高度
        /// </summary>
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        public static readonly DependencyProperty ImageHeightProperty =
          DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageUserControl), new
              PropertyMetadata(0.0));


        /// <summary>
        /// 图片源
        /// </summary>
        public BitmapImage PictureSource
        {
            get { return (BitmapImage)GetValue(PictureSourceProperty); }
            set
            {
                // The capping below only runs when the value is assigned through this CLR setter;
                // a binding or a direct SetValue on PictureSourceProperty changes the image
                // without updating ImageWidth and ImageHeight.
                SetValue(PictureSourceProperty, value);

                if (value != null)
                {
                    // Each side is capped on its own, so the aspect ratio is not kept: a 2500 x
                    // 1000 bitmap on a 1920 x 1080 screen gives 1920 x 1000.
                    ImageWidth = value.PixelWidth > mScreenWidth ? mScreenWidth : value.PixelWidth;
                    ImageHeight = value.PixelHeight > mScreenHeight ? mScreenHeight : value.PixelHeight;
                }
            }
        }
        public static readonly DependencyProperty PictureSourceProperty =
          DependencyProperty.Register("PictureSource", typeof(BitmapImage), typeof(ImageUserControl), new
              PropertyMetadata(null));



        /// <summary>
        /// 关闭事件
        /// </summary>
        public event SELMELIO.Utilities.EventHandler<RoutedEventArgs> ClosEvent;


        /// <summary>
        /// 全屏事件
        /// </summary>
        public event SELMELIO.Utilities.EventHandler<WindowState> FullScreenEvent;

        /// <summary>
        /// 窗口拖动
        /// </summary>
        public event SELMELIO.Utilities.EventHandler<MouseButtonEventArgs> DragEvent;

        /// <summary>
        /// 屏幕宽度
        /// </summary>
        private double mScreenWidth = SystemParameters.PrimaryScreenWidth;

        /// <summary>
        /// 屏幕高度
        /// </summary>
        private double mScreenHeight = SystemParameters.PrimaryScreenHeight;



        /// <summary>
        /// Holds every bitmap loaded by AddBitmap, in the order of the given paths; AddBitmap
        /// appends, so a second InitData call adds to the images already here.
        /// </summary>
        private List<BitmapImage> mlstBitmap = new List<BitmapImage>();


        /// <summary>
        /// Index in mlstBitmap of the image now in PictureSource; InitData sets it to 0, and the
        /// previous and next handlers move it only after they have shown the new image.
        /// </summary>
        private int mPicIndex = 0;

        /// <summary>
        /// Computed by InitCenterPoint as this control's origin plus half the displayed image size.
        /// </summary>
        private Point mPicCenterPoint;

        /// <summary>
        /// 是否显示工具栏
        /// </summary>
        private bool mShowToolFlg = true;


        /// <summary>
        /// True when the host is taken to be maximized; InitData seeds it from isMaxState and
        /// btnFullScreen_Click flips it after each request.
        /// </summary>
        private bool mIsFullScreen = true;


        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 加载时的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs after Loaded so the control is in a connected visual tree when
                // GetWindowOffset maps coordinates.
                InitCenterPoint();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void gridTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Forwards the title bar press so the host window can start a drag; nothing happens
            // when no handler is attached.
            if (DragEvent != null)
                DragEvent(sender, e);
        }

        private void gridLeft_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void gridLeft_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// 上一张图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Steps back only when an earlier image exists; at index 0 the click does nothing.
                if ((mPicIndex - 1) >= 0 && (mPicIndex - 1) < mlstBitmap.Count)
                {
                    // PictureSource is set first so its setter updates ImageWidth and ImageHeight
                    // before InitCenterPoint reads them; the reset then clears the zoom, rotation
                    // and offset left over from the previous image.
                    PictureSource = mlstBitmap[mPicIndex - 1];

                    btnRatio_Click(sender, null);

                    InitCenterPoint();
                    mPicIndex = mPicIndex - 1;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void gridRight_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void gridRight_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// 下一张图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // At the last index, or with an empty list, the click does nothing.
                if ((mPicIndex + 1) < mlstBitmap.Count)
                {
                    PictureSource = mlstBitmap[mPicIndex + 1];

                    btnRatio_Click(sender, null);

                    InitCenterPoint();
                    mPicIndex = mPicIndex + 1;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 鼠标滚动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // A positive delta zooms in and any other delta zooms out; the clamp result from
                // ChangImgSize is ignored here.
                ChangImgSize(e.Delta > 0);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 重置图片的显示尺寸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnRatio_Click(object sender, RoutedEventArgs e)
        {
            // Relies on mImage.RenderTransform being a TransformGroup holding a ScaleTransform,
            // RotateTransform and TranslateTransform at indices 0, 1 and 2; any other layout makes
            // the casts yield null and the property writes throw. It is public so callers can
            // reset the view, and the step handlers call it with null event args.
            var tarnsformGroup = mImage.RenderTransform as TransformGroup;

            // 缩放 
            var scaleTransform = tarnsformGroup.Children[0] as ScaleTransform;
            // Returns to natural size, the state ChangImgSize moves away from in 0.1 steps.
            scaleTransform.ScaleX = 1;
            scaleTransform.ScaleY = 1;
            tarnsformGroup.Children[0] = scaleTransform;

            // 旋转
            var rotateTransform = tarnsformGroup.Children[1] as RotateTransform;
            rotateTransform.Angle = 0;
            tarnsformGroup.Children[1] = rotateTransform;

            // 位置偏移量
            var translateTransform = tarnsformGroup.Children[2] as TranslateTransform;
            // Clears any pan offset so the image sits at its layout position again.
            translateTransform.X = 0;
            translateTransform.Y = 0;
            tarnsformGroup.Children[2] = translateTransform;
        }


        /// <summary>
        /// 图片放大
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEnlarge_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does the same step as turning the wheel up: one 0.1 step per click.
                ChangImgSize(true);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 图片缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLessen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ChangImgSize(false);
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 左旋转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLeftRotation_Click(object sender, RoutedEventArgs e)
        {
            var tarnsformGroup = mImage.RenderTransform as TransformGroup;
            // 旋转
            var rotateTransform = tarnsformGroup.Children[1] as RotateTransform;
            // Angles accumulate without wrapping, so four left turns give -360 rather than 0;
            // btnRatio_Click sets the angle back to 0.
            rotateTransform.Angle -= 90;
            tarnsformGroup.Children[1] = rotateTransform;
        }

        /// <summary>
        /// 右旋转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRightRotation_Click(object sender, RoutedEventArgs e)
        {
            var tarnsformGroup = mImage.RenderTransform as TransformGroup;
            // 旋转
            var rotateTransform = tarnsformGroup.Children[1] as RotateTransform;
            // Turning right adds 90 per click, so one left turn and one right turn cancel out
            // exactly.
            rotateTransform.Angle += 90;
            tarnsformGroup.Children[1] = rotateTransform;
        }


        /// <summary>
        /// 全屏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Zoom, rotation and offset are cleared before the state change is requested.
            btnRatio_Click(sender, e);
            // The event carries the requested state, which is the opposite of the current one:
            // while maximized it asks for Normal and shows the glyph that InitData uses for the
            // non-maximized case.
            if (mIsFullScreen)
            {
                if (FullScreenEvent != null)
                    FullScreenEvent(sender, WindowState.Normal);
                btnFullScreen.Content = "\uE630";
            }
            else
            {
                if (FullScreenEvent != null)
                    FullScreenEvent(sender, WindowState.Maximized);
                btnFullScreen.Content = "\uE65F";
            }
            // Toggled after the event is raised, whether or not a handler exists, so the flag
            // tracks requests rather than the host's actual state.
            mIsFullScreen = !mIsFullScreen;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (ClosEvent != null)
                ClosEvent(sender, e);
        }



        /// <summary>
        /// 获取图片的中心位置
        /// </summary>
        private void InitCenterPoint()
        {
            // Gets the origin the center is measured from, as this control's offset within itself.
            var windowRect = GetWindowOffset(this);

            if (PictureSource != null)
            {
                // With a 1000 x 600 image and origin (0, 0) the center is (500, 300); without a
                // picture, the center falls back to the origin.
                mPicCenterPoint.X = windowRect.X + ImageWidth / 2.0;
                mPicCenterPoint.Y = windowRect.Y + ImageHeight / 2.0;
            }
            else
            {
                mPicCenterPoint.X = windowRect.X;
                mPicCenterPoint.Y = windowRect.Y;
            }
        }

        /// <summary>
        /// 获取控件相对本组件的偏移坐标
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        private Point GetWindowOffset(Visual reference)
        {
            // Maps point (0, 0) of reference into this control's coordinate space through
            // TransformToAncestor; the only caller here passes this control itself.
            return reference.TransformToAncestor(this).Transform(new Point(0, 0));
        }

        /// <summary>
        /// 改变图片的显示大小
        /// </summary>
        /// <param name="big"></param>
        public bool ChangImgSize(bool big)
        {
            // Returns true when either axis had to be clamped, so callers can tell that a limit
            // was reached.
            bool ret = false;
            var tarnsformGroup = mImage.RenderTransform as TransformGroup;
            var windowRect = GetWindowOffset(this);

            // 缩放 
            var scaleTransform = tarnsformGroup.Children[0] as ScaleTransform;
            // Each call moves the scale by 0.1 and keeps it between 0.1 and 10: from 9.95, zooming
            // in gives 10.05, which is clamped to 10; from 0.15, zooming out gives 0.05, which is
            // clamped to 0.1, and both cases return true.
            scaleTransform.ScaleX = big ? scaleTransform.ScaleX + 0.1 : scaleTransform.ScaleX - 0.1;
            if (scaleTransform.ScaleX < 0.1)
            {
                scaleTransform.ScaleX = 0.1;
                ret = true;
            }
            else if (scaleTransform.ScaleX >= 10)
            {
                scaleTransform.ScaleX = 10;
                ret = true;
            }
            // Y is stepped and clamped on its own by the same rule, so both axes stay equal as
            // long as they start equal, as they do after btnRatio_Click.
            scaleTransform.ScaleY = big ? scaleTransform.ScaleY + 0.1 : scaleTransform.ScaleY - 0.1;
            if (scaleTransform.ScaleY < 0.1)
            {
                scaleTransform.ScaleY = 0.1;
                ret = true;
            }
            else if (scaleTransform.ScaleY >= 10)
            {
                scaleTransform.ScaleY = 10;
                ret = true;
            }
            tarnsformGroup.Children[0] = scaleTransform;

            return ret;
        }

        /// <summary>
        /// 判断当前放大倍数是否超出屏幕范围
        /// </summary>
        public bool CheckRenderIsOverScreen()
        {
            // Reads the scale as a matrix; for a pure ScaleTransform, M11 is the horizontal scale
            // factor.
            var tarnsformGroup = mImage.RenderTransform as TransformGroup;
            var m = (tarnsformGroup.Children[0] as ScaleTransform).Value;
            // Tests the size that one more 0.1 step would give: a 1000-wide image at scale 1.9
            // checks 1000 x 2.0 = 2000 against a 1920-wide screen and returns true. The same M11
            // factor is applied to the height.
            if (ImageWidth * (m.M11 + 0.1) > mScreenWidth || ImageHeight * (m.M11 + 0.1) > mScreenHeight)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 隐藏左右图片切换按钮
        /// </summary>
        private void HideTool()
        {
            // Collapses the previous and next button areas; InitData calls this when there is one
            // image or none to step through.
            gridLeft.Visibility = Visibility.Collapsed;
            gridRight.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// 将图片路径转成list
        /// </summary>
        /// <param name="lstPicPath"></param>
        private bool AddBitmap(List<string> lstPicPath, bool encryptorFlg)
        {
            // The result becomes true once at least one bitmap is added; missing paths are skipped
            // without error.
            bool result = false;
            if (lstPicPath == null || lstPicPath.Count == 0) return result;
            EncryptorHelper encryptorHelper = new EncryptorHelper();
            foreach (string item in lstPicPath)
            {
                if (System.IO.File.Exists(item))
                {
                    // Each file is opened read-only with read sharing and read through
                    // FileDecryptedStream, and the stream is disposed once its bitmap is built.
                    using (Stream stream = new FileDecryptedStream(File.Open(item, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        var sss = DateTime.Now;
                        // Gets the source pixel size so the decode size can be chosen before
                        // CreateBitmapImage builds the bitmap.
                        BitmapInfo oBitmapInfo = ImageHelper.GetBitmapInfo(stream);
                        double newWitdh = 0;
                        double newHeight = 0;
                        double targetImgWidth = mScreenWidth;
                        double targetImgHeight = mScreenHeight;
                        double sourceImgWidth = oBitmapInfo.PixelWidth;
                        double sourceImgHeight = oBitmapInfo.PixelHeight;

                        // Images that fit the screen keep their size; otherwise the limiting side
                        // is set to the screen size minus a 20 margin, and the other side follows
                        // the source aspect ratio.
                        if (sourceImgWidth <= targetImgWidth && sourceImgHeight <= targetImgHeight)//源图规格<=目标规格 （不需要缩放）
                        {
                            newWitdh = sourceImgWidth;
                            newHeight = sourceImgHeight;
                        }
                        else if (sourceImgWidth >= targetImgWidth && sourceImgHeight <= targetImgHeight) //（按宽缩放）
                        {
                            // On a 1920 x 1080 screen, a 3840 x 1080 image gives width 1900 and
                            // height 1900 x 1080 / 3840 = 534.375, later truncated to 534.
                            newWitdh = targetImgWidth - 20;
                            newHeight = newWitdh * (sourceImgHeight / sourceImgWidth);
                        }
                        else if (sourceImgWidth <= targetImgWidth && sourceImgHeight >= targetImgHeight) //（按高缩放）
                        {
                            newHeight = (targetImgHeight - 20);
                            newWitdh = newHeight * (sourceImgWidth / sourceImgHeight);
                        }
                        else
                        {
                            // When both sides exceed the screen, the aspect ratios decide: 4000 x
                            // 3000 has a ratio of 1.33, below the screen's 1.78, so height is the
                            // limit, giving 1060 high and 1413.33 wide (1413 after truncation).
                            double multiple = sourceImgWidth / sourceImgHeight;
                            if (targetImgWidth / targetImgHeight > multiple)//（按高缩放）
                            {
                                newHeight = targetImgHeight - 20;
                                newWitdh = newHeight * (sourceImgWidth / sourceImgHeight);
                            }
                            else//（按宽缩放）
                            {
                                newWitdh = targetImgWidth - 20;
                                newHeight = newWitdh * (sourceImgHeight / sourceImgWidth);
                            }

                        }
                        // Sizes are truncated to int here, so fractional results lose their
                        // decimals.
                        BitmapImage bitmapImage = ImageHelper.CreateBitmapImage(stream, (int)newWitdh, (int)newHeight);

                        // Writes the seconds spent loading this image to the console.
                        Console.WriteLine(string.Format("耗时：{0}", DateTime.Now.Subtract(sss).TotalSeconds));
                        // A null bitmap is not added and does not set the result.
                        if (bitmapImage != null)
                        {
                            result = true;
                            mlstBitmap.Add(bitmapImage);
                        }
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// 初始化数据集
        /// </summary>
        /// <param name="lstPicPath"></param>
        public bool InitData(List<string> lstPicPath, bool encryptorFlg, bool isShowToolFlg = true, bool isMaxState = true)
        {
            // The tool row is hidden by setting its height to 0 before loading, so it stays hidden
            // even if loading fails.
            mShowToolFlg = isShowToolFlg;
            if (!isShowToolFlg)
            {
                coltool.Height = new GridLength(0);
            }
            // Returns false without touching PictureSource, the button glyph or the step buttons
            // when no image could be loaded.
            if (!AddBitmap(lstPicPath, encryptorFlg)) return false;
            if (mlstBitmap.Count > 0)
            {
                // Shows the first image through the setter, so ImageWidth and ImageHeight are
                // capped.
                PictureSource = mlstBitmap[0];
                mPicIndex = 0;
            }

            // Sets the starting glyph of btnFullScreen to match the window state the host opens
            // in, using the same two glyph strings that btnFullScreen_Click swaps between.
            mIsFullScreen = isMaxState;
            if (mIsFullScreen)
            {
                btnFullScreen.Content = "\uE65F";
            }
            else
            {
                btnFullScreen.Content = "\uE630";
            }

            // Uses the whole list count, so images kept from an earlier call also count.
            if (mlstBitmap.Count <= 1)
            {
                HideTool();
            }

            return true;
        }

        private void btnFold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // btnFold.Tag records the tool row state: "0" means expanded, and the completion
                // handlers store 1 or 0; any other Tag, including none, takes the expand branch.
                Storyboard sb = new Storyboard();
                if (btnFold.Tag?.ToString() == "0")
                {//折叠
                    // Collapses coltool from 63 to 20 over 0.3 seconds while turning btnFold from
                    // 0 to 180 degrees; btnFold's RenderTransform must be a RotateTransform for
                    // the "RenderTransform.Angle" path to resolve.
                    GridLengthAnimation gridLengthAnimation = new GridLengthAnimation(new GridLength(63), new GridLength(20), new Duration(TimeSpan.FromSeconds(0.3)));
                    Storyboard.SetTargetProperty(gridLengthAnimation, new PropertyPath("Height"));
                    Storyboard.SetTarget(gridLengthAnimation, coltool);

                    sb.Children.Add(gridLengthAnimation);

                    DoubleAnimation doubleAnimationRotate = new DoubleAnimation(0, 180, new Duration(TimeSpan.FromSeconds(0.3)));
                    Storyboard.SetTargetProperty(doubleAnimationRotate, new PropertyPath("RenderTransform.Angle"));
                    Storyboard.SetTarget(doubleAnimationRotate, btnFold);
                    sb.Children.Add(doubleAnimationRotate);
                    sb.Completed += (sender1, e1) =>
                    {
                        // Tag changes only when the animation finishes, so a click within the 0.3
                        // seconds runs the same branch again.
                        btnFold.Tag = 1;
                    };
                    sb.Begin();
                }
                else
                {//展开
                    // Reverses the collapse: coltool grows from 20 back to 63 and the button turns
                    // from 180 back to 0.
                    GridLengthAnimation gridLengthAnimation = new GridLengthAnimation(new GridLength(20), new GridLength(63), new Duration(TimeSpan.FromSeconds(0.3)));
                    Storyboard.SetTargetProperty(gridLengthAnimation, new PropertyPath("Height"));
                    Storyboard.SetTarget(gridLengthAnimation, coltool);

                    sb.Children.Add(gridLengthAnimation);

                    DoubleAnimation doubleAnimationRotate = new DoubleAnimation(180, 0, new Duration(TimeSpan.FromSeconds(0.3)));
                    Storyboard.SetTargetProperty(doubleAnimationRotate, new PropertyPath("RenderTransform.Angle"));
                    Storyboard.SetTarget(doubleAnimationRotate, btnFold);
                    sb.Children.Add(doubleAnimationRotate);
                    sb.Completed += (sender1, e1) =>
                    {
                        btnFold.Tag = 0;
                    };
                    sb.Begin();
                }

            }
            catch (Exception ex)
            {
                // The error is logged with a message prefix rather than rethrown, so a failed
                // animation leaves the tool row as it was.
                LogHelper.Instance.Error($"图片预览器收起展开工具失败：[{ex}]。");
            }

        }
    }
}
