namespace ControllerApp.Entities
{
    /// <summary>
    /// Event filter of a report; All, zero, is the default of a new report.
    /// </summary>
    public enum EventType
    {
        All = 0,
        System = 1,
        User = 2
    }
}
