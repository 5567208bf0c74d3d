/*
 * Manual-control states with implicit values 0 to 2, starting at Work.
 */
namespace ControllerApp.Models.Controller
{
    public enum ManualControlInfo
    {
        Work,
        AlwaysOpen,
        AlwaysLocked
    }
}
