/*
 * Holds the settings for a Wi-Fi selection popup and a bindable item for one network.
 * WiFiPopupOptions pairs an async loader that returns networks with a callback that receives the
 * chosen SSID and password. WiFiViewModel copies one WifiNetwork into properties that raise change
 * notifications.
 */
using ControllerApp.Models;
using ControllerApp.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ControllerApp.Views.Popups
{
    public class WiFiPopupOptions
    {
        public System.Func<Task<WifiNetwork[]>> AppearingFunc { get; set; }
        public System.Func<(string ssid, string password), Task> Callback { get; set; }
        public string SelectedNetwork { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Title and Text default to resource strings unless the caller sets them.
        /// </summary>
        public FormattedString Title { get; set; } = AppResource.WifiNetworkSSID;
        public FormattedString Text { get; set; } = AppResource.ChooseWifiNetworkDesc;
    }

    public class WiFiViewModel : Prism.Mvvm.BindableBase
    {
        private string _name;
        private double _signal;
        private bool _isSelected;
        private WiFiSecurity _wifiSecurity;
        private bool _hasPassword;

        public WiFiViewModel(WifiNetwork network)
        {
            Name = network.SSID;
            // Dividing by 10d keeps the fraction, so a raw signal of 75 becomes 7.5.
            Signal = network.Signal / 10d;
            HasPassword = network.Password;
            WifiSecurity = network.Security;
        }

        /// <summary>
        /// Leaves every property at its default value.
        /// </summary>
        public WiFiViewModel()
        {
        }

        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public double Signal { get => _signal; set => SetProperty(ref _signal, value); }
        /// <summary>
        /// The network constructor never sets IsSelected, so it starts false.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public WiFiSecurity WifiSecurity { get => _wifiSecurity; set => SetProperty(ref _wifiSecurity, value); }
        public bool HasPassword { get => _hasPassword; set => SetProperty(ref _hasPassword, value); }
    }
}
