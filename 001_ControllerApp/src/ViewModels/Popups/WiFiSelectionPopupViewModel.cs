/*
 * View model for a popup that lets the user pick a WiFi network and enter a password. Initialize
 * reads WiFiPopupOptions from the navigation parameters, copies password, title and text, and
 * loads networks through AppearingFunc, selecting the one whose SSID equals SelectedNetwork
 * ignoring case. Refresh rebuilds the list the same way, Submit checks for a selection and hands
 * the name and password to the options callback before going back, and Cancel just goes back.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using ControllerApp.Models;
using ControllerApp.Resources;
using ControllerApp.ViewModels.Base;
using ControllerApp.Views.Popups;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace ControllerApp.ViewModels.Popups
{
    public class WiFiSelectionPopupViewModel : EvvirenViewModelBase
    {
        #region -- Private helpers --

        private readonly INavigationService _navigationService;

        /// <summary>
        /// Set only when Initialize finds "WiFiPopupOptions"; without it Networks stays null and
        /// Submit stops at the selection check.
        /// </summary>
        private WiFiPopupOptions _wifiOptions;

        private ObservableCollection<WiFiViewModel> _networks;
        private string _password;
        private FormattedString _text;
        private FormattedString _title;
        /// <summary>
        /// Cleared by OnRefresh in finally, whether loading succeeds or throws.
        /// </summary>
        private bool _refreshing;

        #endregion

        #region -- Public properties --

        public WiFiSelectionPopupViewModel( INavigationService navigationService, IUserDialogs userDialogs ) : base( userDialogs )
        {
            _navigationService = navigationService;
        }

        public ObservableCollection<WiFiViewModel> Networks
        {
            get => _networks;
            set => SetProperty( ref _networks, value );
        }

        public string Password
        {
            get => _password;
            set => SetProperty( ref _password, value );
        }

        public FormattedString Text
        {
            get => _text;
            set => SetProperty( ref _text, value );
        }

        public FormattedString Title
        {
            get => _title;
            set => SetProperty( ref _title, value );
        }

        public bool Refreshing
        {
            get => _refreshing;
            set => SetProperty( ref _refreshing, value );
        }

        #endregion

        #region -- Public commands --

        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new DelegateCommand(OnRefresh, () => !IsBusy));

        /// <summary>
        /// Reloads networks through AppearingFunc. If the function is missing or returns null, the
        /// current list stays. Selection is rebuilt from SelectedNetwork, so a choice made in the
        /// list before refreshing is not kept.
        /// </summary>
        private async void OnRefresh()
        {
            try
            {
                if (_wifiOptions?.AppearingFunc != null)
                {
                    var networks = await _wifiOptions?.AppearingFunc();
                    if (networks != null)
                    {
                        // Example: SelectedNetwork "Home" selects SSID "HOME"; a null or empty
                        // SelectedNetwork selects nothing.
                        Networks = new ObservableCollection<WiFiViewModel>(networks.Select(x => new WiFiViewModel(x)
                        {
                            IsSelected = !string.IsNullOrEmpty(_wifiOptions.SelectedNetwork) && _wifiOptions.SelectedNetwork.Equals(x.SSID, System.StringComparison.OrdinalIgnoreCase),
                        }));
                    }
                }
            }
            finally
            {
                Refreshing = false;
            }
        }

        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand => _cancelCommand
            ?? (_cancelCommand = new DelegateCommand( OnCancel, () => !IsBusy ).ObservesProperty( () => IsBusy ));

        private void OnCancel()
        {
            _navigationService.GoBackAsync();
        }

        private DelegateCommand _submitCommand;
        public DelegateCommand SubmitCommand => _submitCommand
            ?? (_submitCommand = new DelegateCommand( OnSubmit, () => !IsBusy ).ObservesProperty( () => IsBusy ));

        private async void OnSubmit()
        {
            try
            {
                // IsBusy true disables Cancel and Submit through ObservesProperty until finally
                // resets it.
                IsBusy = true;
                if (Networks == null || !Networks.Any(x => x.IsSelected))
                {
                    // Sets the error and keeps the popup open.
                    ErrorText = ValidationResource.SelectAccessPoint;
                    return;
                }

                // With several selected items, the first one wins.
                var wifi = Networks.FirstOrDefault(x => x.IsSelected);

                if (wifi == null)
                {
                    return;
                }

                if (_wifiOptions.Callback != null)
                {
                    // The callback receives the network Name, not its SSID, and is awaited, so the
                    // popup closes only after it completes; if it throws, the popup stays.
                    await _wifiOptions.Callback.Invoke((wifi.Name, Password));
                }

                await _navigationService.GoBackAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// The base runs first. A missing parameter returns with nothing set, leaving Networks
        /// null; IsBusy is reset in finally either way.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            try
            {
                IsBusy = true;
                if (!parameters.TryGetValue("WiFiPopupOptions", out WiFiPopupOptions wifiOption))
                {
                    return;
                }

                _wifiOptions = wifiOption;

                Password = _wifiOptions.Password;
                Title = _wifiOptions.Title;
                Text = _wifiOptions.Text;

                if (_wifiOptions.AppearingFunc != null)
                {
                    var networks = await _wifiOptions?.AppearingFunc();
                    if (networks != null)
                    {
                        Networks = new ObservableCollection<WiFiViewModel>(networks.Select(x => new WiFiViewModel(x)
                        {
                            IsSelected = !string.IsNullOrEmpty(_wifiOptions.SelectedNetwork) && _wifiOptions.SelectedNetwork.Equals(x.SSID, System.StringComparison.OrdinalIgnoreCase),
                        }));
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
