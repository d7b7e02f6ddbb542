/*
 * Shows short notification windows that stack downward from near the top of the main window and
 * close by themselves. The static ToastWindowsList tracks every open toast. On Loaded, a new toast
 * is placed below the heights of those already listed, starts its 3-second timer and adds itself.
 * On Closed, it removes itself, so later toasts stack against fewer windows.
 */
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// ToastWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToastWindow : Window
    {
        public ToastWinodwViewModel ViewModel
        {
            get
            {
                return DataContext as ToastWinodwViewModel;
            }
            set
            {

            }
        }

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so CloseWindow posts Close
        /// to the window's dispatcher.
        /// </summary>
        System.Timers.Timer aTimer = new System.Timers.Timer();
        public ToastWindow()
        {
            InitializeComponent();
            this.DataContext = new ToastWinodwViewModel();
        }

        public ToastWindow(string messgage, ToastEnum.ImageEnum imageEnum = ToastEnum.ImageEnum.EventMsg)
        {
            InitializeComponent();
            this.DataContext = new ToastWinodwViewModel(imageEnum, messgage);
        }

        private void CloseWindow(object source, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Close();
            }));
        }
        public void SetTimerParam()
        {
            aTimer.Elapsed += CloseWindow;
            aTimer.Interval = 3000;
            // With AutoReset false, the timer fires once, 3000 ms after SetTimerParam.
            aTimer.AutoReset = false;
            aTimer.Enabled = true;
        }


        /// <summary>
        /// Shared across all toasts. Windows are added on Loaded and removed on Closed, so the list
        /// holds the toasts currently shown.
        /// </summary>
        public static List<Window> ToastWindowsList = new List<Window>();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Position is computed before this window is added, so only toasts already open count
            // toward the offset.
            CalcLocation(ToastWindowsList.Count());
            SetTimerParam();
            ToastWindowsList.Add(this);

        }
        private void CalcLocation(int count)
        {
            var master = Application.Current.MainWindow;
            var wTemp = master?.ActualWidth ?? 0;
            var hTemp = master?.ActualHeight ?? 0;
            ToastWindowName.Owner = master;

            //新窗口的高度至上依次累加
            var top = ToastWindowsList.Sum(p => p.ActualHeight);

            // With a main window, the toast is centred horizontally over it. Without one, it falls
            // back to centring on the screen.
            if (master != null)
            {
                // PointToScreen returns device pixels. TransformFromDevice converts them back to
                // WPF units so they match Left and Top.
                var topLeft = master.PointToScreen(new System.Windows.Point());

                HwndSource hWndSource = HwndSource.FromHwnd(new WindowInteropHelper(master).Handle);

                if (hWndSource != null)
                {
                    topLeft = hWndSource.CompositionTarget.TransformFromDevice.Transform(topLeft);
                }
                ToastWindowName.Left = topLeft.X + (wTemp - ActualWidth) / 2;
                // 37 units below the main window's top edge, plus the stacked heights. For
                // example, two open toasts of height 40 put the new one at top + 37 + 80.
                ToastWindowName.Top = topLeft.Y + 37 + top;
            }
            else
            {
                ToastWindowName.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ToastWindowName_Closed(object sender, EventArgs e)
        {
            ToastWindowsList.Remove(this);
        }
    }
}
