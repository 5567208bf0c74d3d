/*
 * View model for the extended settings page of a control point. Init copies the point's LED,
 * sensor, reader and antipassback settings into bindable properties, and the user edits them
 * through pickers and a color dialog. On submit it pushes them to the controller over TCP, then
 * saves them to the database. Changes to color, LED form or level are also sent live after a
 * one-second debounce in OnIndicationChanged, guarded by _hasInitialized and
 * _changingLedInProgress. Both save paths clear temporary direct mode while the entity is mapped
 * and saved, restore it afterwards, and publish ControlPointUpdated.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Common;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using XamBasePacket.Extensions;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace ControllerApp.ViewModels.ControlPoint
{
    public partial class CpExtendedPageViewModel : CpViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly IColorPickerService _colorPickerService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Debounce token for OnIndicationChanged. Each new LED change cancels and disposes the
        /// previous token, so only the last change within one second reaches the controller.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Set by Init once the LED and access-mode values are loaded. Until then
        /// OnIndicationChanged returns without pushing, so loading values does not write to the
        /// controller.
        /// </summary>
        private bool _hasInitialized;
        private LedForm _ledForm;
        private bool _doorSensor;
        private bool _buzzer;
        private bool _tamper;
        private bool _doorBreakAlarmOutControl;
        private bool _entryReader;
        /// <summary>
        /// Brightness used until Init loads the control point's level. It is cast to int when sent,
        /// so 80.7 becomes 80.
        /// </summary>
        private double _colorLevel = 80d;
        private AccessMode _accessModeCode;
        private APBMode _apbMode;
        private int _apbForgivenTime;
        private bool _revertedByteOrder;
        private Color _currentColor;

        private DelegateCommand _colorPickerCommand;
        private DelegateCommand _externalReaderCommand;
        private DelegateCommand _ledSchemeCommand;
        private DelegateCommand _apbModeCommand;

        /// <summary>
        /// True while a debounced LED push runs. OnIndicationChanged calls arriving meanwhile
        /// return at once and are not queued, so those edits are not sent live.
        /// </summary>
        private bool _changingLedInProgress = false;

        public CpExtendedPageViewModel(
            INavigationService navigationService,
            IMapper mapper,
            IPageDialogService pageDialogService,
            IColorPickerService colorPickerService,
            IEventAggregator eventAggregator,
            IControllerTcpService controllerTcpService,
            IAppSettingsService appSettingsService,
            IEvvirenDbContextFactory dataContext,
            Acr.UserDialogs.IUserDialogs userDialogs) : base(
            settingsService: appSettingsService,
            controllerTcpService: controllerTcpService,
            eventAggregator: eventAggregator,
            pageDialogService: pageDialogService,
            contextFactory: dataContext,
            userDialogs: userDialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _colorPickerService = colorPickerService;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Color, LedForm and ColorLevel setters run OnIndicationChanged, so each change may be
        /// sent to the controller after the debounce.
        /// </summary>
        public Color CurrentColor
        {
            get => _currentColor;
            set => SetProperty(ref _currentColor, value, OnIndicationChanged);
        }

        public LedForm LedForm
        {
            get => _ledForm;
            set => SetProperty(ref _ledForm, value, OnIndicationChanged);
        }

        public bool DoorSensor
        {
            get => _doorSensor;
            set => SetProperty(ref _doorSensor, value);
        }

        public bool Buzzer
        {
            get => _buzzer;
            set => SetProperty(ref _buzzer, value);
        }

        public bool Tamper
        {
            get => _tamper;
            set => SetProperty(ref _tamper, value);
        }

        public bool DoorBreakAlarmOutControl
        {
            get => _doorBreakAlarmOutControl;
            set => SetProperty(ref _doorBreakAlarmOutControl, value);
        }

        public bool EntryReader
        {
            get => _entryReader;
            set => SetProperty(ref _entryReader, value);
        }

        public double ColorLevel
        {
            get => _colorLevel;
            set => SetProperty(ref _colorLevel, value, OnIndicationChanged);
        }

        public AccessMode AccessModeCode
        {
            get => _accessModeCode;
            // OnAccessModeChanged runs after the value changes and may reset RevertedByteOrder and
            // ApbMode when the new mode does not support them.
            set => SetProperty(ref _accessModeCode, value, OnAccessModeChanged);
        }

        public APBMode ApbMode
        {
            get => _apbMode;
            // The forgiven time field depends on the mode, so its visibility is re-raised on each
            // change.
            set => SetProperty(ref _apbMode, value, () => { RaisePropertyChanged(nameof(IsForgivenTimeVisible)); });
        }

        public bool IsForgivenTimeVisible
        {
            get
            {
                // Visible only for Timed mode on a point where IsApbModeAvailable is true. Timed
                // on an unsupported point gives false, and so does a null ControlPoint.
                if (ApbMode == APBMode.Timed)
                {
                    return ControlPoint?.IsApbModeAvailable() ?? false;
                }

                return false;
            }
        }

        public int ApbForgivenTime
        {
            get => _apbForgivenTime;
            set => SetProperty(ref _apbForgivenTime, value);
        }

        /// <summary>
        /// Antipassback applies only to LRM2CRS devices that are not in RS485 mode. When this turns
        /// false, OnAccessModeChanged forces ApbMode to None.
        /// </summary>
        public bool IsAntipassbackEnabled =>
            ControlPoint?.Device == DeviceType.LRM2CRS && AccessModeCode != AccessMode.RS485;

        public bool RevertedByteOrder
        {
            get => _revertedByteOrder;
            set => SetProperty(ref _revertedByteOrder, value);
        }

        /// <summary>
        /// Byte-order reversal is offered only for the two Wiegand modes. For any other mode,
        /// OnAccessModeChanged clears RevertedByteOrder.
        /// </summary>
        public bool RevertedByteOrderEnabled => AccessModeCode == AccessMode.Wiegand26 ||
                                                AccessModeCode == AccessMode.Wiegand34;

        /// <summary>
        /// Created lazily on first access and disabled while IsBusy is true. ObservesProperty
        /// re-evaluates CanExecute whenever IsBusy changes.
        /// </summary>
        public DelegateCommand ColorPickerCommand => _colorPickerCommand ?? (_colorPickerCommand =
                                                         new DelegateCommand(OnColorPicker, () => !IsBusy)
                                                             .ObservesProperty(() => IsBusy));

        private async void OnColorPicker()
        {
            try
            {
                LogMethodStarted();
                var color = await
                    _colorPickerService.ShowColorPicker(AppResource.PickColor, AppResource.Cancel, AppResource.Ok,
                        CurrentColor, "MyColorPickerDialog");

                // Color.Default is taken as no selection, so the current color stays.
                if (color != Color.Default)
                {
                    CurrentColor = color;
                }
            }
            catch (OperationCanceledException)
            {
                // Ignore picker closed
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
        /// Order matters: push to the controller, copy the connection state the ping set, then save
        /// to the database. A ControllerException from the push skips the save and the success
        /// toast.
        /// </summary>
        protected override async void OnSubmit()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                // Runs on a thread-pool thread so the TCP exchange does not block the UI thread.
                await Task.Run(PushToController);

                // PushToController pings first, which updates ControlPoint.ConnectionState.
                ConnectionState = ControlPoint.ConnectionState;

                await Task.Run(SaveToDatabase);

                UserDialogs.ShowSuccessToast(AppResource.DataSaved);
                Updated = true;
                _eventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
            }
            catch (ControllerSubModule.Device.ControllerException ex)
            {
                if (ControlPoint != null)
                {
                    // Marks both the page and the point Offline and announces the end of the
                    // online task. The alert shows the exception text or a generic connection
                    // error.
                    ConnectionState = ControlPoint.ConnectionState = ConnectionState.Offline;
                    EventAggregator.GetEvent<ControllerOnlineTaskEnded>().Publish(ControlPoint);
                    await PageDialogService.DisplayAlertAsync(AppResource.Error,
                        ex.Message ?? ControllerSubModule.Resources.ErrorResource.ControllerConnectionFailed,
                        AppResource.Ok);
                }
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        public DelegateCommand ExternalReaderCommand => _externalReaderCommand ?? (_externalReaderCommand =
                                                            new DelegateCommand(OnExternalReaderCommand, () => !IsBusy)
                                                                .ObservesProperty(() => IsBusy));

        private async void OnExternalReaderCommand()
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // Offers every AccessMode value. ItemPicked sets AccessModeCode through the
                // property, so OnAccessModeChanged runs for the picked mode.
                var modes = Enum.GetValues(typeof(AccessMode)).Cast<AccessMode>().ToList();
                var options = new ExternalReaderPickerSelectionOptions(AccessModeCode, AppResource.ExternalReader)
                {
                    Items = modes.Select(d => new PickerItem
                    {
                        Data = d,
                        Text = d.GetAccessModeText()
                    }).ToList(),
                    ItemPicked = item => AccessModeCode = (AccessMode) item.Data
                };
                // Preselects the current mode. Find returns null when no item matches.
                options.SelectedItem = options.Items.Find(d => (AccessMode) d.Data == AccessModeCode);
                await _navigationService.NavigateAsync("PickerSelectionPage", ("Options", options));
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public DelegateCommand LedSchemeCommand => _ledSchemeCommand ?? (_ledSchemeCommand =
                                                       new DelegateCommand(OnLedScheme, () => !IsBusy)
                                                           .ObservesProperty(() => IsBusy));

        private async void OnLedScheme()
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // Default is excluded because Init shows Default as Scheme1. Items are sorted by
                // enum name, not by numeric value.
                var ledForms = Enum.GetValues(typeof(LedForm)).Cast<LedForm>().Where(d => d != LedForm.Default).ToList();
                var options = new SchemePickerSelectionOptions(LedForm, AppResource.LedScheme)
                {
                    Items = ledForms.OrderBy(d => d.ToString()).Select(d => new PickerItem
                    {
                        Data = d,
                        Text = d.GetLedSchemeName()
                    }).ToList(),
                    ItemPicked = item => LedForm = (LedForm) item.Data
                };
                options.SelectedItem = options.Items.Find(d => (LedForm) d.Data == LedForm);
                await _navigationService.NavigateAsync("PickerSelectionPage", ("Options", options));
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Also enabled only when IsAntipassbackEnabled is true. That value is computed, so
        /// CanExecute refreshes only when Init, OnControlPointChanged or OnAccessModeChanged raise
        /// PropertyChanged for it.
        /// </summary>
        public DelegateCommand ApbModeCommand => _apbModeCommand ?? (_apbModeCommand =
                                                     new DelegateCommand(OnApbMode,
                                                             () => !IsBusy && IsAntipassbackEnabled)
                                                         .ObservesProperty(() => IsBusy)
                                                         .ObservesProperty(() => IsAntipassbackEnabled));

        private async void OnApbMode()
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                var modes = Enum.GetValues(typeof(APBMode)).Cast<APBMode>().ToList();
                // ControlPoint is dereferenced directly here; a null one throws and the catch logs
                // it. Timed is removed on points without APB mode support, matching
                // IsForgivenTimeVisible.
                if (!ControlPoint.IsApbModeAvailable())
                {
                    modes = modes.Where(d => d != APBMode.Timed).ToList();
                }

                var options = new ApbModePickerSelectionOptions(ApbMode, AppResource.Antipassback)
                {
                    Items = modes.Select(d => new PickerItem
                    {
                        Data = d,
                        Text = d.GetApbModeName()
                    }).ToList(),
                    ItemPicked = item => ApbMode = (APBMode) item.Data
                };
                options.SelectedItem = options.Items.Find(d => (APBMode) d.Data == ApbMode);
                await _navigationService.NavigateAsync("PickerSelectionPage", ("Options", options));
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Reloads every field from the control point after the base handles the online check,
        /// replacing any unsaved edits on the page.
        /// </summary>
        protected override void OnControllerOnlineEnded(ControlPointVm controlPoint)
        {
            base.OnControllerOnlineEnded(controlPoint);
            Init();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Init runs after the base initialization. If ControlPoint is still null, Init returns
            // without loading anything.
            await base.InitializeAsync(parameters);
            Init();
        }

        /// <summary>
        /// Debounced live LED push. Example: ColorLevel moves 80 to 81 to 82 within a second. Each
        /// call cancels the previous token, so the earlier delays end in TaskCanceledException and
        /// are ignored. One second after the last change, only 82 is sent and saved.
        /// </summary>
        private async void OnIndicationChanged()
        {
            LogMethodStarted();

            if (_changingLedInProgress)
            {
                LogMethodEnded();
                return;
            }

            // When all three LED values already match the stored control point, nothing is sent.
            if (CurrentColor == ControlPoint.Color && LedForm == ControlPoint.LedForm &&
                ColorLevel == ControlPoint.ColorLevel)
            {
                return;
            }

            try
            {
                // Cancelling ends the pending delay of the previous call. If that call later hits
                // the disposed token, the ObjectDisposedException handler clears the field.
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }

                // Checked before waiting and again after the delay, because initialization,
                // connection state or ControlPoint can change during the second.
                if (!_hasInitialized ||
                    ConnectionState == ConnectionState.Offline ||
                    ControlPoint == null)
                {
                    return;
                }

                _cancellationTokenSource = new CancellationTokenSource();
                await Task.Delay(TimeSpan.FromSeconds(1), _cancellationTokenSource.Token);

                // The in-progress flag is set only after the delay. Changes during the wait
                // restart the debounce, while changes during the push are dropped.
                IsBusy = true;
                _changingLedInProgress = true;

                if (!_hasInitialized ||
                    ConnectionState == ConnectionState.Offline ||
                    ControlPoint == null)
                {
                    return;
                }

                // Captures the point so the push, the copy-back and the save all use the same
                // object even if ControlPoint is replaced meanwhile.
                var controller = ControlPoint;

                // Reads CurrentColor, ColorLevel and LedForm when it runs, not when declared. The
                // level is truncated to int.
                async Task PushColors()
                {
                    await ControllerTcpService.SetLedColors(
                        controller.GetPacketFromControlPoint((CurrentColor, (int) ColorLevel, LedForm),
                            SettingsService));
                }

                await Task.Run(PushColors);

                // Only the LED values are copied back to the control point; the other edits wait
                // for submit.
                controller.ColorLevel = ColorLevel;
                controller.LedForm = _ledForm;
                controller.HexColor = CurrentColor.GetHexString();

                // Direct mode is cleared while the entity is mapped and saved, and the inner
                // finally restores it even if the save throws.
                var temporaryDirectMode = controller.IsTemporaryDirect;
                controller.ResetTemporaryDirect();
                try
                {
                    _mapper.Map(controller, controller.DbEntity);
                    await using var dataContext = ContextFactory.CreateEvvirenDbContext();
                    dataContext.ControlPoints.Update(controller.DbEntity);
                    await dataContext.CommitAsync();
                }
                finally
                {
                    if (temporaryDirectMode)
                    {
                        controller.EnableTemporaryDirectMode();
                    }
                }

                _eventAggregator.GetEvent<ControlPointUpdated>().Publish((ControlPoint, this));
            }
            catch (ObjectDisposedException)
            {
                // The disposed token was already released by a newer call, so only the reference
                // is dropped.
                _cancellationTokenSource = null;
            }
            catch (ControllerSubModule.Device.ControllerException)
            {
                // Ignore controller connection error
            }
            catch (TaskCanceledException)
            {
                // Ignore task cancelled
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                _changingLedInProgress = false;
                IsBusy = false;
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Color, LED form and level are written to backing fields with PropertyChanged raised by
        /// hand, bypassing OnIndicationChanged. AccessModeCode goes through its setter, so
        /// OnAccessModeChanged may clear ApbMode and RevertedByteOrder; the lines that follow
        /// reload both from the point.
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

                // An empty or null hex string gives default(Color) instead of parsing.
                _currentColor = string.IsNullOrEmpty(ControlPoint?.HexColor)
                    ? default
                    : Color.FromHex(ControlPoint.HexColor);
                RaisePropertyChanged(nameof(CurrentColor));

                // A stored Default form is shown as Scheme1, so a later submit or LED push saves
                // Scheme1.
                _ledForm = ControlPoint.LedForm == LedForm.Default ? LedForm.Scheme1 : ControlPoint.LedForm;
                RaisePropertyChanged(nameof(LedForm));

                DoorSensor = ControlPoint.DoorSensor;
                Buzzer = ControlPoint.Buzzer;
                Tamper = ControlPoint.Tamper;
                DoorBreakAlarmOutControl = ControlPoint.DoorBreakAlarmOutControl;
                EntryReader = ControlPoint.EntryReader;
                _colorLevel = ControlPoint.ColorLevel;
                AccessModeCode = ControlPoint.AccessModeCode;
                RaisePropertyChanged(nameof(ColorLevel));
                _hasInitialized = true;
                
                ApbMode = ControlPoint.AntiPassBackMode;
                // Whole minutes only: a stored 90 seconds becomes 1, and saving writes back 60
                // seconds.
                ApbForgivenTime = (int) ControlPoint.AntiPassBackTime.TotalMinutes;
                RevertedByteOrder = ControlPoint.RevertedByteOrder;
                
                RaisePropertyChanged(nameof(IsForgivenTimeVisible));
                RaisePropertyChanged(nameof(IsAntipassbackEnabled));
                RaisePropertyChanged(nameof(RevertedByteOrderEnabled));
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
        /// Copies every editable value into ControlPoint, maps it onto its DbEntity and updates it
        /// in a new context. Errors are logged, not rethrown, and direct mode is restored in
        /// finally.
        /// </summary>
        private async Task SaveToDatabase()
        {
            var temporaryDirectMode = false;
            try
            {
                LogMethodStarted();

                if (ControlPoint == null)
                {
                    return;
                }

                temporaryDirectMode = ControlPoint.IsTemporaryDirect;
                ControlPoint.ResetTemporaryDirect();

                ControlPoint.HexColor = CurrentColor.GetHexString();
                ControlPoint.LedForm = LedForm;
                ControlPoint.DoorSensor = DoorSensor;
                ControlPoint.Tamper = Tamper;
                ControlPoint.Buzzer = Buzzer;
                ControlPoint.EntryReader = EntryReader;
                ControlPoint.DoorBreakAlarmOutControl = DoorBreakAlarmOutControl;
                ControlPoint.LedForm = LedForm;
                ControlPoint.ColorLevel = ColorLevel;
                ControlPoint.AccessModeCode = AccessModeCode;
                ControlPoint.AntiPassBackMode = ApbMode;
                // Inverse of the minutes conversion in Init: 5 becomes a five-minute TimeSpan.
                ControlPoint.AntiPassBackTime = TimeSpan.FromMinutes(ApbForgivenTime);
                ControlPoint.RevertedByteOrder = RevertedByteOrder;

                _mapper.Map(ControlPoint, ControlPoint.DbEntity);

                await using var dataContext = ContextFactory.CreateEvvirenDbContext();
                dataContext.ControlPoints.Update(ControlPoint.DbEntity);
                await dataContext.CommitAsync();
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                if (temporaryDirectMode)
                {
                    ControlPoint?.EnableTemporaryDirectMode();
                }

                LogMethodEnded();
            }
        }

        /// <summary>
        /// Both flags depend on the current point (IsAntipassbackEnabled reads its Device), so they
        /// are re-raised when the point changes.
        /// </summary>
        protected override void OnControlPointChanged()
        {
            base.OnControlPointChanged();
            RaisePropertyChanged(nameof(IsAntipassbackEnabled));
            RaisePropertyChanged(nameof(RevertedByteOrderEnabled));
        }

        private void OnAccessModeChanged()
        {
            RaisePropertyChanged(nameof(IsAntipassbackEnabled));
            RaisePropertyChanged(nameof(RevertedByteOrderEnabled));
            
            // Example: switching from Wiegand26 to another mode clears RevertedByteOrder, and
            // switching to RS485 sets ApbMode to None.
            if (!RevertedByteOrderEnabled)
            {
                RevertedByteOrder = false;
            }

            if (!IsAntipassbackEnabled)
            {
                ApbMode = APBMode.None;
            }
        }

        /// <summary>
        /// Builds one settings packet from the page's edits plus values kept only on the point
        /// (work mode, relay mode and times). It then pings, throws if offline, sends the settings,
        /// and sends the APB options when supported.
        /// </summary>
        private async Task PushToController()
        {
            // LockMode is sent as the negation of ControlPoint.LockMode. RelayImpulseTime goes
            // from seconds to milliseconds, so 3 becomes 3000 and null becomes 0. Antipassback is
            // true for any mode other than None.
            var data = new ControllerSettings
            {
                WorkModeCode = ControlPoint.WorkModeCode,
                AccessModeCode = AccessModeCode,
                RelayModeCode = ControlPoint.RelayModeCode,
                LockMode = !ControlPoint.LockMode,
                DoorSensor = DoorSensor,
                Tamper = Tamper,
                Buzzer = Buzzer,
                EntryReader = EntryReader,
                DoorBreakAlarm = DoorBreakAlarmOutControl,
                Color = CurrentColor,
                LedForm = LedForm,
                ColorLevel = (int) ColorLevel,
                RelayImpulseTime = (int) TimeSpan.FromSeconds(ControlPoint.RelayImpulseTime ?? default)
                    .TotalMilliseconds,
                RelayDelayTime = ControlPoint.RelayDelayTime ?? default,
                SecurityMode = SettingsService.CardProtection,
                Antipassback = ApbMode != APBMode.None,
                RevertedByteOrder = RevertedByteOrder
            };

            // ping controller
            await ControlPoint.PingController(ControllerTcpService, SettingsService);

            if (ControlPoint.ConnectionState == ConnectionState.Offline)
            {
                // Throws the error the ping recorded, or a new ControllerException. OnSubmit's
                // handler marks the point Offline.
                throw ControlPoint.Error ?? new ControllerSubModule.Device.ControllerException(
                    ControllerSubModule.Resources.ErrorResource.ControllerConnectionFailed);
            }

            await ControllerTcpService.SetControllerSettings(ControlPoint.GetPacketFromControlPoint(data,
                SettingsService));

            // The APB packet carries the mode and the forgiven minutes as a TimeSpan. It is sent
            // only when the point supports APB mode.
            if (ControlPoint.IsApbModeAvailable())
            {
                await ControllerTcpService.SetAPB(ControlPoint.GetPacketFromControlPoint(
                    new AntipassbackOptions(ApbMode, TimeSpan.FromMinutes(ApbForgivenTime)),
                    SettingsService));
            }
        }
    }
}
