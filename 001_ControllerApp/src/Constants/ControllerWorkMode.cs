namespace ControllerApp.Constants
{
    /// <summary>
    /// Controller work mode chosen on the network page; each maps to the connection flags it sets.
    /// </summary>
    public enum ControllerWorkMode
    {
        Standalone,
        NetworkFixed,
        Network485,
        CloudDhcp,
        CloudFixed
    }
}
