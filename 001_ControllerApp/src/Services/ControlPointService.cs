/*
 * Reads and updates stored controllers through contexts from the injected factory. Each method
 * without a context argument opens its own context, hands it to the matching context overload
 * where one exists, and disposes it when it returns; the overloads that take a context leave its
 * lifetime to the caller. Queries that return controllers with related data share GetFullQuery,
 * which the callers narrow or switch to no-tracking before running it.
 */
using ControllerApp.Entities;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ControllerApp.Services
{
    public class ControlPointService : IControlPointService
    {
        /// <summary>
        /// Only source of contexts for the methods that don't take one; each call gets a fresh
        /// context.
        /// </summary>
        private readonly IEvvirenDbContextFactory _contextFactory;

        public ControlPointService(IEvvirenDbContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public async Task<List<ControlPoint>> GetFullList(bool includeBindings = false, bool asNoTracking = false)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await GetFullList(context, includeBindings, asNoTracking);
        }

        public async Task<List<ControlPoint>> GetFullList(IDataContext context, bool includeBindings = false, bool asNoTracking = false)
        {
            var points = GetFullQuery(context, includeBindings);

            // No-tracking results aren't kept by the context, so changing them and committing the
            // caller's context writes nothing.
            if (asNoTracking)
                points = points.AsNoTracking();

            return await points.ToListAsync();
        }

        public async Task<List<ControlPoint>> GetAllWithSchedules(IDataContext context, int keyUserAccessRightId)
        {
            var points = await context.ControlPoints.Include(d => d.Location).ToListAsync();
            // Loads only this right's bindings, each with its schedule set and that set's weekday
            // rows, in a second query after the controllers.
            var bindings = await context.Bindings.Where(x => x.KeyUserAccessRightsId == keyUserAccessRightId)
                                        .Include(d => d.KeyAccessSchedule)
                                        .ThenInclude(d => d.Schedules)
                                        .ToListAsync();

            // Set on every controller, so one left from an earlier call on the same context is
            // cleared when it is not bound to this access right.
            foreach (var point in points)
            {
                // With several bindings for the same controller and right, the first one returned
                // wins; with none, the controller gets null.
                point.KeyAccessSchedule = bindings.FirstOrDefault(x => x.ControlPointId == point.Id)?.KeyAccessSchedule;
            }

            return points;
        }

        public async Task<List<ControlPoint>> GetFullByKeyUserAccessId(int keyUserAccessRightId, bool includeBindings = false)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await GetFullByKeyUserAccessId(context, keyUserAccessRightId, includeBindings);
        }

        public async Task<List<ControlPoint>> GetFullByKeyUserAccessId(IDataContext context, int keyUserAccessRightId, bool includeBindings = false)
        {
            // A controller qualifies when any of its bindings has this right; the filter applies
            // whether or not the bindings themselves are loaded.
            return await GetFullQuery(context, includeBindings)
                         .Where(x => x.KeyAccessBindings.Any(b => b.KeyUserAccessRightsId == keyUserAccessRightId))
                         .ToListAsync();
        }

        public async Task<bool> IsIpExist(string ip, int id = 0)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await IsIpExist(context, ip, id);
        }

        public async Task<bool> IsIpExist(IDataContext context, string ip, int id = 0)
        {
            // Null or empty IPs are never reported as taken, so controllers without an address
            // never clash.
            if (string.IsNullOrEmpty(ip))
                return false;

            // With the default id 0 every row is compared, since autoincrement ids start at 1;
            // passing an existing controller's id lets it keep its own address.
            return await context.ControlPoints.AnyAsync(x => x.Id != id && x.IpAddress == ip);
        }

        public async Task<bool> Any()
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            return await context.ControlPoints.AnyAsync();
        }

        public async Task<int?> GetFreeIp(string ssid)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            var addresses = await context.ControlPoints.Where(x => x.WifiSSID == ssid)
                                         .Select(x => x.IpAddress)
                                         .ToListAsync();

            var usedBytes = addresses.Select(x => IPAddress.TryParse(x, out var address) && address.AddressFamily == AddressFamily.InterNetwork
                                                      ? address.GetAddressBytes()[3]
                                                      : -1)
                                     .ToArray();

            return TcpHelper.GetFreeId(usedBytes, 255, 235);
        }

        public async Task UpdateVersion(int id, string version)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // A missing id makes the update a silent no-op, as in UpdateNtpSettings.
            var point = await context.ControlPoints.FindAsync(id);
            if (point == null)
                return;

            point.DeviceVersion = version;
            await context.CommitAsync();
        }

        public async Task UpdateNtpSettings(int id, string server, short interval)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            var point = await context.ControlPoints.FindAsync(id);
            if (point == null)
                return;

            point.NtpServer = server;
            point.NtpInterval = interval;
            await context.CommitAsync();
        }

        /// <summary>
        /// Controllers with their location and master controller, and their access bindings when
        /// asked.
        /// </summary>
        private static IQueryable<ControlPoint> GetFullQuery(IDataContext context, bool includeBindings)
        {
            // Returns an unrun query so the callers can add Where or AsNoTracking before it
            // reaches the database.
            IQueryable<ControlPoint> points = context.ControlPoints
                                                     .Include(d => d.Location)
                                                     .Include(d => d.MasterController);

            if (includeBindings)
                points = points.Include(d => d.KeyAccessBindings);

            return points;
        }
    }
}
