using System.Collections.Generic;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using Xunit;

namespace TeacherSpace.Tests.CommonUI
{
    /// <summary>Office is not installed here: opening must report the failure to the view and the course page.</summary>
    public class OfficeViewModelTests
    {
        [Fact]
        public void PPT_that_cannot_be_shown_is_reported_as_failed()
        {
            var vm = new PPTViewModel { FileName = "/tmp/lesson.pptx" };
            var reports = new List<FileEventArgs>();
            vm.NotifyHandler += (s, e) => reports.Add((FileEventArgs)e);
            Assert.True(vm.IsSuccess);

            vm.Open(vm.FileName);

            Assert.False(vm.IsSuccess);
            var args = Assert.Single(reports);
            Assert.False(args.IsSuccess);
            Assert.Equal("/tmp/lesson.pptx", args.FileName);
            Assert.Equal("COMException", args.ErrorType);
            Assert.False(string.IsNullOrEmpty(args.ErrorMsg));
            Assert.Same(vm, vm.Notify(vm));
        }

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

        [Fact]
        public void Word_document_that_cannot_be_opened_is_reported_as_failed()
        {
            var vm = new WordViewModel();
            FileEventArgs args = null;
            vm.NotifyHandler += (s, e) => args = (FileEventArgs)e;
            vm.Open("/tmp/plan.docx");
            Assert.False(args.IsSuccess);
            Assert.Equal("/tmp/plan.docx", args.FileName);
            Assert.Equal(System.IntPtr.Zero, args.ExtraHwnd);
        }
    }
}
