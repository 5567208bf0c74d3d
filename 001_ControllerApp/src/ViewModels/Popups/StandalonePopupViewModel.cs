/*
 * Connects the device to a control point's own Wi-Fi access point and switches the control point
 * to Standalone mode. Initialize prefills the SSID and password from the ControlPoint set up by
 * the base class. Search-and-connect joins that network, then tries a direct connection. On
 * success it saves the control point, uploads encryption keys, generates AP credentials if none
 * are stored, sets IsConnected and publishes update events. On failure it restores the previous
 * mode, clears DirectIp and pings to refresh the connection state. Submit is enabled only after a
 * successful connection and returns IsConnected to the caller. The copy command puts the SSID or
 * password on the clipboard.
 */
using System;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.ControlPoint;
using ControllerSubModule.Device;
using ControllerSubModule.Models;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ControllerApp.Constants;

namespace ControllerApp.ViewModels.Popups
{
    public class StandalonePopupViewModel : CpViewModelBase
    {
        private readonly IUserDialogs _dialogs;
        private readonly INavigationService _navigationService;
        private readonly IWifiService _wiFiService;
        private readonly IDirectService _directService;
        private readonly IEncryptionService _encryptionService;
        private readonly IMapper _mapper;
        private string _ssid;
        private string _password;
        private bool _isConnected;
        private DelegateCommand<ClipboardItemType?> _copyCommand;


        public StandalonePopupViewModel(INavigationService navigationService,
            IUserDialogs dialogs,
            IWifiService wiFiService,
            IDirectService directService,
            IEncryptionService encryptionService,
            IMapper mapper,
            IPageDialogService pageDialogService,
            IControllerTcpService controllerTcpService,
            IEventAggregator eventAggregator,
            IAppSettingsService appSettings,
            IEvvirenDbContextFactory contextFactory,
            IUserDialogs userDialogs) : base(appSettings, controllerTcpService,
            eventAggregator, pageDialogService,
            contextFactory, userDialogs)
        {
            _dialogs = dialogs;
            _wiFiService = wiFiService;
            _directService = directService;
            _encryptionService = encryptionService;
            _mapper = mapper;
            _navigationService = navigationService;
        }


        public string Ssid
        {
            get => _ssid;
            set => SetProperty(ref _ssid, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public bool IsConnected
        {
            get => _isConnected;
            // SearchButtonText is computed from IsConnected, so its change is raised together with
            // IsConnected.
            set => SetProperty(ref _isConnected, value, () => { RaisePropertyChanged(nameof(SearchButtonText)); });
        }

        public string SearchButtonText
        {
            get
            {
                // Only Android ever shows the Connected label. Every other platform always shows
                // the search label.
                if (Device.RuntimePlatform != Device.Android)
                {
                    return AppResource.SearchAndconnect;
                }

                if (!IsConnected)
                {
                    return AppResource.SearchAndconnect;
                }

                return AppResource.Connected;
            }
        }

        public DelegateCommand<ClipboardItemType?> CopyCommand => _copyCommand ?? (_copyCommand = new DelegateCommand<ClipboardItemType?>(
            OnCopy, _ =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy));

        /// <summary>
        /// A null item returns before IsBusy is touched. A value outside Ssid and Password copies
        /// nothing, but the toast still appears.
        /// </summary>
        private async void OnCopy(ClipboardItemType? item)
        {
            LogMethodStarted(nameof(OnCopy), null);
            if (!item.HasValue)
            {
                return;
            }

            try
            {
                IsBusy = true;
                if (item.HasValue)
                {
                    switch (item.Value)
                    {
                        case ClipboardItemType.Ssid:
                            await Clipboard.SetTextAsync(Ssid);
                            break;
                        case ClipboardItemType.Password:
                            await Clipboard.SetTextAsync(Password);
                            break;
                    }
                }

                _dialogs.ShowSuccessToast(AppResource.Copied);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(OnCopy), null);
            }
        }

        private DelegateCommand _searchAndConnectCommand;

        /// <summary>
        /// CanExecute only tests IsBusy; observing IsConnected just makes the command re-query when
        /// the connection flag changes.
        /// </summary>
        public DelegateCommand SearchAndConnectCommand => _searchAndConnectCommand ?? (_searchAndConnectCommand = new DelegateCommand(
            OnSearchAndConnect,
            () =>
            {
                return !IsBusy;
            }).ObservesProperty(() => IsBusy)
            .ObservesProperty(() => IsConnected));

        private async void OnSearchAndConnect()
        {
            try
            {
                LogMethodStarted(nameof(OnSearchAndConnect), null);

                IsBusy = true;

                // An empty SSID stops here. The finally block still clears IsBusy.
                if (string.IsNullOrEmpty(Ssid))
                {
                    DisplayError(ValidationResource.EmptySsid);
                    return;
                }

                // A non-empty password selects WPA; an empty or null one selects an open network.
                var connectRes = await _wiFiService.ConnectToWiFi(Ssid.ToString(),
                    Password, !string.IsNullOrEmpty(Password)
                        ? WiFiSecurity.WPA
                        : WiFiSecurity.Open);

                if (!connectRes.IsSuccess)
                {
                    DisplayError(AppResource.WiFiConnectionFailed);
                    return;
                }

                // Kept so the mode can be put back if the direct connection fails.
                var oldMode = ControlPoint.ConnectionModeCode;
                ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;
                if (await _directService.DirectConnect(ControlPoint, default))
                {
                    // Created for this attempt only and disposed in the finally block below, even
                    // if a save or the key upload throws.
                    var context = ContextFactory.CreateEvvirenDbContext();

                    try
                    {
                        // With serial number 0 this first save is skipped, but newly generated AP
                        // credentials below are still mapped and committed.
                        if (ControlPoint.SerialNumber != 0)
                        {
                            // map CR to entity
                            _mapper.Map(ControlPoint, ControlPoint.DbEntity);

                            context.ControlPoints.Update(ControlPoint.DbEntity);
                            await context.CommitAsync();
                        }

                        try
                        {
                            // A failed key upload does not abort the connection. It shows a
                            // warning, and the steps after it still run.
                            await _encryptionService.UploadEncryptionKeys(ControlPoint.DirectIp, ControlPoint);
                        }
                        catch (Exception)
                        {
                            await PageDialogService.DisplayAlertAsync(AppResource.Waring, ControllerSubModule.Resources.ErrorResource.EncryptionKeysUploadFailed, AppResource.Ok);
                        }

                        // New AP credentials are requested only when none are stored; an empty
                        // returned SSID leaves the control point unchanged.
                        if (string.IsNullOrEmpty(ControlPoint.ApPassword))
                        {
                            var (apSsid, apPass) = await ControllerTcpService.GeneratePassForAp(
                                new ControllerPacket(ControlPoint.DirectIp, ControlPoint.Port, ControlPoint.ApPassword, ControlPoint.SerialNumber, ControlPoint.Protocol485, ControlPoint.MasterSerialNumber ?? 0));
                            if (!string.IsNullOrEmpty(apSsid)) // update if available
                            {
                                ControlPoint.ApSSID = apSsid;
                                ControlPoint.ApPassword = apPass;
                                _mapper.Map(ControlPoint, ControlPoint.DbEntity);
                                // Update is called only if the entity is not already marked
                                // Modified by the earlier save in this context.
                                if (context.Entry(ControlPoint.DbEntity).State != EntityState.Modified)
                                {
                                    context.ControlPoints.Update(ControlPoint.DbEntity);
                                }

                                await context.CommitAsync();
                            }
                        }
                    }
                    finally
                    {
                        await context.DisposeAsync();
                    }

                    // Reached only after the database work and key handling finish. An exception
                    // there goes to the catch blocks and leaves IsConnected unchanged.
                    IsConnected = true;

                    _dialogs.ShowSuccessToast(AppResource.Connected);

                    // The payload pairs the control point with this view model as the sender.
                    EventAggregator.GetEvent<ControlPointUpdated>()
                        .Publish((ControlPoint, this));
                    EventAggregator.GetEvent<ControllerDirectStateChangedEvent>().Publish(ControlPoint);
                }
                else 
                {
                    // Failure path: the previous mode is restored and DirectIp is cleared. The
                    // ping then refreshes the control point's state, which is copied to
                    // ConnectionState.
                    ControlPoint.ConnectionModeCode = oldMode;
                    ControlPoint.DirectIp = null;
                    IsConnected = false;
                    await ControlPoint.PingController(ControllerTcpService, SettingsService, default);
                    ConnectionState = ControlPoint.ConnectionState;
                }
            }
            catch (ControllerException cpex)
            {
                DisplayError(cpex, showCancelBtn: true);
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnSearchAndConnect));
            }
            finally
            {
                // IsBusy is cleared on the main thread because the bound commands observe it.
                MainThread.BeginInvokeOnMainThread(
                    () => { IsBusy = false; });
                LogMethodEnded(nameof(OnSearchAndConnect), null);
            }
        }

        /// <summary>
        /// Enabled only when not busy and IsConnected is true, so the user cannot finish before a
        /// successful connection.
        /// </summary>
        public override DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(
            OnSubmit, () => !IsBusy && IsConnected)
            .ObservesProperty(() => IsBusy)
            .ObservesProperty(() => IsConnected));

        protected override void OnSubmit()
        {
            try
            {
                LogMethodStarted(nameof(OnSubmit), null);

                // The caller reads the "IsConnected" parameter to learn the outcome.
                _navigationService.GoBackAsync(new NavigationParameters { { "IsConnected", IsConnected } });

            }
            finally
            {
                LogMethodEnded(nameof(OnSubmit), null);
            }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(Initialize), null);
                base.Initialize(parameters);
                // ControlPoint comes from base.Initialize, so it must run first; with no control
                // point the fields stay empty.
                if (ControlPoint != null)
                {
                    Ssid = ControlPoint.ApSSID;
                    Password = ControlPoint.ApPassword;
                }
            }
            finally
            {
                LogMethodEnded(nameof(Initialize), null);
            }
        }
    }
}
