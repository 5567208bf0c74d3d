namespace ControllerApp.Entities
{
    /// <summary>
    /// How the app reaches a control point; stored with the control point.
    /// </summary>
    public enum ConnectionMode
    {
        Standalone = 0,
        Network = 1,
        // The code sets Standalone wherever it goes to the controller's direct address and reads
        // Direct when it picks that address: the same mode.
        Direct = Standalone,
        Router = 3
    }
}
