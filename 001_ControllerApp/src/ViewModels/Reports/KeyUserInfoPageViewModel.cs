/*
 * Shows the key user behind a report event. InitializeAsync takes a ReportVm from the navigation
 * parameters, fills in a missing control point name from the database and formats the event time.
 * It then loads the key user by the event source id, maps it and sets the photo. The constructor
 * subscribes to KeyUserUpdatedEvent, whose handler reloads through InitializeAsync(null) and
 * reuses the stored ReportVm; Destroy removes that subscription. EditUserCommand opens the detail
 * and settings tabs for the loaded user.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Entities;
using ControllerApp.Events;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Reports
{
    public class KeyUserInfoPageViewModel : EvvirenViewModelBase, IDestructible
    {
        private readonly IKeyUserService _keyUserService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IMapper _mapper;
        private readonly INavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;

        private ReportVm _reportVm;
        private ImageSource _userImage;
        private KeyUserVm _user;
        private string _timeText;
        private ICommand _editUserCommand;
        public KeyUserInfoPageViewModel(IKeyUserService keyUserService,
            IAppSettingsService appSettingsService,
            IEvvirenDbContextFactory contextFactory,
            IUserDialogs dialogs,
            IMapper mapper,
            INavigationService navigationService, IEventAggregator eventAggregator) : base(
            dialogs)
        {
            _keyUserService = keyUserService;
            _appSettingsService = appSettingsService;
            _contextFactory = contextFactory;
            _mapper = mapper;
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;


            // Paired with the Unsubscribe in Destroy; each update event reloads this page from the
            // ReportVm it already holds.
            _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Subscribe(OnKeyUserUpdated);
        }

        public ReportVm ReportVm
        {
            get => _reportVm;
            set => SetProperty(ref _reportVm, value);
        }

        public ImageSource UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        public KeyUserVm User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public string TimeText
        {
            get => _timeText;
            set => SetProperty(ref _timeText, value);
        }


        /// <summary>
        /// Created once, on first access. It can run only when the view model is not busy and a
        /// user has loaded, and ObservesProperty re-evaluates that on every IsBusy or User change.
        /// Exceptions from OnEditUser go through TaskExceptionWrapper together with this view
        /// model.
        /// </summary>
        public ICommand EditUserCommand =>
            _editUserCommand ?? (_editUserCommand = new DelegateCommand(
                    async () => await TaskExceptionWrapper.WrapTaskWithExceptionHandling(OnEditUser(), this),
                    () => !IsBusy && User != null)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(()=>User));

        private async Task OnEditUser()
        {
            // Opens a tabbed page with a detail tab and a settings tab, passing the loaded
            // KeyUserVm and using its full name as the title. User is non-null here because the
            // command's CanExecute requires it.
            await _navigationService.NavigateAsync("StyledTabbedPage?createTab=KeyUserDetailPage&createTab=KeyUserSettingsPage",
                new NavigationParameters { { "KeyUserVm", User },{"title",User.Fullname}});
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted(nameof(InitializeAsync));

                // When called with null, as OnKeyUserUpdated does, this step is skipped and the
                // ReportVm from the earlier navigation is reused.
                if (parameters != null && parameters.TryGetValue("ReportVm", out ReportVm reportVm)) ReportVm = reportVm;

                await base.InitializeAsync(parameters);

                if (_reportVm == null)
                {
                    LogError("ReportVm navigation parameter is empty");
                    return;
                }

                var context = _contextFactory.CreateEvvirenDbContext();
                await using (context)
                {
                    // The name is looked up by key only when an id is set and the report brought
                    // no name. A missing control point leaves the name null.
                    if (_reportVm.ControllerId > 0 && string.IsNullOrEmpty(_reportVm.ControllerName))
                    {
                        var cp = await context.ControlPoints.FindAsync(_reportVm.ControllerId);
                        _reportVm.ControllerName = cp?.Name;
                    }

                    // The pattern is the time format, a space, the date format and the day name in
                    // brackets, formatted in the app's culture. It is set before the EventSource
                    // check, so the time still shows when no user can be loaded.
                    TimeText = _reportVm.EventTime.ToString(_appSettingsService.TimeFormat + " " +
                                                            _appSettingsService.DateFormat + " (dddd)",
                        _appSettingsService.CurrentCulture);
                    
                    // A non-positive event source means there is no key user to load. Loading
                    // stops here, and User and UserImage keep their previous values.
                    if (_reportVm.EventSource <= 0)
                    {
                        LogError("ReportVm navigation parameter is empty");
                        return;
                    }

                    var keyUser = await _keyUserService.GetByRemoteId(context, _reportVm.EventSource);

                    // If the mapped result is null, for example when no key user matched, the
                    // check below logs the id and stops before touching UserImage.
                    User = _mapper.Map<KeyUserVm>(keyUser);

                    if (User == null)
                    {
                        LogError("Key user not found", nameof(InitializeAsync), null,
                            $"{nameof(_reportVm.EventSource)}={_reportVm.EventSource}");
                        return;
                    }

                    // An empty photo clears the image; otherwise the string goes through
                    // ImageSource's implicit conversion from string.
                    UserImage = string.IsNullOrEmpty(User.Photo) ? null : (ImageSource) User.Photo;
                }
            }
            catch (NullReferenceException ex)
            {
                // Records which of the three properties were set, to show how far loading got
                // before the null dereference.
                LogError(ex, nameof(InitializeAsync), null,
                    $"{nameof(User)}: not null - {User != null}",
                    $"{nameof(ReportVm)}: not null - {ReportVm != null}",
                    $"{nameof(UserImage)}: not null - {UserImage != null}");
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                LogMethodEnded(nameof(InitializeAsync));
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Marks the parameters handed back with updated=true, unless a value is already
            // present, so the key is never added twice.
            if(!parameters.ContainsKey("updated"))
                parameters.Add("updated",true);
            
            base.OnNavigatedFrom(parameters);
        }
        
        private void OnKeyUserUpdated(KeyUserVm model)
        {
            try
            {
                LogMethodStarted(nameof(OnKeyUserUpdated));
                // The task is not awaited, so this handler returns at once, and its catch sees
                // only errors thrown before the first await. InitializeAsync catches and logs its
                // own errors. The event payload is not used, because the user is read again from
                // the database.
                InitializeAsync(null).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                LogMethodEnded(nameof(OnKeyUserUpdated));
            }
        }
        public void Destroy()
        {
            // Removes the handler added in the constructor, so update events no longer trigger
            // reloads for this instance.
            _eventAggregator.GetEvent<KeyUserUpdatedEvent>().Unsubscribe(OnKeyUserUpdated);
        }

        
    }
}
