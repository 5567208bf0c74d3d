namespace ControllerApp.Constants.Events
{
    /// <summary>
    /// Names of the analytics events the wizard logs.
    /// </summary>
    public static class EvvirenMobileEvents
    {
        public const string UiSetWizardWifiDirectWifiPassword = "UiSetWizardWifiDirectWifiPassword";
    }
}
