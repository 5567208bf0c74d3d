/*
 * Drives a page that joins the selected control point's own Wi-Fi access point and talks to it
 * directly. One command copies that access point's SSID or password to the clipboard. Another
 * command works as a toggle. When the page is already directly connected, it drops the Wi-Fi and
 * reloads the item. Otherwise it checks Android location access, joins the network, switches the
 * item to temporary direct mode and calls the direct service, falling back to a TCP ping when that
 * fails. A third command opens a tabbed controller page, and the three commands can execute only
 * while IsBusy is false.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Device;
using ControllerSubModule.Resources;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using XamBasePacket.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Tools
{
    public class DirectConnectionPageViewModel : ConnectionViewModelBase
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IPageDialogService _pageDialogService;
        private readonly IWifiService _wifiService;
        private readonly IDirectService _directService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Backs IsConnected; it is set from OnConnectionStateChanged and cleared in the disconnect
        /// branch of OnSearchAndConnect.
        /// </summary>
        private bool _isConnected;
        private DelegateCommand<ClipboardItemType?> _copyCommand;
        private DelegateCommand _searchAndConnectCommand;
        private DelegateCommand _goToControllerCommand;

        public DirectConnectionPageViewModel(
            IControllerTcpService controllerTcpService, 
            IAppSettingsService appSettingsService, 
            IMapper mapper, 
            IControlPointService controlPointService, 
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs,
            IPageDialogService pageDialogService,
            IWifiService wifiService,
            IDirectService directService, 
            INavigationService navigationService) 
            : base(
                controllerTcpService, 
                appSettingsService,
                mapper,
                controlPointService,
                dataContext,
                userDialogs)
        {
            _userDialogs = userDialogs;
            _pageDialogService = pageDialogService;
            _wifiService = wifiService;
            _directService = directService;
            _navigationService = navigationService;
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        /// <summary>
        /// Created on first access and reused. The parameter is nullable, so a binding without a
        /// value reaches OnCopy, which returns at once.
        /// </summary>
        public DelegateCommand<ClipboardItemType?> CopyCommand =>
            _copyCommand ?? (_copyCommand = new DelegateCommand<ClipboardItemType?>(OnCopy,
                _ => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Sets IsBusy for its whole run, and the ObservesProperty hooks then disable all three
        /// commands until the finally block clears it.
        /// </summary>
        private async void OnCopy(ClipboardItemType? item)
        {
            LogMethodStarted(nameof(OnCopy));

            if (!item.HasValue)
            {
                return;
            }

            try
            {
                IsBusy = true;

                // This return still passes through the finally block, so IsBusy is reset and the
                // end is logged.
                if (SelectedItem == null)
                {
                    _userDialogs.ShowValidationToast(AppResource.NeedSetControlPoint);
                    return;
                }

                switch (item)
                {
                    case ClipboardItemType.Ssid:
                        await Clipboard.SetTextAsync(SelectedItem.ApSSID);
                        break;

                    case ClipboardItemType.Password:
                        await Clipboard.SetTextAsync(SelectedItem.ApPassword);
                        break;
                }

                _userDialogs.ShowSuccessToast(AppResource.Copied);
            }
            finally
            {
                IsBusy = false;

                LogMethodEnded(nameof(OnCopy));
            }
        }

        public DelegateCommand SearchAndConnectCommand =>
            _searchAndConnectCommand ?? (_searchAndConnectCommand = new DelegateCommand(OnSearchAndConnect,
                () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Acts as a connect/disconnect toggle. The first branch handles an existing direct
        /// connection and returns. The rest of the method validates the item and the platform,
        /// joins the access point and tries a direct connection.
        /// </summary>
        private async void OnSearchAndConnect()
        {
            try
            {
                LogMethodStarted(nameof(OnSearchAndConnect));
                // The loader is hidden in the outer finally, so every return path below removes
                // it, including the early return inside the disconnect branch.
                ShowLoader();

                // Both conditions must hold. If the state is Direct but IsConnected is false,
                // control falls through and is stopped later by the Direct check with the
                // Connected message.
                if (ConnectionState == ConnectionState.Direct && IsConnected)
                {
                    // Tells the finally block whether the hotspot was dropped.
                    var disconnectFailed = false;
                    try
                    {
                        // Failure to drop the hotspot leaves the state as it was; the finally
                        // block below skips the reset for this return path.
                        if (!_wifiService.Disconnect(SelectedItem.ApSSID))
                        {
                            disconnectFailed = true;
                            DisplayError(AppResource.WiFiDisconnectionFailed);
                            return;
                        }

                        // Waits one second after leaving the network before ItemChangedTask
                        // reloads the item's state through the base class.
                        await Task.Delay(TimeSpan.FromSeconds(1));

                        if (SelectedItem != null)
                        {
                            await ItemChangedTask(SelectedItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the disconnect or the reload are only logged; the user sees
                        // no message, and the finally block still marks the page offline.
                        LogError(ex, nameof(OnSearchAndConnect));
                    }
                    finally
                    {
                        // Runs even if the reload throws, so the page ends up offline after a
                        // disconnect attempt unless the hotspot could not be dropped.
                        if (!disconnectFailed)
                        {
                            IsConnected = false;
                            ConnectionState = ConnectionState.Offline;
                        }
                    }

                    // Returning here means one tap disconnects and the next tap runs the connect
                    // path.
                    return;
                }

                if (SelectedItem == null)
                {
                    _userDialogs.ShowValidationToast(AppResource.NeedSetControlPoint);
                    return;
                }

                // On Android, the connect path requires the LocationWhenInUse permission and then
                // enabled location services before joining. Other platforms skip both checks.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var permissionResult = await PermissionsHelper.PermissionsRequest<Permissions.LocationWhenInUse>(new PermissionsHelper.PermissionParameters
                    {
                        PageDialogService = _pageDialogService
                    });

                    if (!permissionResult)
                    {
                        DisplayError(AppResource.LocationPermissionRequired);
                        return;
                    }
                }

                if (Device.RuntimePlatform == Device.Android && !await CommonExtensions.IsGeolocationEnabled())
                {
                    DisplayError(AppResource.LocationRequired);
                    return;
                }

                // Only reached when the disconnect branch was not taken, so a Direct state here
                // means IsConnected is false. The user is told the page is already connected, and
                // nothing is changed.
                if (ConnectionState == ConnectionState.Direct)
                {
                    DisplayError(AppResource.Connected);
                    return;
                }

                // An access point without an SSID cannot be joined, so the flow stops before any
                // network call.
                if (string.IsNullOrEmpty(SelectedItem?.ApSSID))
                {
                    DisplayError(ValidationResource.EmptySsid);
                    return;
                }

                // Security follows from the password: a password such as "abc12345" selects WPA,
                // while an empty or null password selects an open network.
                var connectResult = await _wifiService.ConnectToWiFi(SelectedItem.ApSSID, SelectedItem.ApPassword,
                    !string.IsNullOrEmpty(SelectedItem.ApPassword) ? WiFiSecurity.WPA : WiFiSecurity.Open);

                if (!connectResult.IsSuccess)
                {
                    DisplayError(AppResource.WiFiConnectionFailed);
                    return;
                }

                // Keeps the item's mode code from before EnableTemporaryDirectMode so the failure
                // path below can put it back.
                var connectionModeCode = SelectedItem.ConnectionModeCode;
                SelectedItem.EnableTemporaryDirectMode();

                var result = await _directService.DirectConnect(SelectedItem, CancellationToken.None);

                if (result)
                {
                    // On success the page is directly connected and the method returns before the
                    // fallback.
                    ConnectionState = ConnectionState.Direct;
                    _userDialogs.ShowSuccessToast(AppResource.Connected);
                    return;
                }

                // Fallback: restores the saved mode code and clears DirectIp, then pings the
                // controller through the normal TCP route. The page takes whatever connection
                // state the ping leaves on the item.
                SelectedItem.ConnectionModeCode = connectionModeCode;
                SelectedItem.DirectIp = null;

                await TcpExtensions.PingController(SelectedItem, ControllerTcpService, AppSettingsService, CancellationToken.None, 0);

                ConnectionState = SelectedItem.ConnectionState;
            }
            catch (ControllerException ex)
            {
                // ControllerException messages go to the user through the DisplayError override,
                // while any other exception is only logged.
                DisplayError(ex);
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnSearchAndConnect));
            }
            finally
            {
                // HideLoader is queued on the main thread rather than called directly, so it may
                // run after LogMethodEnded.
                MainThread.BeginInvokeOnMainThread(HideLoader);

                LogMethodEnded(nameof(OnSearchAndConnect));
            }
        }

        public DelegateCommand GoToControllerCommand =>
            _goToControllerCommand ?? (_goToControllerCommand = new DelegateCommand(OnGoToController,
                () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Returns before showing the loader when nothing is selected. The selected item goes to
        /// the tabbed page under the parameter key "ControlPointVm", and its name becomes the page
        /// title in the query string.
        /// </summary>
        private async void OnGoToController()
        {
            try
            {
                if (SelectedItem == null)
                {
                    _userDialogs.ShowValidationToast(AppResource.NeedSetControlPoint);
                    return;
                }

                ShowLoader();

                // LRE2RS485 devices get network and router-info tabs; every other device type gets
                // network, main and extended tabs.
                if (SelectedItem.Device == DeviceType.LRE2RS485)
                {
                    await _navigationService.NavigateAsync($"StyledTabbedPage?title={SelectedItem.Name}"
                                                           + "&createTab=CpNetworkPage"
                                                           + "&createTab=RouterInfoPage",
                        new NavigationParameters
                        {
                            [nameof(ControlPointVm)] = SelectedItem
                        });
                }
                else
                {
                    await _navigationService.NavigateAsync($"StyledTabbedPage?title={SelectedItem.Name}"
                                                           + "&createTab=CpNetworkPage"
                                                           + "&createTab=CpMainPage"
                                                           + "&createTab=CpExtendedPage",
                        new NavigationParameters
                        {
                            [nameof(ControlPointVm)] = SelectedItem
                        });
                }
            }
            finally
            {
                HideLoader();
            }
        }

        /// <summary>
        /// Runs the base handling first, then keeps IsConnected equal to whether the state is
        /// Direct. That agreement is what the disconnect branch of OnSearchAndConnect checks.
        /// </summary>
        protected override void OnConnectionStateChanged()
        {
            base.OnConnectionStateChanged();

            IsConnected = ConnectionState == ConnectionState.Direct;
        }

        /// <summary>
        /// When display is requested, the toast is queued on the main thread. It shows the first
        /// non-null text of the explicit message, the exception message and UnknownError. The base
        /// implementation then receives the same arguments.
        /// </summary>
        public override void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            if (displayError)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                    _userDialogs.ShowErrorToast(errorMessage ?? ex.Message ?? ErrorResource.UnknownError));
            }

            base.DisplayError(ex, errorMessage, displayError);
        }
    }
}
