/*
 * Lets the teacher enter a countdown length as four digit controls, two for minutes and two for
 * seconds, and then starts it. The controls are created when the window loads, with each digit's
 * upper bound set so seconds stay within 0–59. Starting combines the digits into seconds, hands
 * them to the BeginCountDownWindowViewModel, hides this window and shows the countdown window
 * owned by it. A usage event is then sent.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using WELDEDEX.TeacherBoard.CommonUI.Controls;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public class SetTimerWindowViewModel : BindableBase
    {
        private IContainerProvider _container;

        private TimeProcessCount timeProcessCount;

        public BeginCountDownWindow BeginDownWindow { get; set; }

        public int Hour1, Hour2, Sec1, Sec2;

        public SetTimerWindowViewModel(IContainerExtension container)
        {
            _container = container;
        }

        private UIElement minute1Content;
        public UIElement Minute1Content { get => minute1Content; set => SetProperty(ref minute1Content, value); }

        private UIElement minute2Content;
        public UIElement Minute2Content { get => minute2Content; set => SetProperty(ref minute2Content, value); }

        private UIElement sec1Content;
        public UIElement Sec1Content { get => sec1Content; set => SetProperty(ref sec1Content, value); }

        private UIElement sec2Content;
        public UIElement Sec2Content { get => sec2Content; set => SetProperty(ref sec2Content, value); }

        private UcTimerNumViewModel ucTimerNumVM1;
        private UcTimerNumViewModel ucTimerNumVM2;
        private UcTimerNumViewModel ucTimerNumSecVM1;
        private UcTimerNumViewModel ucTimerNumSecVM2;

        private DelegateCommand<object> _loadedCommand;
        public DelegateCommand<object> LoadedCommand =>
            _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));

        /// <summary>
        /// Each block resolves a new UcTimerNum, keeps its view model for reading later and exposes
        /// the control for binding. The starting digits 0, 5, 0, 0 give a default of 05:00.
        /// </summary>
        void ExecuteLoadedCommand(object parameter)
        {
            {
                var uc = _container.Resolve<UcTimerNum>();

                ucTimerNumVM1 = uc.DataContext as UcTimerNumViewModel;

                ucTimerNumVM1.TimerNum = 0;
                ucTimerNumVM1.MaxSecTimerNum = 9;

                Minute1Content = uc;
            }

            {
                var uc = _container.Resolve<UcTimerNum>();

                ucTimerNumVM2 = uc.DataContext as UcTimerNumViewModel;

                ucTimerNumVM2.TimerNum = 5;
                ucTimerNumVM2.MaxSecTimerNum = 9;

                Minute2Content = uc;
            }
            
            {
                var uc = _container.Resolve<UcTimerNum>();

                ucTimerNumSecVM1 = uc.DataContext as UcTimerNumViewModel;

                ucTimerNumSecVM1.TimerNum = 0;
                // The tens digit of the seconds is capped at 5, so the seconds range from 00 to
                // 59.
                ucTimerNumSecVM1.MaxSecTimerNum = 5;

                Sec1Content = uc;
            }

            {
                var uc = _container.Resolve<UcTimerNum>();

                ucTimerNumSecVM2 = uc.DataContext as UcTimerNumViewModel;

                ucTimerNumSecVM2.TimerNum = 0;
                ucTimerNumSecVM2.MaxSecTimerNum = 9;

                Sec2Content = uc;
            }
        }


        private DelegateCommand _beginCommand;
        public DelegateCommand BeginCommand =>
            _beginCommand ?? (_beginCommand = new DelegateCommand(ExecuteBeginCommand));

        /// <summary>
        /// Needs the Loaded command to have run, since it reads the four digit view models. The
        /// countdown window is resolved once and reused on later starts.
        /// </summary>
        public void ExecuteBeginCommand()
        {

            if (BeginDownWindow is null)
                BeginDownWindow = _container.Resolve<BeginCountDownWindow>();

            var vm = BeginDownWindow.DataContext as BeginCountDownWindowViewModel;

            // Example: digits 1, 2, 3, 0 give (1·10 + 2)·60 + (3·10 + 0) = 720 + 30 = 750 seconds.
            vm.timeSecNum = ((ucTimerNumVM1.TimerNum * 10 + ucTimerNumVM2.TimerNum) * 60) + (ucTimerNumSecVM1.TimerNum * 10 + ucTimerNumSecVM2.TimerNum); //获取秒数
            // Finds the open SetTimerWindow, which is hidden and then made the owner of the
            // countdown window.
            var parent = this.GetWindowHandle<SetTimerWindow>();
            parent.Hide();

            // Start runs after timeSecNum is set, because it builds the countdown state from it.
            vm.Start();

            BeginDownWindow.Owner = parent;

            BeginDownWindow.Show();

            string eventId = "teacher_click_newwhiteboard_timercountdownstart";
            BigMessage message = DataManager.Instance.GetMessageInfo(eventId, "", "");
            _container.Resolve<IBigDataService>().SendMessageAsync(message);
        }

        /// <summary>
        /// Returns the first open window of type T, or null if there is none.
        /// </summary>
        public Window GetWindowHandle<T>() where T : Window
        {
            return Application.Current.Windows.OfType<T>().FirstOrDefault();
        }
    }
}
