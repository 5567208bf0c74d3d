namespace ControllerApp.Models.Controller
{
    /// <summary>
    /// The values are the byte codes sent to the controller.
    /// </summary>
    public enum ResetToFactoryAction
    {
        /// <summary>
        /// Reset All Data Excepting Network settings (0x00)
        /// </summary>
        ResetAllExceptNetwork = 0,
        /// <summary>
        /// Reset All Data(0x01)
        /// </summary>
        ResetAll = 1
    }
}
