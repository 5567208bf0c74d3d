/*
 * A view model for a controller's info page. On initialization it fills device fields from the
 * base class's ControlPoint, then asks the controller over TCP for manual-control info and its
 * clock, and reconciles the NTP settings the controller reports with the stored ones. Commands let
 * the user send the phone's time and NTP settings, pick an NTP server from a fixed list, check the
 * cloud for firmware before opening a firmware popup, and restart or factory-reset the device.
 * IsBusy is shared state that gates the commands. Controller calls run inside Task.Run, and
 * UpdateNtp is the one place here that writes NTP values back to ControlPoint.
 */
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Models.WebApi;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using ControllerSubModule.Models.Evviren;
using ControllerSubModule.Resources;
using ControllerSubModule.WebApi;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamBasePacket.Bases;
using XamBasePacket.Extensions;
using XamBasePacket.Helpers;

namespace ControllerApp.ViewModels.ControlPoint
{
    public class CpInfoPageViewModel : CpViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IControlPointService _controlPointService;
        private readonly IWebApiService _webApiService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IWifiService _wifiService;

        /// <summary>
        /// Denominator for the memory gauge: 2500 stored users give 2500 / 10000 * 100 = 25, which
        /// TotalUsersPercent reads back as 0.25.
        /// </summary>
        private const int MaxControllerUsers = 10000;

        /// <summary>
        /// Each entry is a region code, a space, then a host. OnPickNtp keeps only the text after
        /// the last space, so the region part is only ever shown in the action sheet.
        /// </summary>
        private static readonly string[] NtpServers = {"US time.nist.gov", "US ntp.xtom.com", "HK ntp.xtom.com.hk",
            "CN 1.networktime.org", "TW time.stdtime.gov.tw", "NL ntp.xtom.nl", "GR ntp2.asda.gr", "DE ntp.probe-networks.de",
            "RU kangaroo.forstwoof.ru", "UK ntp.uk.eria.one", "BR b.ntp.br" };

        private string _deviceModel;
        private string _serial;
        private string _voltage;
        private string _wifiLevel;
        private double _wiFiSignal;
        private string _firmware;
        /// <summary>
        /// Defaults to one hour. OnCheckForUpdate sends it as 3600 seconds in the OTA packet and
        /// passes the TimeSpan itself to the firmware popup.
        /// </summary>
        private TimeSpan _autoUpdate = TimeSpan.FromHours(1);
        private string _userTitle;
        private FormattedString _deviceTitleFormatted;
        private DateTimeOffset? _currentTime;
        private FormattedString _bottomOptions;
        private double _totalUsersPercent;
        private string _freeUsersLeft;
        private string _ntpServer;
        private string _ntpPort;
        private string _ntpInterval;
        private bool _isNtp;
        private DelegateCommand _setFromPhoneCommand;
        private DelegateCommand _pickNtpCommand;
        private DelegateCommand _checkForUpdateCommand;
        private DelegateCommand<ControllerSystemAction?> _systemActionCommand;


        /// <summary>
        /// The event aggregator goes to the base and is also kept here; both copies are used,
        /// _eventAggregator for controller events and the base EventAggregator for
        /// ControlPointUpdated.
        /// </summary>
        public CpInfoPageViewModel(INavigationService navigationService,
            IAppSettingsService settingsService,
            IControllerTcpService controllerTcpService,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IControlPointService controlPointService,
            IWebApiService webApiService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs,
            IWifiService wifiService) : base(settingsService, controllerTcpService, eventAggregator, pageDialogService,
            dataContext, userDialogs)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
            _controlPointService = controlPointService;
            _webApiService = webApiService;
            _wifiService = wifiService;
        }

        public string DeviceModel
        {
            get => _deviceModel;
            set => SetProperty(ref _deviceModel, value);
        }

        public string Serial
        {
            get => _serial;
            set => SetProperty(ref _serial, value);
        }

        public string Voltage
        {
            get => _voltage;
            set => SetProperty(ref _voltage, value);
        }

        public string WiFiLevel
        {
            get => _wifiLevel;
            set => SetProperty(ref _wifiLevel, value);
        }

        public double WifiSignal
        {
            get => _wiFiSignal;
            set => SetProperty(ref _wiFiSignal, value);
        }

        public TimeSpan AutoUpdate
        {
            get => _autoUpdate;
            set => SetProperty(ref _autoUpdate, value);
        }

        public string Firmware
        {
            get => _firmware;
            set => SetProperty(ref _firmware, value);
        }

        public string UserTitle
        {
            get => _userTitle;
            set => SetProperty(ref _userTitle, value);
        }

        public FormattedString DeviceTitleFormatted
        {
            get => _deviceTitleFormatted;
            set => SetProperty(ref _deviceTitleFormatted, value);
        }

        public DateTimeOffset? CurrentTime
        {
            get => _currentTime;
            // DisplayTime is computed from CurrentTime, so every change here also raises a change
            // for DisplayTime.
            set => SetProperty(ref _currentTime, value, () => RaisePropertyChanged(nameof(DisplayTime)));
        }

        /// <summary>
        /// Formats the date and the time separately with the formats from settings and joins them
        /// with a space; shows the Unknown text until a time has been read or sent.
        /// </summary>
        public string DisplayTime => CurrentTime.HasValue
            ? $"{CurrentTime.Value.ToString(SettingsService.DateFormat)} {CurrentTime.Value.ToString(SettingsService.TimeFormat)}"
            : AppResource.Unknown;

        public FormattedString BottomOptions
        {
            get => _bottomOptions;
            set => SetProperty(ref _bottomOptions, value);
        }

        public double TotalUsersPercent
        {
            // The field holds 0 to 100, but readers get a 0 to 1 fraction, e.g. a stored 25 reads
            // as 0.25.
            get => _totalUsersPercent / 100;
            set => SetProperty(ref _totalUsersPercent, value);
        }

        public string FreeUsersLeft
        {
            get => _freeUsersLeft;
            set => SetProperty(ref _freeUsersLeft, value);
        }

        public string NtpServer
        {
            get => _ntpServer;
            set => SetProperty(ref _ntpServer, value);
        }

        public string NtpPort
        {
            get => _ntpPort;
            set => SetProperty(ref _ntpPort, value);
        }

        public string NtpInterval
        {
            get => _ntpInterval;
            set => SetProperty(ref _ntpInterval, value);
        }

        public bool IsNtp
        {
            get => _isNtp;
            set => SetProperty(ref _isNtp, value);
        }

        /// <summary>
        /// Has no ObservesProperty, unlike the other commands; OnIsBusyChanged raises
        /// CanExecuteChanged for it instead.
        /// </summary>
        public DelegateCommand SetFromPhoneCommand => _setFromPhoneCommand ??=
            new DelegateCommand(OnSetFromPhone, () => !IsBusy);

        /// <summary>
        /// Validates the interval, sends the phone's current time, its whole-hour UTC offset, the
        /// interval and the server to the controller, then stores the NTP settings and shows the
        /// sent time. The loader is shown before validation, so the early returns still reach the
        /// finally block that hides it.
        /// </summary>
        private async void OnSetFromPhone()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                // If the text does not parse, interval stays 0. That is only rejected when NTP is
                // on; with NTP off the time is still sent with an interval of 0. With NTP on the
                // interval is 1 to 24.
                if (int.TryParse(NtpInterval, out var interval))
                {
                    if (interval > 24 || IsNtp && interval < 1)
                    {
                        UserDialogs.ShowErrorToast(ValidationResource.WrongInterval);
                        return;
                    }
                }
                else if (IsNtp)
                {
                    UserDialogs.ShowErrorToast(ValidationResource.WrongInterval);
                    return;
                }

                // IsBusy is set only after validation passes; a rejected interval never disables
                // the commands.
                IsBusy = true;
                // Captured once so the controller gets the same instant that is later shown as
                // CurrentTime.
                var nowTime = DateTimeOffset.Now;
                await Task.Run(async () =>
                {
                    // The cast to int truncates the offset to whole hours, e.g. UTC+5:30 is sent
                    // as 5.
                    await ControllerTcpService.SetControllerTime(ControlPoint.GetPacketFromControlPoint(
                        new ControllerTime
                        {
                            Gmt = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours,
                            Time = nowTime,
                            Interval = IsNtp ? (short)interval : (short)0,
                            NtpAddress = NtpServer
                        }, SettingsService));
                });
                // Gets the parsed interval and IsNtp unchanged, not the 0 sent to the controller
                // when NTP is off. UpdateNtp logs its own errors, so a storage failure still lets
                // CurrentTime update.
                await UpdateNtp(NtpServer, (short)interval, IsNtp);

                CurrentTime = nowTime;
            }
            catch (ControllerException controllerException)
            {
                // Shows the inner exception's message first, then the exception's own, then a
                // generic error text.
                UserDialogs.ShowErrorToast(controllerException.InnerException?.Message ?? controllerException.Message ?? AppResource.Error);
            }
            catch (NullReferenceException e)
            {
                // Only NullReferenceException is caught besides ControllerException; it is logged
                // only while the view model is not destroyed.
                if (!IsDestroyed)
                {
                    LogError(e);
                }
            }
            finally
            {
                IsBusy = false;
                HideLoader();
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Enabled only when not busy and NTP is on, and it re-evaluates whenever either property
        /// changes.
        /// </summary>
        public DelegateCommand PickNtpCommand => _pickNtpCommand ??=
            new DelegateCommand(OnPickNtp, () => !IsBusy && IsNtp)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => IsNtp);

        /// <summary>
        /// Only changes the NtpServer property; nothing reaches the controller until
        /// SetFromPhoneCommand runs. Choosing "DE ntp.probe-networks.de" sets NtpServer to
        /// "ntp.probe-networks.de".
        /// </summary>
        private async void OnPickNtp()
        {
            try
            {
                LogMethodStarted();
                string result = await PageDialogService.DisplayActionSheetAsync(AppResource.NTPServer, AppResource.Cancel,
                    null, NtpServers);
                // Cancel may come back as null or as the Cancel text; both leave the server
                // unchanged.
                if (!string.IsNullOrEmpty(result) && !result.Equals(AppResource.Cancel))
                {
                    // An entry with no space is ignored and leaves NtpServer as it was.
                    if (result.Contains(' '))
                    {
                        NtpServer = result.Split(' ').Last();
                    }
                }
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

        public DelegateCommand CheckForUpdateCommand => _checkForUpdateCommand ??=
            new DelegateCommand(OnCheckForUpdate, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        /// <summary>
        /// Works only in cloud mode. It asks the web API for update info for the device type and
        /// current version. If the response succeeds and passes the auth handling, it sends the
        /// controller an OTA packet with the WithoutUpdate action, the IP from the response and the
        /// auto-update interval, then opens the firmware popup.
        /// </summary>
        private async void OnCheckForUpdate()
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // This return happens before any loader is shown, and the outer finally still
                // clears IsBusy.
                if (!SettingsService.IsCloud)
                {
                    UserDialogs.ShowErrorToast(ErrorResource.CloudUnavailable);
                    return;
                }
                // The inner try gives a controller failure its own message and hides the loader.
                // Any other exception goes on to the outer catch and is only logged.
                try
                {
                    ShowLoader();
                    var response = await TaskWrapperHelper.WrapTaskWithApiResponse(
                        _webApiService.CheckUpdate(ControlPoint.Device.ToString(), ControlPoint.DeviceVersion), this);
                    // Both conditions must hold before anything is sent to the controller.
                    if (response.IsSuccess && AuthHelper.HandleAuthResponse(response.Content, this, AppResource.UnknownAPIError))
                    {
                        await Task.Run(() => ControllerTcpService.OTAUpdate(ControlPoint.GetPacketFromControlPoint(
                            new OTAControllerData
                            {
                                IpAddress = response.Content?.Info?.Ip,
                                Action = OTAAction.WithoutUpdate,
                                IntervalInSeconds = (int)_autoUpdate.TotalSeconds
                            }, SettingsService)));
                        // Navigation comes after the OTA packet, so if the controller call throws,
                        // the popup does not open.
                        await _navigationService.NavigateAsync("FirmwarePopupPage", new NavigationParameters
                        {
                            { "OtaDto", response.Content },
                            { "TimeSpan", AutoUpdate },
                            { "ControlPointVm", ControlPoint }
                        });
                    }
                }
                catch (ControllerException controllerException)
                {
                    DisplayError($"{AppResource.SettingOTAAutoupdateTimeFailed}\n{controllerException.Message}");
                }
                finally
                {
                    HideLoader();
                }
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

        /// <summary>
        /// Does not observe IsNtp, and a null argument is accepted here but ignored in the handler.
        /// </summary>
        public DelegateCommand<ControllerSystemAction?> SystemActionCommand => _systemActionCommand ??=
            new DelegateCommand<ControllerSystemAction?>(OnSystemAction, arg => !IsBusy)
                .ObservesProperty(() => IsBusy);

        /// <summary>
        /// Runs only when the control point passes IsDiagnosticAvailable; otherwise it shows the
        /// feature's required version. It never sets IsBusy itself. Only ControllerException is
        /// caught; the finally block hides the loader on every path.
        /// </summary>
        private async void OnSystemAction(ControllerSystemAction? arg)
        {
            if (!arg.HasValue)
            {
                return;
            }

            if (!ControlPoint.IsDiagnosticAvailable())
            {
                DisplayError(string.Format(AppResource.FeatureVersionMismatch, Constants.Constants.Hardware.DiagnosticFeatureVersion));
                return;
            }

            try
            {
                switch (arg.Value)
                {
                    case ControllerSystemAction.Restart:
                        ShowLoader();
                        await Task.Run(() => ControllerTcpService.Restart(
                            ControlPoint.GetPacketFromControlPoint(SettingsService)));
                        UserDialogs.ShowSuccessToast(AppResource.DeviceRestartInitiated);
                        break;
                    case ControllerSystemAction.ResetAll:
                        // Declining returns before the loader is shown and before anything is
                        // sent.
                        if (!await PageDialogService.DisplayAlertAsync(AppResource.ConfirmAction,
                            AppResource.ConfirmResetAndDeleteDescription, AppResource.Ok, AppResource.Cancel))
                        {
                            return;
                        }
                        ShowLoader();
                        await Task.Run(() => ControllerTcpService.ResetToFactory(ControlPoint.GetPacketFromControlPoint(
                            ResetToFactoryAction.ResetAll, SettingsService)));

                        // Disconnects from the device's access point only when the phone is
                        // connected to it directly.
                        if (ConnectionState == ConnectionState.Direct)
                        {
                            _wifiService.Disconnect(ControlPoint.ApSSID);
                        }

                        UserDialogs.ShowSuccessToast(AppResource.DeviceResetSuccessfully);
                        // After the reset, the control point is deleted from the local database.
                        // ControlPointUpdated is then published with this view model as the second
                        // value, and navigation returns to the root page. The database removal
                        // runs before the event is published.
                        await using (var context = ContextFactory.CreateEvvirenDbContext())
                        {
                            context.ControlPoints.Remove(ControlPoint.DbEntity);
                            await context.CommitAsync();
                        }
                        EventAggregator.GetEvent<Events.ControlPointUpdated>().Publish((ControlPoint, this));
                        await _navigationService.GoBackToRootAsync();
                        break;
                    case ControllerSystemAction.ResetAllExceptNetwork:
                        ShowLoader();
                        await Task.Run(() => ControllerTcpService.ResetToFactory(ControlPoint.GetPacketFromControlPoint(
                            ResetToFactoryAction.ResetAllExceptNetwork, SettingsService)));
                        UserDialogs.ShowSuccessToast(AppResource.DeviceResetSuccessfully);
                        break;
                    // The exception thrown here is not a ControllerException, so the catch below
                    // does not handle it; the finally block still hides the loader.
                    default:
                        ShowLoader();
                        throw new ArgumentOutOfRangeException(nameof(arg), arg, null);
                }
            }
            catch (ControllerException e)
            {
                LogError(e);
                DisplayError(e);
            }
            finally
            {
                HideLoader();
            }
        }

        /// <summary>
        /// "IgnoreKey" skips all handling, including the base call. A completed update that carries
        /// a version sets that version on the control point, on the Firmware field and in the
        /// control point service, then publishes ControllerOnlineTaskEnded. A "UserTitle" parameter
        /// only sets the title.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("IgnoreKey"))
            {
                return;
            }

            if (parameters.TryGetValue("UpdateState", out UpdateState state) &&
                parameters.TryGetValue("DeviceVersion", out string deviceVersion) &&
                state == UpdateState.UpdateCompleted)
            {
                ControlPoint.DeviceVersion = deviceVersion;
                Firmware = deviceVersion;
                _controlPointService.UpdateVersion(ControlPoint.Id, deviceVersion);
                _eventAggregator.GetEvent<Events.ControllerOnlineTaskEnded>().Publish(ControlPoint);
            }

            if (parameters.TryGetValue("UserTitle", out string userTitle))
            {
                UserTitle = userTitle;
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Runs the base initialization first and loads nothing when ControlPoint is still null
        /// afterwards. Static fields are filled from ControlPoint before the controller is
        /// contacted, so they appear even if the TCP calls fail.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                await base.InitializeAsync(parameters);
                if (ControlPoint != null)
                {
                    try
                    {
                        IsBusy = true;
                        DeviceModel = ControlPoint.Device.GetDescription();
                        Serial = ControlPoint.SerialNumber.ToString();
                        Firmware = ControlPoint.DeviceVersion;
                        DeviceTitleFormatted = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    Text = $"{AppResource.DeviceModel}: {ControlPoint.Device.GetDescription()}\n"
                                },
                                new Span
                                {
                                    Text = $"{AppResource.Firmware}: {ControlPoint.DeviceVersion}"
                                }
                            }
                        };
                        string lockMode = ControlPoint.LockMode ? AppResource.NormalOpenLock : AppResource.NormalClosedLock;
                        BottomOptions = new FormattedString
                        {
                            Spans = {
                                new Span { Text = $"{ControlPoint.WorkModeCode.ToTextResource()}\n" },
                                new Span { Text = $"{ControlPoint.AccessModeCode}\n" },
                                new Span { Text = $"{ControlPoint.RelayModeCode.ToTextResource()}\n" },
                                new Span { Text = $"{lockMode}\n" },
                                new Span { Text = $"{ControlPoint.DoorSensor.ToOnOff()}\n" },
                                new Span { Text = $"{ControlPoint.EntryReader.ToInternalExternal()}\n" },
                                new Span { Text = $"{ControlPoint.Buzzer.ToOnOff()}" },
                            }
                        };

                        // With no memory info, the percentage stays 0 and FreeUsersLeft stays
                        // null.
                        if (ControlPoint.Memory != null)
                        {
                            TotalUsersPercent = (double)ControlPoint.Memory.TotalUsers / MaxControllerUsers * 100;
                            FreeUsersLeft = $"{ControlPoint.Memory.TotalUsers} {AppResource.From.ToLower()} {MaxControllerUsers}";
                        }
                        // Task.Run can return only one value, so the manual-control info is passed
                        // out through this captured variable. Both calls share one packet and run
                        // one after the other.
                        ManualControlInfoContainer info = null;
                        IsConnectionLoading = true;
                        var time = await Task.Run(async () =>
                        {
                            var packet = ControlPoint.GetPacketFromControlPoint(SettingsService);
                            info = await ControllerTcpService.GetManualControlInfo(packet);
                            return await ControllerTcpService.GetControllerTime(packet);
                        });

                        if (info != null)
                        {
                            Voltage = info.Voltage;
                            // The level from TcpHelper, computed with 10 as its second argument,
                            // is divided by 10.0 to store a fraction.
                            WifiSignal = TcpHelper.CalculateSignalLevel(info.Rssi, 10) / 10.0;
                            WiFiLevel = info.Rssi.ToString();
                        }

                        // Stored values are set first and then replaced by what the controller
                        // reports. An interval of 0 from the controller means NTP is off.
                        IsNtp = ControlPoint.UseNtp;
                        NtpServer = ControlPoint.NtpServer;
                        NtpInterval = ControlPoint.NtpInterval.ToString();
                        if (time != null)
                        {
                            NtpInterval = time.Interval.ToString();
                            NtpServer = time.NtpAddress;
                            IsNtp = time.Interval != 0;
                            // Stores the controller's values only when the server or interval
                            // differs from the stored ones; UseNtp itself is not compared.
                            if (time.NtpAddress != ControlPoint.NtpServer || time.Interval != ControlPoint.NtpInterval)
                            {
                                await UpdateNtp(NtpServer, time.Interval, IsNtp);
                            }
                            CurrentTime = time.Time;
                        }
                    }
                    catch (ControllerException)
                    {
                    }
                    catch (NullReferenceException e)
                    {
                        if (!IsDestroyed)
                        {
                            LogError(e);
                        }
                    }
                    finally
                    {
                        IsConnectionLoading = false;
                        IsBusy = false;
                    }
                }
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

        /// <summary>
        /// Only SetFromPhoneCommand is refreshed here, since the other commands observe IsBusy
        /// themselves.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            SetFromPhoneCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        /// <summary>
        /// Writes the settings to the in-memory ControlPoint first, then to the control point
        /// service, then publishes ControllerOnlineTaskEnded. Errors are logged, not rethrown, so a
        /// service failure can leave the in-memory values ahead of the stored ones and the event
        /// unpublished.
        /// </summary>
        private async Task UpdateNtp(string server, short interval, bool useNtp)
        {
            try
            {
                LogMethodStarted();
                ControlPoint.UseNtp = useNtp;
                ControlPoint.NtpServer = server;
                ControlPoint.NtpInterval = interval;
                await _controlPointService.UpdateNtpSettings(ControlPoint.Id, server, interval);
                _eventAggregator.GetEvent<Events.ControllerOnlineTaskEnded>().Publish(ControlPoint);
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

        public override void UnauthorizedApiCall()
        {
            // The error toast is posted to the main thread before the base handling runs.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.ShowErrorToast(AppResource.Authentication_error);
            });
            base.UnauthorizedApiCall();
        }
    }
}
