using Prism.Ioc;
using Prism.Regions;
using Unity;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Interface;

namespace TeacherSpace.Tests.Application
{
    /// <summary>
    /// The services as the teacher client's start joins them: its ILog, then ApplicationModule's registrations.
    /// </summary>
    internal static class AppServices
    {
        public static T Resolve<T>()
        {
            var container = new UnityContainerExtension();
            container.Instance.RegisterType<ILog, CommonLog>();
            new ApplicationModule(container.Resolve<IRegionManager>()).RegisterTypes(container);
            return container.Resolve<T>();
        }
    }
}
