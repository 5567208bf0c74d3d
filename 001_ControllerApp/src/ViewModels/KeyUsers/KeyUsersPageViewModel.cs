/*
 * Shows the key users as a list: it loads departments and key users from the local database on a
 * background task and maps them to view models. It matches searches against name or surname and
 * filters by department. It opens detail pages, adds users within a capacity limit and deletes
 * them after a confirmation popup. It pushes users to the controller with a progress display and
 * runs block, unblock and delete on a multi-selection. Items and InitialData are kept in step on
 * every removal, and IsBusy gates the commands. An update event subscribed in the constructor
 * reloads the list, and Destroy removes that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Effects;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using ControllerSubModule.Device;
using ControllerSubModule.Resources;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Polly;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FontAttributes = Xamarin.Forms.FontAttributes;

namespace ControllerApp.ViewModels.KeyUsers
{
    /// <summary>
    /// Implements IDestructible so Destroy can remove the event subscription made in the
    /// constructor.
    /// </summary>
    public class KeyUsersPageViewModel : SearchViewModelBase<KeyUserVm, DepartmentVm>, IDestructible
    {
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly IKeyUserService _keyUserService;
        private readonly IUserKeyService _userKeyService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IControllerTcpService _controllerTcpService;
        private readonly IControlPointService _controlPointService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IControllerSyncService _syncService;
        private readonly IWebApiService _webApiService;
        private readonly IEvvirenLimitsProvider _limitsProvider;
        private readonly IViKeyService _viKeyService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IUserDialogs _userDialogs;

        private bool _selectionMode;
        private bool _selectAll;
        /// <summary>
        /// Command backing fields, each created on first read of its property and reused
        /// afterwards.
        /// </summary>
        private DelegateCommand _syncCommand;
        private DelegateCommand<KeyUserVm> _newKeyCommand;
        private DelegateCommand _selectionModeCommand;
        private DelegateCommand _applySelectionCommand;
        private DelegateCommand _clearCommand;
        private DelegateCommand<GroupOperationAction?> _groupOperationCommand;

        public KeyUsersPageViewModel(INavigationService navigationService,
            IMapper mapper,
            IKeyUserService keyUserService,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            IControllerTcpService controllerTcpService,
            IControlPointService controlPointService,
            IAppSettingsService appSettingsService,
            IControllerSyncService syncService,
            IUserKeyService userKeyService,
            IWebApiService webApiService,
            IEvvirenLimitsProvider limitsProvider,
            IViKeyService viKeyService,
            IEvvirenDbContextFactory contextFactory,
            IUserDialogs userDialogs) : base(userDialogs)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _keyUserService = keyUserService;
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _controllerTcpService = controllerTcpService;
            _controlPointService = controlPointService;
            _appSettingsService = appSettingsService;
            _syncService = syncService;
            _userKeyService = userKeyService;
            _webApiService = webApiService;
            _limitsProvider = limitsProvider;
            _viKeyService = viKeyService;
            _contextFactory = contextFactory;
            _userDialogs = userDialogs;
            // Each published KeyUserUpdatedEvent reloads the whole list through OnKeyUserUpdated;
            // Destroy removes this subscription.
            _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);

            // A user matches when Name contains SearchText ignoring case, or when a non-empty
            // Surname does; Surname is tested only after the null-or-empty check.
            SearchFilter = x => x.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ||
                                (!string.IsNullOrEmpty(x.Surname) &&
                                 x.Surname.Contains(SearchText, StringComparison.OrdinalIgnoreCase));
        }

        public override KeyUserVm SelectedItem
        {
            get { return base.SelectedItem; }
            // The base stores the value before any check, so the selection is kept even when
            // navigation is skipped.
            set
            {
                base.SelectedItem = value;
                // A null value, such as a cleared selection, never navigates.
                if (value == null)
                    return;

                // In selection mode a tap only marks items, so no detail page is opened.
                if (SelectionMode)
                    return;

                // Opens the tabbed page with detail and settings tabs, handing over the tapped
                // view model and using its Fullname as the title.
                _navigationService.NavigateAsync("StyledTabbedPage?createTab=KeyUserDetailPage&createTab=KeyUserSettingsPage",
                    new NavigationParameters()
                    {
                        { "KeyUserVm", value },
                        { "title", SelectedItem.Fullname }
                    });
            }
        }

        public bool SelectionMode
        {
            get => _selectionMode;
            set => SetProperty(ref _selectionMode, value);
        }

        /// <summary>
        /// Counts selected entries in Items, giving 0 when Items is null; with three users selected
        /// the text is "3 " followed by the Selected resource. UserPropertyChanged and
        /// OnItemsChanged refresh it.
        /// </summary>
        public string SelectedCount => $@"{Items?.Count(d => d.Selected) ?? 0} {AppResource.Selected}";

        public bool SelectAll
        {
            get { return _selectAll; }
            // Prism's SetProperty runs OnSelectAllChanged only when the stored value actually
            // changes.
            set { SetProperty(ref _selectAll, value, OnSelectAllChanged); }
        }

        /// <summary>
        /// Copies the new SelectAll value onto every entry of Items, the currently shown list, not
        /// onto InitialData.
        /// </summary>
        private void OnSelectAllChanged()
        {
            var newValue = SelectAll;
            if (Items == null || !Items.Any())
                return;

            foreach (var item in Items)
            {
                item.Selected = newValue;
            }
        }

        /// <summary>
        /// Checks the key user capacity first; when the limit is reached an alert shows
        /// KeyUsersCapacity and nothing is opened. Otherwise an empty tabbed page opens for a new
        /// user. The loader is hidden in finally, so the early return also hides it.
        /// </summary>
        protected override async void OnAdd()
        {
            try
            {
                LogMethodStarted();

                ShowLoader();

                // The context lives only for the limit check and is disposed before navigation.
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    if (await context.IsReachLimitAsync<KeyUser>())
                    {
                        var limit = await _limitsProvider.GetAsync();
                        await _pageDialogService.DisplayAlertAsync(AppResource.LimitReached,
                            string.Format(AppResource.LimitReachedDescription, AppResource.KeyUser,
                                limit.KeyUsersCapacity),
                            AppResource.Ok);

                        return;
                    }
                }


                await _navigationService.NavigateAsync("StyledTabbedPage?title=" + AppResource.KeyUser +
                                                       "&createTab=KeyUserDetailPage&createTab=KeyUserSettingsPage");
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Only builds and shows the confirmation popup; the actual deletion runs later in
        /// Callback, whose argument is the user's choice. The outer catch covers only building and
        /// opening the popup.
        /// </summary>
        protected override async void OnDelete(KeyUserVm model)
        {
            try
            {
                LogMethodStarted();

                var infoActionOptions = new InfoActionOptions
                {
                    Title = AppResource.Delete,
                    Text = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = AppResource.SureKeyUserDelete + "\n\n" },
                            new Span
                            {
                                Text = (model.Fullname ?? "-") + "\n",
                                FontAttributes = FontAttributes.Bold
                            }
                        }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async value =>
                    {
                        try
                        {
                            // The loader is shown before the cancel check so the finally block
                            // always has a matching HideLoader, even when the user cancels.
                            ShowLoader();

                            if (!value)
                                return;

                            // The cloud warning appears only when at least one key is a ViKey and
                            // the app is not in cloud mode. Choosing Continue proceeds with the
                            // deletion anyway.
                            if (model.Keys is not null && model.Keys.Any())
                            {
                                if (model.Keys.Any(d => d.Type == UserKeyType.ViKey))
                                {
                                    if (!_appSettingsService.IsCloud)
                                    {
                                        if (!await _pageDialogService.DisplayAlertAsync(ErrorResource.CloudUnavailable,
                                            AppResource.CloudRequiredToRemoveVikeys,
                                            AppResource.Continue,
                                            AppResource.Cancel))
                                        {
                                            return;
                                        }
                                    }
                                }
                            }

                            // The controller is only asked to delete the user when the user holds
                            // at least one key.
                            if (model.Keys?.Any() == true)
                                await _syncService.DeleteUser(model);

                            // Runs for every confirmed deletion, whatever Keys holds. Steps run in
                            // order controller, ViKeys, database, lists, so an exception in one
                            // skips the rest and the user stays in the database and in the list.
                            await _viKeyService.DeleteKeys(model.Keys);

                            // A fresh context removes the entity that the view model carries in
                            // DbEntity and commits it.
                            await using var context = _contextFactory.CreateEvvirenDbContext();
                            context.KeyUsers.Remove(model.DbEntity);
                            await context.CommitAsync();

                            // Both collections are updated because Items is a separate copy built
                            // from InitialData in InitializeAsync.
                            Items.Remove(model);
                            InitialData.Remove(model);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (Exception exception)
                        {
                            LogError(exception);
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };
                
                // The popup receives the options under the key "InfoActionOptions" and calls
                // Callback when closed.
                await _navigationService.NavigateAsync("InfoActionPopup", (nameof(InfoActionOptions), infoActionOptions));
                
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                LogMethodEnded();
            }
        }

        #region Sync Command

        /// <summary>
        /// The can-execute check does not observe IsBusy itself; OnIsBusyChanged refreshes it
        /// instead.
        /// </summary>
        public DelegateCommand SyncCommand =>
            _syncCommand ?? (_syncCommand = new DelegateCommand(OnSync, () => !IsBusy));

        /// <summary>
        /// The outer try/finally makes cleanup run even when an inner catch returns. The handler is
        /// attached before syncing and detached in finally, so repeated syncs do not stack
        /// handlers. A null Items is replaced by an empty collection. ViKeys are synced only after
        /// all key users succeed.
        /// </summary>
        private async void OnSync()
        {
            try
            {
                try
                {
                    LogMethodStarted();

                    // Proper initial display of the loading popup's value
                    LoadingHelper.SetPercentIndication(true);
                    // Percent mode is switched on before the popup appears.
                    await LoadingHelper.ShowHideLoadingPopup(true);
                    _syncService.ItemUploaded += SyncServiceOnItemUploaded;


                    await Task.Run(async () =>
                    {
                        await _syncService.SyncAllKeyUsers(Items ?? new ObservableCollection<KeyUserVm>());
                        await _syncService.SyncViKeysInCloud();
                    });
                }
                catch (OperationCanceledException)
                {
                }
                catch (ControllerException ex) when (ex.ErrorCode == -1001)
                {
                    return;
                }
                catch (SqliteException exception)
                {
                    DisplayError(ErrorResource.DatabaseError);
                    LogError(exception);
                }
                catch (Exception exception)
                {
                    DisplayError(ErrorResource.UnknownError);
                    LogError(exception);
                }
            }
            finally
            {
                // Resets the progress to 0 so the next showing of the popup does not start at the
                // old percentage.
                LoadingHelper.SetPercentIndication(false);
                LoadingHelper.ProgressUpdated(0);
                _syncService.ItemUploaded -= SyncServiceOnItemUploaded;

                await LoadingHelper.ShowHideLoadingPopup(false);
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Only ControllerUser senders move the bar. The percentage is Math.Round(100 × Succeed /
        /// Total), with midpoints rounding to even: 3 of 8 gives 37.5 and shows 38, while 1 of 8
        /// gives 12.5 and shows 12.
        /// </summary>
        private void SyncServiceOnItemUploaded(object sender, EventArg<(int Succeed, int Total)> e)
        {
            if (sender is ControllerUser)
                LoadingHelper.ProgressUpdated((int)Math.Round((double)(100 * e.Data.Succeed) / e.Data.Total));
        }

        #endregion

        #region New key commands

        public DelegateCommand<KeyUserVm> NewKeyCommand =>
            _newKeyCommand ?? (_newKeyCommand =
                new DelegateCommand<KeyUserVm>(OnNewKey, (arg) => !IsBusy));

        /// <summary>
        /// Opens the same tabbed page as a tap, but with the settings tab preselected; a null model
        /// does nothing.
        /// </summary>
        private void OnNewKey(KeyUserVm model)
        {
            try
            {
                LogMethodStarted();

                if (model is not null)
                {
                    _navigationService.NavigateAsync(
                        "StyledTabbedPage?createTab=KeyUserDetailPage&createTab=KeyUserSettingsPage&selectedTab=KeyUserSettingsPage",
                        new NavigationParameters
                        {
                            { "KeyUserVm", model },
                            { "title", model.Fullname }
                        });
                }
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

        #endregion

        #region Selection

        /// <summary>
        /// Observes IsBusy, so the button disables automatically while an operation runs.
        /// </summary>
        public DelegateCommand SelectionModeCommand =>
            _selectionModeCommand ?? (_selectionModeCommand =
                new DelegateCommand(OnSelectionMode, () => !IsBusy)
                    .ObservesProperty(() => IsBusy));

        /// <summary>
        /// Toggles selection mode. Entering resets SelectAll through the field so
        /// OnSelectAllChanged does not run and the items' Selected flags stay as they were.
        /// Detaching before attaching keeps one handler per item. Leaving clears each item's
        /// Selected flag and detaches the handler.
        /// </summary>
        private void OnSelectionMode()
        {
            try
            {
                LogMethodStarted();

                SelectionMode = !SelectionMode;
                if (SelectionMode)
                {
                    _selectAll = false;
                    RaisePropertyChanged(nameof(SelectAll));
                    Items.ForEach(d =>
                    {
                        d.PropertyChanged -= UserPropertyChanged;
                        d.PropertyChanged += UserPropertyChanged;
                    });
                }
                else
                {
                    _selectAll = false;
                    RaisePropertyChanged(nameof(SelectAll));
                    Items.ForEach(d =>
                    {
                        d.Selected = false;
                        d.PropertyChanged -= UserPropertyChanged;
                    });
                }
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
        /// Any property change of an item, not only Selected, refreshes SelectedCount.
        /// </summary>
        private void UserPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(SelectedCount));
        }

        #endregion

        #region Apply Selection

        public DelegateCommand ApplySelectionCommand =>
            _applySelectionCommand ?? (_applySelectionCommand =
                new DelegateCommand(OnApplySelection, () => !IsBusy));

        /// <summary>
        /// Sends the ids of the selected items in Items to the group mode page under the key
        /// "KeyUsers", or shows the no-selection toast when none are selected.
        /// </summary>
        private void OnApplySelection()
        {
            try
            {
                LogMethodStarted();

                if (!CheckForAnyData())
                    return;

                _navigationService
                    .NavigateAsync("GroupModePage",
                        new NavigationParameters
                        {
                            {
                                nameof(KeyUsers), Items.Where(d => d.Selected)
                                    .Select(d => d.Id).ToArray()
                            }
                        });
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

        #endregion

        #region Clear

        /// <summary>
        /// Observes IsBusy, like the selection and group operation commands.
        /// </summary>
        public DelegateCommand ClearCommand =>
            _clearCommand ?? (_clearCommand = new DelegateCommand(OnClear, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnClear()
        {
        }
        #endregion

        #region GroupOperation

        public DelegateCommand<GroupOperationAction?> GroupOperationCommand =>
            _groupOperationCommand ?? (_groupOperationCommand =
                new DelegateCommand<GroupOperationAction?>(OnGroupOperation, arg => !IsBusy)
                    .ObservesProperty(() => IsBusy));

        /// <summary>
        /// IsBusy is set first so observing commands are disabled for the whole operation; the
        /// finally resets it after the early returns too.
        /// </summary>
        private async void OnGroupOperation(GroupOperationAction? arg)
        {
            try
            {
                IsBusy = true;
                if (!arg.HasValue)
                    return;

                if (!CheckForAnyData())
                    return;

                await using var context = _contextFactory.CreateEvvirenDbContext();
                switch (arg)
                {
                    case GroupOperationAction.Block:
                        // Each case takes a snapshot of the selected items with ToList, so later
                        // changes to Items do not affect what the helper processes.
                        await GroupOperationsHelper.Block(Items.Where(d => d.Selected).ToList(), _pageDialogService,
                            context,
                            _userDialogs);
                        break;
                    case GroupOperationAction.Unblock:
                        await GroupOperationsHelper.Unblock(Items.Where(d => d.Selected).ToList(), _pageDialogService,
                            context,
                            _userDialogs);
                        break;
                    case GroupOperationAction.Delete:
                        var itemsToRemove = Items.Where(d => d.Selected).ToList();
                        if (await GroupOperationsHelper.Delete(itemsToRemove, _pageDialogService,
                            _viKeyService, context, _userDialogs))
                        {
                            // Items are taken out of the list only when the helper reports
                            // success.
                            foreach (var itemToRemove in itemsToRemove)
                            {
                                Items.Remove(itemToRemove);
                                InitialData.Remove(itemToRemove);
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(arg), arg, null);
                }

                // Toggles selection mode; when called from selection mode this leaves it, clearing
                // every Selected flag and detaching the handlers.
                OnSelectionMode();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        /// <summary>
        /// Reloads only when the "updated" parameter is present and true. Selection mode is left
        /// first so handlers are detached from the old items before Items is replaced. The reload
        /// is started without awaiting, so base.OnNavigatedTo runs at once.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("updated", out bool updated))
            {
                if (updated)
                {
                    if (SelectionMode)
                        OnSelectionMode();
                    InitializeAsync(parameters).ConfigureAwait(false);
                }
            }

            base.OnNavigatedTo(parameters);
        }
        
        /// <summary>
        /// The base initialization runs before the busy check. A call arriving while IsBusy is set
        /// returns without loading.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            try
            {
                LogMethodStarted();

                if (IsBusy)
                    return;

                IsBusy = true;

                var watch = Stopwatch.StartNew();

                // Both queries share one context on a thread pool task. Departments are read
                // without change tracking.
                var data = await Task.Run(async () =>
                {
                    await using var context = _contextFactory.CreateEvvirenDbContext();
                    var departments = await context.Departments.AsNoTracking().ToListAsync();
                    var keyUsers = await _keyUserService.GetListKeyUsers(context);

                    return (departments, keyUsers);
                });

                // A null result keeps the previous picker entries or items instead of clearing
                // them.
                if (data.departments != null)
                {
                    PickerItems = _mapper.Map<List<DepartmentVm>>(data.departments);
                }

                if (data.keyUsers != null)
                {
                    InitialData = _mapper.Map<List<KeyUserVm>>(data.keyUsers);
                    // Items is a new collection over the mapped list, so later removals must be
                    // applied to both.
                    Items = new ObservableCollection<KeyUserVm>(InitialData);
                }

                watch.Stop();
            }
            catch (Exception exception)
            {
                LogError(exception);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        #region Helpers

        /// <summary>
        /// The updated model is not used; the whole list is reloaded, and the reload runs without
        /// being awaited.
        /// </summary>
        private void OnKeyUserUpdated(KeyUserVm model)
        {
            try
            {
                LogMethodStarted();
                InitializeAsync(null)
                    .ConfigureAwait(false);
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
        /// Returns true when any item in Items is selected; otherwise shows an error toast and
        /// returns false.
        /// </summary>
        private bool CheckForAnyData()
        {
            if (Items.Any(x => x.Selected))
                return true;

            _userDialogs.ShowErrorToast(AppResource.NoItemsSelected);
            return false;
        }

        /// <summary>
        /// SyncCommand does not observe IsBusy, so its can-execute state is refreshed here on every
        /// IsBusy change.
        /// </summary>
        protected override void OnIsBusyChanged()
        {
            SyncCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        public void Destroy()
        {
            _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
        }

        /// <summary>
        /// Keeps users whose DepartmentId equals the Id of the chosen department.
        /// </summary>
        protected override bool PickerFilter(KeyUserVm item)
        {
            return item.DepartmentId == SelectedPickerItem.Id;
        }

        /// <summary>
        /// Refreshes SelectedCount whenever the items change, because the count is read from Items.
        /// </summary>
        protected override void OnItemsChanged()
        {
            RaisePropertyChanged(nameof(SelectedCount));
        }

        #endregion
    }
}
