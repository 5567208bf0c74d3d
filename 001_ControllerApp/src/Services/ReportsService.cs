/*
 * Reads and writes controller event reports through contexts made by a factory, either one per
 * call or one passed in by the caller. Report queries either return one controller's events
 * straight from the database, or load reports, key users, control points and locations in full and
 * filter them in memory by the given settings. The filtered events then get their related user,
 * control point and location attached, and their times converted to local. Saving adds only events
 * whose time and controller pair is not already stored, and the newest stored event time per
 * controller can be read.
 */
using ControllerApp.Entities;
using ControllerApp.Extensions;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using ControllerApp.Models.Controller;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ControllerApp.Services
{
    /// <summary>
    /// The factory is its only state, so each call that does not receive a context opens its own
    /// and disposes it on return through await using.
    /// </summary>
    public class ReportsService : IReportsService
    {
        private readonly IEvvirenDbContextFactory _contextFactory;

        public ReportsService(IEvvirenDbContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Получить информацию о событиях по идентификатору контроллера
        /// </summary>
        /// <param name="controllerId"></param>
        /// <returns></returns>
        public async Task<List<Report>> GetReportByController(int controllerId)
        {
            // Filtering by controller runs in the query, and nothing here sets User or
            // ControlPoint, unlike GetReportsBySettings.
            await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
            return await context.Reports.Where(x => x.ControllerId == controllerId).ToListAsync();
        }

        /// <summary>
        /// Получить информацию о событиях по критериям отчета
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public async Task<List<Report>> GetReportsBySettings(ReportSettings settings)
        {
            await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
            // All four tables are read whole, and every filter below works on these in-memory
            // lists, so cost grows with each table's total size rather than with the result.
            var items = await context.Reports.ToListAsync();
            var users = await context.KeyUsers.ToListAsync();
            var usersFiltered = false;
            var controllers = await context.ControlPoints.ToListAsync();
            var controllersFiltered = false;
            var locations = await context.Locations.ToListAsync();

            // Filters run in a fixed order. Control point and location come first, then the range
            // of local calendar days. A missing FromDate leaves the default DateTime as the lower
            // bound, and a missing ToDate uses DateTime.MaxValue. Last comes either the time frame
            // branch or the event type branch. The null return below is reached only when items is
            // null.
            if (items != null)
            {
                // оставляем события прикрепленные к пользователю
                if (users != null)
                {
                    // KeyUserId and DepartmentId narrow the same list one after the other, so when
                    // both are set a user must match both; usersFiltered records that the user
                    // list now restricts events.
                    if (settings.KeyUserId.HasValue)
                    {
                        users = users.Where(x => x.Id == settings.KeyUserId).ToList();
                        usersFiltered = true;
                    }

                    if (settings.DepartmentId.HasValue)
                    {
                        users = users.Where(x => x.DepartmentId == settings.DepartmentId).ToList();
                        usersFiltered = true;
                    }
                }

                // оставляем события прикрепленные к считывателю
                if (controllers != null)
                {
                    // ControlPointId and LocationId combine the same way, so a control point
                    // outside the given location leaves an empty list and therefore no events.
                    if (settings.ControlPointId.HasValue)
                    {
                        controllers = controllers.Where(x => x.Id == settings.ControlPointId).ToList();
                        controllersFiltered = true;
                    }

                    if (settings.LocationId.HasValue)
                    {
                        controllers = controllers.Where(x => x.LocationId == settings.LocationId).ToList();
                        controllersFiltered = true;
                    }
                }

                // оставляем события прикрепленные к считывателю
                if (controllers != null && controllersFiltered)
                {
                    // Events are matched by ControllerId against the Id of the remaining control
                    // points; without a control point or location setting no event is dropped
                    // here.
                    items = items.Where(x => controllers.Select(d => d.Id).Contains(x.ControllerId)).ToList();
                }

                // оставляем события по промежутку дат
                items = items.Where(x => x.EventTime.ToLocalTime().Date >= settings.FromDate.GetValueOrDefault().ToLocalTime().Date && x.EventTime.ToLocalTime().Date <= settings.ToDate.GetValueOrDefault(DateTime.MaxValue).ToLocalTime().Date).ToList();

                // оставляем события по промежутку времени
                if (settings.StartTimeFrame != null || settings.EndTimeFrame != null)
                {
                    // оставляем события только пользователей
                    items = items.Where(x => x.EventSource > 0 && (x.Event == ControllerEventType.CardEntryGranted || x.Event == ControllerEventType.ViKeyEntryGranted || x.Event == ControllerEventType.CardExitGranted || x.Event == ControllerEventType.VikeyExitGranted)).ToList();

                    // Time frame branch: only granted card or key entries and exits from users
                    // (EventSource above zero) remain. temp gathers late entries, then early
                    // exits; when only EndTimeFrame is set, temp starts empty and holds just
                    // exits.
                    var temp = new List<Report>();

                    // если ограничиваем раннее время входа
                    if (settings.StartTimeFrame != null)
                    {
                        // Per day and per user, keeps the first entry after StartTimeFrame, but
                        // only if that user has no kept event before it that day; both sides pass
                        // through TrimSeconds. With StartTimeFrame 09:00, a user who entered at
                        // 08:50 and 09:30 is left out, while one who entered at 09:15 and 10:00
                        // gives just the 09:15 row.
                        temp = items.Where(x => x.EventTime.ToLocalTime().TimeOfDay.TrimSeconds() > settings.StartTimeFrame.Value.TrimSeconds()
                                                && !items.Where(c => c.EventTime.Date == x.EventTime.Date && c.EventTime.ToLocalTime().TimeOfDay.TrimSeconds() < settings.StartTimeFrame.Value.TrimSeconds())
                                                         .Select(c => c.EventSource)
                                                         .Contains(x.EventSource)
                                                && (x.Event == ControllerEventType.CardEntryGranted || x.Event == ControllerEventType.ViKeyEntryGranted))
                                                .GroupBy(x => x.EventTime.Date)
                                                .SelectMany(x =>
                                                    x.GroupBy(d => d.EventSource)
                                                     .Select(d => d.OrderBy(c => c.EventTime).FirstOrDefault())
                                                     .Select(d => d))
                                                  .ToList();
                    }

                    // если ограничиваем позднее время выхода
                    if (settings.EndTimeFrame != null)
                    {
                        // Mirrors the entry rule: per day and per user, keeps the last exit before
                        // EndTimeFrame unless that user has any kept event after EndTimeFrame that
                        // day. With 18:00, exits at 17:10 and 17:40 give the 17:40 row, but a
                        // further event at 18:30 drops that user for the day.
                        temp.AddRange(
                                items.Where(x => x.EventTime.ToLocalTime().TimeOfDay.TrimSeconds() < settings.EndTimeFrame.Value.TrimSeconds()
                                                && !items.Where(c => c.EventTime.Date == x.EventTime.Date && c.EventTime.ToLocalTime().TimeOfDay.TrimSeconds() > settings.EndTimeFrame.Value.TrimSeconds())
                                                         .Select(c => c.EventSource)
                                                         .Contains(x.EventSource)
                                                && (x.Event == ControllerEventType.CardExitGranted || x.Event == ControllerEventType.VikeyExitGranted))
                                                .GroupBy(x => x.EventTime.Date)
                                                .SelectMany(x =>
                                                    x.GroupBy(d => d.EventSource)
                                                     .Select(d => d.OrderByDescending(c => c.EventTime).FirstOrDefault())
                                                     .Select(d => d))
                                                  .ToList());
                    }

                    // если делаем запись по выборочным пользователям
                    if (users != null && usersFiltered)
                    {
                        // The user filter applies after both time frame passes, matching
                        // EventSource against each user's RemoteId rather than Id.
                        temp = temp.Where(x => users.Select(d => d.RemoteId).Contains(x.EventSource)).ToList();
                    }

                    // EventType is not consulted in this branch; the result is only the rows
                    // chosen above.
                    items = temp;
                }
                else
                {
                    // Without a time frame, EventSource 0 marks a system event and positive values
                    // mark user events; an EventType not handled here leaves items unchanged.
                    switch (settings.EventType)
                    {
                        case EventType.System:
                            // System events are kept whatever user filter is set.
                            items = items.Where(x => x.EventSource == 0).ToList();
                            break;
                        case EventType.User:
                            items = items.Where(x => x.EventSource > 0).ToList();

                            if (users != null && usersFiltered)
                            {
                                items = items.Where(x => users.Select(d => d.RemoteId).Contains(x.EventSource)).ToList();
                            }
                            break;
                        case EventType.All:
                            // For All, a user filter still applies, keeping only events whose
                            // EventSource is the RemoteId of a remaining user.
                            if (users != null && usersFiltered)
                            {
                                items = items.Where(x => users.Select(d => d.RemoteId).Contains(x.EventSource)).ToList();
                            }
                            break;
                    }
                }

                // добавляем связанные с событием поля и расчетные данные
                foreach (var item in items)
                {
                    if (item.EventSource > 0)
                    {
                        // The lookup uses the possibly filtered user list, so with a user filter
                        // only matching users can be found; no match leaves User null.
                        item.User = users?.Find(x => x.RemoteId == item.EventSource);
                    }

                    // Control points also come from the possibly filtered list, and a location is
                    // looked up only when the control point has a LocationId.
                    item.ControlPoint = controllers?.Find(x => x.Id == item.ControllerId);
                    if (item.ControlPoint?.LocationId != null)
                    {
                        item.ControlPoint.Location = locations.Find(x => x.Id == item.ControlPoint?.LocationId);
                    }

                    // These assignments change the loaded entities themselves; no commit happens
                    // in this method, and the context is disposed on return.
                    item.EventTime = item.EventTime.ToLocalTime();
                }

                // Newest events come first.
                return items.OrderByDescending(d => d.EventTime).ToList();
            }

            return null;
        }

        /// <summary>
        /// Сохранить список объектов отчета путем добавления недостающих в БД
        /// </summary>
        /// <param name="context"></param>
        /// <param name="listModels"></param>
        /// <returns></returns>
        public async Task SaveReports(IDataContext context, List<Report> listModels)
        {
            // Every stored report is loaded so duplicates can be checked in memory; a report
            // counts as present when a stored row has the same EventTime and ControllerId.
            var reportsDb = await context.Reports.ToListAsync();
            var addedItems = new List<Report>();

            // составляем список для добавления
            foreach (var report in listModels)
            {
                // Only stored rows are checked, so two equal entries inside listModels are both
                // added.
                if (!reportsDb.Any(x => x.EventTime == report.EventTime && x.ControllerId == report.ControllerId))
                {
                    addedItems.Add(report);
                }
            }

            // добавляем записи, которых нет
            if (addedItems.Any())
            {
                // CommitAsync runs only when there is something to add, so an empty or fully
                // duplicate list causes no write.
                await context.Reports.AddRangeAsync(addedItems);
                await context.CommitAsync();
            }
        }

        /// <summary>
        /// Сохранить список объектов отчета путем добавления недостающих в БД
        /// </summary>
        /// <param name="listModels"></param>
        /// <returns></returns>
        public async Task SaveReports(List<Report> listModels)
        {
            // This overload owns its context; the other lets a caller reuse a context it already
            // holds.
            await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
            await SaveReports(context, listModels);
        }

        /// <summary>
        /// Получить последнее время события для заданного контроллера
        /// </summary>
        /// <param name="context"></param>
        /// <param name="controllerId"></param>
        /// <returns></returns>
        public async Task<DateTimeOffset?> GetLatestReportDateForController(IDataContext context, int controllerId)
        {
            // Sorts one controller's reports by EventTime descending and takes the first, giving
            // null when that controller has no reports.
            return (await context.Reports
                                        .Where(x => x.ControllerId == controllerId)
                                        .OrderByDescending(x => x.EventTime)
                                        .FirstOrDefaultAsync())?.EventTime;
        }

        /// <summary>
        /// Получить последнее время события для заданного контроллера
        /// </summary>
        /// <param name="controllerId"></param>
        /// <returns></returns>
        public async Task<DateTimeOffset?> GetLatestReportDateForController(int controllerId)
        {
            // Opens its own context for the single query and disposes it once the result is read.
            await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
            return await GetLatestReportDateForController(context, controllerId);
        }

        /// <summary>
        /// Удалить все события из отчетов на телефоне
        /// </summary>
        /// <returns></returns>
        public async Task DeleteAllReports()
        {
            await using IDataContext context = _contextFactory.CreateEvvirenDbContext();
            // Enumerating context.Reports loads every row so each can be marked for deletion; the
            // delete reaches the database only at CommitAsync.
            context.Reports.RemoveRange(context.Reports);
            await context.CommitAsync();
        }
    }
}
