/*
 * Shows a sliding strip of pages. ShowFlipPage exports four page images around CurrentIndex
 * through PageReader and lays them into wrapPanelPages. It places the strip at 0 or -PageLength
 * depending on direction and starts the Storyboard resource. When that storyboard completes,
 * PageTurned raises PageTurnedHandler with CurrentIndex moved one page in single mode or two in
 * double mode. The storyboard is looked up on Loaded, so ShowFlipPage relies on Loaded having run.
 */
using SELMELIO.Logs;
using SELMELIO.ZaldeNix;
using SELMELIO.Reader.View.UserControls;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// PDF滑页翻书
    /// </summary>
    public partial class PDFSliping : UserControl
    {
        #region Event

        /// <summary>
        /// 翻页事件
        /// </summary>
        public EventHandler<PageTurnedEventArgs> PageTurnedHandler;

        #endregion

        #region Property

        /// <summary>
        /// Sets the strip's start offset for a backward slide; it defaults to 50.0 when not set.
        /// </summary>
        public static readonly DependencyProperty PageLengthProperty = DependencyProperty.Register("PageLength", typeof(double), typeof(PDFSliping), new PropertyMetadata(50.0));
        public double PageLength
        {
            get { return (double)this.GetValue(PageLengthProperty); }
            set { this.SetValue(PageLengthProperty, value); }
        }
        /// <summary>
        /// 导出翻页图片的阅读器
        /// </summary>
        public Reader PageReader { get; set; }

        /// <summary>
        /// 当前内容显示页索引
        /// </summary>
        public int CurrentIndex
        {
            get;
            set;
        }

        /// <summary>
        /// 是否是单页模式
        /// </summary>
        public bool IsSingleModel
        {
            get;
            set;
        }

        /// <summary>
        /// 是否是左翻页
        /// </summary>
        private bool isGoToNext = true;

        private Storyboard Storyboard;

        /// <summary>
        /// Passed unchanged as the third argument of every ExportPdfToFlipPng call here; this
        /// control uses 1 where PDFPagingControl uses 2.
        /// </summary>
        private static float factor = 1;
        #endregion
        
        public PDFSliping()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PDFSliping_Loaded);
        }

        void PDFSliping_Loaded(object sender, RoutedEventArgs e)
        {
            // The storyboard comes from the control's resources under the key "Storyboard", so
            // that key must exist or FindResource throws.
            Storyboard = (Storyboard)this.FindResource("Storyboard");
            // Loaded can fire again when the control re-enters the visual tree; removing before
            // adding keeps exactly one Completed handler, so each slide raises one page-turned
            // event.
            Storyboard.Completed -= new EventHandler(Storyboard_Completed);
            Storyboard.Completed += new EventHandler(Storyboard_Completed);
        }
        /// <summary>
        /// 动画完成 执行翻页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Storyboard_Completed(object sender, EventArgs e)
        {
            // The event is raised only at the end of the animation, not when ShowFlipPage is
            // called.
            PageTurned();
        }

        #region 方法
        private ImageSource setImageSource(string path)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad makes EndInit read the whole file, so the bitmap does not hold the file open
            // afterwards; the path may be relative or absolute.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            bitmapImage.EndInit();
            return bitmapImage;
        }
        /// <summary>
        /// 显示翻页图
        /// </summary>
        public void ShowFlipPage(string tbid, bool isGoToNext = true, bool isAutoFlipPage = false)
        {
            // The direction is stored for PageTurned, which runs when the storyboard completes.
            this.isGoToNext = isGoToNext;
            if (this.isGoToNext)
            {
                TurnRight(tbid);
            }
            else
            {
                TurnLeft(tbid);
            }
        }
        /// <summary>
        /// 向左滑
        /// </summary>
        /// <param name="tbid"></param>
        /// <returns></returns>
        private bool TurnLeft(string tbid)
        {
            try
            {
                // A backward slide starts with the strip shifted left by PageLength, while
                // TurnRight starts it at 0.
                Canvas.SetLeft(wrapPanelPages, -PageLength);
                wrapPanelPages.Children.Clear();

                // This is the same per-tbid folder the paging control uses, but it is not created
                // here.
                string dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(@"data\turnpage\"), tbid);

                // Pages CurrentIndex - 2 to CurrentIndex + 1 are loaded in that order whichever
                // way the slide goes.
                Image img1 = new Image();
                img1.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex - 2, dir, factor));
                Image img2 = new Image();
                img2.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex - 1, dir, factor));
                Image img3 = new Image();
                img3.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor));
                Image img4 = new Image();
                img4.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor));

                wrapPanelPages.Children.Add(img1);
                wrapPanelPages.Children.Add(img2);
                wrapPanelPages.Children.Add(img3);
                wrapPanelPages.Children.Add(img4);

                Storyboard.Begin();

                return true;
            }
            catch (Exception ex)
            {
                // Any export, image or storyboard failure is logged and false is returned; the
                // storyboard has then not started, so no page-turned event follows.
                LogHelper.Instance.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 向右滑
        /// </summary>
        /// <param name="tbid"></param>
        /// <returns></returns>
        private bool TurnRight(string tbid)
        {
            try
            {
                // A forward slide starts the strip at the left edge and loads the same four pages
                // as TurnLeft.
                Canvas.SetLeft(wrapPanelPages, 0);
                wrapPanelPages.Children.Clear();

                string dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(@"data\turnpage\"), tbid);

                Image img1 = new Image();
                img1.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex - 2, dir, factor));
                Image img2 = new Image();
                img2.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex - 1, dir, factor));
                Image img3 = new Image();
                img3.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor));
                Image img4 = new Image();
                img4.Source = setImageSource(this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor));

                wrapPanelPages.Children.Add(img1);
                wrapPanelPages.Children.Add(img2);
                wrapPanelPages.Children.Add(img3);
                wrapPanelPages.Children.Add(img4);

                Storyboard.Begin();

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
                return false;
            }
        }


        private void PageTurned()
        {
            // Example: in double mode at CurrentIndex 4 a completed forward slide reports 6 and a
            // backward one 2; single mode reports 5 and 3. CurrentIndex itself is not updated
            // here.
            if (IsSingleModel)
            {
                if (isGoToNext)
                {
                    if (PageTurnedHandler != null)
                        PageTurnedHandler(null, new PageTurnedEventArgs(CurrentIndex + 1));
                }
                else
                {
                    if (PageTurnedHandler != null)
                        PageTurnedHandler(null, new PageTurnedEventArgs(CurrentIndex - 1));
                }
            }
            else
            {
                if (isGoToNext)
                {
                    if (PageTurnedHandler != null)
                        PageTurnedHandler(null, new PageTurnedEventArgs(CurrentIndex + 2));
                }
                else
                {
                    if (PageTurnedHandler != null)
                        PageTurnedHandler(null, new PageTurnedEventArgs(CurrentIndex - 2));
                }
            }
        }
        #endregion
    }
}
