/*
 * Slides a side panel in from the right edge to list audit resources for the current textbook
 * pages, and sends the reader to a page when an entry is clicked. AutoSetAuditWindowPos sizes the
 * window and places it just past totalWidth, then animates its Left inward. After a short delay it
 * asks the view model, which is also the DataContext, to load result page 1. The view model
 * reports back through SetPagingData, and the paging control drives ChangePage; both callbacks are
 * wired in the Loaded handler. Column headers cycle the sort flags. Entry clicks invoke
 * GotoPagePos and then slide the panel out with HideAuditWin, which hides the window once the
 * animation has had time to run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using lanvoto.reader.View.Textbook;
using lanvoto.utility.View;
using lanvoto.models;
using lanvoto.reader.TextbookUtils;
using System.Windows.Input;
using lanvoto.reader.ViewModel;
using SELMELIO.Utilities;
using SELMELIO.Logs;
using SELMELIO.Threading;


namespace lanvoto.reader.View
{
    /// <summary>
    /// AuditResourcesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditResourcesWindow : SDKBaseWindow
    {
        /// <summary>
        /// Holds the textbook id, page numbers, paging state, sort flags and resource list; it is
        /// set as DataContext in the constructor so the XAML binds to it.
        /// </summary>
        private lanvoto.reader.ViewModel.AuditingResourceViewModel auditingResourceViewModel = new lanvoto.reader.ViewModel.AuditingResourceViewModel();

        /// <summary>
        /// Slide-in animation, built on the first show and reused afterwards with new From and To
        /// values.
        /// </summary>
        private Storyboard storyboard;

        /// <summary>
        /// Slide-out animation, built on the first hide and reused in the same way.
        /// </summary>
        private Storyboard storyboard2;

        public AuditResourcesWindow()
        {
            InitializeComponent();
            this.DataContext = auditingResourceViewModel;

            this.Loaded += AuditResourcesWindow_Loaded;
        }

        /// <summary>
        /// Stores the textbook and page numbers on the view model only; nothing is loaded until a
        /// refresh is requested.
        /// </summary>
        public AuditResourcesWindow(string tbId, int pageNumLeft, int pageNumRight, bool isDoubleSheet = true)
            : this()
        {
            auditingResourceViewModel.TextBookId = tbId;
            auditingResourceViewModel.CurrentTextBookPageNum = pageNumLeft;
            auditingResourceViewModel.CurrentTextBookRightPageNum = pageNumRight;
            auditingResourceViewModel.IsDoubleSheet = isDoubleSheet;
        }

        /// <summary>
        /// The callbacks are wired on Loaded, after InitializeComponent has created
        /// ucPagingControl.
        /// </summary>
        void AuditResourcesWindow_Loaded(object sender, RoutedEventArgs e)
        {
            auditingResourceViewModel.SetPagingControlCallBack = SetPagingData;
            ucPagingControl.PageIndexChanngedCallBack = ChangePage;
        }

        /// <summary>
        /// Set by the owner to move the reader to a page. It receives the page number and the
        /// clicked resource, or null when only a page number was clicked. Every click handler
        /// checks it for null before calling it.
        /// </summary>
        public Action<int, NgRes> GotoPagePos;



        private void datagridLst_LoadingRow(object sender, DataGridRowEventArgs e)
        {
        }


        /// <summary>
        /// Called by the paging control with the chosen page; the view model then reloads that page
        /// of results.
        /// </summary>
        private void ChangePage(int nPagNum)
        {
            auditingResourceViewModel.CurPageNum = nPagNum;
            auditingResourceViewModel.RefreshResourceData();
        }

        /// <summary>
        /// Callback the view model uses after loading; it is marshaled with BeginInvoke so it can
        /// be called from any thread. With TotlePage 0 the pager is hidden and the no-data message
        /// is shown; Hidden keeps the pager's layout space.
        /// </summary>
        private void SetPagingData()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ucPagingControl.TotalPages = auditingResourceViewModel.TotlePage;
                    ucPagingControl.CurrentPage = auditingResourceViewModel.CurPageNum;
                    ucPagingControl.SetbuttonColor();
                    if (auditingResourceViewModel.TotlePage > 0)
                    {
                        ucPagingControl.Visibility = Visibility.Visible;
                        auditingResourceViewModel.ShowNoDataMessage = false;
                    }
                    else
                    {
                        ucPagingControl.Visibility = Visibility.Hidden;
                        auditingResourceViewModel.ShowNoDataMessage = true;
                    }
                }));
        }

        /// <summary>
        /// Queues the refresh on the application dispatcher so callers on other threads can use it;
        /// the call returns before any data is loaded.
        /// </summary>
        public void RefreshResourceData(string tbId, int pageNumLeft, int pageNumRight, bool isDoubleSheet = true)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    auditingResourceViewModel.RefreshResourceData(tbId, pageNumLeft, pageNumRight, isDoubleSheet);
                }));
        }

        /// <summary>
        /// Sort cycle for the title column: ascending becomes descending, descending becomes
        /// ascending, and an unsorted column starts ascending. InitSort clears every column's flags
        /// first, so at most one sort flag is set. The time and size handlers below follow the same
        /// pattern.
        /// </summary>
        private void gridSortTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var isAsc = auditingResourceViewModel.TitleSortAsc;
            var isDesc = auditingResourceViewModel.TitleSortDesc;
            InitSort();
            if (isAsc)
            {
                auditingResourceViewModel.TitleSortDesc = true;
            }
            else if (isDesc)
            {
                auditingResourceViewModel.TitleSortAsc = true;
            }
            else
            {
                auditingResourceViewModel.TitleSortAsc = true;
            }
            // Marks the click as handled so it does not bubble up to parent elements.
            e.Handled = true;
        }

        private void gridPos_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var isAsc = auditingResourceViewModel.TimeSortAsc;
            var isDesc = auditingResourceViewModel.TimeSortDesc;
            InitSort();
            if (isAsc)
            {
                auditingResourceViewModel.TimeSortDesc = true;
            }
            else if (isDesc)
            {
                auditingResourceViewModel.TimeSortAsc = true;
            }
            else
            {
                auditingResourceViewModel.TimeSortAsc = true;
            }
            e.Handled = true;
        }

        private void gridSortSize_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var isAsc = auditingResourceViewModel.SizeSortAsc;
            var isDesc = auditingResourceViewModel.SizeSortDesc;
            InitSort();
            if (isAsc)
            {
                auditingResourceViewModel.SizeSortDesc = true;
            }
            else if (isDesc)
            {
                auditingResourceViewModel.SizeSortAsc = true;
            }
            else
            {
                auditingResourceViewModel.SizeSortAsc = true;
            }

            e.Handled = true;
        }

        /// <summary>
        /// A change of sort restarts at result page 1 and zeroes the page count before reloading.
        /// Failures are logged and not passed on to the UI.
        /// </summary>
        private void rabtnSort_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                auditingResourceViewModel.CurPageNum = 1;
                auditingResourceViewModel.TotlePage = 0;
                auditingResourceViewModel.RefreshResourceData();
            }
            catch (Exception ex)
            {
                SELMELIO.Logs.LogHelper.Instance.Error("我的资源排序失败。" + ex.ToString());
            }
        }

        /// <summary>
        /// Clears all six sort flags; each click handler reads the old flags before calling this.
        /// </summary>
        private void InitSort()
        {
            auditingResourceViewModel.TitleSortAsc = false;
            auditingResourceViewModel.TitleSortDesc = false;
            auditingResourceViewModel.TimeSortAsc = false;
            auditingResourceViewModel.TimeSortDesc = false;
            auditingResourceViewModel.SizeSortAsc = false;
            auditingResourceViewModel.SizeSortDesc = false;
        }

        private void btn_Detail_Click(object sender, RoutedEventArgs e)
        {

          
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// 根据当前是否为双栏，左右页码，
        /// 设置总屏幕宽度 totalWidth
        /// 及当前页面左侧距离 left，宽度width，高度 height，页面所在上方 top，计算后进行设置
        /// </summary>
        public void AutoSetAuditWindowPos(string tbId, int pageNumLeft, int pageNumRight, bool isDoubleSheet, double width, double height, double totalWidth)
        {
            if (this != null)
            {
                // totalWidth is kept for HideStoryStart, which slides the window back to
                // totalWidth + 10. For example, totalWidth 1920, width 400 and height 1080 give
                // Height 1070, Top 5 and Left 1930, then an animation from 1930 to 1530.
                this.totalWidth = totalWidth;
                // The old list is cleared at once, so entries from the previous pages are not
                // shown while the panel slides in.
                auditingResourceViewModel.AuditModelList.Clear();
                auditingResourceViewModel.TextBookId = tbId;
                this.Height = height - 10;
                this.Width = width;
                this.Left = totalWidth + 10;
                this.Top = 5;

                this.ShowStoryStart(this.Left, this.Left - width);
                // Waits 500 ms on a background task, then sets the page numbers and reloads result
                // page 1 on the UI thread; errors are logged, not rethrown.
                TaskEx.Run(delegate()
                {
                    System.Threading.Thread.Sleep(500);
                    this.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        if (this == null)
                        {
                            return;
                        }
                        try
                        {
                            auditingResourceViewModel.CurrentTextBookPageNum = pageNumLeft;
                            auditingResourceViewModel.CurrentTextBookRightPageNum = pageNumRight;
                            auditingResourceViewModel.IsDoubleSheet = isDoubleSheet;
                            auditingResourceViewModel.CurPageNum = 1;
                            auditingResourceViewModel.RefreshResourceData();
                        }
                        catch (Exception ex)
                        {
                            SELMELIO.Logs.LogHelper.Instance.Error("审核资源刷新失败。" + ex.ToString());
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// Slides the panel out and hides it, and does nothing if the window is not visible. The
        /// hide runs 500 ms after the slide-out starts, which matches the slide's length, and it
        /// clears Owner before calling Hide.
        /// </summary>
        public void HideAuditWin()
        {
            this.Dispatcher.BeginInvoke(new Action(delegate()
            {
                if (this == null || !this.IsVisible)
                {
                    return;
                }
                this.HideStoryStart();
                TaskEx.Run(delegate()
                {
                    System.Threading.Thread.Sleep(500);
                    this.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        if (this == null)
                        {
                            return;
                        }
                        try
                        {
                            this.Owner = null;
                            this.Hide();
                        }
                        catch
                        {
                        }
                    }));
                });
            }));
        }


        /// <summary>
        /// Animates Window.Left from fromValue to toValue over one second with a cubic ease-out.
        /// Invoke runs this synchronously on the UI thread, and HoldEnd keeps Left at toValue after
        /// the storyboard ends.
        /// </summary>
        private void ShowStoryStart(double fromValue, double toValue)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (storyboard == null)
                {
                    VisualHelper.GetTransformToDevice(this);

                    var doubleAnimation = new DoubleAnimation(
                        fromValue,
                        toValue,
                        new Duration(TimeSpan.FromSeconds(1)));
                    doubleAnimation.AutoReverse = false;
                    var easing4 = new CubicEase { EasingMode = EasingMode.EaseOut };
                    doubleAnimation.EasingFunction = easing4;
                    doubleAnimation.FillBehavior = FillBehavior.HoldEnd;

                    storyboard = new Storyboard();
                    // When the slide-in ends, the window is activated so that it takes focus.
                    storyboard.Completed += (a1, a2) =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Activate();
                            }));
                    };
                    storyboard.Children.Add(doubleAnimation);

                    // WPF spends the first 20% of the timeline accelerating and the last 10%
                    // decelerating, on top of the easing function.
                    storyboard.AccelerationRatio = .2d;
                    storyboard.DecelerationRatio = .1d;

                    Storyboard.SetTarget(doubleAnimation, this);
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Window.LeftProperty));
                    storyboard.Begin();
                }
                else
                {
                    // Reuses the stored animation; it is the only child ever added, so the cast
                    // holds.
                    var showAnimation = (DoubleAnimation)storyboard.Children[0];
                    showAnimation.From = fromValue;
                    showAnimation.To = toValue;
                    storyboard.Begin();
                }
            }));
        }

        /// <summary>
        /// Slides Left from its current value to totalWidth + 10 over 500 ms with a cubic ease-in.
        /// From is read on each call, so the slide starts wherever the window currently is.
        /// </summary>
        internal void HideStoryStart()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (storyboard2 == null)
                {
                    VisualHelper.GetTransformToDevice(this);

                    var doubleAnimation = new DoubleAnimation(
                        this.Left,
                        totalWidth + 10,
                        new Duration(TimeSpan.FromMilliseconds(500)));
                    doubleAnimation.AutoReverse = false;
                    var easing3 = new CubicEase { EasingMode = EasingMode.EaseIn };
                    doubleAnimation.EasingFunction = easing3;
                    doubleAnimation.FillBehavior = FillBehavior.HoldEnd;

                    storyboard2 = new Storyboard();
                    storyboard2.Children.Add(doubleAnimation);

                    storyboard2.AccelerationRatio = .2d;
                    storyboard2.DecelerationRatio = .1d;

                    Storyboard.SetTarget(doubleAnimation, this);
                    Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Window.LeftProperty));
                    storyboard2.Begin();
                }
                else
                {
                    var hideAnimation = (DoubleAnimation)storyboard2.Children[0];
                    hideAnimation.From = this.Left;
                    hideAnimation.To = totalWidth + 10;
                    storyboard2.Begin();
                }

            }));
        }




        /// <summary>
        /// Clicking a resource title jumps to that resource's page; a resource without a PageNum
        /// does nothing and leaves the panel open.
        /// </summary>
        private void tb_ResTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var obj = sender as TextBlock;
            if (obj == null || obj.DataContext == null)
            {
                return;
            }
            var model = obj.DataContext as NgRes;
            if (model.PageNum == null)
            {
                return;
            }
            var pageNum = model.PageNum.Value;
            if (GotoPagePos != null)
            {
                GotoPagePos(pageNum, model);
            }
            this.HideAuditWin();
        }

        /// <summary>
        /// Width passed to AutoSetAuditWindowPos; the hidden position is totalWidth + 10.
        /// </summary>
        private double totalWidth;


        /// <summary>
        /// Page-number cells carry the number as text, and TryParse leaves 0 when it fails, so "12"
        /// gives 12 and "abc" gives 0.
        /// </summary>
        private void tb_NotPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var obj = sender as TextBlock;
            if (obj == null || obj.DataContext == null)
            {
                return;
            }
            int pageNum = 0;
            int.TryParse(obj.Text, out pageNum);

            if (GotoPagePos != null)
            {
                GotoPagePos(pageNum, null);
            }
            this.HideAuditWin();
        }

        /// <summary>
        /// Same as tb_NotPage_MouseLeftButtonDown, for the other page-number cell.
        /// </summary>
        private void tb_NGPage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var obj = sender as TextBlock;
            if (obj == null || obj.DataContext == null)
            {
                return;
            }
            int pageNum = 0;
            int.TryParse(obj.Text, out pageNum);

            if (GotoPagePos != null)
            {
                GotoPagePos(pageNum, null);
            }
            this.HideAuditWin();
        }

        /// <summary>
        /// This handler expects a DataGridCell as sender; it reads IndexStartPageNum from the row's
        /// AuditView and jumps there without passing a resource.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            var obj = sender as DataGridCell;
            if (obj == null || obj.DataContext == null)
            {
                return;
            }
            var obj2 = obj.DataContext as AuditView;
            int pageNum = obj2.IndexStartPageNum;

            if (GotoPagePos != null)
            {
                GotoPagePos(pageNum, null);
            }
            this.HideAuditWin();
        }
        
    }
}
