/*
 * User kinds numbered 0 to 2; NetworkUser, at 0, is the default.
 */
namespace ControllerApp.Models.Controller
{
    public enum UserType
    {
        NetworkUser = 0,
        CardUser = 1,
        VirtualCardUser = 2
    }
}
