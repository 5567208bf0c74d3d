/*
 * Backs the network-settings page of one control point, whose state comes from the inherited
 * ControlPoint. Init copies the control point's stored network fields into bindable properties and
 * derives a ControllerWorkMode from them. Choosing a work mode then fans out into the IsCloud,
 * DhcpMode, IsStandalone and Protocol485 flags. OnSubmit checks those values, sends them to the
 * controller through PushToController, writes them into ControlPoint.DbEntity through AutoMapper,
 * commits a fresh database context and publishes ControlPointUpdated. Other commands choose the
 * controller's station Wi-Fi, connect the phone straight to the controller's access point, and
 * copy access-point credentials to the clipboard. ControlPoint is also changed for a while during
 * pushes and put back in finally blocks, so the order of assignments around those calls matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Controller;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Models.Common;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.Services;
using ControllerApp.ValidationAttributes;
using ControllerApp.Views.Popups;
using ControllerSubModule.Device;
using ControllerSubModule.Resources;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using ControllerApp.Interfaces.Storage;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamBasePacket.Helpers;

namespace ControllerApp.ViewModels.ControlPoint
{
    /// <summary>
    /// Members used here but not declared in this class, such as ControlPoint, ConnectionState,
    /// IsBusy, SettingsService, ContextFactory, ControllerTcpService and the logging and dialog
    /// helpers, come from CpViewModelBase.
    /// </summary>
    public class CpNetworkPageViewModel : CpViewModelBase
    {
        #region Private fields
        
        #region Services

        private readonly INavigationService _navigationService;
        private readonly IControlPointService _controlPointService;
        private readonly IMapper _mapper;
        private readonly IWifiService _wiFiService;
        private readonly IEncryptionService _encryptionService;
        private readonly IDirectService _directService;
        
        #endregion

        #region Properties
        
        /// <summary>
        /// Set after the first OnControllerOnlineEnded has re-run Init. Later online-ended
        /// notifications leave the fields alone, so they don't overwrite what the user has typed
        /// since.
        /// </summary>
        private bool _initialLoadComplete;
        private bool _isStandalone;
        /// <summary>
        /// Candidate master controllers for RS-485 mode, loaded in InitializeAsync from the
        /// database, excluding the current control point.
        /// </summary>
        private List<ControlPointVm> _pickerItems;
        private ControlPointVm _selectedPickerItem;
        private bool _protocol485;
        private string _ipAddress;
        private string _networkMask;
        private string _gateIp;
        private string _dns;
        private string _port;
        private bool _isCloud;
        private bool _dhcpMode;
        private string _connectionIp;
        private string _connectionPort;
        /// <summary>
        /// The single selector from which the four mode flags are derived. See
        /// OnControllerWorkModeChanged.
        /// </summary>
        private ControllerWorkMode _controllerWorkMode;
        #endregion

        #region Commands

        private DelegateCommand _clearPickerCommand;
        private DelegateCommand _backCommand;
        private DelegateCommand _selectApCommand;
        private DelegateCommand _controllerWorkModeCommand;
        private DelegateCommand<ClipboardItemType?> _copyCommand;
        private DelegateCommand _searchAndConnectCommand;
        #endregion

        #endregion

        #region Ctor

        /// <summary>
        /// Only stores services; no data is loaded here. Loading happens in InitializeAsync and
        /// OnControllerOnlineEnded.
        /// </summary>
        public CpNetworkPageViewModel(INavigationService navigationService,
                                      IControlPointService controlPointService,
                                      IMapper mapper,
                                      IPageDialogService pageDialogService,
                                      IWifiService wiFiService,
                                      IEventAggregator eventAggregator,
                                      IControllerTcpService controllerTcpService,
                                      IAppSettingsService appSettingsService,
                                      IEncryptionService encryptionService,
                                      IDirectService directService,
                                      IEvvirenDbContextFactory contextFactory,
                                      IUserDialogs userDialogs) :
            base(appSettingsService, controllerTcpService, eventAggregator, pageDialogService, contextFactory, userDialogs)
        {
            _navigationService = navigationService;
            _controlPointService = controlPointService;
            _mapper = mapper;
            _wiFiService = wiFiService;
            _encryptionService = encryptionService;
            _directService = directService;
        }

        #endregion

        #region Properties

        public bool IsStandalone
        {
            get => _isStandalone;
            set => SetProperty(ref _isStandalone, value);
        }

        public virtual List<ControlPointVm> PickerItems
        {
            get => _pickerItems;
            set => SetProperty(ref _pickerItems, value);
        }

        /// <summary>
        /// The chosen master controller. OnSubmit rejects RS-485 mode when this is null and copies
        /// its Id, IP, port and serial onto ControlPoint. A null selection clears any master stored
        /// before.
        /// </summary>
        public virtual ControlPointVm SelectedPickerItem
        {
            get => _selectedPickerItem;
            set => SetProperty(ref _selectedPickerItem, value);
        }

        public bool Protocol485
        {
            get { return _protocol485; }
            set => SetProperty(ref _protocol485, value);
        }

        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "IpAddressReq")]
        [IpAddressValidation(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "IPAddressValidationMsg")]
        public string IpAddress {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        /// <summary>
        /// Mask, gateway and DNS carry only a format check and no Required attribute. In
        /// fixed-address modes the gateway must share its first three bytes with IpAddress (see
        /// OnSubmit).
        /// </summary>
        [IpAddressValidation(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "NetworkMaskValidationMsg")]
        public string NetworkMask {
            get => _networkMask;
            set => SetProperty(ref _networkMask, value);
        }

        [IpAddressValidation(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "GateIPValidationMsg")]
        public string GateIp {
            get => _gateIp;
            set => SetProperty(ref _gateIp, value);
        }

        [IpAddressValidation(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "DNSValidationMsg")]
        public string DNS {
            get => _dns;
            set => SetProperty(ref _dns, value);
        }

        /// <summary>
        /// Kept as text for binding. OnSubmit parses it with int.TryParse and leaves
        /// ControlPoint.Port unchanged when parsing fails.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "PortReq")]
        public string Port {
            get => _port;
            set => SetProperty(ref _port, value);
        }

        /// <summary>
        /// TcpSettingsAvailable and DhcpAvailable are both computed from IsCloud, so the change
        /// notification is passed on to them.
        /// </summary>
        public bool IsCloud {
            get => _isCloud;
            set => SetProperty(ref _isCloud, value, () =>
            {
                RaisePropertyChanged(nameof(TcpSettingsAvailable));
                RaisePropertyChanged(nameof(DhcpAvailable));
            });
        }

        /// <summary>
        /// Fixed TCP fields are editable only outside cloud and DHCP. For example, CloudDhcp gives
        /// false and NetworkFixed gives true.
        /// </summary>
        public bool TcpSettingsAvailable => !IsCloud && !DhcpMode;
        
        /// <summary>
        /// False whenever cloud is off or ControlPoint is null. Otherwise the control point decides
        /// through IsDhcpAvailable.
        /// </summary>
        public bool DhcpAvailable => IsCloud ? ControlPoint?.IsDhcpAvailable() ?? false : false;
        
        public bool DhcpMode {
            get => _dhcpMode;
            // Only TcpSettingsAvailable reads DhcpMode, so it is the only computed property
            // notified here.
            set => SetProperty(ref _dhcpMode, value, () => RaisePropertyChanged(nameof(TcpSettingsAvailable)));
        }

        /// <summary>
        /// Optional overrides for how the app reaches the controller. On submit an empty
        /// ConnectionIp falls back to IpAddress and an unparsable ConnectionPort falls back to
        /// ControlPoint.Port.
        /// </summary>
        public string ConnectionIp {
            get => _connectionIp;
            set => SetProperty(ref _connectionIp, value);
        }

        public string ConnectionPort {
            get => _connectionPort;
            set => SetProperty(ref _connectionPort, value);
        }

        public ControllerWorkMode ControllerWorkMode {
            get => _controllerWorkMode;
            // Prism's SetProperty calls OnControllerWorkModeChanged only when the value really
            // changes, so setting the same mode again doesn't reset the flags.
            set => SetProperty(ref _controllerWorkMode, value, OnControllerWorkModeChanged);
        }

        public bool NetworkConnectionOptionsVisible => ControllerWorkMode.NetworkConnectionOptionsAvailable();
        
        public bool NetworkOptionsVisible => ControllerWorkMode.NetworkSettingsAvailable();

        public string ControllerWorkModeName => ControllerWorkMode.GetControllerWorkModeName();

        /// <summary>
        /// Turns the chosen mode into the four flags: Standalone sets only IsStandalone;
        /// NetworkFixed clears all four; Network485 sets only Protocol485; CloudDhcp sets IsCloud
        /// and DhcpMode; CloudFixed sets only IsCloud. Each flag setter raises its own
        /// notifications, for example IsCloud refreshing TcpSettingsAvailable. An enum value not
        /// listed throws.
        /// </summary>
        private void OnControllerWorkModeChanged()
        {
            RaisePropertyChanged(nameof(ControllerWorkModeName));
            RaisePropertyChanged(nameof(NetworkOptionsVisible));
            RaisePropertyChanged(nameof(NetworkConnectionOptionsVisible));
            
            switch (ControllerWorkMode)
            {
                case ControllerWorkMode.Standalone:
                {
                    IsCloud = false;
                    DhcpMode = false;
                    IsStandalone = true;
                    Protocol485 = false;
                    break;
                }
                case ControllerWorkMode.NetworkFixed:
                {
                    IsCloud = false;
                    DhcpMode = false;
                    IsStandalone = false;
                    Protocol485 = false;
                    break;
                }
                case ControllerWorkMode.Network485:
                {
                    IsCloud = false;
                    DhcpMode = false;
                    IsStandalone = false;
                    Protocol485 = true;
                    break;
                }
                case ControllerWorkMode.CloudDhcp:
                {
                    IsCloud = true;
                    DhcpMode = true;
                    IsStandalone = false;
                    Protocol485 = false;
                    break;
                }
                case ControllerWorkMode.CloudFixed:
                {
                    IsCloud = true;
                    DhcpMode = false;
                    IsStandalone = false;
                    Protocol485 = false;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Depends only on ControlPoint.Device, so it is re-raised from OnControlPointChanged and
        /// Init.
        /// </summary>
        public bool IsRouter => ControlPoint?.Device == DeviceType.LRE2RS485;

        #endregion

        #region Commands

        /// <summary>
        /// Clears the master selection. Its CanExecute checks IsBusy, but the command doesn't
        /// observe IsBusy.
        /// </summary>
        public DelegateCommand ClearPickerCommand =>
            _clearPickerCommand ?? (_clearPickerCommand = new DelegateCommand(OnClearPicker, () => !IsBusy));

        private void OnClearPicker()
        {
            try
            {
                LogMethodStarted();
                SelectedPickerItem = null;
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
        /// Two paths. Standalone only records the connection mode locally and saves; nothing is
        /// sent to the controller. Every other mode runs these checks in order: cloud-change
        /// confirmation, duplicate IP, global cloud configuration, DHCP needing cloud, RS-485
        /// needing a master, model validation, gateway subnet. It then copies the fields onto
        /// ControlPoint, pushes them to the device, and only after that saves to the database and
        /// adjusts the phone's Wi-Fi.
        /// </summary>
        protected override async void OnSubmit()
        {
            // Read before anything else so that the finally block can turn temporary direct mode
            // back on. The success path clears it through ResetTemporaryDirect and keeps it off.
            var isTempMode = ControlPoint.IsTemporaryDirect;
            try
            {
                LogMethodStarted();

                var context = ContextFactory.CreateEvvirenDbContext();
                await using (context)
                {
                    if (ControllerWorkMode == ControllerWorkMode.Standalone)
                    {
                        // In this branch IsStandalone is true (set by
                        // OnControllerWorkModeChanged), so this stores ConnectionMode.Standalone.
                        ControlPoint.ConnectionModeCode = IsStandalone ? ConnectionMode.Standalone : ConnectionMode.Network;
                        _mapper.Map(ControlPoint, ControlPoint.DbEntity);
    
                        context.ControlPoints.Update(ControlPoint.DbEntity);
                        await context.CommitAsync();
                        
                        MainThread.BeginInvokeOnMainThread(() => UserDialogs.ShowSuccessToast(AppResource.DataSaved));
                        Updated = true;
                        EventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
                        return;
                    }

                    // The confirmation appears only when the controller is currently not
                    // standalone and cloud is chosen. Cancel leaves without saving anything.
                    if (ControlPoint.ConnectionModeCode != ConnectionMode.Standalone
                        && IsCloud
                        && !await MainThread.InvokeOnMainThreadAsync(() => PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.CloudNetworkSettingsWarning, AppResource.Continue, AppResource.Cancel)))
                    {
                        return;
                    }

                    // Short-circuits in DHCP mode, where the address is not used. The current
                    // control point's Id is passed along with the address.
                    var ipExist = !DhcpMode && await _controlPointService.IsIpExist(context, IpAddress, ControlPoint.Id);

                    if (ipExist)
                    {
                        MainThread.BeginInvokeOnMainThread(() => DisplayError(AppResource.IP_already_exist));
                        return;
                    }
                    
                    if (IsCloud)
                    {
                        // Cloud needs the global cloud settings to be switched on, with a
                        // non-empty CloudIp and a non-zero CloudPort. If any is missing, IsCloud
                        // is turned off for the page and the registration prompt is queued.
                        if (!SettingsService.IsCloud || string.IsNullOrEmpty(SettingsService.CloudIp) || SettingsService.CloudPort == 0)
                        {
                            IsCloud = false;
                            HandleGlobalCloud();
                            return;
                        }
                    }

                    // DHCP is offered only together with cloud, so this pairing is refused.
                    if (!IsCloud && DhcpMode)
                    {
                        DisplayError(ValidationResource.CloudRequiredForDhcp);
                        return;
                    }

                    if (Protocol485 && SelectedPickerItem == null)
                    {
                        DisplayError(ValidationResource.RouterReq);
                        return;
                    }
                    
                    if (IsModelValid())
                    {
                        // Every later early return still passes through the finally block, which
                        // calls HideLoader.
                        ShowLoader();
                        
                        if (!DhcpMode)
                        {
                            var controllerAddress = IPAddress.Parse(IpAddress).GetAddressBytes().Take(3).ToArray();
                            var gateAddress = IPAddress.Parse(GateIp).GetAddressBytes().Take(3).ToArray();

                            if (!controllerAddress.SequenceEqual(gateAddress))
                            {
                                MainThread.BeginInvokeOnMainThread(() => DisplayError(ValidationResource.IpOrGateValidationMsg));
                                return;
                            }
                        }
                        else
                        {
                            // DHCP sends and stores the all-zero address in place of a fixed one.
                            IpAddress = "0.0.0.0";
                        }

                        ControlPoint.IpAddress = IpAddress;

                        if (int.TryParse(Port, out var port))
                        {
                            ControlPoint.Port = port;
                        }

                        ControlPoint.NetworkMask = NetworkMask;
                        ControlPoint.GateIp = GateIp;
                        ControlPoint.Dns = DNS;
                        ControlPoint.ConnectionIp = !string.IsNullOrEmpty(ConnectionIp) ? ConnectionIp : IpAddress;
                        ControlPoint.ConnectionPort = int.TryParse(ConnectionPort, out var temp) ? temp : ControlPoint.Port;
                        // Must be computed before the next line overwrites ControlPoint.IsCloud,
                        // because it compares the stored flag with the new one. PushToController
                        // builds its packets with the result.
                        var cloudDuringRequestSession = GetCloudStateDuringSave();
                        ControlPoint.IsCloud = IsCloud;
                        ControlPoint.Protocol485 = Protocol485;
                        ControlPoint.MasterControllerId = SelectedPickerItem?.Id;
                        ControlPoint.MasterControllerIp = SelectedPickerItem?.IpAddress;
                        ControlPoint.MasterControllerPort = SelectedPickerItem?.Port;
                        ControlPoint.MasterSerialNumber = SelectedPickerItem?.SerialNumber;

                        // Kept so OnResetWifi, after the save, can tell whether the controller
                        // left standalone mode.
                        var oldConnectionMode = ControlPoint.ConnectionModeCode;
                        ControlPoint.ConnectionModeCode = IsStandalone ? ConnectionMode.Standalone : ConnectionMode.Network;

                        // A ControllerException thrown here skips the database commit below. The
                        // in-memory ControlPoint fields assigned above stay changed.
                        await PushToController(cloudDuringRequestSession);

                        // Example: cloud chosen and the ping left the controller in Network state,
                        // so the state becomes Cloud. In all other cases the work mode supplies
                        // the state.
                        ConnectionState = IsCloud && ControlPoint.ConnectionState == ConnectionState.Network
                                              ? ConnectionState.Cloud
                                              : ControllerWorkMode.GetConnectionState();
                        ControlPoint.ConnectionState = ConnectionState;
                        // Clearing isTempMode together with the reset stops the finally block from
                        // re-enabling temporary direct mode after a successful save.
                        ControlPoint.ResetTemporaryDirect();
                        isTempMode = false;

                        _mapper.Map(ControlPoint, ControlPoint.DbEntity);

                        context.ControlPoints.Update(ControlPoint.DbEntity);
                        await context.CommitAsync();

                        // Runs after the commit. It affects the phone only when the controller
                        // moved out of standalone mode.
                        await OnResetWifi(oldConnectionMode, ControlPoint.ConnectionModeCode, ControlPoint.WifiSSID, ControlPoint.WifiPassword);

                        MainThread.BeginInvokeOnMainThread(() => UserDialogs.ShowSuccessToast(AppResource.DataSaved));
                        Updated = true;
                    }
                    else
                    {
                        return;
                    }
                }
                
                // Reached only by the full save path. The standalone path publishes and returns on
                // its own, and every other early return skips this.
                EventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
            }
            catch (ControllerException ipf) when (ipf.ErrorCode == 10)
            {
                RaisePropertyChanged(nameof(IsCloud));
                MainThread.BeginInvokeOnMainThread(()=> DisplayError(ErrorResource.CloudConnectionToControllerFailed));
            }
            catch (ControllerException ex)
            {
                if (ControlPoint == null)
                {
                    return;
                }
                // Any other controller failure marks both the page and the control point offline
                // and tells listeners that the online task has ended.
                ControlPoint.ConnectionState = ConnectionState = ConnectionState.Offline;
                EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(ControlPoint);
                MainThread.BeginInvokeOnMainThread(()=> DisplayError(ex?.Message ?? AppResource.Error));
            }
            catch (NullReferenceException nre)
            {
                // Null references are swallowed. They are logged only while the page has not been
                // destroyed.
                if (!IsDestroyed)
                {
                    LogError(nre);
                }
            }
            finally
            {
                // Restores temporary direct mode whenever the save did not reach
                // ResetTemporaryDirect, including early returns and exceptions.
                if (isTempMode)
                {
                    ControlPoint.EnableTemporaryDirectMode();
                }
                
                HideLoader();
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Refreshed from OnIsBusyChanged because it doesn't observe IsBusy itself.
        /// </summary>
        public DelegateCommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(OnBack, () => !IsBusy));

        private void OnBack() {
            _navigationService.GoBackAsync();
        }

        /// <summary>
        /// Disabled while offline. It observes ConnectionState directly, and IsBusy changes reach
        /// it through OnIsBusyChanged.
        /// </summary>
        public DelegateCommand SelectApCommand =>
            _selectApCommand ?? (_selectApCommand = new DelegateCommand(OnSelectAp, () => !IsBusy && ConnectionState != ConnectionState.Offline)
                                                   .ObservesProperty(() => ConnectionState));

        /// <summary>
        /// Needs a configured controller IP. It opens the Wi-Fi popup with the stored SSID and
        /// password filled in. The popup's AppearingFunc asks the controller for visible networks,
        /// and the chosen network comes back through OnApSelected.
        /// </summary>
        private async void OnSelectAp()
        {
            try
            {
                LogMethodStarted();
                
                if (string.IsNullOrEmpty(ControlPoint.IpAddress))
                {
                    DisplayError(AppResource.SetupControllerFirstly);
                    return;
                }
                
                IsBusy = true;
                await _navigationService.NavigateAsync(nameof(WifiSelectionPopup),
                                                       (nameof(WiFiPopupOptions),
                                                        new WiFiPopupOptions
                                                        {
                                                            AppearingFunc = async () =>
                                                            {
                                                                try
                                                                {
                                                                    // The network scan runs on the thread pool so the UI
                                                                    // thread stays free while the popup appears.
                                                                    var wifiAvailable = await Task.Run(async () =>
                                                                    {
                                                                        return await ControllerTcpService.GetWiFiNetworks(
                                                                                   ControlPoint.GetPacketFromControlPoint(SettingsService));
                                                                    });
                                                                    // Strongest first; for example, signals 30, 80 and
                                                                    // 55 are listed as 80, 55, 30. A null result stays
                                                                    // null, and after a ControllerException the error is
                                                                    // shown and null is returned.
                                                                    return wifiAvailable?.OrderByDescending(x => x.Signal).ToArray();
                                                                }
                                                                catch (ControllerException ex)
                                                                {
                                                                    DisplayError(ex);
                                                                }

                                                                return null;
                                                            },
                                                            SelectedNetwork = ControlPoint.WifiSSID,
                                                            Password = ControlPoint.WifiPassword,
                                                            Callback = OnApSelected,
                                                            Title = AppResource.NetworkConnection.ToUpper(),
                                                            Text = AppResource.NetworkConnectionDescription
                                                        }));
            }
            catch (ControllerException ex)
            {
                ControlPoint.ConnectionState = ConnectionState = ConnectionState.Offline;
                EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(ControlPoint);
                DisplayError(ex.Message ?? AppResource.ServerUnreached);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }
        
        /// <summary>
        /// An empty SSID does nothing. Otherwise the three commands go in a fixed order: station
        /// SSID, password (null is sent as an empty string), then apply. The local copy and the
        /// database are updated only after the controller has accepted all three.
        /// </summary>
        private async Task OnApSelected((string Ssid, string Password) obj)
        {
            LogMethodStarted();
            // Read before the sends and compared with the value afterwards by OnResetWifi. The
            // catch block also puts it back.
            var oldState = ControlPoint.ConnectionModeCode;
            
            try
            {
                IsBusy = true;
                
                if (!string.IsNullOrEmpty(obj.Ssid))
                {
                    await Task.Run(async () =>
                    {
                        await ControllerTcpService.SetSsidSta(ControlPoint.GetPacketFromControlPoint(obj.Ssid, SettingsService));
                        await ControllerTcpService.SetPasswordSta(ControlPoint.GetPacketFromControlPoint(obj.Password ?? string.Empty, SettingsService));
                        await ControllerTcpService.ApplyWiFiSettings(ControlPoint.GetPacketFromControlPoint(false, SettingsService));
                    });

                    await OnResetWifi(oldState, ControlPoint.ConnectionModeCode, obj.Ssid, obj.Password);

                    ControlPoint.WifiSSID = obj.Ssid;
                    ControlPoint.WifiPassword = obj.Password;
                    
                    _mapper.Map(ControlPoint, ControlPoint.DbEntity);

                    var context = ContextFactory.CreateEvvirenDbContext();
                    await using (context)
                    {
                        context.ControlPoints.Update(ControlPoint.DbEntity);
                        await context.CommitAsync();
                    }
                    
                    EventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
                    EventAggregator.GetEvent<ControllerDirectStateChangedEvent>().Publish(ControlPoint);
                }
            }
            catch (ControllerException ex)
            {
                // Only the page's ConnectionState is set offline here.
                // ControlPoint.ConnectionState is left as it was.
                ControlPoint.ConnectionModeCode = oldState;
                ConnectionState = ConnectionState.Offline;
                await PageDialogService.DisplayAlertAsync(AppResource.Error, ex.Message ?? ErrorResource.ControllerConnectionFailed, AppResource.Ok);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public DelegateCommand ControllerWorkModeCommand =>
            _controllerWorkModeCommand ?? (_controllerWorkModeCommand = new DelegateCommand(OnWorkMode, () => !IsBusy).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Offers every ControllerWorkMode value, with the current one preselected. Picking an item
        /// sets ControllerWorkMode, which rewrites the mode flags. Cloud modes carry a Validate
        /// function from GetValidationFunc; the other modes have none.
        /// </summary>
        private async void OnWorkMode()
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                
                var values = Enum.GetValues(typeof(ControllerWorkMode)).Cast<ControllerWorkMode>().ToList();

                var options = new ControllerWorkModePickerSelectionOptions(ControllerWorkMode, AppResource.WorkmodeLowerCase)
                                  {
                                      Items = values.Select(choice => new PickerItem
                                                                       {
                                                                           Data = choice,
                                                                           Text = choice.GetControllerWorkModeName(),
                                                                           Validate = GetValidationFunc(choice)
                                                                       }).ToList(),
                                      ItemPicked = item => ControllerWorkMode = (ControllerWorkMode) item.Data
                                  };
                options.SelectedItem = options.Items.Find(it => (ControllerWorkMode) it.Data == ControllerWorkMode);

                await _navigationService.NavigateAsync(nameof(Views.PickerSelectionPage),
                                                       ("Options", options));

            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public DelegateCommand<ClipboardItemType?> CopyCommand => _copyCommand ??
                                                             (_copyCommand = new DelegateCommand<ClipboardItemType?>(OnCopy, _ => !IsBusy)
                                                             .ObservesProperty(() => IsBusy));

        /// <summary>
        /// A null item returns before IsBusy is touched. Only SSID and Password copy anything, and
        /// the Copied toast follows for any non-null value.
        /// </summary>
        private async void OnCopy(ClipboardItemType? item)
        {
            LogMethodStarted();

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
                            await Clipboard.SetTextAsync(ControlPoint.ApSSID);
                            break;
                        case ClipboardItemType.Password:
                            await Clipboard.SetTextAsync(ControlPoint.ApPassword);
                            break;
                    }
                }


                UserDialogs.ShowSuccessToast(AppResource.Copied);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// The base class runs first so ControlPoint is available before Init copies its fields.
        /// Init returns quietly when ControlPoint is null.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            
            Init();
            
            try
            {
                IsBusy = true;

                var context = ContextFactory.CreateEvvirenDbContext();
                await using (context)
                {
                    // Only control points with an address and a non-zero serial number can be
                    // offered as masters.
                    var points = await context.ControlPoints.Where(point => point.IpAddress != null && point.SerialNumber != default(uint)).ToListAsync();

                    if (points != null)
                    {
                        if (ControlPoint != null)
                        {
                            // Removes the current control point, so it cannot be picked as its own
                            // master.
                            points = points.Where(x => x.Id != ControlPoint.Id).ToList();
                        }

                        PickerItems = _mapper.Map<List<ControlPointVm>>(points);

                        // Preselects the stored master only if it is still among the candidates;
                        // otherwise the selection stays empty.
                        if (ControlPoint?.MasterControllerId != null && PickerItems.Any(x => x.Id == ControlPoint.MasterControllerId))
                        {
                            SelectedPickerItem = PickerItems.FirstOrDefault(x => x.Id == ControlPoint.MasterControllerId);
                        }
                    }
                }
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public DelegateCommand SearchAndConnectCommand => _searchAndConnectCommand ?? (_searchAndConnectCommand = new DelegateCommand(OnSearchAndConnect, () => !IsBusy)
                                                         .ObservesProperty(() => IsBusy));

        /// <summary>
        /// On Android the location permission is requested and geolocation must be on before any
        /// Wi-Fi work starts. The method stops if already in Direct state or if no access-point
        /// SSID is known. It then joins the controller's access point (open security when there is
        /// no password, otherwise WPA) and tries a direct connection with the connection mode set
        /// to Standalone.
        /// </summary>
        private async void OnSearchAndConnect()
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;

                if (Device.RuntimePlatform == "Android")
                {
                    var permissionResult = (bool) await PermissionsHelper.PermissionsRequest<Permissions.LocationWhenInUse>(new PermissionsHelper.PermissionParameters
                                                                                                                                      {
                                                                                                                                          PageDialogService = PageDialogService
                                                                                                                                      });
                    if (!permissionResult)
                    {
                        DisplayError(AppResource.LocationPermissionRequired);
                        return;
                    }
                }

                if (Device.RuntimePlatform == "Android" && !await CommonExtensions.IsGeolocationEnabled())
                {
                    DisplayError(AppResource.LocationRequired);
                    return;
                }

                if (ConnectionState == ConnectionState.Direct)
                {
                    DisplayError(AppResource.AlreadyConnected);
                    return;
                }

                if (string.IsNullOrEmpty(ControlPoint.ApSSID))
                {
                    DisplayError(ValidationResource.EmptySsid);
                    return;
                }

                var connectToWifi = await _wiFiService.ConnectToWiFi(ControlPoint.ApSSID, ControlPoint.ApPassword,
                                                                     string.IsNullOrEmpty(ControlPoint.ApPassword) ? WiFiSecurity.Open : WiFiSecurity.WPA);

                if (!connectToWifi.IsSuccess)
                {
                    DisplayError(AppResource.WiFiConnectionFailed);
                    return;
                }

                var oldMode = ControlPoint.ConnectionModeCode;
                ControlPoint.ConnectionModeCode = ConnectionMode.Standalone;
                // DirectConnect is handed ControlPoint while its mode is Standalone. The else
                // branch puts the previous mode back on failure.
                var isControllerDirect = await _directService.DirectConnect(ControlPoint);

                if (isControllerDirect)
                {
                    var context = ContextFactory.CreateEvvirenDbContext();
                    await using (context)
                    {
                        // Skips this save while SerialNumber is still 0.
                        if (ControlPoint.SerialNumber != 0)
                        {
                            _mapper.Map(ControlPoint, ControlPoint.DbEntity);

                            context.ControlPoints.Update(ControlPoint.DbEntity);
                            await context.CommitAsync();
                        }

                        // A failed key upload is only reported. The connection still goes ahead.
                        try
                        {
                           await _encryptionService.UploadEncryptionKeys(ControlPoint.DirectIp, ControlPoint);
                        }
                        catch (Exception)
                        {
                          DisplayError(ErrorResource.EncryptionKeysUploadFailed);
                        }

                        if (string.IsNullOrEmpty(ControlPoint.ApPassword))
                        {
                            // Sent to DirectIp. A missing master serial is sent as 0.
                            var (ssid, pass) = await ControllerTcpService.GeneratePassForAp(new ControllerPacket(ControlPoint.DirectIp,
                                                                                                                  ControlPoint.Port,
                                                                                                                  ControlPoint.ApPassword,
                                                                                                                  ControlPoint.SerialNumber,
                                                                                                                  ControlPoint.Protocol485,
                                                                                                                  ControlPoint.MasterSerialNumber ?? default));

                            // An empty generated SSID leaves the stored credentials unchanged.
                            if (!string.IsNullOrEmpty(ssid))
                            {
                                ControlPoint.ApSSID = ssid;
                                ControlPoint.ApPassword = pass;
                                
                                _mapper.Map(ControlPoint, ControlPoint.DbEntity);

                                context.ControlPoints.Update(ControlPoint.DbEntity);
                                await context.CommitAsync();
                            }
                        }

                        // Switching to Standalone rewrites the mode flags first, so the connection
                        // state taken from the mode matches them.
                        ControllerWorkMode = ControllerWorkMode.Standalone;
                        ControlPoint.ConnectionState = ConnectionState = ControllerWorkMode.GetConnectionState();
                    }

                    UserDialogs.ShowSuccessToast(AppResource.Connected);

                    EventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
                    EventAggregator.GetEvent<ControllerDirectStateChangedEvent>().Publish(ControlPoint);
                }
                else
                {
                    // Puts back the mode and clears DirectIp, then pings so the page reflects the
                    // real state again.
                    ControlPoint.ConnectionModeCode = oldMode;
                    ControlPoint.DirectIp = null;
                    await ControlPoint.PingController(ControllerTcpService, SettingsService, CancellationToken.None);
                    ConnectionState = ControlPoint.ConnectionState;
                }
            }
            catch (ControllerException ex)
            {
                DisplayError(ex);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                // IsBusy is cleared on the main thread because parts of this method may continue
                // on another thread.
                MainThread.BeginInvokeOnMainThread(() => IsBusy = false);
                LogMethodEnded();
            }
        }

        #endregion

        #region Overrides of CpViewModelBase

        /// <summary>
        /// These two commands don't observe IsBusy, so their CanExecute is refreshed here by hand.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            SelectApCommand.RaiseCanExecuteChanged();
            BackCommand.RaiseCanExecuteChanged();
            
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// Only the first online check reloads the fields from ControlPoint; later ones keep the
        /// user's edits.
        /// </summary>
        protected override void OnControllerOnlineEnded(ControlPointVm controlPoint)
        {
            base.OnControllerOnlineEnded(controlPoint);
            
            if (_initialLoadComplete)
            {
                return;
            }
            
            Init();
            _initialLoadComplete = true;
        }

        /// <summary>
        /// The base handling runs first, then IsRouter is re-raised because it reads
        /// ControlPoint.Device.
        /// </summary>
        protected override void OnControlPointChanged()
        {
            base.OnControlPointChanged();
            RaisePropertyChanged(nameof(IsRouter));
        }

        #endregion

        #region Private

        /// <summary>
        /// Accepts only text that starts with "WIFI:S:" and ends with ";;". For example,
        /// "WIFI:S:Home;;" gives "Home". Replace removes every occurrence of the prefix and TrimEnd
        /// removes all trailing semicolons. Null or other text gives null.
        /// </summary>
        private string GetSsidFromQr(string qr)
        {
            if (qr == null)
            {
                return null;
            }

            if (qr.StartsWith("WIFI:S:", StringComparison.OrdinalIgnoreCase) && qr.EndsWith(";;", StringComparison.OrdinalIgnoreCase))
            {
                return qr.Replace("WIFI:S:", "").TrimEnd(';');
            }

            return null;
        }

        /// <summary>
        /// Sends three settings in a fixed order: the RS-485 flag, card protection, then network
        /// settings. Beforehand ControlPoint's mode and cloud flag are changed so
        /// GetPacketFromControlPoint builds packets for the current route, and the ping confirms
        /// the controller and reads its serial. The finally block restores both fields unless the
        /// page is destroyed or ControlPoint is gone.
        /// </summary>
        private async Task PushToController(bool cloudDuringRequestSession)
        {
            // OnSubmit has already written the new connection mode, so this is the value the
            // finally block puts back.
            var oldMode = ControlPoint.ConnectionModeCode;
            
            try
            {
                LogMethodStarted();
                var networkSettings = new NetworkSettings
                                          {
                                              Ip = IpAddress,
                                              Mask = NetworkMask,
                                              Gate = GateIp,
                                              Dns = DNS,
                                              Port = ControlPoint.Port,
                                              Cloud = IsCloud,
                                              CloudIp = SettingsService.CloudIp,
                                              HideSsid = ControlPoint.ConnectionModeCode.ShouldHideSsid(),
                                              WiFiMode = 0,
                                              Restart = false,
                                              CloudId = SettingsService.CloudId,
                                              CloudPort = SettingsService.CloudPort
                                          };

                // Example: while the phone is on the controller's access point (Direct), packets
                // use Standalone addressing; otherwise Network.
                var newMode = ConnectionState == ConnectionState.Direct ? ConnectionMode.Standalone : ConnectionMode.Network;

                // For package generation
                ControlPoint.ConnectionModeCode = newMode;
                ControlPoint.IsCloud = cloudDuringRequestSession;
                var deviceSerial = await ControlPoint.PingController(ControllerTcpService, SettingsService, default(CancellationToken));
                ControlPoint.SerialNumber = (uint) deviceSerial;

                // An offline ping that recorded an error is rethrown, so OnSubmit's handlers deal
                // with it before any setting is sent.
                if (ControlPoint.ConnectionState == ConnectionState.Offline && ControlPoint.Error != null)
                {
                    throw ControlPoint.Error;
                }

                await ControllerTcpService.Set485(ControlPoint.GetPacketFromControlPoint(ControlPoint.Protocol485, SettingsService));
                await ControllerTcpService.ToggleProtection(ControlPoint.GetPacketFromControlPoint(new MasterCardProtection { Enabled = SettingsService.CardProtection },
                                                                                                    SettingsService));
                await ControllerTcpService.SetNetworkSettings(ControlPoint.GetPacketFromControlPoint(networkSettings, SettingsService));
                LogMethodEnded();
            }
            finally
            {
                if (!IsDestroyed && ControlPoint != null)
                {
                    ControlPoint.IsCloud = IsCloud;
                    ControlPoint.ConnectionModeCode = oldMode;
                }
            }
        }

        /// <summary>
        /// Copies ControlPoint into the page. Protocol485, IsCloud and DhcpMode are written to
        /// their backing fields, with notifications raised by hand. IsStandalone follows the
        /// original mode when temporary direct mode is active. All flags must be loaded before
        /// InitControllerMode, which reads them to pick the mode.
        /// </summary>
        private void Init()
        {
            try
            {
                LogMethodStarted();
                if (ControlPoint == null)
                {
                    return;
                }
                
                IpAddress = ControlPoint.IpAddress;
                NetworkMask = ControlPoint.NetworkMask;
                GateIp = ControlPoint.GateIp;
                DNS = ControlPoint.Dns;
                Port = ControlPoint.Port.ToString();
                ConnectionIp = ControlPoint.ConnectionIp;
                ConnectionPort = ControlPoint.ConnectionPort.ToString();
                _protocol485 = ControlPoint.Protocol485;
                RaisePropertyChanged(nameof(Protocol485));
                _isCloud = ControlPoint.IsCloud;
                RaisePropertyChanged(nameof(IsCloud));
                RaisePropertyChanged(nameof(TcpSettingsAvailable));
                IsStandalone = ControlPoint.ConnectionModeCode == ConnectionMode.Standalone;
                // Has a value while temporary direct mode hides the real connection mode, and that
                // value overrides the mode read just above.
                var modeToReset = ControlPoint.GetOriginalDirectMode();
                if (modeToReset.HasValue)
                {
                    IsStandalone = modeToReset == ConnectionMode.Standalone;
                }
                RaisePropertyChanged(nameof(IsRouter));
                RaisePropertyChanged(nameof(DhcpAvailable));
                _dhcpMode = ControlPoint.IsDhcp;
                RaisePropertyChanged(nameof(DhcpMode));
                InitControllerMode();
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
        /// Posted to the main thread and not awaited, so callers return at once. Register hides the
        /// loader and opens cloud settings; Cancel does nothing.
        /// </summary>
        private void HandleGlobalCloud()
        {
            MainThread.BeginInvokeOnMainThread(async() =>
                                               {
                                                   if (!await PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.EnableGlobalCloudSettingsDesc, AppResource.Register, AppResource.Cancel))
                                                   {
                                                       return;
                                                   }

                                                   HideLoader();
                                                   await _navigationService.NavigateAsync(nameof(Views.Settings.CloudSettingsPage));
                                               });
        }

        /// <summary>
        /// Chooses the cloud flag for addressing during the push. A stored Standalone mode gives
        /// false. Otherwise the stored ControlPoint.IsCloud is returned: stored false with cloud
        /// now chosen gives false, and stored true with cloud now cleared gives true.
        /// </summary>
        private bool GetCloudStateDuringSave()
        {
            if (ControlPoint.ConnectionModeCode == ConnectionMode.Standalone)
            {
                return false;
            }
            
            if (ControlPoint.IsCloud == IsCloud)
            {
                return IsCloud;
            }
            
            if (IsCloud && !ControlPoint.IsCloud)
            {
                return ControlPoint.IsCloud;
            }

            if (!IsCloud && ControlPoint.IsCloud)
            {
                return ControlPoint.IsCloud;
            }

            return IsCloud;
        }

        /// <summary>
        /// Checks in priority order: standalone, RS-485, cloud with DHCP, cloud fixed, then network
        /// fixed. Example: non-standalone, no RS-485, no cloud, DHCP on gives NetworkFixed, which
        /// then clears DhcpMode if the mode changed.
        /// </summary>
        private void InitControllerMode()
        {
            if (IsStandalone)
            {
                ControllerWorkMode = ControllerWorkMode.Standalone;
                return;
            }

            if (Protocol485)
            {
                ControllerWorkMode = ControllerWorkMode.Network485;
                return;
            }

            if (IsCloud && DhcpMode)
            {
                ControllerWorkMode = ControllerWorkMode.CloudDhcp;
                return;
            }

            if (IsCloud && !DhcpMode)
            {
                ControllerWorkMode = ControllerWorkMode.CloudFixed;
                return;
            }

            ControllerWorkMode = ControllerWorkMode.NetworkFixed;
        }

        /// <summary>
        /// Only the two cloud modes have a precondition. An unknown value throws.
        /// </summary>
        private Func<Task<bool>> GetValidationFunc(ControllerWorkMode mode)
        {
            switch (mode)
            {
                case ControllerWorkMode.Standalone:
                    return null;
                case ControllerWorkMode.NetworkFixed:
                    return null;
                case ControllerWorkMode.Network485:
                    return null;
                case ControllerWorkMode.CloudDhcp:
                    return DhcpValidation;
                case ControllerWorkMode.CloudFixed:
                    return CloudValidation;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// Checks only the global IsCloud switch, not CloudIp or CloudPort as OnSubmit does. When
        /// it is off, the registration prompt is queued and false is returned at once.
        /// </summary>
        private Task<bool> CloudValidation()
        {
            var cloud = SettingsService.IsCloud;

            if (!cloud)
            {
                HandleGlobalCloud();
            }

            return Task.FromResult(cloud);
        }

        /// <summary>
        /// Cloud must pass first. Then the control point must support DHCP; otherwise a warning is
        /// queued and false is returned.
        /// </summary>
        private async Task<bool> DhcpValidation()
        {
            if (!await CloudValidation())
            {
                return false;
            }
            var isDhcp = ControlPoint.IsDhcpAvailable();
            if (!isDhcp)
            {
                MainThread.BeginInvokeOnMainThread(()=> PageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.DhcpVersionMismatch, AppResource.Ok));
            }

            return isDhcp;
        }

        /// <summary>
        /// Applies only when a controller moves from Standalone to another mode. The phone drops
        /// the controller's access point (a failure is reported and the method continues), and on
        /// iOS it also joins the given station network.
        /// </summary>
        private async Task OnResetWifi(ConnectionMode oldState, ConnectionMode newState, string ssid, string password)
        {
            if(oldState == ConnectionMode.Standalone
               && newState != ConnectionMode.Standalone
               && !_wiFiService.Disconnect(ControlPoint.ApSSID))
            {
                DisplayError(AppResource.WiFiDisconnectionFailed);
            }
            
            if (Device.RuntimePlatform == "iOS" && oldState == ConnectionMode.Standalone && newState != ConnectionMode.Standalone)
            {
                var connectToWifi = await _wiFiService.ConnectToWiFi(ssid, password,
                                                                     string.IsNullOrWhiteSpace(password) ? WiFiSecurity.Open : WiFiSecurity.WPA);

                if (!connectToWifi.IsSuccess)
                {
                    DisplayError(AppResource.WiFiConnectionFailed);
                }
            }
        }
        
        #endregion
    }
}
