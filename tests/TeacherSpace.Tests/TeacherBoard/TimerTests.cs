using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using Xunit;

namespace TeacherSpace.Tests.TeacherBoard
{
    public class TimerTests
    {
        // As BeginCountDownWindowViewModel.Timer_Tick uses it: the set seconds less the elapsed seconds, shown "mm:ss".
        private static string Remaining(int setSeconds, int elapsedSeconds)
        {
            var count = new TimeProcessCount(setSeconds);
            count.TotalSecond = count.TotalSecond - elapsedSeconds;
            return count.GetMinute() + ":" + count.GetSecond();
        }

        [Fact]
        public void CountDownShowsRemainingMinutesAndSeconds()
        {
            Assert.Equal("05:00", Remaining(300, 0));
            Assert.Equal("04:59", Remaining(300, 1));
            Assert.Equal("00:10", Remaining(300, 290));
            Assert.Equal("01:05", Remaining(65, 0));
        }

        [Fact]
        public void LargestSettingKeepsTwoDigitsAndZeroIsPadded()
        {
            // The four digit pickers reach 99:59 at most.
            Assert.Equal("99:59", Remaining(99 * 60 + 59, 0));
            Assert.Equal("00:00", Remaining(0, 0));
        }

        [Fact]
        public void DigitPickerWrapsWithinItsRange()
        {
            var tens = new UcTimerNumViewModel { TimerNum = 5, MaxSecTimerNum = 5 };
            tens.UpCommand.Execute(null);
            Assert.Equal(0, tens.TimerNum);
            tens.DownCommand.Execute(null);
            Assert.Equal(5, tens.TimerNum);
            tens.DownCommand.Execute(null);
            Assert.Equal(4, tens.TimerNum);
        }
    }
}
