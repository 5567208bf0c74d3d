namespace ControllerApp.Constants
{
    /// <summary>
    /// Settings entries that open a page or an action.
    /// </summary>
    public enum SettingsPageOption
    {
        CloudAccount,
        DbMaintain,
        SendLogs,
        AccountProfile,
        ChangePassword
    }
}
