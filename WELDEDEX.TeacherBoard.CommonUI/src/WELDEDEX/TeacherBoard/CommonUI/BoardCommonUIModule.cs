/*
 * 白板公共界面的 Prism 模块入口：为图片工具窗口指定视图模型（命名约定找不到其命名空间），初始化无操作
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
            // Prism runs RegisterTypes before OnInitialized, so this mapping is in place before
            // any auto-wired ImageToolWindow asks the locator for its view model, and nothing else
            // needs setting up.
            ViewModelLocationProvider.Register<ImageToolWindow, ImageToolWindowViewModel>();
        }
    }

}
