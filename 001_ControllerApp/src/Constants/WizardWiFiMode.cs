namespace ControllerApp.Constants
{
    /// <summary>
    /// Where the wizard's Wi-Fi list comes from: the controller's scan or this device's.
    /// </summary>
    public enum WizardWiFiMode
    {
        Controller,
        Device
    }
}
