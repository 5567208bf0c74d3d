/*
 * Declares reading the TimeSchedule list for one KeyAccessSchedule id, with an overload that uses
 * a caller-supplied IDataContext.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces.SqLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    public interface ITimeScheduleService
    {
        Task<List<TimeSchedule>> GetTimesByKeyAccessSchedule(int keyAccessScheduleId);
        Task<List<TimeSchedule>> GetTimesByKeyAccessSchedule(IDataContext context, int keyAccessScheduleId);
    }
}
