namespace ControllerApp.Constants
{
    /// <summary>
    /// Action applied to the selected key users.
    /// </summary>
    public enum GroupOperationAction
    {
        Block,
        Unblock,
        Delete
    }
}
