/*
 * Prism module entry point for the common board UI; its initialization step does no work.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Commands;
using System.Windows;
using System.Runtime.Versioning;
using WELDEDEX.TeacherBoard.CommonUI.Views;

namespace WELDEDEX.TeacherBoard.CommonUI
{
    public partial class BoardCommonUIModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }

}
