/*
 * OTA choice with explicit values; WithoutUpdate is 0 and so is the default.
 */
namespace ControllerApp.Models.Controller
{
    public enum OTAAction
    {
        UpdateImmediately = 1,
        WithoutUpdate = 0
    }
}
