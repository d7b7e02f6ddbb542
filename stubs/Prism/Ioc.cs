// Stand-in for Prism (not served here): only the members this suite calls.
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    public interface IContainerRegistry
    {
        void Register<TFrom, TTo>() where TTo : TFrom;

        void RegisterForNavigation<TView>();

        void RegisterForNavigation<TView, TViewModel>();

        void RegisterDialog<TView>(string name);

        void RegisterDialog<TView, TViewModel>(string name);

        void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow;
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    /// <summary>
    /// The container of the app, handing on to a Unity container (<see cref="Instance"/>). It registers itself as
    /// IContainerExtension/IContainerProvider/IContainerRegistry and Prism's own services as singletons:
    /// IEventAggregator, IDialogService, IRegionManager.
    /// </summary>
    public class UnityContainerExtension : IContainerExtension
    {
        public UnityContainerExtension() : this(new UnityContainer())
        {
        }

        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            container.RegisterInstance<IContainerExtension>(this);
            container.RegisterInstance<IContainerProvider>(this);
            container.RegisterInstance<IContainerRegistry>(this);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IDialogService, DialogService>();
            container.RegisterSingleton<IRegionManager, RegionManager>();
        }

        public IUnityContainer Instance { get; }

        public T Resolve<T>()
        {
            return Instance.Resolve<T>();
        }

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            Instance.RegisterType<TFrom, TTo>();
        }

        /// <summary>Registers the view under its class name (navigation is never requested in this suite).</summary>
        public void RegisterForNavigation<TView>()
        {
            Instance.RegisterType(typeof(object), typeof(TView), typeof(TView).Name, (ITypeLifetimeManager)null);
        }

        public void RegisterForNavigation<TView, TViewModel>()
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            RegisterForNavigation<TView>();
        }

        public void RegisterDialog<TView>(string name)
        {
            Instance.RegisterType(typeof(object), typeof(TView), name, (ITypeLifetimeManager)null);
        }

        public void RegisterDialog<TView, TViewModel>(string name)
        {
            ViewModelLocationProvider.Register<TView, TViewModel>();
            RegisterDialog<TView>(name);
        }

        public void RegisterDialogWindow<TWindow>() where TWindow : IDialogWindow
        {
            Instance.RegisterType<IDialogWindow, TWindow>();
        }
    }
}
