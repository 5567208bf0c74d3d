/*
 * Backs the cloud settings page: it shows whether cloud sign-in is active and for which account,
 * and it offers commands to open the account popup, change the password, register and sign out.
 * IsCloud is read from IAppSettingsService when the page initializes and again on each navigation
 * to it, and AlternateText builds its label from IsCloud and the stored email. Signing out clears
 * the stored credentials and publishes CloudCredentialsValidEvent with the new state for other
 * listeners. Selection and sign-out set IsBusy while running, and every command is disabled while
 * IsBusy is true.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ControllerApp.Constants;
using ControllerApp.Events;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using Acr.UserDialogs;
using ControllerSubModule.Models;
using XamBasePacket.Bases;
using XamBasePacket.Helpers;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Serilog;
using Unity;

namespace ControllerApp.ViewModels.Settings
{
    public class CloudSettingsPageViewModel : EvvirenViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IWebApiService _webApiService;
        private readonly IPageDialogService _pageDialogService;
        private readonly IEventAggregator _eventAggregator;
        private bool _isCloud;
        private List<string> _cloudServices;
        private string _selectedService;

        public CloudSettingsPageViewModel(INavigationService navigationService, IAppSettingsService appSettingsService,
            IWebApiService webApiService, IPageDialogService pageDialogService, IUserDialogs dialogs, IEventAggregator eventAggregator) : base(dialogs, null)
        {
            _navigationService = navigationService;
            _appSettingsService = appSettingsService;
            _webApiService = webApiService;
            _pageDialogService = pageDialogService;
            _eventAggregator = eventAggregator;
        }

        public bool IsCloud
        {
            get => _isCloud;
            // SetProperty runs the callback only when the value actually changes, so here
            // AlternateText is refreshed only on a switch between signed in and signed out.
            set => SetProperty(ref _isCloud, value, () => RaisePropertyChanged(nameof(AlternateText)));
        }

        public List<string> CloudServices
        {
            get => _cloudServices;
            set => SetProperty(ref _cloudServices, value);
        }

        public string SelectedService
        {
            get => _selectedService;
            set => SetProperty(ref _selectedService, value);
        }

        /// <summary>
        /// Example: IsCloud true with an empty stored email still shows the sign-in text; only
        /// cloud mode together with a non-empty email shows the address.
        /// </summary>
        public string AlternateText => IsCloud && !string.IsNullOrEmpty(_appSettingsService.Email) ? _appSettingsService.Email : AppResource.SignIn;

        private DelegateCommand<SettingsPageOption?> _selectCommand;
        public DelegateCommand<SettingsPageOption?> SelectCommand => _selectCommand ?? (_selectCommand = new DelegateCommand<SettingsPageOption?>(OnSelect, arg => !IsBusy).ObservesProperty(() => IsBusy));

        private async void OnSelect(SettingsPageOption? arg)
        {
            try
            {
                // A null argument returns at once and an unknown option throws; in both cases
                // finally resets IsBusy.
                IsBusy = true;
                if (!arg.HasValue)
                    return;
                switch (arg.Value)
                {
                    case SettingsPageOption.AccountProfile:
                        await _navigationService.NavigateAsync("CloudSettingsPopup");
                        break;
                    case SettingsPageOption.ChangePassword:
                        await ChangePassword();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(arg), arg, null);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private DelegateCommand _signOutCommand;
        public DelegateCommand SignOutCommand => _signOutCommand ?? (_signOutCommand = new DelegateCommand(OnSignOut, () => !IsBusy).ObservesProperty(() => IsBusy));

        private async void OnSignOut()
        {
            try
            {
                IsBusy = true;
                await _appSettingsService.ClearCloudCredentials();
                // Re-read from settings instead of set to false, so the page reflects whatever
                // state ClearCloudCredentials left.
                IsCloud = _appSettingsService.IsCloud;
                // Raised explicitly because the email may have changed even when IsCloud did not,
                // and in that case the setter's callback does not fire.
                RaisePropertyChanged(nameof(AlternateText));
                _eventAggregator.GetEvent<CloudCredentialsValidEvent>().Publish(IsCloud);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private DelegateCommand _cloudRegisterCommand;
        public DelegateCommand CloudRegisterCommand => _cloudRegisterCommand ?? (_cloudRegisterCommand = new DelegateCommand(OnCloudRegister, () => !IsBusy).ObservesProperty(() => IsBusy));

        private void OnCloudRegister()
        {
            try
            {
                LogMethodStarted();
                // The parameter string is parsed as a query, giving the key cloud with the value
                // "true"; the navigation task is not awaited, so the method returns before
                // navigation finishes.
                _navigationService.NavigateAsync("RegisterPage", new NavigationParameters("cloud=true"));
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

        private async Task ChangePassword()
        {
            await _navigationService.NavigateAsync("ChangePasswordPage");
        }

        /// <summary>
        /// Runs on each arrival at the page, including returns from the popup or the password page,
        /// so the sign-in label picks up any change made there.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            IsCloud = _appSettingsService.IsCloud;
            RaisePropertyChanged(nameof(AlternateText));
            base.OnNavigatedTo(parameters);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            IsCloud = _appSettingsService.IsCloud;
            RaisePropertyChanged(nameof(AlternateText));
            // The list holds a single service, and the selection is set to that same string so it
            // shows as chosen.
            CloudServices = new List<string> {"https://cloud.example"};
            SelectedService = "https://cloud.example";
            base.Initialize(parameters);
        }
    }
}
