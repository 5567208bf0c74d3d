namespace ControllerApp.Models.Controller
{
    /// <summary>
    /// Backed by sbyte with explicit, non-sequential values 4, 5, 7 and 8, and no member at 0.
    /// </summary>
    public enum ControllerWiFiSecurity : sbyte
    {
        Tkip = 5, // WPA TKIP
        Ccmp = 4,
        None = 7,
        Auto = 8,
    }
}
