namespace ControllerApp.Constants
{
    /// <summary>
    /// Feature whose help is shown on the settings page.
    /// </summary>
    public enum AdditionalFeaturesHelpOptions
    {
        Rfid
    }
}
