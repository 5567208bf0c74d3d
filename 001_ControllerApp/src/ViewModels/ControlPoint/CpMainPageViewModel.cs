/*
 * Backs the settings page for one control point. It copies the stored ControlPoint into editable
 * properties and lets the user open sub-pages to pick work mode, relay mode, lock mode and
 * location. It then writes the choices to the controller and to the local database. Init refills
 * the properties from ControlPoint when the page is entered fresh or when a controller online task
 * ends. Sub-pages hand their choice back through navigation parameters, which OnNavigatedTo
 * applies without re-running Init. OnSubmit validates, builds a ControllerSettings packet, pings
 * and sends it over TCP, then maps ControlPoint onto its database entity, saves it and publishes
 * ControlPointUpdated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using ControllerSubModule.Resources;
using ControllerApp.Events;
using ControllerApp.ValidationAttributes;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using XamBasePacket.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.ControlPoint {
    public class CpMainPageViewModel : CpViewModelBase {
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Raw model description; the DeviceModel getter adds the label and the NotSet fallback.
        /// </summary>
        private string _deviceModel;
        private string _controlPointName;
        private bool _isNormalLock;
        private WorkModeVm _selectedWorkMode;
        private RelayVm _selectedRelayMode;
        private LocationVm _selectedLocation;
        /// <summary>
        /// Held as text for the entry field; OnSubmit parses it with int.TryParse and leaves
        /// RelayDelayTime unchanged when parsing fails.
        /// </summary>
        private string _delayTime;
        /// <summary>
        /// Changed only by ShowHiddenMenuCommand.
        /// </summary>
        private bool _isHiddenMenuVisible;

        private DelegateCommand _infoCommand;
        private DelegateCommand _workModeCommand;
        private DelegateCommand _relayCommand;
        private DelegateCommand _lockCommand;
        private DelegateCommand _locationCommand;
        private DelegateCommand _clearKeyCommand;
        private DelegateCommand _showHiddenMenuCommand;

        /// <summary>
        /// Most services go to CpViewModelBase; only navigation and the mapper are kept here.
        /// </summary>
        public CpMainPageViewModel(
            INavigationService navigationService,
            IMapper mapper,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            IAppSettingsService settingsService,
            IControllerTcpService controllerTcpService,
            IEvvirenDbContextFactory dataContext,
            IUserDialogs userDialogs)
            : base(settingsService, controllerTcpService, eventAggregator, pageDialogService, dataContext, userDialogs) {
            _navigationService = navigationService;
            _mapper = mapper;
        }

        #region -- Public properties --

        public string DeviceModel {
            // The getter returns a display string of the form label: model, with
            // AppResource.NotSet standing in while no model is set; the setter stores only the raw
            // value.
            get => $"{AppResource.DeviceModel}: {_deviceModel ?? AppResource.NotSet}";
            set => SetProperty(ref _deviceModel, value);
        }

        /// <summary>
        /// Sent as UserTitle in navigation query strings and copied to ControlPoint.Name on submit.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource),
            ErrorMessageResourceName = nameof(ValidationResource.ControlPointNameReq))]
        [SpecialCharacters]
        public string ControlPointName {
            get => _controlPointName;
            set => SetProperty(ref _controlPointName, value);
        }

        /// <summary>
        /// Saved as-is in ControlPoint.LockMode, but OnSubmit sends the inverse to the controller
        /// as ControllerSettings.LockMode.
        /// </summary>
        public bool IsNormalLock {
            get => _isNormalLock;
            set => SetProperty(ref _isNormalLock, value);
        }

        public WorkModeVm SelectedWorkMode {
            get => _selectedWorkMode;
            set => SetProperty(ref _selectedWorkMode, value);
        }

        public RelayVm SelectedRelayMode {
            get => _selectedRelayMode;
            set => SetProperty(ref _selectedRelayMode, value);
        }

        public LocationVm SelectedLocation {
            get => _selectedLocation;
            set => SetProperty(ref _selectedLocation, value);
        }

        /// <summary>
        /// Kept as a string so the entry can bind to it; the Range attribute declares the allowed
        /// span 1 to 255 with its localized message.
        /// </summary>
        [Range(1, 255, ErrorMessageResourceType = typeof(ValidationResource),
            ErrorMessageResourceName = nameof(ValidationResource.DelayTimeMessage))]
        public string DelayTime {
            get => _delayTime;
            set => SetProperty(ref _delayTime, value);
        }

        public bool IsHiddenMenuVisible {
            get => _isHiddenMenuVisible;
            set => SetProperty(ref _isHiddenMenuVisible, value);
        }

        #endregion

        #region -- Commands --

        /// <summary>
        /// Each command is created on first access and cached, and all of them use the same
        /// can-execute rule: enabled only while not busy.
        /// </summary>
        public DelegateCommand InfoCommand =>
            _infoCommand ?? (_infoCommand = new DelegateCommand(OnInfo, () => !IsBusy));

        private void OnInfo() {
            try {
                LogMethodStarted(nameof(OnInfo));
                // Passes the ControlPoint object itself under ControlPointVm, alongside the name
                // as a query-string title. The navigation task is not awaited, so only synchronous
                // failures reach the catch.
                _navigationService.NavigateAsync("CpInfoPage", new NavigationParameters($"UserTitle={ControlPointName}") {
                    { "ControlPointVm", ControlPoint }
                });
            }
            catch (Exception e) {
                LogError(e, nameof(OnInfo));
            }
            finally {
                LogMethodEnded(nameof(OnInfo));
            }
        }

        public DelegateCommand WorkModeCommand =>
            _workModeCommand ?? (_workModeCommand = new DelegateCommand(OnWorkMode, () => !IsBusy));

        /// <summary>
        /// async void, so this try/catch is the only handler for exceptions from navigation.
        /// </summary>
        private async void OnWorkMode() {
            try {
                LogMethodStarted(nameof(OnWorkMode));
                // When a work mode is already chosen, its code is passed so the picker can start
                // from it; otherwise only the titles are sent.
                if (SelectedWorkMode != null) {
                    // Query-string form, for example WorkMode=2&UserTitle=Door&SubTitle=..., where
                    // UserTitle is empty off Android.
                    var parameters = $"WorkMode={SelectedWorkMode.Code}&UserTitle={GetNameForNav()}" +
                                     $"&SubTitle={AppResource.WorkMode}";
                    await _navigationService.NavigateAsync("WorkModeTypePage", new NavigationParameters(parameters));
                    return;
                }

                await _navigationService.NavigateAsync("WorkModeTypePage",
                    new NavigationParameters($"UserTitle={GetNameForNav()}&SubTitle={AppResource.WorkMode}"));
            }
            catch (Exception e) {
                LogError(e, nameof(OnWorkMode));
            }
            finally {
                LogMethodEnded(nameof(OnWorkMode));
            }
        }

        public DelegateCommand RelayCommand =>
            _relayCommand ?? (_relayCommand = new DelegateCommand(OnRelay, () => !IsBusy));

        private async void OnRelay() {
            try {
                LogMethodStarted(nameof(OnRelay));
                // Passes both the relay mode code and its Time text, so the relay page receives
                // the current impulse or delay value.
                if (SelectedRelayMode != null) {
                    var parameters = $"RelayMode={SelectedRelayMode.Code}&" +
                                     $"Time={SelectedRelayMode.Time}&" +
                                     $"UserTitle={GetNameForNav()}&SubTitle={AppResource.RelayMode}";
                    await _navigationService.NavigateAsync("RelayModeTypePage", new NavigationParameters(parameters));
                    return;
                }

                await _navigationService.NavigateAsync("RelayModeTypePage",
                    new NavigationParameters($"UserTitle={GetNameForNav()}&SubTitle={AppResource.RelayMode}"));
            }
            catch (Exception e) {
                LogError(e, nameof(OnRelay));
            }
            finally {
                LogMethodEnded(nameof(OnRelay));
            }
        }

        public DelegateCommand LockCommand =>
            _lockCommand ?? (_lockCommand = new DelegateCommand(OnLock, () => !IsBusy));

        private async void OnLock() {
            try {
                LogMethodStarted(nameof(OnLock));
                // The key is built from nameof(IsNormalLock), the same key OnNavigatedTo reads
                // when a value comes back.
                await _navigationService.NavigateAsync("LockModePage",
                    new NavigationParameters($"{nameof(IsNormalLock)}={IsNormalLock}" +
                                             $"&UserTitle={GetNameForNav()}"));
            }
            catch (Exception e) {
                LogError(e, nameof(OnLock));
            }
            finally {
                LogMethodEnded(nameof(OnLock));
            }
        }

        public DelegateCommand LocationCommand =>
            _locationCommand ?? (_locationCommand = new DelegateCommand(OnLocation, () => !IsBusy));

        private async void OnLocation() {
            try {
                LogMethodStarted(nameof(OnLocation));
                // Marks the navigation with fromCP=true; a LocationVm coming back is picked up by
                // OnNavigatedTo.
                await _navigationService.NavigateAsync("LocationsPage", new NavigationParameters("fromCP=true"));
            }
            catch (Exception e) {
                LogError(e, nameof(OnLocation));
            }
            finally {
                LogMethodEnded(nameof(OnLocation));
            }
        }

        protected override async void OnSubmit() {
            // Captured before anything changes, because ResetTemporaryDirect below clears the
            // flag. The finally block restores it after success, failure or early return.
            var isFakeDirect = ControlPoint.IsTemporaryDirect;
            try {
                try {
                    LogMethodStarted(nameof(OnSubmit));
                    // Returns before ShowLoader; the finally still calls HideLoader and, if
                    // needed, re-enables temporary direct mode.
                    if (!IsModelValid()) return;
                    ShowLoader();
                    // Either missing mode stops the save with a warning dialog before ControlPoint
                    // is touched.
                    if (SelectedWorkMode == null) {
                        DisplayError(ValidationResource.WorkModeReq);
                        return;
                    }

                    if (SelectedRelayMode == null) {
                        DisplayError(ValidationResource.RelayModeReq);
                        return;
                    }

                    ControlPoint.Name = ControlPointName;
                    ControlPoint.WorkModeCode = SelectedWorkMode.Code;
                    ControlPoint.RelayModeCode = SelectedRelayMode.Code;
                    // Impulse time is copied only in impulse mode and only when the Time text
                    // parses as a double under the current culture. For example, 1.5 becomes 1.5
                    // seconds; otherwise the previous value stays.
                    if ((byte)ControlPoint.RelayModeCode == (byte)RelayMode.ImpulseMode &&
                        double.TryParse(SelectedRelayMode.Time, out double impulseTime)) {
                        ControlPoint.RelayImpulseTime = impulseTime;
                    }

                    if (int.TryParse(DelayTime, out int delayTime)) {
                        ControlPoint.RelayDelayTime = delayTime;
                    }

                    ControlPoint.LockMode = IsNormalLock;
                    // A null SelectedLocation clears the location link.
                    ControlPoint.LocationId = SelectedLocation?.Id;

                    // Most packet fields come from ControlPoint, so this page's edits travel
                    // together with the rest of its stored settings. RelayImpulseTime goes from
                    // seconds to milliseconds: 1.5 gives 1500, and a missing value gives 0. A
                    // missing delay defaults to 3, the same default Init shows.
                    var controllerSettings = new ControllerSettings {
                        WorkModeCode = SelectedWorkMode.Code,
                        AccessModeCode = ControlPoint.AccessModeCode,
                        RelayModeCode = SelectedRelayMode.Code,
                        LockMode = !IsNormalLock,
                        DoorSensor = ControlPoint.DoorSensor,
                        Tamper = ControlPoint.Tamper,
                        Buzzer = ControlPoint.Buzzer,
                        EntryReader = ControlPoint.EntryReader,
                        DoorBreakAlarm = ControlPoint.DoorBreakAlarmOutControl,
                        RelayImpulseTime = (int)TimeSpan.FromSeconds(ControlPoint.RelayImpulseTime.GetValueOrDefault())
                            .TotalMilliseconds,
                        RelayDelayTime = ControlPoint.RelayDelayTime.GetValueOrDefault(3),
                        Color = ControlPoint.Color,
                        LedForm = ControlPoint.LedForm,
                        ColorLevel = (int)ControlPoint.ColorLevel,
                        SecurityMode = SettingsService.CardProtection,
                        Antipassback = ControlPoint.AntiPassBackMode != APBMode.None,
                        RevertedByteOrder = ControlPoint.RevertedByteOrder
                    };

                    // Any ControllerException from the ping or the send skips the database save
                    // and ends in the handler below.
                    await ControlPoint.PingController(ControllerTcpService, SettingsService);
                    // Sending runs on a thread-pool thread and is awaited, so the save below waits
                    // for it to finish.
                    await Task.Run(async () => {
                        await ControllerTcpService.SetControllerSettings(
                            ControlPoint.GetPacketFromControlPoint(controllerSettings, SettingsService)
                        );
                    });
                    // Copies ControlPoint's connection state into the page's own after the send.
                    ConnectionState = ControlPoint.ConnectionState;
                    // Temporary direct mode is cleared before the mapping and save; the finally
                    // puts it back if it was on.
                    ControlPoint.ResetTemporaryDirect();
                    // Maps the view model onto its own DbEntity in place, so the Update below
                    // saves the edited values.
                    _mapper.Map(ControlPoint, ControlPoint.DbEntity);
                    //Обновляем сущность
                    await using (var context = ContextFactory.CreateEvvirenDbContext()) {
                        context.ControlPoints.Update(ControlPoint.DbEntity);
                        await context.CommitAsync();
                    }

                    UserDialogs.ShowSuccessToast(AppResource.DataSaved);
                    // Updated and the ControlPointUpdated event, which carries this view model as
                    // sender, let other listeners react to the save.
                    Updated = true;
                    EventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
                }
                catch (ControllerException e) {
                    // On controller failure nothing is saved to the database. The point is marked
                    // Offline on both ControlPoint and the page, the online task is announced as
                    // ended, and the error message is shown.
                    if (ControlPoint != null) {
                        ControlPoint.ConnectionState = ConnectionState = ConnectionState.Offline;
                        EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(ControlPoint);

                        await PageDialogService.DisplayAlertAsync(AppResource.Error,
                            e.Message ?? ErrorResource.ControllerConnectionFailed,
                            AppResource.Ok);
                    }
                }
                catch (NullReferenceException e) {
                    // Once the page is destroyed, a null reference is dropped without logging.
                    if (IsDestroyed) return;
                    LogError(e, nameof(OnSubmit));
                }
            }
            finally {
                // Runs on every exit path, including validation failures and early returns.
                if (isFakeDirect) ControlPoint.EnableTemporaryDirectMode();
                HideLoader();
                LogMethodEnded(nameof(OnSubmit));
            }
        }

        public DelegateCommand ClearKeyCommand =>
            _clearKeyCommand ?? (_clearKeyCommand = new DelegateCommand(OnClearKey, () => !IsBusy));

        /// <summary>
        /// Sends a clear-password packet built from ControlPoint; a ControllerException is shown as
        /// a warning, and the loader is hidden either way.
        /// </summary>
        private async void OnClearKey() {
            try {
                LogMethodStarted(nameof(OnClearKey));
                ShowLoader();
                await Task.Run(async () => {
                    await ControllerTcpService.ClearPassword(ControlPoint.GetPacketFromControlPoint(SettingsService));
                });
            }
            catch (ControllerException e) {
                DisplayError(e.Message);
            }
            finally {
                HideLoader();
                LogMethodEnded(nameof(OnClearKey));
            }
        }

        public DelegateCommand ShowHiddenMenuCommand =>
            _showHiddenMenuCommand ?? (_showHiddenMenuCommand = new DelegateCommand(OnShowHiddenMenu, () => !IsBusy));

        private void OnShowHiddenMenu() {
            // Each call flips the current visibility.
            IsHiddenMenuVisible = !IsHiddenMenuVisible;
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// Returning from a picker page brings one of these values. Applying it and skipping Init
        /// keeps the user's unsaved edits, since Init would reload every property from
        /// ControlPoint. Only a navigation carrying none of them counts as a fresh entry and runs
        /// the base handler and Init.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters) {
            bool wasChanged = false;
            if (parameters.TryGetValue("WorkModeVm", out WorkModeVm workModeVm)) {
                SelectedWorkMode = workModeVm;
                wasChanged = true;
            }

            if (parameters.TryGetValue("RelayVm", out RelayVm relayVm)) {
                SelectedRelayMode = relayVm;
                wasChanged = true;
            }

            if (parameters.TryGetValue("IsNormalLock", out bool lockMode)) {
                IsNormalLock = lockMode;
                wasChanged = true;
            }

            if (parameters.TryGetValue("LocationVm", out LocationVm locationVm)) {
                SelectedLocation = locationVm;
                wasChanged = true;
            }

            if (wasChanged) {
                // Clears shown validation errors after a value is picked.
                ClearErrors();
            }
            else {
                base.OnNavigatedTo(parameters);
                Init();
            }
        }

        /// <summary>
        /// Reloads the page from ControlPoint once the base handling of an ended online task is
        /// done.
        /// </summary>
        protected override void OnControllerOnlineEnded(ControlPointVm controlPoint) {
            base.OnControllerOnlineEnded(controlPoint);
            Init();
        }

        /// <summary>
        /// Does nothing without a ControlPoint. Stored codes become view models through the mapper,
        /// and the relay Time shows GetImpulseOrDelayTime formatted for the current culture. A
        /// missing delay shows 3. Any exception is logged, and properties set before it keep their
        /// new values.
        /// </summary>
        private void Init() {
            try {
                LogMethodStarted(nameof(Init));
                if (ControlPoint == null) return;
                ControlPointName = ControlPoint.Name;
                SelectedWorkMode = _mapper.Map<WorkModeVm>(ControlPoint.WorkModeCode);
                SelectedRelayMode = _mapper.Map<RelayVm>(ControlPoint.RelayModeCode);
                SelectedRelayMode.Time = ControlPoint.GetImpulseOrDelayTime()
                    .ToString(CultureInfo.CurrentCulture);
                DelayTime = ControlPoint.RelayDelayTime.GetValueOrDefault(3).ToString();
                DeviceModel = ControlPoint.Device.GetDescription();
                IsNormalLock = ControlPoint.LockMode;
                // Without a location id, SelectedLocation is left as it was.
                if (!ControlPoint.LocationId.HasValue) return;

                // When no Location is loaded on the point, it is read by id from a short-lived
                // database context; Find returns null for an unknown id.
                if (ControlPoint.Location == null) {
                    using var dbContext = ContextFactory.CreateEvvirenDbContext();
                    SelectedLocation = _mapper.Map<LocationVm>(dbContext.Locations.Find(ControlPoint.LocationId.Value));
                }
                else {
                    SelectedLocation = ControlPoint.Location;
                }
            }
            catch (Exception e) {
                LogError(e, nameof(Init));
            }
            finally {
                LogMethodEnded(nameof(Init));
            }
        }

        private string GetNameForNav() {
            // Titles are passed only on Android; other platforms get an empty UserTitle.
            return Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android ? ControlPointName : string.Empty;
        }

        /// <summary>
        /// The alert is queued on the main thread, so errors raised off the UI thread can still
        /// show a dialog. The base handling runs right after queuing, not after the dialog closes.
        /// </summary>
        public override void DisplayError(string error) {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                PageDialogService.DisplayAlertAsync(AppResource.Waring, error, AppResource.Ok);
            });
            base.DisplayError(error);
        }

        #endregion
    }
}
