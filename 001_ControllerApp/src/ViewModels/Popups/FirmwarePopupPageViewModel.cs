/*
 * Drives a firmware over-the-air update popup for one controller through the UpdateState values.
 * OnNavigatedTo reads the OTA data, an auto-update interval and the control point. It chooses
 * NoUpdates or UpdateAvailable by parsing the offered version. Confirming in UpdateAvailable sends
 * an immediate OTA packet over TCP and waits for the OtaProgressFinished event. OnUpdateFinished
 * then reads the device version back to decide between UpdateCompleted and UpdateFailed. The State
 * setter refreshes every derived visibility and caption, so views only bind to State-dependent
 * properties.
 */
using System;
using Acr.UserDialogs;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Models.WebApi;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Globalization;
using ControllerSubModule.Device;
using ControllerSubModule.Models.Evviren;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    public class FirmwarePopupPageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IControllerTcpService _controllerTcpService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// These three fields are filled only by OnNavigatedTo. OnOk and OnUpdateFinished depend on
        /// them.
        /// </summary>
        private ControlPointVm _controlPoint;
        private OtaDto _otaDto;
        /// <summary>
        /// The interval is sent to the controller in whole seconds; see the cast in OnOk.
        /// </summary>
        private TimeSpan _autoUpdate;

        private FormattedString _text;
        private UpdateState _state;

        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;

        public FirmwarePopupPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator,
            IControllerTcpService controllerTcpService, IPageDialogService pageDialogService, IAppSettingsService appSettingsService,
            IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
            _controllerTcpService = controllerTcpService;
            _pageDialogService = pageDialogService;
            _appSettingsService = appSettingsService;
        }

        #region --- Public Properties ---

        public FormattedString Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// Changing State raises change notifications for the four derived properties. Without
        /// this, buttons and the progress indicator would not follow state changes.
        /// </summary>
        public UpdateState State
        {
            get => _state;
            set => SetProperty(ref _state, value, () =>
            {
                RaisePropertyChanged(nameof(IsCancelVisible));
                RaisePropertyChanged(nameof(IsOkVisible));
                RaisePropertyChanged(nameof(OkText));
                RaisePropertyChanged(nameof(IsProgressVisible));
            });
        }

        /// <summary>
        /// Visibility table: Cancel only in UpdateAvailable, progress only in UpdateInProgress. Ok
        /// shows in every other listed state, so no button is offered while an update runs.
        /// </summary>
        public bool IsCancelVisible => State == UpdateState.UpdateAvailable;

        public bool IsOkVisible => State == UpdateState.NoUpdates || State == UpdateState.UpdateAvailable ||
                                   State == UpdateState.UpdateCompleted || State == UpdateState.UpdateFailed;

        public bool IsProgressVisible => State == UpdateState.UpdateInProgress;

        /// <summary>
        /// The Ok button reads "Update" only when an update can be started; otherwise it simply
        /// dismisses.
        /// </summary>
        public string OkText => State != UpdateState.UpdateAvailable ? AppResource.Ok : AppResource.Update;

        #endregion

        #region --- Commands ---

        /// <summary>
        /// CanExecute reads IsBusy, which OnOk and OnUpdateFinished set for the duration of their
        /// work.
        /// </summary>
        public DelegateCommand OkCommand =>
                    _okCommand ?? (_okCommand = new DelegateCommand(OnOk,
                                    () => !IsBusy));

        private async void OnOk()
        {
            try
            {
                LogMethodStarted(nameof(OnOk));
                IsBusy = true;

                // One button serves every state: it dismisses, returns a result, or starts the
                // update, depending on the current State.
                switch (State)
                {
                    // With no update or after a failure, the popup closes with navigation
                    // parameters wrapped by PopupKeys.IgnoreOnNavigating.
                    case UpdateState.NoUpdates:
                    case UpdateState.UpdateFailed:
                        await _navigationService.GoBackAsync(PopupKeys.IgnoreOnNavigating(new NavigationParameters()));
                        break;
                    case UpdateState.UpdateCompleted:
                        // After success the caller gets the final state and the installed version
                        // string, which is the offered version from the OTA data.
                        await _navigationService.GoBackAsync(new NavigationParameters
                        {
                            { "UpdateState", State },
                            { "DeviceVersion", _otaDto.Update }
                        });
                        break;
                    case UpdateState.UpdateAvailable:
                        // State moves to UpdateInProgress before the packet is sent. If the send
                        // throws a non-controller exception, the outer catch can then mark the
                        // update as failed.
                        State = UpdateState.UpdateInProgress;
                        Text = AppResource.StartingOTAUpdate;

                        try
                        {
                            // IntervalInSeconds truncates the TimeSpan, so an interval of 1 minute
                            // 30.7 seconds is sent as 90.
                            await _controllerTcpService.OTAUpdate(
                                _controlPoint.GetPacketFromControlPoint(new OTAControllerData()
                                {
                                    IpAddress = _otaDto.Info.Ip,
                                    Action = OTAAction.UpdateImmediately,
                                    IntervalInSeconds = (int)_autoUpdate.TotalSeconds
                                }, _appSettingsService));

                            Text = AppResource.UpdateInProgress;
                            // The screen is kept on while the update runs. OnUpdateFinished turns
                            // this off again.
                            DeviceDisplay.KeepScreenOn = true;

                            // The subscription is made before OtaProgressInvoke is published, so
                            // the finish event cannot be missed.
                            _eventAggregator.GetEvent<OtaProgressFinished>().Subscribe(OnUpdateFinished);
                            _eventAggregator.GetEvent<OtaProgressInvoke>().Publish();
                        }
                        catch (ControllerException controllerEx)
                        {
                            // A controller-level error closes the popup instead of showing the
                            // failed state in it.
                            DisplayError($"{AppResource.OTAUpdateFailed}\n{controllerEx.Message}");
                            await _navigationService.GoBackAsync(PopupKeys.IgnoreOnNavigating(
                                new NavigationParameters()));
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnOk));
                // Only a failure during an update changes the display. Errors in other states are
                // just logged.
                if (State == UpdateState.UpdateInProgress)
                {
                    State = UpdateState.UpdateFailed;
                    Text = $"{AppResource.OTAUpdateFailed}\n{ex.Message}";
                }
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(OnOk));
            }
        }

        /// <summary>
        /// Runs when OtaProgressFinished is raised after the update that OnOk started. It checks
        /// the controller's reported version to tell success from failure.
        /// </summary>
        private async void OnUpdateFinished()
        {
            LogMethodStarted(nameof(OnUpdateFinished));

            // Allow screen to turn off.
            DeviceDisplay.KeepScreenOn = false;

            // The handler unsubscribes itself first, so a repeated finish event does not run the
            // check again.
            _eventAggregator.GetEvent<OtaProgressFinished>().Unsubscribe(OnUpdateFinished);

            try
            {
                IsBusy = true;

                // The controller's memory info is fetched again to learn which firmware version it
                // now reports.
                var response =
                    await _controllerTcpService.GetMemoryInfo(_controlPoint.GetPacketFromControlPoint(
                        _appSettingsService));

                if (response != null)
                {
                    // An unchanged version means the update did not take. For example, the device
                    // reports "1.2" before and after the update.
                    if (response.DeviceVersion == _controlPoint.DeviceVersion)
                    {
                        State = UpdateState.UpdateFailed;
                        Text = new FormattedString()
                        {
                            Spans =
                            {
                                new Span()
                                {
                                    Text = $"{AppResource.UpdateFailed}\n"
                                },
                                new Span()
                                {
                                    Text = AppResource.VersionHasNotBeenUpdated
                                }
                            }
                        };
                    }
                    else if (_otaDto != null)
                    {
                        // A changed version is shown in the success text from
                        // response.DeviceVersion, which is the version the device actually
                        // reports.
                        State = UpdateState.UpdateCompleted;
                        Text = new FormattedString()
                        {
                            Spans =
                            {
                                new Span()
                                {
                                    Text = $"{AppResource.UpdateSuccessfull}\n"
                                },
                                new Span()
                                {
                                    Text = string.Format(AppResource.VersionInstalled, response.DeviceVersion)
                                }
                            }
                        };
                    }
                }
            }
            catch (ControllerException controllerEx)
            {
                // ControllerException is shown without logging, while other exceptions are logged
                // too. Both end in UpdateFailed.
                State = UpdateState.UpdateFailed;
                Text = $"{AppResource.OTAUpdateFailed}\n{controllerEx.Message}";
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnUpdateFinished));
                State = UpdateState.UpdateFailed;
                Text = $"{AppResource.OTAUpdateFailed}\n{ex.Message}";
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(OnUpdateFinished));
            }
        }

        public DelegateCommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel,
                    () => !IsBusy));

        private void OnCancel()
        {
            // Navigation is started and not awaited. Cancel only exists in UpdateAvailable, before
            // any update has been sent.
            _ = _navigationService.GoBackAsync(PopupKeys.IgnoreOnNavigating(new NavigationParameters()));
        }
        #endregion

        #region --- Overrides ---

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(OnNavigatedTo));

                // All three parameters must be present and the offered version must parse as an
                // invariant-culture decimal. Otherwise State and Text stay unchanged. For example,
                // "1.25" parses to 1.25 and "0" or "0.0" parse to zero.
                if (parameters.TryGetValue(nameof(OtaDto), out _otaDto) &&
                    parameters.TryGetValue(nameof(TimeSpan), out _autoUpdate) &&
                    parameters.TryGetValue(nameof(ControlPointVm), out _controlPoint) &&
                    decimal.TryParse(_otaDto.Update, NumberStyles.Any, CultureInfo.InvariantCulture,
                        out decimal newFirmwareVersion))
                {
                    // Device has no new firmware.
                    if (newFirmwareVersion == decimal.Zero)
                    {
                        // A zero version is the signal for no available firmware, so only the
                        // NoUpdates message is shown.
                        Text = new FormattedString()
                        {
                            Spans =
                            {
                                new Span()
                                {
                                    Text = AppResource.NoNewUpdates
                                }
                            }
                        };

                        State = UpdateState.NoUpdates;
                    }
                    else
                    {
                        // Any non-zero version offers the update and shows the current and new
                        // versions on separate lines.
                        State = UpdateState.UpdateAvailable;
                        Text = new FormattedString()
                        {
                            Spans =
                            {
                                new Span()
                                {
                                    Text = $"{AppResource.CurrentVersion}: {_controlPoint.DeviceVersion}\n",
                                },
                                new Span()
                                {
                                    Text = $"{AppResource.NewVersion}: {_otaDto.Update}\n",
                                }
                            }
                        };
                    }
                }

                // Base navigation handling runs whether or not the parameters were usable.
                base.OnNavigatedTo(parameters);
            }
            catch (Exception ex)
            {
                LogError(ex, nameof(OnNavigatedTo));
            }
            finally
            {
                LogMethodEnded(nameof(OnNavigatedTo));
            }
        }

        /// <summary>
        /// Errors appear as a warning alert on the main thread. The given message takes priority
        /// over the exception's message.
        /// </summary>
        public override void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            MainThread.BeginInvokeOnMainThread(() => _pageDialogService.DisplayAlertAsync(
                AppResource.Waring, errorMessage ?? ex?.Message, AppResource.Ok));
        }

        #endregion
    }
}
