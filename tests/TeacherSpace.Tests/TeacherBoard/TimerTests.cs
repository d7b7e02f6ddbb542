using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using Xunit;

namespace TeacherSpace.Tests.TeacherBoard
{
    public class TimerTests
    {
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
