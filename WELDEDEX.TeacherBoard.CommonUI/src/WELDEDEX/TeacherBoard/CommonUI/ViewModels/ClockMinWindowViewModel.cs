/*
 * Drives a floating countdown display. Start formats the remaining seconds and the progress
 * percentage. If Type is true, it also resets a Stopwatch and enables a DispatcherTimer that
 * recomputes both values every 100 ms. Elapsed time is read from the Stopwatch, so tick jitter
 * does not add up; the timer only triggers refreshes. ResidueSecond and TotalSecond must be set
 * before the view's Loaded command runs, since that command captures the window and calls Start.
 * At zero the tick handler stops both timers and hides the captured window, and a double-click
 * hides it early and raises ClockHided.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    /// <summary>
    /// 计时器桌面悬浮窗口ViewModel
    /// </summary>
    public class ClockMinWindowViewModel : BindableBase
    {
        /// <summary>
        /// 计时器
        /// </summary>
        private DispatcherTimer Timer;
        /// <summary>
        /// 事件聚合器
        /// </summary>
        private IEventAggregator _ea;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ClockMinWindowViewModel(IEventAggregator ea)
        {
            this._ea = ea;
            // A DispatcherTimer raises Tick on the UI thread, so the handler can set bound
            // properties and hide the window directly.
            Timer = new DispatcherTimer();
            // Refreshing every 100 ms keeps the seconds display within a tenth of a second of each
            // true boundary, while the shown value still changes once per elapsed second.
            Timer.Interval = TimeSpan.FromMilliseconds(100);
            Timer.Tick += Timer_Tick;
            stopwatch = new System.Diagnostics.Stopwatch();
        }

        /// <summary>
        /// 时钟计时器
        /// </summary>
        private System.Diagnostics.Stopwatch stopwatch;
        /// <summary>
        /// 已过时间
        /// </summary>
        private TimeSpan ts;

        /// <summary>
        /// 倒计时Tikc事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            ts = stopwatch.Elapsed;
            // Whole elapsed seconds are taken from the starting remainder, e.g. ResidueSecond 300
            // with 75.4 s elapsed leaves 225.
            int remainSeconds = ResidueSecond - (ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds);
            if (remainSeconds > 0)
            {
                // Formats as minutes and seconds without wrapping into hours, e.g. 225 gives
                // "03:45" and 3700 gives "61:40".
                PregressTb = $"{remainSeconds / 60:D2}:{remainSeconds % 60:D2}";
                // Gives the percentage of the total still remaining, e.g. 225 of 600 gives 37.5; a
                // TotalSecond of 0 yields a non-finite double rather than an exception.
                ProgressValue = Convert.ToDouble(remainSeconds) / Convert.ToDouble(TotalSecond) * 100.0;
            }
            else
            {
                // At zero or below the countdown ends: both timers stop and the window captured by
                // the Loaded command is hidden.
                Timer.Stop();
                stopwatch.Stop();
                ClockMinWin.Hide();
            }
        }

        /// <summary>
        /// 是否开始倒计时
        /// </summary>
        public bool Type { get; set; }

        /// <summary>
        /// 倒计时总秒数
        /// </summary>
        public int TotalSecond { get; set; }

        /// <summary>
        /// 倒计时剩余秒数
        /// </summary>
        public int ResidueSecond { get; set; }

        /// <summary>
        /// 计时器字符串
        /// </summary>
        private string pregressTb;
        /// <summary>
        /// 计时器字符串
        /// </summary>
        public string PregressTb
        {
            get
            {
                return pregressTb;
            }

            set
            {
                SetProperty(ref pregressTb, value);
            }
        }

        /// <summary>
        /// 进度条数值
        /// </summary>
        private double pregressValue;
        /// <summary>
        /// 进度条数值
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return pregressValue;
            }

            set
            {
                SetProperty(ref pregressValue, value);
            }
        }

        #region 命令

        /// <summary>
        /// 双击事件
        /// </summary>
        private DelegateCommand<object> _mouseDoubleClickCommand;

        /// <summary>
        /// 双击事件
        /// </summary>
        public DelegateCommand<object> MouseDoubleClickCommand =>
            _mouseDoubleClickCommand ?? (_mouseDoubleClickCommand = new DelegateCommand<object>(ExecuteMouseDoubleClickCommand));
        /// <summary>
        /// 执行双击事件
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteMouseDoubleClickCommand(object parameter)
        {
            (parameter as ClockMinWindow)?.Hide();
            // Only the window is hidden here; the timer and stopwatch keep running, and ClockHided
            // lets subscribers react.
            ClockHided?.Invoke();
        }

        /// <summary>
        /// 计时器隐藏事件
        /// </summary>
        public event Action ClockHided;

        /// <summary>
        /// 计时器悬浮窗
        /// </summary>
        private Window ClockMinWin { get; set; }

        /// <summary>
        /// 加载命令
        /// </summary>
        private DelegateCommand<object> _loadedCommand;

        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand<object> LoadedCommand =>
            _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));

        /// <summary>
        /// 执行加载命令
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteLoadedCommand(object parameter)
        {
            // The window is captured before Start so that a finishing tick has a window to hide.
            this.ClockMinWin = parameter as ClockMinWindow;
            Start();
        }
        #endregion

        /// <summary>
        /// 启动倒计时
        /// </summary>
        public void Start()
        {
            PregressTb = $"{ResidueSecond / 60:D2}:{ResidueSecond % 60:D2}";
            ProgressValue = Convert.ToDouble(ResidueSecond) / Convert.ToDouble(TotalSecond) * 100.0;
            // Type chooses between a running countdown and a static display of ResidueSecond.
            Timer.IsEnabled = Type;
            if (Type)
            {
                // Restart zeroes the elapsed time, so the countdown is measured from the current
                // ResidueSecond, not from TotalSecond.
                stopwatch.Restart();
            }
            else
            {
                // Stop keeps any accumulated elapsed time, but with the timer disabled no tick
                // reads it.
                stopwatch.Stop();
            }
        }
    }
}
