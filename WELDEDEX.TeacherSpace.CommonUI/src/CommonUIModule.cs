/*
 * Prism module that wires this library's views into the container when the module is loaded.
 * RegisterTypes adds three kinds of entries: views reachable through region navigation, named
 * dialogs shown through the dialog service, and explicit view-to-view-model pairings for the
 * ViewModelLocator. It also replaces Prism's default dialog host with LayoutWindow, so every
 * dialog opened through the dialog service appears inside that window. OnInitialized does nothing,
 * so loading the module has no effect beyond these registrations.
 */
using WELDEDEX.TeacherSpace.CommonUI.ViewModels;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Modularity;
using Prism.Regions;
using WELDEDEX.TeacherSpace.CommonUI.Views;
using System.Windows;

namespace WELDEDEX.TeacherSpace.CommonUI
{
    public class CommonUIModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // pptView -----
            containerRegistry.RegisterForNavigation<PPTView, PPTViewModel>();
            // RegisterForNavigation without a name uses the view's type name, here "ExcelView", as
            // the navigation key and pairs the view model with that view.
            containerRegistry.RegisterForNavigation<ExcelView, ExcelViewModel>();
            // Replaces the host window for all dialogs; Prism's type constraint requires
            // LayoutWindow to implement IDialogWindow.
            containerRegistry.RegisterDialogWindow<Views.LayoutWindow>();
            // 注册视图和ViewModel通知
            ViewModelLocationProvider.Register<PPTView, PPTViewModel>();
            // pptView -----
            // pdfView
            ViewModelLocationProvider.Register<PDFView, PDFViewModel>();
            // wordView
            ViewModelLocationProvider.Register<WordView, WordViewModel>();
            
            // excelView-----
            containerRegistry.RegisterDialog<ExcelView>("ExcelView");
            // excelView-----
            containerRegistry.RegisterDialog<InfoView, InfoViewModel>(CommonUIConst.InfoView);
            // These names come from CommonUIConst, so a caller opening one of these dialogs must
            // pass the same constant string.
            containerRegistry.RegisterDialog<VerifyView, VerifyViewModel>(CommonUIConst.VerifyView);
            containerRegistry.RegisterDialog<ExportCourseView, ExportCourseViewModel>(CommonUIConst.ExportCourseView);
            containerRegistry.RegisterDialog<CourseWareView, CourseWareViewModel>(CommonUIConst.CourseWareView);
            containerRegistry.RegisterDialog<NewTitleView, NewTitleViewModel>(CommonUIConst.NewTitleView);
            // 文字
            containerRegistry.RegisterForNavigation<TextView, TextViewModel>();
            // 图片
            containerRegistry.RegisterForNavigation<ImageView, ImageViewModel>();
            // 视频
            containerRegistry.RegisterForNavigation<VideoView, VideoViewModel>();
            containerRegistry.RegisterForNavigation<VideoHtmlView, VideoHtmlViewModel>();
            containerRegistry.RegisterForNavigation<AudioHtmlView, AudioHtmlViewModel>();
            // ProgressWindow--------
            containerRegistry.RegisterForNavigation<ProgressWindow, ProgressWindowViewModel>();
            // ProgressWindow--------
            // TipsView--------
            containerRegistry.RegisterForNavigation<TipsView, TipsViewModel>();
            // TipsView--------
            // ErrorView--------
            containerRegistry.RegisterForNavigation<ErrorView, ErrorViewModel>();
            // ErrorView--------
            // LoadingView--------
            containerRegistry.RegisterForNavigation<LoadingView, LoadingViewModel>();
            // LoadingView--------
            // ToastWindow--------
            containerRegistry.RegisterForNavigation<ToastWindow, ToastWinodwViewModel>();
            // ToastWindow-------
            // DownloadWindow--------
            containerRegistry.RegisterForNavigation<DownloadWindow, DownloadWindowViewModel>();
            // DownloadWindow-------

            containerRegistry.RegisterForNavigation<ViewA, ViewAViewModel>();
        }
    }
}
