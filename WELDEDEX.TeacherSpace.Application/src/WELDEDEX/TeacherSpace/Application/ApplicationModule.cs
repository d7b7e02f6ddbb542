/*
 * Prism module that maps each of the application's service interfaces to its implementation in the
 * container. Register gives a new instance on every resolve. OnInitialized does nothing and the
 * injected region manager is only stored, so loading the module adds nothing beyond these type
 * mappings.
 */
using EVDEVAN.TeacherSpace.Application;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Application.UserInfoData;
using WELDEDEX.TeacherSpace.Interface;

namespace WELDEDEX.TeacherSpace.Application
{
    public class ApplicationModule : IModule
    {
        readonly IRegionManager _regionManager;
        public ApplicationModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }


        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ICourseFile, CourseFile>();
            containerRegistry.Register<ICourseService, CourseService>();
            containerRegistry.Register<ILoginService, LoginService>();
            containerRegistry.Register<IMediaService, MediaService>();
            containerRegistry.Register<IBookService, BookService>();
            containerRegistry.Register<IAuditingStoreService, AuditingStoreService>();
            containerRegistry.Register<IBigDataService, BigDataService>();
            containerRegistry.Register<IUnReadMsgDataService, UnReadMsgDataService>();
            containerRegistry.Register<IUserInfoService, UserInfoService>();
        }
    }
}
