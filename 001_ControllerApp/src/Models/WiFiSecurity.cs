/*
 * Security types 0 to 2; Open, the default, matches the default in IWifiService.ConnectToWiFi.
 */
namespace ControllerApp.Models
{
    public enum WiFiSecurity
    {
        Open = 0,
        WEP = 1,
        WPA = 2
    }
}
