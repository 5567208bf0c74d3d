namespace ControllerApp.Constants
{
    /// <summary>
    /// The report filter a picker selects.
    /// </summary>
    public enum ReportPickerType
    {
        Event,
        Department,
        Location,
        ControlPoint,
        KeyUser
    }
}
