namespace ControllerApp.Models
{
    /// <summary>
    /// Phone-side security kind; numbers differ from ControllerWiFiSecurity.
    /// </summary>
    public enum WiFiSecurity
    {
        NoPassword = 0,
        WEP = 1,
        WPA = 2
    }
}
