/*
 * String keys shared by the UI module; the dialog names are the same strings CommonUIModule uses
 * to register InfoView, VerifyView, ExportCourseView, CourseWareView and NewTitleView, so callers
 * must pass these to open them.
 */
namespace WELDEDEX.TeacherSpace.CommonUI
{
    public class CommonUIConst
    {
        public const string ViewModel = "ViewModel";
        public const string ViewModelOpened = "ViewModelOpened";

        /// <summary>
        /// The value is "LayoutWindow", the name of the window type registered as the dialog host,
        /// not "BaseDlgWindow".
        /// </summary>
        public const string BaseDlgWindow = "LayoutWindow";
        public const string DialogWindow = "DialogWindow";
        public const string ExportCourseView = "ExportCourseView";
        public const string InfoView = "InfoView";
        public const string VerifyView = "VerifyView";
        public const string CourseWareView = "CourseWareView";
        public const string NewTitleView = "NewTitleView";

        public const string TipsView = "TipsView";
        public const string ErrorView = "ErrorView";
        public const string LoadingView = "LoadingView";
    }
}
