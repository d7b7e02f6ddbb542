using Prism.Commands;
using Prism.Mvvm;

namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    /// <summary>
    /// 计时器的一位数字：上下翻动，在 0..MaxSecTimerNum 之间循环
    /// </summary>
    public class UcTimerNumViewModel : BindableBase
    {
        private int timerNum;
        public int TimerNum { get => timerNum; set => SetProperty(ref timerNum, value); }

        private int maxSecTimerNum = 9;
        public int MaxSecTimerNum { get => maxSecTimerNum; set => SetProperty(ref maxSecTimerNum, value); }

        private DelegateCommand upCommand;
        public DelegateCommand UpCommand => upCommand ?? (upCommand = new DelegateCommand(() => TimerNum = TimerNum >= MaxSecTimerNum ? 0 : TimerNum + 1));

        private DelegateCommand downCommand;
        public DelegateCommand DownCommand => downCommand ?? (downCommand = new DelegateCommand(() => TimerNum = TimerNum <= 0 ? MaxSecTimerNum : TimerNum - 1));
    }
}
