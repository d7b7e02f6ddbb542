using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Services.Dialogs;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using Xunit;

namespace TeacherSpace.Tests.CommonUI
{
    public class DialogViewModelTests
    {
        private static List<CommonItem> Items(int count)
        {
            return Enumerable.Range(1, count).Select(i => new CommonItem { Title = "res" + i }).ToList();
        }

        /// <summary>The shell's course loader fills a view model that the open dialog takes over.</summary>
        private static ExportCourseViewModel Loaded(int forbidden)
        {
            var loaded = new ExportCourseViewModel();
            loaded.CourseTitle = "数学 第1课时";
            loaded.AllForbiddenItems = Items(forbidden);
            loaded.FileSize = 3 * 1048576;
            loaded.BookSize = 20 * 1048576;
            loaded.ChapterSize = 2 * 1048576;
            loaded.CanExportChapter = true;
            return loaded;
        }

        [Fact]
        public void ExportCourse_dialog_shows_sizes_and_forbidden_resources_and_answers_yes()
        {
            var dialog = new ExportCourseViewModel();
            IDialogResult closed = null;
            dialog.RequestClose += r => closed = r;
            var param = new DialogParameters();
            param.Add("ViewModelOpened", new Action<ExportCourseViewModel>(p => p.UpdateState(Loaded(3))));

            dialog.OnDialogOpened(param);

            Assert.True(dialog.CanOK);
            Assert.False(dialog.IsLoading);
            Assert.Equal("数学 第1课时", dialog.CourseTitle);
            Assert.Equal("预计文件大小 " + FileHelper.GetFileSizeStr(3 * 1048576), dialog.Status);
            Assert.Equal(new[] { "res1", "res2", "res3" }, dialog.ForbiddenItems.Select(i => i.Title));
            Assert.Equal(75, dialog.ScrollHeight);

            dialog.CanExportTextBook = true;
            Assert.Equal("预计文件大小 " + FileHelper.GetFileSizeStr(23 * 1048576), dialog.Status);
            dialog.CheckedExportType = 1;
            Assert.Equal("预计文件大小 " + FileHelper.GetFileSizeStr(5 * 1048576), dialog.Status);

            dialog.YesCommand.Execute(null);
            Assert.Equal(ButtonResult.Yes, closed.Result);
            var answer = closed.Parameters.GetValue<ExportCourseViewModel>("ViewModel");
            Assert.True(answer.CanExportTextBook);
            Assert.Equal(1, answer.CheckedExportType);
        }

        [Fact]
        public void ExportCourse_type_change_without_book_keeps_course_size_only()
        {
            var dialog = new ExportCourseViewModel();
            dialog.UpdateState(Loaded(0));
            dialog.CheckedExportType = 1;
            dialog.CheckedExportType = 0;
            Assert.Equal("预计文件大小 " + FileHelper.GetFileSizeStr(3 * 1048576), dialog.Status);
        }

        [Fact]
        public void ExportCourse_long_forbidden_list_scrolls_at_fixed_height()
        {
            var dialog = new ExportCourseViewModel();
            dialog.UpdateState(Loaded(7));
            Assert.Equal(7, dialog.ForbiddenItems.Count);
            Assert.Equal(141, dialog.ScrollHeight);
        }

        [Fact]
        public void ExportCourse_without_course_info_cannot_be_confirmed()
        {
            var dialog = new ExportCourseViewModel();
            dialog.UpdateState(null);
            Assert.False(dialog.CanOK);
            Assert.False(dialog.IsLoading);
            Assert.Equal("没有获取到课程信息，请重试.", dialog.Status);
        }

        [Fact]
        public void NewTitle_stays_open_while_the_callers_check_refuses_the_name()
        {
            var caller = new NewTitleViewModel { EditTitle = "课件名称", EditName = "第一课", Title = "新建课件" };
            caller.CanCloseCallBack = sender =>
            {
                var model = (NewTitleViewModel)sender;
                if (model.EditName == "第一课")
                {
                    model.EditName = "第一课(1)";
                    model.Status = "请使用推荐的名称";
                    return false;
                }
                return true;
            };
            var param = new DialogParameters();
            param.Add("ViewModel", caller);
            var dialog = new NewTitleViewModel();
            var results = new List<IDialogResult>();
            dialog.RequestClose += results.Add;
            dialog.OnDialogOpened(param);

            dialog.YesCommand.Execute(null);
            Assert.Empty(results);
            Assert.Equal("第一课(1)", dialog.EditName);
            Assert.Equal("请使用推荐的名称", dialog.Status);

            dialog.YesCommand.Execute(null);
            Assert.Single(results);
            Assert.Equal(ButtonResult.Yes, results[0].Result);
            Assert.Equal("第一课(1)", results[0].Parameters.GetValue<NewTitleViewModel>("ViewModel").EditName);
        }

        [Fact]
        public void Cancel_and_close_answer_no_and_none()
        {
            var dialog = new CourseWareViewModel();
            var results = new List<ButtonResult>();
            dialog.RequestClose += r => results.Add(r.Result);
            dialog.NoCommand.Execute(null);
            dialog.CloseCommand.Execute(null);
            Assert.Equal(new[] { ButtonResult.No, ButtonResult.None }, results.ToArray());
        }
    }
}
