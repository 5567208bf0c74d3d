/*
 * Edits an existing key user or creates a new one. InitializeAsync fills the form from a passed
 * KeyUserVm and loads its department and access rights from the database. The picker commands
 * navigate away, and the chosen values come back through OnNavigatedTo. OnSave validates the form,
 * checks the limit for new users, copies the fields onto the entity, assigns a free remote id,
 * then inserts or updates and publishes events. The field _keyUser is the shared state: when it is
 * null, the next save creates a row. Destroy must run to drop the access-right deletion
 * subscription and dispose the picked image.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using ControllerSubModule.Resources;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using XamBasePacket.Helpers;
using KeyUser = ControllerApp.Entities.KeyUser;


namespace  ControllerApp.ViewModels.KeyUsers
{
    public class KeyUserDetailPageViewModel : BaseTabbedViewModel, IDestructible
    {
        /// <summary>
        /// The user being edited, or null when creating or after Clone. After each save it is
        /// replaced by a mapping of the saved entity, so further saves edit that same entity.
        /// </summary>
        private KeyUserVm _keyUser;
        private readonly INavigationService _navigationService;
        private readonly IMapper _mapper;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEvvirenLimitsProvider _limitsProvider;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IUserDialogs _userDialogs;

        /// <summary>
        /// Set only after a successful commit and handed back as the "updated" navigation parameter
        /// when leaving the page.
        /// </summary>
        private bool _updated;

        /// <summary>
        /// Photo picked during this visit. Its Url is written to the entity only on save, and its
        /// Data stream is disposed in Destroy.
        /// </summary>
        private ImagePickerHelper.FileItem _selectedImage;

        public KeyUserDetailPageViewModel(INavigationService navigationService,
            IMapper mapper,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            IAppSettingsService appSettingsService,
            IEvvirenLimitsProvider limitsProvider,
            IEvvirenDbContextFactory contextFactory,
            IUserDialogs userDialogs) : base(userDialogs, null)
        {
            _navigationService = navigationService;
            _mapper = mapper;
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
            _appSettingsService = appSettingsService;
            _limitsProvider = limitsProvider;
            _contextFactory = contextFactory;
            _userDialogs = userDialogs;
            // Paired with the Unsubscribe in Destroy. It clears the chosen access rights when that
            // entry is deleted elsewhere.
            eventAggregator.GetEvent<AccessRightDeletedEvent>().Subscribe(OnAccessRightRemoved);
        }

        #region -- Public properties --

        private ImageSource _userImage;

        public ImageSource UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        private string _name;

        /// <summary>
        /// Name
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "NameReq")]
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private string _surname;

        /// <summary>
        /// Surname
        /// </summary>
        public string Surname
        {
            get => _surname;
            set => SetProperty(ref _surname, value);
        }

        private string _phone;

        /// <summary>
        /// Phone
        /// </summary>
        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        private string _email;

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// Defaults to one year after today. This value is kept for new users and for existing
        /// users whose DateEnd is null.
        /// </summary>
        private DateTime _dateEnd = DateTime.Today.AddYears(1);

        public DateTime DateEnd
        {
            get => _dateEnd;
            // MinimumEndDate is derived from DateEnd, so it is re-raised whenever DateEnd changes.
            set => SetProperty(ref _dateEnd, value,
                () => RaisePropertyChanged(nameof(MinimumEndDate)));
        }

        /// <summary>
        /// The earlier of DateEnd and today. For example, a DateEnd ten days ago becomes the
        /// minimum itself, while any future DateEnd gives today.
        /// </summary>
        public DateTime MinimumEndDate => DateEnd < DateTime.Today ? DateEnd : DateTime.Today;

        private DepartmentVm _selectedDepartment;

        public DepartmentVm SelectedDepartment
        {
            get => _selectedDepartment;
            set => SetProperty(ref _selectedDepartment, value);
        }

        private KeyTypeVm _selectedKeyType;

        public KeyTypeVm SelectedKeyType
        {
            get => _selectedKeyType;
            set => SetProperty(ref _selectedKeyType, value);
        }

        private KeyUserAccessRightsVm _selectedAccessRights;

        public KeyUserAccessRightsVm SelectedAccessRights
        {
            get => _selectedAccessRights;
            set => SetProperty(ref _selectedAccessRights, value);
        }

        private bool _isUserActive = true;

        public bool IsUserActive
        {
            get => _isUserActive;
            set => SetProperty(ref _isUserActive, value);
        }

        /// <summary>
        /// When false, saving stores a null DateEnd whatever the picker shows.
        /// </summary>
        private bool _dateEndActive = true;

        public bool DateEndActive
        {
            get => _dateEndActive;
            set => SetProperty(ref _dateEndActive, value);
        }

        private bool _antipassback;

        public bool Antipassback
        {
            get => _antipassback;
            set => SetProperty(ref _antipassback, value);
        }

        private DelegateCommand _keyTypeCommand;

        public DelegateCommand KeyTypeCommand => _keyTypeCommand ??=
            new DelegateCommand(OnKeyType, () => !IsBusy);

        private async void OnKeyType()
        {
            try
            {
                LogMethodStarted();
                // The KeyType code is added only when a key type is already selected. Both
                // branches send the user's name, which interpolates as empty while creating, and
                // the subtitle.
                if (SelectedKeyType != null)
                {
                    await _navigationService.NavigateAsync(nameof(Views.KeyUsers.KeyTypePage),
                        new NavigationParameters($"{nameof(KeyType)}={SelectedKeyType.Code}&{nameof(KeyTypePageViewModel.UserTitle)}={_keyUser?.Name}&{nameof(KeyTypePageViewModel.SubTitle)}={AppResource.UserIdType}"));
                }
                else
                {
                    await _navigationService.NavigateAsync(nameof(Views.KeyUsers.KeyTypePage),
                        new NavigationParameters($"{nameof(KeyTypePageViewModel.UserTitle)}={_keyUser?.Name}&{nameof(KeyTypePageViewModel.SubTitle)}={AppResource.UserIdType}"));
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

        private DelegateCommand _accessRightsCommand;

        public DelegateCommand AccessRightsCommand => _accessRightsCommand ??=
            new DelegateCommand(OnAccessRights, () => !IsBusy);

        private async void OnAccessRights()
        {
            try
            {
                LogMethodStarted();
                // The chosen entry is read back as a KeyUserAccessRightsVm navigation parameter in
                // OnNavigatedTo.
                await _navigationService.NavigateAsync(nameof(Views.AccessRight.KeyUserRightsPage),
                    new NavigationParameters("fromKeyUser=true"));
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

        private DelegateCommand _departmentsCommand;

        public DelegateCommand DepartmentsCommand => _departmentsCommand ??=
            new DelegateCommand(OnDepartments, () => !IsBusy);

        private async void OnDepartments()
        {
            try
            {
                LogMethodStarted();
                // The chosen department comes back as a DepartmentVm navigation parameter, handled
                // in OnNavigatedTo.
                await _navigationService.NavigateAsync(nameof(Views.Groups.DepartmentsPage),
                    new NavigationParameters("fromKeyUser=true"));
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

        private DelegateCommand _backCommand;

        public DelegateCommand BackCommand => _backCommand ??=
            new DelegateCommand(OnBack, () => !IsBusy);

        private async void OnBack()
        {
            await _navigationService.GoBackAsync();
        }

        private DelegateCommand _saveCommand;

        /// <summary>
        /// OnSave runs on a thread-pool thread, so every UI call inside it is marshalled with
        /// MainThread.BeginInvokeOnMainThread. The Task is not awaited, so OnSave must catch its
        /// own exceptions.
        /// </summary>
        public DelegateCommand SaveCommand => _saveCommand ??=
            new DelegateCommand(() => Task.Run(OnSave), () => !IsBusy);

        private async Task OnSave()
        {
            try
            {
                ShowLoader();
                LogMethodStarted();
                // Old messages are cleared first, so only this attempt's errors are shown.
                ClearErrors();

                // An invalid model, such as a missing Name, stops the save before the database is
                // opened.
                if (!IsModelValid())
                {
                    return;
                }

                // И остальные проверки
                if (SelectedKeyType == null)
                {
                    // Key type and access rights are checked by hand. Each failure sets ErrorText,
                    // shows it as a validation toast through the override below, and exits without
                    // writing anything.
                    ErrorText = ValidationResource.KeyTypeReq;
                    DisplayFirstValidationError();
                    return;
                }

                if (SelectedAccessRights == null)
                {
                    ErrorText = ValidationResource.AccessRightsReq;
                    DisplayFirstValidationError();
                    return;
                }

                // Edits the entity held by the current view model, or starts a new one when
                // creating or after Clone. An Id of 0 marks it as new in the checks below.
                var keyUser = _keyUser?.DbEntity ?? new KeyUser();

                // Проверка на максимум. ТОЛЬКО для новых
                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    // Only new users are checked against the limit, so existing users can still be
                    // edited when the cap is reached.
                    if (keyUser.Id == 0)
                    {
                        var isReached = await context.IsReachLimitAsync<KeyUser>();
                        if (isReached)
                        {
                            var limits = await _limitsProvider.GetAsync();
                            // The alert shows the KeyUsersCapacity from the limits provider. The
                            // return leaves before any field is copied or anything is committed,
                            // and finally still hides the loader.
                            MainThread.BeginInvokeOnMainThread(() =>
                                _pageDialogService.DisplayAlertAsync(AppResource.LimitReached,
                                    string.Format(AppResource.LimitReachedDescription, AppResource.KeyUser,
                                        limits.KeyUsersCapacity), AppResource.Ok));
                            return;
                        }
                    }

                    keyUser.Name = Name;
                    keyUser.Surname = Surname;
                    keyUser.Phone = Phone;
                    // A switched-off end date is stored as null. Otherwise the picker value is
                    // stored.
                    keyUser.DateEnd = DateEndActive ? DateEnd : null;
                    keyUser.Email = Email;
                    keyUser.IsActive = IsUserActive;
                    keyUser.KeyType = SelectedKeyType.Code;
                    keyUser.DepartmentId = SelectedDepartment?.Id;
                    // Navigation properties are cleared, so only the foreign key ids set here
                    // describe the relations when the entity is added or updated.
                    keyUser.Department = null;
                    keyUser.KeyUserAccessRightsId = SelectedAccessRights?.Id;
                    keyUser.KeyUserAccessRights = null;
                    keyUser.Antipassback = Antipassback;

                    // Если пользователь фото выбрал, то сохраняем путь
                    if (!string.IsNullOrEmpty(_selectedImage?.Url))
                    {
                        keyUser.Photo = _selectedImage?.Url;
                    }

                    var remoteId = keyUser.RemoteId;
                    // A RemoteId of 0 means none has been assigned yet. All existing remote ids
                    // are loaded, and TcpHelper is asked for one not among them; null means none
                    // is free, and the save stops with an error toast.
                    if (remoteId == 0)
                    {
                        var ids = await context.KeyUsers.Select(x => x.RemoteId).ToArrayAsync();
                        var freeId = TcpHelper.GetFreeId(ids, 10000, 1);
                        if (freeId == null)
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                                _userDialogs.ShowErrorToast(ErrorResource.KeyUserMaxCountRiched));

                            return;
                        }

                        remoteId = freeId.Value;
                    }

                    keyUser.RemoteId = remoteId;

                    // Set on every save from this page.
                    keyUser.LastSavedOffline = true;


                    // Id 0 is inserted; any other Id is attached as modified.
                    if (keyUser.Id == 0)
                    {
                        await context.KeyUsers.AddAsync(keyUser);
                    }
                    else
                    {
                        context.KeyUsers.Update(keyUser);
                    }

                    // This is the single write to the database. Every earlier return leaves it
                    // untouched.
                    await context.CommitAsync();
                }

                // The saved entity is mapped back into _keyUser, so a second save without Clone
                // updates this user instead of adding another.
                _keyUser = _mapper.Map<KeyUserVm>(keyUser);
                _updated = true;

                MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowSuccessToast(AppResource.KeyUserSaved));

                // Other listeners receive the saved user and its full name, which can be used as
                // the page title.
                _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Publish(_keyUser);
                _eventAggregator.GetEvent<PageTitleUpdatedEvent>().Publish(_keyUser.Fullname);
            }
            catch (Exception ex)
            {
                DisplayError(ex);
                LogError(ex);
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        private DelegateCommand _selectPhotoCommand;

        public DelegateCommand SelectPhotoCommand => _selectPhotoCommand ??=
            new DelegateCommand(OnSelectPhoto, () => !IsBusy);

        private async void OnSelectPhoto()
        {
            try
            {
                LogMethodStarted();
                // Camera permission is required before either option is offered, including picking
                // from the gallery.
                var res = await PermissionsHelper.PermissionsRequest<Permissions.Camera>(new()
                {
                    PageDialogService = _pageDialogService,
                    ErrorMessage = AppResource.CameraPermissionNotGranted
                });

                if (!res)
                {
                    return;
                }

                var actionSheetResult = await _pageDialogService.DisplayActionSheetAsync(
                    AppResource.SelectAction, AppResource.Cancel, null, AppResource.TakePhoto, AppResource.PickPhoto);

                // An empty result skips picking. The Cancel button returns its own text, which
                // matches neither option, so fileItem stays null and nothing changes.
                if (!string.IsNullOrEmpty(actionSheetResult))
                {
                    ImagePickerHelper.FileItem fileItem = null;
                    try
                    {
                        if (actionSheetResult.Equals(AppResource.TakePhoto))
                        {
                            // Both sources use the same settings: quality 70, longest side 800.
                            fileItem = await ImagePickerHelper.TakePhoto(false,
                                new()
                                {
                                    CompressionQuality = 70,
                                    MaxWidthHeight = 800
                                });
                        }
                        else if (actionSheetResult.Equals(AppResource.PickPhoto))
                        {
                            fileItem = await ImagePickerHelper.PickPhoto(false,
                                new()
                                {
                                    CompressionQuality = 70,
                                    MaxWidthHeight = 800
                                });
                        }

                        if (fileItem != null)
                        {
                            // The preview updates at once, but the path is written to the user
                            // only by the next save.
                            UserImage = fileItem.Url;
                            _selectedImage = fileItem;
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // InvalidOperationException is only shown to the user, while any other
                        // failure is shown and also logged.
                        DisplayError(ex);
                    }
                    catch (Exception ex)
                    {
                        DisplayError(ex);
                        LogError(ex);
                    }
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

        private DelegateCommand _cloneCommand;

        public DelegateCommand CloneCommand => _cloneCommand ??=
            new DelegateCommand(OnClone, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        /// <summary>
        /// The next save builds a new KeyUser, runs the limit check, and assigns a free remote id
        /// if RemoteId is 0. The stored photo belonged to the dropped entity, so it carries over
        /// only if one was picked during this visit.
        /// </summary>
        private async void OnClone()
        {
            // The form keeps its values and the next save adds them as a new user.
            _keyUser = null;
        }

        #endregion

        #region -- Overrides --

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Any picker result means the page is being returned to from a picker, so base
            // navigation handling is skipped. If none is present, the base logic runs.
            var triggered = false;

            if (parameters.TryGetValue(nameof(DepartmentVm), out DepartmentVm department))
            {
                SelectedDepartment = department;
                triggered = true;
            }

            if (parameters.TryGetValue(nameof(KeyUserAccessRightsVm), out KeyUserAccessRightsVm accessRights))
            {
                SelectedAccessRights = accessRights;
                triggered = true;
            }

            if (parameters.TryGetValue(nameof(KeyTypeVm), out KeyTypeVm keyType))
            {
                SelectedKeyType = keyType;
                triggered = true;
            }

            if (triggered)
                return; // Если вернулись со страницы выбора, то дальнейшие проверки не нужны

            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Tells the page being returned to whether a save succeeded while this page was open.
            parameters.Add("updated", _updated);
            base.OnNavigatedFrom(parameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                // The user to edit arrives under the "KeyUserVm" key. Without it, the form keeps
                // its defaults for a new user.
                if (parameters.TryGetValue("KeyUserVm", out KeyUserVm keyUser))
                {
                    _keyUser = keyUser;
                    Name = keyUser.Name;
                    Surname = keyUser.Surname;
                    Email = keyUser.Email;
                    Phone = keyUser.Phone;
                    IsUserActive = keyUser.IsActive;
                    // With no stored end date, the one-year default stays in the picker but is
                    // marked inactive.
                    DateEnd = keyUser.DateEnd ?? _dateEnd;
                    DateEndActive = keyUser.DateEnd != null;
                    Antipassback = keyUser.Antipassback;
                    if (!string.IsNullOrEmpty(keyUser.Photo))
                    {
                        UserImage = keyUser.Photo;
                    }
                }

                await using (var context = _contextFactory.CreateEvvirenDbContext())
                {
                    // Standard is the default key type, which is replaced by the user's own type
                    // when editing.
                    SelectedKeyType = new(KeyType.StandardId);
                    if (_keyUser != null)
                    {
                        SelectedKeyType = _keyUser.KeyTypeModel;
                        // Приводим типы
                        var department = await Task.Run(async () => await context.Departments.FindAsync(_keyUser.DepartmentId));
                        if (department != null)
                        {
                            _keyUser.Department = SelectedDepartment = _mapper.Map<DepartmentVm>(department);
                        }

                        // Access rights are looked up only when the user has an id for them, and
                        // the mapped value fills both the selection and _keyUser.
                        if (_keyUser.KeyUserAccessRightsId.HasValue)
                        {
                            var departmentAccessRights =
                                await Task.Run(async () =>
                                    await context.KeyUsersAccessRights.FindAsync(_keyUser.KeyUserAccessRightsId));
                            if (departmentAccessRights != null)
                            {
                                _keyUser.KeyUserAccessRights = SelectedAccessRights =
                                    _mapper.Map<KeyUserAccessRightsVm>(departmentAccessRights);
                            }
                        }
                    }
                }
            }
            finally
            {
                // There is no catch here, so errors reach the caller, but IsBusy is always reset.
                IsBusy = false;
                LogMethodEnded();
            }
        }

        public void Destroy()
        {
            // Undoes the subscription made in the constructor, then releases the picked image
            // stream and forgets the selection.
            _eventAggregator.GetEvent<AccessRightDeletedEvent>().Unsubscribe(OnAccessRightRemoved);
            _selectedImage?.Data?.Dispose();
            _selectedImage = null;
        }

        protected override void DisplayValidationErrors()
        {
            DisplayFirstValidationError();
        }

        protected override void DisplayFirstValidationError()
        {
            base.DisplayFirstValidationError();
            // Besides the base handling, ErrorText is also shown as a validation toast on the main
            // thread, which is needed because OnSave runs off it.
            MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowValidationToast(ErrorText));
        }

        public override void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            // The message comes from the exception first, then errorMessage, then a generic text.
            // For example, DisplayError(null, "x") shows "x".
            MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(ex?.Message ??
                errorMessage ?? ErrorResource.UnknownError));
            base.DisplayError(ex, errorMessage, displayError);
        }

        #endregion

        #region -- Private Methods --

        private void OnAccessRightRemoved(int obj)
        {
            try
            {
                LogMethodStarted();
                // Only clears the selection when it matches the deleted id. A null selection never
                // matches, so nothing happens.
                if (SelectedAccessRights?.Id == obj)
                {
                    SelectedAccessRights = null;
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
    }
}
