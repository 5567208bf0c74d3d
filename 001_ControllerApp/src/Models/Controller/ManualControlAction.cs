/*
 * Manual commands numbered from 0 (WorkMode) to 3 (OpenOnceMode).
 */
namespace ControllerApp.Models.Controller
{
    public enum ManualControlAction
    {
        WorkMode = 0,
        OpenMode = 1,
        LockMode = 2,
        OpenOnceMode = 3
    }
}
