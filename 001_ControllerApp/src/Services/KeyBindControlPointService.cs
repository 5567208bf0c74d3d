/*
 * Reads control-point bindings from the database with their control point, schedule and access
 * right loaded alongside. The id lookup and the one-argument access-right lookup each open their
 * own context and dispose it before returning, so their results are no longer tracked. The
 * two-argument overload runs on a context the caller owns. All three build on GetFullQuery, so
 * they load the same related data.
 */
using ControllerApp.Entities;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.SqLite;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ControllerApp.Services
{
    public class KeyBindControlPointService : IKeyBindControlPointService
    {
        private readonly IEvvirenDbContextFactory _contextFactory;

        public KeyBindControlPointService(IEvvirenDbContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public async Task<KeyAccessBindControlPoint> GetFullByIdAsync(int id)
        {
            // The context lives only for this call; the entity it returns keeps its loaded related
            // data but is detached once the context is disposed.
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // Yields null when no binding has this id.
            return await GetFullQuery(context).FirstOrDefaultAsync(x => x.Id == id);
        }

        public async Task<List<KeyAccessBindControlPoint>> GetFullByAccessRightId(int keyUserAccessRightId)
        {
            await using var context = _contextFactory.CreateEvvirenDbContext();
            // The awaited ToListAsync in the overload below fills the list before this context is
            // disposed.
            return await GetFullByAccessRightId(context, keyUserAccessRightId);
        }

        /// <summary>
        /// The bindings are tracked by the caller's context, so it can remove or re-add them.
        /// </summary>
        public async Task<List<KeyAccessBindControlPoint>> GetFullByAccessRightId(IDataContext context, int keyUserAccessRightId)
        {
            return await GetFullQuery(context).Where(x => x.KeyUserAccessRightsId == keyUserAccessRightId).ToListAsync();
        }

        private static IQueryable<KeyAccessBindControlPoint> GetFullQuery(IDataContext context)
        {
            return context.Bindings.Include(d => d.ControlPoint)
                          .Include(d => d.KeyAccessSchedule)
                          .Include(d => d.KeyUserAccessRights);
        }
    }
}
