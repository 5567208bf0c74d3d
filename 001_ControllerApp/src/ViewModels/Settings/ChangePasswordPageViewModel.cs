/*
 * Backs a page where a signed-in user changes the cloud account password. SubmitCommand runs
 * OnSubmit, which checks the data-annotation rules on the three password properties, then checks
 * that the confirmation matches, then sends the old and new passwords to the web API. The new
 * password is saved to app settings, a success toast is shown and the page is closed only after
 * the call succeeds and its auth response is accepted. Validation and request errors appear as
 * error toasts through the DisplayError override.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerSubModule.Models;
using ControllerSubModule.Resources;
using ControllerSubModule.WebApi;
using Acr.UserDialogs;
using Fusillade;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Unity;
using XamBasePacket.Helpers;

namespace ControllerApp.ViewModels.Settings
{
    public class ChangePasswordPageViewModel : EvvirenViewModelBase
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IWebApiService _apiService;
        private readonly INavigationService _navigationService;
        private readonly IAppSettingsService _appSettingsService;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;
        private DelegateCommand _submitCommand;

        /// <summary>
        /// Both userDialogs and dialogs are IUserDialogs; the first is kept here for toasts, the
        /// second is passed to the base class.
        /// </summary>
        public ChangePasswordPageViewModel(INavigationService navigationService, IWebApiService apiService, IUserDialogs userDialogs, IAppSettingsService appSettingsService, IUserDialogs dialogs) : base(dialogs, null)
        {
            _navigationService = navigationService;
            _apiService = apiService;
            _userDialogs = userDialogs;
            _appSettingsService = appSettingsService;
        }

        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "PasswordReq")]
        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        /// <summary>
        /// MinLength(8) counts characters, so a 7-character new password fails with the
        /// PasswordMinChars message.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "NewPasswordReq")]
        [MinLength(8, ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "PasswordMinChars")]
        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        [Required(ErrorMessageResourceType = typeof(ValidationResource), ErrorMessageResourceName = "ConfirmPasswordReq")]
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        /// <summary>
        /// Created on first access; ObservesProperty re-queries CanExecute whenever IsBusy changes,
        /// so the command is disabled while busy.
        /// </summary>
        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(OnSubmit, () => !IsBusy).ObservesProperty(() => IsBusy));

        private async void OnSubmit()
        {
            // Every early return below still passes through finally, so the loader is hidden on
            // each path.
            try
            {
                ShowLoader();
                if (!IsModelValid(true))
                    return;
                // string.Equals is ordinal and case-sensitive, so "Secret12" and "secret12" count
                // as different and no request is sent.
                if (!ConfirmPassword.Equals(NewPassword))
                {
                    ErrorText = ValidationResource.PasswordsNotSame;
                    DisplayFirstValidationError();
                    return;
                }

                var withApiResponse = await TaskWrapperHelper.WrapTaskWithApiResponse(_apiService.ChangePassword(new ChangePasswordRequest
                {
                    NewPassword = NewPassword,
                    ConfirmPassword = ConfirmPassword,
                    OldPassword = CurrentPassword
                }), this, true);
                // A failed call ends here through IsSuccess; a delivered response is then checked
                // by AuthHelper, which can still reject it.
                if(!withApiResponse.IsSuccess)
                    return;
                if (!AuthHelper.HandleAuthResponse(withApiResponse.Content, this, null))
                    return;
                // Stored only after the server accepted the change, so on this path the saved
                // credential never gets ahead of the account.
                await _appSettingsService.SetCloudPassword(NewPassword);
                _userDialogs.ShowSuccessToast(AppResource.PasswordChanged);
                await _navigationService.GoBackAsync();
            }
            finally
            {
                HideLoader();
            }
        }

        protected override void DisplayValidationErrors()
        {
            DisplayFirstValidationError();
        }

        protected override void DisplayFirstValidationError()
        {
            base.DisplayFirstValidationError();
            DisplayError(ErrorText);
        }

        /// <summary>
        /// Posts the toast to the main thread so this can be called from any thread; the text is
        /// the first non-null of the passed message, the exception's message, ErrorText and a
        /// generic unknown-error text.
        /// </summary>
        public override void DisplayError(Exception ex, string errorMessage = null, bool displayError = true)
        {
            if (displayError)
                Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => _userDialogs.ShowErrorToast(errorMessage ?? ex.Message ?? ErrorText ?? ErrorResource.UnknownError));

            base.DisplayError(ex, errorMessage, displayError);
        }
    }
}
