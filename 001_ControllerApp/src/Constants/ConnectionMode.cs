namespace ControllerApp.Entities
{
    /// <summary>
    /// How the app reaches a control point; stored with the control point.
    /// </summary>
    public enum ConnectionMode
    {
        Standalone = 0,
        Network = 1,
        Direct = 2,
        Router = 3
    }
}
