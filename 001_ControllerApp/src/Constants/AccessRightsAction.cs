namespace ControllerApp.Constants
{
    /// <summary>
    /// Access right state of a permission.
    /// </summary>
    public enum AccessRightsAction
    {
        View,
        Edit,
        Enable,
        Disable
    }
}
