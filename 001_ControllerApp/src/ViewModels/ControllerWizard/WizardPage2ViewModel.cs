/*
 * Lets the user pick the installation mode for the controller that WizardPage1 connected. Direct
 * mode marks the control point standalone, refuses an IP already used by another stored control
 * point, and finishes setup here. Network and Cloud modes ask the controller over TCP for the WiFi
 * networks it sees, mark it as a network control point, and open WizardWiFiDirectPage in
 * Controller mode. A failure, or a return with WizardCanceled, sets the connection mode back to
 * Standalone.
 */
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerSubModule.Resources;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class WizardPage2ViewModel : BaseWizardViewModel
    {
        private WizardInstallationMode _wizardMode;

        /// <summary>
        /// True only when the app is in cloud mode and the control point reports DHCP available; it
        /// is set once, in InitializeAsync.
        /// </summary>
        private bool _isP2PAvailable;

        private DelegateCommand _clearPasswordCommand;


        public WizardPage2ViewModel(
            INavigationService navigationService,
            IAppSettingsService settingsService,
            IControllerTcpService controllerTcpService,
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
            settingsService,
            controllerTcpService,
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
       
        public WizardInstallationMode WizardMode
        {
            get => _wizardMode;
            // The callback also raises IsStandalone, because that property has no field of its own
            // and is computed from WizardMode.
            set => SetProperty(ref _wizardMode, value, () => { RaisePropertyChanged(nameof(IsStandalone)); });
        }

        public bool IsP2PAvailable
        {
            get => _isP2PAvailable;
            set => SetProperty(ref _isP2PAvailable, value);
        }

        /// <summary>
        /// True only for Direct; Network and Cloud both count as not standalone.
        /// </summary>
        public bool IsStandalone => WizardMode == WizardInstallationMode.Direct;


        public DelegateCommand ClearPasswordCommand =>
            _clearPasswordCommand ?? (_clearPasswordCommand = new DelegateCommand(OnClearPassword, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnClearPassword()
        {
        }

        protected override async void OnSubmit()
        {
            try
            {
                LogMethodStarted();
                // IsBusy disables ClearPasswordCommand while the submit runs. The finally clears
                // it on every exit, including the early returns.
                IsBusy = true;
                LogEvent("WizardPage2ViewModel", null, $"Wizard Mode:{WizardMode}");
                switch (WizardMode)
                {
                    case WizardInstallationMode.Direct:
                        {
                            // Standalone is set before the IP check, so after a duplicate warning
                            // the control point is left standalone and the page stays open.
                            ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;
                            // The controller's DirectIp is compared against stored control points,
                            // and a match stops the setup.
                            var any = await ControlPointsService.IsIpExist(ControlPoint.DirectIp);
                            if (any)
                            {
                                await PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.IP_already_exist, AppResource.Ok);
                                return;
                            }
                            await FinishSetup(ControlPoint);
                            break;
                        }
                    case WizardInstallationMode.Cloud:
                    case WizardInstallationMode.Network:
                        {
                            // Cloud shares the network branch but is refused when the app is not set
                            // up for cloud.
                            if (WizardMode == WizardInstallationMode.Cloud && !SettingsService.IsCloud)
                            {
                                DisplayError(ErrorResource.CloudUnavailable);
                                return;
                            }

                            // A controller packet is built from the control point and settings,
                            // and the TCP request runs on a thread pool task. The returned list is
                            // passed unchanged to the next page.
                            var wifiList = await Task.Run(async () =>
                                await ControllerTcpService.GetWiFiNetworks(
                                    this.ControlPoint.GetPacketFromControlPoint(SettingsService)));

                            // Network is set only after the list arrives. Any failure before that
                            // point reaches a catch that sets Standalone.
                            ControlPoint.ConnectionModeCode = ConnectionMode.Network;
                            // The installation mode is passed along as well, because Cloud and
                            // Network share this branch.
                            await NavigationService.NavigateAsync("WizardWiFiDirectPage",
                                new NavigationParameters
                                {
                                    {"ControlPointVm", ControlPoint},
                                    {"List", wifiList},
                                    {"WizardWiFiMode", WizardWiFiMode.Controller},
                                    {"WizardInstallationMode", WizardMode}
                                },
                                useModalNavigation: true, animated: true);
                            break;
                        }

                    default:
                        // An unknown mode throws here; the general catch below logs it and resets
                        // the mode to Standalone.
                        throw new ArgumentOutOfRangeException(nameof(WizardMode));
                }
            }
            catch (ControllerException ex)
            {
                // A controller error resets the mode and shows the controller's own message to the
                // user.
                this.ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;
                await PageDialogService.DisplayAlertAsync(AppResource.Waring, ex.Message, AppResource.Ok);
            }
            catch (Exception ex)
            {
                // Any other error is only logged, after the same reset to Standalone.
                this.ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // Both cloud settings and DHCP on the control point are required; if either is false,
            // IsP2PAvailable stays false.
            IsP2PAvailable = this.SettingsService.IsCloud && this.ControlPoint.IsDhcpAvailable();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A return carrying WizardCanceled set to true undoes any Network mode that OnSubmit
            // set before opening the WiFi page.
            if (parameters.TryGetValue("WizardCanceled", out bool wizardCanceled) && wizardCanceled)
            {
                this.ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;
            }
        }

    }
}
