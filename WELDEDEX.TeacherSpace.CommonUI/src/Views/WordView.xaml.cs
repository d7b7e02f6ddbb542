/*
 * Embeds a document window opened outside WPF inside this control. On load it shows a progress
 * window and has the WordViewModel open the file on a background task. The data context, as an
 * INotifyToView, reports back through NotifyHandler with a FileEventArgs carrying the window
 * handle. The view then closes the progress window, reparents the handle into the WindowsFormsHost
 * and sizes it to fill the host, again on every host size change.
 */
using System;
using System.Threading.Tasks;
using Prism.Ioc;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.CommonUI.Common;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using System.Windows.Forms.Integration;
using Win32;
using Point = System.Drawing.Point;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;


namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// WordView.xaml 的交互逻辑
    /// </summary>
    public partial class WordView : UserControl
    {
        /// <summary>
        /// Handle of the embedded window; it stays 0 until a notification arrives, which keeps
        /// Loaded from opening the file again when the control is reloaded.
        /// </summary>
        private nint docHwnd = 0;
        private ProgressWindow progressWindow;

        public WordView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            pptVM = this.DataContext as WordViewModel;
            if (this.DataContext is INotifyToView notifyToView)
            {
                notifyToView.NotifyHandler -= ViewModel_NotifyHandler;
                notifyToView.NotifyHandler += ViewModel_NotifyHandler;
            }
            if (docHwnd == 0 && pptVM != null && !string.IsNullOrEmpty(pptVM.FileName))
            {
                ShowProgressWindow(pptVM.FileName);
                // Open runs on a thread-pool thread after 100 ms, leaving the UI thread free to
                // show the progress window.
                Task.Run(async () =>
                {
                    await Task.Delay(100);
                    pptVM.Open(pptVM.FileName);
                });
            }
        }

        private void Wnd_CloseLoadShowTipEvent() 
        {  
            
        }

        private void ShowProgressWindow(string wordViewModel)
        {
            progressWindow = new ProgressWindow(20);
            progressWindow.CloseLoadShowTipEvent += Wnd_CloseLoadShowTipEvent;
            progressWindow.ViewModel.Status = $"正在打开...";
            progressWindow.ViewModel.Title = $"《{System.IO.Path.GetFileNameWithoutExtension(wordViewModel)}》";
            progressWindow.Show();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is INotifyToView notifyToView)
            {
                notifyToView.NotifyHandler -= ViewModel_NotifyHandler;
            }
        }
        private WordViewModel pptVM;


        private void OpenedFile(FileEventArgs fileEventArgs)
        {
            if (fileEventArgs == null) return;
            this.docHwnd = fileEventArgs.ExtraHwnd;
            // The notification may come from that background thread, so closing the window and
            // using pptHost are dispatched to the UI thread.
            this.Dispatcher.InvokeAsync(() =>
            {
                progressWindow?.Close();
                UpdateView();
            });
        }

        private void UpdateView()
        {
            if (this.docHwnd != 0 && this.pptHost.Handle != IntPtr.Zero)
            {
                var containerWidth = pptHost.ActualWidth;
                var containerHeight = pptHost.ActualHeight;
                var dpiScaling = ScreenHelper.GetScalingForPoint(new Point(0, 0));
                if (dpiScaling != 0)
                {
                    // WPF sizes are device-independent but MoveWindow needs pixels, so an 800 x
                    // 600 host at scaling 1.5 becomes 1200 x 900; a scaling of 0 leaves the size
                    // as is.
                    containerWidth *= dpiScaling;
                    containerHeight *= dpiScaling;
                }
                //设置容器
                User32.SetParent(docHwnd, pptHost.Handle);
                User32.MoveWindow(docHwnd, 0, 0, (int)containerWidth, (int)containerHeight, 1);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyToView oldNotifyToView)
            {
                oldNotifyToView.NotifyHandler -= ViewModel_NotifyHandler;
            }
            if (e.NewValue is INotifyToView notifyToView)
            {
                notifyToView.NotifyHandler -= ViewModel_NotifyHandler;
                notifyToView.NotifyHandler += ViewModel_NotifyHandler;
            }
        }

        private void ViewModel_NotifyHandler(object sender, object e)
        {
            OpenedFile(e as FileEventArgs);
        }

        private void pptHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateView();
        }
    }
}
