namespace ControllerApp.Constants
{
    /// <summary>
    /// What a copy button puts on the clipboard.
    /// </summary>
    public enum ClipboardItemType
    {
        Ssid,
        Password
    }
}
