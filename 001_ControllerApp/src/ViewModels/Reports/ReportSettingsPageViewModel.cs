/*
 * Edits one report's settings and saves them: a name, a date range, an event type, optional
 * department, location, control point and key user filters, and optional start and end times of
 * day. InitializeAsync first takes a ReportSettingsVm from the navigation parameters or creates
 * one, loads the lookup lists from a new database context, and preselects the entries whose ids
 * are stored in the settings. PickerCommand sends a list of choices to PickerSelectionPage, and
 * OnNavigatedTo reads the choice back and sets the matching property. Submit and Run both go
 * through UpdateReport, which validates, copies the fields, saves and publishes
 * ReportSettingsUpdated; Run then runs the report and opens the result page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Common;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace ControllerApp.ViewModels.Reports
{
    public class ReportSettingsPageViewModel:EvvirenViewModelBase
    {
        /// <summary>
        /// The settings being edited, set only in InitializeAsync; UpdateReport writes every field
        /// into it and its DbEntity, so InitializeAsync must have run before Submit or Run.
        /// </summary>
        private ReportSettingsVm _reportSettings;
        private readonly INavigationService _navigationService;
        private readonly IControlPointService _controlPointService;
        private readonly IMapper _mapper;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IControllerSyncService _controllerSyncService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IUserDialogs _userDialogs;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Full unfiltered lists loaded once in InitializeAsync; the Department and Location
        /// filters always start from these, so clearing a filter brings back every entry.
        /// </summary>
        private List<KeyUserVm> _initialKeyUsers;
        private List<ControlPointVm> _initialControlPoints;

        #region Properties
        private string _reportName;
        /// <summary>
        /// An empty name fails this rule; UpdateReport checks IsModelValid before saving and throws
        /// ValidationException when it fails.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = nameof(ValidationResource.NameReq))]
        public string ReportName
        {
            get => _reportName;
            set => SetProperty(ref _reportName, value);
        }

        /// <summary>
        /// Only a starting value; InitializeAsync replaces both dates with the stored ones or with
        /// the current time.
        /// </summary>
        private DateTime _startDate = DateTime.Now;
        public DateTime StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        private DateTime _endDate = DateTime.Now;
        public DateTime EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        private EventTypeVm _eventType;
        public EventTypeVm EventType
        {
            get => _eventType;
            set => SetProperty(ref _eventType, value);
        }

        private List<EventTypeVm> _eventTypes;
        public List<EventTypeVm> EventTypes
        {
            get => _eventTypes;
            set => SetProperty(ref _eventTypes, value);
        }

        private List<DepartmentVm> _departments;
        public List<DepartmentVm> Departments
        {
            get => _departments;
            set => SetProperty(ref _departments, value);
        }

        private DepartmentVm _department;
        public DepartmentVm Department
        {
            get => _department;
            // Prism's SetProperty calls OnDepartmentChanged only when the value actually changes,
            // which keeps KeyUsers in step with the chosen department.
            set => SetProperty(ref _department, value, OnDepartmentChanged);
        }

        private void OnDepartmentChanged()
        {
            // With a department of Id 3, KeyUsers keeps only users whose DepartmentId is 3; a null
            // department restores the full list. The selected KeyUser itself is left as it is.
            KeyUsers = Department == null ? _initialKeyUsers : _initialKeyUsers.Where(x => x.DepartmentId == Department.Id).ToList();
        }

        private List<Location> _locations;
        public List<Location> Locations
        {
            get => _locations;
            set => SetProperty(ref _locations, value);
        }

        private Location _location;
        public Location Location
        {
            get => _location;
            set => SetProperty(ref _location, value, OnLocationChanged);
        }

        private void OnLocationChanged()
        {
            // Same filtering as for departments: a location of Id 5 keeps only control points with
            // LocationId 5, and null gives back every control point.
            ControlPoints = Location == null ? _initialControlPoints : _initialControlPoints.Where(x => x.LocationId == Location.Id).ToList();
        }

        private List<KeyUserVm> _keyUsers;
        public List<KeyUserVm> KeyUsers
        {
            get => _keyUsers;
            set => SetProperty(ref _keyUsers, value);
        }

        private KeyUserVm _keyUser;
        public KeyUserVm KeyUser
        {
            get => _keyUser;
            set => SetProperty(ref _keyUser, value);
        }

        private List<ControlPointVm> _controlPoints;
        public List<ControlPointVm> ControlPoints
        {
            get => _controlPoints;
            set => SetProperty(ref _controlPoints, value);
        }

        private ControlPointVm _controlPoint;
        public ControlPointVm ControlPoint
        {
            get => _controlPoint;
            set => SetProperty(ref _controlPoint, value);
        }

        

        /// <summary>
        /// When false, UpdateReport saves a null start time whatever StartFrameTime holds.
        /// </summary>
        private bool _useStartFrame;
        public bool UseStartFrame
        {
            get => _useStartFrame;
            set => SetProperty(ref _useStartFrame, value);
        }

        private bool _useEndFrame;
        public bool UseEndFrame
        {
            get => _useEndFrame;
            set => SetProperty(ref _useEndFrame, value);
        }

        /// <summary>
        /// Time of day for the start frame, saved only while UseStartFrame is true.
        /// </summary>
        private TimeSpan _startFrameTime;
        public TimeSpan StartFrameTime
        {
            get => _startFrameTime;
            set => SetProperty(ref _startFrameTime, value);
        }
        
        private TimeSpan _endFrameTime;
        public TimeSpan EndFrameTime
        {
            get => _endFrameTime;
            set => SetProperty(ref _endFrameTime, value);
        }
        #endregion

        #region Commands
        private DelegateCommand<ReportPickerType?> _pickerCommand;
        /// <summary>
        /// ObservesProperty re-checks CanExecute whenever IsBusy changes, so the picker can't be
        /// opened twice while a navigation is in progress.
        /// </summary>
        public DelegateCommand<ReportPickerType?> PickerCommand =>
            _pickerCommand ?? (_pickerCommand = new DelegateCommand<ReportPickerType?>(OnPicker, (arg) => !IsBusy).ObservesProperty(() => IsBusy));

        private async void OnPicker(ReportPickerType? arg)
        {
            try
            {
                // Set before the null check so the finally block still clears it on the early
                // return.
                IsBusy = true;
                if (arg == null)
                {
                    return;
                }

                // The options carry the picker type so that OnNavigatedTo knows which property the
                // returned choice belongs to.
                var data = new ReportPickerSelectionOptions(arg.Value);

                switch (arg)
                {
                    case ReportPickerType.Event:
                        // Event types get no separate "all" entry here; All is itself one of the
                        // event type values.
                        data.Items = EventTypes.Select(d => new PickerItem
                        {
                            Data = d,
                            IsSelected = d.IsSelected,
                            Text = d.Name
                        }).ToList();

                        // Preselects the item whose code matches the current event type;
                        // SelectedItem is null when none matches.
                        data.SelectedItem = data.Items.Find(d => ((EventTypeVm)d.Data).Code == EventType?.Code);
                        break;
                    case ReportPickerType.Department:
                        data.Items = Departments.Select(d => new PickerItem
                        {
                            Data = d,
                            Text = d.Name
                        }).ToList();
                        // The "all" choice is placed first. When Department is null, Find matches
                        // the first item whose Data is not a DepartmentVm, which is this inserted
                        // item if its Data isn't one.
                        data.Items.Insert(0, PickerItem.AllItem(ReportPickerType.Department));
                        data.SelectedItem = data.Items.Find(d => (d.Data as DepartmentVm)?.Id == Department?.Id);
                        break;
                    case ReportPickerType.Location:
                        data.Items = Locations.Select(d => new PickerItem
                        {
                            Data = d,
                            Text = d.Name
                        }).ToList();
                        data.Items.Insert(0, PickerItem.AllItem(ReportPickerType.Location));
                        data.SelectedItem = data.Items.Find(d => (d.Data as Location)?.Id == Location?.Id);
                        break;
                    case ReportPickerType.ControlPoint:
                        data.Items = ControlPoints.Select(d => new PickerItem
                        {
                            Data = d,
                            Text = d.Name
                        }).ToList();
                        data.Items.Insert(0, PickerItem.AllItem(ReportPickerType.ControlPoint));
                        data.SelectedItem = data.Items.Find(d => (d.Data as ControlPointVm)?.Id == ControlPoint?.Id);
                        break;
                    case ReportPickerType.KeyUser:
                        data.Items = KeyUsers.Select(d => new PickerItem
                        {
                            Data = d,
                            Text = d.Fullname
                        }).ToList();
                        data.Items.Insert(0, PickerItem.AllItem(ReportPickerType.KeyUser));
                        data.SelectedItem = data.Items.Find(d => (d.Data as KeyUserVm)?.Id == KeyUser?.Id);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(arg), arg, null);
                }

                // The picker page gets the options under "Options"; the user's choice comes back
                // to OnNavigatedTo under "PickerPageSelected".
                await _navigationService.NavigateAsync("PickerSelectionPage", new NavigationParameters
                {
                    {"Options", data}
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private DelegateCommand _submitCommand;
        public DelegateCommand SubmitCommand =>
            _submitCommand ?? (_submitCommand = new DelegateCommand(OnSubmit, () => !IsBusy));

        /// <summary>
        /// Saves the settings and goes back; on any failure the page stays open.
        /// </summary>
        private async void OnSubmit()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                await UpdateReport();
                //navigate back
                
                await _navigationService.GoBackAsync();
            }
            catch (ValidationException)
            {
                // The ValidationException from UpdateReport shows the first validation error and
                // puts ErrorText in a toast.
                DisplayFirstValidationError();
                _userDialogs.ShowErrorToast(ErrorText);
            }
            catch (Exception e)
            {
                // Other errors are only logged, with no message to the user.
                LogError(e);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _runCommand;
        public DelegateCommand RunCommand => _runCommand ?? (_runCommand = new DelegateCommand(OnRun, () => !IsBusy));

        private async void OnRun()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                await UpdateReport();

                // Runs after the save, so the settings passed on already carry the stored Id.
                await _controllerSyncService.RunReport(_reportSettings);
                //navigate to next page
                await _navigationService.NavigateAsync("ReportsResultPage", new NavigationParameters
                {
                    {nameof(ReportSettingsVm), _reportSettings}
                });
            }
            catch (ValidationException)
            {
                // Validation failures are handled the same way as in OnSubmit.
                DisplayFirstValidationError();
                _userDialogs.ShowErrorToast(ErrorText);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // Unlike OnSubmit, other errors are also shown to the user as a toast.
                _userDialogs.ShowErrorToast(e.Message);
                LogError(e);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _backCommand;
        public DelegateCommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(OnBack, () => !IsBusy));

        /// <summary>
        /// GoBackAsync is started but not awaited.
        /// </summary>
        private void OnBack()
        {
            //navigate back
            _navigationService.GoBackAsync();
        }

        #endregion


        /// <summary>
        /// Two IUserDialogs arguments: dialogs goes to the base class, userDialogs is kept for the
        /// toasts shown here.
        /// </summary>
        public ReportSettingsPageViewModel(INavigationService navigationService, IControlPointService controlPointService, 
                                            IMapper mapper, IAppSettingsService appSettingsService,
                                            IPageDialogService pageDialogService, IControllerSyncService controllerSyncService,
                                            IEvvirenDbContextFactory contextFactory, IUserDialogs userDialogs, 
                                            IEventAggregator eventAggregator, IUserDialogs dialogs):base(dialogs)
        {
            _navigationService = navigationService;
            _controlPointService = controlPointService;
            _mapper = mapper;
            _appSettingsService = appSettingsService;
            _pageDialogService = pageDialogService;
            _controllerSyncService = controllerSyncService;
            _contextFactory = contextFactory;
            _userDialogs = userDialogs;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Validates the form, copies it into _reportSettings and its DbEntity, inserts or updates
        /// that entity, and tells subscribers through ReportSettingsUpdated.
        /// </summary>
        private async Task UpdateReport()
        {
            try
            {
                LogMethodStarted();
                if (!IsModelValid())
                {
                    // Callers catch this to show the validation error instead of saving.
                    throw new ValidationException();
                }

                _reportSettings.Name = ReportName;
                _reportSettings.FromDate = StartDate;
                _reportSettings.ToDate = EndDate;
                // EventType must not be null here; OnNavigatedTo falls back to the All entry when
                // the picker returns nothing.
                _reportSettings.EventType = EventType.Code;
                _reportSettings.DepartmentId = Department?.Id;
                _reportSettings.LocationId = Location?.Id;
                _reportSettings.ControlPointId = ControlPoint?.Id;
                _reportSettings.KeyUserId = KeyUser?.Id;
                // A frame is stored only when its toggle is on: with UseStartFrame false and
                // StartFrameTime 08:00, StartTimeFrame is saved as null.
                _reportSettings.StartTimeFrame = UseStartFrame ? StartFrameTime : (TimeSpan?)null;
                _reportSettings.EndTimeFrame = UseEndFrame ? EndFrameTime : (TimeSpan?)null;

                // AutoMapper's Map(source, destination) overload updates the existing DbEntity
                // instead of creating a new object, so the same entity is the one attached below.
                _mapper.Map(_reportSettings, _reportSettings.DbEntity);

                var isAdd = false;
                // A new context for each save, disposed when the method ends through await using.
                await using var context = _contextFactory.CreateEvvirenDbContext();
                // An Id of 0 means the settings have not been stored yet, so they are added; any
                // other Id updates the existing row.
                if (_reportSettings.Id == 0)
                {
                    await context.ReportSettings.AddAsync(_reportSettings.DbEntity);
                    isAdd = true;
                }
                else
                {
                    context.ReportSettings.Update(_reportSettings.DbEntity);
                }

                await context.CommitAsync();
                // Copying the entity's Id back means a second Submit or Run on the same page takes
                // the Update branch instead of adding a duplicate.
                _reportSettings.Id = _reportSettings.DbEntity.Id;
                // The tuple's flag tells subscribers whether the settings were newly added or
                // changed.
                _eventAggregator.GetEvent<ReportSettingsUpdated>().Publish((_reportSettings, isAdd));
            }
            finally
            {
                LogMethodEnded();
            }
        }

        #region Overrides

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // On success the out argument fills _reportSettings directly, and the form fields
                // are loaded from it.
                if (parameters.TryGetValue(nameof(ReportSettingsVm), out _reportSettings))
                {
                    ReportName = _reportSettings.Name;
                    StartDate = _reportSettings.FromDate ?? DateTime.Now;
                    EndDate = _reportSettings.ToDate ?? DateTime.Now;

                    // The toggles are set only when at least one frame is stored; otherwise both
                    // keep their current values.
                    if (_reportSettings.StartTimeFrame != null || _reportSettings.EndTimeFrame != null)
                    {
                        UseStartFrame = _reportSettings.StartTimeFrame != null;
                        UseEndFrame = _reportSettings.EndTimeFrame != null;
                        // A missing frame time becomes zero so the time field still has a value to
                        // show.
                        StartFrameTime = _reportSettings.StartTimeFrame ?? TimeSpan.Zero;
                        EndFrameTime = _reportSettings.EndTimeFrame ?? TimeSpan.Zero;
                    }
                }
                else
                {
                    // With no settings passed, a new object is edited and both dates start at the
                    // current time.
                    _reportSettings = new ReportSettingsVm();
                    StartDate = DateTime.Now;
                    EndDate=DateTime.Now;
                }
               
                // The event list is built from every value of the EventType enum, each mapped to a
                // view item.
                var eventTypes = Enum.GetValues(typeof(EventType)).Cast<EventType>();
                EventTypes = eventTypes.Select(x => _mapper.Map<EventTypeVm>(x)).ToList();
                //select selected
                EventType = EventTypes.Find(x => x.Code == _reportSettings.EventType);
                // Raised again so bound views refresh even when SetProperty saw an equal value and
                // raised nothing.
                RaisePropertyChanged(nameof(EventType));

                await using var context = _contextFactory.CreateEvvirenDbContext();

                // The dates are raised again for the same reason, after the values set above.
                RaisePropertyChanged(nameof(StartDate));
                RaisePropertyChanged(nameof(EndDate));
                
                //Location, Department, ControlPoint, KeyUser
                Locations = await context.Locations.ToListAsync();
                Departments = _mapper.Map<List<DepartmentVm>>(await context.Departments.ToListAsync());
                // At first the shown list and the unfiltered list are the same instance, until a
                // location filter replaces ControlPoints.
                ControlPoints = _initialControlPoints = _mapper.Map<List<ControlPointVm>>(await _controlPointService.GetFullList(context));
                KeyUsers = _initialKeyUsers = _mapper.Map<List<KeyUserVm>>(await context.KeyUsers.ToListAsync());
                
                //select selected
                if (_reportSettings.LocationId != null)
                {
                    // Setting Location runs OnLocationChanged, so ControlPoints is already
                    // narrowed before the control point lookup below. The lists above must be
                    // loaded first, and Location must come before ControlPoint, as Department
                    // before KeyUser.
                    Location = Locations.Find(x => x.Id == _reportSettings.LocationId);
                }

                if (_reportSettings.DepartmentId.HasValue)
                {
                    // Setting Department filters KeyUsers from _initialKeyUsers, which the line
                    // above has just filled.
                    Department = Departments.Find(x => x.Id == _reportSettings.DepartmentId);
                }

                if (_reportSettings.ControlPointId != null)
                {
                    ControlPoint = ControlPoints.Find(x => x.Id == _reportSettings.ControlPointId);
                }

                if (_reportSettings.KeyUserId != null)
                {
                    // If the stored key user is outside the filtered list, Find returns null and
                    // no key user is selected.
                    KeyUser = KeyUsers.Find(x => x.Id == _reportSettings.KeyUserId);
                }

            }
            catch (Exception e)
            {
                // Load errors are only logged; the page keeps whatever lists loaded before the
                // failure.
                LogError(e);
            }
            finally
            {
                // Cleared in every case so that the picker command becomes usable again.
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only returns from the picker page carry this key; any other arrival changes nothing.
            if (!parameters.TryGetValue("PickerPageSelected", out ReportPickerSelectionOptions data))
            {
                return;
            }

            switch (data.PickerType)
            {
                case ReportPickerType.Event:
                    // A null choice falls back to the All entry instead of null, because
                    // UpdateReport reads EventType.Code.
                    EventType = data.SelectedItem != null
                        ? (EventTypeVm)data.SelectedItem.Data
                        : EventTypes.Find(d => d.Code == Entities.EventType.All);
                    break;
                case ReportPickerType.Department:
                    // The "as" cast gives null when nothing is chosen or the chosen item's Data is
                    // not a DepartmentVm, which clears the filter and restores the full key user
                    // list.
                    Department = data.SelectedItem?.Data as DepartmentVm;
                    break;
                case ReportPickerType.Location:
                    // As for departments, null clears the location and restores every control
                    // point.
                    Location = data.SelectedItem?.Data as Location;
                    break;
                case ReportPickerType.ControlPoint:
                    // Null means no control point filter; the choice is read from the list the
                    // location filter left.
                    ControlPoint = data.SelectedItem?.Data as ControlPointVm;
                    break;
                case ReportPickerType.KeyUser:
                    // Null means no key user filter; the choice is read from the list the
                    // department filter left.
                    KeyUser = data.SelectedItem?.Data as KeyUserVm;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
