/*
 * Builds a complete seven-day schedule for one key access schedule. Days with a stored row come
 * back enabled; days without one get a new, disabled entry. One overload opens and disposes its
 * own context. The other uses a context the caller passes in and leaves it open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ControllerApp.Entities;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;

namespace ControllerApp.Services
{
    public class TimeScheduleService : ITimeScheduleService
    {
        private readonly IEvvirenDbContextFactory _contextFactory;

        public TimeScheduleService(IEvvirenDbContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Creates a context that only this call owns, disposes it when the call finishes, and
        /// delegates to the overload that takes a context.
        /// </summary>
        public async Task<List<TimeSchedule>> GetTimesByKeyAccessSchedule(int keyAccessScheduleId)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await GetTimesByKeyAccessSchedule(context, keyAccessScheduleId);
        }

        public async Task<List<TimeSchedule>> GetTimesByKeyAccessSchedule(IDataContext context, int keyAccessScheduleId)
        {
            // Rows are read without change tracking, so setting IsEnabled on them below is not
            // saved if the caller later commits this context.
            var schedules = await context.TimeSchedules
                                         .Where(x => x.KeyAccessScheduleId == keyAccessScheduleId)
                                         .AsNoTracking()
                                         .ToListAsync();

            var result = new List<TimeSchedule>();
            // Enum.GetValues returns DayOfWeek in numeric order, Sunday (0) through Saturday (6),
            // so the list always has seven entries and starts with Sunday.
            foreach (System.DayOfWeek day in System.Enum.GetValues(typeof(System.DayOfWeek)))
            {
                var schedule = new TimeSchedule
                {
                    WeekDay             = day,
                    KeyAccessScheduleId = keyAccessScheduleId,
                    IsEnabled           = false
                };

                // If two stored rows share a weekday, only the first is used. For example, a
                // stored Monday row comes back with IsEnabled true, while Tuesday with no row gets
                // a new entry with IsEnabled false.
                var usual = schedules.FirstOrDefault(x => x.WeekDay == day);
                if (usual != null)
                {
                    schedule           = usual;
                    schedule.IsEnabled = true;
                }

                result.Add(schedule);
            }

            return result;
        }
    }
}
