namespace ControllerApp.Entities
{
    /// <summary>
    /// Pass-through mode; the value is the byte sent to the controller.
    /// </summary>
    public enum WorkMode
    {
        OneDirection = 0,
        TwoDirection = 1,
        TurrnstileMode = 2
    }
}
