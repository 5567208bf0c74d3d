/*
 * Backs a group-edit page that applies the same changes to a batch of key users, chosen either as
 * every member of a parent department or as a list of ids passed in navigation. InitializeAsync
 * loads the batch. The picker commands open a shared picker page whose callbacks set a selected
 * value plus an "unlocked" flag for each field. OnOk writes only the unlocked fields, plus Apb
 * when it is not null, into each user and its database entity, commits, and can then sync all key
 * users to the controller with progress shown. DeleteAll passes the batch to a helper and
 * navigates back when it succeeds.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Models.Common;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Device;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ControllerApp.ViewModels.KeyUsers
{
    /// <summary>
    /// Every field edited here has two parts: a value and an "unlocked" flag. OnOk writes a field
    /// to the users only when its flag is true, so a locked field leaves the stored values as they
    /// are.
    /// </summary>
    public class GroupModePageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IKeyUserService _keyUserService;
        private readonly IMapper _mapper;
        private readonly IControllerSyncService _syncService;
        private readonly IViKeyService _keyService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Set from the "ParentItem" navigation parameter. When present, the batch is that
        /// department's users and the department picker is turned off through WithParent.
        /// </summary>
        private DepartmentVm _parentItem;
        /// <summary>
        /// Ids read from the navigation parameter keyed "KeyUsers". Used only when no parent item
        /// was passed.
        /// </summary>
        private int[] _userIds;

        private bool _isValidDateUnlocked;
        private bool _isKeyTypeUnlocked;
        private bool _isBlockUnlocked;
        private bool _isDepartmentsUnlocked;
        private bool _isAccessRightsUnlocked;

        private string _pageTitle;
        private int _usersCount;

        private DepartmentVm _selectedDepartment;
        private KeyTypeVm _selectedKeyType;
        private KeyUserAccessRightsVm _selectedAccessRights;
        private List<KeyUserVm> _keyUsers;
        private bool _blocked;

        /// <summary>
        /// Tri-state: null means antipassback is left unchanged, while true or false is written to
        /// every user in OnOk.
        /// </summary>
        private bool? _apb;
        /// <summary>
        /// Defaults to one year from today, so unlocking the date without picking one gives users a
        /// one-year expiry.
        /// </summary>
        private DateTime _dateEnd = DateTime.Today.AddYears(1);
        /// <summary>
        /// When false, OnOk writes a null end date, which removes the expiry instead of setting
        /// one.
        /// </summary>
        private bool _dateEndActive = true;

        #region Constructor

        public GroupModePageViewModel(INavigationService navigationService,
                                      IPageDialogService pageDialogService,
                                      IKeyUserService keyUserService,
                                      IMapper mapper,
                                      IControllerSyncService syncService,
                                      IViKeyService keyService,
                                      IEvvirenDbContextFactory contextFactory,
                                      IUserDialogs userDialogs)
            : base(userDialogs)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _keyUserService = keyUserService;
            _mapper = mapper;
            _syncService = syncService;
            _keyService = keyService;
            _contextFactory = contextFactory;
            _userDialogs = userDialogs;
        }

        #endregion

        #region Properties

        public bool IsValidDateUnlocked
        {
            get => _isValidDateUnlocked;
            set => SetProperty(ref _isValidDateUnlocked, value);
        }

        public bool IsKeyTypeUnlocked
        {
            get => _isKeyTypeUnlocked;
            // Also notifies SelectedKeyTypeText, because that text shows "Disabled" while the
            // field is locked.
            set => SetProperty(ref _isKeyTypeUnlocked, value, () => RaisePropertyChanged(nameof(SelectedKeyTypeText)));
        }

        public bool IsBlockUnlocked
        {
            get => _isBlockUnlocked;
            set => SetProperty(ref _isBlockUnlocked, value);
        }

        public bool IsDepartmentsUnlocked
        {
            get => _isDepartmentsUnlocked;
            set => SetProperty(ref _isDepartmentsUnlocked, value, () => RaisePropertyChanged(nameof(SelectedDepartmentText)));
        }

        public bool IsAccessRightsUnlocked
        {
            get => _isAccessRightsUnlocked;
            set => SetProperty(ref _isAccessRightsUnlocked, value, () => RaisePropertyChanged(nameof(SelectedAccessRightsText)));
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public int UsersCount
        {
            get => _usersCount;
            set => SetProperty(ref _usersCount, value);
        }

        public DepartmentVm SelectedDepartment
        {
            get => _selectedDepartment;
            set => SetProperty(ref _selectedDepartment, value, () => RaisePropertyChanged(nameof(SelectedDepartmentText)));
        }

        public string SelectedDepartmentText
        {
            get
            {
                // A locked field shows Disabled. An unlocked field with no selection shows NotSet,
                // which is the "All" picker entry and makes OnOk write null.
                if (IsDepartmentsUnlocked is false) return AppResource.Disabled;
                return SelectedDepartment is null ? AppResource.NotSet : SelectedDepartment.Name;
            }
        }

        public KeyTypeVm SelectedKeyType
        {
            get => _selectedKeyType;
            set => SetProperty(ref _selectedKeyType, value, () => RaisePropertyChanged(nameof(SelectedKeyTypeText)));
        }

        public string SelectedKeyTypeText
        {
            get
            {
                if (IsKeyTypeUnlocked is false) return AppResource.Disabled;
                return SelectedKeyType is null ? AppResource.NotSet : SelectedKeyType.Name;
            }
        }

        public KeyUserAccessRightsVm SelectedAccessRights
        {
            get => _selectedAccessRights;
            set => SetProperty(ref _selectedAccessRights, value, () => RaisePropertyChanged(nameof(SelectedAccessRightsText)));
        }

        public string SelectedAccessRightsText
        {
            get
            {
                if (IsAccessRightsUnlocked is false) return AppResource.Disabled;
                return SelectedAccessRights is null ? AppResource.NotSet : SelectedAccessRights.Name;
            }
        }

        public DateTime DateEnd
        {
            get => _dateEnd;
            set => SetProperty(ref _dateEnd, value);
        }

        public bool DateEndActive
        {
            get => _dateEndActive;
            set => SetProperty(ref _dateEndActive, value);
        }

        public List<KeyUserVm> KeyUsers { get => _keyUsers; set => SetProperty(ref _keyUsers, value); }

        public bool Blocked
        {
            get => _blocked;
            set => SetProperty(ref _blocked, value);
        }

        /// <summary>
        /// True when the page was opened for a department. DepartmentsCommand observes this so the
        /// department can't be changed.
        /// </summary>
        public bool WithParent => _parentItem is not null;

        public bool? Apb
        {
            get => _apb;
            set => SetProperty(ref _apb, value);
        }
        #endregion

        #region Commands

        private DelegateCommand _okCommand;
        /// <summary>
        /// The command is disabled while IsBusy. ObservesProperty re-evaluates it whenever IsBusy
        /// changes, which blocks double taps during the save.
        /// </summary>
        public DelegateCommand OkCommand => _okCommand ??= new DelegateCommand(OnOk, () => !IsBusy)
            .ObservesProperty(() => IsBusy);

        private async void OnOk()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                // Stops with a toast if nothing would change. The return still runs the finally
                // block but skips the GoBackAsync at the end, so the page stays open.
                if (IsKeyTypeUnlocked is false
                    && IsAccessRightsUnlocked is false
                    && IsBlockUnlocked is false
                    && IsValidDateUnlocked is false
                    && IsDepartmentsUnlocked is false
                    && Apb is null)
                {
                    _userDialogs.ShowErrorToast(AppResource.NoDataToChange);
                    return;
                }

                if (KeyUsers?.Count > 0)
                {
                    // One context is shared by all updates, so a single CommitAsync saves the
                    // whole batch together.
                    await using (var context = _contextFactory.CreateEvvirenDbContext())
                    {
                        foreach (var user in KeyUsers)
                        {
                            if (IsValidDateUnlocked)
                            {
                                // Each change is written to both the view model and its DbEntity,
                                // so the in-memory list and the row saved by Update agree.
                                user.DbEntity.DateEnd = user.DateEnd =
                                    DateEndActive ? DateEnd : null;
                            }

                            if (IsKeyTypeUnlocked)
                            {
                                // SelectedKeyType is dereferenced without a null check. The key
                                // type picker offers no "All" entry, so an unlocked key type
                                // normally comes with a picked value.
                                user.KeyType = user.DbEntity.KeyType = SelectedKeyType.Code;
                            }

                            if (IsDepartmentsUnlocked)
                            {
                                // A null here comes from the "All" picker entry, which makes every
                                // user's department null.
                                user.DepartmentId = user.DbEntity.DepartmentId = SelectedDepartment?.Id;
                            }

                            if (IsAccessRightsUnlocked)
                            {
                                user.KeyUserAccessRightsId = user.DbEntity.KeyUserAccessRightsId =
                                    SelectedAccessRights?.Id;
                            }

                            if (IsBlockUnlocked)
                            {
                                // The UI exposes Blocked, but the entity stores IsActive, so the
                                // value is inverted. For example, Blocked = true writes IsActive =
                                // false.
                                user.IsActive = user.DbEntity.IsActive = !Blocked;
                            }

                            if (Apb is not null)
                            {
                                user.Antipassback = user.DbEntity.Antipassback = Apb.Value;
                            }

                            // Every edited user is flagged as saved offline, whatever fields
                            // changed.
                            user.LastSavedOffline = user.DbEntity.LastSavedOffline = true;

                            // Navigation properties are cleared before Update because EF Core's
                            // Update also starts tracking entities reachable through them.
                            user.DbEntity.ClearNavigationProperties();
                            context.KeyUsers.Update(user.DbEntity);
                        }

                        await context.CommitAsync();
                    }

                    // The sync runs only if the user accepts this prompt. Either way, the method
                    // then navigates back with the "updated" query.
                    if (await _pageDialogService.DisplayAlertAsync(AppResource.Success,
                            $"{AppResource.DataSaved}\n{AppResource.SyncUsersQuestion}",
                            AppResource.Ok, AppResource.Cancel))
                    {
                        // The sync reloads all key users from the service, not just the edited
                        // batch.
                        var items = _mapper.Map<List<KeyUserVm>>(await _keyUserService.GetListKeyUsers());

                        LoadingHelper.SetPercentIndication(true);
                        // The handler is attached only for this sync and detached in finally.
                        // Detaching a handler that was never attached has no effect.
                        _syncService.ItemUploaded += SyncServiceOnItemUploaded;
                        // Both sync calls run on a thread-pool task and are awaited in order, so
                        // cloud key sync starts only after the user sync finishes.
                        await Task.Run(async () =>
                        {
                            await _syncService.SyncAllKeyUsers(items ?? new List<KeyUserVm>());
                            await _syncService.SyncViKeysInCloud();
                        });
                    }
                }
                else
                {
                    _userDialogs.ShowErrorToast(AppResource.UsersNotExist);
                    return;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ControllerException e) when (e.ErrorCode == -1001)
            {
            }
            catch (Exception e)
            {
                LogError(e);
                return;
            }
            finally
            {
                // The percent indicator and progress are reset whether or not a sync ran, so the
                // shared loader doesn't keep a stale value.
                LoadingHelper.SetPercentIndication(false);
                LoadingHelper.ProgressUpdated(0);

                _syncService.ItemUploaded -= SyncServiceOnItemUploaded;
                HideLoader();
            }

            await _navigationService.GoBackAsync(Constants.Constants.UpdatedTrueNavQuery);
            LogMethodEnded();
        }

        /// <summary>
        /// Progress events from other senders are ignored. Data is (done, total); for example, (3,
        /// 8) gives 300 / 8.0 = 37.5, which Math.Round rounds to 38.
        /// </summary>
        private void SyncServiceOnItemUploaded(object sender, Xamarin.Forms.Internals.EventArg<(int, int)> e)
        {
            if (sender is ControllerUser)
            {
                LoadingHelper.ProgressUpdated((int)Math.Round((100 * e.Data.Item1) / (double)e.Data.Item2));
            }
        }

        private DelegateCommand _accessRightsCommand;

        public DelegateCommand AccessRightsCommand =>
            _accessRightsCommand ??= new DelegateCommand(OnAccessRights, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        private async void OnAccessRights()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    // The query runs through Task.Run and the context is disposed only after the
                    // picker page has been navigated to.
                    var entities = await Task.Run(() => context.KeyUsersAccessRights.ToListAsync());
                    var accessRights = _mapper.Map<List<KeyUserAccessRightsVm>>(entities);

                    // The list offers Disabled and All entries plus one per access-rights record.
                    // The current selection is found with AccessRightsPredicate.
                    await ShowPickerPage(AppResource.AccessRights,
                        accessRights.Select(d => new PickerItem { Data = d, Text = d.Name }).ToList(),
                        AccessRightsPicked, AccessRightsPredicate);
                }
            }
            catch (Exception e)
            {
                LogError(e);
                return;
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _departmentsCommand;
        /// <summary>
        /// Disabled when the page was opened for a parent department, because that department is
        /// fixed by InitializeAsync.
        /// </summary>
        public DelegateCommand DepartmentsCommand => _departmentsCommand ??= new DelegateCommand(OnDepartments, () => !IsBusy && !WithParent)
            .ObservesProperty(() => IsBusy)
            .ObservesProperty(() => WithParent);

        private async void OnDepartments()
        {
            try
            {
                ShowLoader();
                LogMethodStarted();
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    var entities = await Task.Run(() => context.Departments.ToListAsync());
                    var departments = _mapper.Map<List<DepartmentVm>>(entities);

                    await ShowPickerPage(AppResource.Departments,
                        departments.Select(d => new PickerItem { Data = d, Text = d.Name }).ToList(),
                        DepartmentPicked, DepartmentPredicate);
                }
            }
            catch (Exception e)
            {
                LogError(e);
                return;
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _keyTypeCommand;
        public DelegateCommand KeyTypeCommand => _keyTypeCommand ??= new DelegateCommand(OnKeyType, () => !IsBusy)
            .ObservesProperty(() => IsBusy);

        private async void OnKeyType()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                // Options come from every KeyType enum value, not from the database. Passing false
                // leaves out the "All" entry, so only Disabled or a concrete type can be chosen.
                var types = Enum.GetValues(typeof(KeyType)).Cast<KeyType>().ToList();
                await ShowPickerPage(AppResource.KeyIdTypes,
                    types.Select(d => new PickerItem { Data = new KeyTypeVm(d), Text = d.ToTextResource() }).ToList(),
                    KeyTypePicked, KeyTypePredicate, false);
            }
            catch (Exception e)
            {
                LogError(e);
                return;
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _deleteAllCommand;
        public DelegateCommand DeleteAllCommand =>
            _deleteAllCommand ??= new DelegateCommand(DeleteAll, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        private async void DeleteAll()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    // Confirmation and deletion are handled by the helper. The page navigates back
                    // only when it returns true.
                    if (await GroupOperationsHelper.Delete(KeyUsers, _pageDialogService, _keyService, context, _userDialogs))
                    {
                        await _navigationService.GoBackAsync(Constants.Constants.UpdatedTrueNavQuery);
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e);
                return;
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _apbCommand;

        public DelegateCommand ApbCommand => _apbCommand ??= new DelegateCommand(OnApb, () => !IsBusy)
            .ObservesProperty(() => IsBusy);

        private async void OnApb()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                // Offers only Disabled, ON and OFF. Disabled maps to a null Apb, which leaves
                // antipassback unchanged.
                await ShowPickerPage(AppResource.Antipassback,
                    new List<PickerItem>
                    {
                        new() { Text = AppResource.ON, Data = true },
                        new() { Text = AppResource.OFF, Data = false }
                    }, ApbPicked, ApbPredicate, false);
            }
            catch (Exception e)
            {
                LogError(e);
                return;
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }

        }
        #endregion

        #region Overrides

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            try
            {
                LogMethodStarted();
                // Returns without loading if a load is already in progress. The finally block
                // still resets IsBusy to false.
                if (IsBusy)
                    return;

                parameters.TryGetValue("ParentItem", out _parentItem);
                parameters.TryGetValue(nameof(KeyUsers), out _userIds);
                IsBusy = true;
                PageTitle = !string.IsNullOrEmpty(_parentItem?.Name)
                    ? _parentItem.Name
                    : AppResource.GroupOperationMode;

                // A parent department takes priority over any id list. Its department is
                // preselected and unlocked, so OnOk reassigns all its users to the same department
                // unless the field is changed.
                if (_parentItem is not null)
                {
                    SelectedDepartment = _parentItem;
                    IsDepartmentsUnlocked = true;
                    // WithParent is computed, so it is raised by hand so DepartmentsCommand
                    // re-checks whether it can run.
                    RaisePropertyChanged(nameof(WithParent));
                    KeyUsers = _mapper.Map<List<KeyUserVm>>(
                        await Task.Run(() =>
                            _keyUserService.GetListKeyUsers(d => d.DepartmentId == _parentItem.Id)));

                    UsersCount = KeyUsers.Count;
                }
                else
                {
                    // With no parent and no ids, KeyUsers stays null and UsersCount is 0. OnOk
                    // then shows the UsersNotExist toast.
                    if (_userIds is not null
                        && _userIds.Any())
                    {
                        KeyUsers = _mapper.Map<List<KeyUserVm>>(
                            await Task.Run(() =>
                                _keyUserService.GetListKeyUsers(d => _userIds.Contains(d.Id))));

                        UsersCount = KeyUsers.Count;
                    }
                    else
                    {
                        UsersCount = 0;
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }

            LogMethodEnded();
        }

        #endregion

        #region Utils

        /// <summary>
        /// The out arguments write straight into the backing fields, bypassing SetProperty. Only
        /// SelectedAccessRightsText is notified, through the callback.
        /// </summary>
        private void AccessRightsPicked(PickerItem item)
        {
            GenericPicked(item, out _selectedAccessRights, out _isAccessRightsUnlocked,
                () => RaisePropertyChanged(nameof(SelectedAccessRightsText)));
        }

        private bool AccessRightsPredicate(PickerItem d)
        {
            return GenericPredicate(d, SelectedAccessRights, IsAccessRightsUnlocked);
        }

        private void DepartmentPicked(PickerItem item)
        {
            GenericPicked(item, out _selectedDepartment, out _isDepartmentsUnlocked,
                () => RaisePropertyChanged(nameof(SelectedDepartmentText)));
        }

        private bool DepartmentPredicate(PickerItem d)
        {
            return GenericPredicate(d, SelectedDepartment, IsDepartmentsUnlocked);
        }

        private void KeyTypePicked(PickerItem item)
        {
            GenericPicked(item, out _selectedKeyType, out _isKeyTypeUnlocked,
                () => RaisePropertyChanged(nameof(SelectedKeyTypeText)));
        }

        private void ApbPicked(PickerItem item)
        {
            // Disabled is recognised by Equals against a fresh DisabledItem, so the check depends
            // on PickerItem's equality rather than on reference identity.
            if (item.Equals(PickerItem.DisabledItem()))
            {
                Apb = null;
                RaisePropertyChanged(nameof(Apb));
                return;
            }

            if (item.Data is bool b)
            {
                Apb = b;
            }
        }

        private bool ApbPredicate(PickerItem d)
        {
            // Matches Disabled when Apb is null, otherwise the entry whose bool Data equals Apb.
            // This marks the current choice when the picker opens.
            return d.Equals(PickerItem.DisabledItem()) && Apb is null
                   || d.Data is bool b && b == Apb;
        }

        private bool KeyTypePredicate(PickerItem d)
        {
            return GenericPredicate(d, SelectedKeyType, IsKeyTypeUnlocked);
        }


        /// <summary>
        /// Maps a picker choice to a field state. Disabled gives locked with no value. All gives
        /// unlocked with a null value, which OnOk writes as null. Any other entry gives unlocked
        /// with its Data cast to T, or null if the cast fails. Each path ends by raising the
        /// field's text property.
        /// </summary>
        private void GenericPicked<T>(PickerItem item, out T selectedItem, out bool unlockedProperty,
            Action raisePropertyChanged) where T : class
        {
            if (item.Equals(PickerItem.DisabledItem()))
            {
                unlockedProperty = false;
                selectedItem = null;
                raisePropertyChanged();
                return;
            }

            unlockedProperty = true;
            if (item.Equals(PickerItem.AllItem()))
            {
                selectedItem = null;
                raisePropertyChanged();
                return;
            }

            selectedItem = item.Data as T;
            raisePropertyChanged();
        }

        /// <summary>
        /// Decides which picker entry starts out selected. Disabled matches a locked field with no
        /// value, All matches an unlocked field with no value, and any other entry matches when its
        /// Data equals the current item under T's Equals.
        /// </summary>
        private bool GenericPredicate<T>(PickerItem d, T item, bool unlockedProperty)
        {
            if (d.Equals(PickerItem.DisabledItem())
                && item is null
                && !unlockedProperty)
            {
                return true;
            }

            if (d.Equals(PickerItem.AllItem()) && item is null && unlockedProperty)
            {
                return true;
            }

            // A locked field that still holds a value can match its data entry here, because the
            // first check requires item to be null.
            return d.Data is T department
                   && department.Equals(item);
        }

        /// <summary>
        /// Each caller builds a new list, so the inserts below change only that list. Disabled
        /// always sits at index 0 and All at index 1 when withAll is true.
        /// </summary>
        private async Task ShowPickerPage(string title, List<PickerItem> collection,
            Action<PickerItem> picked, Predicate<PickerItem> match, bool withAll = true)
        {
            var options = new PickerSelectionOptions(title)
            {
                Items = collection,
                ItemPicked = picked
            };

            options.Items.Insert(0, PickerItem.DisabledItem());
            if (withAll)
            {
                options.Items.Insert(1, PickerItem.AllItem());
            }

            // Find returns the first entry that matches, or null, in which case the picker opens
            // with nothing selected.
            options.SelectedItem = options.Items.Find(match);
            // The options object carries the ItemPicked callback, so the chosen value comes back
            // through the *Picked methods rather than through this await.
            await _navigationService.NavigateAsync("PickerSelectionPage",
                ("Options", options));
        }

        #endregion

    }
}
