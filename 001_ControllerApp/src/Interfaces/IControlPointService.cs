using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    /// <summary>
    /// Stored controllers. "Full" lookups load the location and master controller with each
    /// controller, and its access bindings on request. Overloads taking an IDataContext run inside
    /// the caller's context; the rest use their own.
    /// </summary>
    public interface IControlPointService
    {
        Task<List<ControlPoint>> GetFullList(bool includeBindings = false, bool asNoTracking = false);
        Task<List<ControlPoint>> GetFullList(IDataContext context, bool includeBindings = false, bool asNoTracking = false);

        /// <summary>
        /// Every controller; those bound to the access right carry the bound schedule, with its
        /// day times, in KeyAccessSchedule, the others null.
        /// </summary>
        Task<List<ControlPoint>> GetAllWithSchedules(IDataContext context, int keyUserAccessRightId);

        /// <summary>
        /// The controllers bound to the access right.
        /// </summary>
        Task<List<ControlPoint>> GetFullByKeyUserAccessId(int keyUserAccessRightId, bool includeBindings = false);
        Task<List<ControlPoint>> GetFullByKeyUserAccessId(IDataContext context, int keyUserAccessRightId, bool includeBindings = false);

        /// <summary>
        /// Whether another controller (not the one with the given id) has this IP address. An empty
        /// address is never in use.
        /// </summary>
        Task<bool> IsIpExist(string ip, int id = 0);
        Task<bool> IsIpExist(IDataContext context, string ip, int id = 0);

        Task<bool> Any();

        /// <summary>
        /// A last IP byte, from 235 up, that no controller on the given Wi-Fi network uses; null
        /// when none is left.
        /// </summary>
        Task<int?> GetFreeIp(string ssid);

        Task UpdateVersion(int id, string version);
        Task UpdateNtpSettings(int id, string server, short interval);
    }
}
