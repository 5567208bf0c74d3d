namespace ControllerApp.Models
{
    /// <summary>
    /// How the app currently reaches a controller; Offline is zero, the default.
    /// </summary>
    public enum ConnectionState
    {
        Offline = 0,
        Network, // Ps. LAN, WIFI
        Cloud,
        Direct,
        P485 // Ps. 485
    }
}
