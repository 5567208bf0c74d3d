/*
 * A Wi-Fi network entry: SSID, signal value, a Password flag and the security type.
 */
namespace ControllerApp.Models
{
    public class WifiNetwork
    {
        public string SSID { get; set; }
        public int Signal { get; set; }
        public bool Password { get; set; }
        public WiFiSecurity Security { get; set; }
    }
}
