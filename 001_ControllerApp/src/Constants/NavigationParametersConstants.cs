namespace ControllerApp.Constants
{
    /// <summary>
    /// Navigation parameter keys. WizardControlPoint is the key the wizard pages read their
    /// control point from.
    /// </summary>
    public static class NavigationParametersConstants
    {
        public const string NetworkConnection = "NetworkConnection";
        public const string WizardControlPoint = "ControlPointVm";
    }
}
