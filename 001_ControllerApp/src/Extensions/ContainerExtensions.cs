/*
 * Registers every navigable page and popup, the view models, the application services and the
 * logging objects in a Prism container over Unity, and returns the same registry so the three
 * methods can be chained. Most services are built by hand so that settings, storage and web API
 * objects are shared instances, and the objects created later take them as constructor arguments.
 * The mapper resolves its helper types from the container only when mapping runs, so those types
 * only need to be registered by then. The Serilog logger is read from the static Log.Logger, so
 * Serilog must be configured before RegisterServices and RegisterLogger run.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Services;
using ControllerApp.Services.Controller;
using ControllerApp.Services.LimitsImplementation;
using ControllerApp.Services.SqLite;
using ControllerApp.Services.Storage;
using ControllerApp.Services.WebApi;
using ControllerApp.ViewModels.ControlPoint;
using ControllerApp.ViewModels.KeyUsers;
using ControllerApp.ViewModels.Popups;
using ControllerApp.Views;
using ControllerApp.Views.AccessRight;
using ControllerApp.Views.Authorization;
using ControllerApp.Views.ControlPoint;
using ControllerApp.Views.ControllerWizard;
using ControllerApp.Views.Groups;
using ControllerApp.Views.KeyUsers;
using ControllerApp.Views.Monitor;
using ControllerApp.Views.Popups;
using ControllerApp.Views.Reports;
using ControllerApp.Views.Settings;
using ControllerApp.Views.Tools;
using ControllerSubModule.Email;
using ControllerSubModule.Logger;
using ControllerSubModule.WebApi;
using Prism.Ioc;
using Prism.Logging;
using Prism.Plugin.Popups;
using Prism.Unity;
using Serilog;
using Unity;
using Xamarin.Forms;
using XamBasePacket.Interfaces.Api;
using XamBasePacket.Services.Api;

namespace ControllerApp.Extensions
{
    /// <summary>
    /// Methods extensions for containerRegistry
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>
        /// Register View for navigation services
        /// </summary>
        /// <param name="containerRegistry">container with data</param>
        /// <returns>модифицированная коллекция containerRegistry</returns>
        public static IContainerRegistry RegisterViews(this IContainerRegistry containerRegistry)
        {
            /* START ******** Prism Popups Registration ********/
            containerRegistry.RegisterPopupNavigationService();
            /* START ******** Prism default view ******** */

            containerRegistry.RegisterForNavigation<ColoredNavigationPage>("NavigationPage");

            /* START ******** Registration page's ******** */
            containerRegistry.RegisterForNavigation<RegisterPage>();
            // A registration with no name argument uses the page class name as its navigation key,
            // so renaming a page class changes the key that string-based navigation must use.
            containerRegistry.RegisterForNavigation<ControlPanelPage>();
            containerRegistry.RegisterForNavigation<ControlPointsPage>();

            containerRegistry.RegisterForNavigation<LocationsPage>();
            containerRegistry.RegisterForNavigation<DepartmentsPage>();

            // nameof yields the same key as the default, but the compiler keeps the string in step
            // with the class name.
            containerRegistry.RegisterForNavigation<KeyUsersPage>(nameof(KeyUsersPage));
            containerRegistry.RegisterForNavigation<KeyUserRightsPage>(nameof(KeyUserRightsPage));
            containerRegistry.RegisterForNavigation<ManualControlPage>();
            containerRegistry.RegisterForNavigation<OnlineEventsMonitorPage>();
            containerRegistry.RegisterForNavigation<ReportsPage>();
            containerRegistry.RegisterForNavigation<BasicSettingsPage>();
            containerRegistry.RegisterForNavigation<BackupSettingsPage>();
            containerRegistry.RegisterForNavigation<MainPage>("MainPage");
            containerRegistry.RegisterForNavigation<KeyUserDetailPage>();
            containerRegistry.RegisterForNavigation<KeyUserSettingsPage>();
            // The two-type form binds the given view model directly instead of leaving it to the
            // view model naming convention used for the single-type registrations.
            containerRegistry.RegisterForNavigation<KeyTypePage, KeyTypePageViewModel>();
            containerRegistry.RegisterForNavigation<WorkModeTypePage, WorkModePageViewModel>();
            containerRegistry.RegisterForNavigation<RelayModeTypePage, RelayPageViewModel>();
            containerRegistry.RegisterForNavigation<WebViewPage>();
            containerRegistry.RegisterForNavigation<KeyAssignPage>();
            containerRegistry.RegisterForNavigation<StyledTabbedPage>();
            containerRegistry.RegisterForNavigation<KeyAccessBindCPPage>();
            containerRegistry.RegisterForNavigation<CpNetworkPage>();
            containerRegistry.RegisterForNavigation<CpExtendedPage>();
            containerRegistry.RegisterForNavigation<CpMainPage>();
            containerRegistry.RegisterForNavigation<SchedulersPage>();
            containerRegistry.RegisterForNavigation<LockModePage>();
            containerRegistry.RegisterForNavigation<EditSchedulePage>();
            containerRegistry.RegisterForNavigation<CpInfoPage>();
            containerRegistry.RegisterForNavigation<ReportSettingsPage>();
            containerRegistry.RegisterForNavigation<OnlineEventsSettingsPage>();
            containerRegistry.RegisterForNavigation<ReportsResultPage>();
            containerRegistry.RegisterForNavigation<KeyUserInfoPage>();
            containerRegistry.RegisterForNavigation<SplashPage>();
            // Popups go through the same navigation registry as pages, so they need the popup
            // navigation service registered at the start of this method.
            containerRegistry.RegisterForNavigation<AboutPopup>();

            /* START ******** Wizard ******** */
            containerRegistry.RegisterForNavigation<WizardPage1>();
            containerRegistry.RegisterForNavigation<WizardWiFiDirectPage>();
            containerRegistry.RegisterForNavigation<WizardPage2>();
            containerRegistry.RegisterForNavigation<WizardPage3>();
            containerRegistry.RegisterForNavigation<WizardFinishPage>();
            containerRegistry.RegisterForNavigation<WizardSignUpPage>();
            containerRegistry.RegisterForNavigation<Views.Popups.FirmwarePopupPage>();
            containerRegistry.RegisterForNavigation<WiFiDirectIosPopup>();

            containerRegistry.RegisterForNavigation<GroupModePage>();
            containerRegistry.RegisterForNavigation<StandalonePopup>();
            containerRegistry.RegisterForNavigation<ProgressBarPopup>();
            containerRegistry.RegisterForNavigation<Views.Popups.WifiSelectionPopup, WiFiSelectionPopupViewModel>();
            containerRegistry.RegisterForNavigation<ManualCardInputPopup>();
            containerRegistry.RegisterForNavigation<HelpPopup>();
            containerRegistry.RegisterForNavigation<SimpleAddEditPopup>();

            containerRegistry.RegisterForNavigation<InfoActionPopup>();
            // RouterInfoPage is bound to CpInfoPageViewModel, so changes to that view model also
            // affect this page.
            containerRegistry.RegisterForNavigation<RouterInfoPage, CpInfoPageViewModel>();
            containerRegistry.RegisterForNavigation<ImportConflictPopup>();
            containerRegistry.RegisterForNavigation<LimitsInformationPage>();
            containerRegistry.RegisterForNavigation<GroupsTabbedPage>();
            containerRegistry.RegisterForNavigation<SettingsTabbedPage>();
            containerRegistry.RegisterForNavigation<CloudSettingsPopup>();
            containerRegistry.RegisterForNavigation<ToolsTabbedPage>();
            containerRegistry.RegisterForNavigation<RootSettingsPage>();
            containerRegistry.RegisterForNavigation<CloudSettingsPage>();
            containerRegistry.RegisterForNavigation<DatabaseMaintainPage>();
            containerRegistry.RegisterForNavigation<DirectConnectionPage>();
            containerRegistry.RegisterForNavigation<AccessRightsTabbedPage>();
            containerRegistry.RegisterForNavigation<PickerSelectionPage>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage>();
            containerRegistry.RegisterForNavigation<AddEditUserAccessPopup, AddEditUserAccessRightPopupViewModel>();
            // Returning the registry lets a caller chain RegisterServices and RegisterLogger after
            // this call.
            return containerRegistry;
        }

        /// <summary>
        /// Register services which used in ViewModel
        /// </summary>
        /// <param name="containerRegistry">container with data</param>
        /// <returns>Register services</returns>
        public static IContainerRegistry RegisterServices(this IContainerRegistry containerRegistry)
        {
            // The configuration is built at once, but its service lambda does not run until the
            // mapper needs to construct a resolver or converter.
            MapperConfiguration config = new MapperConfiguration(cfg =>
            {
                // The container is resolved from inside the lambda at mapping time, so types
                // registered later in this method can still be resolved; a type that was never
                // registered fails only when a mapping first needs it.
                cfg.ConstructServicesUsing(type => containerRegistry.GetContainer().Resolve(type));
                cfg.AddProfile(new ControllerAppProfile());
            });
            // CreateMapper returns IMapper, so one mapper instance is registered under that
            // interface and shared by every consumer.
            containerRegistry.RegisterInstance(config.CreateMapper());

            // These objects are created by hand, not registered by type, so that
            // AppSettingsService receives exactly the storage instances registered below;
            // resolving either storage interface returns the same object the settings service
            // uses.
            StorageService storageService = new StorageService();
            SecureStorageService secureStorageService = new SecureStorageService();
            AppSettingsService appSettings = new AppSettingsService(storageService, secureStorageService);
            containerRegistry.RegisterInstance<IStorageService>(storageService);
            containerRegistry.RegisterInstance<ISecureStorageService>(secureStorageService);
            containerRegistry.RegisterInstance<IAppSettingsService>(appSettings);

            // Each object here takes an object created before it, so the order of these lines
            // cannot change; the registered HTTP client provider, API service and manager are the
            // same instances that are wired together.
            HttpClientProvider httpClientProvider = new HttpClientProvider();
            EvvirenApiService webApiProvider = new EvvirenApiService(appSettings, httpClientProvider);
            WebApiManager webApiService = new WebApiManager(webApiProvider, appSettings);
            containerRegistry.RegisterInstance<IHttpClientProvider>(httpClientProvider);
            containerRegistry.RegisterInstance<IExtendedApiService<IEvvirenApi>>(webApiProvider);
            containerRegistry.RegisterInstance<IWebApiService>(webApiService);

            // Log.Logger is read at this point, so the provider keeps whatever logger Serilog has
            // when RegisterServices runs.
            ApiLimitsProvider evvirenLimitsProvider = new ApiLimitsProvider(webApiService, appSettings, Log.Logger);
            // One instance is registered under both limits interfaces, so both interfaces see the
            // same state.
            containerRegistry.RegisterInstance<IEvvirenLimitsProvider>(evvirenLimitsProvider);
            containerRegistry.RegisterInstance<IApiEvvirenLimitsProvider>(evvirenLimitsProvider);

            // RegisterSingleton gives one instance for the container's lifetime, while Register
            // gives a new instance on every resolve; here the SQLite provider and context factory
            // are shared, and the data services below are transient.
            containerRegistry.RegisterSingleton<IEvvirenSqLiteProvider, PooledEfCoreSqLiteProvider>();
            containerRegistry.RegisterSingleton<IEvvirenDbContextFactory, EvvirenDbContextFactory>();
            containerRegistry.Register<IKeyBindControlPointService, KeyBindControlPointService>();
            containerRegistry.Register<IControlPointService, ControlPointService>();
            containerRegistry.Register<IKeyUserService, KeyUsersService>();
            containerRegistry.Register<ITimeScheduleService, TimeScheduleService>();
            containerRegistry.Register<IReportsService, ReportsService>();

            // The TCP service is a singleton, so all sync service instances, which are created
            // anew each time, share one TCP service.
            containerRegistry.RegisterSingleton<IControllerTcpService, ControllerTcpService>();
            containerRegistry.Register<IControllerSyncService, ControllerSyncService>();

            containerRegistry.Register<IEncryptionService, EncryptionService>();
            containerRegistry.Register<IUserKeyService, UserKeyService>();
            containerRegistry.Register<IViKeyService, ViKeyService>();
            containerRegistry.Register<IBackupService, BackupService>();

            containerRegistry.Register<IDirectService, DirectService>();
            containerRegistry.Register<IEmailService, EmailSender>();

            // The library's static dialogs instance is registered under its declared type, so view
            // models get it by injection and can use the DialogsExtensions helpers on it.
            containerRegistry.RegisterInstance(UserDialogs.Instance);
            return containerRegistry;
        }

        /// <summary>
        /// Register Serilog for logging
        /// </summary>
        /// <param name="containerRegistry">container with data</param>
        /// <returns>register Serilog Logger into container</returns>
        public static IContainerRegistry RegisterLogger(this IContainerRegistry containerRegistry)
        {
            // The static logger is captured when this runs, so a later reassignment of Log.Logger
            // does not reach objects that already resolved it.
            containerRegistry.RegisterInstance(Log.Logger);
            // Prism's logging interface wraps the same Serilog logger, so Prism output and
            // application output go to one set of sinks.
            containerRegistry.RegisterInstance<ILoggerFacade>(new SerilogLoggerFacade(Log.Logger));

            return containerRegistry;
        }
    }
}
