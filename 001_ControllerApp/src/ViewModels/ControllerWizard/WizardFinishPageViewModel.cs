/*
 * Shows the last step of the controller wizard. After the base wizard initialization it fills a
 * title, a description and a reminder from the control point, choosing the texts by whether its
 * connection mode is Standalone or anything else. On submit it leaves the wizard for the main
 * page's control point list. Both methods log their start and end and catch and log any exception,
 * so failures are not passed to the caller.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Resources;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class WizardFinishPageViewModel : BaseWizardViewModel
    {
        /// <summary>
        /// These three backing fields are bound to the page and stay null until InitializeAsync
        /// finds a control point.
        /// </summary>
        private string _title;
        private string _description;
        private string _reminderText;

        public WizardFinishPageViewModel(
            INavigationService navigationService,
            IAppSettingsService appSettings,
            IControllerTcpService controllerTcp,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IEncryptionService encryptionService,
            IControlPointService controlPointService,
            IMapper mapper,
            IWebApiService webApiService,
            IWifiService wifiService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs
        ) : base(
            navigationService,
            appSettings,
            controllerTcp,
            eventAggregator,
            pageDialogService,
            encryptionService,
            controlPointService,
            mapper,
            webApiService,
            wifiService,
            dataContext, userDialogs)
        {
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public string ReminderText
        {
            get { return _reminderText; }
            set { SetProperty(ref _reminderText, value); }
        }

        /// <summary>
        /// This overrides the base submit hook as async void, so errors are caught and logged here,
        /// since no caller can await this method.
        /// </summary>
        protected override async void OnSubmit()
        {
            try
            {
                LogMethodStarted();
                // The leading slash makes this an absolute Prism navigation, which replaces the
                // whole page stack. The wizard pages are therefore removed once MainPage opens
                // with the control points tab and list.
                await NavigationService.NavigateAsync($@"/MainPage?activePage={AppResource.ControlPoints}/NavigationPage/ControlPointsPage");
                // The base submit runs only after navigation succeeds. If NavigateAsync throws,
                // the catch logs the exception and the base step is skipped.
                base.OnSubmit();
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                await base.InitializeAsync(parameters);
                // ControlPoint can still be null after base initialization. In that case the
                // title, description and reminder all stay null.
                if (ControlPoint != null)
                {
                    Title = ControlPoint.Name;
                    // Any connection mode other than Standalone gets the network texts. For
                    // example, Network shows the network-configured message.
                    Description = ControlPoint.ConnectionModeCode == Entities.ConnectionMode.Standalone ? AppResource.Controller_successfully_configured_as_standalone_control_point_and_stored_in_your_database__You_can_change_work_mode_in_any_time_through_control_point_settings_ :
                        AppResource.Controller_successfully_configured_as_network_control_point_and_stored_in_your_database__You_can_change_work_mode_in_any_time_through_control_point_settings;
                    // Standalone asks the user to set the remaining settings. Any other mode asks
                    // the user to reconnect the phone to its usual WiFi first.
                    ReminderText = ControlPoint.ConnectionModeCode == Entities.ConnectionMode.Standalone ? AppResource.PLEASE_SET_OTHER_SETTINGS :
                        AppResource.PLEASE_RECONNECT_PHONE_TO_YOUR_DEFAULT_WI_FI_NETWORK_FOR_SET_OTHER_CONTROLLER_SETTINGS;

                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded();
            }
        }
    }
}
