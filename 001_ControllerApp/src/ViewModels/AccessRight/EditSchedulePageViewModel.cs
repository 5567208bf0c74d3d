/*
 * Edits one key-access time schedule: a name, up to two daily time periods and the weekdays they
 * apply to. InitializeAsync loads the schedule passed in navigation and its per-weekday
 * TimeSchedule rows into _bindList, copying the enabled days into SelectedDays and the first
 * enabled row's times into the four period properties. Day clicks, All Days and period deletion
 * change this in-memory state, and every command is refused while ParentItem is predefined. OnOk
 * validates, writes the schedule and its day rows through a fresh database context in two commits,
 * publishes ScheduleUpdateEvent and navigates back with the edited item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;
using XamBasePacket.Extensions;
using static CommonServiceLocator.ServiceLocator;

namespace ControllerApp.ViewModels.AccessRight
{
    public class EditSchedulePageViewModel: EvvirenViewModelBase
    {
        #region [Prv. Vars.]

        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly ITimeScheduleService _timeScheduleService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IEvvirenDbContextFactory _contextFactory;
        /// <summary>
        /// Bound to the name entry; it is copied into ParentItem.Name only when OnOk saves.
        /// </summary>
        private string _scheduleName;
        private TimeSpan _periodOneStartTimeSpan;
        private TimeSpan _periodOneEndTimeSpan;
        private TimeSpan _periodTwoStartTimeSpan;
        private TimeSpan _periodTwoEndTimeSpan;
        /// <summary>
        /// Days chosen on the page, kept in step with the IsEnabled flags of the matching _bindList
        /// rows; OnOk writes period times only to rows whose day is in this list.
        /// </summary>
        private List<DayOfWeek> _selectedDays;
        /// <summary>
        /// Per-weekday TimeSchedule rows returned by the time schedule service for the current
        /// schedule Id; the same objects are edited here and then attached to or removed from the
        /// database context in OnOk.
        /// </summary>
        private List<TimeSchedule> _bindList;
        private string _pageTitle;
        private KeyAccessScheduleVm _parentItem;
        /// <summary>
        /// Each of the two validity flags is false when its period's end is not after its start.
        /// </summary>
        private bool _periodTwoEndValid;
        private bool _periodOneEndValid;
        /// <summary>
        /// Commands are created lazily on first access and can run only while IsBusy is false.
        /// </summary>
        private DelegateCommand<object>? _dayClickCommand;
        private DelegateCommand<string>? _deleteCommand;
        private DelegateCommand? _okCommand;
        private DelegateCommand? _allDaysCommand;

        #endregion

        #region [C-tor]

        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="timeScheduleService"></param>
        /// <param name="mapper"></param>
        /// <param name="eventAggregator"></param>
        /// <param name="contextFactory"></param>
        /// <param name="userDialogs"></param>
        public EditSchedulePageViewModel(INavigationService navigationService, IMapper mapper, ITimeScheduleService timeScheduleService, IEventAggregator eventAggregator, IEvvirenDbContextFactory contextFactory, IUserDialogs userDialogs)
            : base(userDialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _timeScheduleService = timeScheduleService;
            _eventAggregator = eventAggregator;
            _contextFactory = contextFactory;
        }
        #endregion

        #region [Public Properties]

        /// <summary>
        /// The Required attribute lets IsModelValid in OnOk reject an empty name before any
        /// database work.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = nameof(ValidationResource.NameReq))]
        public string ScheduleName
        {
            get => _scheduleName;
            set => SetProperty(ref _scheduleName, value);
        }

        public TimeSpan PeriodOneStartTime
        {
            get => _periodOneStartTimeSpan;
            // The start setter runs the same check as the end setter, so moving the start past the
            // end also clamps the end.
            set => SetProperty(ref _periodOneStartTimeSpan, value, OnFirstEndChanged);
        }

        public TimeSpan PeriodOneEndTime
        {
            get => _periodOneEndTimeSpan;
            set => SetProperty(ref _periodOneEndTimeSpan, value, OnFirstEndChanged);
        }


        /// <summary>
        /// Occures when First period end changed.
        /// </summary>
        private void OnFirstEndChanged()
        {
            // An end at or before the start is pulled up to the start and marked invalid, e.g.
            // start 10:00 with end 09:00 leaves end 10:00 and PeriodOneEndValid false; equal times
            // also count as invalid, so a cleared 00:00 to 00:00 period is flagged.
            if (PeriodOneEndTime <= PeriodOneStartTime)
            {
                // Assigning through the property runs this check again; by then the end equals the
                // start, so the result is the same invalid state.
                PeriodOneEndTime = PeriodOneStartTime;
                PeriodOneEndValid = false;
            }
            else
            {
                PeriodOneEndValid = true;
            }
        }

        public TimeSpan PeriodTwoStartTime
        {
            get => _periodTwoStartTimeSpan;
            set => SetProperty(ref _periodTwoStartTimeSpan, value, OnSecondEndChanged);
        }

        public TimeSpan PeriodTwoEndTime
        {
            get => _periodTwoEndTimeSpan;
            set => SetProperty(ref _periodTwoEndTimeSpan, value, OnSecondEndChanged);
        }

        /// <summary>
        /// Occures when second period end changed.
        /// </summary>
        private void OnSecondEndChanged()
        {
            // Same clamping rule as the first period, applied to the second: an end at or before
            // the start is set to the start and marked invalid.
            if (PeriodTwoEndTime <= PeriodTwoStartTime)
            {
                PeriodTwoEndTime = PeriodTwoStartTime;
                PeriodTwoEndValid = false;
            }
            else
            {
                PeriodTwoEndValid = true;
            }
        }

        public List<DayOfWeek> SelectedDays
        {
            get => _selectedDays;
            set => SetProperty(ref _selectedDays, value);
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }


        /// <summary>
        /// Parent Item For Schedule Edit.
        /// </summary>
        public KeyAccessScheduleVm ParentItem
        {
            get => _parentItem;
            set => SetProperty(ref _parentItem, value);
        }

        public bool PeriodTwoEndValid
        {
            get => _periodTwoEndValid;
            set => SetProperty(ref _periodTwoEndValid, value);
        }

        public bool PeriodOneEndValid
        {
            get => _periodOneEndValid;
            set => SetProperty(ref _periodOneEndValid, value);
        }

        #endregion

        #region [Commands]

        #region [DayClick]

        public DelegateCommand<object> DayClickCommand => _dayClickCommand ??= new DelegateCommand<object>(OnDayClick, arg => !IsBusy);
        
        /// <summary>
        /// Occures when Day choosen.
        /// </summary>
        protected void OnDayClick(object day)
        {
            try
            {
                LogMethodStarted(nameof(OnDayClick));

                //if Predefined disable Save Button.
                if (ParentItem.IsPredefined)
                {
                    UserDialogs.ShowErrorToast(AppResource.PredefinedWarning);
                    return;
                }

                // A day with no row in _bindList changes nothing; otherwise the row's IsEnabled
                // flag and SelectedDays are toggled together so both describe the same set of
                // days.
                var item = _bindList.FirstOrDefault(x => x.WeekDay == (DayOfWeek)day);
                if (item != null)
                {
                    item.IsEnabled = !item.IsEnabled;
                    if (item.IsEnabled)
                    {
                        SelectedDays.Add((DayOfWeek)day);
                    }
                    else
                    {
                        SelectedDays.Remove((DayOfWeek)day);
                    }
                    // The list is changed in place, so no setter fires; the notification is raised
                    // by hand to refresh the bound view.
                    RaisePropertyChanged(nameof(SelectedDays));
                }
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                LogMethodEnded(nameof(OnDayClick));
            }
        }

        #endregion

        #region [Delete]

        public DelegateCommand<string> DeleteCommand => _deleteCommand ??= new DelegateCommand<string>(OnDelete, arg => !IsBusy);
        
        /// <summary>
        /// Occures on Delete Button Click
        /// </summary>
        /// <param name="arg"></param>
        private async void OnDelete(string arg)
        {
            try
            {
                LogMethodStarted(nameof(OnDelete));

                //if Predefined disable Delete Button.
                if (ParentItem.IsPredefined)
                {
                    UserDialogs.ShowErrorToast(AppResource.PredefinedWarning);
                    return;
                }
                // The popup shows a title and Delete/Cancel buttons and reports the user's choice
                // to Callback as a bool.
                var opt = new InfoActionOptions
                {
                    Title = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                Text = AppResource.DeleteTimeRange ?? "",
                                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                LineHeight = 3
                            }
                        }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = (value) =>
                    {
                        try
                        {
                            // The loader is shown before the choice is checked, so a cancel also
                            // passes through the finally block that hides it.
                            ShowLoader();
                            if (!value)
                            {
                                return;
                            }
                            // The command argument selects the period: "True" clears period one,
                            // "False" clears period two, and text that does not parse as a bool
                            // clears nothing.
                            if (bool.TryParse(arg, out var isPeriodOne))
                            {
                                if (isPeriodOne)
                                {
                                    // Both times go to 00:00; the change handler then marks the
                                    // period's end invalid, and OnOk treats a second period with a
                                    // 00:00 start or end as absent.
                                    PeriodOneStartTime = default(TimeSpan);
                                    PeriodOneEndTime = default(TimeSpan);
                                }
                                else
                                {
                                    PeriodTwoStartTime = default(TimeSpan);
                                    PeriodTwoEndTime = default(TimeSpan);
                                }
                            }
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };
                // The command returns once the popup is open; the clearing happens later, when the
                // popup calls Callback.
                await _navigationService.NavigateAsync("InfoActionPopup", ("InfoActionOptions", opt));
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                LogMethodEnded(nameof(OnDelete));
            }
        }

        #endregion

        #region [Ok]

        public DelegateCommand OkCommand => _okCommand ??= new DelegateCommand(OnOk, () => !IsBusy);

        /// <summary>
        /// Occures on Ok Button Click.
        /// </summary>
        private async void OnOk()
        {
            try
            {
                // The inner try makes sure HideLoader runs on every early return; each of those
                // returns also skips the navigation back below.
                LogMethodStarted(nameof(OnOk));

                try
                {
                    //if Predefined disable Save Button.
                    if (ParentItem.IsPredefined)
                    {
                        UserDialogs.ShowErrorToast(AppResource.PredefinedWarning);
                        return;
                    }

                    if (!IsModelValid())
                    {
                        return;
                    }

                    // Both values are derived from 24 hours: midDay is 23:59:59 and midNight is
                    // 23:59, so a time entered as 23:59 is stored as 23:59:59.
                    var midDay = TimeSpan.FromHours(24) - TimeSpan.FromSeconds(1);
                    var midNight = TimeSpan.FromHours(24) - TimeSpan.FromMinutes(1);
                    if (PeriodOneStartTime == midNight)
                    {
                        PeriodOneStartTime = midDay;
                    }
                    if (PeriodOneEndTime == midNight)
                    {
                        PeriodOneEndTime = midDay;
                    }
                    if (PeriodTwoStartTime == midNight)
                    {
                        PeriodTwoStartTime = midDay;
                    }
                    if (PeriodTwoEndTime == midNight)
                    {
                        PeriodTwoEndTime = midDay;
                    }
                    // The overlap check runs only when the second period has both a non-zero start
                    // and a non-zero end.
                    if (PeriodTwoStartTime != default && PeriodTwoEndTime != default)
                    {
                        // The second period must start no earlier than the first and must not
                        // start inside it as judged by IsBetween; e.g. first 08:00–12:00 with
                        // second starting 07:00 or 10:00 shows SecondPeriodError.
                        if (PeriodTwoStartTime < PeriodOneStartTime || PeriodTwoStartTime.IsBetween(PeriodOneStartTime,PeriodOneEndTime))
                        {
                            UserDialogs.ShowErrorToast(AppResource.SecondPeriodError);
                            return;
                        }
                    }

                    if (!SelectedDays.Any())
                    {
                        UserDialogs.ShowErrorToast(ValidationResource.DayReq);
                        return;
                    }
                    ShowLoader();

                    //CheckName
                    var context = _contextFactory.CreateEvvirenDbContext();
                    await using (context)
                    {
                        // Names must be unique across schedules; the record being edited is left
                        // out by its Id, so saving under its own name is allowed.
                        if (await context.KeyAccessSchedules.AnyAsync(d => d.Name == ScheduleName && d.Id != ParentItem.Id))
                        {
                            DisplayError(ValidationResource.NameAlreadyExist);
                            return;
                        }

                        ParentItem.Name = ScheduleName;
                        // AutoMapper copies the view model onto its existing DbEntity; an Id of 0
                        // marks a schedule not yet stored, which is added instead of updated.
                        var entity = _mapper.Map(ParentItem, ParentItem.DbEntity);
                        if (entity.Id == 0)
                        {
                            await context.KeyAccessSchedules.AddAsync(entity);
                        }
                        else
                        {
                            context.KeyAccessSchedules.Update(entity);
                        }

                        // The first commit stores the schedule row, so entity.Id is read after it
                        // and only then copied to ParentItem and the day rows.
                        await context.CommitAsync();

                        //Start Set Timerange.
                        ParentItem.Id = entity.Id;

                        //remove previous Time ranges in Sticky Item.
                        entity.Schedules ??= new List<TimeSchedule>();
                        // The entity's day list is rebuilt from scratch. Only the days currently
                        // selected are added back; the stored rows of unselected days are removed.
                        entity.Schedules.Clear();

                        //Stickies Set
                        foreach (var item in _bindList)
                        {
                            item.KeyAccessScheduleId = entity.Id;
                            //Activate only new selected days.
                            if (SelectedDays.Contains(item.WeekDay))
                            {
                                item.StartTime1 = PeriodOneStartTime;
                                item.EndTime1 = PeriodOneEndTime;
                                item.StartTime2 = PeriodTwoStartTime;
                                item.EndTime2 = PeriodTwoEndTime;
                            }

                            // Rows of unselected days keep their old times and stay in _bindList,
                            // but are neither attached nor saved.
                            if (SelectedDays.Contains(item.WeekDay))
                            {
                                entity.Schedules.Add(item);
                            }
                            else if (item.Id != 0)
                            {
                                context.TimeSchedules.Remove(item);
                            }
                        }

                        // The second commit stores the day rows and the deletions made in the loop
                        // above.
                        await context.CommitAsync();

                        //ScheduleUpdate Event.
                        _eventAggregator.GetEvent<ScheduleUpdateEvent>().Publish(ParentItem);
                    }
                }
                finally
                {
                    HideLoader();
                }

                // The previous page receives the edited item under the KeyAccessScheduleVm key,
                // the same key InitializeAsync reads.
                var navParams = new NavigationParameters { { nameof(KeyAccessScheduleVm), ParentItem} };
                await _navigationService.GoBackAsync(navParams);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded(nameof(OnOk));
            }
        }

        #endregion

        #region [AllDays]

        public DelegateCommand AllDaysCommand =>
            _allDaysCommand ??= new DelegateCommand(OnAllDays, () => !IsBusy);

        /// <summary>
        /// Occures when All Days Button Clicked.
        /// </summary>
        private void OnAllDays()
        {
            try
            {
                LogMethodStarted(nameof(OnAllDays));

                //if Predefined disable Save Button.
                if (ParentItem.IsPredefined)
                {
                    UserDialogs.ShowErrorToast(AppResource.PredefinedWarning);
                    return;
                }

                ShowLoader();
                // The list is replaced rather than cleared; the Contains check keeps each day once
                // even if _bindList holds several rows for the same weekday.
                SelectedDays = new List<DayOfWeek>();
                //Stickies Set
                foreach (var item in _bindList)
                {
                    // Rows are only enabled here; period times are copied onto them later, by
                    // OnOk.
                    item.IsEnabled = true;
                    if (!SelectedDays.Contains(item.WeekDay))
                    {
                        SelectedDays.Add(item.WeekDay);
                    }
                }

                RaisePropertyChanged(nameof(SelectedDays));

                // The success toast shows the AppResource.Copied text once every day in _bindList
                // is selected.
                UserDialogs.ShowSuccessToast(AppResource.Copied);
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                HideLoader();

                LogMethodEnded(nameof(OnAllDays));
            }
        }

        #endregion

        #endregion

        #region [Lifecycle]

        /// <inheritdoc />
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(InitializeAsync));

                // Holding IsBusy true during loading keeps every command's CanExecute false until
                // the finally block clears it.
                IsBusy = true;

                // The value is written straight into the field, so no change notification fires
                // until ParentItem is assigned below.
                parameters.TryGetValue(nameof(KeyAccessScheduleVm), out _parentItem);
                SelectedDays = new List<DayOfWeek>();

                // Without a navigation parameter a new, empty schedule is edited instead.
                _parentItem ??= new KeyAccessScheduleVm();

                if (_parentItem != null)
                {
                    ParentItem = _parentItem;

                    PageTitle = $"{AppResource.TimeSchedule}: {_parentItem.Name}";
                    ScheduleName = _parentItem.Name;

                    // Rows are loaded for the schedule's Id; SelectedDays is rebuilt from the rows
                    // whose IsEnabled flag is set.
                    _bindList = await _timeScheduleService.GetTimesByKeyAccessSchedule(_parentItem.Id);
                    foreach (var item in _bindList.Where(x => x.IsEnabled))
                    {
                        SelectedDays.Add(item.WeekDay);
                    }
                    RaisePropertyChanged(nameof(SelectedDays));

                    // Every saved day gets the same times, so the first enabled row supplies the
                    // periods for all of them; missing times become 00:00.
                    var item10 = _bindList.FirstOrDefault(x => x.IsEnabled);
                    if (item10 != null)
                    {
                        //Period Set.
                        PeriodOneStartTime = item10.StartTime1.GetValueOrDefault();
                        PeriodOneEndTime = item10.EndTime1.GetValueOrDefault();
                        PeriodTwoStartTime = item10.StartTime2.GetValueOrDefault();
                        PeriodTwoEndTime = item10.EndTime2.GetValueOrDefault();
                    }
                }

                //Init With true
                PeriodOneEndValid = true;
                PeriodTwoEndValid = true;
                //check First End
                OnFirstEndChanged();

                //check second end
                OnSecondEndChanged();
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(InitializeAsync));
            }
        }

        #endregion

        #region [Base]

        /// <inheritdoc />
        protected override void DisplayValidationErrors()
        {
            // Only the first validation error is shown, as a toast.
            DisplayFirstValidationError();
        }

        /// <inheritdoc"/>
        protected override void DisplayFirstValidationError()
        {
            base.DisplayFirstValidationError();
            // The base call sets ErrorText before the toast is queued, and the toast is shown on
            // the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.ShowValidationToast(ErrorText);
            });
        }

        /// <inheritdoc"/>
        public override void DisplayError(string error)
        {
            // The toast is queued on the main thread and the base handling runs right away,
            // without waiting for the toast to appear.
            Device.BeginInvokeOnMainThread(() =>
            {
                UserDialogs.ShowValidationToast(error);
            });
            base.DisplayError(error);
        }

        #endregion
    }
}
