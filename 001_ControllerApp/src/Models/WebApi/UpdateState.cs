/*
 * Update states: NoUpdates is 0 and the rest count up to UpdateFailed at 4.
 */
namespace ControllerApp.Models.WebApi
{
    public enum UpdateState
    {
        NoUpdates = 0,
        UpdateAvailable,
        UpdateInProgress,
        UpdateCompleted,
        UpdateFailed
    }
}
