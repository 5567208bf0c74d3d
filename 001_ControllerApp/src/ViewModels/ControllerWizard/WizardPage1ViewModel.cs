/*
 * Runs the first wizard step, where the user names a new controller and picks how the phone
 * reaches it. The options are a direct connection (acted on only on iOS), a QR code scan, or an
 * Android WiFi scan for nearby controller networks. Each path validates the name first. The direct
 * and QR paths fill the controller and pass the same ControlPoint on to WizardPage2, while the
 * scan path hands the filtered network list to WizardWiFiDirectPage. InitializeAsync records the
 * phone's current network profile in SettingsService.WifiSettings, and returning with
 * WizardCanceled disconnects the phone from the controller's access point.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using XamBasePacket.Helpers;
using ControllerApp.Constants;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Resources;
using ControllerApp.ValidationAttributes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class WizardPage1ViewModel : BaseWizardViewModel
    {
        /// <summary>
        /// Performs the direct and QR connection attempts against ControlPoint.
        /// </summary>
        private readonly IDirectService _directService;

        /// <summary>
        /// Both commands are created lazily on first access and then reused.
        /// </summary>
        private DelegateCommand _qrScanCommand;

        private DelegateCommand _directByWiFiScanCommand;

        public WizardPage1ViewModel
        (
            INavigationService navigationService,
            IAppSettingsService appSettings,
            IControllerTcpService controllerTcp,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IWifiService wifiService,
            IDirectService directService,
            IEncryptionService encryptionService,
            IControlPointService controlPointService,
            IMapper mapper,
            IWebApiService webApiService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs
        ) : base(navigationService,
                appSettings,
                controllerTcp,
                eventAggregator,
                pageDialogService,
                encryptionService,
                controlPointService,
                mapper,
                webApiService,
                wifiService,
                dataContext,
                userDialogs)
        {
            _directService = directService;
            // Each instance starts with a fresh control point, which is passed to later pages
            // under the ControlPointVm navigation key.
            ControlPoint = new Models.ControlPointVm();
        }


        private string _controllerName;

        /// <summary>
        /// These attributes drive IsModelValid: the name is required and must pass
        /// SpecialCharacters, with messages taken from ValidationResource.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "ControlPointNameReq")]
        [SpecialCharacters]
        public string ControllerName
        {
            get => _controllerName;
            set => SetProperty(ref _controllerName, value);
        }

        protected override async void OnSubmit()
        {
            try
            {
                LogMethodStarted();
                // Returns early when the name is invalid or the platform is not iOS. On Android
                // this submit therefore does nothing, and the WiFi scan command is the connection
                // path there. The loader has not been shown yet at this point.
                if (!IsModelValid() || Device.RuntimePlatform != Device.iOS)
                {
                    return;
                }

                // The inner finally hides the loader on every exit after ShowLoader, including the
                // early return when the connection fails.
                try
                {
                    ShowLoader();
                    // The name is copied onto the control point before connecting, so
                    // DirectConnect receives it.
                    ControlPoint.Name = ControllerName;

                    var connect = await _directService.DirectConnect(ControlPoint);

                    if (!connect)
                    {
                        return;
                    }

                    // The connection state is copied from the control point only after
                    // DirectConnect returns true.
                    ConnectionState = ControlPoint.ConnectionState;
                    

                    // FillController completes before navigation, so WizardPage2 receives the
                    // filled control point.
                    await FillController();

                    await NavigationService.NavigateAsync("WizardPage2",
                        new NavigationParameters
                        {
                            {"ControlPointVm", ControlPoint}
                        });
                }
                finally
                {
                    HideLoader();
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

        /// <summary>
        /// The command is disabled while IsBusy is true and re-evaluated whenever IsBusy changes,
        /// which blocks a second scan while one is running.
        /// </summary>
        public DelegateCommand QrScanCommand => _qrScanCommand ?? (_qrScanCommand = new DelegateCommand(OnQrScan, () => !IsBusy).ObservesProperty(() => IsBusy));

        

        private async void OnQrScan()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                // The loader is already showing here, so an invalid name still goes through the
                // finally that hides it.
                if (!IsModelValid()) return;
                var res = await _directService.QrCodeDirect(ControlPoint);
                if (res)
                {
                    // FillController runs only after a successful QR connection.
                    await FillController();
                    // On this path the name is set after FillController, just before ControlPoint
                    // is handed to WizardPage2.
                    ControlPoint.Name = ControllerName;
                    await NavigationService.NavigateAsync("WizardPage2",
                        new NavigationParameters
                        {
                            {"ControlPointVm", ControlPoint}
                        });
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        public DelegateCommand DirectByWiFiScanCommand => _directByWiFiScanCommand ?? (_directByWiFiScanCommand = new DelegateCommand(OnDirectByWiFiScan, () => !IsBusy).ObservesProperty(() => IsBusy));

        
        private async void OnDirectByWiFiScan()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                // This path runs only on Android. On other platforms, or with an invalid name, it
                // returns and the finally hides the loader.
                if (Device.RuntimePlatform != Device.Android || !IsModelValid()) return;

                // Asks for location-when-in-use permission. A denial shows a warning and stops
                // before location services or WiFi are touched.
                var result = await PermissionsHelper.PermissionsRequest<Permissions.LocationWhenInUse>
                (new PermissionsHelper.PermissionParameters
                {
                    PageDialogService = PageDialogService
                });

                if ((bool)result == false)
                {
                    await PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.LocationPermissionRequired, AppResource.Ok);
                    return;
                }

                // Even with permission granted, location services that are switched off show a
                // warning and stop the scan.
                var enabled = await CommonExtensions.IsGeolocationEnabled();
                if (!enabled)
                {
                    await PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.LocationRequired, AppResource.Ok);
                    return;
                }

                // Scans for WiFi networks and keeps only those whose SSID starts with "lr",
                // ignoring case. For example, "LR-1234" is kept and "home" is dropped. A null scan
                // result stays null.
                var wifiList = await WiFiService.GetWifiNetworks();

                // ReSharper disable once PossibleMultipleEnumeration
                var res = wifiList?.Where(x => x.SSID.StartsWith("lr", StringComparison.OrdinalIgnoreCase))
                    .ToArray();
                // Logs whether a list came back and how many entries it has, using -1 when there
                // is no list.
                LogEvent("WiFiService", null, $"WiFi networks scan result:{res != null}", $"WiFi networks count:{res?.Length ?? -1}");
                // Only a null result stops here; an empty array still opens the next page with an
                // empty list.
                if (res == null) return;

                ControlPoint.Name = ControllerName;
                // Opens the WiFi selection page modally in Device mode, passing the named control
                // point and the filtered networks.
                await NavigationService.NavigateAsync("WizardWiFiDirectPage",
                        new NavigationParameters
                        {
                            {"ControlPointVm", ControlPoint},
                            {"List", res},
                            {"WizardWiFiMode", WizardWiFiMode.Device}
                        },
                        useModalNavigation: true, animated: true);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                await base.InitializeAsync(parameters);
                // Starts from empty settings, so when neither WiFi nor cellular is present, a
                // fresh WifiSettings with its default profile is stored.
                var settings = new Models.WifiSettings();
                if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                {
                    // When WiFi is present, the current WiFi details are read and tagged with the
                    // WiFi profile. If the service returns null, empty settings are used instead.
                    settings = WiFiService.GetWifiSettings() ?? new Models.WifiSettings();
                    settings.Profile = ConnectionProfile.WiFi;
                    LogEvent("SettingsService", null, "Save WIFI settings");
                }
                // Cellular is recorded only when WiFi is absent, so a phone connected to both
                // keeps the WiFi profile.
                if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular) && Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) == false)
                {
                    settings.Profile = ConnectionProfile.Cellular;
                }
                // Stored on SettingsService, where WizardPage3 later reads the SSID, address, mask
                // and gateway to suggest an IP.
                SettingsService.WifiSettings = settings;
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


        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // If the wizard was canceled after joining the controller's access point, the phone
            // disconnects from that SSID. Without an ApSSID, nothing is done.
            if (parameters.TryGetValue("WizardCanceled", out bool wizardCanceled) && wizardCanceled && !string.IsNullOrEmpty(ControlPoint?.ApSSID))
            {
                WiFiService.Disconnect(ControlPoint.ApSSID);
            }
        }

    }
}
