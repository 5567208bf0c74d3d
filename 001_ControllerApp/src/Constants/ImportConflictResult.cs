namespace ControllerApp.Constants
{
    /// <summary>
    /// The choice made in the import conflict popup.
    /// </summary>
    public enum ImportConflictResult
    {
        Overwrite,
        Skip,
        Cancel
    }
}
