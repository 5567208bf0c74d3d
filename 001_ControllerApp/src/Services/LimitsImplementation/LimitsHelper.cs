/*
 * Counts key users, control points and access rights through a caller-supplied data context and
 * passes them to Initialize. The provider then skips its own counting and does not need its
 * context factory set.
 */
using ControllerApp.Interfaces.Limits;
using ControllerApp.Interfaces.SqLite;
using ControllerSubModule.Models.Evviren;
using Microsoft.EntityFrameworkCore;

namespace ControllerApp.Services.LimitsImplementation;
public static class LimitsHelper
{
    public static async Task InitLimits(IDataContext dataContext, IApiEvvirenLimitsProvider limitsProvider)
    {
        var limits = new LimitsRequest
        {
            Cards = await dataContext.KeyUsers.CountAsync(),
            Devices = await dataContext.ControlPoints.CountAsync(),
            Right = await dataContext.KeyUsersAccessRights.CountAsync()
        };
        await limitsProvider.Initialize(limits);
    }
}
