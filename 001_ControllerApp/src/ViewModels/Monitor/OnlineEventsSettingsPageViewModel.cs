/*
 * A Prism view model that edits the online-event settings: photo preview on or off, the photo
 * delay as text, two event colours and up to three chosen control points. InitializeAsync loads
 * the control point list and the stored settings object, then copies the settings into bindable
 * properties. OnPicker pushes a selection page for one of three slots, and OnNavigatedTo puts the
 * returned choice into that slot. OnSubmit writes the properties back into the same settings
 * object and hands it to the settings service. OnNavigatedFrom calls OnSubmit, so OnSubmit depends
 * on InitializeAsync having assigned _eventsSettings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Common;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Monitor
{
    public partial class OnlineEventsSettingsPageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IColorPickerService _colorPickerService;
        private readonly IControlPointService _controlPointService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Holds either the stored settings or a new default. OnSubmit changes it in place and then
        /// assigns it back. It is declared null! because it has no value until InitializeAsync
        /// runs.
        /// </summary>
        private OnlineEventsSettings _eventsSettings = null!;
        private bool _photoPreviewEnabled;
        private string _photoDelay = string.Empty;
        /// <summary>
        /// Mapped control point list from InitializeAsync; ControlPoints is set to this same list
        /// instance.
        /// </summary>
        private List<ControlPointVm> _initialItems = null!;
        private List<ControlPointVm>? _controlPoints;
        /// <summary>
        /// The three slot selections. A null slot is saved as a null id by OnSubmit.
        /// </summary>
        private ControlPointVm? _firstCp;
        private ControlPointVm? _secondCp;
        private ControlPointVm? _thirdCp;
        private Color _systemColor;
        private Color _keyUserColor;

        public OnlineEventsSettingsPageViewModel(INavigationService navigationService,
            IColorPickerService colorPickerService, IControlPointService controlPointService,
            IAppSettingsService appSettingsService, IMapper mapper, IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
            _colorPickerService = colorPickerService;
            _controlPointService = controlPointService;
            _appSettingsService = appSettingsService;
            _mapper = mapper;
        }

        public Color SystemColor
        {
            get => _systemColor;
            set => SetProperty(ref _systemColor, value);
        }

        public Color KeyUserColor
        {
            get => _keyUserColor;
            set => SetProperty(ref _keyUserColor, value);
        }

        public bool PhotoPreviewEnabled
        {
            get => _photoPreviewEnabled;
            set => SetProperty(ref _photoPreviewEnabled, value);
        }

        public string PhotoDelay
        {
            get => _photoDelay;
            set => SetProperty(ref _photoDelay, value);
        }

        public List<ControlPointVm>? ControlPoints
        {
            get => _controlPoints;
            set => SetProperty(ref _controlPoints, value);
        }

        public ControlPointVm? FirstCp
        {
            get => _firstCp;
            set => SetProperty(ref _firstCp, value);
        }

        public ControlPointVm? SecondCp
        {
            get => _secondCp;
            set => SetProperty(ref _secondCp, value);
        }

        public ControlPointVm? ThirdCp
        {
            get => _thirdCp;
            set => SetProperty(ref _thirdCp, value);
        }

        private DelegateCommand<OnlineEventSourceIndex?>? _pickerCommand;

        /// <summary>
        /// Cannot execute while IsBusy is true, and ObservesProperty re-raises CanExecuteChanged
        /// whenever IsBusy changes.
        /// </summary>
        public DelegateCommand<OnlineEventSourceIndex?> PickerCommand =>
            _pickerCommand ??= new DelegateCommand<OnlineEventSourceIndex?>(OnPicker, arg => !IsBusy)
                .ObservesProperty(() => IsBusy);

        /// <summary>
        /// The finally resets IsBusy on every path, including the early return for a null slot and
        /// after navigation completes.
        /// </summary>
        private async void OnPicker(OnlineEventSourceIndex? arg)
        {
            try
            {
                IsBusy = true;

                if (!arg.HasValue)
                {
                    return;
                }

                // The slot index travels with the page object, and OnNavigatedTo uses the page's
                // OnlineEventPickerType to route the user's choice back to the right slot.
                var optionsPage = new OnlineEventSettingsSelectionPage(arg.Value, AppResource.ControlPoints);

                if (arg != null)
                {
                    // ReSharper disable once PossibleInvalidOperationException
                    switch (arg.Value)
                    {
                        case OnlineEventSourceIndex.First:
                            // Each slot gets a fresh list built from the same control points,
                            // using their names as text. A null list becomes an empty list but
                            // still gets the entry at index 0, so three control points give four
                            // items.
                            optionsPage.Items = _controlPoints?
                                .Select(d => new PickerItem {Data = d, Text = d.Name}).ToList()
                                                ?? new List<PickerItem>();
                            optionsPage.Items.Insert(0, PickerItem.AllItem(null));
                            // When FirstCp is null the comparison is null == null, so the item at
                            // index 0 is selected if its Data is not a ControlPointVm.
                            optionsPage.SelectedItem = optionsPage.Items.Find(
                                d => (d?.Data as ControlPointVm)?.Id == FirstCp?.Id);
                            break;
                        case OnlineEventSourceIndex.Second:
                            optionsPage.Items = _controlPoints?
                                .Select(d => new PickerItem {Data = d, Text = d.Name}).ToList()
                                                ?? new List<PickerItem>();
                            optionsPage.Items.Insert(0, PickerItem.AllItem(null));
                            optionsPage.SelectedItem = optionsPage.Items.Find(
                                d => (d?.Data as ControlPointVm)?.Id == SecondCp?.Id);
                            break;
                        case OnlineEventSourceIndex.Third:
                            optionsPage.Items = _controlPoints?
                                .Select(d => new PickerItem {Data = d, Text = d.Name}).ToList()
                                                ?? new List<PickerItem>();
                            optionsPage.Items.Insert(0, PickerItem.AllItem(null));
                            optionsPage.SelectedItem = optionsPage.Items.Find(
                                d => (d?.Data as ControlPointVm)?.Id == ThirdCp?.Id);
                            break;
                        default:
                            break;
                    }
                }

                // Navigation happens even in the default case, where the page has no items
                // assigned.
                await _navigationService.NavigateAsync("PickerSelectionPage",
                    ("Options", optionsPage));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private DelegateCommand? _systemColorCommand;
        public DelegateCommand SystemColorCommand => _systemColorCommand ??=
            new DelegateCommand(OnSystemColor, () => !IsBusy);

        /// <summary>
        /// The current colour is passed as the picker's starting value. An exception is caught and
        /// logged, so it does not escape this async void handler.
        /// </summary>
        private async void OnSystemColor()
        {
            try
            {
                LogMethodStarted(nameof(OnSystemColor));

                var result = await _colorPickerService.ShowColorPicker(AppResource.PickColor, AppResource.Cancel,
                    AppResource.Ok, SystemColor, nameof(SystemColor));
                // A Color.Default result is treated as "no choice" and leaves the current colour
                // unchanged.
                if (result != Color.Default)
                {
                    SystemColor = result;
                }
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnSystemColor));
            }
            finally
            {
                LogMethodEnded(nameof(OnSystemColor));
            }
        }

        private DelegateCommand? _keyUserColorCommand;

        public DelegateCommand KeyUserColorCommand => _keyUserColorCommand ??=
            new DelegateCommand(OnKeyUserColor, () => !IsBusy);

        /// <summary>
        /// Mirrors OnSystemColor for the key-user colour, including the Color.Default check and the
        /// logging.
        /// </summary>
        private async void OnKeyUserColor()
        {
            try
            {
                LogMethodStarted(nameof(OnKeyUserColor));

                var result = await _colorPickerService.ShowColorPicker(AppResource.PickColor, AppResource.Cancel,
                    AppResource.Ok, KeyUserColor, nameof(KeyUserColor));
                if (result != Color.Default)
                {
                    KeyUserColor = result;
                }
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnKeyUserColor));
            }
            finally
            {
                LogMethodEnded(nameof(OnKeyUserColor));
            }
        }

        private DelegateCommand? _submitCommand;

        public DelegateCommand SubmitCommand =>
            _submitCommand ??= new DelegateCommand(OnSubmit, () => !IsBusy);

        /// <summary>
        /// Runs synchronously from both SubmitCommand and OnNavigatedFrom, and any exception is
        /// only logged. For the delay, "1.5" stores 1.5, while "1,5" is rejected by
        /// NumberStyles.Float under the invariant culture and stores null.
        /// </summary>
        private void OnSubmit()
        {
            try
            {
                LogMethodStarted(nameof(OnSubmit));

                _eventsSettings.PhotoPreviewEnabled = PhotoPreviewEnabled;
                _eventsSettings.SystemEventsColor = SystemColor;
                _eventsSettings.KeyUserEventsColor = KeyUserColor;
                // Text that does not parse as a number is stored as null rather than raising an
                // error. The picker's items are invariant, as the delay is shown.
                _eventsSettings.PhotoDelay = double.TryParse(PhotoDelay, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                    ? double.Parse(PhotoDelay, CultureInfo.InvariantCulture)
                    : (double?) null;
                // Only the ids are stored, so a slot is matched again by id on the next
                // InitializeAsync.
                _eventsSettings.FirstControlPointId = FirstCp?.Id;
                _eventsSettings.SecondControlPointId = SecondCp?.Id;
                _eventsSettings.ThirdControlPointId = ThirdCp?.Id;

                // Assigning through the setter passes the updated object to the settings service.
                _appSettingsService.OnlineEventsSettings = _eventsSettings;
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnSubmit));
            }
            finally
            {
                LogMethodEnded(nameof(OnSubmit));
            }
        }

        /// <summary>
        /// If the service returns null, no properties are loaded and they keep their initial
        /// values, for example an empty PhotoDelay. _eventsSettings is still assigned before that
        /// check. IsBusy is cleared in finally even if loading throws.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(InitializeAsync));

                IsBusy = true;
                var controlPoints = await _controlPointService.GetFullList(true, false);

                // A missing stored object is replaced by a new default one, so OnSubmit always has
                // an object to fill.
                _eventsSettings = _appSettingsService.OnlineEventsSettings ?? new OnlineEventsSettings();

                if (controlPoints != null)
                {
                    _initialItems = _mapper.Map<List<ControlPointVm>>(controlPoints);
                    ControlPoints = _initialItems;

                    PhotoPreviewEnabled = _eventsSettings.PhotoPreviewEnabled;
                    SystemColor = _eventsSettings.SystemEventsColor;
                    KeyUserColor = _eventsSettings.KeyUserEventsColor;
                    // A missing delay is shown as "1". Invariant formatting matches the invariant
                    // parse in OnSubmit, so 0.5 round-trips as "0.5".
                    PhotoDelay = _eventsSettings.PhotoDelay.GetValueOrDefault(1d).ToString(CultureInfo.InvariantCulture);
                    // If a stored id is not in the list, Find returns null and the slot appears
                    // unset. The next OnSubmit then writes null for it.
                    if (_eventsSettings.FirstControlPointId != null)
                    {
                        // ReSharper disable once PossibleInvalidOperationException
                        FirstCp = ControlPoints!.Find(x => x.Id == _eventsSettings.FirstControlPointId!.Value);
                    }

                    if (_eventsSettings.SecondControlPointId != null)
                    {
                        SecondCp = ControlPoints!.Find(x => x.Id == _eventsSettings.SecondControlPointId!.Value);
                    }

                    if (_eventsSettings.ThirdControlPointId != null)
                    {
                        // ReSharper disable once PossibleInvalidOperationException
                        ThirdCp = ControlPoints!.Find(x => x.Id == _eventsSettings.ThirdControlPointId!.Value);
                    }
                }
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(InitializeAsync));
            }
        }

        /// <summary>
        /// Prism calls this each time the page is left, including the push to PickerSelectionPage
        /// in OnPicker, so the settings are saved before every navigation away.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            OnSubmit();

            // The check keeps the "updated" key from being added twice when the same parameters
            // object already has it.
            if (!parameters.ContainsKey("updated"))
            {
                parameters.Add("updated", true);
            }

            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// A picker result arrives under "PickerPageSelected", and without one the method returns
        /// at once. A selection whose Data is not a ControlPointVm, or no selection at all, sets
        /// the slot to null. An unknown slot index throws ArgumentOutOfRangeException.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (!parameters.TryGetValue("PickerPageSelected", out OnlineEventSettingsSelectionPage pickerPage))
            {
                return;
            }

            switch (pickerPage.OnlineEventPickerType)
            {
                case OnlineEventSourceIndex.First:
                    FirstCp = pickerPage.SelectedItem?.Data as ControlPointVm;
                    break;
                case OnlineEventSourceIndex.Second:
                    SecondCp = pickerPage.SelectedItem?.Data as ControlPointVm;
                    break;
                case OnlineEventSourceIndex.Third:
                    ThirdCp = pickerPage.SelectedItem?.Data as ControlPointVm;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
