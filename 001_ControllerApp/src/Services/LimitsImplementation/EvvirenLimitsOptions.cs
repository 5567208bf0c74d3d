/*
 * Plain mutable holder for the four capacity values, each nullable so a source can leave any of
 * them unset.
 */
using ControllerApp.Interfaces.Limits;

namespace ControllerApp.Services.LimitsImplementation;

public class EvvirenLimitsOptions: IEvvirenLimitsOptions
{
    public int? KeyUsersCapacity { get; set; }
    public int? AccessRightsPresetCapacity { get; set; }

    public int? ControllersCapacity { get; set; }
    public int? ViKeysCapacity { get; set; }
}
