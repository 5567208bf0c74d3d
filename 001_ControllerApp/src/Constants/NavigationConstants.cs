namespace ControllerApp.Constants
{
    /// <summary>
    /// Page names used for navigation. After the controller joins the chosen Wi-Fi network, the
    /// wizard goes on to the IP settings step.
    /// </summary>
    public static class NavigationConstants
    {
        public const string WizardWiFiDirectResultPage = "WizardPage3";
    }
}
