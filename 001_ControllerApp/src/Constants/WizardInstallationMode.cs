namespace ControllerApp.Constants
{
    /// <summary>
    /// Installation mode chosen in the add-controller wizard.
    /// </summary>
    public enum WizardInstallationMode
    {
        Direct,
        Network,
        Cloud
    }
}
