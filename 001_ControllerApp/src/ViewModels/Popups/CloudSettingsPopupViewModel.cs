/*
 * Lets the user sign in to the cloud service from a popup and offers a reset of a forgotten
 * password. The email and password are prefilled from app settings when the popup initializes.
 * OkCommand validates both fields and logs in against the configured web API URL. On a good login
 * it stores the credentials and switches the app to cloud mode. It then initializes limits from a
 * fresh database context, publishes CloudCredentialsValidEvent and closes the popup.
 * ForgotPasswordCommand opens a second popup whose callback sends the reset request.
 */
using System.ComponentModel.DataAnnotations;
using Acr.UserDialogs;
using ControllerApp.Extensions;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models.WebApi;
using ControllerApp.Resources;
using ControllerApp.Services.LimitsImplementation;
using ControllerApp.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using ControllerApp.Events;
using ControllerSubModule.Resources;
using ControllerSubModule.WebApi;
using XamBasePacket.Bases;
using Xamarin.Essentials;

namespace ControllerApp.ViewModels.Popups
{
    public class CloudSettingsPopupViewModel : BasePopupViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IWebApiService _webApiService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEvvirenDbContextFactory _contextFactory;
        private readonly IApiEvvirenLimitsProvider _limitsProvider;
        private readonly IEventAggregator _eventAggregator;

        private string _email;
        private string _password;
        private DelegateCommand _forgotPasswordCommand;
        private DelegateCommand _okCommand;
        private DelegateCommand _cancelCommand;

        public CloudSettingsPopupViewModel(INavigationService navigationService, IWebApiService webApiService,
            IPageDialogService pageDialogService, IAppSettingsService appSettingsService,
            IEvvirenDbContextFactory contextFactory, IApiEvvirenLimitsProvider limitsProvider,
            IEventAggregator eventAggregator, IUserDialogs dialogs) : base(dialogs)
        {
            _navigationService = navigationService;
            _webApiService = webApiService;
            _pageDialogService = pageDialogService;
            _appSettingsService = appSettingsService;
            _contextFactory = contextFactory;
            _limitsProvider = limitsProvider;
            _eventAggregator = eventAggregator;
        }

        #region --- Public Properties ---

        /// <summary>
        /// Email and Password carry Required attributes with messages from ValidationResource. OnOk
        /// stops at IsModelValid before any request is sent when either is empty.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = nameof(ValidationResource.EmailReq))]
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = nameof(ValidationResource.PasswordReq))]
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        #endregion

        #region --- Commands ---

        /// <summary>
        /// The command is built once on first access. ObservesProperty re-checks CanExecute each
        /// time IsBusy changes, so the button is disabled while busy.
        /// </summary>
        public DelegateCommand ForgotPasswordCommand =>
                    _forgotPasswordCommand ?? (_forgotPasswordCommand = new DelegateCommand(OnForgotPassword,
                                    () => !IsBusy)
                                .ObservesProperty(() => IsBusy));

        /// <summary>
        /// The reset request is not sent here: the entered email reaches TaskCallback, which the
        /// SimpleAddEditPopup invokes. The loader only brackets the navigation to that popup.
        /// </summary>
        private async void OnForgotPassword()
        {
            try
            {
                ShowLoader();

                // Options are passed to SimpleAddEditPopup under the key
                // nameof(SimpleAddEditOptions). The popup reads the title, description,
                // placeholder and the required-field message from this object.
                var options = new Views.Popups.SimpleAddEditOptions()
                {
                    FormattedTitle = AppResource.ForgotPassword,
                    FormattedDescription = AppResource.ForgotPasswordTitle,
                    EntryPlaceholder = AppResource.CloudEmail,
                    RequiredValidationMessage = ValidationResource.EmailReq,
                    TaskCallback = async (val) =>
                    {
                        // The two wrappers can yield null instead of a response, so every later
                        // check guards against null.
                        var response = await _webApiService.ResetPassword(val)
                                .WrapTaskWithApiResponse(this)
                                .WrapTaskWithExceptionHandling(this);

                        // A null response counts as a failure through the null-coalescing false.
                        if (response?.IsSuccess ?? false)
                        {
                            // A successful HTTP call can still carry a rejected auth result. In
                            // that case the callback returns a failed Response so the popup knows
                            // the reset did not go through.
                            if (!AuthHelper.HandleAuthResponse(response.Content, _pageDialogService, AppResource.ServiceUnavailable))
                            {
                                return new Response(false);
                            }

                            // InvokeOnMainThreadAsync shows the alert on the UI thread, whatever
                            // thread the callback resumes on.
                            await MainThread.InvokeOnMainThreadAsync(() =>
                                _pageDialogService.DisplayAlertAsync(AppResource.Success,
                                    AppResource.InstructionsSent, AppResource.Ok));

                            return new Response(true);
                        }

                        // When there is no response at all, ServerUnreached replaces the missing
                        // error text.
                        await MainThread.InvokeOnMainThreadAsync(() =>
                            _pageDialogService.DisplayAlertAsync(AppResource.Waring,
                                response?.ErrorMessage ?? AppResource.ServerUnreached, AppResource.Ok));

                        // The failed response is handed back as it is, and it may be null.
                        return response;
                    }
                };
                await _navigationService.NavigateAsync("SimpleAddEditPopup", (nameof(Views.Popups.SimpleAddEditOptions), options));
            }
            finally
            {
                HideLoader();
            }
        }

        public DelegateCommand OkCommand =>
                    _okCommand ?? (_okCommand = new DelegateCommand(OnOk,
                                    () => !IsBusy)
                                .ObservesProperty(() => IsBusy));

        private async void OnOk()
        {
            try
            {
                ShowLoader();

                // On invalid input the method returns early, and the finally block still hides the
                // loader.
                if (!IsModelValid())
                {
                    return;
                }

                // Three outcomes follow in order: no response at all, an unsuccessful response, or
                // an auth rejection. Each ends the method without saving anything.
                var response = await _webApiService.Login(_appSettingsService.WebApiUrl, Email, Password)
                    .WrapTaskWithApiResponse(this)
                    .WrapTaskWithExceptionHandling(this);

                if (response == null)
                {
                    DisplaySoftError(AppResource.ServerUnreached);
                    return;
                }

                if (!response.IsSuccess)
                {
                    DisplaySoftError(ErrorResource.UnknownError);
                    return;
                }

                // HandleAuthResponse gets the dialog service so it can show its own message when
                // it returns false.
                if (!AuthHelper.HandleAuthResponse(response.Content, _pageDialogService))
                {
                    return;
                }

                // Credentials, email and password are all persisted before IsCloud is set. Cloud
                // mode is only switched on after a fully accepted login.
                await _appSettingsService.SaveCredentials(response);
                await _appSettingsService.SetCloudEmail(Email);
                await _appSettingsService.SetCloudPassword(Password);

                _appSettingsService.IsCloud = true;

                // The context from the factory is disposed when the try block exits, after
                // InitLimits has finished.
                await using var context = _contextFactory.CreateEvvirenDbContext();
                await LimitsHelper.InitLimits(context, _limitsProvider);

                // Subscribers are told the credentials are valid only after settings are saved and
                // limits initialized. Only then does the popup close.
                _eventAggregator.GetEvent<CloudCredentialsValidEvent>().Publish(true);
                await _navigationService.GoBackAsync();
            }
            finally
            {
                HideLoader();
            }
        }

        public DelegateCommand CancelCommand =>
                    _cancelCommand ?? (_cancelCommand = new DelegateCommand(OnCancel,
                                    () => !IsBusy)
                                .ObservesProperty(() => IsBusy));

        private async void OnCancel()
        {
            try
            {
                ShowLoader();
                await _navigationService.GoBackAsync();
            }
            finally
            {
                HideLoader();
            }
        }

        #endregion

        #region --- Overrides ---

        /// <summary>
        /// Stored cloud email and password prefill the form before base initialization runs.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            Email = await _appSettingsService.GetCloudEmail();
            Password = await _appSettingsService.GetCloudPassword();
            await base.InitializeAsync(parameters);
        }

        #endregion
    }
}
