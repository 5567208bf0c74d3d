/*
 * Returns fixed in-memory limits matching the defaults of the API-backed provider. It reads no
 * database or network and returns the same completed instance on every call.
 */
using ControllerApp.Interfaces.Limits;
#pragma warning restore CS0108
namespace ControllerApp.Services.LimitsImplementation;

public class EvvirenLimitsProvider : IEvvirenLimitsProvider
{
    private readonly IEvvirenLimitsOptions _limitsOptions = new EvvirenLimitsOptions
    {
        KeyUsersCapacity = 2000,
        AccessRightsPresetCapacity = 4,
        ControllersCapacity = 8,
        ViKeysCapacity = 5
    };


    public Task<IEvvirenLimitsOptions?> GetAsync()
    {
        return Task.FromResult<IEvvirenLimitsOptions?>(_limitsOptions);
    }

}
