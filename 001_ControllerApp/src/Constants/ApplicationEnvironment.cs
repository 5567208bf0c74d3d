namespace ControllerApp.Constants
{
    /// <summary>
    /// Build environment of the app.
    /// </summary>
    public enum ApplicationEnvironment
    {
        Development,
        Staging,
        Production
    }
}
