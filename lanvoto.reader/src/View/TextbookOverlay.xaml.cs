/*
 * Draws an overlay above a textbook reader. It converts screen or device coordinates into its own
 * canvas space to place crosshair lines, warning rectangles, page outlines and audit panels, and
 * it passes button clicks to the host through public events and Action delegates. The audit
 * features work only when CommonParamter.Instance.IsInternalUse is set, which also makes the root
 * canvas visible. In that mode, a click in either audit detail control reaches ViewResWithState,
 * which lays BlingUserControl highlights over the PDF positions of one result list; each highlight
 * removes itself on hover. The host must pass page corner points to ResetPageControl and
 * UpdatePageRect so the panels line up with the pages, and every close request reaching OnClosing
 * is cancelled.
 */
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using lanvoto.reader.View.Textbook;
using lanvoto.reader.View.UserControls;
using lanvoto.reader.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace lanvoto.reader.View
{
    /// <summary>
    /// TextbookOverlay.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookOverlay : WindowOverlay
    {
        /// <summary>
        /// Receives true from the right page button or from a page grid whose Tag is "1", and false
        /// from the left page button or any other non-null Tag.
        /// </summary>
        public Action<bool> WhenTurnPageClickHandler;
        /// <summary>
        /// Called with the side recorded in isLeftPageClick and an audit state: 1 for a button
        /// tagged "1", 2 for one tagged "0", and 0 for any other tag.
        /// </summary>
        public Action<bool, int> AuditActionHandler;
        public Action<bool> OnMouseEnterOrLeave;
        /// <summary>
        /// Raised with no arguments when the border handled by Border_MouseLeftButtonDown is
        /// pressed.
        /// </summary>
        public Action SetAllPageAuditedHandler;
        private bool isEnter = false;
        /// <summary>
        /// Written when an audit grid is pressed and read later by Button_Click, so that press must
        /// come before the audit button click for the correct side to be reported.
        /// </summary>
        private bool isLeftPageClick;//false为右侧页面

        /// <summary>
        /// 大小窗口占位Rect
        /// </summary>
        public Rectangle ThumbWinPlaceTarget
        {
            get { return thumbWinPlaceTarget; }
        }

        /// <summary>
        /// Taken from SearchWindow.SingleInstance, and used here only to clear search results.
        /// </summary>
        public SearchWindow mSearchWindow = SearchWindow.SingleInstance();

        public event EventHandler OnGotoNextPage;

        public event EventHandler OnGotoPrePage;

        public event EventHandler OnTextSearch;

        public event EventHandler OnMinimize;

        public event EventHandler OnExit;

        private double mScreenWidth = SystemParameters.PrimaryScreenWidth;
        private double mScreenHeight = SystemParameters.PrimaryScreenHeight;

        public TextbookOverlay()
        {
            InitializeComponent();

            // The crosshair canvas starts collapsed and appears only after ShowLine.
            HideLine();

            // Line lengths depend on ActualWidth and ActualHeight, which are only meaningful once
            // layout has run, so they are set in the Loaded handler.
            this.Loaded += TextbookOverlay_Loaded;
            // Clicks in both audit detail controls lead to the same highlight routine, which then
            // decides which side to use.
            leftAuditDetailUC.ClickViewResWithState = ViewResWithState;
            rightAuditDetailUC.ClickViewResWithState = ViewResWithState;

            // Only internal use makes root visible here; otherwise root keeps the visibility it
            // was given in XAML.
            if (CommonParamter.Instance.IsInternalUse)
            {
                root.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Static, so the lock is shared by every overlay instance, not just this one.
        /// </summary>
        private static object addViewLocker = new object();
        /// <summary>
        /// Replaces the current highlights with one for each result in a list: state 0 picks
        /// ResUnChecked, state 2 picks ResNoAudited, and any other state picks nothing. The old
        /// highlights are removed first, so an early return still leaves the page cleared.
        /// </summary>
        private void ViewResWithState(object obj, int state)
        {
            if (!CommonParamter.Instance.IsInternalUse) return;
            lock (addViewLocker)
            {
                blingUserControls.ForEach(c => root.Children.Remove(c));
                blingUserControls.Clear();

                // The clicked element must be a Run whose DataContext is an AuditNQResDetail. That
                // item serves only to pick a side, and the side's control then supplies the item
                // that is actually used.
                if (!(obj is Run)) return;
                Run stockName = obj as Run;
                if (stockName.DataContext == null) return;
                AuditNQResDetail item = stockName.DataContext as AuditNQResDetail;
                if (item == null) return;
                if (item.IsLeftPage)
                {
                    item = leftAuditDetailUC.DataContext as AuditNQResDetail;
                }
                else
                {
                    item = rightAuditDetailUC.DataContext as AuditNQResDetail;
                }
                if (item == null) return;
                List<AuditRes_List> source = null;
                switch (state)
                {
                    case 0:
                        source = item.ResUnChecked; break;
                    case 2:
                        source = item.ResNoAudited; break;
                }
                // A null or empty list returns here, and the earlier highlights have already been
                // removed.
                if (source == null || source.Count == 0) return;

                source.ForEach(r =>
                {
                    // Turns the result's PDF position and page into a screen rectangle; results
                    // that cannot be mapped are skipped and the loop continues.
                    var screenPoint = BaseBookReader.Instance.GetScreenPointByPdfPoint(r.position, r.page);
                    if (screenPoint == null) return;
                    // Both corners are converted into root coordinates, and the size uses absolute
                    // differences, so corner order does not matter. For example, with root at the
                    // screen origin and no scaling, Start (100,200) and End (160,220) give a 60×20
                    // highlight at (100,200).
                    Point leftTopPoint = root.PointFromScreen(screenPoint.Start);
                    Point leftBottomPoint = root.PointFromScreen(screenPoint.End);
                    BlingUserControl bling = new BlingUserControl();
                    bling.Width = Math.Abs(leftTopPoint.X - leftBottomPoint.X);
                    bling.Height = Math.Abs(leftBottomPoint.Y - leftTopPoint.Y);
                    // Hovering a highlight removes it, so each one disappears the first time the
                    // pointer crosses it.
                    bling.MouseEnter += Hide7RemoveControl;
                    root.Children.Add(bling);
                    // A ZIndex is set only when ex_linksort is above 1; other highlights keep the
                    // default order, where later children draw on top.
                    if (r.ex_linksort > 1)
                    {
                        bling.SetValue(Panel.ZIndexProperty, r.ex_linksort);
                    }
                    blingUserControls.Add(bling);
                    bling.SetValue(Canvas.LeftProperty, leftTopPoint.X);
                    bling.SetValue(Canvas.TopProperty, leftTopPoint.Y);
                });
            }
        }

        /// <summary>
        /// Does nothing unless IsInternalUse is set. Otherwise it removes the same highlights as
        /// ViewResWithState but does not take addViewLocker.
        /// </summary>
        internal void ClearBlingControls()
        {
            if (!CommonParamter.Instance.IsInternalUse) return;
            if (blingUserControls.Count > 0)
            {
                blingUserControls.ForEach(c => root.Children.Remove(c));
                blingUserControls.Clear();
            }
        }

        /// <summary>
        /// Unsubscribes before removing, so the detached highlight keeps no handler pointing back
        /// to this overlay. Marking the event handled stops it from bubbling further.
        /// </summary>
        private void Hide7RemoveControl(object sender, MouseEventArgs e)
        {
            if (!(sender is BlingUserControl)) return;
            BlingUserControl bling = sender as BlingUserControl;
            if (bling == null) return;
            bling.MouseEnter -= Hide7RemoveControl;
            root.Children.Remove(bling);
            if (blingUserControls.Contains(bling)) blingUserControls.Remove(bling);
            e.Handled = true;
        }

        /// <summary>
        /// Tracks every highlight currently on root; the add and remove paths above keep this list
        /// and root.Children in step.
        /// </summary>
        private List<BlingUserControl> blingUserControls = new List<BlingUserControl>();

        private void TextbookOverlay_Loaded(object sender, RoutedEventArgs e)
        {
            horizontalLine.X2 = this.ActualWidth;
            verticalLine.Y2 = this.ActualHeight;
        }

        /// <summary>
        /// Takes a point in device pixels and passes it through the transform from
        /// VisualHelper.GetTransformFromDevice. Only the horizontal line's Top and the vertical
        /// line's Left change, so the two lines cross at that point; if the transform scales by
        /// 1/1.5, (300,150) lands at (200,100).
        /// </summary>
        public void SetLinePos(double x, double y)
        {
            var transform = VisualHelper.GetTransformFromDevice(this);
            var point = transform.Transform(new Point(x, y));
            Canvas.SetTop(horizontalLine, point.Y);
            Canvas.SetLeft(verticalLine, point.X);
        }

        /// <summary>
        /// Moves the second warning rectangle and shows it. Its size is not touched here, so it
        /// keeps whatever size it was given in XAML.
        /// </summary>
        public void SetHotWaringTextRect(double x, double y)
        {
            var transform = VisualHelper.GetTransformFromDevice(this);
            var point = transform.Transform(new Point(x, y));
            Canvas.SetTop(hotWaringRect2, point.Y);
            Canvas.SetLeft(hotWaringRect2, point.X);

            hotWaringRect2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The position is transformed from device units, but width and height are applied as
        /// given, so callers must pass the size in overlay units.
        /// </summary>
        public void SetHotWaringRect(double x, double y, double width, double height)
        {
            var transform = VisualHelper.GetTransformFromDevice(this);
            var point = transform.Transform(new Point(x, y));

            hotWaringRect.Width = width;
            hotWaringRect.Height = height;
            Canvas.SetTop(hotWaringRect, point.Y);
            Canvas.SetLeft(hotWaringRect, point.X);

            hotWaringRect.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Resets the first warning rectangle to 100×100 as it is hidden, so a later
        /// SetHotWaringRect call always sets its size again.
        /// </summary>
        public void HideWaringRect()
        {
            hotWaringRect.Width = 100;
            hotWaringRect.Height = 100;
            hotWaringRect.Visibility = Visibility.Collapsed;

            hotWaringRect2.Visibility = Visibility.Collapsed;
        }

        public void HideLine()
        {
            maincanvas.Visibility = Visibility.Collapsed;
        }

        public void ShowLine()
        {
            // Visibility is only written when it actually changes, so repeated calls during mouse
            // movement do nothing.
            if (maincanvas.Visibility != Visibility.Visible)
            {
                maincanvas.Visibility = Visibility.Visible;
            }
        }

        public void RefreshWinPosition()
        {
            RefreshPosition();
        }

        /// <summary>
        /// Clears results only when the shared search window exists and already has a DataContext.
        /// </summary>
        public void ClearSearchWindowData()
        {
            if (mSearchWindow != null && mSearchWindow.DataContext != null)
            {
                mSearchWindow.ClearSearchWindow();
            }
        }

        /// <summary>
        /// Hosts the caller's controller content inside the overlay's controller element.
        /// </summary>
        public void SetTextbookController(ContentControl control)
        {
            controller.Content = control;
        }

        /// <summary>
        /// Collapses all ten left and right operation buttons; it gives the same result as
        /// HideOperationBtn(false).
        /// </summary>
        public void HideOperationBtn()
        {
            this.BtnLeftPrePage.Visibility = Visibility.Collapsed;
            this.BtnLeftNextPage.Visibility = Visibility.Collapsed;
            this.BtnLeftSearch.Visibility = Visibility.Collapsed;
            this.BtnLeftMinimize.Visibility = Visibility.Collapsed;
            this.BtnLeftExit.Visibility = Visibility.Collapsed;
            this.BtnRightPrePage.Visibility = Visibility.Collapsed;
            this.BtnRightNextPage.Visibility = Visibility.Collapsed;
            this.BtnRightSearch.Visibility = Visibility.Collapsed;
            this.BtnRightMinimize.Visibility = Visibility.Collapsed;
            this.BtnRightExit.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Despite the name, true makes all ten buttons visible and false collapses them.
        /// </summary>
        public void HideOperationBtn(bool showFlg)
        {
            if (showFlg)
            {
                this.BtnLeftPrePage.Visibility = Visibility.Visible;
                this.BtnLeftNextPage.Visibility = Visibility.Visible;
                this.BtnLeftSearch.Visibility = Visibility.Visible;
                this.BtnLeftMinimize.Visibility = Visibility.Visible;
                this.BtnLeftExit.Visibility = Visibility.Visible;
                this.BtnRightNextPage.Visibility = Visibility.Visible;
                this.BtnRightPrePage.Visibility = Visibility.Visible;
                this.BtnRightSearch.Visibility = Visibility.Visible;
                this.BtnRightMinimize.Visibility = Visibility.Visible;
                this.BtnRightExit.Visibility = Visibility.Visible;
            }
            else
            {
                this.BtnLeftPrePage.Visibility = Visibility.Collapsed;
                this.BtnLeftNextPage.Visibility = Visibility.Collapsed;
                this.BtnLeftSearch.Visibility = Visibility.Collapsed;
                this.BtnLeftMinimize.Visibility = Visibility.Collapsed;
                this.BtnLeftExit.Visibility = Visibility.Collapsed;
                this.BtnRightNextPage.Visibility = Visibility.Collapsed;
                this.BtnRightPrePage.Visibility = Visibility.Collapsed;
                this.BtnRightSearch.Visibility = Visibility.Collapsed;
                this.BtnRightMinimize.Visibility = Visibility.Collapsed;
                this.BtnRightExit.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The left and right buttons raise the same events, passing the clicked button as sender
        /// so subscribers can tell the two sides apart.
        /// </summary>
        private void BtnLeftPrePage_OnClick(object sender, RoutedEventArgs e)
        {
            OnGotoPrePage?.Invoke(sender, e);
        }

        private void BtnLeftNextPage_Click(object sender, RoutedEventArgs e)
        {
            OnGotoNextPage?.Invoke(sender, e);
        }

        private void BtnLeftSearch_Click(object sender, RoutedEventArgs e)
        {
            OnTextSearch?.Invoke(sender, e);
        }

        private void BtnLeftMinimize_Click(object sender, RoutedEventArgs e)
        {
            OnMinimize?.Invoke(sender, e);
        }

        private void BtnLeftExit_Click(object sender, RoutedEventArgs e)
        {
            OnExit?.Invoke(sender, e);
        }

        private void BtnRightNextPage_Click(object sender, RoutedEventArgs e)
        {
            OnGotoNextPage?.Invoke(sender, e);
        }

        private void BtnRightPrePage_Click(object sender, RoutedEventArgs e)
        {
            OnGotoPrePage?.Invoke(sender, e);
        }

        private void BtnRightSearch_Click(object sender, RoutedEventArgs e)
        {
            OnTextSearch?.Invoke(sender, e);
        }

        private void BtnRightMinimize_Click(object sender, RoutedEventArgs e)
        {
            OnMinimize?.Invoke(sender, e);
        }

        private void BtnRightExit_Click(object sender, RoutedEventArgs e)
        {
            OnExit?.Invoke(sender, e);
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close request reaching this override is cancelled.
            e.Cancel = true;
        }

        private void popStackPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void popStackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing unless IsInternalUse is set. The sizes grow with scale: at 1.5 the detail
        /// panels are 510×60, the page audit controls 165×60, and the set-all box 300×60. The four
        /// screen points are converted into root coordinates first.
        /// </summary>
        public void ResetPageControl(Point leftTopPoint, Point leftBottomPoint, Point rightTopPoint, Point rightBottomPoint, double scale, bool isDoubleSheet = true)
        {
            leftTopPoint = root.PointFromScreen(leftTopPoint);
            leftBottomPoint = root.PointFromScreen(leftBottomPoint);
            rightTopPoint = root.PointFromScreen(rightTopPoint);
            rightBottomPoint = root.PointFromScreen(rightBottomPoint);
            double left = 0;

            if (CommonParamter.Instance.IsInternalUse)
            {
                leftAuditDetail.Width = 340 * scale;
                leftAuditDetail.Height = 40 * scale;
                // The left panels are nudged 3 units left; the page audit control sits 35 units
                // above the bottom point.
                leftAuditDetail.SetValue(Canvas.LeftProperty, leftTopPoint.X - 3);
                leftAuditDetail.SetValue(Canvas.TopProperty, leftTopPoint.Y);

                leftPageAuditControl.Width = 110 * scale;
                leftPageAuditControl.Height = 40 * scale;
                leftPageAuditControl.SetValue(Canvas.LeftProperty, leftBottomPoint.X - 3);
                leftPageAuditControl.SetValue(Canvas.TopProperty, leftBottomPoint.Y - 35);

                // Half the horizontal span between the two bottom points, which equals one page
                // width when two pages are shown.
                double width = Math.Abs(rightBottomPoint.X - leftBottomPoint.X) / 2;
                this.setAllAuditedViewBox.Width = 200 * scale;
                this.setAllAuditedViewBox.Height = 40 * scale;
                if (isDoubleSheet)
                {
                    rightAuditDetail.Width = 340 * scale;
                    rightAuditDetail.Height = 40 * scale;
                    // The right panels are right-aligned to the right top point, with a 10 unit
                    // overlap.
                    rightAuditDetail.SetValue(Canvas.LeftProperty, rightTopPoint.X - rightAuditDetail.Width + 10);
                    rightAuditDetail.SetValue(Canvas.TopProperty, leftTopPoint.Y);

                    rightPageAuditControl.Width = 110 * scale;
                    rightPageAuditControl.Height = 40 * scale;
                    rightPageAuditControl.SetValue(Canvas.LeftProperty, rightTopPoint.X - rightPageAuditControl.Width + 10);
                    rightPageAuditControl.SetValue(Canvas.TopProperty, rightBottomPoint.Y - 35);
                    // Centres the set-all box in the right half of the span. For example, bottom X
                    // values of 0 and 1000 with a box 200 wide give width 500 and left
                    // 0+500+(500−200)/2 = 650.
                    left = leftBottomPoint.X + width + (width - setAllAuditedViewBox.Width) / 2;
                    setAllAuditedViewBox.SetValue(Canvas.LeftProperty, left);
                }
                else
                {
                    // With one sheet, the box is centred across the whole span instead; the same
                    // numbers give (1000−200)/2 = 400. The right panels are not repositioned in
                    // this case.
                    width *= 2;
                    left = leftBottomPoint.X + (width - setAllAuditedViewBox.Width) / 2;
                    setAllAuditedViewBox.SetValue(Canvas.LeftProperty, left);
                }

                // width is reused here for the left page's height. A page from Y 0 to 800 with a
                // box 40 high gets top 0+(800−40)/2 = 380, which centres it vertically.
                width = Math.Abs(leftTopPoint.Y - leftBottomPoint.Y);
                left = leftTopPoint.Y + (width - setAllAuditedViewBox.Height) / 2;
                setAllAuditedViewBox.SetValue(Canvas.TopProperty, left);
            }
        }

        public void UpdatePageRect(Point leftTopPoint, Point leftBottomPoint, Point rightTopPoint, Point rightBottomPoint, double scale, bool isDoubleSheet = true)
        {
            // Both outlines are shown whether or not isDoubleSheet is set.
            leftPageRect.Visibility = rightPageRect.Visibility = Visibility.Visible;
            leftTopPoint = root.PointFromScreen(leftTopPoint);
            leftBottomPoint = root.PointFromScreen(leftBottomPoint);
            rightTopPoint = root.PointFromScreen(rightTopPoint);
            rightBottomPoint = root.PointFromScreen(rightBottomPoint);

            // Each outline is placed at its top point and spans the absolute differences to its
            // bottom point, so the top point must be the upper-left corner of the page.
            leftPageRect.Width = Math.Abs(leftTopPoint.X - leftBottomPoint.X);
            leftPageRect.Height = Math.Abs(leftTopPoint.Y - leftBottomPoint.Y);
            leftPageRect.SetValue(Canvas.LeftProperty, leftTopPoint.X);
            leftPageRect.SetValue(Canvas.TopProperty, leftTopPoint.Y);

            rightPageRect.Width = Math.Abs(rightBottomPoint.X - rightTopPoint.X);
            rightPageRect.Height = Math.Abs(rightTopPoint.Y - rightBottomPoint.Y);
            rightPageRect.SetValue(Canvas.LeftProperty, rightTopPoint.X);
            rightPageRect.SetValue(Canvas.TopProperty, rightTopPoint.Y);
        }

        internal void SetPageButtonVisible(bool flag)
        {
        }
        #region 按钮监听
        /// <summary>
        /// A null Tag or a sender that is not a Grid is ignored; a Tag of "1" means true and any
        /// other value means false.
        /// </summary>
        private void leftPageControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Grid)
            {
                Grid obj = sender as Grid; if (obj.Tag == null) return;
                WhenTurnPageClickHandler?.Invoke(obj.Tag.ToString() == "1" ? true : false);
            }
        }

        private void leftPageControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Grid)
            {
                (sender as Grid).Background = this.Resources["chapterBg"] as SolidColorBrush;
                isEnter = false;
            }
        }

        private void btnLeftPage_Click(object sender, RoutedEventArgs e)
        {
            this.WhenTurnPageClickHandler?.Invoke(false);
        }

        private void btnRightPage_Click(object sender, RoutedEventArgs e)
        {
            this.WhenTurnPageClickHandler?.Invoke(true);
        }


        private void leftPageTopAuditControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A Tag of "0" records the left page; any other tag records the right page.
            Grid obj = sender as Grid; if (obj == null || obj.Tag == null) return;
            isLeftPageClick = obj.Tag.ToString() == "0" ? true : false;
        }

        /// <summary>
        /// Maps the button's Tag to an audit state and reports it for the side recorded by the last
        /// audit grid press.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button; if (btn == null || btn.Tag == null) return;
            string val = btn.Tag.ToString();
            int auditState = 0;
            if (val == "1")
            {
                auditState = 1;
            }
            else if (val == "0")
            {
                auditState = 2;
            }
            else
            {
                auditState = 0;
            }

            AuditActionHandler?.Invoke(isLeftPageClick, auditState);
        }

        private void rightPageAuditControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Anchors the operation popup to the clicked grid and opens it.
            Grid obj = sender as Grid; if (obj == null || obj.Tag == null) return;
            operatePop.PlacementTarget = obj;
            operatePop.IsOpen = true;
        }

        private void middlePageControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Leaves the preview event unhandled so that routing continues to the elements inside.
            e.Handled = false;
        }

        private void middlePageControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = false;
        }

        #endregion

        public void ShowOrHideReaderControl(bool isShow = true)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sends no page or state; the handler must work out for itself which pages to mark.
            this.SetAllPageAuditedHandler?.Invoke();
        }
    }
}
