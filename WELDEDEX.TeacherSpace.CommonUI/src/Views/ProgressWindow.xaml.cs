/*
 * Shows a small window that counts elapsed seconds while something loads and gives up after
 * TotalCount seconds. A DispatcherTimer is created on Loaded and ticks once a second, updating
 * CountDownNum with the count. When the count reaches TotalCount, the timer stops, the window
 * closes and CloseLoadShowTipEvent is raised so the owner can treat it as a timeout. If the window
 * is closed by its owner before then, the timer is stopped and the event is not raised.
 */
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WELDEDEX.TeacherSpace.CommonUI.Views
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public delegate void CloseLoadShowTipHander();
        /// <summary>
        /// Raised once, and only when the countdown reaches TotalCount. It is not raised when the
        /// window is closed early.
        /// </summary>
        public event CloseLoadShowTipHander CloseLoadShowTipEvent;

        private int costCount;
        private DispatcherTimer dispatcherTimer;

        public ProgressWindow(int totalCount=20)
        {
            InitializeComponent();
            // A fresh view model per window; ViewModel reads it back from DataContext.
            this.DataContext = new ProgressWindowViewModel();
            TotalCount = totalCount;
        }
        public ProgressWindowViewModel ViewModel { 
            get
            {
                return DataContext as ProgressWindowViewModel;
            }
        }
        public  int TotalCount { get; set; }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The counter and timer start only when the window is actually shown, not at
            // construction.
            costCount = 0;
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            dispatcherTimer.Start();
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            costCount++;
            // With TotalCount 20, ticks 1 to 19 show " 1 秒" through " 19 秒", and the 20th tick
            // closes the window and raises the timeout event.
            if (costCount >= TotalCount)
            {
                dispatcherTimer.Stop();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();

                }));
                if (CloseLoadShowTipEvent != null)
                {
                    CloseLoadShowTipEvent();
                }
            }
            else
            {
                string costText = string.Format(" {0} 秒", costCount);

                if (this.CountDownNum.Dispatcher.CheckAccess())
                {
                    this.CountDownNum.Text = costText;
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                      {
                          this.CountDownNum.Text = costText;
                      }));
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The timer exists only if Loaded ran. Stopping it and unhooking Tick keeps a closed
            // window from later raising the timeout.
            if (dispatcherTimer != null)
            {
                dispatcherTimer.Tick -= new EventHandler(DispatcherTimer_Tick);
                dispatcherTimer.Stop();
            }
        }
    }
}
