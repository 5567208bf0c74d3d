/*
 * Sets up the Prism application on a Unity container. The constructors hand an optional platform
 * initializer to the base class. RegisterTypes builds configuration only when IoCContainer reports
 * it is not configured, points the static CommonServiceLocator at the same container, and
 * registers logging and app services. OnInitialized then loads the XAML and starts navigation, and
 * OnResume resets a flag on the shared settings service.
 */
using System.Diagnostics;
using ControllerApp.Interfaces;
using ControllerApp.Views;
using CommonServiceLocator;
using Unity.ServiceLocation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Unity;
using Unity.Lifetime;
using ControllerSubModule;
using ControllerApp.Services.HttpService;
using ControllerApp.Utilities;
using ControllerApp.Services.MessageService;
using ControllerApp.Services.PopupService;
using ControllerApp.Services.OpenFileService;
using ControllerApp.Services.BarCodeService;
using ControllerApp.Services.SettingsService;
using ControllerApp.Services.Loggers;
using Prism.Plugin.Popups;
using ControllerApp.Services.SerializeService;
using ControllerApp.Services.SQLiteService;
using ControllerApp.Services.DocumentService;
using ControllerApp.Services.TrackingService;
using Xamarin.Essentials;
using ControllerApp.ViewModels;
using ControllerApp.Services.EventAggregatorService;
using ControllerApp.Services.GeolocateService;
using ControllerApp.Services.AutoMatcher;
using ControllerApp.Models.Queries;

namespace ControllerApp
{
    public partial class App : PrismApplication, IApp
    {
        /// <summary>
        /// Passes null, so no platform initializer adds registrations of its own.
        /// </summary>
        public App() : this(null) { }

        public App(IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        /// <summary>
        /// Each access creates a new locator wrapper around the current Unity container, so lookups
        /// go through the same registrations that Prism uses.
        /// </summary>
        public IServiceLocator ServiceLocator => new UnityServiceLocator(this.Container.GetContainer());

        protected override void OnInitialized()
        {
            InitializeComponent();

            // The returned task is not awaited, so OnInitialized returns before navigation
            // finishes.
            NavigationService.NavigateAsync("NavPage/MainPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {

            if (!IoCContainer.IsConfigured())
            {
                IConfigurationBuilder configurationBuilder = new ConfigurationBuilder();
                // The result is written to debug output under the "APP" category.
                var buildConfig = configurationBuilder.Build(Device.RuntimePlatform);
                Debug.WriteLine(buildConfig, "APP");
            }

            // The lambda captures containerRegistry, so code that uses the static locator resolves
            // from the same container as the registrations below.
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(containerRegistry.GetContainer()));

            RegisterSerilogDependencies(containerRegistry);

            // Each singleton is created once on first resolve and shared for the rest of the app's
            // life.
            containerRegistry.RegisterSingleton<INetChecker, NetChecker>();
            containerRegistry.RegisterSingleton<IHttpService, HttpService>();
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<IMessageService, MessageService>();
            containerRegistry.RegisterSingleton<IAppVersionTracking, AppVersionTracking>();
            containerRegistry.RegisterSingleton<IEventAggrigatorService, EventAggregatorService>();
            containerRegistry.RegisterSingleton<IRestoreDataBaseService, RestoreDataBaseService>();

            containerRegistry.RegisterSingleton<IPackageService, PackageService>();
        }

        private static void RegisterSerilogDependencies(IContainerRegistry containerRegistry)
        {
            // Plain Register gives every resolve a fresh FileManager and LogFile, unlike the
            // singleton services.
            containerRegistry.Register<IFileManager, FileManager>();
            containerRegistry.Register<ILogFile, LogFile>();
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }

        protected override void OnResume()
        {
            // Clears HavingMessage each time the app returns to the foreground.
            StaticValues.SettingsService.HavingMessage = false;
        }
    }
}
