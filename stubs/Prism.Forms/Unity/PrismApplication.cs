// Stand-in for Prism.Unity.Forms (not served here): the application base; builds the Unity container, registers Prism's services, the platform's and the app's types, then starts the app.
using System;
using Prism.AppModel;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private UnityContainerExtension _containerExtension;

        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            _platformInitializer = initializer;
            Initialize();
            OnInitialized();
        }

        public IContainerProvider Container => _containerExtension;

        /// <summary>The application-level navigation service (navigates from the page on screen).</summary>
        protected INavigationService NavigationService { get; set; }

        protected virtual void Initialize()
        {
            var unity = new UnityContainer();
            _containerExtension = new UnityContainerExtension(unity);

            PageNavigationRegistry.PageFactory = type => unity.Resolve(type);
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) => view is Page page
                ? unity.Resolve(type, new DependencyOverride(typeof(INavigationService), new PageNavigationService(page)))
                : unity.Resolve(type));

            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);

            NavigationService = new PageNavigationService();
        }

        /// <summary>
        /// Registers only the container interfaces, the event aggregator, the page dialog service
        /// and an INavigationService factory. Prism.Unity.Forms also registers further services,
        /// such as module management and the application provider, which are absent here.
        /// </summary>
        private void RegisterRequiredTypes(UnityContainerExtension registry)
        {
            var unity = registry.Instance;
            registry.RegisterInstance(typeof(IContainerExtension), registry);
            registry.RegisterInstance(typeof(IContainerProvider), registry);
            registry.RegisterInstance(typeof(IContainerRegistry), registry);
            registry.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            registry.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            unity.RegisterFactory<INavigationService>(c => new PageNavigationService());
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnSleep()
        {
            base.OnSleep();
            NotifyShownPage(a => a.OnSleep());
        }

        protected override void OnResume()
        {
            base.OnResume();
            NotifyShownPage(a => a.OnResume());
        }

        private static void NotifyShownPage(Action<IApplicationLifecycleAware> action)
        {
            var page = PageNavigationService.GetVisiblePage();
            if (page == null) return;
            if (page is IApplicationLifecycleAware view) action(view);
            if (page.BindingContext is IApplicationLifecycleAware vm && !ReferenceEquals(vm, page)) action(vm);
        }
    }
}
