/*
 * Current Wi-Fi details: SSID, IP address, mask and gateway as strings, plus the
 * Xamarin.Essentials connection profile.
 */
using Xamarin.Essentials;

namespace ControllerApp.Models
{
    public class WifiSettings
    {
        public string SSID { get; set; }
        public string IpAddress { get; set; }
        public string IpMask { get; set; }
        public string IpGate { get; set; }
        public ConnectionProfile Profile { get; set; }
    }
}
