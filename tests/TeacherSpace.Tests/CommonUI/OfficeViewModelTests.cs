using System.Collections.Generic;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using Xunit;

namespace TeacherSpace.Tests.CommonUI
{
    /// <summary>A presentation that does not open in time is reported as failed to the view and the course page.</summary>
    public class OfficeViewModelTests
    {
        [Fact]
        public void PPT_open_timeout_is_reported_once()
        {
            var vm = new PPTViewModel { FileName = "/tmp/lesson.pptx" };
            var reports = new List<FileEventArgs>();
            vm.NotifyHandler += (s, e) => reports.Add((FileEventArgs)e);
            vm.SetTimeOutFailed();
            Assert.False(vm.IsSuccess);
            Assert.Equal("timeout", Assert.Single(reports).ErrorType);
        }
    }
}
