/*
 * Runs a two-step sign-up against the configured web API. OnSendCode checks the form, agreement
 * and password match, then asks the server to send a code to Email and keeps the code it returns.
 * OnSubmit compares the entered Code with that stored value, calls SignUp, and on success writes
 * cloud address, port, token, optional controller key, API URL, email and password into app
 * settings and sets IsCloud. FinishRegistration then runs. IsCodeSent marks which step is active,
 * and every command is disabled while IsBusy is true.
 */
using Acr.UserDialogs;
using AutoMapper;
using ControllerApp.Exceptions;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views;
using ControllerSubModule.Models;
using ControllerSubModule.WebApi;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using XamBasePacket.Bases;
using XamBasePacket.Helpers;

namespace ControllerApp.ViewModels.Authorization
{
    public class RegisterPageViewModel : EvvirenViewModelBase
    {
        /// <summary>
        /// Holds the code from the latest successful SendCode response and is overwritten by each
        /// resend. Until a request succeeds it is null, so any non-empty Code fails the comparison
        /// in OnSubmit.
        /// </summary>
        private string _sentCode;
        /// <summary>
        /// Protected so subclasses that override FinishRegistration can navigate with it.
        /// </summary>
        protected readonly INavigationService NavigationService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IMapper _mapper;
        private readonly IWebApiService _webApiService;
        private readonly IPageDialogService _pageDialog;

        private ICommand _sendCodeCommand;
        private ICommand _sendCodeAgainCommand;
        private ICommand _cancelCommand;
        private ICommand _submitCommand;
        private ICommand _cancelCodeCommand;

        public RegisterPageViewModel(INavigationService navigationService, IAppSettingsService appSettingsService,
            IPageDialogService pageDialogService, IMapper mapper, IWebApiService webApiService, 
            IUserDialogs dialogs) : base(dialogs)
        {
            NavigationService = navigationService;
            _appSettingsService = appSettingsService;
            _mapper = mapper;
            _webApiService = webApiService;
            _pageDialog = pageDialogService;
        }

        #region -- Public Commands --

        /// <summary>
        /// Each command is created on first access and reused. ObservesProperty re-evaluates
        /// CanExecute whenever IsBusy changes, so the command cannot run while the view model is
        /// busy.
        /// </summary>
        public ICommand SendCodeCommand => _sendCodeCommand ??= new DelegateCommand(OnSendCode, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        public ICommand SendCodeAgainCommand => _sendCodeAgainCommand ??= new DelegateCommand(OnSendCodeAgain, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        public ICommand CancelCommand => _cancelCommand ??= new DelegateCommand(OnCancel, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        public ICommand SubmitCommand => _submitCommand ??= new DelegateCommand(OnSubmit, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        public ICommand CancelCodeCommand => _cancelCodeCommand ??= new DelegateCommand(OnCancelCode, () => !IsBusy)
                .ObservesProperty(() => IsBusy);

        #endregion

        #region -- Public Properties --

        private string _pageTitle = AppResource.Registration;
        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        private string _serviceName;
        public string ServiceName
        {
            get => _serviceName;
            set => SetProperty(ref _serviceName, value);
        }

        private string _email;
        /// <summary>
        /// Validation messages are looked up in ValidationResource by the given resource key.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "EmailReq")]
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _password;
        /// <summary>
        /// Rejects passwords shorter than 8 characters, for example "abc12345" passes and "abc1234"
        /// fails.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "PasswordReq")]
        [MinLength(8, ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "PasswordMinChars")]
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private string _confirmPassword;
        /// <summary>
        /// Only presence is declared here; equality with Password is checked in OnSendCode.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "ConfirmPasswordReq")]
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        private string _code;
        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        private bool _agreement;
        public bool Agreement
        {
            get => _agreement;
            set => SetProperty(ref _agreement, value);
        }

        /// <summary>
        /// Set to true after a code request succeeds and back to false by CancelCodeCommand.
        /// </summary>
        private bool _isCodeSent;
        public bool IsCodeSent
        {
            get => _isCodeSent;
            set => SetProperty(ref _isCodeSent, value);
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// Prefills ServiceName from the stored WebApiUrl. OnSubmit saves ServiceName back, so
        /// editing it changes the saved API address. IsBusy is reset in finally even if the base
        /// call throws.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            try
            {
                LogMethodStarted();
                IsBusy = true;
                ServiceName = _appSettingsService.WebApiUrl;
                base.Initialize(parameters);
            }
            finally
            {
                IsBusy = false;
                LogMethodEnded();
            }
        }

        #endregion

        #region -- Private functions --

        private async void OnSendCode()
        {
            try
            {
                LogMethodStarted();
                ShowLoader();

                // The agreement and password-match checks run only after IsModelValid passes, and
                // each failure shows one error and stops before any API call.
                if (IsModelValid(true))
                {
                    if (!Agreement)
                    {
                        DisplayError(ValidationResource.AgreementReq);
                        return;
                    }

                    if (!Password.Equals(ConfirmPassword))
                    {
                        DisplayError(ValidationResource.PasswordsNotSame);
                        return;
                    }

                    var response = await TaskWrapperHelper.WrapTaskWithApiResponse(_webApiService.SendCode(Email), this);

                    // A failed response ends the method without changing IsCodeSent, and finally
                    // still hides the loader.
                    if (!response.IsSuccess)
                        return;

                    // If the auth response is rejected, no code is stored and the page stays on
                    // the first step.
                    if (!AuthHelper.HandleAuthResponse(response.Content, _pageDialog))
                        return;

                    IsCodeSent = true;
                    _sentCode = response.Content.Data.Code;
                }
            }
            finally
            {
                HideLoader();
                LogMethodEnded();
            }
        }

        /// <summary>
        /// Skips all form checks and reuses the current Email. A successful resend replaces
        /// _sentCode, so only the newest code is accepted afterwards.
        /// </summary>
        private async void OnSendCodeAgain()
        {
            try
            {
                ShowLoader();

                var response = await TaskWrapperHelper.WrapTaskWithApiResponse(_webApiService.SendCode(Email), this);

                if (!response.IsSuccess)
                    return;

                if (!AuthHelper.HandleAuthResponse(response.Content, this))
                    return;

                IsCodeSent = true;
                _sentCode = response.Content.Data.Code;

                UserDialogs.ShowSuccessToast(AppResource.Success);
            }
            finally
            {
                HideLoader();
            }
        }

        private void OnCancel()
        {
            // Navigation is started without awaiting it.
            NavigationService.GoBackAsync();
        }

        private async void OnSubmit()
        {
            try
            {
                ShowLoader();
                // The comparison ignores case: with a sent code "AB12", entering "ab12" passes. An
                // empty entry is rejected here before SignUp is called.
                if (string.IsNullOrEmpty(Code) || !Code.Equals(_sentCode, StringComparison.OrdinalIgnoreCase))
                {
                    DisplayError(AppResource.WrongCode);
                    return;
                }

                var response = await TaskWrapperHelper.WrapTaskWithApiResponse(_webApiService.SignUp(new RegisterModel
                {
                    Code = Code,
                    Email = Email,
                    Password = Password,
                    ConfirmPassword = Password,
                    Terms = 1
                }), this);

                if (!response.IsSuccess)
                    return;

                if (!AuthHelper.HandleAuthResponse(response.Content, _pageDialog))
                    return;

                // A missing Data or Settings gives port 0 and a null cloud IP.
                _appSettingsService.CloudPort = response.Content.Data?.Settings?.Port ?? 0;
                _appSettingsService.CloudIp = response.Content.Data?.Settings?.CloudIp;
                // The stored token is null when the response carries no User.
                await _appSettingsService.SetAccessToken(response.Content.Data?.User?.Token);

                // The controller key is written only when Key.Status is true; otherwise the
                // previously stored key is left unchanged.
                if (response.Content.Data?.Key?.Status == true)
                {
                    _appSettingsService.ControllerAccessKey = response.Content.Data.Key.Value;
                }

                // These settings are written only after SignUp succeeds. IsCloud is set last, just
                // before FinishRegistration runs.
                _appSettingsService.WebApiUrl = ServiceName;
                await _appSettingsService.SetCloudEmail(Email);
                await _appSettingsService.SetCloudPassword(Password);
                _appSettingsService.IsCloud = true;

                await FinishRegistration();

            }
            catch (ServiceException ex)
            {
                // A ServiceException from any await in the try block is shown as an error, and the
                // loader is still hidden by finally.
                DisplayError(ex);
            }
            finally
            {
                HideLoader();
            }
        }

        private void OnCancelCode()
        {
            // Returns to the form step. _sentCode is kept, so a later submit still compares
            // against the last code received.
            IsCodeSent = false;
        }

        /// <summary>
        /// Final step after a successful sign-up. By default it shows a success toast and then goes
        /// back; subclasses can override it to change where the user ends up.
        /// </summary>
        protected virtual async Task FinishRegistration()
        {
            UserDialogs.ShowSuccessToast(AppResource.RegistrationSuccessful);
            await NavigationService.GoBackAsync();
        }

        #endregion
    }
}
