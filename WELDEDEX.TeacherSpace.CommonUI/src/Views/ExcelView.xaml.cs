/*
 * Embeds a window opened by an ExcelViewModel inside this control. On load, if a file name is set
 * and nothing is embedded yet, it shows a progress window and runs the view model's Open on a
 * background task. The view model reports back through its INotifyToView NotifyHandler, which the
 * control subscribes to whenever its DataContext changes. The handler closes the progress window,
 * stores the reported window handle and calls UpdateView. UpdateView reparents that window into
 * pptHost and sizes it to the host, and it runs again on every size change of the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.Common;
using Win32;
using System.Drawing;
using System.IO;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// ExcelView.xaml 的交互逻辑
    /// </summary>
    public partial class ExcelView : UserControl
    {
        /// <summary>
        /// Handle of the embedded window; it stays zero until the view model reports the file
        /// opened, and UpdateView does nothing while it is zero.
        /// </summary>
        private IntPtr pptHwnd = IntPtr.Zero;
        private ProgressWindow progressWindow;
        private ExcelViewModel pptVM;

        public ExcelView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            pptVM = this.DataContext as ExcelViewModel;
            // Loaded can fire again when the control is re-added to the tree; the zero-handle
            // check stops a second open once a window is embedded.
            if (pptHwnd == IntPtr.Zero && pptVM != null && !String.IsNullOrEmpty(pptVM.FileName))
            {
                ShowProgressWindow(pptVM.FileName);

                // Open runs on a thread-pool thread so the progress window keeps repainting; its
                // result comes back only through NotifyHandler.
                System.Threading.Tasks.Task.Run(() =>
                {
                    pptVM.Open(pptVM.FileName);
                });
            }
        }

        private void Wnd_CloseLoadShowTipEvent()
        {
        }

        private void ShowProgressWindow(String wordViewModel)
        {
            progressWindow = new ProgressWindow(20);
            progressWindow.CloseLoadShowTipEvent += Wnd_CloseLoadShowTipEvent;
            progressWindow.ViewModel.Status = $"正在打开...";
            progressWindow.ViewModel.Title = $"《{System.IO.Path.GetFileNameWithoutExtension(wordViewModel)}》";
            progressWindow.Show();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void OpenedExcel(FileEventArgs obj)
        {
            // Notifications whose payload is not a FileEventArgs arrive here as null and are
            // ignored.
            if (obj == null) return;

            // The notification may arrive off the UI thread, so closing the progress window and
            // reparenting are queued on the dispatcher.
            this.Dispatcher.InvokeAsync(() =>
            {
                if(progressWindow != null)
                    progressWindow.Close();
                //取消Excel加载提示

                pptHwnd = obj.ExtraHwnd;
                UpdateView();
            });
        }

        /// <summary>
        /// Moves the NotifyHandler subscription from the old data context to the new one, so only
        /// the current view model can deliver the opened window.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyToView oldView)
            {
                oldView.NotifyHandler -= ViewModel_NotifyHandler;
            }
            if (e.NewValue is INotifyToView view)
            {
                view.NotifyHandler += ViewModel_NotifyHandler;
            }
        }

        private void ViewModel_NotifyHandler(object sender, Object e)
        {
            OpenedExcel(e as FileEventArgs);
        }

        private void pannelPpt_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateView();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.Property.Name)
            {
                case "Tag":
                    break;
                default:
                    break;
            }
        }

        public void UpdateView()
        {
            // Returns until both the embedded window and the host handle exist, so size changes
            // before opening finishes are harmless.
            if (pptHwnd == IntPtr.Zero || pptHost.Handle == IntPtr.Zero) return;

            double actWidth = pptHost.ActualWidth;
            double actHeight = pptHost.ActualHeight;
            // 获取当前窗口缩放倍数
            var scale = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
            // ActualWidth and ActualHeight are device-independent units while MoveWindow takes
            // pixels; at a scale of 1.5 an 800×600 host becomes 1200×900. A scale of 0 leaves the
            // size unscaled.
            if (scale != 0)
            {
                actWidth *= scale;
                actHeight *= scale;
            }
            //指定程序父子关系
            User32.SetParent(pptHwnd, pptHost.Handle);
            //移动窗口到指定位置
            User32.MoveWindow(pptHwnd, 0, 0, (int)actWidth, (int)actHeight, true);
        }
    }
}
