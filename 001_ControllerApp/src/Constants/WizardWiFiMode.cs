namespace ControllerApp.Constants
{
    /// <summary>
    /// Where the wizard's Wi-Fi list comes from
    /// </summary>
    public enum WizardWiFiMode
    {
         the controller's scan or this device's.:Controller,
        Device
    }
}
