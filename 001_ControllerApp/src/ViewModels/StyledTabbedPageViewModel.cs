/*
 * Backs a tabbed page for one control point and keeps that control point's view model filled with
 * live data from the device. When navigation passes a ControlPointVm, TimerCallback pings the
 * controller on a background task. Until controller, network and memory settings have all been
 * cached, it also reads the full settings and copies them into the view model. Started, ended and
 * failed events report each run through the event aggregator. Subscriptions keep the control point
 * and page title current and pause polling while an OTA update runs; Destroy cancels pending
 * requests, removes those subscriptions and stops further polling.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.ViewModels.Base;
using ControllerApp.ViewModels.ControlPoint;
using ControllerSubModule.Device;
using Prism.Events;
using Prism.Navigation;
using XamBasePacket.Extensions;

namespace ControllerApp.ViewModels
{
    public class StyledTabbedPageViewModel : BaseTabbedViewModel, IDestructible
    {
        #region Private Fields

        private readonly IEventAggregator _eventAggregator;

        private readonly IControllerTcpService _controllerTcpService;

        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// Current control point; replaced by the navigation parameter and by the state-changed and
        /// control-point-updated events, and cleared by Destroy.
        /// </summary>
        private ControlPointVm _controlPoint;

        /// <summary>
        /// Settings cached from the device after a successful full read; while any of these three
        /// is null, each run requests the full settings again.
        /// </summary>
        private ControllerSettings _controllerSettings;
        private NetworkSettings _networkSettings;

        // ReSharper disable once InconsistentNaming
        public string _ssid;
        // ReSharper disable once InconsistentNaming
        public string _wifiPassword;


        // ReSharper disable once InconsistentNaming
        public string _apSsid;
        // ReSharper disable once InconsistentNaming
        public string _apPassword;

        private MemoryInfo _memoryInfo;

        /// <summary>
        /// Set while a background run is active so overlapping calls start nothing; cleared in that
        /// run's finally block.
        /// </summary>
        private bool _taskInProgress;
        /// <summary>
        /// Driven by the OTA started and finished events; while true no new run starts and a run in
        /// progress skips the full settings read.
        /// </summary>
        private bool _isOtaInProgress;

        private bool _isDestroyed;

        private SystemInfoData _systemInfo;

        private string _pageTitle;
        /// <summary>
        /// Cancels in-flight settings requests when the page is destroyed.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        #endregion

        #region .ctor

        public StyledTabbedPageViewModel(IEventAggregator eventAggregator, IControllerTcpService controllerTcpService, IAppSettingsService appSettingsService, IUserDialogs dialogs) : base(dialogs)
        {
            _eventAggregator = eventAggregator;
            _controllerTcpService = controllerTcpService;
            _appSettingsService = appSettingsService;

            // These subscriptions are removed in Destroy, which is the only place they are undone.
            _eventAggregator.GetEvent<ControllerDirectStateChangedEvent>().Subscribe(OnStateUpdated);
            _eventAggregator.GetEvent<ControlPointUpdated>().Subscribe(OnControlPointUpdated);
            _eventAggregator.GetEvent<PageTitleUpdatedEvent>().Subscribe(OnPageTitleUpdated);
            _eventAggregator.GetEvent<OtaProgressInvoke>().Subscribe(OtaStarted);
            _eventAggregator.GetEvent<OtaProgressFinished>().Subscribe(OtaFinished);
        }

        #endregion

        #region Public Properties

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        #endregion

        #region Public overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // The title parameter is optional; without it PageTitle keeps its previous value.
                if (parameters.TryGetValue("title", out string name))
                {
                    PageTitle = name;
                }

                // Polling starts only when a control point is passed in; TimerCallback returns
                // false without one.
                if (parameters.TryGetValue("ControlPointVm", out _controlPoint))
                {
                    TimerCallback();
                }
                base.OnNavigatedTo(parameters);
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Starts one background refresh of the control point and returns at once; the result is
        /// true while the page has not been destroyed, and false when there is no control point or
        /// after Destroy.
        /// </summary>
        private bool TimerCallback()
        {
            try
            {
                LogMethodStarted();

                if (_controlPoint is null)
                {
                    return false;
                }

                if (_isDestroyed)
                {
                    return false;
                }

                // A run is already active or an OTA update is in progress, so nothing new starts
                // but true is still returned.
                if (_taskInProgress || _isOtaInProgress)
                {
                    return !_isDestroyed;
                }

                _taskInProgress = true;

                // Published before the background work starts; the matching ended event is sent
                // only after a ping that leaves ConnectionState at 0 or after a completed pass, so
                // early returns and caught exceptions send none.
                _eventAggregator.GetEvent<ControllerOnlineTaskStarted>().Publish(_controlPoint);

                Task.Run(async () =>
                {
                    try
                    {
                        // The ping result is kept in _systemInfo for the DHCP address update at
                        // the end.
                        var systemInfo = await _controlPoint.PingController(_controllerTcpService, _appSettingsService);

                        _systemInfo = systemInfo;

                        // With ConnectionState 0 after the ping, the device settings are not read
                        // and the run ends here.
                        if (_controlPoint.ConnectionState == 0)
                        {
                            _eventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(_controlPoint);
                            return;
                        }

                        // Defaults to the stored connection IP with port 2777; the address is
                        // resolved through GetControlPointAddress instead whenever a cached
                        // settings object or either SSID is still missing.
                        var (controlPointIp, controlPointPort) = (_controlPoint.ConnectionIp, 2777);

                        if (_controllerSettings is null || _networkSettings is null || _memoryInfo is null ||
                            string.IsNullOrEmpty(_ssid) || string.IsNullOrEmpty(_apSsid))
                        {
                            (controlPointIp, controlPointPort) = _controlPoint.GetControlPointAddress(_appSettingsService);
                        }

                        // The packet is used only for the full settings read below; a missing
                        // master serial number becomes the default value.
                        var packet = new ControllerPacket(controlPointIp, controlPointPort,
                            _controlPoint.ApPassword, _controlPoint.SerialNumber,
                            _controlPoint.Protocol485, _controlPoint.MasterSerialNumber ?? default);

                        // Unlike the address check above, this ignores the SSIDs, so once all
                        // three settings objects are cached the full read is skipped even if an
                        // SSID is empty.
                        if (_controllerSettings is null || _networkSettings is null || _memoryInfo is null)
                        {
                            // Checked again right before the network call because Destroy or an
                            // OTA start may have happened while the ping was awaited.
                            if (_isDestroyed)
                            {
                                return;
                            }

                            if (_isOtaInProgress)
                            {
                                return;
                            }

                            var deviceSettings = await _controllerTcpService.GetFullSettings(packet, _cancellationTokenSource.Token);

                            if (deviceSettings != null)
                            {
                                if (deviceSettings.ControllerSettings != null)
                                {
                                    _controllerSettings = deviceSettings.ControllerSettings;
                                    _controlPoint.WorkModeCode = _controllerSettings.WorkModeCode;
                                    _controlPoint.RelayModeCode = _controllerSettings.RelayModeCode;
                                    _controlPoint.AccessModeCode = _controllerSettings.AccessModeCode;
                                    // LockMode is stored inverted on the view model.
                                    _controlPoint.LockMode = !_controllerSettings.LockMode;
                                    _controlPoint.RelayDelayTime = _controllerSettings.RelayDelayTime;
                                    // The device value is in milliseconds and the view model holds
                                    // seconds, so 1500 becomes 1.5.
                                    _controlPoint.RelayImpulseTime = TimeSpan.FromMilliseconds(_controllerSettings.RelayImpulseTime).TotalSeconds;
                                    _controlPoint.DoorSensor = _controllerSettings.DoorSensor;
                                    _controlPoint.Tamper = _controllerSettings.Tamper;
                                    _controlPoint.Buzzer = _controllerSettings.Buzzer;
                                    _controlPoint.EntryReader = _controllerSettings.EntryReader;
                                    _controlPoint.DoorBreakAlarmOutControl = _controllerSettings.DoorBreakAlarm;
                                    _controlPoint.HexColor = _controllerSettings.Color.GetHexString();
                                    _controlPoint.LedForm = _controllerSettings.LedForm;
                                    _controlPoint.ColorLevel = _controllerSettings.ColorLevel;
                                    _controlPoint.RevertedByteOrder = _controllerSettings.RevertedByteOrder;
                                }

                                if (deviceSettings.NetworkSettings != null)
                                {
                                    _networkSettings = deviceSettings.NetworkSettings;
                                    _controlPoint.IpAddress = deviceSettings.NetworkSettings.Ip;
                                    _controlPoint.NetworkMask = deviceSettings.NetworkSettings.Mask;
                                    _controlPoint.Port = deviceSettings.NetworkSettings.Port;
                                    _controlPoint.GateIp = deviceSettings.NetworkSettings.Gate;
                                    _controlPoint.Dns = deviceSettings.NetworkSettings.Dns;
                                    _controlPoint.IsCloud = deviceSettings.NetworkSettings.Cloud;
                                    _controlPoint.Protocol485 = deviceSettings.NetworkSettings.Protocol485;
                                }

                                if (deviceSettings.MemoryInfo != null)
                                {
                                    _memoryInfo = deviceSettings.MemoryInfo;
                                    _controlPoint.Memory = deviceSettings.MemoryInfo;
                                    _controlPoint.Device = deviceSettings.MemoryInfo.Device;
                                    _controlPoint.DeviceVersion = deviceSettings.MemoryInfo.DeviceVersion;
                                }

                                // Each chained assignment updates both the cached field and the
                                // view model; these run whenever a settings object came back, even
                                // if some of its parts were null.
                                _controlPoint.WifiSSID = _ssid = deviceSettings.WiFiSSid;
                                _controlPoint.WifiPassword = _wifiPassword = deviceSettings.WiFiPassword;
                                _controlPoint.ApSSID = _apSsid = deviceSettings.APSSid;
                                _controlPoint.ApPassword = _apPassword = deviceSettings.APPassword;
                            }
                        }

                        // When DHCP is available, the connection IP is replaced with the address
                        // reported by the ping; a null Ip in that info sets it to null.
                        if (_controlPoint.IsDhcpAvailable() && _systemInfo!=null)
                        {
                            _controlPoint.ConnectionIp = _systemInfo.Ip?.ToString();
                        }

                        _eventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(_controlPoint);
                    }
                    catch (TaskCanceledException)
                    { }
                    catch (OperationCanceledException)
                    { }
                    catch (ControllerException ex) when (ex.ErrorCode == -1001)
                    { }
                    catch (ControllerException ex) when (ex.ErrorCode != -1001)
                    {
                        // Cancellation and controller error -1001 end the run without any event;
                        // other controller error codes are published as a failure.
                        _eventAggregator.GetEvent<ControllerOnlineTaskFailed>().Publish(ex);
                    }
                    finally
                    {
                        // Cleared in every case so the next call can start a new run.
                        _taskInProgress = false;
                    }
                });
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded();
            }

            return !_isDestroyed;
        }

        private void OnStateUpdated(ControlPointVm controlPoint)
        {
            _controlPoint = controlPoint;
        }

        private void OnControlPointUpdated((ControlPointVm, CpViewModelBase) obj)
        {
            _controlPoint = obj.Item1;
            // Keeps the current title when the update carries no control point or the name is
            // null.
            PageTitle = _controlPoint?.Name ?? PageTitle;
        }

        private void OnPageTitleUpdated(string obj)
        {
            PageTitle = obj;
        }

        private void OtaStarted()
        {
            _isOtaInProgress = true;
        }

        private void OtaFinished()
        {
            _isOtaInProgress = false;
        }

        #endregion

        #region IDestructible implementation

        /// <summary>
        /// Cancels before disposing so a settings request still running sees the cancellation;
        /// setting the source to null makes the null-conditional calls skip on a second Destroy.
        /// </summary>
        public void Destroy()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            _eventAggregator.GetEvent<ControllerDirectStateChangedEvent>().Unsubscribe(OnStateUpdated);
            _eventAggregator.GetEvent<ControlPointUpdated>().Unsubscribe(OnControlPointUpdated);
            _eventAggregator.GetEvent<PageTitleUpdatedEvent>().Unsubscribe(OnPageTitleUpdated);
            _eventAggregator.GetEvent<OtaProgressInvoke>().Unsubscribe(OtaStarted);
            _eventAggregator.GetEvent<OtaProgressFinished>().Unsubscribe(OtaFinished);

            _controlPoint = null;

            // TimerCallback checks this flag and returns false from now on, and a running pass
            // that has not yet reached its settings read returns before it.
            _isDestroyed = true;
        }

        #endregion
    }
}
