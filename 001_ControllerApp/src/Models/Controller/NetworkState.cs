/*
 * Connection states with implicit values 0 to 2; NoConnection is the default.
 */
namespace ControllerApp.Models.Controller
{
    public enum NetworkState
    {
        NoConnection,
        LocalNetwork,
        Cloud
    }
}
