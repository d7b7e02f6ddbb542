/*
 * Builds a page-curl book from PNG snapshots of PDF pages and reports the page reached after a
 * flip. ShowFlipPage clears myBook and exports the pages around CurrentIndex through PageReader
 * into a per-tbid folder. It gives each image path to a BookPageControl sheet, sets the current
 * sheet and how many sheets are used, refreshes the book, and can start the flip animation itself.
 * When myBook raises either of its page-turned events, the control clears and hides the book and
 * raises PageTurnedHandler with CurrentIndex moved one page in single mode or two in double mode.
 * CurrentIndex, TotalPageCount and IsSingleModel must be set before ShowFlipPage, and isGoToNext
 * carries the chosen direction from that call to the event.
 */
using SELMELIO.ZaldeNix;
using SELMELIO.Reader.View.UserControls;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// PDFPagingControl.xaml 的交互逻辑
    /// </summary>
    public partial class PDFPagingControl : UserControl
    {
        #region Event

        /// <summary>
        /// 鼠标离开圆角翻书区域触发此事件
        /// </summary>
        public EventHandler WhenMouseOutofCornerHandler;

        /// <summary>
        /// 翻页事件
        /// </summary>
        public EventHandler<PageTurnedEventArgs> PageTurnedHandler;

        #endregion

        #region Property
        /// <summary>
        /// 导出翻页图片的阅读器
        /// </summary>
        public Reader PageReader
        {
            get;
            set;
        }

        /// <summary>
        /// 当前内容显示页索引
        /// </summary>
        public int CurrentIndex
        {
            // Zero-based index of the shown page; ShowFlipPage treats TotalPageCount - 1 as the
            // last page, and this control only reads the value, never changes it.
            get;
            set;
        }

        /// <summary>
        /// 当前文档总页数
        /// </summary>
        public int TotalPageCount
        {
            // Must be above zero, otherwise ShowFlipPage returns without touching the book.
            get;
            set;
        }

        /// <summary>
        /// 是否正在加载中
        /// </summary>
        private bool isProcessing = false;

        /// <summary>
        /// 是否是单页模式
        /// </summary>
        public bool IsSingleModel
        {
            // Chooses both the sheet layout built in ShowFlipPage and the step reported after a
            // turn: one page when true, two when false.
            get;
            set;
        }

        /// <summary>
        /// 动画图1路径
        /// </summary>
        private string image1Path;

        /// <summary>
        /// 动画图2路径
        /// </summary>
        private string image2Path;

        /// <summary>
        /// 动画图3路径
        /// </summary>
        private string image3Path;

        /// <summary>
        /// 动画图4路径
        /// </summary>
        private string image4Path;

        /// <summary>
        /// 动画图5路径
        /// </summary>
        private string image5Path;

        /// <summary>
        /// 动画图6路径
        /// </summary>
        private string image6Path;

        /// <summary>
        /// Passed unchanged as the third argument of every ExportPdfToFlipPng call in this control.
        /// </summary>
        private static float factor = 2;

        /// <summary>
        /// 是否是左翻页
        /// </summary>
        private bool isGoToNext = true;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public PDFPagingControl()
        {
            InitializeComponent();
            // All three subscriptions are made once here; both page-turned events lead into the
            // same hide-and-report path.
            this.myBook.OnLeftPageTurnedHandler += myBook_OnLeftPageTurned;
            this.myBook.OnRightPageTurnedHandler += myBook_OnRightPageTurned;
            this.myBook.WhenMouseOutofCornerHandler += WhenMouseOutofCorner;
        }

        #region 事件处理
        /// <summary>
        /// 鼠标离开圆角翻书区域时掉用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WhenMouseOutofCorner(object sender, EventArgs e)
        {
            // Forwards with a null sender and null args, so listeners cannot tell which corner or
            // book raised it.
            if (WhenMouseOutofCornerHandler != null)
                WhenMouseOutofCornerHandler(null, null);
        }

        private void MyBook_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Appends length empty BookPageControl sheets after the existing items; callers clear the
        /// items first and then fill the sheets by index.
        /// </summary>
        private void SetContent(int length)
        {
            for (int i = 0; i < length; i++)
            {
                BookPageControl bp = new BookPageControl();
                this.myBook.Items.Add(bp);
            }
        }

        /// <summary>
        /// 显示翻页图
        /// </summary>
        public void ShowFlipPage(string tbid, bool isGoToNext = true, bool isAutoFlipPage = false, SELMELIO.Controls.WpfFlipPageControl.CornerOrigin corner = SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.MouseDown)
        {
            // With no reader or no pages there is nothing to export, and the book keeps whatever
            // content it had.
            if (this.PageReader == null || TotalPageCount <= 0)
                return;

            // Each call rebuilds the sheets from scratch, so the sheet indices used below always
            // start at 0.
            this.myBook.Items.Clear();
            // Stored for PageTurned, which runs later when the book finishes turning.
            this.isGoToNext = isGoToNext;

            // Images go to BaseDirectory\data\turnpage\<tbid>; the format call has no arguments
            // and returns its literal unchanged.
            string dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(@"data\turnpage\"), tbid);
            if (!System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);

            if (IsSingleModel)//单页模式
            {
                // MouseDown is handled like the right-top corner, so the default corner prepares a
                // right-page turn.
                if (corner == SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.MouseDown || corner == SELMELIO.Controls.WpfFlipPageControl.CornerOrigin.RightTop)//右页区域
                {
                    //最后一页
                    if (CurrentIndex == TotalPageCount - 1)
                    {
                        // On the last page there is nothing further, so the book holds a single
                        // sheet with the current page and UsedCount 1.
                        BookPageControl bp = new BookPageControl();
                        this.myBook.Items.Add(bp);

                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                        (this.myBook.Items[0] as BookPageControl).ImagePath = image3Path;

                        this.myBook.CurrentSheetIndex = 0;
                        this.myBook.UsedCount = 1;
                    }
                    else
                    {
                        // Three sheets are always created, but UsedCount counts only those that
                        // got an image: sheet 0 holds the current page, sheets 1 and 2 the one and
                        // two pages before it. Example: CurrentIndex 1 fills sheets 0 and 1 with
                        // pages 1 and 0, leaves sheet 2 without an image, and ends with UsedCount
                        // 2.
                        SetContent(3);
                        this.myBook.UsedCount = 0;
                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                        (this.myBook.Items[0] as BookPageControl).ImagePath = image3Path;
                        this.myBook.UsedCount++;

                        if (CurrentIndex - 1 >= 0)
                        {
                            this.image2Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 1, dir, factor);
                            (this.myBook.Items[1] as BookPageControl).ImagePath = image2Path;
                            this.myBook.UsedCount++;
                        }
                        if (CurrentIndex - 2 >= 0)
                        {
                            this.image1Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 2, dir, factor);
                            (this.myBook.Items[2] as BookPageControl).ImagePath = image1Path;
                            this.myBook.UsedCount++;
                        }
                        this.myBook.CurrentSheetIndex = 0;
                    }
                }
                else//左页区域
                {
                    //第一页
                    if (CurrentIndex == 0)
                    {
                        // On the first page the left corner has no earlier page, so only the
                        // current page is loaded into one sheet.
                        BookPageControl bp = new BookPageControl();
                        this.myBook.Items.Add(bp);

                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                        (this.myBook.Items[0] as BookPageControl).ImagePath = image3Path;
                        this.myBook.CurrentSheetIndex = 0;
                        this.myBook.UsedCount = 1;
                    }
                    else
                    {
                        // Mirrors the right-page case with the pages after the current one: sheet
                        // 0 is CurrentIndex, sheets 1 and 2 are CurrentIndex + 1 and + 2 when they
                        // exist. Example: 5 pages at CurrentIndex 3 fills sheets 0 and 1 with
                        // pages 3 and 4 and ends with UsedCount 2.
                        SetContent(3);
                        this.myBook.UsedCount = 0;

                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                        (this.myBook.Items[0] as BookPageControl).ImagePath = image3Path;
                        this.myBook.UsedCount++;

                        if (CurrentIndex + 1 <= TotalPageCount - 1)
                        {
                            this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor);
                            (this.myBook.Items[1] as BookPageControl).ImagePath = image3Path;
                            this.myBook.UsedCount++;
                        }
                        if (CurrentIndex + 2 <= TotalPageCount - 1)
                        {
                            this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 2, dir, factor);
                            (this.myBook.Items[2] as BookPageControl).ImagePath = image3Path;
                            this.myBook.UsedCount++;
                        }
                        this.myBook.CurrentSheetIndex = 0;
                    }
                }
            }
            else //双页模式
            {
                // && binds tighter than ||, so this reads TotalPageCount <= 6 || (CurrentIndex + 3
                // >= TotalPageCount && CurrentIndex != TotalPageCount - 2); it covers short
                // documents and the spreads near the end other than the one at TotalPageCount - 2.
                // Every later branch therefore runs only with more than six pages.
                if (TotalPageCount <= 6 || CurrentIndex + 3 >= TotalPageCount && CurrentIndex != TotalPageCount - 2)//总页数不超过6，或奇数总页数的最后两版
                {
                    // At most six sheets are created; up to two pages before and three after
                    // CurrentIndex are packed from sheet 0 with no gaps, and i counts the sheets
                    // filled.
                    SetContent(System.Math.Min(TotalPageCount, 6));

                    int i = 0;
                    if (CurrentIndex - 2 >= 0)
                    {
                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 2, dir, factor);
                        (this.myBook.Items[i] as BookPageControl).ImagePath = image3Path;
                        i++;
                    }
                    if (CurrentIndex - 1 >= 0)
                    {
                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 1, dir, factor);
                        (this.myBook.Items[i] as BookPageControl).ImagePath = image3Path;
                        i++;
                    }

                    this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                    (this.myBook.Items[i] as BookPageControl).ImagePath = image3Path;
                    // The current page's sheet becomes the current sheet, at position 0, 1 or 2
                    // depending on how many earlier pages exist.
                    this.myBook.CurrentSheetIndex = i;
                    i++;

                    if (CurrentIndex + 1 < TotalPageCount)
                    {
                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor);
                        (this.myBook.Items[i] as BookPageControl).ImagePath = image3Path;
                        i++;
                    }
                    if (CurrentIndex + 2 < TotalPageCount)
                    {
                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 2, dir, factor);
                        (this.myBook.Items[i] as BookPageControl).ImagePath = image3Path;
                        i++;
                    }
                    if (CurrentIndex + 3 < TotalPageCount)
                    {
                        this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 3, dir, factor);
                        (this.myBook.Items[i] as BookPageControl).ImagePath = image3Path;
                        i++;
                    }

                    // Example: 11 pages at CurrentIndex 8 load pages 6 to 10 into sheets 0 to 4,
                    // with current sheet 2 and UsedCount 5; 4 pages at CurrentIndex 0 load pages 0
                    // to 3, with current sheet 0 and UsedCount 4.
                    this.myBook.UsedCount = i;
                }
                else if (CurrentIndex == TotalPageCount - 2)//当前显示最后一页
                {
                    // Last spread: four sheets hold pages CurrentIndex - 2 through CurrentIndex +
                    // 1, and sheet 3 is made current. Example: 10 pages at CurrentIndex 8 load
                    // pages 6 to 9.
                    SetContent(4);

                    this.image5Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 2, dir, factor);
                    (this.myBook.Items[0] as BookPageControl).ImagePath = image5Path;
                    this.image6Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 1, dir, factor);
                    (this.myBook.Items[1] as BookPageControl).ImagePath = image6Path;
                    this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                    (this.myBook.Items[2] as BookPageControl).ImagePath = image3Path;
                    this.image4Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor);
                    (this.myBook.Items[3] as BookPageControl).ImagePath = image4Path;

                    this.myBook.UsedCount = 4;
                    this.myBook.CurrentSheetIndex = 3;
                }
                else if (CurrentIndex == 0)//当前显示第一页
                {
                    // First spread of a document with more than six pages, so pages 0 to 3 all
                    // exist and fill four sheets from sheet 0.
                    SetContent(4);
                    this.myBook.UsedCount = 4;
                    this.image2Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                    (this.myBook.Items[0] as BookPageControl).ImagePath = image2Path;
                    this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor);
                    (this.myBook.Items[1] as BookPageControl).ImagePath = image3Path;
                    this.image4Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 2, dir, factor);
                    (this.myBook.Items[2] as BookPageControl).ImagePath = image4Path;
                    this.image5Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 3, dir, factor);
                    (this.myBook.Items[3] as BookPageControl).ImagePath = image5Path;

                    this.myBook.CurrentSheetIndex = 0;
                }
                else if(CurrentIndex - 2 >= 0 && CurrentIndex + 3 < TotalPageCount)//判断左右两边是否在总页数内
                {
                    // General case: six sheets hold pages CurrentIndex - 2 to CurrentIndex + 3,
                    // with the current page at sheet 2. Example: 20 pages at CurrentIndex 10 load
                    // pages 8 to 13.
                    SetContent(6);

                    this.image1Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 2, dir, factor);
                    (this.myBook.Items[0] as BookPageControl).ImagePath = image1Path;
                    this.image2Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex - 1, dir, factor);
                    (this.myBook.Items[1] as BookPageControl).ImagePath = image2Path;
                    this.image3Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex, dir, factor);
                    (this.myBook.Items[2] as BookPageControl).ImagePath = image3Path;
                    this.image4Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 1, dir, factor);
                    (this.myBook.Items[3] as BookPageControl).ImagePath = image4Path;
                    this.image5Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 2, dir, factor);
                    (this.myBook.Items[4] as BookPageControl).ImagePath = image5Path;
                    this.image6Path = this.PageReader.ExportPdfToFlipPng(CurrentIndex + 3, dir, factor);
                    (this.myBook.Items[5] as BookPageControl).ImagePath = image6Path;

                    this.myBook.UsedCount = 6;
                    this.myBook.CurrentSheetIndex = 2;
                }
            }

            // The mode and the chosen corner are handed to the book only after its sheets and
            // counts are set.
            this.myBook.IsSingleModel = this.IsSingleModel;
            this.myBook.RefreshSheetsContent(corner);

            // Without auto flip only the sheets are prepared, and visibility is left unchanged
            // here.
            if (isAutoFlipPage)
            {
                // 若有正在加载的 则停止
                if (isProcessing)
                    return;
                // The flag blocks a second auto flip until the first task's continuation runs; the
                // sheets above have already been rebuilt even when a call returns early at the
                // check.
                isProcessing = true;
                Task.Factory.StartNew(() =>
                {
                    // The animation calls act on the book, so they are marshalled back to the UI
                    // thread; both directions pass the same arguments.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (isGoToNext)
                        {
                            this.myBook.AnimateToNextPage(false, 1000);
                        }
                        else
                        {
                            this.myBook.AnimateToPreviousPage(false, 1000);
                        }
                    }));
                }).ContinueWith(t =>
                {
                    // A continuation without options runs however the task ended, so the flag is
                    // released even if the invoke threw.
                    isProcessing = false;
                });
                // Made visible only on the auto-flip path; HideFlipPage hides it again after the
                // turn.
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 隐藏翻页图
        /// </summary>
        private void HideFlipPage()
        {
            // Clearing drops the sheets and their image paths, so the next ShowFlipPage starts
            // from an empty book.
            this.myBook.Items.Clear();
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Both turn directions end the same way: the book is hidden first, then the new index is
        /// reported.
        /// </summary>
        private void myBook_OnLeftPageTurned(object sender, EventArgs e)
        {
            HideFlipPage();
            PageTurned();
        }

        private void PageTurned()
        {
            // The reported index is computed from CurrentIndex and the stored direction, not read
            // from the book. Example: in double mode at CurrentIndex 4 a forward turn reports 6
            // and a backward turn 2; in single mode they report 5 and 3.
            if (IsSingleModel)
            {
                if (isGoToNext)
                {
                    // The sender is null here too; the page index travels only in the event args.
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
        private void myBook_OnRightPageTurned(object sender, EventArgs e)
        {
            HideFlipPage();
            PageTurned();
        }
        /// <summary>
        /// Same hide-and-report sequence as the two book handlers, but taking routed event args.
        /// </summary>
        private void myBook_PageTurned(object sender, RoutedEventArgs e)
        {
            HideFlipPage();
            PageTurned();
        }

        #endregion

    }
    /// <summary>
    /// 翻页动画参数
    /// </summary>
    public class PageTurnedEventArgs : EventArgs
    {
        /// <summary>
        /// 页索引
        /// </summary>
        public int PageIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Carries the target page index computed by PageTurned.
        /// </summary>
        public PageTurnedEventArgs(int pageIndex)
        {
            this.PageIndex = pageIndex;
        }
    }
}
