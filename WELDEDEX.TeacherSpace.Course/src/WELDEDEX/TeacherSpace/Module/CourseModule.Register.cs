using Prism.Ioc;
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using WELDEDEX.TeacherSpace.Course.ViewModels;
using WELDEDEX.TeacherSpace.Course.Views;

namespace WELDEDEX.TeacherSpace.Module
{
    public partial class CourseModule
    {
        /// <summary>
        /// 上课窗体与其ViewModel（view.DataContext 由 ViewModelLocator 注入）
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<GoCourseView, GoCourseViewModel>();
            containerRegistry.RegisterForNavigation<GoCourseOnlineView, GoCourseOnlineViewModel>();
            containerRegistry.RegisterForNavigation<GoCourseOnlineViewWnd, GoCourseOnlineWndViewModel>();
            containerRegistry.RegisterForNavigation<NavWindow, NavWindowViewModel>();
            containerRegistry.RegisterForNavigation<DiscussView, DiscussViewModel>();
            containerRegistry.RegisterForNavigation<DiscussBarView, DiscussBarViewModel>();
            containerRegistry.RegisterForNavigation<ExamBarView, ExamBarViewModel>();
        }
    }
}
