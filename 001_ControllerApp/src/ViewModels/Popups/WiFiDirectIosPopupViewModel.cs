/*
 * Shows an iOS popup that guides the user to a Wi-Fi network. OnNavigatedTo takes the network name
 * and a password from the navigation parameters. The password is never bound to the view; it can
 * only be copied to the clipboard. Submit closes the popup with parameters passed through
 * PopupKeys.IgnoreOnNavigating.
 */
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using XamBasePacket.Bases;
using ControllerApp.Helpers;

namespace ControllerApp.ViewModels.Popups
{
    public class WiFiDirectIosPopupViewModel : ViewModelBase
    {
        private string _password;
        private readonly INavigationService _navigationService;
        private string _currentWiFiName;
        private DelegateCommand _submitCommand;
        private DelegateCommand _copyPasswordCommand;

        public WiFiDirectIosPopupViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public string CurrentWiFiName
        {
            get => _currentWiFiName;
            set => SetProperty(ref _currentWiFiName, value);
        }

        public DelegateCommand SubmitCommand => _submitCommand ?? (_submitCommand = new DelegateCommand(
            OnSubmit, () => !IsBusy));

        private void OnSubmit()
        {
            _navigationService.GoBackAsync(PopupKeys.IgnoreOnNavigating(new NavigationParameters()));
        }

        public DelegateCommand CopyPasswordCommand => _copyPasswordCommand ?? (_copyPasswordCommand = new DelegateCommand(
            OnCopyPassword, () => !IsBusy));

        private async void OnCopyPassword()
        {
            // If no "password" parameter was passed, _password is null here.
            await Clipboard.SetTextAsync(_password);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // TryGetValue writes the backing field directly and bypasses SetProperty, so the
            // change must be raised by hand for the binding to update.
            if (parameters.TryGetValue("CurrentWiFiName", out _currentWiFiName))
            {
                RaisePropertyChanged(nameof(CurrentWiFiName));
            }

            // The password is kept only in the private field, for the copy command.
            parameters.TryGetValue("password", out _password);

            base.OnNavigatedTo(parameters);
        }
    }
}
