/*
 * Drives the wizard step in which a Wi-Fi network is picked and its password entered for a
 * controller. InitializeAsync takes the wizard's control point from the base class, then reads an
 * optional network list, the Wi-Fi mode and the installation mode from navigation parameters.
 * Refresh lists either nearby networks whose names start with lr, in Device mode, or the networks
 * the controller reports, in Controller mode. Submit stores the choice on the control point; in
 * Device mode the phone joins that network and the wizard moves to WizardPage2, otherwise the
 * controller may verify the network before the wizard moves to the result page.
 */
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.Views.Popups;
using ControllerSubModule.Device;
using Polly;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Constants.Events;
using ControllerApp.Interfaces.SqLite;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class WizardWiFiDirectPageViewModel : BaseWizardViewModel
    {
        private readonly IDirectService _directService;

        /// <summary>
        /// Null until a WizardWiFiMode navigation parameter arrives; while it is null, refresh does
        /// nothing.
        /// </summary>
        private WizardWiFiMode? _wiFiMode;
        private WizardInstallationMode _wizardMode;
        private ObservableCollection<WiFiViewModel> _networks;
        private WiFiViewModel _selectedNetwork;
        private string _password;
        private string _directImage;
        private string _directText;
        private bool _refreshing;
        private bool _isWifiPasswordEnabled;

        public WizardWiFiDirectPageViewModel(INavigationService navigationService, IAppSettingsService appSettings, IControllerTcpService controllerTcp, IEventAggregator eventAggregator, IPageDialogService pageDialogService, IWifiService wifiService, IDirectService directService, IEncryptionService encryptionService, IControlPointService controlPointService, IMapper mapper, IWebApiService webApiService, IEvvirenDbContextFactory dataContext, IUserDialogs userDialogs)
            : base(navigationService, appSettings, controllerTcp, eventAggregator, pageDialogService, encryptionService, controlPointService, mapper, webApiService, wifiService, dataContext, userDialogs)
        {
            _directService = directService;
        }

        public ObservableCollection<WiFiViewModel> Networks
        {
            get => _networks;
            set => SetProperty(ref _networks, value);
        }

        public WiFiViewModel SelectedNetwork
        {
            get => _selectedNetwork;
            // The callback runs only on a change, and clearing the selection leaves
            // IsWifiPasswordEnabled at its last value.
            set => SetProperty(ref _selectedNetwork, value, () =>
            {
                if (SelectedNetwork != null)
                {
                    IsWifiPasswordEnabled = SelectedNetwork.HasPassword;
                }
            });
        }

        public string Password
        {
            get => _password;

            set => SetProperty(ref _password, value);
        }

        public string DirectImage
        {
            get => _directImage;

            set => SetProperty(ref _directImage, value);
        }

        public string DirectText
        {
            get => _directText;

            set => SetProperty(ref _directText, value);
        }

        public bool Refreshing
        {
            get => _refreshing;

            set => SetProperty(ref _refreshing, value, OnRefreshingChanged);
        }

        private void OnRefreshingChanged()
        {
            // Re-checks whether submit can run, since submit is blocked while Refreshing is true.
            SubmitCommand.RaiseCanExecuteChanged();
        }

        public string WizardDirectTopText
        {
            // Any mode other than Standalone, including a null ControlPoint, gets the text about
            // choosing the user's own network.
            get => ControlPoint?.ConnectionModeCode != ConnectionMode.Standalone
                ? AppResource.Please_choose_your_Wi_Fi_zone_SSID_and_enter_password_for_connect_controller_to_your_Wi_Fi_zone
                : AppResource.WizardWiFiDirectDescription;
        }

        public string BottomPasswordText
        {
            // Follows the same rule as WizardDirectTopText: only Standalone asks for the
            // controller access point password.
            get => ControlPoint?.ConnectionModeCode != ConnectionMode.Standalone
                ? AppResource.Please_enter_password_for_your_Wi_Fi_zone
                : AppResource.PleaseEnterPasswordForControllerAP;
        }

        /// <summary>
        /// In standalone mode the controller keeps its own access point and joins no network.
        /// </summary>
        private bool UseLocalNetworkControlPoint => ControlPoint?.ConnectionModeCode == ConnectionMode.Standalone;

        public bool IsWifiPasswordEnabled
        {
            get => _isWifiPasswordEnabled;
            set => SetProperty(ref _isWifiPasswordEnabled, value);
        }

        /// <summary>
        /// Submit is enabled only when the page is neither busy nor refreshing; ObservesProperty
        /// re-evaluates this whenever either property changes.
        /// </summary>
        public override DelegateCommand SubmitCommand => _submitCommand ??= new DelegateCommand(OnSubmit, () => !IsBusy && !Refreshing).ObservesProperty(() => IsBusy).ObservesProperty(() => Refreshing);

        protected override async void OnSubmit()
        {
            var nav = new NavigationParameters();

            // The alert is not awaited, so the checks below run while it is still open.
            PageDialogService.DisplayAlertAsync(AppResource.Waring, DirectText, AppResource.Ok);

            // A secured network with no password entered stops before anything is sent.
            if (SelectedNetwork?.HasPassword == true && string.IsNullOrEmpty(Password))
            {
                PageDialogService.DisplayAlertAsync(AppResource.Waring, ValidationResource.PasswordReq, AppResource.Ok);
                return;
            }

            try
            {
                // SSID and password are stored before any branch, so they stay on the control
                // point even if a later step fails.
                ControlPoint.WifiSSID = SelectedNetwork?.Name;
                ControlPoint.WifiPassword = Password;

                // Only the event name is logged; the password value is not passed to the logger.
                if (Password != null && !UseLocalNetworkControlPoint)
                {
                    LogEvent(EvvirenMobileEvents.UiSetWizardWifiDirectWifiPassword);
                }

                if (_wiFiMode == WizardWiFiMode.Device)
                {
                    // The picked network is the controller's own access point: the phone joins it
                    // and the wizard goes on as after a QR scan.
                    ControlPoint.ApSSID = SelectedNetwork?.Name;
                    ControlPoint.ApPassword = Password;
                    // An empty or null password joins the network as open, otherwise as WPA.
                    var joined = await WiFiService.ConnectToWiFi(ControlPoint.ApSSID, Password,
                        string.IsNullOrEmpty(Password) ? WiFiSecurity.Open : WiFiSecurity.WPA);
                    // If joining or the direct connection fails, the method returns without
                    // navigating and without an error message.
                    if (joined.IsSuccess && await _directService.DirectConnect(ControlPoint))
                    {
                        await FillController();
                        await NavigationService.NavigateAsync("WizardPage2", new NavigationParameters { { "ControlPointVm", ControlPoint } });
                    }
                    return;
                }

                if (UseLocalNetworkControlPoint == false)
                {
                    // The controller joins the chosen network and must report an address on it;
                    // VerifyWifi throws a ControllerException when it does not.
                    await VerifyWifi(ControlPoint);
                }
                // Network mode is passed on in both the standalone and the network case.
                nav.Add(NavigationParametersConstants.NetworkConnection, ConnectionMode.Network);

                nav.Add(NavigationParametersConstants.WizardControlPoint, ControlPoint);
                nav.Add("WizardInstallationMode", _wizardMode);
                await NavigationService.NavigateAsync(NavigationConstants.WizardWiFiDirectResultPage, nav);
            }
            catch (ControllerException ex)
            {
                // The loader is hidden here and again in finally; the error toast is posted to the
                // main thread.
                UserDialogs.HideLoading();
                Device.BeginInvokeOnMainThread(() => UserDialogs.ShowErrorToast(ex.Message, DialogsExtensions.LongDuration));
            }
            catch (Exception ex)
            {
                // Other failures are only logged, with nothing shown to the user.
                LogError(ex);
            }
            finally
            {
                UserDialogs.HideLoading();
            }
        }

        public DelegateCommand<WiFiViewModel> NetworkTappedCommand => _networkTappedCommand ??= new DelegateCommand<WiFiViewModel>(OnNetworkTapped, arg => !IsBusy).ObservesProperty(() => IsBusy);

        private void OnNetworkTapped(WiFiViewModel network)
        {
            try
            {
                LogMethodStarted();

                // A null tap leaves the current selection as it is.
                if (network == null)
                {
                    return;
                }

                if (SelectedNetwork != null)
                {
                    // Keeps a single network marked: the previous one is cleared before the new
                    // one is flagged.
                    SelectedNetwork.IsSelected = false;
                }

                network.IsSelected = true;
                SelectedNetwork = network;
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
        public DelegateCommand RefreshCommand => _refreshCommand ??= new DelegateCommand(OnRefresh, () => !IsBusy).ObservesProperty(() => IsBusy);

        private DelegateCommand _refreshCommand;
        private DelegateCommand<WiFiViewModel> _networkTappedCommand;

        private async void OnRefresh()
        {
            try
            {
                LogMethodStarted();

                // With no mode there is no source to scan, so the list stays unchanged.
                if (_wiFiMode == null)
                {
                    return;
                }

                List<WifiNetwork> networks = null;

                switch (_wiFiMode)
                {
                    case WizardWiFiMode.Device:
                    {
                        // Scanning is skipped while location services are off, and Networks keeps
                        // its old content.
                        if (await CommonExtensions.IsGeolocationEnabled() == false)
                        {
                            return;
                        }

                        networks = await WiFiService.GetWifiNetworks();

                        // Keeps only SSIDs that start with lr in any letter case, so LR-1234 and
                        // lr_5 stay while Home-Net is dropped.
                        var points = networks?.Where(x => x.SSID.StartsWith("lr", StringComparison.OrdinalIgnoreCase)).ToArray();

                        if (points != null)
                        {
                            Networks = new ObservableCollection<WiFiViewModel>(points.Select(x => new WiFiViewModel(x)));
                        }
                        break;
                    }

                    case WizardWiFiMode.Controller:
                    {
                        try
                        {
                            // The control point is switched to Standalone only while the packet is
                            // built and sent; finally then sets it to Network whatever mode it had
                            // before.
                            ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;

                            // Task.Run moves the TCP request off the calling thread.
                            networks = (await Task.Run(async () => await ControllerTcpService.GetWiFiNetworks(ControlPoint.GetPacketFromControlPoint(SettingsService))))
                                ?.ToList();

                        }
                        catch (ControllerException ex)
                        {
                            // A controller error shows as a toast; networks stays null, so the
                            // list is left unchanged.
                            DisplayError(ex, showToast: true);
                        }
                        finally
                        {
                            ControlPoint.ConnectionModeCode = ConnectionMode.Network;
                        }


                        if (networks != null)
                        {
                            Networks = new ObservableCollection<WiFiViewModel>(networks.Select(x => new WiFiViewModel(x)));
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                // Refreshing is cleared on every path, including early returns, which also
                // re-enables submit.
                Refreshing = false;
                LogMethodEnded();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // The base class sets ControlPoint; without one, none of the texts, the image or
                // the modes below are set.
                await base.InitializeAsync(parameters);

                if (ControlPoint == null)
                {
                    return;
                }

                // Both texts are computed from ControlPoint, so they are raised explicitly once it
                // is known.
                RaisePropertyChanged(nameof(BottomPasswordText));
                RaisePropertyChanged(nameof(WizardDirectTopText));

                // Only Network mode selects the device-connection image and the network text;
                // every other mode gets the direct-connection image and description.
                DirectImage = ControlPoint.ConnectionModeCode == ConnectionMode.Network
                    ? ImageNameHelper.WizardDeviceConnection
                    : ImageNameHelper.WizardConnection;

                DirectText = ControlPoint.ConnectionModeCode == ConnectionMode.Network
                    ? AppResource.Please_choose_your_Wi_Fi_zone_SSID_and_enter_password_for_connect_controller_to_your_Wi_Fi_zone
                    : AppResource.WizardWiFiDirectDescription;

                // A network list passed from the previous page fills Networks without a scan.
                if (parameters.TryGetValue("List", out WifiNetwork[] networks))
                {
                    Networks = new ObservableCollection<WiFiViewModel>(networks.Select(x => new WiFiViewModel(x)));
                }


                // A missing key leaves the field as it was, so the Wi-Fi mode stays null and
                // refresh stays inactive.
                if (parameters.TryGetValue<WizardWiFiMode>("WizardWiFiMode", out var wifiMode))
                {
                    _wiFiMode = wifiMode;
                }

                if (parameters.TryGetValue<WizardInstallationMode>("WizardInstallationMode", out var wizMode))
                {
                    _wizardMode = wizMode;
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
