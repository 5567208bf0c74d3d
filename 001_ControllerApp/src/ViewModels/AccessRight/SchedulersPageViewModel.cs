/*
 * Lists the key access schedules read from the database as mapped view models, and supports
 * searching, adding, cloning, deleting and editing them. InitializeAsync loads InitialData and
 * Items, and the clone and delete callbacks update both lists in place. Each change is announced
 * through ScheduleUpdateEvent, and every subscribed page reloads on that event. In selection mode,
 * picking a schedule returns it, together with the stored control point, to the previous page
 * instead of opening the editor. The event subscription made in the constructor lasts until
 * Destroy removes it.
 */
namespace ControllerApp.ViewModels.AccessRight
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Acr.UserDialogs;
    using AutoMapper;
    using ControllerApp.Events;
    using ControllerApp.Entities;
    using ControllerApp.Interfaces.SqLite;
    using ControllerApp.Models;
    using ControllerApp.Resources;
    using ControllerApp.ViewModels.Base;
    using ControllerApp.Views.Popups;
    using Microsoft.EntityFrameworkCore;
    using Xamarin.Forms;
    using Prism;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Navigation;
    using Prism.Services;

    public class SchedulersPageViewModel : SearchViewModelBase<KeyAccessScheduleVm>, IActiveAware, IDestructible
    {
        #region Fields

        private readonly IMapper _mapper;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IEventAggregator _eventAggregator;
        private DelegateCommand<KeyAccessScheduleVm> _editCommand;
        private string _pageTitle;
        /// <summary>
        /// Taken from the navigation parameters in InitializeAsync and passed back unchanged
        /// whenever a schedule is returned in selection mode.
        /// </summary>
        private ControlPointVm _controlPointItem;
        private bool _selectionMode;

        #endregion

        #region Commands

        /// <summary>
        /// Created on first access. Its can-execute check refuses edits while a load is in
        /// progress.
        /// </summary>
        public DelegateCommand<KeyAccessScheduleVm> EditCommand => _editCommand ??= new DelegateCommand<KeyAccessScheduleVm>(OnEdit,
            _ => !IsBusy);

        #endregion

        #region Constructors

        public SchedulersPageViewModel(IMapper mapper, INavigationService navigationService, IPageDialogService pageDialogService, IEvvirenDbContextFactory contextFactory, IEventAggregator eventAggregator, IUserDialogs dialogs) : base(dialogs)
        {
            _mapper = mapper;
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _contextFactory = contextFactory;
            _eventAggregator = eventAggregator;
            // This subscription makes the page reload when any page publishes a schedule change.
            // It is removed in Destroy.
            _eventAggregator.GetEvent<ScheduleUpdateEvent>().Subscribe(OnScheduleUpdated);
            // Case-insensitive substring match on Name. A null SearchText is treated as empty, so
            // every item matches.
            SearchFilter = x => x.Name.Contains(SearchText ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Command Handlers

        protected override async void OnAdd()
        {
            try
            {
                LogMethodStarted();

                // Opens the editor with no parameters, whereas OnEdit and SelectedItem pass the
                // chosen schedule.
                await _navigationService.NavigateAsync("EditSchedulePage");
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

        protected override async void OnClone(KeyAccessScheduleVm model)
        {
            try
            {
                LogMethodStarted();

                var simpleAddEditOptions = new SimpleAddEditOptions
                {
                    FormattedTitle = AppResource.DuplicateWeekTimeSchedule,
                    FormattedDescription = AppResource.EnterNameForWeekTimeSchedule,
                    RequiredValidationMessage = ValidationResource.WeekTimeScheduleReq,
                    Callback = OnNameEntered
                };

                // This only opens the name popup. The copy is made later in OnNameEntered, after
                // this method has already logged its end.
                await _navigationService.NavigateAsync(nameof(SimpleAddEditPopup),
                    (nameof(SimpleAddEditOptions), simpleAddEditOptions));
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded();
            }

            // Captures model, the schedule being copied, and runs when the popup returns a name.
            async void OnNameEntered(string textValue)
            {
                try
                {
                    // The loader is shown before the empty-name check, so the finally block's
                    // HideLoader still balances it when the method returns early.
                    ShowLoader();

                    if (string.IsNullOrEmpty(textValue))
                        return;

                    var celltProfile = new KeyAccessSchedule
                    {
                        Name = textValue
                    };

                    await using (var context = _contextFactory.CreateEvvirenDbContext())
                    {
                        // Loads the source schedule's time entries before the new schedule is
                        // added, so only the original's rows are collected.
                        var timeSchedulers = await context.TimeSchedules
                            .Where(x => x.KeyAccessScheduleId == model.Id).ToListAsync();
                        await context.KeyAccessSchedules.AddAsync(celltProfile);

                        foreach (var scheduler in timeSchedulers)
                        {
                            // Both the foreign key and the navigation point at the new schedule,
                            // and Id is reset to 0 before AddAsync. The entries are then tracked
                            // as additions owned by the copy, and the single CommitAsync call
                            // stores them with the schedule.
                            scheduler.KeyAccessScheduleId = celltProfile.Id;
                            scheduler.KeyAccessSchedule = celltProfile;
                            scheduler.Id = 0;
                            await context.TimeSchedules.AddAsync(scheduler);
                        }

                        await context.CommitAsync();
                    }

                    // Either list may still be null if no load has completed. The same view model
                    // goes into both lists, so it stays visible after the search filter is
                    // reapplied to InitialData.
                    Items ??= new ObservableCollection<KeyAccessScheduleVm>();
                    var vm = _mapper.Map<KeyAccessScheduleVm>(celltProfile);
                    Items.Add(vm);
                    InitialData ??= new List<KeyAccessScheduleVm>();
                    InitialData.Add(vm);

                    // Unsubscribing around Publish stops this page from reloading over its own
                    // change, since its lists were already updated above. Other subscribed pages
                    // still receive the event.
                    _eventAggregator.GetEvent<ScheduleUpdateEvent>().Unsubscribe(OnScheduleUpdated);
                    _eventAggregator.GetEvent<ScheduleUpdateEvent>().Publish(vm);
                    _eventAggregator.GetEvent<ScheduleUpdateEvent>().Subscribe(OnScheduleUpdated);
                }
                catch (Exception e)
                {
                    LogError(e);
                }
                finally
                {
                    HideLoader();
                }
            }
        }

        protected override async void OnDelete(KeyAccessScheduleVm model)
        {
            try
            {
                LogMethodStarted();

                // Predefined schedules are never deleted. The warning is shown and the
                // confirmation popup is not opened.
                if (model.IsPredefined)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.PredefinedWarning,
                        AppResource.Ok);

                    return;
                }

                var actionOptions = new InfoActionOptions
                {
                    Title = AppResource.Delete,
                    Text = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                // The confirmation text is the prompt followed by the schedule
                                // name in bold, or "-" when the name is null.
                                Text = AppResource.SureDeleteWeekTimeSchedule + "\n\n"
                            },
                            new Span
                            {
                                Text = (model.Name ?? "-") + "\n",
                                FontAttributes = FontAttributes.Bold
                            }
                        }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async result =>
                    {
                        // A false result means the user cancelled, so nothing is removed.
                        if (!result)
                            return;

                        try
                        {
                            ShowLoader();

                            await using (var context = _contextFactory.CreateEvvirenDbContext())
                            {
                                // Removes the entity held by the view model through a fresh
                                // context, then commits.
                                context.KeyAccessSchedules.Remove(model.DbEntity);
                                await context.CommitAsync();
                            }

                            Items.Remove(model);
                            // Removing from InitialData as well keeps the item from reappearing
                            // when the search filter is reapplied.
                            InitialData.Remove(model);
                            _eventAggregator.GetEvent<ScheduleUpdateEvent>().Unsubscribe(OnScheduleUpdated);
                            // Publishes null because no schedule remains to report. Subscribers
                            // such as OnScheduleUpdated ignore the payload and reload.
                            _eventAggregator.GetEvent<ScheduleUpdateEvent>().Publish(null);
                            _eventAggregator.GetEvent<ScheduleUpdateEvent>().Subscribe(OnScheduleUpdated);
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };

                await _navigationService.NavigateAsync(nameof(InfoActionPopup),
                    (nameof(InfoActionOptions), actionOptions));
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

        protected void OnEdit(KeyAccessScheduleVm model)
        {
            try
            {
                LogMethodStarted();
                // The navigation task is not awaited, so this catch only sees exceptions thrown
                // before NavigateAsync returns.
                _navigationService.NavigateAsync("EditSchedulePage", new NavigationParameters { { nameof(KeyAccessScheduleVm), model } });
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

        #region Properties

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        /// Setting a schedule either returns it to the previous page (in selection mode) or opens
        /// it in the editor. Setting null, for example when the selection is cleared, navigates
        /// nowhere.
        /// </summary>
        public override KeyAccessScheduleVm SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                base.SelectedItem = value;

                if (value == null)
                    return;

                if (SelectionMode)
                {
                    // The control point is sent back with the choice, so the calling page receives
                    // both values together.
                    _navigationService.GoBackAsync( new NavigationParameters
                    {
                        { nameof(KeyAccessScheduleVm), value },
                        {"ControlPointVm",_controlPointItem }
                    });

                    return;
                }

                _navigationService.NavigateAsync("EditSchedulePage", new NavigationParameters
                {
                    { nameof(KeyAccessScheduleVm), value }
                });
            }
        }

        public bool SelectionMode
        {
            get => _selectionMode;
            set => SetProperty(ref _selectionMode, value);
        }

        #endregion

        #region Events

        public event EventHandler IsActiveChanged;

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Methods

        private bool _isActive;

        public bool IsActive
        {
            get => _isActive;
            // SetProperty calls RaiseIsActiveChanged only when the value actually changes.
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }

        /// <summary>
        /// The payload is ignored and the whole list is reloaded. Passing null parameters leaves
        /// the page title, control point and selection mode as they are.
        /// </summary>
        private async void OnScheduleUpdated(KeyAccessScheduleVm obj)
        {
            await InitializeAsync(null);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // Parameters are read before the busy check, so they are applied even when a load
                // already running makes this call skip its own reload.
                if (parameters != null)
                {
                    if (parameters.TryGetValue<ControlPointVm>(nameof(ControlPointVm), out var cp))
                        _controlPointItem = cp;

                    if (parameters.TryGetValue<string>(nameof(PageTitle), out var pageTitle))
                        PageTitle = pageTitle;

                    // The value is written straight into the backing field, bypassing SetProperty,
                    // so the change notification has to be raised by hand.
                    if (parameters.TryGetValue(nameof(SelectionMode), out _selectionMode))
                        RaisePropertyChanged(nameof(SelectionMode));
                }

                // Prevents overlapping loads, for example when an update event arrives during a
                // load. The second call returns without reloading.
                if (IsBusy)
                    return;

                try
                {
                    IsBusy = true;
                    await using (var context = _contextFactory.CreateEvvirenDbContext())
                    {
                        var list = await context.KeyAccessSchedules.ToListAsync();

                        if (list != null)
                        {
                            // Each load replaces both lists with new instances, discarding any
                            // items added locally since the last load.
                            InitialData = _mapper.Map<List<KeyAccessScheduleVm>>(list);
                            Items = new ObservableCollection<KeyAccessScheduleVm>(InitialData);
                        }
                    }
                }
                finally
                {
                    IsBusy = false;
                }

                await base.InitializeAsync(parameters);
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

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();

                // When this page is reached with a schedule while in selection mode, it passes
                // that schedule straight back with the control point and skips the base handling.
                if (parameters.TryGetValue(nameof(KeyAccessScheduleVm), out KeyAccessScheduleVm item) && SelectionMode)
                {
                    _navigationService.GoBackAsync(new NavigationParameters
                    {
                        { nameof(KeyAccessScheduleVm), item },
                        {"ControlPointVm",_controlPointItem }
                    });
                    return;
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

        public void Destroy()
        {
            // Removes the constructor's subscription so the aggregator stops triggering reloads on
            // this instance once the page is destroyed.
            _eventAggregator.GetEvent<ScheduleUpdateEvent>().Unsubscribe(OnScheduleUpdated);
        }

        #endregion
    }
}
