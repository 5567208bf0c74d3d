namespace ControllerApp.Entities
{
    /// <summary>
    /// Relay mode; the value is the byte sent to the controller.
    /// </summary>
    public enum RelayMode
    {
        MonostableMode = 0,
        ImpulseMode = 1
    }
}
