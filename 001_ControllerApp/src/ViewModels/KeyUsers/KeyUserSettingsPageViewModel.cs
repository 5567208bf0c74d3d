/*
 * Runs a settings page for one key user that has three key slots. Initialize fills the slots from
 * the user passed in during navigation. Tapping a slot leads to the key assignment page, and a key
 * coming back from there is saved in OnNavigatedTo. Deleting goes through a confirmation popup,
 * and submit and share send every key user to the controllers and then sync ViKeys in the cloud.
 * _keyUser and the Keys slots are shared by all handlers, and slot indexes 0 to 2 match Key1 to
 * Key3. After each local change the user is republished on KeyUserUpdatedEvent while this page's
 * own handler is briefly unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Acr.UserDialogs;
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Exceptions;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views;
using ControllerApp.Views.Popups;
using ControllerSubModule.Device;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Constants = ControllerApp.Constants.Constants;
using Prism.AppModel;
using ControllerApp.Models.Controller;

namespace ControllerApp.ViewModels.KeyUsers
{
    /// <summary>
    /// Implements IDestructible so that Destroy can remove the KeyUserUpdatedEvent subscription
    /// made in the constructor.
    /// </summary>
    public class KeyUserSettingsPageViewModel : BaseTabbedViewModel, IDestructible
    {
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IMapper _mapper;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IUserKeyService _userKeyService;
        private readonly IControllerSyncService _syncService;
        private readonly IWebApiService _webApiService;
        private readonly IViKeyService _viKeyService;
        private readonly ICustomShareFile _shareFile;
        private readonly IKeyUserService _keyUserService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// The user being edited. It stays null until Initialize receives a "KeyUserVm" parameter
        /// or an update event arrives. OnItemSelected checks it for null, and the submit, share and
        /// delete paths expect it to be set.
        /// </summary>
        private KeyUserVm _keyUser;
        private ObservableCollection<KeyVm> _keys;
        private KeyVm _selectedKey;
        private DelegateCommand<KeyVm> _itemSelected;
        private DelegateCommand<KeyVm> _deleteCommand;
        private DelegateCommand _submitCommand;
        private DelegateCommand<KeyVm> _shareCommand;

        public KeyUserSettingsPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            IMapper mapper,
            IEventAggregator eventAggregator,
            IAppSettingsService appSettingsService,
            IUserKeyService userKeyService,
            IControllerSyncService syncService,
            IWebApiService webApiService,
            IViKeyService viKeyService,
            ICustomShareFile shareFile,
            IKeyUserService keyUserService,
            IEvvirenDbContextFactory contextFactory,
            IUserDialogs userDialogs) : base(userDialogs, null)
        {
            _navigationService = navigationService;
            _pageDialogService = pageDialogService;
            _mapper = mapper;
            _eventAggregator = eventAggregator;
            _appSettingsService = appSettingsService;
            _userKeyService = userKeyService;
            _syncService = syncService;
            _webApiService = webApiService;
            _viKeyService = viKeyService;
            _shareFile = shareFile;
            _keyUserService = keyUserService;
            _contextFactory = contextFactory;
            _userDialogs = userDialogs;

            // Paired with the Unsubscribe in Destroy. When another view publishes an updated user,
            // OnKeyUserUpdated reloads the slots.
            _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);
            
            // Creates one empty placeholder per KeyNumber. Initialize depends on there being
            // exactly three, in the order Key1, Key2, Key3, because it writes stored keys back by
            // index.
            Keys = new ObservableCollection<KeyVm>()
            {
                new KeyVm() { Number = KeyNumber.Key1 },
                new KeyVm() { Number = KeyNumber.Key2 },
                new KeyVm() { Number = KeyNumber.Key3 },
            };
        }

        #region -- Public properties --

        public ObservableCollection<KeyVm> Keys
        {
            get => _keys;
            set => SetProperty(ref _keys, value);
        }

        public KeyVm SelectedKey
        {
            get => _selectedKey;
            set => SetProperty(ref _selectedKey, value);
        }

        /// <summary>
        /// ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so this command and
        /// the others are disabled while a submit or share is running.
        /// </summary>
        public DelegateCommand<KeyVm> ItemSelectedCommand =>
            _itemSelected ?? (_itemSelected = new DelegateCommand<KeyVm>(OnItemSelected, (arg) => !IsBusy)
                 .ObservesProperty(() => IsBusy));

        /// <summary>
        /// This is async void, so all failures must be caught here. The checks run in order: a user
        /// must be loaded, it must have access rights, and a binding must exist in the database for
        /// those rights. Only then does it navigate, deleting an existing key first if there is
        /// one.
        /// </summary>
        private async void OnItemSelected(KeyVm key)
        {
            try
            {
                LogMethodStarted(nameof(OnItemSelected));
                if (key == null)
                {
                    return;
                }
                
                if (_keyUser == null)
                {
                    _userDialogs.ShowErrorToast(AppResource.KeyAssignBeforeSaving);
                    return;
                }

                if (_keyUser.KeyUserAccessRightsId == null)
                {
                    _userDialogs.ShowErrorToast(ValidationResource.AccessRightsReq);
                    return;
                }

                // Creates a short-lived context only for this existence check and disposes it
                // asynchronously before any navigation happens.
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    if (!await context.Bindings.AnyAsync(d =>
                        d.KeyUserAccessRightsId == _keyUser.KeyUserAccessRightsId))
                    {
                        _userDialogs.ShowErrorToast(ValidationResource.NoAccessRightsBindingAvailable);
                        return;
                    }
                }

                // For an occupied slot the user must confirm reassignment. Navigation happens in
                // the callback, which UserKeyDelete runs only after a successful delete, so a
                // failed delete leaves the user on this page. The lambda becomes an async void
                // Action, so DeleteKey does not wait for the navigation.
                if (key.IsNotEmpty)
                {
                    if (await _pageDialogService.DisplayAlertAsync(AppResource.Waring, AppResource.ReAssignKeyText,
                        AppResource.Ok, AppResource.Cancel))
                    {
                        await DeleteKey(key, async (vm) =>
                        {
                            await _navigationService.NavigateAsync(nameof(Views.KeyUsers.KeyAssignPage),
                                new NavigationParameters()
                                {
                                    { nameof(KeyVm), vm }
                                });
                        });
                    }
                }
                else
                {
                    // Passes the slot under the name KeyVm. A KeyVm that comes back under that
                    // same parameter name is stored by OnNavigatedTo.
                    await _navigationService.NavigateAsync(nameof(Views.KeyUsers.KeyAssignPage),
                        new NavigationParameters()
                        {
                            { nameof(KeyVm), key }
                        });
                }
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnItemSelected));
            }
            finally
            {
                LogMethodEnded(nameof(OnItemSelected));
            }
        }

        public DelegateCommand<KeyVm> DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new DelegateCommand<KeyVm>(OnDelete, (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnDelete(KeyVm item)
        {
            try
            {
                LogMethodStarted(nameof(OnDelete));

                // Builds the confirmation popup. The body ends with the slot's key number in bold.
                // The callback receives true only when the action button is pressed.
                var options = new InfoActionOptions
                {
                    Title = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                Text = $"{AppResource.DeleteKey}", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                            }
                        }
                    },
                    Text = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = $"{AppResource.SureDeleteKey}\n\n", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))},
                            new Span { Text = $"{AppResource.KeyNumber}: ", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                            new Span
                            {
                                Text = $"{item.Number}\n",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                FontAttributes = FontAttributes.Bold
                            },
                        }
                    },
                    ActionButtonText = AppResource.Delete,
                    CancelButtonText = AppResource.Cancel,
                    Callback = async (value) =>
                    {
                        // The loader is shown even when the user cancels, and the finally hides it
                        // on every path.
                        try
                        {
                            ShowLoader();
                            if (value)
                            {
                                await DeleteKey(item);
                            }
                        }
                        finally
                        {
                            HideLoader();
                        }
                    }
                };

                // The popup's callback does the actual deletion later, outside this try block.
                // DeleteKey catches its own exceptions for that reason.
                await _navigationService.NavigateAsync(nameof(InfoActionPopup), ("InfoActionOptions", options));
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnDelete));
            }
            finally
            {
                LogMethodEnded(nameof(OnDelete));
            }
        }

        public DelegateCommand SubmitCommand =>
            _submitCommand ?? (_submitCommand = new DelegateCommand(OnSubmit, () => !IsBusy)
                .ObservesProperty(() => IsBusy));

        private async void OnSubmit()
        {
            try
            {
                LogMethodStarted(nameof(OnSubmit));
                // Sets busy first so every command is disabled. The progress handler attached here
                // is detached in the finally, so repeated submits do not stack handlers.
                IsBusy = true;
                LoadingHelper.SetPercentIndication(true);
                await LoadingHelper.ShowHideLoadingPopup(true);
                _syncService.ItemUploaded += SyncServiceOnItemUploaded;

                // As for sharing a ViKey: all other users with this page's copy of the user, since
                // the controllers receive the full user list.
                var items = _mapper.Map<List<KeyUserVm>>(await _keyUserService.GetListKeyUsers(d => d.Id != _keyUser.Id));
                // Appends the page's in-memory user after leaving out the stored copy with the
                // same Id, so it appears in the list exactly once.
                items.Add(_keyUser);

                // Runs both syncs off the UI thread and in sequence. Key users go to the
                // controllers first, then ViKeys are synced in the cloud.
                await Task.Run(async () =>
                {
                    await _syncService.SyncAllKeyUsers(items);
                    await _syncService.SyncViKeysInCloud();
                });

                // Unsubscribing around Publish stops this instance from receiving its own event.
                // If it did, OnKeyUserUpdated would rerun Initialize on the page that has just
                // changed. The same three-step pattern appears after every local change.
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Publish(_keyUser);
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);
            }
            catch (OperationCanceledException)
            {
            }
            catch (ControllerException e) when (e.ErrorCode == -1001)
            {
            }
            catch (Exception e)
            {
                // Only other failures are logged. Cancellation and a ControllerException with
                // error code -1001 end silently, without a log or a message.
                LogError(e, nameof(OnSubmit));
            }
            finally
            {
                // Clears the percent mode and resets progress to 0 for the next use, then detaches
                // the handler, closes the popup and clears IsBusy, which re-enables the commands.
                LoadingHelper.SetPercentIndication(false);
                LoadingHelper.ProgressUpdated(0);
                _syncService.ItemUploaded -= SyncServiceOnItemUploaded;
                await LoadingHelper.ShowHideLoadingPopup(false);
                IsBusy = false;
                LogMethodEnded(nameof(OnSubmit));
            }
        }

        public DelegateCommand<KeyVm> ShareCommand =>
            _shareCommand ?? (_shareCommand = new DelegateCommand<KeyVm>(OnShareViKey, (arg) => !IsBusy)
                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// A user marked LastSavedOffline has to be synced to the controllers before its ViKey can
        /// be shared. The user may decline, which ends the method. Otherwise the key file is
        /// prepared, written to a temporary path and handed to the share sheet.
        /// </summary>
        private async void OnShareViKey(KeyVm key)
        {
            try
            {
                LogMethodStarted(nameof(OnShareViKey));
                IsBusy = true;

                if (_keyUser.LastSavedOffline)
                {
                    if (!await _pageDialogService.DisplayAlertAsync(AppResource.Waring, "You cant share ViKey if user is not synced to controller", AppResource.Synchronize, AppResource.Cancel))
                    {
                        return;
                    }

                    // Any failure in this sync returns before the key is prepared, so nothing is
                    // shared. The outer finally still clears IsBusy and hides the loader shown
                    // here.
                    try
                    {
                        ShowLoader();
                        var items = _mapper.Map<List<KeyUserVm>>(await _keyUserService.GetListKeyUsers(d => d.Id != _keyUser.Id));
                        items.Add(_keyUser);

                        LoadingHelper.SetPercentIndication(true);
                        _syncService.ItemUploaded += SyncServiceOnItemUploaded;

                        await Task.Run(async () =>
                        {
                            await _syncService.SyncAllKeyUsers(items ?? new List<KeyUserVm>());
                            await _syncService.SyncViKeysInCloud();
                        });

                        _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
                        _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Publish(_keyUser);
                        _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (ControllerException e) when (e.ErrorCode == -1001)
                    {
                        return;
                    }
                    catch (Exception e)
                    {
                        LogError(e, nameof(OnShareViKey));
                        return;
                    }
                    finally
                    {
                        LoadingHelper.SetPercentIndication(false);
                        LoadingHelper.ProgressUpdated(0);
                        _syncService.ItemUploaded -= SyncServiceOnItemUploaded;
                    }
                }
                
                // Asks the service for the key's bytes by the slot's Id. That Id comes from
                // Initialize's mapping or from the Id assigned in OnNavigatedTo. A null result is
                // reported as an unknown error.
                var mStream = await _viKeyService.PrepareViKey(key.Id);
                if (mStream == null)
                {
                    DisplayError(ControllerSubModule.Resources.ErrorResource.UnknownError);
                    return;
                }

                // Writes to one fixed temporary path, replacing whatever was written by the
                // previous share, then passes that file to the platform share sheet.
                await File.WriteAllBytesAsync(Constants.Constants.TempViKeyFilePath, mStream);
                _shareFile.ShareLocalFile(Constants.Constants.TempViKeyFilePath, "ViKey", "");
            }
            catch (ServiceException e)
            {
                // A ServiceException's message is shown to the user as a toast. Other exceptions
                // are logged and shown as a generic error alert.
                _userDialogs.ShowErrorToast(e.Message);
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnShareViKey));
                DisplayError(ControllerSubModule.Resources.ErrorResource.UnknownError);
            }
            finally
            {
                IsBusy = false;
                HideLoader();
                LogMethodEnded(nameof(OnShareViKey));
            }
        }

        /// <summary>
        /// Handles a key coming back from the assignment page. The key is linked to the current
        /// user, stored through AddKey, and given the Id read from the mapped entity after the add.
        /// It then replaces any key with the same number in the user's list and is published to
        /// other views. Nothing happens if no user is loaded.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(nameof(KeyVm), out KeyVm key) && _keyUser != null)
            {
                key.KeyUserId = _keyUser.Id;

                _keyUser.LastSavedOffline = _keyUser.DbEntity.LastSavedOffline = true; // to show menu sync

                var mapped = _mapper.Map<UserKey>(key);
                await _userKeyService.AddKey(mapped);
                key.Id = mapped.Id;

                // The user's key list may be null for a user that has no keys yet.
                _keyUser.Keys ??= new List<UserKey>();
                // Keeps at most one key per number. For example, if the list holds Key1 and Key2
                // and a new Key2 arrives, the old Key2 is removed and the new one added, so the
                // count stays at two.
                if (_keyUser.Keys.Any(d => d.Number == mapped.Number))
                {
                    _keyUser.Keys.Remove(_keyUser.Keys.FirstOrDefault(d => d.Number == mapped.Number));
                }
                _keyUser.Keys.Add(mapped);

                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Publish(_keyUser);
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);
            }

            base.OnNavigatedTo(parameters);
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// Takes the user from the "KeyUserVm" parameter when present and otherwise keeps the
        /// current _keyUser. OnKeyUserUpdated relies on that when it passes empty parameters. Each
        /// stored key is mapped into the slot for its number. Slots whose number has no stored key
        /// are left as they are, not reset.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(Initialize));
                IsBusy = true;

                if (parameters.ContainsKey("KeyUserVm"))
                {
                    parameters.TryGetValue("KeyUserVm", out _keyUser);
                }

                // Skips the mapping when there are no stored keys, or when the slot collection is
                // not the three-item layout that the indexes below assume.
                if (_keyUser?.Keys != null
                    && _keyUser.Keys.Any()
                    && Keys != null
                    && Keys.Count == 3)
                {
                    foreach (var key in _keyUser.Keys)
                    {
                        switch (key.Number)
                        {
                            case KeyNumber.Key1:
                                Keys[0] = _mapper.Map<KeyVm>(key);
                                break;
                            case KeyNumber.Key2:
                                Keys[1] = _mapper.Map<KeyVm>(key);
                                break;
                            case KeyNumber.Key3:
                                Keys[2] = _mapper.Map<KeyVm>(key);
                                break;
                        }
                    }
                }
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded(nameof(Initialize));
            }

            // Runs after the finally, so the base class is initialized even when the user or key
            // mapping threw.
            base.Initialize(parameters);
        }

        /// <summary>
        /// Swaps in the published user and rebuilds the slots from it. A null payload is ignored
        /// and keeps the current user.
        /// </summary>
        private void OnKeyUserUpdated(KeyUserVm obj)
        {
            try
            {
                LogMethodStarted(nameof(OnKeyUserUpdated));
                if (obj == null)
                {
                    return;
                }

                _keyUser = obj;
                Initialize(new NavigationParameters());
            }
            catch (Exception e)
            {
                LogError(e, nameof(OnKeyUserUpdated));
            }
            finally
            {
                LogMethodEnded(nameof(OnKeyUserUpdated));
            }
        }

        #endregion

        public void Destroy()
        {
            _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
        }
        
        /// <summary>
        /// A ViKey needs cloud mode. It is deleted in the cloud first, and the local record is
        /// deleted only if that succeeds. All other key types are deleted locally at once.
        /// Cancellation and a ControllerException with error code -1001 return silently and other
        /// errors are logged. Nothing is rethrown, so the only sign of success is the callback
        /// being run.
        /// </summary>
        private async Task DeleteKey(KeyVm key, Action<KeyVm> callback = null)
        {
            try
            {
                LogMethodStarted(nameof(DeleteKey));
                switch (key.Type)
                {
                    case UserKeyType.ViKey:
                        if (!_appSettingsService.IsCloud)
                        {
                            await _pageDialogService.DisplayAlertAsync(ControllerSubModule.Resources.ErrorResource.Warning,
                                ControllerSubModule.Resources.ErrorResource.CloudUnavailable,
                                AppResource.Ok);
                            return;
                        }

                        if (await _viKeyService.DeleteViKey(key))
                        {
                            await UserKeyDelete(key, callback);
                        }
                        else
                        {
                            await _pageDialogService.DisplayAlertAsync(AppResource.Waring,
                                ControllerSubModule.Resources.ErrorResource.DeleteError,
                                AppResource.Ok);
                        }
                        break;

                    default:
                        await UserKeyDelete(key, callback);
                        break;
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (ControllerException e) when (e.ErrorCode == -1001)
            {
                return;
            }
            catch (Exception e)
            {
                LogError(e, nameof(DeleteKey));
            }
            finally
            {
                LogMethodEnded(nameof(DeleteKey));
            }
        }

        /// <summary>
        /// On a successful delete the slot is cleared, and the key is removed from the user's list
        /// by number. The change is published with the same unsubscribe pattern, and then the
        /// callback receives the cleared slot. If the service reports failure, only an alert is
        /// shown and nothing else changes.
        /// </summary>
        private async Task UserKeyDelete(KeyVm key, Action<KeyVm> callback)
        {
            if (await _userKeyService.Delete(key.Id))
            {
                key.ClearKey();
                // Removing the last key also removes the user from the controller.
                if (Keys.All(x => !x.IsNotEmpty))
                {
                    await _syncService.DeleteUser(_keyUser);
                }
                _keyUser.Keys = _keyUser.Keys.Where(x => x.Number != key.Number).ToList();

                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Publish(_keyUser);
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);

                callback?.Invoke(key);
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync(AppResource.Waring,
                    ControllerSubModule.Resources.ErrorResource.DeleteError,
                    AppResource.Ok);
            }
        }
        
        /// <summary>
        /// Only uploads whose sender is a ControllerUser move the bar, as a rounded percentage of
        /// item1 out of item2. Math.Round rounds halves to even, so 1 of 8 gives 12.5 and shows 12.
        /// </summary>
        private void SyncServiceOnItemUploaded(object sender, EventArg<(int item1, int item2)> e)
        {
            if (sender is ControllerUser)
            {
                LoadingHelper.ProgressUpdated((int)Math.Round((double)(100 * e.Data.item1) / e.Data.item2));
            }
        }

        /// <summary>
        /// Shows a warning alert without awaiting it, so callers continue before the alert is
        /// dismissed.
        /// </summary>
        public override void DisplayError(string error)
        {
            _pageDialogService.DisplayAlertAsync(AppResource.Waring, error, AppResource.Ok);
        }
    }
}
