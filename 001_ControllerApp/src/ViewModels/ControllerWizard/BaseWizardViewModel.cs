/*
 * Walks a controller through the last steps of a setup wizard over TCP, with the inherited
 * ControlPoint view model as the shared state that every step reads and writes. FillController
 * copies the controller's full settings into ControlPoint, and VerifyWifi checks that the device
 * can join the configured station Wi-Fi. FinishSetup sends ControlPoint's values back to the
 * device, saves it to the local database, drops the phone's link to the controller's access point
 * and goes to the finish page. In peer-to-peer mode it first waits for the controller to appear
 * through the cloud. IsBusy and LoadingText are the UI-facing state: IsBusy gates the cancel
 * command, and LoadingText changes during the cloud step.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.ViewModels.ControlPoint;
using ControllerSubModule.Device;
using ControllerSubModule.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using XamBasePacket.Extensions;
using Xamarin.Forms;
using AppResource = ControllerApp.Resources.AppResource;

namespace ControllerApp.ViewModels.ControllerWizard
{
    public class BaseWizardViewModel : CpViewModelBase
    {
        protected readonly INavigationService NavigationService;
        protected readonly IEncryptionService EncryptionService;
        protected readonly IControlPointService ControlPointsService;
        protected readonly IMapper AutoMapper;
        protected readonly IWebApiService WebApiService;
        protected readonly IWifiService WiFiService;
        /// <summary>
        /// Created lazily on first access by CancelCommand.
        /// </summary>
        private DelegateCommand _cancelCommand;
        /// <summary>
        /// Starts as the generic loading text. FinishSetup switches it to the cloud-connecting text
        /// during the p2p step and restores it afterwards.
        /// </summary>
        private string _loadingText = AppResource.Loading;

        public BaseWizardViewModel(INavigationService navigationService,
            IAppSettingsService appSettings,
            IControllerTcpService controllerTcp,
            IEventAggregator eventAggregator,
            IPageDialogService pageDialogService,
            IEncryptionService encryptionService,
            IControlPointService controlPointsService,
            IMapper autoMapper,
            IWebApiService webApiService,
            IWifiService wifiService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs)
            : base(appSettings, controllerTcp, eventAggregator, pageDialogService,dataContext,userDialogs)
        {
            WiFiService = wifiService;
            NavigationService = navigationService;
            EncryptionService = encryptionService;
            ControlPointsService = controlPointsService;
            AutoMapper = autoMapper;
            WebApiService = webApiService;
        }
        
        public string LoadingText
        {
            get => _loadingText;
            set => SetProperty(ref _loadingText, value);
        }
        
        /// <summary>
        /// Disabled while IsBusy is true. ObservesProperty re-evaluates CanExecute on every IsBusy
        /// change, so a second tap while the back navigation is running does nothing.
        /// </summary>
        public DelegateCommand CancelCommand => _cancelCommand ??= new DelegateCommand(OnCancel, () => !IsBusy).ObservesProperty(() => IsBusy);
        /// <summary>
        /// async void because it is a command handler, so every exception is caught and logged
        /// here, where nothing could await it. It goes back with the parameter WizardCanceled=true.
        /// </summary>
        protected virtual async void OnCancel()
        {
            try
            {
                IsBusy = true;
                LogMethodStarted(nameof(OnCancel));
                await NavigationService.GoBackAsync(new NavigationParameters("WizardCanceled=true"));
            }
            catch (Exception exception)
            {
                LogError(exception,nameof(OnCancel));
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(OnCancel));
            }
        }
        protected virtual async Task FinishSetup(ControlPointVm cp,bool p2p = false)
        {
            LogMethodStarted(nameof(FinishSetup));
            // The original mode is kept for two reasons: it is restored on every exit path, and it
            // decides HideSsid in the network settings below.
            var oldMode = cp.ConnectionModeCode;
            cp.ConnectionModeCode = ConnectionMode.Standalone;
            try
            {
                // The device calls run on a thread-pool thread, so any UI work inside this block,
                // such as alerts, has to be posted to the main thread.
                await Task.Run(async () =>
                {
                    try
                    {
                        await EncryptionService.UploadEncryptionKeys(cp.DirectIp,ControlPoint);
                    }
                    catch (Exception)
                    {
                        // The alert is posted without being awaited, and the exception is rethrown
                        // so that no further settings are sent after a failed key upload.
                        MainThread.BeginInvokeOnMainThread(() => PageDialogService.DisplayAlertAsync(AppResource.Waring,ErrorResource.EncryptionKeysUploadFailed,AppResource.Ok));
                        throw;
                    }

                    // Only when no AP password is known yet. The controller generates the SSID and
                    // password pair, and the pair is kept only if the returned SSID is non-empty.
                    if (string.IsNullOrEmpty(ControlPoint.ApPassword))
                    {
                        var (item1, item2) =
                            await ControllerTcpService.GeneratePassForAp(ControlPoint.GetPacketFromControlPoint(SettingsService));
                        if (!string.IsNullOrEmpty(item1))
                        {
                            ControlPoint.ApSSID = item1;
                            ControlPoint.ApPassword = item2;
                        }
                    }

                    // Runs only when an OTA address is configured. It sends the WithoutUpdate
                    // action with an interval of -1.
                    if (!string.IsNullOrEmpty(ControlPoint.OtaIp))
                    {
                        await ControllerTcpService.OTAUpdate(ControlPoint.GetPacketFromControlPoint(new OTAControllerData
                        {
                            Action = OTAAction.WithoutUpdate,
                            IpAddress = ControlPoint.OtaIp,
                            IntervalInSeconds = -1
                        }, SettingsService));
                    }
                    
                    // Fixed LED defaults are written into ControlPoint before being sent: level
                    // 100, Scheme1, cornflower blue.
                    ControlPoint.ColorLevel = 100;
                    ControlPoint.LedForm = LedForm.Scheme1;
                    ControlPoint.HexColor = Color.CornflowerBlue.GetHexString();
                    
                    await ControllerTcpService.SetLedColors(
                        ControlPoint.GetPacketFromControlPoint((ControlPoint.Color, (int) ControlPoint.ColorLevel,
                            ControlPoint.LedForm), SettingsService));
                    // The offset is truncated to whole hours by the int cast. For example, a zone
                    // at UTC+5:30 sends Gmt 5.
                    await ControllerTcpService.SetControllerTime(
                        ControlPoint.GetPacketFromControlPoint(new ControllerTime
                        {
                            Gmt = (int) TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours,
                            Time = DateTimeOffset.Now,
                            Interval = 2
                        }, SettingsService));
                    await ControllerTcpService.ToggleProtection(ControlPoint.GetPacketFromControlPoint(new MasterCardProtection
                    {
                        Enabled = SettingsService.CardProtection
                    }, SettingsService));
                    await ApplyWiFiCredentials(ControlPoint);

                    if (p2p)
                    {
                        ControlPoint.IpAddress = "0.0.0.0";
                    }

                    var networkSettings = new NetworkSettings
                    {
                        Ip = ControlPoint.IpAddress,
                        Mask = ControlPoint.NetworkMask,
                        Gate = ControlPoint.GateIp,
                        Dns = ControlPoint.Dns,
                        Port = ControlPoint.Port,
                        Cloud = p2p,
                        CloudIp = SettingsService.CloudIp,
                        HideSsid = oldMode.ShouldHideSsid(),
                        WiFiMode = 0,
                        Restart = true,
                        CloudId = SettingsService.CloudId,
                        CloudPort = SettingsService.CloudPort
                    };
                    // This is the last device call, and its settings carry Restart = true.
                    await ControllerTcpService.SetNetworkSettings(
                        ControlPoint.GetPacketFromControlPoint(networkSettings, SettingsService));
                    
                });
                    // The mode is restored before mapping, so the saved entity stores the original
                    // mode rather than Standalone.
                    ControlPoint.ConnectionModeCode = oldMode;
                    var newCp = AutoMapper.Map<Entities.ControlPoint>(ControlPoint);
                    await using (var context = ContextFactory.CreateEvvirenDbContext())
                    {
                        // An entity with Id > 0 updates its existing row; otherwise a new row is
                        // added. After the commit, the Id read from newCp is copied back to
                        // ControlPoint.
                        if (newCp.Id > 0)
                        {
                            context.ControlPoints.Update(newCp);
                        }
                        else
                        {
                            await context.ControlPoints.AddAsync(newCp);
                        }
                        await context.CommitAsync();
                    }
                    ControlPoint.Id = newCp.Id;
                    
                    try
                    {
                        // A false result only shows a warning. The finally block below still runs
                        // the p2p step or the navigation, and it also runs if Disconnect throws.
                        if (WiFiService.Disconnect(ControlPoint.ApSSID) == false)
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                PageDialogService.DisplayAlertAsync(AppResource.Waring,
                                    AppResource.WiFiDisconnectionFailed, AppResource.Ok);
                            });
                        }
                    }
                    finally {
                        if (p2p)
                        {
                            LoadingText = AppResource.CloudControllerConnecting;
                            try
                            {
                                // The finally block restores the generic loading text even when
                                // FinishP2p throws.
                                await FinishP2p(newCp);
                            }
                            finally
                            {
                                LoadingText = AppResource.Loading;
                            }
                        }
                        else
                        {
                            // Navigation runs on the main thread and hands the same ControlPoint
                            // instance to the finish page.
                            await MainThread.InvokeOnMainThreadAsync(() => NavigationService.NavigateAsync("WizardFinishPage",
                                new NavigationParameters
                                {
                                    {"ControlPointVm", ControlPoint}
                                }));
                        }
                    }
                    

                    
                }
            catch (ControllerException)
            {
                // Both catch branches do the same thing: they restore the mode and rethrow the
                // original exception unchanged.
                ControlPoint.ConnectionModeCode = oldMode;
                throw;
            }
            catch (Exception)
            {
                ControlPoint.ConnectionModeCode = oldMode;
                throw;
            }
        }
        
        /// <summary>
        /// Each settings section is copied only when it is non-null, so a missing section leaves
        /// the current ControlPoint values untouched. A null overall result changes nothing.
        /// </summary>
        protected async Task FillController()
        {
            try
            {
                LogMethodStarted(nameof(FillController));
                // ConfigureAwait(true) resumes on the captured context, so the property
                // assignments below run there rather than on the pool thread.
                var result =await Task.Run(async () =>
                    await ControllerTcpService.GetFullSettings(ControlPoint.GetPacketFromControlPoint(SettingsService))).ConfigureAwait(true);
                LogEvent("ControllerTcpService", null, new[] {$"Result:{result != null}"});
                if (result != null)
                {
                    if (result.ControllerSettings != null)
                    {
                        ControlPoint.WorkModeCode = result.ControllerSettings.WorkModeCode;
                        ControlPoint.RelayModeCode = result.ControllerSettings.RelayModeCode;
                        ControlPoint.AccessModeCode = result.ControllerSettings.AccessModeCode;
                        // The device's lock mode is stored inverted: a device value of true
                        // becomes false on ControlPoint.
                        ControlPoint.LockMode = !result.ControllerSettings.LockMode ;
                        ControlPoint.RelayDelayTime = result.ControllerSettings.RelayDelayTime;
                        // The device reports milliseconds and ControlPoint holds seconds. For
                        // example, 1500 becomes 1.5.
                        ControlPoint.RelayImpulseTime = TimeSpan
                            .FromMilliseconds(result.ControllerSettings.RelayImpulseTime).TotalSeconds;
                        ControlPoint.DoorSensor = result.ControllerSettings.DoorSensor;
                        ControlPoint.Tamper = result.ControllerSettings.Tamper;
                        ControlPoint.Buzzer = result.ControllerSettings.Buzzer;
                        ControlPoint.EntryReader = result.ControllerSettings.EntryReader;
                        ControlPoint.DoorBreakAlarmOutControl = result.ControllerSettings.DoorBreakAlarm;
                        ControlPoint.HexColor = result.ControllerSettings.Color.GetHexString();
                        ControlPoint.LedForm = result.ControllerSettings.LedForm;
                        ControlPoint.ColorLevel = result.ControllerSettings.ColorLevel;

                    }

                    if (result.NetworkSettings != null)
                    {
                        ControlPoint.IpAddress = result.NetworkSettings.Ip;
                        ControlPoint.NetworkMask = result.NetworkSettings.Mask;
                        ControlPoint.Port = result.NetworkSettings.Port;
                        ControlPoint.GateIp = result.NetworkSettings.Gate;
                        ControlPoint.Dns = result.NetworkSettings.Dns;
                        ControlPoint.IsCloud = result.NetworkSettings.Cloud;
                    }
                    if (result.MemoryInfo != null)
                    {
                        ControlPoint.Memory = result.MemoryInfo;
                        ControlPoint.Device = result.MemoryInfo.Device;
                        ControlPoint.DeviceVersion = result.MemoryInfo.DeviceVersion;
                    }

                    // These four credential fields sit outside the null checks, so they are
                    // overwritten whenever a result exists, even with null or empty values.
                    ControlPoint.WifiSSID = result.WiFiSSid;
                    ControlPoint.WifiPassword = result.WiFiPassword;
                    ControlPoint.ApSSID = result.APSSid;
                    ControlPoint.ApPassword = result.APPassword;

                }
            }
            finally
            {
                LogMethodEnded(nameof(FillController));
            }
        }
        /// <summary>
        /// Falls back to ControlPoint when cp is null. The SSID is always sent, but the password is
        /// sent only when non-empty, so an open network gets just the SSID.
        /// </summary>
        private async Task ApplyWiFiCredentials(ControlPointVm cp)
        {
            cp ??= ControlPoint;
            await ControllerTcpService.SetSsidSta(cp.GetPacketFromControlPoint(ControlPoint.WifiSSID,SettingsService));
            if (!string.IsNullOrEmpty(ControlPoint.WifiPassword))
            {
                await ControllerTcpService.SetPasswordSta(cp.GetPacketFromControlPoint(ControlPoint.WifiPassword,SettingsService));
            }
        }
        /// <summary>
        /// Returns at once when cp does not allow toggling the network. Otherwise it forces
        /// Standalone mode, applies the credentials, switches station Wi-Fi on, polls for an IP and
        /// switches it off again.
        /// </summary>
        protected async Task VerifyWifi(ControlPointVm cp)
        {
            cp ??= ControlPoint;
            if (!cp.IsToggleNetworkAvailable())
            {
                return;
            }
            var oldMode = cp.ConnectionModeCode;
            try
            {
                cp.ConnectionModeCode = ConnectionMode.Standalone;
                await ApplyWiFiCredentials(cp);
                await ControllerTcpService.ToggleWifiConnection(cp.GetPacketFromControlPoint(true,SettingsService));
                if (await ValidateDeviceWiFiConnection() == false)
                {
                    // Error code -1002 marks a failed Wi-Fi join. Throwing here skips the
                    // toggle-off below, but the finally block still restores the mode.
                    throw new ControllerException(AppResource.ControllerFailedConnectToWiFi,-1002);
                }
                await ControllerTcpService.ToggleWifiConnection(cp.GetPacketFromControlPoint(false,SettingsService));
                }
            finally
            {
                cp.ConnectionModeCode = oldMode;
            }
        }

        /// <summary>
        /// Waits for the phone to have internet access, pings the controller, and only when it
        /// answers through the cloud marks the saved entity as cloud and navigates.
        /// </summary>
        private async Task FinishP2p(Entities.ControlPoint entity)
        {
            // Polls once per second for up to 15 tries, so it waits about 15 seconds at most and
            // stops early as soon as internet is reported.
            const int maxCount = 15;
            for (var count = 0; count < maxCount; count++)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    break;
                }
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            // Checked again after the loop because the loop also ends when all 15 tries run out
            // without internet.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                ControlPoint.IsCloud = true;
                await ControlPoint.PingControllerWithRetry(ControllerTcpService, SettingsService);

                if (ControlPoint.ConnectionState == ConnectionState.Cloud)
                {
                    entity.IsCloud = true;
                    await using (var context = ContextFactory.CreateEvvirenDbContext())
                    {
                        context.ControlPoints.Update(entity);
                        await context.CommitAsync();
                        await MainThread.InvokeOnMainThreadAsync(() => NavigationService.NavigateAsync("WizardFinishPage",
                            new NavigationParameters
                            {
                                {"ControlPointVm", ControlPoint}
                            }));
                    }
                    // Returning here skips the failure dialog below.
                    return;
                }
            }
            
            // Reached both when internet never came and when the ping did not end in the Cloud
            // state. The dialog returns true for Try Again.
            var res = await MainThread.InvokeOnMainThreadAsync(() => PageDialogService.DisplayAlertAsync(AppResource.Waring,
                AppResource.WizardCloudConnectionFailed, AppResource.TryAgain,AppResource.Cancel));
                    
            if (res)
            {
                // Try Again starts the whole wait and ping cycle afresh, with another 15 polls.
                // Cancel returns without navigating, and the entity keeps IsCloud unchanged.
                await FinishP2p(entity);
            }
        }

        /// <summary>
        /// Makes up to 5 echo attempts, each after a 2-second delay, so failure takes at least 10
        /// seconds. It succeeds as soon as the echoed IP is non-null and not 0.0.0.0.
        /// </summary>
        private async Task<bool> ValidateDeviceWiFiConnection()
        {
            var maxTries = 5;
            var triesCounter = 0;
            var hasValidIp = false;
            while (triesCounter != maxTries)
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                var tempData = await ControllerTcpService.Echo(ControlPoint.GetPacketFromControlPoint(SettingsService));
                if (tempData?.Ip != null && !(tempData.Ip.ToString()).Equals("0.0.0.0"))
                {
                    hasValidIp = true;
                    break;
                }

                triesCounter++;
            }
            return hasValidIp;
        }
    }
}
