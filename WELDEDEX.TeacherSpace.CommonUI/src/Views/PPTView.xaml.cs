/*
 * Embeds a native presentation window, identified by a window handle, inside the `pptHost` area
 * and keeps it sized to the slide's aspect ratio. On Loaded, if no handle is held yet and the view
 * model names a file, a countdown ProgressWindow appears and the view model's Open runs on a
 * background task. The view model reports back through NotifyHandler with a FileEventArgs. That
 * closes the progress window and, on success, stores the handle and lays it out. A one-shot 200 ms
 * timer then repeats the layout, and every later size change of the host repeats it again. If the
 * countdown expires first, the view model is told the open timed out.
 */
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using Win32;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using window = System.Windows;
using System.Windows.Threading;
using WELDEDEX.TeacherSpace.CommonUI.Common;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// PPTView.xaml 的交互逻辑
    /// </summary>
    public partial class PPTView : UserControl
    {
        PPTViewModel pptVM;
        ProgressWindow progressWindow;
        DispatcherTimer updateTime;

        public PPTView()
        {
            InitializeComponent();
            // One-shot relayout timer: Tick disables it again, so each Start gives exactly one
            // extra UpdateView about 200 ms later.
            updateTime = new DispatcherTimer();
            updateTime.Interval = TimeSpan.FromMilliseconds(200);
            updateTime.Tick += UpdateTime_Tick;

        }

        private void UpdateTime_Tick(object sender, EventArgs e)
        {
            updateTime.IsEnabled = false;
            UpdateView();
        }

        /// <summary>
        /// Handle of the embedded external window. It stays IntPtr.Zero until a successful open is
        /// reported, and UserControl_Loaded checks it so a reload does not reopen the file.
        /// </summary>
        IntPtr pptHwnd = IntPtr.Zero;

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Moves the subscription from the old view model to the new one, so only the current
            // model's notifications reach this view.
            if (e.OldValue is INotifyToView oldVm)
            {
                oldVm.NotifyHandler -= ViewModel_NotifyHandler;
            }

            if (e.NewValue is INotifyToView vm)
            {
                vm.NotifyHandler += ViewModel_NotifyHandler;
            }
        }

        private void ViewModel_NotifyHandler(object sender, object e)
        {
            // Notifications that are not FileEventArgs become null here, and OpenedFile then
            // ignores them.
            OpenedFile(e as FileEventArgs);
        }

        private void OpenedFile(FileEventArgs fileEventArgs)
        {
            if (fileEventArgs != null)
            {
                // The notification may arrive off the UI thread, so closing the progress window is
                // posted to the dispatcher. It is closed on both success and failure.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    progressWindow?.Close();
                    progressWindow = null;
                }));
                if (fileEventArgs.IsSuccess)
                {
                    pptHwnd = fileEventArgs.ExtraHwnd;
                    // UpdateView runs once immediately, and the timer repeats it shortly after.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdateView();
                        updateTime.Start();
                    }));
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            pptVM = DataContext as PPTViewModel;
            if (pptHwnd == IntPtr.Zero)
                if (pptVM != null && !string.IsNullOrEmpty(pptVM.FileName))
                {

                    // The file name is used only for the title of the progress window.
                    ShowProgressWindow(pptVM.FileName);

                    // Open runs off the UI thread so the progress window can appear and count. The
                    // 100 ms delay gives it time to show first.
                    Task.Run(async () =>
                    {
                        await Task.Delay(100);
                        pptVM.Open(pptVM.FileName);
                    });
                }
        }

        void Wnd_CloseLoadShowTipEvent()
        {
            // Raised when the progress countdown reaches its limit without a result.
            pptVM.SetTimeOutFailed();
        }


        private void ShowProgressWindow(string wordViewModel)
        {
            // A 20-second countdown; its timeout event is routed to Wnd_CloseLoadShowTipEvent.
            progressWindow = new ProgressWindow(20);
            progressWindow.CloseLoadShowTipEvent += Wnd_CloseLoadShowTipEvent;
            progressWindow.ViewModel.Status = "正在打开...";
            progressWindow.ViewModel.Title = $"《{System.IO.Path.GetFileNameWithoutExtension(wordViewModel)}》";
            progressWindow.Show();
        }

        public void UpdateView()
        {
            // Sizing and reparenting happen only once both the external window and the host exist.
            // Otherwise the container simply fills the control.
            if (pptHwnd != IntPtr.Zero && pptHost.Handle != IntPtr.Zero)
            {
                double w = ActualWidth;
                double h = ActualHeight;
                double scale = 1;
                if (scale != 0)
                {
                    w = w * scale;
                    h = h * scale;
                }
                var barHeight = gridBar.ActualHeight * scale;
                // The bar's height is taken out of the available height, so the slide fits in what
                // is left.
                h = h - barHeight;
                int pptWidth = 0, pptHeight = 0;
                var viewModel = DataContext as PPTViewModel;
                if (viewModel != null)
                {
                    // Fits the slide to the limiting side. For example, a 1000 x 600 area with a
                    // 1024 x 768 slide is relatively wider, so the height is fixed at 600 and the
                    // width becomes 600 * 1024 / 768 = 800.
                    var rw = w / h;
                    var rh = viewModel.Width / viewModel.Height;
                    if (rw > rh)
                    {
                        pptHeight = (int)h;
                        pptWidth = (int)((h) * viewModel.Width / viewModel.Height);
                    }
                    else
                    {
                        pptWidth = (int)(w);
                        pptHeight = (int)((w) * viewModel.Height / viewModel.Width);
                    }

                }
                // Centres the slide. In the example above, left = (1000 - 800) / 2 = 100 and top =
                // 0.
                var top = (int)(h - pptHeight) / 2;
                var left = (int)((w - pptWidth) / 2);
                gridContainer.Width = pptWidth;
                // The container also holds the bar, so its height adds barHeight to the slide
                // height.
                gridContainer.Height = pptHeight + barHeight;
                Canvas.SetLeft(gridContainer, left);
                Canvas.SetTop(gridContainer, top);
                pptHost.Width = pptWidth;
                pptHost.Height = pptHeight;

                // WPF sizes are device-independent units, while MoveWindow takes pixels. The size
                // is therefore multiplied by the scaling factor reported for screen point (0,0).
                var dpi = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
                // Reparents the external window into the host on every pass, then places it at the
                // host's origin with repaint enabled.
                User32.SetParent(pptHwnd, pptHost.Handle);
                User32.MoveWindow(pptHwnd, 0, 0, (int)(pptWidth * dpi), (int)(pptHeight * dpi), 1);

                if (viewModel != null)
                {
                    viewModel.UpdatePPTView();
                }
            }
            else
            {
                gridContainer.Width = ActualWidth;
                gridContainer.Height = ActualHeight;
                Canvas.SetLeft(gridContainer, 0);
                Canvas.SetTop(gridContainer, 0);
            }

        }


        private void pptHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateView();
        }
    }
}
