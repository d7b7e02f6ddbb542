using System;
using System.Collections.Generic;
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.Core;
using Xunit;

namespace TeacherSpace.Tests.CommonUI
{
    public class VerifyViewModelTests
    {
        private static VerifyViewModel Open(DateTime errorTime, Func<object, bool> check, List<IDialogResult> results)
        {
            var caller = new VerifyViewModel(null)
            {
                InfoTitle = "张老师，您好！",
                Title = "请完成验证",
                VerifyInfoItem = new VerifyInfo { courseId = "c1", userId = "u1" },
                ErrorTime = errorTime,
                CanCloseCallBack = check
            };
            var param = new DialogParameters();
            param.Add("ViewModel", caller);
            var dialog = new VerifyViewModel(null);
            dialog.RequestClose += results.Add;
            dialog.OnDialogOpened(param);
            return dialog;
        }

        [Fact]
        public void Right_code_answers_yes()
        {
            var results = new List<IDialogResult>();
            var dialog = Open(DateTime.Now.AddDays(-1), vm => ((VerifyViewModel)vm).VerifyCode == "123456", results);
            dialog.VerifyCode = "123456";
            dialog.YesCommand.Execute(null);
            Assert.Equal(ButtonResult.Yes, Assert.Single(results).Result);
            var answer = results[0].Parameters.GetValue<VerifyViewModel>("ViewModel");
            Assert.Equal("c1", answer.VerifyInfoItem.courseId);
            Assert.False(answer.IsInValidate());
        }

        [Fact]
        public void Wrong_codes_lock_the_dialog_after_three_tries()
        {
            var results = new List<IDialogResult>();
            var dialog = Open(DateTime.Now.AddDays(-1), vm => false, results);
            dialog.YesCommand.Execute(null);
            dialog.YesCommand.Execute(null);
            Assert.True(dialog.CanOK);
            Assert.False(dialog.IsInValidate());
            dialog.YesCommand.Execute(null);
            Assert.False(dialog.CanOK);
            Assert.True(dialog.IsInValidate());
            Assert.Equal(3, dialog.ErrorCount);
            Assert.Equal(DateTime.Today, dialog.ErrorTime.Date);
            Assert.Empty(results);
        }

        [Fact]
        public void Course_locked_today_cannot_be_verified()
        {
            var results = new List<IDialogResult>();
            var dialog = Open(DateTime.Now, vm => true, results);
            Assert.True(dialog.IsInValidate());
            dialog.YesCommand.Execute(null);
            Assert.Empty(results);
        }

        [Fact]
        public void Without_a_check_no_code_passes()
        {
            var results = new List<IDialogResult>();
            var dialog = Open(DateTime.Now.AddDays(-1), null, results);
            dialog.VerifyCode = "anything";
            dialog.YesCommand.Execute(null);
            Assert.Empty(results);
            Assert.Equal(1, dialog.ErrorCount);
        }
    }
}
