/*
 * Prism application root for a Xamarin.Forms app. RegisterTypes fills the container with the
 * logger, views, services and the app itself as IApp, sets the global service locator, and
 * installs OnLimitException as the TaskExceptionWrapper handler for LimitException. That handler
 * turns a limit failure into a localized alert that quotes the matching capacity from the limits
 * provider. Startup navigates to the splash page, and ResolveInitialNavigation, exposed through
 * IApp, reapplies the saved culture and opens the control panel. Each lifecycle hook only logs
 * after calling the base.
 */
using System;
using System.Threading.Tasks;
using ControllerApp.Entities;
using ControllerApp.Exceptions;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerSubModule.Logger;
using CommonServiceLocator;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Unity.ServiceLocation;
using Xamarin.Forms;
using XamBasePacket.Bases;
using Prism.Unity;

namespace ControllerApp
{
    public partial class App : PrismApplication, IApp
    {
        public App() : base()
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer) 
        { 
        }

        protected override void OnStart()
        {
            base.OnStart();
            Log.Logger.LogEvent("OnStart", nameof(App));
        }

        protected override void Initialize()
		{
            base.Initialize();
            Log.Logger.LogEvent("Initialize", nameof(App));
		}

        protected override void OnResume()
        {
            base.OnResume();
            Log.Logger.LogEvent("OnResume", nameof(App));
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            Log.Logger.LogEvent("OnSleep", nameof(App));
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterLogger();
            containerRegistry.RegisterViews();
            Log.Logger.LogEvent("RegisterTypes Views registered", nameof(App));

            // Registers this running instance, so anything resolving IApp gets the same
            // application object.
            containerRegistry.RegisterInstance<IApp>(this);
            Log.Logger.LogEvent("RegisterTypes Services registered", nameof(App));

            containerRegistry.RegisterServices();
            Log.Logger.LogEvent("RegisterTypes Location provider set", nameof(App));

            // The guard leaves an already configured locator provider in place; the lambda builds
            // a new UnityServiceLocator over the container each time it is invoked.
            if (!ServiceLocator.IsLocationProviderSet)
            {
                ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(containerRegistry.GetContainer()));
            }
           

            // Clearing first drops any earlier entries, so the table holds only the LimitException
            // handler added next.
            TaskExceptionWrapper.ExceptionsActions.Clear();
            TaskExceptionWrapper.ExceptionsActions.Add(typeof(LimitException), OnLimitException);
        }

        /// <summary>
        /// async void, so callers cannot await it. It returns quietly for any exception other than
        /// LimitException, or when displayError is false.
        /// </summary>
        private async void OnLimitException(Exception ex, ViewModelBase viewModel, bool displayError)
        {
            if (!(ex is LimitException limitEx))
            {
                return;
            }

            if (!displayError)
            {
                return;
            }
            // Services are resolved only after both early returns, when an alert will really be
            // shown.
            var pageDialogService = Container.Resolve<IPageDialogService>();

            var limits = Container.Resolve<IEvvirenLimitsProvider>();
            IEvvirenLimitsOptions limitsOptions = await limits.GetAsync();

            // The capacity quoted follows LimitType. For example, ControlPoint uses
            // ControllersCapacity, so a capacity of 10 yields the description formatted with the
            // control point label and 10.
            if (limitEx.LimitType == typeof(ControlPoint))
            {
                await pageDialogService.DisplayAlertAsync(
                    AppResource.LimitReached,
                    string.Format(AppResource.LimitReachedDescription, AppResource.ControlPoint, limitsOptions.ControllersCapacity), 
                    AppResource.Ok);
                return;
            }

            if (limitEx.LimitType == typeof(KeyUser))
            {
                await pageDialogService.DisplayAlertAsync(
                    AppResource.LimitReached,
                    string.Format(AppResource.LimitReachedDescription, AppResource.KeyUser, limitsOptions.KeyUsersCapacity),
                    AppResource.Ok);
                return;
            }

            if (limitEx.LimitType == typeof(AccessRights))
            {
                await pageDialogService.DisplayAlertAsync(
                    AppResource.LimitReached,
                    string.Format(AppResource.LimitReachedDescription, AppResource.AccessRights, limitsOptions.AccessRightsPresetCapacity),
                    AppResource.Ok);
                return;
            }

            // Any other LimitType still gets the alert, with "-" in place of both the label and
            // the capacity.
            await pageDialogService.DisplayAlertAsync(
                AppResource.LimitReached,
                string.Format(AppResource.LimitReachedDescription, "-", "-"),
                AppResource.Ok);
        }


        protected override void OnInitialized()
        {
            // Set before InitializeComponent, so the flag is already in effect when the app's XAML
            // loads.
            Device.SetFlags(new[] { "AppTheme_Experimental" });
            InitializeComponent();
            Log.Logger.LogEvent("OnInitialized", nameof(App));

            // The leading slash makes the navigation absolute, replacing the stack. The task is
            // not awaited.
            NavigationService.NavigateAsync("/SplashPage");
        }

        public async Task<INavigationResult> ResolveInitialNavigation()
        {
            Log.Logger.LogEvent("ResolveInitialNavigation", nameof(App));
            IAppSettingsService settingsService = Container.Resolve<IAppSettingsService>();
            // Assigning the property to itself runs its setter again, so whatever the setter does
            // with the stored culture is reapplied at startup.
            settingsService.CurrentCulture = settingsService.CurrentCulture;

            // Absolute URI that builds MainPage, then NavigationPage, then ControlPanelPage as a
            // fresh stack.
            return await NavigationService.NavigateAsync("/MainPage/NavigationPage/ControlPanelPage");
        }

        public Task LogOut()
        {
            Log.Logger.LogEvent("LogOut", nameof(App));
            // Only logs; nothing is cleared, and the task is already complete.
            return Task.CompletedTask;
        }
    }
}
