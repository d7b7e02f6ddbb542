/*
 * Shows one PDF file in the ucReader control, with the ucLock overlay covering the window until
 * the document has opened. On Loaded, the window subscribes to the reader's open and close events
 * and opens PDFPath through a queued dispatcher call. When the open event fires, the reader is
 * fitted to the window and switched to two-page view. That fitted zoom is then stored as the
 * baseline for the zoom buttons, and the page controls are revealed. InitReaderSdk is a separate
 * entry point: it shows the window as a 1x1 offscreen window, then resets and initializes the
 * reader SDK.
 */
using SELMELIO.Controls;
using SELMELIO.DataAnalytics;
using SELMELIO.Logs;
using SELMELIO.LocalDB;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using SELMELIO.WmTouchDevice;
using nVLC.WpfControl;
using lanvoto.reader.View.UserControls;
using lanvoto.utility.View;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace lanvoto.reader.View
{
    /// <summary>
    /// PDFViewer.xaml 的交互逻辑
    /// </summary>
    public partial class PDFViewer : SDKBaseWindow
    {
        /// <summary>
        /// Read only when the window raises Loaded, so it must be assigned before the window is
        /// shown.
        /// </summary>
        public string PDFPath { get; set; } = string.Empty;
        public PDFViewer()
        {
            InitializeComponent();
            this.Loaded += PDFViewer_Loaded;
            ucLock.Loaded += UcLock_Loaded;
        }

        private void UcLock_Loaded(object sender, RoutedEventArgs e)
        {
            ucLock.txtSearch.Text = "正在打开，请稍候...";

        }

        private void PDFViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing each handler before adding it keeps exactly one subscription even if Loaded
            // fires more than once.
            ucReader.OnDocumentClose -= PdfSDK_OnDocumentClose;
            ucReader.OnDocumentOpen -= PdfSDK_OnDocumentOpen;

            ucReader.OnDocumentClose += PdfSDK_OnDocumentClose;
            ucReader.OnDocumentOpen += PdfSDK_OnDocumentOpen;
            OpenPDf(PDFPath);
        }
        /// <summary>
        /// Toggles between single and double page view. When leaving double view, the single view
        /// is repositioned from the page index read before the switch. Example: with curpage 5 and
        /// CurLeftPage 4 it goes to page 4. With curpage equal to CurLeftPage it steps back one
        /// page, floored at 0. If curpage is below CurLeftPage, no navigation is done.
        /// </summary>
        private void ImgBtnDoublePage_Click(object sender, RoutedEventArgs e)
        {
            var curpage = this.ucReader.GetCurPageIndnex();
            if (this.ucReader.IsDoubleSheet())
            {
                ucReader.SetSingeSheet();
                if (curpage > this.ucReader.CurLeftPage)
                {
                    ucReader.GoToPage(this.ucReader.CurLeftPage);
                }
                else if (curpage == this.ucReader.CurLeftPage)
                {
                    curpage--;
                    if (curpage < 0)
                    {
                        curpage = 0;
                    }
                    ucReader.GoToPage(curpage);
                }

                // The button's content swaps between two icon-font glyphs so that it reflects the
                // current mode.
                this.imgBtnDoublePage.Content = "\ue60d";
            }
            else
            {
                ucReader.SetDoubleSheet();
                this.imgBtnDoublePage.Content = "\ue67c";
            }
        }
        private void ImgBtnZoomout_Click(object sender, RoutedEventArgs e)
        {
            // InitZoomLevel is captured in PdfSDK_OnDocumentOpen, so its value is the fitted zoom
            // of the open document.
            this.ZoomOut(InitZoomLevel);
        }
        private void ImgBtnZoomin_Click(object sender, RoutedEventArgs e)
        {

            this.ZoomIn(InitZoomLevel);
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        protected virtual void PdfSDK_OnDocumentOpen(object sender, String e)
        {
            // ZoomAuto must run before GetZoomLevel so that the stored baseline is the auto-fitted
            // zoom rather than the previous one.
            this.ucReader.ZoomAuto();
            this.ucReader.SetDoubleSheet();

            IsDocOpened = true;
            InitZoomLevel = this.ucReader.GetZoomLevel();

            SetControlsVisible();
        }

        /// <summary>
        /// Also called from the failure path in OpenPDf, so the loading overlay is removed even
        /// when opening throws.
        /// </summary>
        void SetControlsVisible()
        {

            this.ucReader.Visibility = Visibility.Visible;
            this.grid_bottom.Visibility = Visibility.Visible;
            this.BtnLeftPrePage.Visibility = this.BtnLeftNextPage.Visibility = this.BtnRightNextPage.Visibility = this.BtnRightPrePage.Visibility = Visibility.Visible;

            this.ucLock.Visibility = Visibility.Collapsed;
            ucLock.LoadingEnd();
        }

        void PdfSDK_OnZoomChanged(object sender, EventArgs e)
        {
        }


        protected virtual void PdfSDK_OnDocumentClose(object sender, String e)
        {
            IsDocOpened = false;
        }
        bool IsDocOpened = false;
        int InitZoomLevel;
        private void OpenPDf(string path)
        {
            // Queued with BeginInvoke so the open runs after the Loaded handler returns. If
            // OpenFile succeeds, the controls stay hidden until PdfSDK_OnDocumentOpen fires.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ucLock.LoadingStart();
                    ucReader.OpenFile(path, "");
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error("打开PDF文件失败！" + ex);
                    SetControlsVisible();
                }
            }));

        }

        /// <summary>
        /// The window must be shown before the SDK is initialized. The finally block moves it to
        /// 0,0 and restores the taskbar entry whether or not initialization failed, but leaves
        /// Height and Width at 1.
        /// </summary>
        public void InitReaderSdk(bool resetAppMainWin = true)
        {
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                //为了防止出现窗口闪过去的现象，先调小加载的界面的大小，然后移开去屏幕外面，然后等加载完成
                this.Height = 1;
                this.Width = 1;
                this.Left = -100;
                this.Top = -100;

                this.ShowInTaskbar = false;// 临时不显示在任务栏.

                this.Show();
                //防止当前窗口在初始化的过程中，桌面的主窗口被打开了
                if (resetAppMainWin && //参数要求清理Main Window
                    Application.Current.MainWindow == this) //当前窗口是目前的默认的Main Window
                {
                    Application.Current.MainWindow = null;
                }

                InternalLoadReader();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(string.Format("初始化ReaderSdk的时候发生错误.[Reason:{0}]", ex));
            }
            finally
            {
                this.Left = 0;
                this.Top = 0;
                this.ShowInTaskbar = true; // 临时显示在任务栏.
            }

        }

        /// <summary>
        /// Steps up by a quarter of the baseline and caps the result at three times the baseline.
        /// Example with a baseline of 100: the cap is 300, so 200 becomes 225 and 280 becomes 305,
        /// which is clamped to 300. Returns the zoom that was set.
        /// </summary>
        public int ZoomIn(int initZoomLevel)
        {
            int addZoom = initZoomLevel * 3;
            int curZoom = this.ucReader.GetZoomLevel();
            //如果当前zoom超过3倍默认zoom，就保持3倍，否则就变大25%
            if (curZoom > addZoom)
            {
                this.ucReader.SetZoom(addZoom);
                return addZoom;
            }
            else
            {
                var newZoomVal = curZoom + (int)(initZoomLevel * 0.25);
                //增大以后要是超过3倍得话就保持不变
                if (newZoomVal > addZoom)
                {
                    this.ucReader.SetZoom(addZoom);
                    return addZoom;
                }
                this.ucReader.SetZoom(newZoomVal);
                return newZoomVal;
            }
        }
        /// <summary>
        /// Steps down by a quarter of the baseline and floors the result at the baseline. Example
        /// with a baseline of 100: 130 becomes 105, and 120 becomes 95, which is raised to 100. Any
        /// zoom already below the baseline is set to the baseline.
        /// </summary>
        public int ZoomOut(int initZoomLevel)
        {
            int curZoom = this.ucReader.GetZoomLevel();
            //如果当前zoom小于默认zoom，就设置默认zoom，否则就变小25%
            if (curZoom < initZoomLevel)
            {
                this.ucReader.SetZoom(initZoomLevel);
                return initZoomLevel;
            }
            else
            {
                var newZoomVal = curZoom - (int)(initZoomLevel * 0.25);
                //缩小以后要是比默认zoom小得话就保持不变
                if (newZoomVal <= initZoomLevel)
                {
                    this.ucReader.SetZoom(initZoomLevel);
                    return initZoomLevel;
                }
                this.ucReader.SetZoom(newZoomVal);
                return newZoomVal;
            }
        }

        private void InternalLoadReader()
        {
            try
            {
                // Reset runs before init so that a reader used earlier starts again from a fresh
                // SDK state.
                this.ucReader.ResetPdfSDK();
                this.ucReader.InitPdfSDK(false);
            }
            catch (Exception e)
            {
                LogHelper.Instance.Error("初始化阅读器失败！" + e);
            }
        }

        private void BtnLeftPrePage_Click(object sender, RoutedEventArgs e)
        {
            ucReader.GoToPrevPage();
        }

        private void BtnLeftNextPage_Click(object sender, RoutedEventArgs e)
        {
            ucReader.GoToNextPage();
        }

        protected void ShowToastInfo(ToastInfo info)
        {
            // Off the UI thread, the method re-queues itself on the dispatcher and returns, so the
            // toaster is only touched on the UI thread.
            if (Dispatcher.CheckAccess() == false)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowToastInfo(info);
                }));
                return;
            }
            ToastWin.GetToaster(this.gridTarget, true).ShowInfo(info);
        }

        private void BtnRightNextPage_Click(object sender, RoutedEventArgs e)
        {
            // The right-side buttons reuse the left-side handlers, so both sides navigate the same
            // way.
            BtnLeftNextPage_Click(sender, e);
        }

        private void BtnRightPrePage_Click(object sender, RoutedEventArgs e)
        {
            BtnLeftPrePage_Click(sender, e);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key ==  Key.Escape)
            {
                this.Close(); 
            }
        }
    }
}
