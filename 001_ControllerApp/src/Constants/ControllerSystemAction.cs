namespace ControllerApp.Constants
{
    /// <summary>
    /// Maintenance action on a controller.
    /// </summary>
    public enum ControllerSystemAction
    {
        Restart,
        ResetAll,
        ResetAllExceptNetwork
    }
}
