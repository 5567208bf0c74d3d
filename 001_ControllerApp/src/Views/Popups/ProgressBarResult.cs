/*
 * How a progress popup ended; Cancel is 0, so an unset value reads as Cancel.
 */
namespace ControllerApp.Views.Popups
{
    public enum ProgressBarResult
    {
        Cancel = 0,
        TaskCompleted = 1,
        Timeout = 2
    }
}
