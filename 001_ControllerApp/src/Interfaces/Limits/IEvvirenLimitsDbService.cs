/*
 * Declares two limit checks: one by entity type, optionally excluding backups, and one for a given
 * list of items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces.Limits
{
    public interface IEvvirenLimitsDbService
    {
        Task<bool> IsReachLimitAsync<T>(bool excludeBackup = false) where T : class, new();
        Task<bool> IsReachLimitAsync<T>(IList<T> items) where T : class;
    }
}
