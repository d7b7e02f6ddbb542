/*
 * A Prism module for the course feature. It receives the region manager through its constructor
 * and keeps it, while its OnInitialized step does nothing here.
 */
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using WELDEDEX.TeacherSpace.Course.Views;

namespace WELDEDEX.TeacherSpace.Module
{
    public partial class CourseModule : IModule
    {
        private readonly IRegionManager _regionManager;

        public CourseModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
