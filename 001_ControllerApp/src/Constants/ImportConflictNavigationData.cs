namespace ControllerApp.Constants
{
    /// <summary>
    /// What the import conflict popup shows: the user's name, the key ID when a key conflicts,
    /// and the reason.
    /// </summary>
    public class ImportConflictNavigationData
    {
        public string Name { get; set; }

        public string Key { get; set; }

        public ImportConflictReason Reason { get; set; }
    }
}
