namespace ControllerApp.Constants
{
    /// <summary>
    /// Role of an app login account.
    /// </summary>
    public enum Roles
    {
    }
}
