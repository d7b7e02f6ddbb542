/*
 * Prism module entry point for the common board UI: it ties the image tool window to its view model,
 * whose namespace the naming convention does not find; its initialization step does no work.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Commands;
using System.Windows;
using System.Runtime.Versioning;
using Prism.Mvvm;
using TeacherBoard.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Views;

namespace WELDEDEX.TeacherBoard.CommonUI
{
    public partial class BoardCommonUIModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            ViewModelLocationProvider.Register<ImageToolWindow, ImageToolWindowViewModel>();
        }
    }

}
