namespace ControllerApp.Constants
{
    /// <summary>
    /// Slot of a monitored control point on the online monitor.
    /// </summary>
    public enum OnlineEventSourceIndex
    {
        First,
        Second,
        Third
    }
}
