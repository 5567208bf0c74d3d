namespace ControllerApp.Constants
{
    /// <summary>
    /// Why an imported row conflicts with stored data.
    /// </summary>
    public enum ImportConflictReason
    {
        KeyExists,
        UserExistsOnController
    }
}
