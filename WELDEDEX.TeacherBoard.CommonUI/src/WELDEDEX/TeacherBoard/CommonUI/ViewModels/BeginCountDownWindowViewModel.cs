/*
 * Runs the classroom countdown clock that shows the remaining time, a progress percentage and a
 * sound for the last seconds. A 100 ms DispatcherTimer reads a Stopwatch and recomputes the
 * remaining seconds from timeSecNum, so pausing the stopwatch pauses the count without drift.
 * Start must run after timeSecNum is set, because it builds the TimeProcessCount that the tick,
 * pause and minimize handlers all read. When time runs out, the window and the mini clock are
 * hidden and a StopClockWindow is shown modally. Pause, resume, start and quit send usage events
 * through the big-data service.
 */
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TeacherBoard.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Controls;
using WELDEDEX.TeacherBoard.CommonUI.Event;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;


namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public class BeginCountDownWindowViewModel : BindableBase
    {
        private IContainerExtension _container;
        private IEventAggregator _ea;

        /// <summary>
        /// Total countdown length in seconds, written by SetTimerWindowViewModel before Start. It
        /// is also the denominator of the progress percentage.
        /// </summary>
        public int timeSecNum { get; set; }
        /// <summary>
        /// Rebuilt by Start. Each tick overwrites TotalSecond with the remaining seconds.
        /// </summary>
        public TimeProcessCount timeProcessCount;
        private DispatcherTimer timer;
        private Stopwatch stopwatch;
        private TimeSpan ts;

        /// <summary>
        /// Resolved once in the constructor and reused for every minimize.
        /// </summary>
        public ClockMinWindow ClockMinWindow { get; set; }

        /// <summary>
        /// Set from the Loaded command parameter and used to hide and re-show the countdown window.
        /// </summary>
        public BeginCountDownWindow BeginWin { get; set; }

        private string timeTextBlock;

        public string TimeTextBlock
        {
            get => timeTextBlock;
            set
            {
                SetProperty(ref timeTextBlock, value);
            }
        }

        private double progressCount;

        /// <summary>
        /// Remaining time as a percentage of timeSecNum, from 100 at start down towards 0.
        /// </summary>
        public double ProgressCount
        {
            get => progressCount;
            set
            {
                SetProperty(ref progressCount, value);
            }
        }

        private MediaElement mediaElementContent;

        public MediaElement MediaElementContent
        {
            get => mediaElementContent;
            set
            {
                SetProperty(ref mediaElementContent, value);
            }
        }

        private Visibility _beginWinVb;

        public Visibility BeginWinVb
        {
            get => _beginWinVb;
            set
            {
                SetProperty(ref _beginWinVb, value);
            }
        }

        private bool isCheckType;

        public bool IsCheckType
        {
            get => isCheckType;
            set
            {
                SetProperty(ref isCheckType, value);
            }
        }

        public BeginCountDownWindowViewModel(IContainerExtension container, IEventAggregator ea)
        {
            _container = container;
            _ea = ea;
            // Ticks every 100 ms, so the display follows whole-second changes of the stopwatch
            // closely.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += Timer_Tick;
            stopwatch = new Stopwatch();
            MediaElementContent = new MediaElement();
            // Manual loading means the sound plays only through the explicit Play, Pause and Stop
            // calls below.
            MediaElementContent.LoadedBehavior = MediaState.Manual;
            string djpath = Path.GetDirectoryName(this.GetType().Assembly.Location);
            // The sound file is looked for in a Sound folder beside this assembly.
            MediaElementContent.Source = new Uri(Path.Combine(djpath, "Sound\\countdown.mp3"));
            ClockMinWindow = _container.Resolve<ClockMinWindow>();
        }

        /// <summary>
        /// TotalSecond is reset to the full length on every tick and then reduced by the whole
        /// elapsed seconds, so it never accumulates error. Example: timeSecNum 300 and 290.4 s
        /// elapsed give 300 − 290 = 10 remaining, progress 10/300·100 ≈ 3.3, and the sound starts.
        /// At 300 s elapsed the difference is 0 and the else branch ends the countdown.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            ts = stopwatch.Elapsed;
            timeProcessCount.TotalSecond = timeSecNum;
            if (timeProcessCount.TotalSecond - (ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds) > 0)
            {
                timeProcessCount.TotalSecond = timeProcessCount.TotalSecond - (ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds);
                TimeTextBlock = timeProcessCount.GetMinute() + ":" + timeProcessCount.GetSecond();
                ProgressCount = (double)timeProcessCount.TotalSecond / timeSecNum * 100;
                if (timeProcessCount.TotalSecond == 10)
                {
                    MediaElementContent.Play();
                }
            }
            else
            {
                MediaElementContent.Stop();
                timer.Stop();
                stopwatch.Stop();
                BeginWin?.Hide();
                ClockMinWindow?.Hide();
                // A new StopClockWindow is resolved each time the countdown finishes.
                var sw = _container.Resolve<StopClockWindow>();
                WindowExtension.ShowDialogWithMatte(sw);
            }
        }

        private DelegateCommand<object> _loadedCommand;
        public DelegateCommand<object> LoadedCommand => _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));

        /// <summary>
        /// Also calls Start, so showing the window restarts the count from the full time.
        /// </summary>
        void ExecuteLoadedCommand(object parameter)
        {
            BeginWin = parameter as BeginCountDownWindow;
            Start();
        }

        private DelegateCommand _pauseCommand;

        public DelegateCommand PauseCommand => _pauseCommand ?? (_pauseCommand = new DelegateCommand(ExecutePauseCommand));

        /// <summary>
        /// Toggles between pause and resume based on whether the timer is running. The sound is
        /// only paused or resumed inside the last 10 seconds, the only stretch where it plays. The
        /// event id defaults to pause and is switched to continue on resume.
        /// </summary>
        void ExecutePauseCommand()
        {
            string eventId = "teacher_click_newwhiteboard_timercountdownpause";
            if (timer.IsEnabled)
            {
                timer.Stop();
                stopwatch.Stop();

                if (timeProcessCount.TotalSecond <= 10)
                {
                    MediaElementContent.Pause();
                }
            }
            else
            {
                timer.Start();
                stopwatch.Start();

                if (timeProcessCount.TotalSecond <= 10)
                {
                    MediaElementContent.Play();
                }
                eventId = "teacher_click_newwhiteboard_timercountdowncontinue";
            }
            BigMessage message = DataManager.Instance.GetMessageInfo(eventId, "", "");
            _container.Resolve<IBigDataService>().SendMessageAsync(message);
        }

        private DelegateCommand _reStartCommand;

        public DelegateCommand ReStartCommand => _reStartCommand ?? (_reStartCommand = new DelegateCommand(ExecuteReStartCommand));

        /// <summary>
        /// Quits the current countdown and asks the main tool window, registered by
        /// TeacherBoardBuilder, to show its time window again so a new length can be entered.
        /// </summary>
        void ExecuteReStartCommand()
        {
            QuitClock();

            //重新设置倒秒时间
            var wnd = BoardManager.GetInstance().MainToolWnd;


            var vm = wnd.DataContext as ToolWindowViewModel;


            if (vm != null)
            {
                vm.ShowTimeWindow();
            }
        }

        private DelegateCommand _closeCommand;

        public DelegateCommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// The countdown stops only when the QuitClockTips dialog returns true.
        /// </summary>
        void ExecuteCloseCommand()
        {

            var wnd = _container.Resolve<QuitClockTips>();
            if (wnd.ShowDialog() == true)
            {
                QuitClock();
                string eventId = "teacher_click_newwhiteboard_timerover";
                BigMessage message = DataManager.Instance.GetMessageInfo(eventId, "", "");
                new BigDataService().SendMessageAsync(message);
            }
        }

        private DelegateCommand<object> _minTimerWinCommand;
        public DelegateCommand<object> MinTimerWinCommand => _minTimerWinCommand ?? (_minTimerWinCommand = new DelegateCommand<object>(ExecuteMinTimerWinCommand));

        /// <summary>
        /// Needs Start to have run, because it reads timeProcessCount. The handler is detached
        /// before being attached, so repeated minimizing leaves one ClockHided subscription. The
        /// mini clock receives the running state, the total and the remaining seconds.
        /// </summary>
        void ExecuteMinTimerWinCommand(object parameter)
        {
            var clockMinVM = ClockMinWindow.DataContext as ClockMinWindowViewModel;
            clockMinVM.Type = timer.IsEnabled;
            clockMinVM.TotalSecond = timeSecNum;
            clockMinVM.ResidueSecond = timeProcessCount.TotalSecond;
            clockMinVM.ClockHided -= MinClockWinVM_ClockHided;
            clockMinVM.ClockHided += MinClockWinVM_ClockHided;
            BeginWin.Hide();

            clockMinVM.Start();
            ClockMinWindow.Owner = BeginWin;
            ClockMinWindow.Show();
        }

        /// <summary>
        /// Restores the full countdown window when the mini clock hides. Any exception is
        /// swallowed.
        /// </summary>
        private void MinClockWinVM_ClockHided()
        {
            try
            {
                BeginWin.Visibility = Visibility.Visible;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops the sound and the timer and hides the window.
        /// </summary>
        private void QuitClock()
        {
            MediaElementContent.Stop();

            if (timer.IsEnabled)
            {
                timer.Stop();
            }

            BeginWin?.Hide();
        }

        void VbClockWin()
        {
        }

        /// <summary>
        /// Closes the first open window of type T, and does nothing if there is none.
        /// </summary>
        public void Closed<T>() where T : Window
        {
            Application.Current.Windows.OfType<T>().FirstOrDefault()?.Close();
        }

        /// <summary>  
        /// 开始倒计时
        /// </summary>  
        public void Start()
        {
            // Minutes and seconds are formatted with two digits, for example 300 → "05:00" and
            // 5999 → "99:59".
            TimeTextBlock = $"{timeSecNum / 60:D2}:{timeSecNum % 60:D2}";
            ProgressCount = 100;

            timeProcessCount = new TimeProcessCount(timeSecNum);
            timer.Start();
            // Restart zeroes the elapsed time, so a repeated call begins again from the full
            // length.
            stopwatch.Restart();
        }

        public delegate bool CountDownHandler(int throughTime);
    }
}
