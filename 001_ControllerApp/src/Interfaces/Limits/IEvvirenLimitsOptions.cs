/*
 * Holds capacity limits per category as nullable ints, so an unset limit stays distinct from zero.
 */
namespace ControllerApp.Interfaces.Limits
{
    public interface IEvvirenLimitsOptions
    {
        int? KeyUsersCapacity { get; set; }
        int? AccessRightsPresetCapacity { get; set; }
        int? ControllersCapacity { get; set; }
        int? ViKeysCapacity { get; set; }
    }
}
